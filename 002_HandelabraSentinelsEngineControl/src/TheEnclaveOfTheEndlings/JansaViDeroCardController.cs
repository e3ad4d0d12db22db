/*
 * Reduces damage dealt to environment cards by 1. At the end of its own turn, each environment
 * target gains 1 HP, with DecisionMaker making any decision the gain needs.
 */
using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
namespace Handelabra.Sentinels.Engine.Controller.TheEnclaveOfTheEndlings
{
	public class JansaViDeroCardController : CardController
	{
		public JansaViDeroCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		public override void AddTriggers()
		{
			AddReduceDamageTrigger((Card c) => c.IsEnvironment, 1);

			AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, (PhaseChangeAction a) => GainHP(DecisionMaker, (Card c) => c.IsEnvironment, 1), TriggerType.GainHP);
		}
	}
}
