/*
 * Runs Excavation's play effect, which moves up to three cards one at a time from the environment
 * trash into the environment deck and then has Ra's player draw one card for each card actually
 * moved. Each pick comes from a fresh selection coroutine, and its SelectCardDecision results are
 * collected in one list that decides both when the loop ends and how many cards are drawn. Every
 * engine step uses the same pattern: under Unity the coroutine is yielded so the engine runs it,
 * and otherwise ExhaustCoroutine runs it to completion before yielding null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Ra
{
    public class ExcavationCardController : CardController
    {
        public ExcavationCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            TurnTaker environment = base.GameController.FindEnvironmentTurnTakerController().TurnTaker;
            // The trash count is read here and again after every move, so the loop stops as soon
            // as the trash is empty, even if fewer than three cards have been moved.
            int inventory = environment.Trash.Cards.Count();
            int counter = 0;
            bool isDone = false;
            // Gathers every decision from every pass, including a final one whose SelectedCard is
            // null, so the draw count must be taken from the selected cards rather than from this
            // list's size.
            List<SelectCardDecision> allMovedCards = new List<SelectCardDecision>();
            if (inventory == 0)
            {
                IEnumerator message = base.GameController.SendMessageAction("There are no cards in the environment trash to move.", Priority.High, base.GetCardSource(null), null, false);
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
            else
            {
                // Stops after three successful moves, when the trash runs out, or when a pass ends
                // without a selected card.
                while (inventory > 0 && counter < 3 && !isDone)
                {
                    // A new list for each pass, so storedResults holds only that pass's decision
                    // before it is appended.
                    List<SelectCardDecision> storedResults = new List<SelectCardDecision>();
                    IEnumerator moveE = base.SelectCardFromLocationAndMoveIt(this.HeroTurnTakerController, environment.Trash, new LinqCardCriteria(delegate (Card card)
                    {
                        // Any card in the trash may be chosen.
                        return true;
                    }, (Func<string>)null, true, false, null, null), environment.Deck, false, true, false, true, true, storedResults, false, false, null, false, false, null);
                    if (base.UseUnityCoroutines)
                    {
                        yield return base.GameController.StartCoroutine(moveE);
                    }
                    else
                    {
                        base.GameController.ExhaustCoroutine(moveE);
                        yield return null;
                    }
                    allMovedCards.AddRange(storedResults);
                    // An empty result leaves LastOrDefault null, and a decision whose SelectedCard
                    // is null means nothing was moved on that pass; either case ends the loop
                    // without counting a move.
                    if (allMovedCards.LastOrDefault<SelectCardDecision>() == null)
                    {
                        isDone = true;
                    }
                    else if (allMovedCards.LastOrDefault<SelectCardDecision>().SelectedCard == null)
                    {
                        isDone = true;
                    }
                    else
                    {
                        counter++;
                    }
                    inventory = environment.Trash.Cards.Count();
                }
                // The draw step only runs if at least one decision was recorded, so if the
                // selection never produced a decision, neither the message nor a draw happens.
                if (allMovedCards.FirstOrDefault<SelectCardDecision>() != null)
                {
                    // For example, moving two cards and then declining gives three decisions, the
                    // last with a null card, so two cards are selected here and two are drawn.
                    IEnumerable<Card> selectedCards = from d in allMovedCards
                                                      where d.SelectedCard != null
                                                      select d.SelectedCard;
                    if (selectedCards.Count<Card>() == 0)
                    {
                        IEnumerator message = base.GameController.SendMessageAction("No cards were moved, so no cards will be drawn.", Priority.High, base.GetCardSource(null), null, false);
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
                    else
                    {
                        int drawNumber = selectedCards.Count<Card>();
                        IEnumerator drawE = base.DrawCards(this.HeroTurnTakerController, drawNumber, true, false, null, true, null);
                        if (base.UseUnityCoroutines)
                        {
                            yield return base.GameController.StartCoroutine(drawE);
                        }
                        else
                        {
                            base.GameController.ExhaustCoroutine(drawE);
                            yield return null;
                        }
                    }
                }
            }
            yield break;
        }
    }
}
