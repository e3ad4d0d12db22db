/*
 * Runs card-selection decisions for hero controllers and then the action tied to each selected
 * card, and builds the card-moving flows on top of them. SelectCardsAndDoAction handles a
 * multi-card decision, either all at once or one SelectCardDecision at a time, with stop checks in
 * ShouldContinueSelectingCards. Each single pick goes through SelectCardAndDoAction.
 * SelectCardsFromLocationAndMoveThem works out the choices and a SelectionType from a location and
 * its destinations, then uses one of those two methods with an action that calls
 * SelectLocationAndMoveCard, which picks the destination and calls MoveCard. Every step is an
 * IEnumerator, run as a Unity coroutine when UseUnityCoroutines is set and exhausted synchronously
 * otherwise.
 */
using System;
using System.Collections;
using Handelabra;
using Handelabra.Sentinels.Engine;
using Handelabra.Sentinels.Engine.Model;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller
{
    public partial class GameController
    {
        /// <summary>
        /// Returns when the selection loop ends, with nothing selected, when the optional prompt is
        /// declined, or when a stop condition is already true before the first pick. storedResults
        /// receives each SelectCardDecision object before it is answered, so callers read the
        /// finished state only after this coroutine completes. cancelDecisionsIfTrue is checked
        /// after every pick and cancels the whole set when it returns true.
        /// </summary>
        public IEnumerator SelectCardsAndDoAction(SelectCardsDecision selectCardsDecision, Func<SelectCardDecision, IEnumerator> actionWithCard, List<SelectCardDecision> storedResults = null, Func<bool> cancelDecisionsIfTrue = null, CardSource cardSource = null, GameAction gameAction = null)
        {
            // In AllAtOnce mode every decision is presented in one MakeDecisionAction call, and
            // the actions run afterwards. In the other mode each decision is asked and acted on
            // before the next one is requested.
            if (selectCardsDecision.AllAtOnce)
            {
                // The true argument lets the decision be cancelled, the same parameter
                // SelectCardAndDoAction passes as canBeCancelled.
                IEnumerator makeDecisionsE = MakeDecisionAction(selectCardsDecision, true);
                // Under Unity the step is yielded as a started coroutine. Otherwise
                // ExhaustCoroutine runs it to completion right away and a single null is yielded.
                // Every step in this file uses this pattern, so the order of steps is the same in
                // both modes.
                if (UseUnityCoroutines)
                {
                    yield return StartCoroutine(makeDecisionsE);
                }
                else
                {
                    ExhaustCoroutine(makeDecisionsE);
                    yield return null;
                }

                // Actions run in the order of SelectCardDecisions. Entries left without a card,
                // such as skipped optional ones, are passed over.
                foreach (SelectCardDecision decision in selectCardsDecision.SelectCardDecisions)
                {
                    if (decision.SelectedCard != null)
                    {
                        IEnumerator afterDecisionE = actionWithCard(decision);
                        if (UseUnityCoroutines)
                        {
                            yield return StartCoroutine(afterDecisionE);
                        }
                        else
                        {
                            ExhaustCoroutine(afterDecisionE);
                            yield return null;
                        }
                    }
                }
            }
            else
            {
                YesNoDecision yesNo = null;
                if (selectCardsDecision.IsOptional)
                {
                    bool onlyOne = false;
                    // The flag passed to YesNoAmountDecision is set only when RequiredDecisions
                    // has a value of zero or less. A null RequiredDecisions leaves it false.
                    if (selectCardsDecision.RequiredDecisions.HasValue && selectCardsDecision.RequiredDecisions.Value <= 0)
                    {
                        onlyOne = true;
                    }

                    SelectionType selectionType = selectCardsDecision.SelectionType;
                    // A discard prompt switches to DiscardCardsToNoEffect when the hand is smaller
                    // than the requested count. For example, a hand of 1 card against
                    // NumberOfCards 2 takes the switch, and a hand of 2 does not.
                    if (selectCardsDecision.SelectionType == SelectionType.DiscardCard)
                    {
                        if (selectCardsDecision.NumberOfCards.HasValue)
                        {
                            if (selectCardsDecision.HeroTurnTakerController.HeroTurnTaker.Hand.NumberOfCards < selectCardsDecision.NumberOfCards.Value)
                            {
                                selectionType = SelectionType.DiscardCardsToNoEffect;
                            }
                        }
                    }

                    // The yes/no question carries NumberOfCards, so the prompt can show the amount
                    // before any card is chosen.
                    yesNo = new YesNoAmountDecision(this, selectCardsDecision.HeroTurnTakerController, selectionType, selectCardsDecision.NumberOfCards, onlyOne, false, gameAction, null, cardSource);
                    IEnumerator optionalE = MakeDecisionAction(yesNo);
                    if (UseUnityCoroutines)
                    {
                        yield return StartCoroutine(optionalE);
                    }
                    else
                    {
                        ExhaustCoroutine(optionalE);
                        yield return null;
                    }
                }

                // && binds tighter than ||, so the first clause means "optional and not answered
                // yes". Any one of these conditions skips selection entirely. The remaining checks
                // are the same ones ShouldContinueSelectingCards repeats after each pick.
                if (selectCardsDecision.IsOptional && !DidAnswerYes(yesNo) || selectCardsDecision.WasCancelled || IsGameOver || selectCardsDecision.Completed || !CanCardSourcePerformActions(selectCardsDecision.CardSource) || !CanDealDamage(selectCardsDecision))
                {
                    // Do nothing
                }
                else
                {
                    // The loop exits only through the break when a decision has no choices, or the
                    // break when ShouldContinueSelectingCards returns false.
                    while (true)
                    {
                        // Marks an auto-decide that this loop forced because only one card was
                        // available, so it is not taken as the player choosing to auto-decide the
                        // rest.
                        bool onlyOneDecisionCausedAutoDecide = false;
                        // Each call yields the next per-card decision. The loop depends on
                        // FinishedSelecting and WasCancelled on the set to stop it from producing
                        // new ones.
                        SelectCardDecision decision = selectCardsDecision.GetNextSelectCardDecision();
                        IEnumerable<Card> decisionChoicesEnumerable = decision.Choices;
                        // The choices are copied to a list once, so the count checks and the
                        // FirstOrDefault fallback on a cancelled decision all see the same set of
                        // cards.
                        List<Card> decisionChoices = decisionChoicesEnumerable.ToList();

                        // Allow selection while there are choices for the next selection decision
                        if (decisionChoices.Count() > 0)
                        {
                            // Debug output only; it does not affect control flow.
                            Log.Debug(LogName.AutoDecider, "AUTO: Next select card decision has choices: " + decisionChoices.Select(c => c.Title).ToRecursiveString(", "));

                            // The decision is stored before it is made, so a decision that is
                            // later cancelled or left empty still appears in storedResults.
                            if (storedResults != null)
                            {
                                storedResults.Add(decision);
                            }

                            // A required decision with exactly one choice is answered without
                            // asking. For example, one legal card and IsOptional false gives
                            // AutoDecided, and SelectCardAndDoAction then takes that card as the
                            // first choice.
                            if (!decision.AutoDecided && decisionChoices.Count() == 1 && !decision.IsOptional)
                            {
                                Log.Debug(LogName.AutoDecider, "AUTO: Only one option, auto-deciding.");
                                decision.AllowAutoDecide = true;
                                decision.AutoDecide();
                                onlyOneDecisionCausedAutoDecide = true;
                            }

                            // Makes the pick, unless it is auto-decided, and runs actionWithCard
                            // for a selected, uncancelled card before the loop checks any stop
                            // condition.
                            IEnumerator selectDoE = SelectCardAndDoAction(decision, actionWithCard);
                            if (UseUnityCoroutines)
                            {
                                yield return StartCoroutine(selectDoE);
                            }
                            else
                            {
                                ExhaustCoroutine(selectDoE);
                                yield return null;
                            }

                            // When the player chose auto-decide on this pick, and it was not
                            // forced by a single choice, the whole set is switched to auto-decide
                            // so the later decisions are not asked.
                            if (!onlyOneDecisionCausedAutoDecide && decision.AllowAutoDecide && decision.AutoDecided)
                            {
                                Log.Debug(LogName.AutoDecider, "AUTO: The select card decision was auto-decided, setting the rest to auto-decide.");
                                selectCardsDecision.AutoDecide();
                            }

                            // An optional pick left empty without cancelling means the player
                            // stopped early. Setting FinishedSelecting ends the sequence the next
                            // time a decision is requested.
                            if (decision.IsOptional && decision.SelectedCard == null && !decision.WasCancelled)
                            {
                                // They decided to not pick any more cards. Stop selecting.
                                Log.Debug(LogName.AutoDecider, "AUTO: Selecting was optional and the player selected none, finishing selecting.");
                                selectCardsDecision.FinishedSelecting = true;
                            }
                        }
                        else
                        {
                            break;
                        }

                        // Cancel selection if there are no choices
                        if (FindCardsWhere(selectCardsDecision.Criteria).Count() == 0)
                        {
                            // This counts every card the game finds for the set's Criteria, not
                            // just this decision's choices. Once no card matches anywhere,
                            // selection ends even if more picks were allowed.
                            Log.Debug(LogName.AutoDecider, "AUTO: There are no more choices, finishing selecting.");
                            selectCardsDecision.FinishedSelecting = true;
                        }

                        // Cancel related decisions
                        if (decision.WasCancelled)
                        {
                            // With CancelRelatedDecisions the cancel spreads to the whole set, and
                            // ShouldContinueSelectingCards then stops the loop.
                            if (decision.CancelRelatedDecisions)
                            {
                                Log.Debug(LogName.AutoDecider, "AUTO: Decision was cancelled, setting cancelled.");
                                selectCardsDecision.WasCancelled = true;
                            }
                            else
                            {
                                // Pretend they selected a card (any card) so we don't get caught in an infinite loop
                                decision.SelectedCard = decisionChoices.FirstOrDefault();
                            }
                        }

                        // Cancel when function (usually a boolean method) evaluates to true
                        if (cancelDecisionsIfTrue != null && cancelDecisionsIfTrue())
                        {
                            // Applied after the pick's action has already run, so the card that
                            // made the function return true is still acted on.
                            Log.Debug(LogName.AutoDecider, "AUTO: Decision was cancelled, setting cancelled.");
                            selectCardsDecision.WasCancelled = true;
                        }

                        // Logs the set's state after this iteration's updates, before the continue
                        // check.
                        Log.Debug(LogName.AutoDecider, "AUTO: SelectCardsDecision is now " + selectCardsDecision);

                        // Leave the loop if we can no longer select any cards
                        if (!ShouldContinueSelectingCards(selectCardsDecision))
                        {
                            // The same checks as the entry guard, except the optional yes/no
                            // prompt, which is asked only once.
                            break;
                        }
                    }
                }
            }

            // The final null yield runs in every branch after the work is done.
            yield return null;
        }

        /// <summary>
        /// Makes the card decision and runs actionWithCard with it once a card is selected. A decision
        /// with no choices is finished without asking. An auto-decided decision takes its first choice,
        /// without asking when it was auto-decided before.
        /// </summary>
        public IEnumerator SelectCardAndDoAction(SelectCardDecision selectCardDecision, Func<SelectCardDecision, IEnumerator> actionWithCard, bool canBeCancelled = true)
        {
            if (selectCardDecision.Choices.Count() == 0)
            {
                selectCardDecision.FinishedSelecting = true;
            }
            else if (!selectCardDecision.AutoDecided)
            {
                // An already auto-decided decision skips the prompt entirely.
                IEnumerator makeDecisionE = MakeDecisionAction(selectCardDecision, canBeCancelled);
                if (UseUnityCoroutines)
                {
                    yield return StartCoroutine(makeDecisionE);
                }
                else
                {
                    ExhaustCoroutine(makeDecisionE);
                    yield return null;
                }
            }

            if (selectCardDecision.AutoDecided && selectCardDecision.SelectedCard == null)
            {
                // An auto-decided decision without a selection takes the first choice in the order
                // Choices returns it.
                selectCardDecision.SelectedCard = selectCardDecision.Choices.FirstOrDefault();
            }

            // The action runs only for an uncancelled decision that has a selection.
            if (!selectCardDecision.WasCancelled && selectCardDecision.SelectedCard != null)
            {
                // The decision is passed whole, so the action can read SelectedCard and other
                // decision fields such as SelectionTypeOrdinal.
                IEnumerator actionE = actionWithCard(selectCardDecision);
                if (UseUnityCoroutines)
                {
                    yield return StartCoroutine(actionE);
                }
                else
                {
                    ExhaustCoroutine(actionE);
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Each hero that matches heroCriteria gets the card decision makeDecision builds for it, and all
        /// of them are asked together. Then actionWithCard runs for each selected card, in turn order.
        /// </summary>
        public IEnumerator SelectCardAndDoAction_ManyPlayers(Func<HeroTurnTakerController, bool> heroCriteria, Func<HeroTurnTakerController, SelectCardDecision> makeDecision, Func<SelectCardDecision, IEnumerator> actionWithCard, List<SelectCardDecision> storedResults = null)
        {
            // Decisions are built in AllHeroControllers order for the heroes that match
            // heroCriteria. Heroes that don't match get no decision, and no match at all gives an
            // empty list and no actions.
            List<IDecision> decisions = AllHeroControllers.Where(heroCriteria).Select(hero => (IDecision)makeDecision(hero)).ToList();
            // The null arguments send no extra options with the grouped MakeDecisions call; all
            // players answer before any action runs.
            IEnumerator makeDecisionsE = MakeDecisions(decisions, null, null);
            if (UseUnityCoroutines)
            {
                yield return StartCoroutine(makeDecisionsE);
            }
            else
            {
                ExhaustCoroutine(makeDecisionsE);
                yield return null;
            }

            // The loop variable casts each IDecision back to SelectCardDecision. This holds
            // because every entry came from makeDecision.
            foreach (SelectCardDecision decision in decisions)
            {
                // Each decision is recorded, including cancelled ones and ones with no selected
                // card.
                if (storedResults != null)
                {
                    storedResults.Add(decision);
                }
                // Cancelled or empty decisions are skipped here, while the remaining actions still
                // run in list order.
                if (!decision.WasCancelled && decision.SelectedCard != null)
                {
                    IEnumerator actionE = actionWithCard(decision);
                    if (UseUnityCoroutines)
                    {
                        yield return StartCoroutine(actionE);
                    }
                    else
                    {
                        ExhaustCoroutine(actionE);
                        yield return null;
                    }
                }
            }
        }

        /// <summary>
        /// Returns false at the first true condition: set cancelled, game over, set completed, the
        /// card source can no longer perform actions, or CanDealDamage rejects the set. Otherwise
        /// it returns true.
        /// </summary>
        private bool ShouldContinueSelectingCards(SelectCardsDecision selectCardsDecision)
        {
            bool shouldContinue = true;

            if (selectCardsDecision.WasCancelled)
            {
                shouldContinue = false;
            }
            else if (shouldContinue && IsGameOver)
            {
                shouldContinue = false;
            }
            else if (shouldContinue && selectCardsDecision.Completed)
            {
                shouldContinue = false;
            }
            else if (shouldContinue && !CanCardSourcePerformActions(selectCardsDecision.CardSource))
            {
                shouldContinue = false;
            }
            else if (shouldContinue && !CanDealDamage(selectCardsDecision))
            {
                shouldContinue = false;
            }

            return shouldContinue;
        }

        /// <summary>
        /// Offers cards in location that match criteria to hero and moves each chosen card to one
        /// of possibleDestinations. maxNumberOfCards of 1 uses a single SelectCardDecision, and a
        /// larger value uses a SelectCardsDecision. optional, or a minNumberOfCards of 0, makes the
        /// choice skippable. shuffleAfterwards shuffles location only when it held at least one
        /// card. The empty, unmatched and unplayable cases each send a message to the players.
        /// </summary>
        public IEnumerator SelectCardsFromLocationAndMoveThem(HeroTurnTakerController hero, Location location, int? minNumberOfCards, int maxNumberOfCards, LinqCardCriteria criteria, IEnumerable<MoveCardDestination> possibleDestinations, bool isPutIntoPlay = false, bool playIfMovingToPlayArea = true, bool shuffleAfterwards = false, bool optional = false, List<SelectCardDecision> storedResults = null, List<MoveCardAction> storedResultsMove = null, bool autoDecideCard = false, bool flipFaceDown = false, bool showOutput = false, TurnTaker responsibleTurnTaker = null, bool isDiscardIfMovingToTrash = false, bool allowAutoDecide = false, CardSource cardSource = null)
        {
            // Copied to a list so the count, First and All checks below enumerate the caller's
            // sequence only once.
            List<MoveCardDestination> destinations = new List<MoveCardDestination>();
            destinations.AddRange(possibleDestinations);

            // Initialize in case we were sent null
            if (storedResults == null)
            {
                // Ensures later code can add decisions to storedResults without a null check. A
                // caller that passed null simply gets no results back.
                storedResults = new List<SelectCardDecision>();
            }

            // SearchLocation is the fallback. One destination picks a type from where the card
            // goes, such as a hand destination from a trash location giving
            // MoveCardToHandFromTrash. Several destinations pick a type from the source location.
            SelectionType selectionType = SelectionType.SearchLocation;
            if (destinations.Count() == 1)
            {
                MoveCardDestination destination = destinations.First();
                if (destination.Location.Name == LocationName.Hand)
                {
                    if (location.IsInPlay)
                    {
                        selectionType = SelectionType.ReturnToHand;
                    }
                    else if (location.IsTrash)
                    {
                        selectionType = SelectionType.MoveCardToHandFromTrash;
                    }
                    else
                    {
                        selectionType = SelectionType.MoveCardToHand;
                    }
                }
                else if (destination.Location.Name == LocationName.Deck)
                {
                    if (destination.ToBottom)
                    {
                        selectionType = SelectionType.MoveCardOnBottomOfDeck;
                    }
                    else
                    {
                        selectionType = SelectionType.MoveCardOnDeck;
                    }
                }
                else if (destination.Location.Name == LocationName.Trash)
                {
                    selectionType = SelectionType.MoveCardToTrash;
                }
                else if (destination.Location.IsPlayArea)
                {
                    // A play-area destination becomes PutIntoPlay or PlayCard only when
                    // playIfMovingToPlayArea is set. Otherwise it is a plain move to the play
                    // area.
                    if (playIfMovingToPlayArea)
                    {
                        if (isPutIntoPlay)
                        {
                            selectionType = SelectionType.PutIntoPlay;
                        }
                        else
                        {
                            selectionType = SelectionType.PlayCard;
                        }
                    }
                    else
                    {
                        selectionType = SelectionType.MoveCardToPlayArea;
                    }
                }
                else if (destination.Location.Name == LocationName.UnderCard)
                {
                    selectionType = SelectionType.MoveCard;
                }
            }
            else if (location.Name == LocationName.Deck)
            {
                // With several destinations, a deck or trash source gives SearchDeck or
                // SearchTrash. Any other source keeps SearchLocation.
                selectionType = SelectionType.SearchDeck;
            }
            else if (location.Name == LocationName.Trash)
            {
                selectionType = SelectionType.SearchTrash;
            }

            // Used only in the "There are no ..." messages below, with a generic phrase when the
            // criteria has no description.
            string criteriaString = criteria.GetDescription();
            if (criteriaString == null)
            {
                criteriaString = "valid cards";
            }

            // The location is checked for any cards at all before applying criteria, so "no cards
            // here" and "no matching cards" produce different messages.
            IEnumerable<Card> cardsInLocation = FindCardsWhere(c => c.IsInLocation(location));
            if (cardsInLocation.Count() > 0)
            {
                // Find the cards that fit the general criteria
                Func<Card, bool> fullCriteria = delegate (Card card)
                {
                    return card.IsInLocation(location) && criteria.Criteria(card); 
                };

                cardsInLocation = FindCardsWhere(fullCriteria);
                if (cardsInLocation.Count() > 0)
                {
                    // When every destination is a play area and the card will be played, a card
                    // must also pass CanPlayCard to be offered. fullCriteria is reassigned, so the
                    // decisions below use the stricter test.
                    if (destinations.All(d => d.Location.IsPlayArea) && playIfMovingToPlayArea)
                    {
                        fullCriteria = (Card c) => CanPlayCard(FindCardController(c), isPutIntoPlay) == CanPlayCardResult.CanPlay && c.IsInLocation(location) && criteria.Criteria(c);
                    }

                    // Find the cards that fit those criteria that can be played
                    IEnumerable<Card> choices = FindCardsWhere(fullCriteria);

                    // Cards that match criteria but are filtered out as unplayable are shown to
                    // players in a low-priority message rather than silently dropped.
                    IEnumerable<Card> notPlayableButNeedToBe = cardsInLocation.Except(choices);
                    if (destinations.All(d => d.Location.IsPlayArea) && notPlayableButNeedToBe.Count() > 0)
                    {
                        IEnumerator logE = SendMessageAction("There are cards that cannot be played.", Priority.Low, cardSource, notPlayableButNeedToBe, false);
                        if (UseUnityCoroutines)
                        {
                            yield return StartCoroutine(logE);
                        }
                        else
                        {
                            ExhaustCoroutine(logE);
                            yield return null;
                        }
                    }

                    // A minimum of 0 makes the choice optional even when optional is false. This
                    // value is used for the single-card decision.
                    bool firstOptional = optional || (minNumberOfCards.HasValue && minNumberOfCards.Value == 0);
                    // With one possible card, a required choice and room for more, the message
                    // points out that fewer cards than the maximum can be taken. For example,
                    // maxNumberOfCards 3 with one matching card in the trash reports it as the
                    // only matching card in the trash.
                    if (choices.Count() == 1 && !firstOptional && maxNumberOfCards > 1)
                    {
                        string locationDescription = " in " + location.GetFriendlyName();
                        if (location.IsRevealed)
                        {
                            locationDescription = " to reveal";
                        }

                        IEnumerator logE = SendMessageAction(choices.FirstOrDefault().Title + " was the only " + criteria.GetDescription(false) + locationDescription + ".", Priority.Medium, cardSource, new Card[] { choices.FirstOrDefault() }, false);
                        if (UseUnityCoroutines)
                        {
                            yield return StartCoroutine(logE);
                        }
                        else
                        {
                            ExhaustCoroutine(logE);
                            yield return null;
                        }
                    }

                    // Each selected card is passed to SelectLocationAndMoveCard with the
                    // decision's SelectionTypeOrdinal as the offset and the decision itself as the
                    // decision source for the move.
                    Func<SelectCardDecision, IEnumerator> actionWithCard = (SelectCardDecision d) => SelectLocationAndMoveCard(hero, d.SelectedCard, possibleDestinations, isPutIntoPlay, playIfMovingToPlayArea, d.SelectionTypeOrdinal, d.ToEnumerable<IDecision>().ToList(), storedResultsMove, flipFaceDown, showOutput, responsibleTurnTaker, isDiscardIfMovingToTrash, cardSource);
                    if (maxNumberOfCards == 1)
                    {
                        // The choices sequence is passed as built, so the stricter playable test
                        // is already applied when cards are being played.
                        SelectCardDecision decision = new SelectCardDecision(this, hero, selectionType, choices, firstOptional, false, fullCriteria, cardSource: cardSource);
                        // autoDecideCard makes SelectCardAndDoAction skip the prompt and take the
                        // first choice.
                        if (autoDecideCard)
                        {
                            decision.AllowAutoDecide = true;
                            decision.AutoDecide();
                        }

                        // Record the results that the record isn't otherwise updated
                        if (storedResults != null)
                        {
                            storedResults.Add(decision);
                        }

                        // canBeCancelled keeps its default of true.
                        IEnumerator selectE = SelectCardAndDoAction(decision, actionWithCard);
                        if (UseUnityCoroutines)
                        {
                            yield return StartCoroutine(selectE);
                        }
                        else
                        {
                            ExhaustCoroutine(selectE);
                            yield return null;
                        }
                    }
                    else
                    {
                        // If there are only a set number of cards matching the minimum, selecting those cards or less would be safe to automatch.
                        if (minNumberOfCards.HasValue && FindCardsWhere(fullCriteria).Count() == minNumberOfCards.Value)
                        {
                            // When the number of matching cards equals the minimum, all of them
                            // must be taken, so auto-deciding is enabled. For example,
                            // minNumberOfCards 2 with exactly 2 matching cards sets
                            // allowAutoDecide.
                            allowAutoDecide = true;
                        }

                        // This decision receives optional as passed, not firstOptional. A minimum
                        // of 0 is handled through minNumberOfCards on the decision itself.
                        SelectCardsDecision decision = new SelectCardsDecision(this, hero, fullCriteria, selectionType, maxNumberOfCards, optional, minNumberOfCards, false, allowAutoDecide, false, cardSource: cardSource);
                        if (autoDecideCard)
                        {
                            decision.AllowAutoDecide = true;
                            decision.AutoDecide();
                        }
                        if (selectionType == SelectionType.MoveCardOnDeck || selectionType == SelectionType.MoveCardOnBottomOfDeck)
                        {
                            // Include offset in case there are cards currently being shown or in some other state while top-decking.
                            decision.IncludeOffset = true;
                        }

                        // storedResults is passed on so each per-card decision is recorded as the
                        // loop creates it.
                        IEnumerator selectE = SelectCardsAndDoAction(decision, actionWithCard, storedResults, null, cardSource);
                        if (UseUnityCoroutines)
                        {
                            yield return StartCoroutine(selectE);
                        }
                        else
                        {
                            ExhaustCoroutine(selectE);
                            yield return null;
                        }
                    }
                }
                else
                {
                    string locationDescription = " in " + location.GetFriendlyName();
                    if (location.IsRevealed)
                    {
                        // A revealed location's message names its owner instead of describing the
                        // location as a place.
                        locationDescription = " for " + location.OwnerTurnTaker.Name + " to reveal";
                    }

                    IEnumerator logE = SendMessageAction("There are no " + criteriaString + locationDescription + ".", Priority.High, cardSource);
                    if (UseUnityCoroutines)
                    {
                        yield return StartCoroutine(logE);
                    }
                    else
                    {
                        ExhaustCoroutine(logE);
                        yield return null;
                    }
                }

                if (shuffleAfterwards)
                {
                    // Runs after the selection and its moves have finished, and also when no card
                    // matched.
                    IEnumerator shuffleE = ShuffleCards(location, cardSource);
                    if (UseUnityCoroutines)
                    {
                        yield return StartCoroutine(shuffleE);
                    }
                    else
                    {
                        ExhaustCoroutine(shuffleE);
                        yield return null;
                    }
                }
            }
            else
            {
                // An empty location only produces this message; no decision is made and no shuffle
                // happens.
                IEnumerator logE = SendMessageAction("There are no " + criteriaString + " in " + location.GetFriendlyName() + ".", Priority.High, cardSource);
                if (UseUnityCoroutines)
                {
                    yield return StartCoroutine(logE);
                }
                else
                {
                    ExhaustCoroutine(logE);
                    yield return null;
                }
            }
        }

        public IEnumerator SelectCardFromLocationAndMoveIt(HeroTurnTakerController hero, Location location, LinqCardCriteria criteria, IEnumerable<MoveCardDestination> possibleDestinations, bool isPutIntoPlay = false, bool playIfMovingToPlayArea = true, bool shuffleAfterwards = false, bool optional = false, List<SelectCardDecision> storedResults = null, bool flipFaceDown = false, bool showOutput = false, TurnTaker responsibleTurnTaker = null, bool isDiscardIfMovingtoTrash = false, bool allowAutoDecide = false, List<MoveCardAction> storedResultsMove = null, CardSource cardSource = null)
        {
            // Runs the multi-card method with no minimum, a maximum of 1 and no forced
            // auto-decide, so it always takes the single SelectCardDecision path.
            IEnumerator selectE = SelectCardsFromLocationAndMoveThem(hero, location, null, 1, criteria, possibleDestinations, isPutIntoPlay, playIfMovingToPlayArea, shuffleAfterwards, optional, storedResults, storedResultsMove, false, flipFaceDown, showOutput, responsibleTurnTaker, isDiscardIfMovingtoTrash, allowAutoDecide, cardSource);
            if (UseUnityCoroutines)
            {
                yield return StartCoroutine(selectE);
            }
            else
            {
                ExhaustCoroutine(selectE);
                yield return null;
            }
        }

        /// <summary>
        /// Chooses where cardToMove goes among possibleDestinations and moves it with MoveCard. It
        /// asks the player only when more than one destination is left, and moves nothing when none
        /// is left. offset and decisionSources are passed through to MoveCard, with any destination
        /// decision made here added to decisionSources.
        /// </summary>
        public IEnumerator SelectLocationAndMoveCard(HeroTurnTakerController hero, Card cardToMove, IEnumerable<MoveCardDestination> possibleDestinations, bool isPutIntoPlay = false, bool playIfMovingToPlayArea = true, int? offset = null, List<IDecision> decisionSources = null, List<MoveCardAction> storedResults = null, bool flipFaceDown = false, bool showOutput = false, TurnTaker responsibleTurnTaker = null, bool isDiscardIfMovingToTrash = false, CardSource cardSource = null)
        {
            // Make a copy of possible destinations that we can modify
            List<MoveCardDestination> destinations = new List<MoveCardDestination>();
            destinations.AddRange(possibleDestinations);
            Location destination = null;
            bool toBottom = false;

            // The first destination that is in play. It is used only to detect that the move would
            // put the card into play.
            Location pickMeUpDestin = destinations.Where(mcd => mcd.Location.IsInPlay).Select(d => d.Location).FirstOrDefault();

            if (decisionSources == null)
            {
                decisionSources = new List<IDecision>();
            }

            // A card not already in play with game text, which would be played but cannot be,
            // loses every in-play destination. The remaining destinations decide the outcome
            // below, and if none remain the card stays put.
            if (!cardToMove.IsInPlayAndHasGameText && pickMeUpDestin != null && CanPlayCard(FindCardController(cardToMove), isPutIntoPlay) != CanPlayCardResult.CanPlay && playIfMovingToPlayArea)
            {
                destinations.RemoveAll(d => d.Location.IsInPlay);

                string description = ".";
                // If they can't play it because of the remove of playing in play, and there is only one option, set it directly
                if (destinations.Count() == 1)
                {
                    // For example, with a play area and the trash offered, removing the play area
                    // leaves only the trash, so the message says the card is moved there.
                    description = ", so it is moved to " + destinations.First().Location.GetFriendlyName() + ".";
                }

                IEnumerator messageE = SendMessageAction(cardToMove.Title + " cannot be played " + description, Priority.High, cardSource: cardSource, associatedCards: new Card[] { cardToMove });
                if (UseUnityCoroutines)
                {
                    yield return StartCoroutine(messageE);
                }
                else
                {
                    ExhaustCoroutine(messageE);
                    yield return null;
                }
            }

            // If there's more than one option for where to move it
            if (destinations.Count() > 1)
            {
                // If all the options are to move it to locations on other cards
                if (destinations.All(d => d.Location.OwnerCard != null))
                {
                    // When every destination belongs to a card, the player picks the card, and the
                    // location is derived from it after the decision.
                    SelectionType type = SelectionType.MoveCard;
                    bool under = destinations.All(d => d.Location.Name == LocationName.UnderCard);
                    bool nextTo = destinations.All(d => d.Location.Name == LocationName.NextToCard);

                    if (nextTo)
                    {
                        type = SelectionType.MoveCardNextToCard;
                    }
                    else if (under)
                    {
                        type = SelectionType.MoveCardBelowCard;
                    }

                    // Choices are the owner cards in destination order. The chosen card is then
                    // mapped back to its next-to or under location.
                    IEnumerable<Card> choices = destinations.Select(d => d.Location.OwnerCard);
                    SelectCardDecision decision = new SelectCardDecision(this, hero, type, choices, cardSource: cardSource);
                    decisionSources.Add(decision);

                    IEnumerator selectE = MakeDecisionAction(decision);
                    if (UseUnityCoroutines)
                    {
                        yield return StartCoroutine(selectE);
                    }
                    else
                    {
                        ExhaustCoroutine(selectE);
                        yield return null;
                    }

                    // An incomplete decision leaves destination null and nothing moves. Unless
                    // every destination is next to a card, the chosen card's UnderLocation is
                    // used.
                    if (decision.Completed)
                    {
                        if (nextTo)
                        {
                            destination = decision.SelectedCard.NextToLocation;
                        }
                        else
                        {
                            destination = decision.SelectedCard.UnderLocation;
                        }
                    }
                }
                else
                // Move Card
                {
                    // The decision is given the filtered destinations, so in-play options removed
                    // above are not offered.
                    MoveCardDecision moveCardDecision = new MoveCardDecision(this, hero, cardToMove, destinations, cardSource: cardSource);
                    decisionSources.Add(moveCardDecision);

                    IEnumerator decisionEnumerator = MakeDecisionAction(moveCardDecision);
                    if (UseUnityCoroutines)
                    {
                        yield return StartCoroutine(decisionEnumerator);
                    }
                    else
                    {
                        ExhaustCoroutine(decisionEnumerator);
                        yield return null;
                    }

                    // The chosen MoveCardDestination also supplies ToBottom, so deck destinations
                    // keep top or bottom placement.
                    if (moveCardDecision.Completed)
                    {
                        destination = moveCardDecision.Destination.Location;
                        toBottom = moveCardDecision.Destination.ToBottom;
                    }
                }
            }
            else if (destinations.Count() == 1)
            {
                // The only destination is used without asking.
                destination = destinations.First().Location;
                toBottom = destinations.First().ToBottom;

                TurnTaker owner = destination.OwnerCard != null ? destination.OwnerCard.Owner : null;
                // Moving onto a card owned by a hero who is not the active turn taker is
                // announced, because no decision made that visible.
                if(owner != null && owner.IsHero && ActiveTurnTaker != owner)
                {
                    IEnumerator messageE = SendMessageAction(cardToMove.Title + " was moved " + destination.GetFriendlyName() + ".", Priority.Medium, cardSource, null, true);
                    if (UseUnityCoroutines)
                    {
                        yield return StartCoroutine(messageE);
                    }
                    else
                    {
                        ExhaustCoroutine(messageE);
                        yield return null;
                    }
                }
            }
            else
            {
                // Reached when no destinations were given, or when every in-play option was
                // removed above and nothing else was offered.
                Log.Warning(string.Format("Tried to move {0} but there was no possible place to put it. Left it where it was.", cardToMove.Title));
            }

            if (destination != null)
            {
                if (responsibleTurnTaker == null)
                {
                    // Without an explicit responsibleTurnTaker, the acting hero's turn taker is
                    // made responsible. It stays null when hero is null.
                    responsibleTurnTaker = (hero != null) ? hero.TurnTaker : null;
                }
                bool putInTrash = false;
                // The move counts as a discard only when the caller asked for it and the chosen
                // destination is a trash.
                if (isDiscardIfMovingToTrash && destination.IsTrash)
                {
                    putInTrash = true;
                }
                // decisionSources includes the caller's decision and any destination decision made
                // here, so MoveCard receives the choices that led to the move.
                IEnumerator moveCardEnumerator = MoveCard(hero, cardToMove, destination, toBottom, isPutIntoPlay, playIfMovingToPlayArea, offset, showOutput, decisionSources, responsibleTurnTaker, storedResults, flipFaceDown: flipFaceDown, isDiscard: putInTrash, cardSource: cardSource);
                if (UseUnityCoroutines)
                {
                    yield return StartCoroutine(moveCardEnumerator);
                }
                else
                {
                    ExhaustCoroutine(moveCardEnumerator);
                    yield return null;
                }
            }

            yield return null;
        }
    }
}
