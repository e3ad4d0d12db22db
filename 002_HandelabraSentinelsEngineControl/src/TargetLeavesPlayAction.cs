/*
 * Game action that records in the game journal that a card left play as a target; the card
 * source's card, or null without a source, goes along as the exclusion argument.
 */
using System.Collections;

using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class TargetLeavesPlayAction : GameAction
    {
        public TargetLeavesPlayAction(GameController gameController, Card target)
            : base(gameController)
        {
            TargetLeavingPlay = target;
        }

        public TargetLeavesPlayAction(CardSource cardSource, Card target)
            : this (cardSource.GameController, target)
        {
            this.CardSource = cardSource;
        }

        public Card TargetLeavingPlay { get; set; }

        public override string ToString()
        {
            // Needs TargetLeavingPlay set; the closing bracket is appended to the title.
            return string.Format("[TargetLeavesPlay: TargetLeavingPlay={0}", TargetLeavingPlay.Title + "]");
        }

        protected override IEnumerator DoActionOnSuccess()
        {
            // Guards against a missing card source, passing null instead of dereferencing it.
            Card excludeSourceCard = this.CardSource == null ? null : this.CardSource.Card;
            GameController.Game.Journal.RecordTargetLeavesPlay(excludeSourceCard, TargetLeavingPlay);
            yield return null;
        }
    }
}
