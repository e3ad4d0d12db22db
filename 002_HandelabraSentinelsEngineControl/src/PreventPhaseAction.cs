/*
 * Stops a turn phase's action from taking place. It skips the phase, marks it as unable to perform
 * its action, and logs which phase was prevented. The card-source constructor chains to the
 * game-controller constructor and then records the source.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class PreventPhaseAction : GameAction
    {
        #region Constructors

        public PreventPhaseAction(GameController gameController, TurnPhase turnPhase)
            : base(gameController)
        {
            this.TurnPhase = turnPhase;
        }

        public PreventPhaseAction(CardSource cardSource, TurnPhase turnPhase)
            : this(cardSource.GameController, turnPhase)
        {
            this.CardSource = cardSource;
        }
        #endregion

        #region Properties

        public TurnPhase TurnPhase { get; set; }

        #endregion

        #region Overrides
        protected override IEnumerator DoActionOnSuccess()
        {
            TurnPhase.SkipPhase();
            // Cleared together with the skip, so the phase both is skipped and reports that it
            // cannot act.
            TurnPhase.CanPerformAction = false;
            Log.Debug(LogName.Game, string.Format("{0} prevented the action of phase {1}.", SourceString, this.TurnPhase.Phase));
            yield return null;

        }
        #endregion
    }
}
