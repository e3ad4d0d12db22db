/*
 * Strips target status from a card. It logs the change first, then runs the controller's
 * target-leaves-play handling if the card is in play, and finally calls RemoveTarget on the card.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class RemoveTargetAction : GameAction
    {
        #region Constructors

        /// <summary>
        /// Remove the specified card from being a target
        /// </summary>
        public RemoveTargetAction(GameController gameController, Card target)
            : base(gameController)
        {
            this.CardToRemoveTarget = target;
        }

        public RemoveTargetAction(CardSource cardSource, Card target)
            : this(cardSource.GameController, target)
        {
            this.CardSource = cardSource;
        }
        #endregion

        #region Properties

        public Card CardToRemoveTarget { get; private set; }

        #endregion

        #region Overrides

        public override string ToString()
        {
            return string.Format("[RemoveTargetAction: Source={0}, CardToRemoveTarget={1}]", SourceString, CardToRemoveTarget.Title);
        }

        protected override IEnumerator DoActionOnSuccess()
        {
            Log.Debug(LogName.Game, CardToRemoveTarget.Title + " is no longer a target.");

            // Target-leaves-play runs only for cards in play, and it runs before RemoveTarget, so
            // that handling still sees the card as a target. A card out of play simply loses
            // target status.
            if (CardToRemoveTarget.IsInPlay)
            {
                IEnumerator coroutine = this.GameController.TargetLeavesPlay(CardToRemoveTarget, this.CardSource);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }

            // Runs whether or not the card was in play.
            CardToRemoveTarget.RemoveTarget();
            yield return null;
        }

        #endregion
    }
}
