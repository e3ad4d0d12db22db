/*
 * Moves the turn to a chosen phase in one of two ways. For an ephemeral skip or an immediate jump,
 * it calls SetPhaseActionCount with a null count on the target phase, then switches to it via
 * SetTurnPhase. Otherwise it stores the target as the game's next phase override and makes the
 * same null-count call on the active phase. The phase active when the action ran is kept in
 * FromTurnPhase.
 */
using System.Collections;

using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class SkipToTurnPhaseAction : GameAction
    {
        public TurnPhase PhaseToSkipTo { get; private set; }

        /// <summary>
        /// Either this or GoImmediatelyToPhase being true picks the direct path; both are forwarded
        /// to SetTurnPhase.
        /// </summary>
        public bool IsEphemeral { get; private set; }

        public TurnPhase FromTurnPhase { get; private set; }

        public bool GoImmediatelyToPhase { get; private set; }

        public SkipToTurnPhaseAction(GameController gameController, TurnPhase phaseToSkipTo, bool isEphemeral, bool goImmediatelyToPhase = false)
            : base(gameController)
        {
            PhaseToSkipTo = phaseToSkipTo;
            IsEphemeral = isEphemeral;
            GoImmediatelyToPhase = goImmediatelyToPhase;
        }

        public SkipToTurnPhaseAction(CardSource cardSource, TurnPhase phaseToSkipTo, bool isEphemeral, bool goImmediatelyToPhase = false)
            : this(cardSource.GameController, phaseToSkipTo, isEphemeral, goImmediatelyToPhase)
        {
            this.CardSource = cardSource;
        }

        public override string ToString()
        {
            return string.Format("[SkipToNextTurnAction: Source={0} PhaseToSkipTo={1}]", SourceString, PhaseToSkipTo);
        }

        protected override IEnumerator DoActionOnSuccess()
        {
            // Captured before any change, so it holds the starting phase even after the direct
            // path switches.
            FromTurnPhase = GameController.ActiveTurnPhase;

            // If the turn phase is ephemeral or if we want to go to the phase now, then change it now.
            // We don't want to change the Game.ActiveTurnPhase, so go manually.
            if (IsEphemeral || GoImmediatelyToPhase)
            {
                IEnumerator setPhaseTemporarilyZeroActions = GameController.SetPhaseActionCount(PhaseToSkipTo, null, CardSource);
                // Under Unity the step runs as a coroutine; otherwise it is driven to completion
                // inline and one null is yielded.
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(setPhaseTemporarilyZeroActions);
                }
                else
                {
                    GameController.ExhaustCoroutine(setPhaseTemporarilyZeroActions);
                    yield return null;
                }

                // Switches to the target phase only after its action count is set.
                IEnumerator setTurnPhaseToOldPhase = GameController.SetTurnPhase(PhaseToSkipTo, IsEphemeral, GoImmediatelyToPhase, CardSource);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(setTurnPhaseToOldPhase);
                }
                else
                {
                    GameController.ExhaustCoroutine(setTurnPhaseToOldPhase);
                    yield return null;
                }
            }
            // If the turn phase isn't ephemeral, then change the next turn phase.
            // We want to turn the turn phase to zero for this phase so that the turn doesn't end.
            else
            {
                // Records the next phase without changing the active one here.
                GameController.Game.OverrideNextTurnPhase = PhaseToSkipTo;

                // Applies to the phase running now, not the target, unlike the direct path.
                IEnumerator setCurrentPhaseToZeroActions = GameController.SetPhaseActionCount(GameController.Game.ActiveTurnPhase, null, CardSource);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(setCurrentPhaseToZeroActions);
                }
                else
                {
                    GameController.ExhaustCoroutine(setCurrentPhaseToZeroActions);
                    yield return null;
                }
            }

            yield return null;
        }
    }
}
