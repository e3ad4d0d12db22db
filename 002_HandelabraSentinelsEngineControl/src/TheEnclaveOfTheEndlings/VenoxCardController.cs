/*
 * At the end of its own turn, this card deals 2 toxic damage to each non-environment target.
 */
using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
namespace Handelabra.Sentinels.Engine.Controller.TheEnclaveOfTheEndlings
{
	public class VenoxCardController : CardController
	{
		public VenoxCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		public override void AddTriggers()
		{
			AddEndOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, (PhaseChangeAction p) => this.DealDamage(Card, (Card c) => !c.IsEnvironment, 2, DamageType.Toxic), TriggerType.DealDamage);
		}
	}
}
