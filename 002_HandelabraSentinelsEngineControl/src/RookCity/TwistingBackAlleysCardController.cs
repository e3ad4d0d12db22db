/*
 * Card that reduces damage to villain cards by 1. At the end of its own turn taker's turn it
 * offers a yes/no choice. On yes, a villain turn taker that is not incapacitated or out of game is
 * found and the top card of its deck is played. Then the top card of the environment deck is
 * played. Both plays record into one shared list. The card destroys itself only when that list
 * holds two cards; otherwise a message says which side failed to play.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.RookCity
{
    public class TwistingBackAlleysCardController : CardController
    {
        public TwistingBackAlleysCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            AddReduceDamageTrigger((Card c) => c.IsVillain, 1);
            AddEndOfTurnTrigger((tt) => tt == this.TurnTaker, PlayCardsToDestroyResponse, new TriggerType[] {TriggerType.PlayCard, TriggerType.DestroyCard});
        }

        private IEnumerator PlayCardsToDestroyResponse(PhaseChangeAction phaseChange)
        {
            List<YesNoDecision> storedResults = new List<YesNoDecision>();
            // The answer lands in storedResults. Declining skips the whole effect, so nothing is
            // played and the card stays.
            IEnumerator coroutine = MakeYesNoDecision(DecisionMaker, SelectionType.PlayTopCardOfVillainDeckAndEnvironmentDeck, true, null, storedResults, null);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            if (DidPlayerAnswerYes(storedResults))
            {
                List<TurnTakerController> storedVillain = new List<TurnTakerController>();
                // The filter excludes villain turn takers that are incapacitated or out of game.
                // The result goes into storedVillain instead of being returned.
                coroutine = FindVillainTurnTakerController(DecisionMaker, SelectionType.PlayTopCardOfVillainDeck, storedVillain, (TurnTaker tt) => !tt.IsIncapacitatedOrOutOfGame);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
                // Can be null when no villain was stored. The villain play is then skipped, but
                // the environment play below still runs, so the list holds at most one card and
                // the card is not destroyed.
                TurnTakerController turnTakerController = GetSelectedTurnTakerController(storedVillain);
                List<Card> playedCards = new List<Card>();
                if (turnTakerController != null)
                {
                    // Both plays append to the same playedCards list. That is how the count below
                    // tells how many plays produced a card.
                    coroutine = PlayTopCardOfDeck(turnTakerController, false, 1, false, playedCards, null, null, false, null, false, false, false);
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(coroutine);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(coroutine);
                        yield return null;
                    }
                }
                coroutine = PlayTopCardOfDeck(FindEnvironmentTurnTakerController(), false, 1, false, playedCards, null, null, false, null, false, false, false);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
                // Two entries mean both decks played a card, for example a villain card plus an
                // environment card, and this card is destroyed. If either deck played nothing, the
                // count is 1 or 0 and the message branch runs.
                if (playedCards.Count() == 2)
                {
                    coroutine = DestroyCard(this.Card, false, null, null, null, null, null, null);
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(coroutine);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(coroutine);
                        yield return null;
                    }
                }
                else
                {
                    string message = "";
                    if (playedCards.Count() == 1)
                    {
                        // With one card, its owner shows which deck succeeded. A villain-owned
                        // card means the environment play is the one that failed, and the other
                        // way round.
                        if (playedCards.First().Owner.IsVillain)
                        {
                            message = "The environment did not play a card, so " + this.Card.Title + " will not be destroyed.";
                        }
                        else
                        {
                            message = "The villain did not play a card, so " + this.Card.Title + " will not be destroyed.";
                        }
                    }
                    else
                    {
                        message = "Neither the villain nor the environment played a card, so " + this.Card.Title + " will not be destroyed.";
                    }
                    // Only the message is sent on this path; the card stays in play.
                    coroutine = SendMessage(message, Priority.High);
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(coroutine);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(coroutine);
                        yield return null;
                    }
                }
            }
            yield break;
        }
    }
}
