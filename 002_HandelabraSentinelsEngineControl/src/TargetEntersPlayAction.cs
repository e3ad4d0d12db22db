/*
 * Game action that records in the game journal that a card entered play as a target, passing the
 * source card, or null when there is no card source, as the exclusion argument.
 */
using System.Collections;

using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class TargetEntersPlayAction : EntersPlayAction
    {
        public TargetEntersPlayAction(GameController gameController, Card target)
            : base(gameController)
        {
            TargetEnteringPlay = target;
        }

        public TargetEntersPlayAction(CardSource cardSource, Card target)
            : this(cardSource.GameController, target)
        {
            this.CardSource = cardSource;
        }

        public Card TargetEnteringPlay { get; set; }

        public override string ToString()
        {
            // Needs TargetEnteringPlay set; the closing bracket is appended to the title.
            return string.Format("[TargetEntersPlay: TargetEnteringPlay={0}", TargetEnteringPlay.Title + "]");
        }

        protected override IEnumerator DoActionOnSuccess()
        {
            // Guards against a missing card source, passing null instead of dereferencing it.
            Card excludeSourceCard = this.CardSource == null ? null : this.CardSource.Card;
            GameController.Game.Journal.RecordTargetEntersPlay(excludeSourceCard, TargetEnteringPlay);
            yield return null;
        }
    }
}
