/*
 * Ends the active turn early. It points the game's next phase at the active turn taker's last
 * phase, then sets the current phase's action count to zero with this action's card source. The
 * count change runs under Unity's scheduler when UseUnityCoroutines is set, and otherwise is
 * handed to ExhaustCoroutine.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class ImmediatelyEndTurnAction : GameAction
    {
        public ImmediatelyEndTurnAction(GameController gameController)
                : base(gameController)
        {
        }

        public ImmediatelyEndTurnAction(CardSource cardSource)
            : this(cardSource.GameController)
        {
        }
        public override string ToString()
        {
            return String.Format("[ImmediatelyEndTurnAction: Source={0}]", SourceString);
        }

        protected override IEnumerator DoActionOnSuccess()
        {
            var nextTurnPhase = GameController.ActiveTurnTaker.GetLastTurnPhase();
            GameController.Game.OverrideNextTurnPhase = nextTurnPhase;
            var coroutine = GameController.SetPhaseActionCount(GameController.ActiveTurnPhase, 0, CardSource);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            yield return null;
        }
    }
}
