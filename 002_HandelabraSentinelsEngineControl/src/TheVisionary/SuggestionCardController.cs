/*
 * When played, lets the player pick a villain still in the game and move cards from its trash onto
 * its deck. What happens depends on the trash size. With two or more cards, two are chosen, one
 * going on top of the deck and the other to the bottom. With exactly one, the player picks top or
 * bottom for it, and an empty trash only sends a message. Each decision fills a result list that
 * is read right after the awaited step.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.TheVisionary
{
    public class SuggestionCardController : CardController
    {
        public SuggestionCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            var storedVillain = new List<TurnTakerController>();
            // Incapacitated or out-of-game villains are filtered out, and the chosen controller
            // lands in storedVillain.
            IEnumerator e = base.FindVillainTurnTakerController(DecisionMaker, SelectionType.MoveCardOnDeck, storedVillain, (TurnTaker tt) => !tt.IsIncapacitatedOrOutOfGame);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(e);
            }
            else
            {
                GameController.ExhaustCoroutine(e);
                yield return null;
            }

            TurnTakerController villain = this.GetSelectedTurnTakerController(storedVillain);

            // If no villain was chosen, the card does nothing further.
            if (villain != null)
            {
                var cardsInTrash = villain.TurnTaker.Trash.Cards.Count();

                if (cardsInTrash >= 2)
                {
                    IEnumerable<Card> selectedCards = null;
                    // With more than two cards the player chooses which two; for example, a trash
                    // of 5 offers any 2 of the 5.
                    if (cardsInTrash > 2)
                    {
                        var storedResults = new List<SelectCardsDecision>();
                        IEnumerator selectE = base.SelectCards(
                            HeroTurnTakerController,
                            SelectionType.SearchTrash,
                            (Card card) => card.Location==villain.TurnTaker.Trash,
                            2,
                            storedResults,
                            false
                        );

                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(selectE);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(selectE);
                            yield return null;
                        }

                        SelectCardsDecision result = storedResults.FirstOrDefault();
                        if (result != null)
                        {
                            // The picked cards are copied into a new list, so the set stays fixed
                            // while the cards move.
                            selectedCards = new List<Card>(result.SelectCardDecisions.Select((d) => d.SelectedCard));
                        }
                    }
                    else
                    {
                        Log.Debug("Automatically selected the only 2 cards in the villain trash.");
                        // With exactly two there is nothing to choose, so both trash cards are
                        // taken. They are copied into a list before either one moves.
                        selectedCards = new List<Card>(villain.TurnTaker.Trash.Cards);
                    }

                    // Only a full pair goes on. If the selection was skipped or came back short,
                    // no card moves.
                    if (selectedCards != null && selectedCards.Count() > 0 && selectedCards.Count() == 2)
                    {
                        var selectedCard = new List<SelectCardDecision>();
                        IEnumerator selectAndMoveE = base.SelectCard(HeroTurnTakerController, SelectionType.MoveCardOnDeck, selectedCards, selectedCard);

                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(selectAndMoveE);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(selectAndMoveE);
                            yield return null;
                        }

                        // Only a completed decision counts; if the player declined, both cards
                        // stay in the trash.
                        Card cardToPutOnTop = selectedCard.Where(d => d.Completed).Select(d => d.SelectedCard).FirstOrDefault();
                        if (cardToPutOnTop != null)
                        {
                            IEnumerator moveCardE = base.MoveCard(cardToPutOnTop, villain.TurnTaker.Deck);

                            if (UseUnityCoroutines)
                            {
                                yield return GameController.StartCoroutine(moveCardE);
                            }
                            else
                            {
                                GameController.ExhaustCoroutine(moveCardE);
                                yield return null;
                            }

                            // The card not sent to the top is the other one of the pair. For
                            // example, picking A from {A, B} puts A on top of the deck and then B
                            // on the bottom.
                            selectedCards = selectedCards.Where((Card c) => c != cardToPutOnTop);
                            Card cardToPutAtBottom = selectedCards.FirstOrDefault();

                            moveCardE = base.MoveCard(cardToPutAtBottom, villain.TurnTaker.Deck, toBottom: true);

                            if (UseUnityCoroutines)
                            {
                                yield return GameController.StartCoroutine(moveCardE);
                            }
                            else
                            {
                                GameController.ExhaustCoroutine(moveCardE);
                                yield return null;
                            }
                        }
                    }
                }
                else if (cardsInTrash == 1)
                {
                    // The lone card is the trash's top card. The two destinations let the player
                    // put it on top of the deck or at the bottom.
                    Card card = villain.TurnTaker.Trash.TopCard;
                    Location topDeck = villain.TurnTaker.Deck;
                    MoveCardDestination[] moveCardDestinations = new MoveCardDestination[] {
                        new MoveCardDestination(topDeck),
                        new MoveCardDestination(topDeck, toBottom: true)
                    };
                    
                    IEnumerator moveE = base.SelectLocationAndMoveCard(HeroTurnTakerController, card, moveCardDestinations);

                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(moveE);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(moveE);
                        yield return null;
                    }
                }
                else 
                {
                    // Reached only when the trash is empty; the message is sent at high priority
                    // and also written to the debug log.
                    IEnumerator message = base.GameController.SendMessageAction(
                        "There are no cards in the villain trash to select and move.",
                        Priority.High,
                        base.GetCardSource()
                    );

                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(message);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(message);
                        yield return null;
                    }

                    Log.Debug("There are no cards in the villain trash to select and move.");
                }
            }
        }
    }
}
