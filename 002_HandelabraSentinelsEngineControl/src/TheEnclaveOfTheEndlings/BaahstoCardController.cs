/*
 * At the end of its own turn, deals 1 melee damage to the non-environment target with the lowest
 * HP. The response passed as the last argument then stops each target that was dealt that damage
 * from dealing damage until the start of the next turn.
 */
using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
namespace Handelabra.Sentinels.Engine.Controller.TheEnclaveOfTheEndlings
{
	public class BaahstoCardController : CardController
	{
		public BaahstoCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
			SpecialStringMaker.ShowNonEnvironmentTargetWithLowestHP(1, 1);
		}

		public override void AddTriggers()
		{
			this.AddEndOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, (PhaseChangeAction p) => this.DealDamageToLowestHP(base.Card, 1, (Card c) => !c.IsEnvironment, 1, DamageType.Melee, false, false, null, 1, null, TargetsDealtDamageCannotDealDamageUntilTheStartOfNextTurnResponse), TriggerType.DealDamage);
		}
	}
}
