/*
 * Attaches this card to a character card of the hero with the fewest cards in play. At the end of
 * that hero's turn, it then makes them discard a random card from their hand.
 * DeterminePlayLocation first finds the hero and then a character card of theirs, and the second
 * step runs only after the first has filled its result list. The trigger's turn taker is captured
 * when triggers are added. The discard response, by contrast, reads the owner of the card's
 * location again when it fires, and does nothing unless that owner is a hero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.GloomWeaver
{
    public class IndigoPinCardController : CardController    
    {
        public IndigoPinCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        /// <summary>
        /// Finding the hero and then their character card are separate steps, each of which writes
        /// into its own result list.
        /// </summary>
        public override IEnumerator DeterminePlayLocation(List<MoveCardDestination> destination, bool isPutIntoPlay, List<IDecision> decisionSources, Location overridePlayArea = null, LinqTurnTakerCriteria additionalTurnTakerCriteria = null)
        {
            List<TurnTaker> storedResults = new List<TurnTaker>();

            //find the hero with the fewest cards in play
            IEnumerator coroutine = FindHeroWithFewestCardsInPlay(storedResults, 1, 1);

            // The hero search must complete before storedResults is read, so it is fully run,
            // either as a coroutine or to completion.
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);

                yield return null;
            }

            // If no hero was found or no destination list was given, no destination is added.
            if (storedResults.Count() > 0 && destination != null)
            {
                TurnTaker hero = storedResults.First();
                List<Card> storedCharacter = new List<Card>();

                //choose their character card
                coroutine = FindCharacterCard(hero, SelectionType.MoveCardNextToCard, storedCharacter, true);

                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(coroutine);

                    yield return null;
                }

                // If no character card was returned, card is null and the play location is left
                // unset.
                Card card = storedCharacter.FirstOrDefault();
                if (card != null)
                {
                    //move next to that card
                    destination.Add(new MoveCardDestination(card.NextToLocation, false, false, false));
                }
            }
        }

        public override void AddTriggers()
        {
            // Captured once when triggers are added, so the trigger fires on the turn of whoever
            // owned the location at that moment.
            TurnTaker turnTaker = Card.Location.OwnerTurnTaker;

            //At the end of the turn, they discard a card at random.
            AddEndOfTurnTrigger((TurnTaker tt) => tt == turnTaker, DiscardCardResponse, TriggerType.DiscardCard);
        }

        private IEnumerator DiscardCardResponse(PhaseChangeAction phaseChange)
        {
            List<Card> storedResults = new List<Card>();

            // Re-read when the trigger fires, rather than taken from the captured value in
            // AddTriggers.
            TurnTaker tt = Card.Location.OwnerTurnTaker;
            HeroTurnTakerController httc = null;

            // If the owner is not a hero, the response does nothing.
            if (tt.IsHero)
            {
                httc = GameController.FindHeroTurnTakerController(tt.ToHero());

                // An empty hand skips the discard and sends a low-priority notice instead.
                if (httc.HeroTurnTaker.Hand.Cards.Count() > 0)
                {
                    //ask them to discard a card at random
                    IEnumerator disE = DiscardRandomCardFromHand(httc, storedResults);

                    if (base.UseUnityCoroutines)
                    {
                        yield return base.GameController.StartCoroutine(disE);
                    }
                    else
                    {
                        base.GameController.ExhaustCoroutine(disE);

                        yield return null;
                    }
                    
                    // The message names only the first discarded card, and it is sent only if a
                    // discard was actually recorded.
                    if (storedResults.Count() > 0)
                    {
                        disE = SendMessage(("Indigo Pin forced " + tt.Name + " to discard " + storedResults.First().Title + "!"), Priority.Medium, null, true);

                        if (base.UseUnityCoroutines)
                        {
                            yield return base.GameController.StartCoroutine(disE);
                        }
                        else
                        {
                            base.GameController.ExhaustCoroutine(disE);

                            yield return null;
                        }
                    }
                    
                }
                else
                {
                    //send a message
                    IEnumerator sendE = SendMessage((tt.Name + " does not have any cards for " + Card.Title + " to discard."), Priority.Low, null, true);

                    if (base.UseUnityCoroutines)
                    {
                        yield return base.GameController.StartCoroutine(sendE);
                    }
                    else
                    {
                        base.GameController.ExhaustCoroutine(sendE);

                        yield return null;
                    }
                }
            }
        }
    }
}
