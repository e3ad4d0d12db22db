/*
 * At the end of its own turn, deals H melee damage to the non-environment target ranked second by
 * highest HP. The damage scales with H, so with H of 4 that target takes 4 melee damage.
 */
using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
namespace Handelabra.Sentinels.Engine.Controller.TheEnclaveOfTheEndlings
{
	public class GruumCardController : CardController
	{
		public GruumCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
			SpecialStringMaker.ShowNonEnvironmentTargetWithHighestHP(2, 1);
		}

		public override void AddTriggers()
		{
			this.AddEndOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, (PhaseChangeAction p) => this.DealDamageToHighestHP(base.Card, 2, (Card c) => !c.IsEnvironment, this.H, DamageType.Melee, false, false, null, 1, null, null, false), TriggerType.DealDamage);
		}
	}
}
