/*
 * Carries the details of a finished card play: the card, the put-into-play flag, the acting
 * controller, origin location, originating play action and whether it came from the bottom.
 * Running it does nothing but yield once, so its use is as a record that other code can inspect.
 */
using System.Collections;

using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class CompletedCardPlayAction : GameAction
    {
        public CompletedCardPlayAction(GameController gameController, Card card, bool isPutIntoPlay, TurnTakerController ttc, Location origin, PlayCardAction play, bool playedFromBottom)
            : base(gameController)
        {
            CardPlayed = card;
            IsPutIntoPlay = isPutIntoPlay;
            TurnTakerController = ttc;
            Origin = origin;
            PlayCardAction = play;
            PlayedFromBottom = playedFromBottom;
        }

        /// <summary>
        /// Same as the other constructor but also records the card source; the card parameter here
        /// is named target yet fills CardPlayed.
        /// </summary>
        public CompletedCardPlayAction(CardSource cardSource, Card target, bool isPutIntoPlay, TurnTakerController ttc, Location origin, PlayCardAction play, bool playedFromBottom)
            : this(cardSource.GameController, target, isPutIntoPlay, ttc, origin, play, playedFromBottom)
        {
            this.CardSource = cardSource;
        }

        public Card CardPlayed { get; set; }

        public bool IsPutIntoPlay { get; set; }

        public TurnTakerController TurnTakerController { get; set; }

        public Location Origin { get; set; }

        public PlayCardAction PlayCardAction { get; set; }

        public bool PlayedFromBottom { get; set; }

        public override string ToString()
        {
            return string.Format("[CompletedCardPlayAction: CardPlayed={0}", CardPlayed.Title + "]");
        }

        protected override IEnumerator DoActionOnSuccess()
        {
            yield return null;
        }
    }
}
