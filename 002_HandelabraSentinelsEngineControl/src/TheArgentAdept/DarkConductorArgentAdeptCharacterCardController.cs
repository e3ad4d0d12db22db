/*
 * This hero character variant has one power and three incapacitated abilities. The power lets the
 * player pick two decks, reveals the top card of each, and plays one of the revealed cards. It
 * then moves the card left revealed to its owner's trash, with a message. The incapacitated
 * abilities let a hero play a card, let a hero draw a card, or destroy an in-play target with 2 or
 * fewer HP.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheArgentAdept
{
    public class DarkConductorArgentAdeptCharacterCardController : HeroCharacterCardController
    {
        public DarkConductorArgentAdeptCharacterCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override IEnumerator UsePower(int index = 0)
        {
            // Deck choices are collected here; the predicate accepts every location offered.
            List<SelectLocationDecision> storedResults = new List<SelectLocationDecision>();
            IEnumerator coroutine = base.SelectDecks(this.DecisionMaker, 2, SelectionType.RevealCardsFromDeck, (Location l) => true, storedResults, false);
            if (base.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(coroutine);
            }
            // Only completed selections with a location are kept, so a selection that did not
            // complete is skipped.
            IEnumerable<Location> decks = from l in storedResults where l.Completed && l.SelectedLocation.Location != null select l.SelectedLocation.Location;
            List<Card> storedCards = new List<Card>();
            // decks is a lazy query, re-evaluated on each Count and ElementAt call. storedResults
            // does not change in the loop, so each pass sees the same decks. Each revealed card is
            // added to the shared storedCards list.
            for (int i = 0; i < decks.Count(); i++)
            {
                coroutine = base.RevealCards(decks.ElementAt(i), 1, storedCards, false, RevealedCardDisplay.Message);
                if (base.UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(coroutine);
                }
            }
            // If nothing was revealed, no card is played or discarded.
            if (storedCards.Count() > 0)
            {
                // The choice is restricted to cards revealed by this power.
                coroutine = base.SelectAndPlayCard(this.DecisionMaker, (Card c) => storedCards.Contains(c), false, true, null);
                if (base.UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(coroutine);
                }
                // A card still in a revealed location after the play is the one not chosen.
                // FirstOrDefault returns null when none is left, for example when one deck was
                // revealed and its card was played.
                Card otherCard = storedCards.Where(c => c.Location.IsRevealed).FirstOrDefault();
                if (otherCard != null)
                {
                    List<Card> associatedCards = new List<Card>();
                    associatedCards.Add(otherCard);
                    // The message names this card and the discarded card, and is sent before the
                    // move.
                    coroutine = base.SendMessage(this.Card.Title + " put " + otherCard.Title + " into the trash.", Priority.Low, associatedCards);
                    if (base.UseUnityCoroutines)
                    {
                        yield return this.GameController.StartCoroutine(coroutine);
                    }
                    else
                    {
                        this.GameController.ExhaustCoroutine(coroutine);
                    }
                    // The trash comes from the card's owner, so a card revealed from another
                    // player's deck goes to that player's trash.
                    coroutine = base.MoveCard(otherCard, otherCard.Owner.Trash, false, false, false, true, false, null, null, null, false, false, false);
                    if (base.UseUnityCoroutines)
                    {
                        yield return this.GameController.StartCoroutine(coroutine);
                    }
                    else
                    {
                        this.GameController.ExhaustCoroutine(coroutine);
                    }
                }
            }
        }

        public override IEnumerator UseIncapacitatedAbility(int index)
        {
            // Index 0 lets a hero play a card, 1 lets a hero draw, and 2 destroys a low-HP target.
            // Any other index does nothing.
            switch (index)
            {
                case 0:
                    // The acting hero turn taker is passed, and the engine lets a hero be selected
                    // to play a card.
                    IEnumerator coroutine = base.SelectHeroToPlayCard(this.HeroTurnTakerController, false, true, false, null, null, null, false, true);
                    if (base.UseUnityCoroutines)
                    {
                        yield return this.GameController.StartCoroutine(coroutine);
                    }
                    else
                    {
                        this.GameController.ExhaustCoroutine(coroutine);
                    }
                    break;
                case 1:
                    // The engine lets a hero be selected to draw a card.
                    coroutine = base.SelectHeroToDrawCard(this.DecisionMaker, false, true, false, null, null, null);
                    if (base.UseUnityCoroutines)
                    {
                        yield return this.GameController.StartCoroutine(coroutine);
                    }
                    else
                    {
                        this.GameController.ExhaustCoroutine(coroutine);
                    }
                    break;
                case 2:
                    // The test 2 >= c.HitPoints means a target at 2 HP qualifies and one at 3 does
                    // not; only targets in play are offered.
                    coroutine = base.SelectAndDestroyCard(this.DecisionMaker, new LinqCardCriteria((Card c) => c.IsInPlay && c.IsTarget && 2 >= c.HitPoints), optional: false);
                    if (base.UseUnityCoroutines)
                    {
                        yield return this.GameController.StartCoroutine(coroutine);
                    }
                    else
                    {
                        this.GameController.ExhaustCoroutine(coroutine);
                    }
                    break;
                default:
                    break;
            }
        }
    }
}
