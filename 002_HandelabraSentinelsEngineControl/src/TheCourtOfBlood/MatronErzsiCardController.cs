/*
 * The card takes 1 extra radiant damage and reduces damage to vampires by 1. At the end of its
 * owner's turn, vampires gain 1 HP.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller.TheCourtOfBlood
{
	public class MatronErzsiCardController : CardController
	{
		public MatronErzsiCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
			
		}

		public override void AddTriggers()
		{
			AddIncreaseDamageTrigger((DealDamageAction dd) => dd.DamageType == DamageType.Radiant && dd.Target == Card, 1);
			// Damage dealt to vampire targets drops by 1, so 3 becomes 2.
			AddReduceDamageTrigger((Card c) => c.IsVampire, 1);
			// The decision maker resolves the heal across the cards matching the vampire
			// criterion.
			AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, (PhaseChangeAction p) => GainHP(DecisionMaker, (Card c) => c.IsVampire, 1), TriggerType.GainHP);
		}
	}
}
