using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheChairman
{
    public class TheMuscleCardController : UnderbossCardController
    {
        public TheMuscleCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
			CardIdentifierToSearchForAtEndOfTurn = "Enforcers";
		}

		public override void AddTriggers()
        {
			//At the start of this villain's turn, this card deals all hero targets 2 melee damage.
			AddDealDamageAtStartOfTurnTrigger(base.TurnTaker, Card, (Card card) => card.IsHero, TargetType.All, 2, DamageType.Melee);
			base.AddTriggers();
        }
    }
}
