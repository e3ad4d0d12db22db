/*
 * Represents a card entering play as a game action. Its success step only writes a journal record
 * naming the card and, if there is one, the card that caused it.
 */
using System;
using System.Collections;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class CardEntersPlayAction : EntersPlayAction
    {
        public CardEntersPlayAction(GameController gameController, Card card, bool isPutIntoPlay, TurnTakerController ttc, Location origin)
            : base(gameController)
        {
            CardEnteringPlay = card;
            IsPutIntoPlay = isPutIntoPlay;
            TurnTakerController = ttc;
            Origin = origin;
        }

        public CardEntersPlayAction(CardSource cardSource, Card target, bool isPutIntoPlay, TurnTakerController ttc, Location origin)
            : this(cardSource.GameController, target, isPutIntoPlay, ttc, origin)
        {
            CardSource = cardSource;
        }

        public Card CardEnteringPlay { get; set; }

        public bool IsPutIntoPlay { get; set; }

        public TurnTakerController TurnTakerController { get; set; }

        /// <summary>
        /// In the case of a permanent played on the board, we need the original play area.
        /// </summary>
        public Location Origin { get; set; }


        public override string ToString()
        {
            // The closing bracket is appended to the title, giving "[CardEntersPlay:
            // CardEnteringPlay=Title]".
            return String.Format("[CardEntersPlay: CardEnteringPlay={0}", CardEnteringPlay.Title + "]");
        }

        protected override IEnumerator DoActionOnSuccess()
        {
            // A null card source is journaled as a null source card instead of being dereferenced.
            Card cardSource = CardSource != null ? CardSource.Card : null;
            GameController.Game.Journal.RecordCardEntersPlay(cardSource, CardEnteringPlay);
            yield return null;
        }
    }
}
