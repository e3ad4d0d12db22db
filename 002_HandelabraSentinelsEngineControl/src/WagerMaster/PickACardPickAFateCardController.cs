/*
 * Runs a guessing game against the owning turn taker's deck. A player picks one keyword from all
 * keywords found on that deck's cards, and then the top card is revealed. If the revealed card
 * carries the chosen keyword it is discarded, otherwise it is played. Each step waits for the
 * previous one, and results are passed back through stored lists rather than return values. An
 * empty deck skips everything and only posts a message.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.WagerMaster
{
    public class PickACardPickAFateCardController : CardController
    {
        public PickACardPickAFateCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            if (this.TurnTaker.Deck.Cards.Count() > 0)
            {
                // The choice list merges printed keywords with any the game controller adds,
                // removes duplicates and sorts alphabetically. For example, one card with
                // {one-shot} and another with {ongoing, one-shot} give [one-shot, ongoing].
                IOrderedEnumerable<string> keywords = this.TurnTaker.Deck.Cards.SelectMany((Card c) => c.Definition.Keywords.Concat(this.GameController.GetAdditionalKeywords(c))).Distinct().OrderBy((string s) => s);
                List<SelectWordDecision> storedResults = new List<SelectWordDecision>();
                // The decision is written into storedResults rather than returned, so it can only
                // be read after this coroutine has finished.
                IEnumerator selectWordCoroutine = SelectWord(DecisionMaker, keywords, SelectionType.SelectKeyword, storedResults, false);
                if (this.UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(selectWordCoroutine);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(selectWordCoroutine);
                    yield return null;
                }
                // If no word was selected, nothing is revealed and the card's effect ends here.
                if (this.DidSelectWord(storedResults))
                {
                    string keyword = this.GetSelectedWord(storedResults);
                    List<Card> revealStored = new List<Card>();
                    // One card is revealed and shown in a message, and revealStored receives it.
                    IEnumerator revealedCardCoroutine = this.RevealCards(this.TurnTaker.Deck, 1, revealStored, false, RevealedCardDisplay.Message, null);
                    if (this.UseUnityCoroutines)
                    {
                        yield return this.GameController.StartCoroutine(revealedCardCoroutine);
                    }
                    else
                    {
                        this.GameController.ExhaustCoroutine(revealedCardCoroutine);
                        yield return null;
                    }
                    // FirstOrDefault covers a reveal that produced no card; in that case neither a
                    // discard nor a play happens.
                    Card revealedCard = revealStored.FirstOrDefault();
                    if (revealedCard != null)
                    {
                        // The match checks printed keywords and controller-added keywords, the
                        // same two sources used to build the list, so every offered word can
                        // match.
                        if (revealedCard.DoKeywordsContain(keyword, false, false) || this.GameController.GetAdditionalKeywords(revealedCard).Contains(keyword))
                        {
                            // On a match, the top card of the revealed location, which is the card
                            // just revealed, is discarded with no restriction on which card
                            // qualifies.
                            revealedCardCoroutine = this.DiscardTopCard(this.TurnTaker.Revealed, null, null, (Card c) => true);
                        }
                        else
                        {
                            // On a miss the revealed card is played. The same variable is reused
                            // so that the single run block below handles either outcome.
                            revealedCardCoroutine = this.PlayCard(revealedCard, true, null, false, null, false, null);
                        }
                        if (this.UseUnityCoroutines)
                        {
                            yield return this.GameController.StartCoroutine(revealedCardCoroutine);
                        }
                        else
                        {
                            this.GameController.ExhaustCoroutine(revealedCardCoroutine);
                            yield return null;
                        }
                    }
                }
            }
            else
            {
                // With an empty deck, the player is told why nothing happens and the method exits
                // without asking for a keyword.
                IEnumerator coroutine = this.SendMessage(this.TurnTaker.Name + "'s deck has no cards for " + base.Card.Title + " to reveal.", Priority.Medium, null, false);
                if (this.UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
                yield break;
            }
            yield break;
        }
    }
}
