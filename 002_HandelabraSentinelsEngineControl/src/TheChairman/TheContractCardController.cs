using System;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheChairman
{
    /// <summary>
    /// Underboss that pairs with Hired Gun; the base class searches for that card at end of turn.
    /// </summary>
    public class TheContractCardController : UnderbossCardController
    {
        public TheContractCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
			CardIdentifierToSearchForAtEndOfTurn = "HiredGun";
			SpecialStringMaker.ShowHeroTargetWithHighestHP();
        }

		public override void AddTriggers()
        {
			//Increase damage dealt to hero targets by 1.
			Func<DealDamageAction, bool> criteria = (DealDamageAction dd) => dd.Target.IsHero;
			// The +1 applies to every source, including other villain cards and hero self-damage.
			// For example, Hired Gun's 2 becomes 3.
			AddIncreaseDamageTrigger(criteria, 1);

			//At the end of this villain's turn, this card deals the hero target with the highest HP 2 projectile damage.
			AddDealDamageAtEndOfTurnTrigger(base.TurnTaker, Card, (Card card) => card.IsHero, TargetType.HighestHP, 2, DamageType.Projectile);
			// Base underboss triggers are added last so they run after this card's own.
			base.AddTriggers();
		}
	}
}
