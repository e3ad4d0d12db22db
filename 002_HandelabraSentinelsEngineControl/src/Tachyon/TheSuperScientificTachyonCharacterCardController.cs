/*
 * The character card for a hero with three incapacitated abilities and a power that works on
 * decks. The abilities let a player destroy an ongoing card, have a hero play a card, or move the
 * bottom card of a chosen turn taker's deck back into that deck, reported as going to the top. The
 * power reveals two cards from a chosen deck. If the two share a keyword, counting keywords
 * granted by the game controller, both are played; if not, the player picks which to discard first
 * and both go to the deck owner's trash. A one-card deck has its card discarded instead. Whenever
 * a deck is chosen, the power ends by cleaning up the owner's revealed location into that deck.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller.Tachyon
{
	public class TheSuperScientificTachyonCharacterCardController : HeroCharacterCardController
	{
		public TheSuperScientificTachyonCharacterCardController(Card card, TurnTakerController turnTakerController)
		: base(card, turnTakerController)
		{
		}

        public override IEnumerator UseIncapacitatedAbility(int index)
        {
            switch(index)
            {
                case 0:
                    {
                        // The criteria test only IsOngoing and set no limit on owner. The false
                        // flag is passed through to SelectAndDestroyCard as given.
                        IEnumerator destroy = base.SelectAndDestroyCard(this.HeroTurnTakerController, new LinqCardCriteria((Card c) => c.IsOngoing, "ongoing", true, false, null, null), false);
                        if (base.UseUnityCoroutines)
                        {
                            yield return base.GameController.StartCoroutine(destroy);
                        }
                        else
                        {
                            base.GameController.ExhaustCoroutine(destroy);
                            yield return null;
                        }
                        break;
                    }
                case 1:
                    {
                        // Both choices, which hero plays and which card, are made inside
                        // SelectHeroToPlayCard; the flags are passed through unchanged.
                        IEnumerator employReserveForce = base.SelectHeroToPlayCard(this.HeroTurnTakerController, false, true, false, null, null, null, false, true);
                        if (base.UseUnityCoroutines)
                        {
                            yield return base.GameController.StartCoroutine(employReserveForce);
                        }
                        else
                        {
                            base.GameController.ExhaustCoroutine(employReserveForce);
                            yield return null;
                        }
                        break;
                    }
                case 2:
                    {
                        List<SelectTurnTakerDecision> resultTurnTakers = new List<SelectTurnTakerDecision>();
                        // No filter is passed here, so this selection is not limited to heroes.
                        IEnumerator displayAFoesCards = base.SelectTurnTaker(this.HeroTurnTakerController, SelectionType.RevealCards, resultTurnTakers, false, false, null, null, null);
                        if (base.UseUnityCoroutines)
                        {
                            yield return base.GameController.StartCoroutine(displayAFoesCards);
                        }
                        else
                        {
                            base.GameController.ExhaustCoroutine(displayAFoesCards);
                            yield return null;
                        }
                        // Takes the first completed decision that names a turn taker; otherwise
                        // turnTaker is null and the ability does nothing.
                        TurnTaker turnTaker = (from d in (from d in resultTurnTakers
                                                          where d.Completed && d.SelectedTurnTaker != null
                                                          select d)
                                               select d.SelectedTurnTaker).FirstOrDefault<TurnTaker>();
                        if (turnTaker != null)
                        {
                            // BottomCard is read before the count check and is used only when the
                            // deck holds at least one card.
                            Card card = turnTaker.Deck.BottomCard;
                            IEnumerator message;
                            // There are three cases. With more than one card, the bottom card is
                            // moved within the deck. With exactly one card, only a message is
                            // sent, because that card is both top and bottom. With an empty deck,
                            // only the empty message is sent.
                            if (turnTaker.Deck.Cards.Count<Card>() > 1)
                            {
                                IEnumerator move = this.MoveCard(card, turnTaker.Deck, false, false, false, true, false, null, null, null, false, false, false);
                                // The message is built now but sent after the move has run, below.
                                message = base.SendMessage(TurnTaker.Name + " moves " + card.Title + " from the bottom to the top of " + turnTaker.Deck.GetFriendlyName() + ".", Priority.Medium, new Card[]
                                {
                                    card
                                }, false);
                                if (base.UseUnityCoroutines)
                                {
                                    yield return base.GameController.StartCoroutine(move);
                                }
                                else
                                {
                                    base.GameController.ExhaustCoroutine(move);
                                    yield return null;
                                }
                            }
                            else if (turnTaker.Deck.Cards.Count<Card>() == 1)
                            {
                                message = base.SendMessage(card.Title + " is the only card in " + turnTaker.Deck.GetFriendlyName() + ".", Priority.Medium, new Card[]
                                {
                                    card
                                }, false);
                            }
                            else
                            {
                                message = base.SendMessage(turnTaker.Deck.GetFriendlyName() + " is empty.", Priority.Medium, null, false);
                            }
                            // The message for whichever case applied is always sent last.
                            if (base.UseUnityCoroutines)
                            {
                                yield return base.GameController.StartCoroutine(message);
                            }
                            else
                            {
                                base.GameController.ExhaustCoroutine(message);
                                yield return null;
                            }
                        }
                        break;
                    }
            }
            // An index other than 0, 1 or 2 matches no case and only reaches this yield.
            yield return null;
        }

        public override IEnumerator UsePower(int index = 0)
        {
            List<SelectLocationDecision> storedResults = new List<SelectLocationDecision>();
            // The location filter accepts every location SelectADeck offers, so any deck can be
            // chosen, not only this hero's.
            IEnumerator choosePlayerDeck = base.SelectADeck(this.HeroTurnTakerController, SelectionType.RevealCardsFromDeck, (Location l) => true, storedResults, false);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(choosePlayerDeck);
            }
            else
            {
                base.GameController.ExhaustCoroutine(choosePlayerDeck);
                yield return null;
            }
            // DidSelectDeck guards everything that follows, including the cleanup, so with no deck
            // chosen the power does nothing more.
            if (this.DidSelectDeck(storedResults))
            {
                Location deck = storedResults.First<SelectLocationDecision>().SelectedLocation.Location;
                // A one-card deck cannot give two cards to compare, so that card goes straight to
                // trash. An empty deck takes the else branch, where fewer than two revealed cards
                // means nothing is played or discarded.
                if (deck.Cards.Count<Card>() == 1)
                {
                    CardController revealedCard = base.GameController.FindCardController(deck.TopCard);
                    // The high-priority message explains the forced discard before the card moves.
                    choosePlayerDeck = base.GameController.SendMessageAction(revealedCard.Card.Title + " was the only card in " + deck.GetFriendlyName() + ". It must be discarded.", Priority.High, base.GetCardSource(null), new Card[]
                    {
                        revealedCard.Card
                    }, false);
                    if (base.UseUnityCoroutines)
                    {
                        yield return base.GameController.StartCoroutine(choosePlayerDeck);
                    }
                    else
                    {
                        base.GameController.ExhaustCoroutine(choosePlayerDeck);
                        yield return null;
                    }
                    // The card goes to the trash of the deck's owner, which can be another turn
                    // taker, with this hero's turn taker passed in the same slot as in the
                    // discards below.
                    choosePlayerDeck = this.MoveCard(revealedCard.Card, deck.OwnerTurnTaker.Trash, false, false, false, true, false, null, base.TurnTaker, null, false, false, false);
                    if (base.UseUnityCoroutines)
                    {
                        yield return base.GameController.StartCoroutine(choosePlayerDeck);
                    }
                    else
                    {
                        base.GameController.ExhaustCoroutine(choosePlayerDeck);
                        yield return null;
                    }
                }
                else
                {
                    List<Card> revealedCards = new List<Card>();
                    // The revealed cards are collected in revealedCards, which later feeds both
                    // the play predicate and the discard choice. RevealedCardDisplay.None is
                    // passed, so RevealCards is given no display mode.
                    IEnumerator getNextTwoCards = base.RevealCards(deck, 2, revealedCards, true, RevealedCardDisplay.None, null);
                    if (base.UseUnityCoroutines)
                    {
                        yield return base.GameController.StartCoroutine(getNextTwoCards);
                    }
                    else
                    {
                        base.GameController.ExhaustCoroutine(getNextTwoCards);
                        yield return null;
                    }
                    // Only a full pair is resolved. With fewer than two revealed cards, nothing is
                    // played or discarded, and the cleanup step handles whatever was revealed.
                    if (revealedCards.Count == 2)
                    {
                        Card card = revealedCards.First<Card>();
                        // Each card's keywords are its printed ones plus any the game controller
                        // adds at this moment, so granted keywords count toward a match.
                        var firstCardKeywords = card.Definition.Keywords.Concat(base.GameController.GetAdditionalKeywords(card));
                        Card secondCard = revealedCards.Last<Card>();
                        var secondCardKeywords = secondCard.Definition.Keywords;
                        secondCardKeywords = secondCardKeywords.Concat(base.GameController.GetAdditionalKeywords(secondCard));
                        // For example, first {ongoing, limited} against second {ongoing} gives an
                        // intersection of one keyword, so both are played; {one-shot} against
                        // {equipment} gives 0 and leads to the discard branch.
                        if (firstCardKeywords.Intersect(secondCardKeywords).Count() > 0)
                        {
                            // The predicate matches only the cards in revealedCards, so no other
                            // card can be played through this call. This hero's controller makes
                            // the decisions.
                            choosePlayerDeck = PlayCards(this.HeroTurnTakerController, (Card c) => revealedCards.Contains(c), false, true, null, null, false, null, null, null, base.TurnTaker);
                            if (base.UseUnityCoroutines)
                            {
                                yield return base.GameController.StartCoroutine(choosePlayerDeck);
                            }
                            else
                            {
                                base.GameController.ExhaustCoroutine(choosePlayerDeck);
                                yield return null;
                            }
                        }
                        else
                        {
                            List<SelectCardDecision> selectedCards = new List<SelectCardDecision>();
                            // The player picks one of the revealed cards. Since both are
                            // discarded, the choice only sets the order of the two discards.
                            IEnumerator chooseOneToDiscard = base.SelectCard(this.HeroTurnTakerController, SelectionType.DiscardCard, revealedCards, selectedCards, false, true, false);
                            if (base.UseUnityCoroutines)
                            {
                                yield return base.GameController.StartCoroutine(chooseOneToDiscard);
                            }
                            else
                            {
                                base.GameController.ExhaustCoroutine(chooseOneToDiscard);
                                yield return null;
                            }
                            Card firstToDiscard = (from d in (from d in selectedCards
                                                              where d.Completed && d.SelectedCard != null
                                                              select d)
                                                   select d.SelectedCard).FirstOrDefault<Card>();
                            // If no choice was completed, neither card is discarded here, and both
                            // are left for the cleanup step.
                            if (firstToDiscard != null)
                            {
                                IEnumerator discardFirst = this.MoveCard(firstToDiscard, deck.OwnerTurnTaker.Trash, false, false, false, true, false, null, base.TurnTaker, null, false, false, false);
                                // The other card is found by excluding the chosen one; with
                                // exactly two revealed cards, this is the remaining card.
                                Card secondToDiscard = revealedCards.First((Card c) => c != firstToDiscard);
                                IEnumerator discardSecond = this.MoveCard(secondToDiscard, deck.OwnerTurnTaker.Trash, false, false, false, true, false, null, base.TurnTaker, null, false, false, false);
                                if (base.UseUnityCoroutines)
                                {
                                    // In both branches the chosen card is discarded first, then
                                    // the other, each to the deck owner's trash.
                                    yield return base.GameController.StartCoroutine(discardFirst);
                                    yield return base.GameController.StartCoroutine(discardSecond);
                                }
                                else
                                {
                                    base.GameController.ExhaustCoroutine(discardFirst);
                                    base.GameController.ExhaustCoroutine(discardSecond);
                                    yield return null;
                                }
                            }
                        }
                    }
                }
                // Only the deck owner's revealed location is cleaned up, into the chosen deck.
                List<Location> movingCardsHomeLocations = new List<Location>()
                {
                    deck.OwnerTurnTaker.Revealed
                };
                // Runs after every branch above, including the one-card case and the case where no
                // discard was chosen, so revealed cards that were neither played nor discarded are
                // dealt with here.
                IEnumerator cleanup = this.CleanupCardsAtLocations(movingCardsHomeLocations, deck, true, true, false, false, false, true);
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(cleanup);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(cleanup);
                    yield return null;
                }
            }
            // Reached whether or not a deck was chosen, so the power always ends with this single
            // yield.
            yield return null;
        }
    }
}
