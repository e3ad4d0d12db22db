/*
 * At the start of its owner's turn, every card matching IsCitizen gains 1 HP, and the play itself
 * does nothing. DecisionMaker is handed to GainHP for any choice the engine needs.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.CitizenDawn
{
    public class LuminousLeadershipCardController : CardController
    {
        public LuminousLeadershipCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {

        }

        public override void AddTriggers()
        {
            // Start-of-turn timing means the heal lands before the rest of that turn's actions.
            this.AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, (PhaseChangeAction phaseChange) => GainHPResponse(phaseChange), TriggerType.GainHP);
        }

        public override IEnumerator Play()
        {
            yield return null;
        }

        private IEnumerator GainHPResponse(PhaseChangeAction phaseChange)
        {
            IEnumerator gainHPE = GainHP(DecisionMaker, (Card card) => card.IsCitizen, 1);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(gainHPE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(gainHPE);
                yield return null;
            }
        }
    }
}
