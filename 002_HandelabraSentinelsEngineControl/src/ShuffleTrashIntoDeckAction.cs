/*
 * Moves every card from a turn taker's trash into its deck and then shuffles the deck. Three steps
 * run in order: a message, the bulk move, and the shuffle, each as a nested coroutine. Each step
 * is either yielded through StartCoroutine when Unity coroutines are in use, or run to completion
 * with ExhaustCoroutine before a single null yield. In both cases a step starts only after the
 * previous one has finished.
 */
using System.Collections;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class ShuffleTrashIntoDeckAction : GameAction
    {
        public ShuffleTrashIntoDeckAction(GameController gameController, TurnTakerController turnTakerController, bool necessaryToPlayCard)
            : base(gameController)
        {
            this.TurnTakerController = turnTakerController;
            NecessaryToPlayCard = necessaryToPlayCard;
        }

        public ShuffleTrashIntoDeckAction(CardSource cardSource, TurnTakerController turnTakerController, bool necessaryToPlayCard)
            : this(cardSource.GameController, turnTakerController, necessaryToPlayCard)
        {
            this.CardSource = cardSource;
        }

        public TurnTakerController TurnTakerController { get; private set; }

        public bool NecessaryToPlayCard { get; private set; }

        protected override IEnumerator DoActionOnSuccess()
        {
            Location trash = this.TurnTakerController.TurnTaker.Trash;
            Location deck = this.TurnTakerController.TurnTaker.Deck;
            // The message is skipped only when both the trash and the deck are empty.
            if (trash.HasCards || deck.HasCards)
            {
                IEnumerator coroutine = GameController.SendMessageAction(this.TurnTakerController.Name + " reshuffles their trash into their deck.", Priority.Medium, null, null, false);
                if (UseUnityCoroutines)
                    yield return GameController.StartCoroutine(coroutine);
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }

            // put the cards back into the deck
            if (trash.HasCards)
            {
                // Skipped when the trash is empty, so BulkMoveCards is only called when there are
                // cards to move.
                IEnumerator coroutine = GameController.BulkMoveCards(this.TurnTakerController, trash.Cards, deck, false, true, null, false, this.CardSource);
                if (UseUnityCoroutines)
                    yield return GameController.StartCoroutine(coroutine);
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }

            // shuffle the deck
            {
                // The shuffle runs in every case, even when the deck is empty.
                IEnumerator coroutine = GameController.ShuffleCards(deck, this.CardSource);
                if (UseUnityCoroutines)
                    yield return GameController.StartCoroutine(coroutine);
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }
        }
    }
}
