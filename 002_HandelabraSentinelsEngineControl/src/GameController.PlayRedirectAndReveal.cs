/*
 * Wraps the engine's card-play, phase, damage, reveal and destroy operations as coroutines. Most
 * methods build an action object, crediting it to the given CardSource or, when that is null, to
 * the controller itself, and pass it to DoAction. The playing helpers first check prevention,
 * empty decks or optional yes/no decisions, then defer to PlayCard. Every coroutine step is either
 * yielded through StartCoroutine when UseUnityCoroutines is set, or run with ExhaustCoroutine
 * followed by a single null yield. Results go back through lists or arrays the caller supplies,
 * and they are filled only while the enumerator is being advanced.
 */
using System;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using System.Linq;
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller
{
    public partial class GameController
    {
        /// <summary>
        /// Builds the enters-play action for a card and runs it. Because this is an iterator,
        /// nothing happens, including adding to storedResults, until the caller starts enumerating
        /// it.
        /// </summary>
        public IEnumerator CardEntersPlay(Card target, bool isPutIntoPlay, TurnTakerController ttc, Location origin, List<CardEntersPlayAction> storedResults, CardSource cardSource)
        {
            CardEntersPlayAction cardEntersPlay = null;
            // A non-null CardSource makes that card the source of the action; otherwise the
            // controller is the source. The same pattern is used by every action built in this
            // file.
            if (cardSource != null)
            {
                cardEntersPlay = new CardEntersPlayAction(cardSource, target, isPutIntoPlay, ttc, origin);
            }
            else
            {
                cardEntersPlay = new CardEntersPlayAction(this, target, isPutIntoPlay, ttc, origin);
            }

            // The action object is stored before it runs, so a caller that reads the list after
            // enumeration sees the action in its completed state.
            if (storedResults != null)
            {
                storedResults.Add(cardEntersPlay);
            }
            var coroutine = DoAction(cardEntersPlay);

            // With Unity coroutines the work is scheduled and yielded; otherwise ExhaustCoroutine
            // runs it inline and one null is yielded so the iterator still produces a step.
            if (UseUnityCoroutines)
            {
                yield return StartCoroutine(coroutine);
            }
            else
            {
                ExhaustCoroutine(coroutine);
                yield return null;
            }
        }

        /// <summary>
        /// Plays a card only if CanPlayCard reports CanPlay, and writes the outcome into
        /// wasSuccessful[0], so the caller must pass an array with at least one element.
        /// </summary>
        public IEnumerator PlayCardIfAble(TurnTakerController turnTakerController, Card cardToPlay, bool[] wasSuccessful, bool isPutIntoPlay = false, List<PlayCardAction> storedResults = null, bool associateCardSource = false, bool canBeCancelled = true, CardSource cardSource = null)
        {
            bool successful = true;
            // Any result other than CanPlayCardResult.CanPlay falls to the else branch.
            // canBeCancelled is forwarded to both the check and the play so they agree.
            if (CanPlayCard(FindCardController(cardToPlay), isPutIntoPlay, null, false, canBeCancelled) == CanPlayCardResult.CanPlay)
            {
                successful = true;
                var coroutine = PlayCard(turnTakerController, cardToPlay, isPutIntoPlay, null, false, null, null, false, null, storedResults, null, associateCardSource, false, canBeCancelled, cardSource);

                if (UseUnityCoroutines)
                {
                    yield return StartCoroutine(coroutine);
                }
                else
                {
                    ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }
            else
            {
                // A blocked play only logs at debug level and sends no game message; the caller
                // learns of it solely through the false written to wasSuccessful.
                Log.Debug(string.Format("{0} cannot be played. Please make another choice.", cardToPlay.Title));
                successful = false;
            }
            // true here means the check passed and PlayCard was run to the end. PlayCard is given
            // null for its played-result list, so whether the card actually landed is not read
            // back.
            wasSuccessful[0] = successful;
        }

        /// <summary>
        /// Plays or puts into play numberOfCards cards from the top, or with playBottomInstead the
        /// bottom, of a turn taker's deck. Along the way it can refill an empty deck from the
        /// trash, ask an optional yes/no first, and report per-card details through the optional
        /// lists.
        /// </summary>
        public IEnumerator PlayTopCard(HeroTurnTakerController decisionMaker, TurnTakerController turnTakerController, bool optional = false, int numberOfCards = 1, bool upTo = false, List<Card> playedCards = null, List<bool> isLimitedAndInPlay = null, List<bool> optionalAnswerWasYes = null, bool isPutIntoPlay = false, TurnTaker responsibleTurnTaker = null, bool playBottomInstead = false, bool playAnotherIfLimitedAndInPlay = false, bool showMessage = false, CardSource cardSource = null)
        {

            // An incapacitated or out-of-game turn taker gets no play at all, only a logged
            // warning.
            if (!turnTakerController.IsIncapacitatedOrOutOfGame)
            {
                bool playCard = true;
                var cardThatPreventsPlaying = DoesAnyCardPreventAction<PlayCardAction>(turnTakerController);
                // Putting a card into play skips the prevention check. A preventing card blocks
                // only a regular play, which then falls to the message branch below.
                if (isPutIntoPlay || (cardThatPreventsPlaying == null))
                {
                    // When optional, nothing is played unless the yes/no decision completes with
                    // yes. For example, a declined prompt leaves playCard false, so the loop below
                    // never runs.
                    if (optional)
                    {
                        playCard = false;
                        SelectionType selection = SelectionType.PlayTopCard;
                        // The selection type tells the decision which prompt to show. Villain
                        // decks get the villain variant, environment decks the environment
                        // variant, and any other deck keeps the generic top or bottom type.
                        if (!playBottomInstead)
                        {
                            if (turnTakerController.TurnTaker.IsVillain)
                            {
                                selection = SelectionType.PlayTopCardOfVillainDeck;
                            }
                            else
                            {
                                if (turnTakerController.TurnTaker.IsEnvironment)
                                {
                                    selection = SelectionType.PlayTopCardOfEnvironmentDeck;
                                }
                            } 
                        }
                        else
                        {
                            selection = SelectionType.PlayBottomCard;
                            if (turnTakerController.TurnTaker.IsVillain)
                            {
                                selection = SelectionType.PlayBottomCardOfVillainDeck;
                            }
                            else
                            {
                                if (turnTakerController.TurnTaker.IsEnvironment)
                                {
                                    selection = SelectionType.PlayBottomCardOfEnvironmentDeck;
                                }
                            }
                        }

                        // numberOfCards and upTo are passed into the decision, so the prompt can
                        // describe the amount. Only the yes/no answer is read back here.
                        var yesNo = new YesNoAmountDecision(this, decisionMaker, selection, numberOfCards, upTo, true, null, null, cardSource);
                        var enumerator = MakeDecisionAction(yesNo, true);
                        if (UseUnityCoroutines)
                        {
                            yield return StartCoroutine(enumerator);
                        }
                        else
                        {
                            ExhaustCoroutine(enumerator);
                            yield return null;
                        }
                        if (yesNo.Completed && DidAnswerYes(yesNo))
                        {
                            playCard = true;
                            // Only a yes answer is recorded; a no answer leaves
                            // optionalAnswerWasYes unchanged.
                            if (optionalAnswerWasYes != null)
                            {
                                optionalAnswerWasYes.Add(true);
                            }
                        }
                    }


                    // Ensures the announcement below is sent once per call, not once per card.
                    bool hasShownMessage = false;
                    // The outer loop counts requested cards. The inner do-while repeats without
                    // advancing i when the revealed card is a limited card already in play and
                    // playAnotherIfLimitedAndInPlay is set, so such cards do not use up the count.
                    for (int i = 0; i < numberOfCards && playCard; i++)
                    {
                        bool playMoreThanOneCard = false;
                        do
                        {
                            playMoreThanOneCard = false;
                            // The deck Location is captured once. Its Cards are re-counted after
                            // the shuffle, so a refilled deck is seen by the same reference.
                            var deck = turnTakerController.TurnTaker.Deck;
                            // An empty deck first has the trash shuffled back in. If the trash was
                            // empty too, the count stays zero and the else branch records the used
                            // play.
                            if (deck.Cards.Count() == 0)
                            {
                                var coroutineShuffle = ShuffleTrashIntoDeck(turnTakerController, true, null);
                                if (UseUnityCoroutines)
                                {
                                    yield return StartCoroutine(coroutineShuffle);
                                }
                                else
                                {
                                    ExhaustCoroutine(coroutineShuffle);
                                    yield return null;
                                }
                            }

                            if (deck.Cards.Count() > 0)
                            {
                                Card cardToPlay = deck.TopCard;
                                string positionWord = "top";
                                if (playBottomInstead)
                                {
                                    positionWord = "bottom";
                                    cardToPlay = deck.BottomCard;

                                }
                                // This is checked before PlayCard runs, so it reflects the state
                                // of the board while the card is still in the deck.
                                bool hasLimitedCardInPlayAlreadyAndNotSwitched = IsLimitedAndInPlay(cardToPlay);
                                
                                if (hasLimitedCardInPlayAlreadyAndNotSwitched && playAnotherIfLimitedAndInPlay)
                                {
                                    playMoreThanOneCard = true;
                                }

                                // One entry is added per card drawn from the deck, including
                                // repeats caused by the limited-card loop, so the list can be
                                // longer than numberOfCards.
                                if (isLimitedAndInPlay != null)
                                {
                                    isLimitedAndInPlay.Add(hasLimitedCardInPlayAlreadyAndNotSwitched);
                                }

                                // The announcement needs showMessage, a non-optional call
                                // (optional calls already showed a prompt) and a CardSource whose
                                // title can be named.
                                if (showMessage && !optional && cardSource != null && !hasShownMessage)
                                {
                                    // Example: numberOfCards 2 with isPutIntoPlay gives "<title>
                                    // puts the top 2 cards of <deck> into play."; numberOfCards 1
                                    // for a regular play gives "<title> plays the top card of
                                    // <deck>."
                                    string numberDescription = (numberOfCards == 1) ? "card" : numberOfCards + " cards";
                                    string verb = (isPutIntoPlay) ? "puts" : "plays";
                                    string playInsteadOfPutDescription = (isPutIntoPlay) ? " into play" : "";
                                    IEnumerator message = SendMessageAction(cardSource.Card.Title + " " + verb + " the " + positionWord + " " +  numberDescription + " of " + deck.GetFriendlyName() + playInsteadOfPutDescription + ".", Priority.Medium, cardSource, null, true);
                                    if (UseUnityCoroutines)
                                    {
                                        yield return StartCoroutine(message);
                                    }
                                    else
                                    {
                                        ExhaustCoroutine(message);
                                        yield return null;
                                    }
                                    hasShownMessage = true;
                                }

                                // A fresh list per card lets PlayCard report whether this
                                // particular card was played. Only a first entry of true adds the
                                // card to playedCards.
                                List<bool> wasCardPlayed = new List<bool>();
                                var coroutinePlay = PlayCard(turnTakerController, cardToPlay, isPutIntoPlay, wasCardPlayed, false, null, responsibleTurnTaker, false, null, null, null, false, playBottomInstead, true, cardSource);
                                if (UseUnityCoroutines)
                                {
                                    yield return StartCoroutine(coroutinePlay);
                                }
                                else
                                {
                                    ExhaustCoroutine(coroutinePlay);
                                    yield return null;
                                }

                                if (playedCards != null && wasCardPlayed.Count() > 0 && wasCardPlayed.First() == true)
                                {
                                    playedCards.Add(cardToPlay);
                                }
                            }
                            else
                            {
                                // No card in deck to play.
                                IncreasePhaseActionUsedCountIfApplicable(cardSource, Phase.PlayCard, turnTakerController.TurnTaker);
                            }

                        } while (playMoreThanOneCard);
                    }
                }
                else if (cardThatPreventsPlaying != null)
                {
                    // The preventing card is named in the text and passed as the card associated
                    // with the message.
                    var coroutine = SendMessageAction(cardThatPreventsPlaying.Title + " prevented " + turnTakerController.Name + " from playing cards.", Priority.High, cardSource, new Card[] { cardThatPreventsPlaying }, false);
                    if (UseUnityCoroutines)
                    {
                        yield return StartCoroutine(coroutine);
                    }
                    else
                    {
                        ExhaustCoroutine(coroutine);
                        yield return null;
                    }
                }
            }
            else
            {
                Log.Warning("PlayTopCard was asked to play the top card of an incapacitated turn taker.");
            }
        }

        /// <summary>
        /// Plays from the top of any Location, not only a turn taker's deck. No decision maker is
        /// given for the optional prompt, and cards are always taken from TopCard.
        /// </summary>
        public IEnumerator PlayTopCardOfLocation(TurnTakerController ttc, Location location, bool optional = false, int numberOfCards = 1, int? requiredNumberOfCards = null, bool isPutIntoPlay = false, TurnTaker responsibleTurnTaker = null, CardSource cardSource = null)
        {
            bool playTopCard = true;
            if (optional)
            {
                playTopCard = false;
                SelectionType selection = SelectionType.PlayTopCard;
                // ttc may be null here. In that case, or for a non-deck location, the generic
                // PlayTopCard prompt is used.
                if (ttc != null)
                {
                    if (ttc.TurnTaker.IsVillain && location.IsDeck)
                    {
                        selection = SelectionType.PlayTopCardOfVillainDeck;
                    }
                    else
                    {
                        if (ttc.TurnTaker.IsEnvironment && location.IsDeck)
                        {
                            selection = SelectionType.PlayTopCardOfEnvironmentDeck;
                        }
                    }
                }

                // Up-to is allowed only when requiredNumberOfCards is exactly 0. A null
                // requirement or any positive value gives false.
                bool allowUpTo = (requiredNumberOfCards == 0);
                var yesNo = new YesNoAmountDecision(this, null, selection, numberOfCards, allowUpTo, true, null, null, cardSource);
                var enumerator = MakeDecisionAction(yesNo, true);
                if (UseUnityCoroutines)
                {
                    yield return StartCoroutine(enumerator);
                }
                else
                {
                    ExhaustCoroutine(enumerator);
                    yield return null;
                }
                if (yesNo.Completed && DidAnswerYes(yesNo))
                {
                    playTopCard = true;
                }


            }

            // Each requested card re-checks the location, so a location that empties partway sends
            // one message for each remaining card.
            for (int i = 0; i < numberOfCards && playTopCard; i++)
            {


                // Only a main deck is refilled from the trash. Sub-decks and non-deck locations go
                // straight to the "has no cards to play" message when empty.
                if (location.IsDeck && !location.IsSubDeck && location.Cards.Count() == 0)
                {
                    var coroutineShuffle = ShuffleTrashIntoDeck(ttc, true, null);
                    if (UseUnityCoroutines)
                    {
                        yield return StartCoroutine(coroutineShuffle);
                    }
                    else
                    {
                        ExhaustCoroutine(coroutineShuffle);
                        yield return null;
                    }
                }

                if (location.Cards.Count() > 0)
                {
                    Card cardToPlay = location.TopCard;
                    // The card is played under ttc and responsibleTurnTaker, even when location
                    // belongs to someone else.
                    var coroutinePlay = PlayCard(ttc, cardToPlay, isPutIntoPlay, null, false, null, responsibleTurnTaker, false, null, null, null, false, false, true, cardSource);
                    if (UseUnityCoroutines)
                    {
                        yield return StartCoroutine(coroutinePlay);
                    }
                    else
                    {
                        ExhaustCoroutine(coroutinePlay);
                        yield return null;
                    }
                }
                else
                {
                    IEnumerator message = SendMessageAction(location.GetFriendlyName() + " has no cards to play.", Priority.Medium, cardSource, null, true);
                    if (UseUnityCoroutines)
                    {
                        yield return StartCoroutine(message);
                    }
                    else
                    {
                        ExhaustCoroutine(message);
                        yield return null;
                    }

                    // The used-play count can be raised only when a turn taker controller was
                    // supplied.
                    if (ttc != null)
                    {
                        IncreasePhaseActionUsedCountIfApplicable(cardSource, Phase.PlayCard, ttc.TurnTaker);
                    }
                }
            }
        }

        /// <summary>
        /// Lets the hero choose cards matching cardCriteria and plays or puts each one into play.
        /// Each card goes through its own owner's turn taker controller, not the chooser's.
        /// </summary>
        public IEnumerator PlayCards(HeroTurnTakerController hero, Func<Card, bool> cardCriteria, bool optional, bool isPutIntoPlay, int? numberOfCards, int? requiredDecision, bool allowAutoDecide, List<SelectCardDecision> storedResults, string cardTypeDescription, Func<int> dynamicNumberOfCards = null, CardSource cardSource = null, TurnTaker responsibleTurnTaker = null)
        {
            // The pre-check scans all cards with cardCriteria. If none match, the decision is
            // skipped and only a message is sent.
            if (FindCardsWhere(cardCriteria).Count() > 0)
            {
                SelectionType selectionType = isPutIntoPlay ? SelectionType.PutIntoPlay : SelectionType.PlayCard;
                // numberOfCards, requiredDecision and dynamicNumberOfCards are passed straight to
                // the multi-card decision, which controls how many selections are made.
                var selectCards = new SelectCardsDecision(this, hero, cardCriteria, selectionType, numberOfCards, optional, requiredDecision, true, allowAutoDecide, false, dynamicNumberOfCards, null, null, null, cardSource);

                var coroutine = SelectCardsAndDoAction(selectCards
                    , (SelectCardDecision d) =>
                    {
                        // Runs once per completed selection. The owner of the selected card
                        // becomes the playing turn taker controller, which matters when a hero
                        // plays another player's card.
                        return PlayCard(FindTurnTakerController(d.SelectedCard.Owner), d.SelectedCard, isPutIntoPlay, null, false, null, responsibleTurnTaker, false, null, null, null, false, false, true, cardSource);
                    }
                , storedResults, null, cardSource, null);

                if (UseUnityCoroutines)
                {
                    yield return StartCoroutine(coroutine);
                }
                else
                {
                    ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }
            else
            {
                // Example: a null description with isPutIntoPlay gives "There are no cards meeting
                // criteria to put into play."
                string verb = (isPutIntoPlay) ? "put into play" : "play";
                if (cardTypeDescription == null)
                {
                    cardTypeDescription = "cards meeting criteria";
                }
                var message = SendMessageAction("There are no " + cardTypeDescription + " to " + verb + ".", Priority.High, cardSource, null, false);
                if (UseUnityCoroutines)
                {
                    yield return StartCoroutine(message);
                }
                else
                {
                    ExhaustCoroutine(message);
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Skips the given turn phase by running a PreventPhaseAction. The optional announcement is
        /// sent before the action, not after.
        /// </summary>
        public IEnumerator PreventPhaseAction(TurnPhase turnPhase, bool showMessage = false, CardSource cardSource = null)
        {
            // The announcement names the source card, so it is sent only when showMessage is set
            // and a CardSource exists. For example: "<title> caused <turn taker> to skip their
            // <phase> phase."
            if (showMessage && cardSource != null)
            {
                var message = SendMessageAction(cardSource.Card.Title + " caused " + turnPhase.TurnTaker.Name + " to skip their " + turnPhase.Phase.ToFriendlyString() + " phase.", Priority.Medium, cardSource, null, true);
                if (UseUnityCoroutines)
                {
                    yield return StartCoroutine(message);
                }
                else
                {
                    ExhaustCoroutine(message);
                    yield return null;
                }
            }

            PreventPhaseAction pa = null;
            if (cardSource != null)
            {
                pa = new PreventPhaseAction(cardSource, turnPhase);
            }
            else
            {
                pa = new PreventPhaseAction(this, turnPhase);
            }

            var doActionE = DoAction(pa);
            if (UseUnityCoroutines)
            {
                yield return StartCoroutine(doActionE);
            }
            else
            {
                ExhaustCoroutine(doActionE);
                yield return null;
            }
        }

        /// <summary>
        /// Redirects an ongoing damage action to newTarget. A null target does nothing to the
        /// damage and only logs a warning naming the source card, or "GameController" when there is
        /// none.
        /// </summary>
        public IEnumerator RedirectDamage(DealDamageAction dealDamage, Card newTarget, CardSource cardSource = null)
        {
            if (newTarget != null)
            {
                RedirectDamageAction rda = null;
                if (cardSource != null)
                {
                    rda = new RedirectDamageAction(cardSource, dealDamage, newTarget);
                }
                else
                {
                    rda = new RedirectDamageAction(this, dealDamage, newTarget);
                }

                var actionEnumerator = DoAction(rda);
                if (UseUnityCoroutines)
                {
                    yield return StartCoroutine(actionEnumerator);
                }
                else
                {
                    ExhaustCoroutine(actionEnumerator);
                    yield return null;
                }
            }
            else
            {
                string cardName = "GameController";
                if (cardSource != null)
                {
                    cardName = cardSource.Card.Title;
                }

                Log.Warning("The redirect target for " + cardName + " was null. No redirect will occur.");
            }
        }
        

        

        /// <summary>
        /// Reduces a damage action by a fixed amount. The trigger is passed into the action
        /// together with the amount.
        /// </summary>
        public IEnumerator ReduceDamage(DealDamageAction dealDamage, int amountToReduce, ITrigger trigger, CardSource cardSource = null)
        {
            ReduceDamageAction rda = null;
            if (cardSource != null)
            {
                rda = new ReduceDamageAction(cardSource, dealDamage, amountToReduce, trigger);
            }
            else
            {
                rda = new ReduceDamageAction(this, dealDamage, amountToReduce, trigger);
            }

            var reduceDamageEnumerator = DoAction(rda);
            if (UseUnityCoroutines)
            {
                yield return StartCoroutine(reduceDamageEnumerator);
            }
            else
            {
                ExhaustCoroutine(reduceDamageEnumerator);
                yield return null;
            }
        }

        /// <summary>
        /// Because the body of an iterator is deferred, dynamicAmountToReduce is called once, when
        /// this enumerator is first advanced and not when ReduceDamage is called. Its result is
        /// then used as a fixed amount.
        /// </summary>
        public IEnumerator ReduceDamage(DealDamageAction dealDamage, Func<DealDamageAction, int> dynamicAmountToReduce, ITrigger triggerSource, CardSource cardSource = null)
        {
            var reduceDamageEnumerator = ReduceDamage(dealDamage, dynamicAmountToReduce(dealDamage), triggerSource, cardSource);
            if (UseUnityCoroutines)
            {
                yield return StartCoroutine(reduceDamageEnumerator);
            }
            else
            {
                ExhaustCoroutine(reduceDamageEnumerator);
                yield return null;
            }
        }

        /// <summary>
        /// Lowers how many actions the given phase allows by running a ReducePhaseActionCountAction
        /// for amount.
        /// </summary>
        public IEnumerator ReducePhaseActionCount(TurnPhase phase, int amount, CardSource cardSource)
        {
            ReducePhaseActionCountAction rpac = null;
            if (cardSource != null)
            {
                rpac = new ReducePhaseActionCountAction(cardSource, phase, amount);
            }
            else
            {
                rpac = new ReducePhaseActionCountAction(this, phase, amount);
            }

            var doActionE = DoAction(rpac);
            if (UseUnityCoroutines)
            {
                yield return StartCoroutine(doActionE);
            }
            else
            {
                ExhaustCoroutine(doActionE);
                yield return null;
            }
        }

        /// <summary>
        /// Removes a card controller from _inhibitors and, only if it was there, also clears its
        /// entry in _inhibitorExceptions, so no exception outlives its inhibitor.
        /// </summary>
        public void RemoveInhibitor(CardController cardController)
        {
            if (_inhibitors.Contains(cardController))
            {
                _inhibitors.Remove(cardController);
                RemoveInhibitorException(cardController);
            }
        }

        /// <summary>
        /// Can also be called on its own to drop the exception while leaving the inhibitor in
        /// place. A controller with no entry is ignored.
        /// </summary>
        public void RemoveInhibitorException(CardController cardController)
        {
            if (_inhibitorExceptions.ContainsKey(cardController))
            {
                _inhibitorExceptions.Remove(cardController);
            }
        }

        /// <summary>
        /// Hands the trigger to _triggerManager.MarkForRemoval rather than removing it here.
        /// includeOutOfPlay is passed on unchanged.
        /// </summary>
        public void RemoveTrigger(ITrigger trigger, bool includeOutOfPlay = false)
        {
            _triggerManager.MarkForRemoval(trigger, includeOutOfPlay);
        }

        /// <summary>
        /// The predicate form of RemoveTrigger: every trigger that matches criteria is passed to
        /// the trigger manager's MarkForRemoval.
        /// </summary>
        public void RemoveTriggers(Func<ITrigger, bool> criteria, bool includingOutOfPlay = false)
        {
            _triggerManager.MarkForRemoval(criteria, includingOutOfPlay);
        }

        /// <summary>
        /// Reveals cards from a location until numberOfMatches cards satisfy revealUntil. The whole
        /// action is stored, so the caller can inspect what was revealed.
        /// </summary>
        public IEnumerator RevealCards(Location location, Func<Card, bool> revealUntil, int numberOfMatches, List<RevealCardsAction> storedResults, RevealedCardDisplay revealedCardDisplay = RevealedCardDisplay.None, CardSource cardSource = null)
        {
            RevealCardsAction revealAction;
            if (cardSource != null)
            {
                revealAction = new RevealCardsAction(cardSource, location, revealUntil, numberOfMatches, false, revealedCardDisplay);
            }
            else
            {
                revealAction = new RevealCardsAction(this, location, revealUntil, numberOfMatches, false, revealedCardDisplay);
            }

            revealAction.RevealedCardDisplay = revealedCardDisplay;
            var coroutine = DoAction(revealAction);
            if (UseUnityCoroutines)
            {
                yield return StartCoroutine(coroutine);
            }
            else
            {
                ExhaustCoroutine(coroutine);
                yield return null;
            }
            

            // The action is added only after DoAction has finished, unlike CardEntersPlay, which
            // stores its action before running it.
            if (storedResults != null)
            {
                storedResults.Add(revealAction);
            }

            // Only the Message display mode sends a text summary. Other modes send nothing extra
            // from here.
            if (revealedCardDisplay == RevealedCardDisplay.Message)
            {
                var showMessageCoroutine = ShowRevealedMessage(revealAction, cardSource);
                if (UseUnityCoroutines)
                {
                    yield return StartCoroutine(showMessageCoroutine);
                }
                else
                {
                    ExhaustCoroutine(showMessageCoroutine);
                    yield return null;
                }

                
            }
        }

        /// <summary>
        /// Writes a summary of the revealed cards. When nothing was revealed it sends no message at
        /// all.
        /// </summary>
        private IEnumerator ShowRevealedMessage(RevealCardsAction revealAction, CardSource cardSource)
        {
            if (revealAction.RevealedCards.Count() > 0)
            {
                string baseMessage = "Revealed cards: ";
                if (cardSource != null)
                {
                    // With a source card the text reads "<title> revealed A, B."; without one it
                    // reads "Revealed cards: A, B."
                    baseMessage = cardSource.Card.Title + " revealed ";
                }

                string message = baseMessage + revealAction.RevealedCards.Select((Card c) => c.Title).ToCommaList(true) + ".";
                // Only the first revealed card is passed as the card associated with the message.
                var coroutine = SendMessageAction(message, Priority.Medium, cardSource, new[] { revealAction.RevealedCards.FirstOrDefault() }, false);

                if (UseUnityCoroutines)
                {
                    yield return StartCoroutine(coroutine);
                }
                else
                {
                    ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Reveals a fixed number of cards from the top of a location, or the bottom with
        /// fromBottom. Revealed cards and the action itself can be returned through separate
        /// optional lists.
        /// </summary>
        public IEnumerator RevealCards(Location location, int numberOfCards, List<Card> storedResults, bool fromBottom = false, RevealedCardDisplay revealedCardDisplay = RevealedCardDisplay.None, List<RevealCardsAction> storedResultsAction = null, CardSource cardSource = null)
        {
            RevealCardsAction revealAction;
            if (cardSource != null)
            {
                revealAction = new RevealCardsAction(cardSource, location, numberOfCards, fromBottom, revealedCardDisplay);
            }
            else
            {
                revealAction = new RevealCardsAction(this, location, numberOfCards, fromBottom, revealedCardDisplay);
            }
            var coroutine = DoAction(revealAction);
            if (UseUnityCoroutines)
            {
                yield return StartCoroutine(coroutine);
            }
            else
            {
                ExhaustCoroutine(coroutine);
                yield return null;
            }
            

            if (storedResults != null)
            {
                // The revealed cards are appended to storedResults; any cards already in the list
                // stay there.
                storedResults.AddRange(revealAction.RevealedCards.ToList());
            }

            if (storedResultsAction != null)
            {
                storedResultsAction.Add(revealAction);
            }
            

            if (revealedCardDisplay == RevealedCardDisplay.Message)
            {
                var showMessageCoroutine = ShowRevealedMessage(revealAction, cardSource);
                if (UseUnityCoroutines)
                {
                    yield return StartCoroutine(showMessageCoroutine);
                }
                else
                {
                    ExhaustCoroutine(showMessageCoroutine);
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Lets the hero choose one card in play matching the criteria and destroys it. When no
        /// choice is possible, it instead sends a message explaining why.
        /// </summary>
        public IEnumerator SelectAndDestroyCard(HeroTurnTakerController hero, LinqCardCriteria cardCriteria, bool optional, List<DestroyCardAction> storedResultsAction = null, CardSource cardSource = null)
        {
            // Candidates must be in play, not already being destroyed, not one-shots, and match
            // the criteria. Cards that fail any test are never offered.
            var cardsInPlay = FindCardsWhere(
                (Card c) =>
                c.IsInPlay
                && !IsCardBeingDestroyed(c)
                && !c.IsOneShot
                && cardCriteria.Criteria(c)
                );

            if (cardsInPlay.Count() > 0)
            {
                var destructibleCards = cardsInPlay.Where((Card c) => !IsCardIndestructible(c));
                var visibleToCardSource = cardsInPlay.Where((Card c) => IsCardVisibleToCardSource(c, cardSource));
                // The two checks are independent: a choice is offered when at least one candidate
                // is destructible and at least one is visible to the source, and the decision
                // still lists every candidate.
                if (destructibleCards.Count() > 0 && visibleToCardSource.Count() > 0)
                {
                    var selectDecision = new SelectCardDecision(this, hero, SelectionType.DestroyCard, cardsInPlay, optional, false, null, null, null, null, null, false, true, cardSource);
                    // The chosen card's controller is destroyed with cardSource as the cause. Each
                    // resulting destroy action goes into storedResultsAction.
                    var selectAndDestroyEnumerator = SelectCardAndDoAction(selectDecision, (SelectCardDecision d) => DestroyCard(FindCardController(d.SelectedCard), storedResultsAction, null, null, null, null, null, null, cardSource), true);
                    if (UseUnityCoroutines)
                    {
                        yield return StartCoroutine(selectAndDestroyEnumerator);
                    }
                    else
                    {
                        ExhaustCoroutine(selectAndDestroyEnumerator);
                        yield return null;
                    }
                }
                else
                {
                    IEnumerator message;
                    // When neither check passes, the indestructible message takes precedence over
                    // the not-selectable one.
                    if (destructibleCards.Count() == 0)
                    {
                        message = SendMessageAction("All " + cardCriteria.GetDescription(true) + " in play are indestructible.", Priority.High, cardSource, null, true);
                    }
                    else
                    {
                        message = SendMessageAction("All " + cardCriteria.GetDescription(true) + " in play are not selectable by " + cardSource.Card.Title + ".", Priority.High, cardSource, null, true);
                    }
                    
                    if (message != null)
                    {
                        if (UseUnityCoroutines)
                        {
                            yield return StartCoroutine(message);
                        }
                        else
                        {
                            ExhaustCoroutine(message);
                            yield return null;
                        }
                    }
                }
            }
            else
            {
                // An empty criteria description becomes "applicable", giving text such as "There
                // are no applicable in play to destroy."
                string description = cardCriteria.GetDescription(true);
                if (string.IsNullOrEmpty(description))
                {
                    description = "applicable";
                }
                // The " for <title>" part uses CardWithoutReplacements, so the name shown is the
                // card's own title.
                string message = "There are no " + description + " in play" + (cardSource != null ? " for " + cardSource.CardController.CardWithoutReplacements.Title : "") + " to destroy.";
                // For one specific hero turn taker identifier, an extra remark is appended to the
                // message.
                if (hero != null && hero.TurnTaker.Identifier == "Guise")
                {
                    message += " What a waste!";
                }
                var coroutine = SendMessageAction(message, Priority.High, cardSource, null, false);
                if (UseUnityCoroutines)
                {
                    yield return StartCoroutine(coroutine);
                }
                else
                {
                    ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }
        }
    }
}
