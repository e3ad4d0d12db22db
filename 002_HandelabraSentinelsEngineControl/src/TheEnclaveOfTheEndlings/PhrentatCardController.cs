/*
 * At the end of its own turn, deals 2 psychic damage to each of the three non-environment targets
 * with the highest HP. The constructor's shown string lists those same three targets.
 */
using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
namespace Handelabra.Sentinels.Engine.Controller.TheEnclaveOfTheEndlings
{
	public class PhrentatCardController : CardController
	{
		public PhrentatCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
			SpecialStringMaker.ShowNonEnvironmentTargetWithHighestHP(1, 3);
		}

		public override void AddTriggers()
		{
			this.AddEndOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, (PhaseChangeAction p) => this.DealDamageToHighestHP(base.Card, 1, (Card c) => !c.IsEnvironment, 2, DamageType.Psychic, false, false, null, 3, null, null, false), TriggerType.DealDamage);
		}
	}
}
