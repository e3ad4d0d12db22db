/*
 * At the end of its owner's turn, every card matching IsCitizen gains 1 HP, with DecisionMaker
 * passed to the engine for any choice it needs.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.CitizenDawn
{
    public class CitizenSpringCardController : CardController
    {
        public CitizenSpringCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {

        }

        public override void AddTriggers()
        {
            AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, (PhaseChangeAction p) => GainHP(DecisionMaker, (Card card) => card.IsCitizen, 1), TriggerType.GainHP);
        }
    }
}
