/*
 * Reveals up to three cards from the owner's deck and lets the hero move one into hand. One of the
 * cards that remain then goes back on top of the deck and the next goes to the bottom. Each engine
 * step runs as a coroutine: the game controller starts it when Unity coroutines are in use, and
 * otherwise it is exhausted inline. The local revealedCards list is the shared state: the hand and
 * top-of-deck moves remove their card from it, so later steps only offer what is left. A final
 * cleanup returns anything still in the revealed location to the deck.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;


namespace Handelabra.Sentinels.Engine.Controller.TheVisionary
{
    public class ForesightCardController : CardController
    {
        //==============================================================
        // When you use this power, reveal the top 3 cards of your deck.
        // Put 1 into your hand. Put 1 on top of your deck and the
        // other on the bottom of your deck.
        //==============================================================

        public ForesightCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator UsePower(int index = 0)
        {
            // Stays false after a full three-card reveal; it becomes true only when the deck
            // yielded fewer than three cards, and only the hand choice uses it.
            bool optional = false;

            List<Card> revealedCards = new List<Card>();
            // RevealCards fills revealedCards with what was actually revealed, which can be fewer
            // than 3 when the deck is short; a 2-card deck gives a count of 2 here.
            IEnumerator revealE = this.RevealCards(base.TurnTaker.Deck, 3, revealedCards);
            // With Unity coroutines the step is started through the controller and awaited.
            // Otherwise ExhaustCoroutine runs it to completion inline and one null is yielded. The
            // same branch follows every step below.
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(revealE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(revealE);
                yield return null;
            }

            // An empty reveal skips every selection and move, leaving only the cleanup at the end.
            if (revealedCards.Count() > 0)
            {
                // A count of 1 or 2 means the deck ran short: the player is told the count before
                // choosing, and the hand choice becomes optional.
                if (revealedCards.Count() <= 2)
                {
                    int cardCount = revealedCards.Count();
                    IEnumerator resultMessageE = this.SendMessage("There " + cardCount.ToString_IsOrAre() + " only " + cardCount + " " + cardCount.ToString_CardOrCards() + " in " + TurnTaker.Name + "'s deck.", Priority.High);
                    if (base.UseUnityCoroutines)
                    {
                        yield return base.GameController.StartCoroutine(resultMessageE);
                    }
                    else
                    {
                        base.GameController.ExhaustCoroutine(resultMessageE);
                        yield return null;
                    }
                    optional = true;
                }

                //STEP 1: PUT ONE INTO YOUR HAND
                List<SelectCardDecision> selectCardDecision = new List<SelectCardDecision>();
                IEnumerator selectCard = this.SelectCard(base.HeroTurnTakerController, SelectionType.MoveCardToHand, revealedCards, selectCardDecision, optional: optional);
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(selectCard);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(selectCard);
                    yield return null;
                }

                // Only a completed decision counts; if the optional choice is declined, no card
                // goes to hand and every revealed card stays in the list.
                Card cardToPutInHand = (from d in selectCardDecision where d.Completed select d.SelectedCard).FirstOrDefault();

                //Move that selected card to your hand.
                if (cardToPutInHand != null)
                {
                    IEnumerator moveToHand = this.MoveCard(cardToPutInHand, base.HeroTurnTaker.Hand, showMessage: false, decisionSources: selectCardDecision.CastEnumerable<SelectCardDecision, IDecision>());
                    // Removing the card from the list keeps the top-of-deck selection from
                    // offering it; the move itself still runs just after.
                    revealedCards.Remove(cardToPutInHand);
                    if (base.UseUnityCoroutines)
                    {
                        yield return base.GameController.StartCoroutine(moveToHand);
                    }
                    else
                    {
                        base.GameController.ExhaustCoroutine(moveToHand);
                        yield return null;
                    }
                }

                //STEP 2: PUT ONE ON TOP OF YOUR DECK
                if (revealedCards.Count() > 1)
                {
                    //if there's more than one card left, choose the one to put on top of the deck
                    selectCardDecision = new List<SelectCardDecision>();
                    // Reached only when two or more cards remain. Example: three revealed with one
                    // taken to hand leaves two, or a two-card reveal where the hand choice was
                    // declined.
                    selectCard = this.SelectCard(base.HeroTurnTakerController, SelectionType.MoveCardOnDeck, revealedCards, selectCardDecision);
                    if (base.UseUnityCoroutines)
                    {
                        yield return base.GameController.StartCoroutine(selectCard);
                    }
                    else
                    {
                        base.GameController.ExhaustCoroutine(selectCard);
                        yield return null;
                    }

                    //Move that selected card on top of your deck.
                    Card cardToPutOnTop = (from d in selectCardDecision where d.SelectedCard != null select d.SelectedCard).FirstOrDefault();
                    if (cardToPutOnTop != null)
                    {
                        IEnumerator moveToTop = this.MoveCard(cardToPutOnTop, base.TurnTaker.Deck, showMessage: false, decisionSources: selectCardDecision.CastEnumerable<SelectCardDecision, IDecision>());
                        if (base.UseUnityCoroutines)
                        {
                            yield return base.GameController.StartCoroutine(moveToTop);
                        }
                        else
                        {
                            base.GameController.ExhaustCoroutine(moveToTop);
                            yield return null;
                        }

                        revealedCards.Remove(cardToPutOnTop);

                        // Only the first remaining card is sent to the bottom. With three revealed
                        // and one taken to hand, that is the single leftover; any further card is
                        // left for the cleanup step.
                        Card cardToPutAtBottom = revealedCards.FirstOrDefault();
                        if (cardToPutAtBottom != null)
                        {
                            // toBottom sends it beneath the deck, and the top-of-deck decision is
                            // passed again as its source.
                            IEnumerator moveCardAtBottom = this.MoveCard(cardToPutAtBottom, base.TurnTaker.Deck, toBottom: true, showMessage: false, decisionSources: selectCardDecision.CastEnumerable<SelectCardDecision, IDecision>());
                            if (base.UseUnityCoroutines)
                            {
                                yield return base.GameController.StartCoroutine(moveCardAtBottom);
                            }
                            else
                            {
                                base.GameController.ExhaustCoroutine(moveCardAtBottom);
                                yield return null;
                            }
                        }
                    }
                }
                else if (revealedCards.Count() == 1)
                {
                    //if there's only one card left, put it back on top of the deck
                    Card cardToOnTop = revealedCards.FirstOrDefault();
                    // A lone remaining card goes back on top with no choice, for example from a
                    // two-card reveal with one card taken to hand.
                    IEnumerator moveCardToTop = this.MoveCard(cardToOnTop, base.TurnTaker.Deck, showMessage: false);
                    if (base.UseUnityCoroutines)
                    {
                        yield return base.GameController.StartCoroutine(moveCardToTop);
                    }
                    else
                    {
                        base.GameController.ExhaustCoroutine(moveCardToTop);
                        yield return null;
                    }
                }
            }


            //STEP 3: RETURN ANY CARDS LEFT TO THE DECK
            //Move any card still in the revealed pile back to the deck
            List<Location> cardsLeftInRevealed = new List<Location>();
            // The cleanup works on the Revealed location itself, not the list, so it also catches
            // cards the steps above did not move.
            cardsLeftInRevealed.Add(base.TurnTaker.Revealed);
            IEnumerator returnToDeckE = this.CleanupCardsAtLocations(cardsLeftInRevealed, base.TurnTaker.Deck);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(returnToDeckE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(returnToDeckE);
                yield return null;
            }
            yield break;
        }
    }
}
