using System.Reflection.Emit;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;
using Handelabra.Sentinels.Engine;
namespace Handelabra.Sentinels.Engine.Controller.PlagueRatTeam
{
	public class RevoCorpNeutralizerCardController : CardController
	{
		public RevoCorpNeutralizerCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{

		}

		public override void AddTriggers()
		{
			// Increase damage dealt to heroes by 1
			AddIncreaseDamageTrigger((DealDamageAction dd) => dd.DamageSource.IsSameCard(CharacterCard) && dd.Target.IsHero, 1);

			// At the start of your turn, this card deals the hero target with the highest HP 2 lightning damage.
			AddDealDamageAtStartOfTurnTrigger(TurnTaker, Card, (Card c) => c.IsHero, TargetType.HighestHP, 2, DamageType.Lightning);
		}
	}
}
