/*
 * At the end of its own turn, deals 2 energy damage to the non-environment target ranked second by
 * lowest HP. The constructor's shown string uses the same ranking, so it names that same target.
 */
using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
namespace Handelabra.Sentinels.Engine.Controller.TheEnclaveOfTheEndlings
{
	public class SzreemCardController : CardController
	{
		public SzreemCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
			SpecialStringMaker.ShowNonEnvironmentTargetWithLowestHP(2, 1);
		}

		public override void AddTriggers()
		{
			this.AddEndOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, (PhaseChangeAction p) => this.DealDamageToLowestHP(base.Card, 2, (Card c) => !c.IsEnvironment, 2, DamageType.Energy), TriggerType.DealDamage);
		}
	}
}
