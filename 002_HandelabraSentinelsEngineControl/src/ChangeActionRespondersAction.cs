/*
 * Replaces the responder filter of another game action with a new predicate over triggers, both
 * when the action really runs and when it is only pretended. The card-source constructor chains to
 * the game-controller constructor and then records the card source. Both run paths assign the same
 * predicate and differ only in log channel and text.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class ChangeActionRespondersAction : GameAction
    {
        #region Constructors

        public ChangeActionRespondersAction(GameController gameController, GameAction gameAction, Func<ITrigger, bool> newResponders)
            : base(gameController)
        {
            this.GameAction = gameAction;
            this.NewResponders = newResponders;
        }

        public ChangeActionRespondersAction(CardSource cardSource, GameAction gameAction, Func<ITrigger, bool> newResponders)
            : this(cardSource.GameController, gameAction, newResponders)
        {
            this.CardSource = cardSource;
        }
        #endregion

        #region Properties
        public GameAction GameAction { get; set; }
        public Func<ITrigger, bool> NewResponders { get; set; }
        #endregion

        #region Overrides
        public override string ToString()
        {
            return string.Format("[ChangeActionResponders: GameAction={0}]", GameAction);
        }

        protected override IEnumerator DoActionOnSuccess()
        {
            // Plain assignment, so any Responders predicate set earlier on the target action is
            // replaced, not combined.
            GameAction.Responders = this.NewResponders;
            Log.Debug(LogName.Game, "Changed responders of " + GameAction);
            yield return null;
        }

        protected override IEnumerator DoPretendAction()
        {
            GameAction.Responders = this.NewResponders;
            Log.Debug(LogName.Pretend, "PRETEND: Changed responders of " + GameAction);
            yield return null;
        }
        #endregion
    }
}
