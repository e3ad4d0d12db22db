/*
 * An underboss whose base behavior searches for "CrookedCop", and which at the start of its
 * owner's turn heals 3 HP to each card with that identifier.
 */
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheChairman
{
    public class TheDeputyCardController : UnderbossCardController
    {
        public TheDeputyCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
			// The base class uses this identifier at end of turn.
			CardIdentifierToSearchForAtEndOfTurn = "CrookedCop";
        }

		public override void AddTriggers()
		{
			//At the start of this villain's turn, all crooked cops recover 3 HP.
			AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, 
				(PhaseChangeAction p) => GainHP(DecisionMaker, (Card c) => c.Identifier == "CrookedCop", 3), TriggerType.GainHP);
		
			base.AddTriggers();
		}
	}
}
