/*
 * Finds the hero with the most cards in hand, reveals the top card of their deck, and lets that
 * hero discard a card from hand that shares keywords with the revealed card. The keywords combine
 * the card's printed definition with any the game controller adds. A message reports the discarded
 * card or the lack of a match. The revealed card then goes to its owner's trash whatever the hero
 * did. Each step reads its input from a list filled by the step before.
 */
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;
using System;

namespace Handelabra.Sentinels.Engine.Controller.LaCapitanTeam
{
    public class OffTiempoCardController : CardController
    {
        public OffTiempoCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            // Filled by the search; if it stays empty, the card ends with no further effect.
            var storedResults = new List<TurnTaker>();

            //SELECT A HERO TURNTAKER WITH THE MOST CARDS IN THEIR HAND
            var findHero = this.FindHeroWithMostCardsInHand(storedResults);
            if (this.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(findHero);
            }
            else
            {
                this.GameController.ExhaustCoroutine(findHero);
                yield return null;
            }

            // Only the first returned turn taker is used.
            var heroTurnTaker = storedResults.FirstOrDefault();
            if (heroTurnTaker != null)
            {
                //THAT HERO'S PLAYER REVEALS THE TOP CARD OF THEIR DECK
                var hero = this.FindHeroTurnTakerController(heroTurnTaker as HeroTurnTaker);

                var revealedCard = new List<Card>();

                // One card is revealed into revealedCard; if nothing comes back, the rest of the
                // card is skipped.
                var reveal = this.RevealCards(heroTurnTaker.Deck, 1, revealedCard);
                if (this.UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(reveal);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(reveal);
                    yield return null;
                }


                var card = revealedCard.FirstOrDefault();
                if (card != null)
                {
                    //GET THE KEYWORDS ON THAT CARD
                    var keywords = card.Definition.Keywords.Concat(this.GameController.GetAdditionalKeywords(card));
                    // Description for the discard prompt: a single keyword reads "with keyword"
                    // plus its name, and two or more read "with keywords" plus the comma-joined
                    // names.
                    Func<string> keywordDesc = () => "with " + (keywords.Count() == 1 ? "keyword" : "keywords") + " " + keywords.ToCommaList();

                    //THAT HERO MAY DISCARD A CARD WITH THAT KEYWORD
                    var storedDiscards = new List<DiscardCardAction>();
                    // Only cards in this hero's hand that pass DoKeywordsContain against the
                    // revealed card's keywords qualify. Discard records are captured so the
                    // outcome can be reported.
                    var discard = this.DiscardCards(hero, new LinqCardCriteria((Card c) => c.Location == hero.HeroTurnTaker.Hand && c.DoKeywordsContain(keywords), keywordDesc, false, true), storedDiscards);
                    if (this.UseUnityCoroutines)
                    {
                        yield return this.GameController.StartCoroutine(discard);
                    }
                    else
                    {
                        this.GameController.ExhaustCoroutine(discard);
                        yield return null;
                    }

                    //CHECK IF THEY DISCARDED A CARD
                    if (storedDiscards.Count() == 1)
                    {
                        // Exactly one discard record leads here; the discarded card is attached to
                        // the message.
                        var discardedCard = storedDiscards.FirstOrDefault();
                        if (discardedCard != null)
                        {
                            //MESSAGE ABOUT THE CARD DISCARDED
                            var cards = new List<Card>();
                            cards.Add(discardedCard.CardToDiscard);
                            var message = SendMessage(hero.Name + " discarded " + discardedCard.CardToDiscard.Title + ".", Priority.Low, cards, false);
                            if (this.UseUnityCoroutines)
                            {
                                yield return this.GameController.StartCoroutine(message);
                            }
                            else
                            {
                                this.GameController.ExhaustCoroutine(message);
                                yield return null;
                            }
                        }
                    }
                    else if(storedDiscards.Count()<1)
                    {
                        // Zero discard records produce this message; two or more produce no
                        // message at all.
                        var message = SendMessage(hero.Name + " does not have any matching cards in their hand.");
                        if (this.UseUnityCoroutines)
                        {
                            yield return this.GameController.StartCoroutine(message);
                        }
                        else
                        {
                            this.GameController.ExhaustCoroutine(message);
                            yield return null;
                        }
                    }


                    //THAT PLAYER DISCARDS THAT CARD
                    var destroy = this.MoveCard(card, card.Owner.Trash, false, false, false, true, false, null, TurnTaker, null, false, false, true);
                    // The revealed card is moved to its owner's trash after the discard step in
                    // every case, whether or not anything matched.
                    if (this.UseUnityCoroutines)
                    {
                        yield return this.GameController.StartCoroutine(destroy);
                    }
                    else
                    {
                        this.GameController.ExhaustCoroutine(destroy);
                        yield return null;
                    }


                }

            }
        }





    }
}
