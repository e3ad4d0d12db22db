/*
 * Resolves a one-shot villain card in a fixed order. It reveals the top {H} cards of the villain
 * deck, and the reveal helper puts diversion cards from among them into play. The remaining
 * reveals go back into the deck, the deck is shuffled, and the top card of the villain deck is
 * then played. When the deck is empty, the card only posts a message before that final play. Each
 * step runs through the engine's coroutine pattern, yielded under Unity and exhausted directly
 * otherwise.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;


namespace Handelabra.Sentinels.Engine.Controller.MissInformation
{
    public class DiversionaryTacticsCardController : CardController
    {
        public DiversionaryTacticsCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            
        }

        public override IEnumerator Play()
        {
            //{Villain} plays the top {H} cards of {VillainDeck}. Play a {Diversion} card from among them. Shuffle the remaining cards into {VillainDeck}.

            if (base.TurnTaker.Deck.Cards.Count() > 0)
            {
                // Gathers the revealed cards the helper discards instead of putting into play, so
                // they can be moved back into the deck below.
                List<Card> discardedCards = new List<Card>();
                // The diversion criteria choose which reveals the helper may put into play, and
                // the others are recorded in discardedCards. With H = 4, four cards are revealed,
                // and any non-diversion cards among them end up in the list.
                IEnumerator coroutine = RevealCards_PutSomeIntoPlay_DiscardRemaining(base.TurnTaker.Deck, this.H, new LinqCardCriteria((Card c) => c.IsDiversion, "diversion"), true, discardedCards: discardedCards);
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(coroutine);
                }
                // Moving only the discarded reveals back and shuffling the deck returns them, as the card
                // text asks.
                coroutine = base.GameController.MoveCards(base.TurnTakerController, discardedCards, base.TurnTaker.Deck, cardSource: GetCardSource());
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(coroutine);
                }
                // The shuffle runs after the move so the returned cards are mixed in with the rest
                // of the deck.
                coroutine = base.GameController.ShuffleCards(base.TurnTaker.Deck, cardSource: GetCardSource());
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(coroutine);
                }
            }
            else
            {
                // With an empty deck nothing is revealed, moved or shuffled, and only this
                // low-priority message is sent.
                IEnumerator coroutine = SendMessage("There are no cards in the villain deck to reveal.", Priority.Low, null, false);
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(coroutine);
                }
            }
            // Runs after both branches and after any shuffle, so the card played is whatever is
            // now on top of the villain deck, diversion or not.
            IEnumerator playDiversion = PlayTopCardOfDeck(base.TurnTakerController, false, 1);

            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(playDiversion);
            }
            else
            {
                base.GameController.ExhaustCoroutine(playDiversion);
            }
            yield break;
        }
    }
}
