using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using Handelabra.Sentinels.Engine;
using Handelabra;
using Handelabra.Sentinels;

namespace Handelabra.Sentinels.Engine.Controller
{
    public partial class GameController
    {
        #region Card Manipulation Coroutines

        /// <summary>
        /// Discard the top card of the target location.
        /// </summary>
        public IEnumerator DiscardTopCard(Location location, List<MoveCardAction> storedResults, Func<Card, bool> showCard = null, CardSource cardSource = null, TurnTaker responsibleTurnTaker = null)
        {
            // Get the turn taker, for convenience.
            TurnTaker turnTaker = location.OwnerTurnTaker;
            TurnTakerController ttc = FindTurnTakerController(turnTaker);


            // If the location is the deck, and the decks has no cards in it...
            if (location.IsDeck && !location.HasCards)
            {
                // Check the trash.
                if (turnTaker.Trash.HasCards)
                {
                    // The turn taker has run out of cards to discard from their deck.
                    Log.Debug(turnTaker.Name + " ran out of cards to discard from their deck.");

                    // Shuffle the trash into their deck.
                    IEnumerator shuffleCoroutine = ShuffleTrashIntoDeck(FindTurnTakerController(turnTaker), false, cardSource);
                    // Every coroutine call in this file has two paths: under Unity it yields the
                    // started coroutine, otherwise it drains the coroutine at once and yields
                    // null, so callers advance by one step either way.
                    if (UseUnityCoroutines)
                    {
                        // Shuffle the trash into their deck.
                        yield return StartCoroutine(shuffleCoroutine);
                    }
                    else
                    {
                        ExhaustCoroutine(shuffleCoroutine);
                        yield return null;
                    }
                }
                else
                {
                    // Nothing is reshuffled here, and the HasCards check below skips the discard,
                    // so the call ends without moving any card.
                    Log.Warning("Wanted to reshuffle " + turnTaker.Name + "'s trash into their deck, but there are no cards in trash.");
                }
            }

            // If there are cards in the location, discard the top one.
            if (location.HasCards)
            {
                Card topCard = location.TopCard;
                // A null showCard means the card is not revealed.
                bool showCardValue = showCard == null ? false : showCard(topCard);
                // The card is sent to its owner's trash, which may not be the trash of the
                // location's owner; storedResults receives the resulting move action.
                IEnumerator moveCoroutine = MoveCard(ttc, topCard, topCard.Owner.Trash, false, false, true, null, showCardValue, null, responsibleTurnTaker, storedResults, false, false, null, true, false, cardSource);

                if (UseUnityCoroutines)
                {
                    yield return StartCoroutine(moveCoroutine);
                }
                else
                {
                    ExhaustCoroutine(moveCoroutine);
                    yield return null;
                }
            }
        }

        public IEnumerator DiscardTopCards(HeroTurnTakerController decisionMaker, Location location, int amount, List<MoveCardAction> storedResults = null, Func<Card, bool> showCards = null, bool optional = false, TurnTaker responsibleTurnTaker = null, CardSource cardSource = null)
        {
            bool shouldDiscard = true;
            if (optional)
            {
                // For an optional discard with no decision maker, the location's owner decides,
                // but only when that owner is a hero. Otherwise the decision is made with a null
                // decision maker.
                if (decisionMaker == null && location.OwnerTurnTaker.IsHero)
                {
                    decisionMaker = FindHeroTurnTakerController(location.OwnerTurnTaker.ToHero());
                }
                // create a yes/no decision to see whether the player wants to discard
                YesNoAmountDecision yesNo = new YesNoAmountDecision(this, decisionMaker, SelectionType.DiscardFromDeck, amount, cardSource: cardSource);
                IEnumerator enumerator = MakeDecisionAction(yesNo);
                if (UseUnityCoroutines)
                {
                    yield return StartCoroutine(enumerator);
                }
                else
                {
                    ExhaustCoroutine(enumerator);
                    yield return null;
                }
                // if they selected no...
                if (yesNo.Answer == false)
                {
                    // ... they do not want to discard
                    shouldDiscard = false;
                }
            }

            if (shouldDiscard)
            {
                // discard `amount` cards
                for (int i = 0; i < amount; ++i)
                {
                    // discard one card
                    TurnTaker turnTakerWhoDiscards;
                    if (responsibleTurnTaker == null)
                    {
                        // The responsible turn taker defaults to the decision maker's turn taker,
                        // then to the location's owner.
                        turnTakerWhoDiscards = decisionMaker != null ? decisionMaker.TurnTaker : location.OwnerTurnTaker;
                    }
                    else
                    {
                        turnTakerWhoDiscards = responsibleTurnTaker;
                    }
                    IEnumerator enumerator = DiscardTopCard(location, storedResults, showCard: showCards, cardSource: cardSource, responsibleTurnTaker: turnTakerWhoDiscards);
                    if (UseUnityCoroutines)
                    {
                        // discard the top card
                        yield return StartCoroutine(enumerator);
                    }
                    else
                    {
                        ExhaustCoroutine(enumerator);
                        yield return null;
                    }
                }
            }
        }

        /// <summary>
        /// Discard cards from one of the deck pile of the given turn takers
        /// </summary>
        public IEnumerator DiscardTopCards(HeroTurnTakerController decisionMaker, LinqTurnTakerCriteria turnTakerCriteria, Func<TurnTaker, Location> turnTakerLocationToDiscard, int amount, List<SelectTurnTakerDecision> storedResultsTurnTakers = null, List<MoveCardAction> storedResultsMove = null, Func<Card, bool> showCards = null, int? requiredDecisions = default, TurnTaker responsibleTurnTaker = null, CardSource cardSource = null)
        {
            // Incapacitated or out-of-game turn takers can never be chosen.
            LinqTurnTakerCriteria hasLocationCriteria = new LinqTurnTakerCriteria(turnTakerCriteria, tt => !tt.IsIncapacitatedOrOutOfGame);
            SelectTurnTakersDecision selectTurnTakers = new SelectTurnTakersDecision(this, decisionMaker, hasLocationCriteria, SelectionType.DiscardFromDeck, null, false, requiredDecisions, true, true, amount, cardSource: cardSource);
            // Each discard is optional only when requiredDecisions is exactly 0. A null value
            // makes the discard mandatory.
            IEnumerator enumerator = SelectTurnTakersAndDoAction(selectTurnTakers, tt => DiscardTopCards(decisionMaker, turnTakerLocationToDiscard(tt), amount, storedResultsMove, showCards, requiredDecisions == 0, responsibleTurnTaker, cardSource), storedResultsTurnTakers, cardSource);
            if (UseUnityCoroutines)
            {
                yield return StartCoroutine(enumerator);
            }
            else
            {
                ExhaustCoroutine(enumerator);
                yield return null;
            }
        }

        #endregion Card Manipulation Coroutines

        #region Primary Action Do Functions

        // This is the main function for actually doing an action
        public IEnumerator DoAction(GameAction action)
        {
            // Only continue if the action can be performed
            // (Cancelled actions will have no effect, so they are not performed and the game moves on)
            if (CanPerformAction(action) && !action.IsRedundant)
            {
                // If previewing, or pretending an action that is not a decision,
                if (PreviewMode || PretendMode && !action.IsDecisionAction)
                {
                    // Marks the action so downstream code can tell it is not real; the branch
                    // never touches UnresolvedActions.
                    action.IsPretend = true;

                    // In preview mode, work only runs when the preview result is knowable; in
                    // pretend mode it always runs.
                    if (PretendMode || _triggerManager.CurrentDamagePreviewResult.IsResultKnowable)
                    {
                        // Check for effects that should happen before the action (like untargeting a card) and run them before the preview
                        IEnumerator beforeTriggerEnumerator = _triggerManager.BeforeAction(action);
                        if (action.AllowTriggersToRespond)
                        {
                            // The before and after triggers are exhausted at once even under Unity
                            // coroutines, so a preview or pretend pass finishes within this single
                            // step.
                            ExhaustCoroutine(beforeTriggerEnumerator);
                        }

                        // It becomes false only when the action body is skipped.
                        bool runAfterTriggers = true;

                        // Make sure the action is not a preview-less action or unsuccessful before performing it
                        if (!((PreviewMode) && action.IsDecisionAction) && action.IsSuccessful)
                        {
                            IEnumerator enumerator = action.DoAction();
                            ExhaustCoroutine(enumerator);
                        }
                        else
                        {
                            runAfterTriggers = false;
                        }

                        // Add results to the CurrentDamagePreviewResult if results are being previewed
                        if (PreviewMode && AddActionsToPreview)
                        {
                            // Damage actions are recorded even when unsuccessful, so the preview
                            // can still show damage that would be prevented.
                            if (action.IsSuccessful || action is DealDamageAction)
                            {
                                if (action is CancelAction)
                                {
                                    CancelAction cancelAction = action as CancelAction;
                                    // Cancelling a redirect, or a decision that redirects, also
                                    // records the cancelled action, so the preview keeps the
                                    // redirect that was attempted.
                                    if (cancelAction.ActionToCancel is RedirectDamageAction || (cancelAction.ActionToCancel is MakeDecisionAction && (cancelAction.ActionToCancel as MakeDecisionAction).Decision != null && (cancelAction.ActionToCancel as MakeDecisionAction).Decision.IsRedirectDecision))
                                    {
                                        _triggerManager.CurrentDamagePreviewResult.AddAction(((CancelAction)action).ActionToCancel);
                                    }
                                }

                                // Message actions are never added to the preview result.
                                if (!(action is MessageAction))
                                {
                                    _triggerManager.CurrentDamagePreviewResult.AddAction(action);
                                }
                            }
                        }

                        // Check for after effects
                        if (runAfterTriggers)
                        {
                            IEnumerator afterTriggerEnumerator = _triggerManager.AfterAction(action);
                            if (action.AllowTriggersToRespond)
                            {
                                ExhaustCoroutine(afterTriggerEnumerator);
                            }
                        }
                    }
                }
                else //Else we're doing the real thing
                {
                    // Add the action to the UnresolvedActions list
                    UnresolvedActions.Add(action);

                    // Initiate the action
                    action.InitiateAction();

                    // Create all the coroutines
                    IEnumerator willPerformEnumerator = NotifyWillPerformAction(action);
                    // All the step coroutines are created before any of them runs. The steps run
                    // in a fixed order: will-perform notice, before triggers, will-apply notice,
                    // the action body, then did-apply notice.
                    IEnumerator beforeTriggerEnumerator = _triggerManager.BeforeAction(action);
                    IEnumerator willApplyChangesEnumerator = NotifyWillApplyActionChanges(action);
                    IEnumerator actionEnumerator = action.DoAction();
                    IEnumerator didApplyChangesEnumerator = NotifyDidApplyActionChanges(action);

                    if (UseUnityCoroutines)
                    {
                        // Notify about action
                        yield return StartCoroutine(willPerformEnumerator);

                        // Handle effects that occur before an action (untargeting a card, etc.)
                        if (action.AllowTriggersToRespond)
                        {
                            yield return StartCoroutine(beforeTriggerEnumerator);
                        }

                        // Notify about action before changes are applied
                        yield return StartCoroutine(willApplyChangesEnumerator);

                        // Perform the action
                        yield return StartCoroutine(actionEnumerator);

                        // Notify about action after changes are applied
                        yield return StartCoroutine(didApplyChangesEnumerator);
                    }
                    else
                    {
                        // Notify about action
                        ExhaustCoroutine(willPerformEnumerator);

                        // Handle effects that occur before an action (untargeting a card, etc.)
                        if (action.AllowTriggersToRespond)
                        {
                            ExhaustCoroutine(beforeTriggerEnumerator);
                        }

                        // Notify about action before changes are applied
                        ExhaustCoroutine(willApplyChangesEnumerator);

                        // Perform the action
                        ExhaustCoroutine(actionEnumerator);

                        // Notify about action after changes are applied
                        ExhaustCoroutine(didApplyChangesEnumerator);

                        yield return null;
                    }



                    // Check to see if we're actually going to end the game.
                    // If so, we don't really want to run any usual hooks.
                    // The game has ended. We don't want to call hooks like WhenDamageDealt or WhenCardIsDestroyed.
                    // Those would cause post-game problems for any cards that did something other than return false.
                    if (!IsRealGameOver || action is GameOverAction || action is UnlockPromoCardAction || action is UnlockAchievementAction || action is IncrementAchievementAction)
                    {
                        // Create all the coroutines
                        IEnumerator afterActionBeforeTriggers = action.RunAfterActionAndBeforeTriggers();
                        // The after triggers run after RunAfterActionAndBeforeTriggers and before
                        // the did-perform notice and cleanup, so trigger responses see the
                        // action's follow-up effects.
                        IEnumerator afterTriggerEnumerator = _triggerManager.AfterAction(action);
                        IEnumerator didPerformEnumerator = NotifyDidPerformAction(action);
                        IEnumerator cleanupEnumerator = CleanupAction(action);

                        if (UseUnityCoroutines)
                        {
                            // Run any actions that need to happen after the action but before the effects show up
                            yield return StartCoroutine(afterActionBeforeTriggers);

                            // Handle effects that occur after an action
                            if (action.AllowTriggersToRespond)
                            {
                                yield return StartCoroutine(afterTriggerEnumerator);
                            }

                            // Notify about action
                            yield return StartCoroutine(didPerformEnumerator);

                            // Cleanup
                            yield return StartCoroutine(cleanupEnumerator);
                        }
                        else
                        {
                            // Run any actions that need to happen after the action but before the effects show up
                            ExhaustCoroutine(afterActionBeforeTriggers);

                            // Handle effects that occur after an action
                            if (action.AllowTriggersToRespond)
                            {
                                ExhaustCoroutine(afterTriggerEnumerator);
                            }

                            // Notify about action
                            ExhaustCoroutine(didPerformEnumerator);

                            // Cleanup
                            ExhaustCoroutine(cleanupEnumerator);

                            yield return null;
                        }

                        // Remove the action from the unresolved actions list
                        UnresolvedActions.Remove(action);
                    }
                }
            }
        }

        public IEnumerator DoPretendAction(GameAction action)
        {
            action.IsPretend = true;
            IEnumerator doActionE = DoAction(action);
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

        #endregion Primary Action Do Functions

        #region DrawCard

        /// <summary>
        /// Draw a Card for a hero. If the deck is empty shuffle the trash into the deck, and if the trash is empty the hero can decline the draw.
        /// 
        /// Can be optional or mandatory for the heroes.
        /// </summary>
        /// <param name="allowAutoDraw">
        /// Indicates whether the player's policies may order the card to be drawn automatically.
        /// False will force the DM to make a decision, even if there's no reason for them to not draw.
        /// Only set to false when automatic card orders could be harmful, for example when drawing
        /// a card may deal the card owner damage.
        /// </param>
        public IEnumerator DrawCard(HeroTurnTaker heroTurnTaker, bool optional = false, List<DrawCardAction> storedResults = null, bool allowAutoDraw = true, List<YesNoDecision> storedResultsDecision = null, CardSource cardSource = null)
        {
            YesNoDecision yesNo = null;

            // With no card source, the draw is attributed to the controller itself.
            DrawCardAction drawCard = cardSource == null
                ? new DrawCardAction(this, heroTurnTaker)
                : new DrawCardAction(cardSource, heroTurnTaker);

            // draw the card automatically if the player's policies allow it
            bool autoDraw = ShouldAutoDrawCards(drawCard.HeroTurnTaker, 1, allowAutoDraw);
            // An optional draw that cannot be automated only asks the player when the hero is able
            // to draw. If the hero cannot draw, yesNo stays null, no draw happens, and nothing is
            // stored.
            if (!autoDraw && optional)
            {
                // check to see if the player is capable of drawing cards
                if (CanDrawCards(FindHeroTurnTakerController(heroTurnTaker), cardSource))
                {
                    yesNo = new YesNoDecision(this, FindHeroTurnTakerControllers().Where(c => c.TurnTaker == heroTurnTaker).FirstOrDefault(), SelectionType.DrawCard, false, cardSource: cardSource);
                    IEnumerator decisionCoroutine = MakeDecisionAction(yesNo);
                    if (UseUnityCoroutines)
                    {
                        yield return StartCoroutine(decisionCoroutine);
                    }
                    else
                    {
                        ExhaustCoroutine(decisionCoroutine);
                        yield return null;
                    }

                    if (storedResultsDecision != null)
                    {
                        storedResultsDecision.Add(yesNo);
                    }
                }
            }

            // if the yesNo decision was not made, or they answered yes, draw the card
            if (autoDraw || !optional || DidAnswerYes(yesNo))
            {
                // draw the card
                IEnumerator drawCardEnumerator = DoAction(drawCard);
                if (UseUnityCoroutines)
                {
                    yield return StartCoroutine(drawCardEnumerator);
                }
                else
                {
                    ExhaustCoroutine(drawCardEnumerator);
                    yield return null;
                }

                if (storedResults != null)
                {
                    storedResults.Add(drawCard);
                }
            }

            // The phase action count is increased even when no card was drawn.
            IncreasePhaseActionUsedCountIfApplicable(cardSource, Phase.DrawCard, heroTurnTaker);
        }

        /// <summary>
        /// Cause the hero indicated by the decisionMaker to select a hero from the pool indicated by the
        /// heroCriteria, and have the hero indicated by the criteria draw a card.
        /// </summary>
        public IEnumerator DrawCard(HeroTurnTakerController decisionMaker, LinqTurnTakerCriteria heroCriteria, bool optional = false, int? requiredDraws = null, bool allowAutoDraw = true, List<DrawCardAction> storedResults = null, bool allowAutoDrawOrder = true, IEnumerable<DealDamageAction> dealDamageInfo = null, CardSource cardSource = null)
        {
            // The caller's criteria are narrowed to heroes that are active, while keeping the
            // caller's description.
            LinqTurnTakerCriteria fullCriteria = new LinqTurnTakerCriteria(
                hero => heroCriteria.Criteria(hero) && hero.IsHero && !hero.ToHero().IsIncapacitatedOrOutOfGame,
                heroCriteria.Description);
            int requiredNumberOfCards = requiredDraws.HasValue ? requiredDraws.Value : 1;
            // Auto mode makes every matching hero draw in turn, with no selection. The check uses
            // the unnarrowed criteria, and the group overload of ShouldAutoDrawCards ignores
            // reshuffles.
            if (allowAutoDrawOrder && ShouldAutoDrawCards(heroCriteria, requiredNumberOfCards))
            {
                IEnumerable<TurnTaker> heroes = FindTurnTakersWhere(fullCriteria.Criteria);
                foreach (TurnTaker hero in heroes)
                {
                    IEnumerator enumerator = DrawCard(hero.ToHero(), optional, storedResults, allowAutoDraw, cardSource: cardSource);
                    if (UseUnityCoroutines)
                    {
                        yield return StartCoroutine(enumerator);
                    }
                    else
                    {
                        ExhaustCoroutine(enumerator);
                        yield return null;
                    }
                }
            }
            else
            {
                // let them decide which hero to draw
                SelectTurnTakersDecision decision = new SelectTurnTakersDecision(this, decisionMaker, fullCriteria, SelectionType.DrawCard, null, false, requiredDraws, true, allowAutoDraw, dealDamageInfo: dealDamageInfo, cardSource: cardSource);
                IEnumerator selectTurnTakerAndDoActionEnumerator = SelectTurnTakersAndDoAction(decision, hero => DrawCard(hero.ToHero(), optional, storedResults, allowAutoDraw, cardSource: cardSource), cardSource: cardSource);
                if (UseUnityCoroutines)
                {
                    // have them draw the card
                    yield return StartCoroutine(selectTurnTakerAndDoActionEnumerator);
                }
                else
                {
                    ExhaustCoroutine(selectTurnTakerAndDoActionEnumerator);
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Ask a HeroTurnTakerController to draw a number of cards.
        /// 
        /// The HeroTurnTakerController may optionally choose to stop drawing.
        /// </summary>
        /// <param name="allowAutoDraw">
        /// Indicates whether the player's policies may order the card to be drawn automatically.
        /// False will force the DM to make a decision, even if there's no reason for them to not draw.
        /// Only set to false when automatic card orders could be harmful, for example when drawing
        /// a card may deal the card owner damage.
        /// </param>
        public IEnumerator DrawCards(HeroTurnTakerController hero, int numberOfCards, bool optional = false, bool upTo = false, List<DrawCardAction> storedResults = null, bool allowAutoDraw = true, Func<bool> stopCondition = null, CardSource cardSource = null)
        {
            bool shouldDraw = true;

            DrawCardAction drawCard = cardSource == null
                ? new DrawCardAction(this, hero.HeroTurnTaker)
                : new DrawCardAction(cardSource, hero.HeroTurnTaker);

            // first, check to see if we should decide on total number of draws
            if (optional && !upTo && numberOfCards > 1 && !ShouldAutoDrawCards(drawCard.HeroTurnTaker, numberOfCards, allowAutoDraw))
            {
                YesNoAmountDecision yesNo = new YesNoAmountDecision(this, hero, SelectionType.DrawCard, numberOfCards, upTo: upTo, cardSource: cardSource);
                IEnumerator decide = MakeDecisionAction(yesNo);
                if (UseUnityCoroutines)
                {
                    yield return StartCoroutine(decide);
                }
                else
                {
                    ExhaustCoroutine(decide);
                    yield return null;
                }
                // A missing answer counts as no.
                shouldDraw = yesNo?.Answer ?? false;

                optional = false;
            }

            // draw all necessary cards
            if (shouldDraw)
            {
                if (!optional && upTo)
                {
                    // With upTo, every single draw becomes optional, so the player can stop after
                    // any card.
                    optional = upTo;
                }

                // Before each draw a fresh decision list is made, so only this draw's answer is
                // checked.
                for (int i = 0; i < numberOfCards; ++i)
                {
                    List<YesNoDecision> storedResultsDecision = new List<YesNoDecision>();
                    IEnumerator drawE = DrawCard(hero.HeroTurnTaker, optional: optional, storedResults: storedResults, allowAutoDraw: allowAutoDraw, storedResultsDecision: storedResultsDecision, cardSource: cardSource);
                    if (UseUnityCoroutines)
                    {
                        yield return StartCoroutine(drawE);
                    }
                    else
                    {
                        ExhaustCoroutine(drawE);
                        yield return null;
                    }
                    YesNoDecision yesNoDecision = storedResultsDecision.FirstOrDefault();
                    // do not draw additional cards if the card source is no longer valid
                    // or the player decided not to draw no matter what
                    // or there are no more cards to draw
                    if ((yesNoDecision != null && yesNoDecision.Answer == false) ||
                        (cardSource != null && cardSource.PowerSource != null && !cardSource.PowerSource.CardSource.Card.IsInPlayAndHasGameText) ||
                        (hero.HeroTurnTaker.Trash.Cards.Count() == 0 && hero.HeroTurnTaker.Deck.Cards.Count() == 0) ||
                        (stopCondition != null && stopCondition()))
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Ask a pool of HeroTurnTakerControllers to draw a number of cards.
        /// 
        /// The HeroTurnTakerControllers may optionally choose to stop drawing.
        /// </summary>
        /// <param name="allowAutoDraw">
        /// Indicates whether the player's policies may order the card to be drawn automatically.
        /// False will force the DM to make a decision, even if there's no reason for them to not draw.
        /// Only set to false when automatic card orders could be harmful, for example when drawing
        /// a card may deal the card owner damage.
        /// </param>
        public IEnumerator DrawCards(LinqTurnTakerCriteria heroCriteria, int numberOfCards, bool optional = false, bool upTo = false, bool allowAutoDecide = false, List<DrawCardAction> storedResults = null, bool allowAutoDraw = true, Func<bool> stopCondition = null, bool allowAutoDrawOrder = true, IEnumerable<DealDamageAction> dealDamageInfo = null, CardSource cardSource = null)
        {
            LinqTurnTakerCriteria fullCriteria = new LinqTurnTakerCriteria(
                hero => heroCriteria.Criteria(hero) && hero.IsHero && !hero.ToHero().IsIncapacitatedOrOutOfGame,
                heroCriteria.Description);

            if (allowAutoDrawOrder && ShouldAutoDrawCards(heroCriteria, numberOfCards))
            {
                IEnumerable<TurnTaker> heroes = FindTurnTakersWhere(fullCriteria.Criteria);
                foreach (TurnTaker hero in heroes)
                {
                    IEnumerator drawCards = DrawCards(FindHeroTurnTakerController(hero.ToHero()), numberOfCards, optional: optional, upTo: upTo, storedResults: storedResults, allowAutoDraw: allowAutoDraw, stopCondition: stopCondition, cardSource: cardSource);
                    if (UseUnityCoroutines)
                    {
                        yield return StartCoroutine(drawCards);
                    }
                    else
                    {
                        ExhaustCoroutine(drawCards);
                        yield return null;
                    }
                }
            }
            else
            {
                // let them decide which hero to draw
                SelectTurnTakersDecision decision = new SelectTurnTakersDecision(this, null, fullCriteria, SelectionType.DrawCard, null, optional, allowAutoDecide: allowAutoDecide, dealDamageInfo: dealDamageInfo, cardSource: cardSource);
                IEnumerator selectAndDoE = SelectTurnTakersAndDoAction(decision, hero => DrawCards(FindHeroTurnTakerController(hero.ToHero()), numberOfCards, optional: optional, upTo: upTo, storedResults: storedResults, allowAutoDraw: allowAutoDraw, stopCondition: stopCondition, cardSource: cardSource), cardSource: cardSource);
                if (UseUnityCoroutines)
                {
                    yield return StartCoroutine(selectAndDoE);
                } else
                {
                    ExhaustCoroutine(selectAndDoE);
                    yield return null;
                }
            }
        }

        #endregion DrawCard

        #region Policies

        // Returns true if we're going to automatically sort out all the draw card
        // decisions for this hero without asking the player. This depends on the
        // player's policy decisions, as well as what triggers exist in play at the moment.
        // numberOfCards is the number of cards the game will try to draw without ever prompting
        // the player to shuffle, make a decision, or make any other adjustments
        public bool ShouldAutoDrawCards(HeroTurnTaker hero, int numberOfCards, bool allowAutoDraw = true, bool ignoreReshuffles = false)
        {
            bool willAutoDrawCards = false;

            // Always
            if (PlayerPolicies.AutoDrawCards == AlwaysSmartNever.Always)
            {
                willAutoDrawCards = true;
            }
            // Smart
            else if (PlayerPolicies.AutoDrawCards == AlwaysSmartNever.Smart && allowAutoDraw)
            {
                DrawCardAction fakeDraw = new DrawCardAction(this, hero);
                // A fake, successful draw lets triggers with success criteria match as they would
                // on a real draw.
                fakeDraw.FakeSuccess();
                IEnumerable<ITrigger> relevantTriggers = _triggerManager.FindTriggersWhere(trigger => trigger.DoesMatchTypeAndCriteria(fakeDraw));

                // Smart mode automates only when every matching trigger cancels, is hidden, or is
                // explicitly optional. Any other trigger means the player is asked.
                if (relevantTriggers.Count() == 0 || relevantTriggers.All(t => t.Types.Contains(TriggerType.CancelAction) || t.Types.Contains(TriggerType.Hidden) || (t.IsActionOptional.HasValue && t.IsActionOptional.Value)))
                {
                    // Smart mode also declines to automate when the draw would force a reshuffle,
                    // unless the caller ignores reshuffles.
                    if (ignoreReshuffles || !WillDrawCauseReshuffle(hero, numberOfCards))
                    {
                        willAutoDrawCards = true;
                    }
                }
            }

            return willAutoDrawCards;
        }

        // Returns true if we're going to automatically sort out all the draw card
        // decisions for this hero without asking the player. This depends on the
        // player's policy decisions, as well as what triggers exist in play at the moment.
        // Reshuffles are ignored here.
        // Use this overload with caution, as it does not return false if any affected hero may be damaged.
        public bool ShouldAutoDrawCards(LinqTurnTakerCriteria ttCriteria, int numberOfCards)
        {
            // Heroes that are incapacitated are not filtered out here. The result is true when no
            // hero matches.
            foreach (TurnTaker tt in FindTurnTakersWhere(ttCriteria.Criteria).Where(tt => tt.IsHero))
            {
                if (!ShouldAutoDrawCards(tt.ToHero(), numberOfCards, true, true))
                {
                    return false;
                }
            }
            return true;
        }

        // Returns whether the game will automatically activate naturalist effects.
        public bool ShouldAutoActivateEffects()
        {
            bool willAutoActivate = false;
            // Both Smart and Always mean automatic activation.
            if (PlayerPolicies.AutoActivateNaturalistEffects != AlwaysSmartNever.Never)
            {
                willAutoActivate = true;
            }
            return willAutoActivate;
        }

        public bool ShouldAutoGainHP(Func<Card, bool> cardCriteria, int? amount, Func<int> dynamicAmount, CardSource cardSource)
        {
            bool willAutoGainHP = false;

            if (PlayerPolicies.AutoDecideGainHPOrder == AlwaysSmartNever.Always) // Always
            {
                willAutoGainHP = true;
            }
            else if (PlayerPolicies.AutoDecideGainHPOrder == AlwaysSmartNever.Smart) // Smart
            {
                if (cardCriteria == null)
                {
                    // With no card criteria there is nothing to check, so healing is automated.
                    willAutoGainHP = true;
                }
                else
                {
                    var cards = FindCardsWhere(cardCriteria, true);
                    var actions = cards.Select(c => new GainHPAction(cardSource, c, amount, dynamicAmount));
                    // Each trigger is checked against the estimated HP that would actually be
                    // gained, not the amount requested.
                    var relevantTriggers = _triggerManager.FindTriggersWhere(trigger => actions.Any(a => trigger.DoesMatchTypeAndCriteria(a.EstimateAmountActuallyGained())));

                    // If there aren't any relevant triggers, there's nothing to do here. Never stop someone from gaining HP.
                    if (relevantTriggers.Count() == 0 || relevantTriggers.All(t => t.Types.Contains(TriggerType.CancelAction) || t.Types.Contains(TriggerType.Hidden)))
                    {
                        willAutoGainHP = true;
                    }
                    // Autodecide if all triggers are only IncreasesHP/ReduceHP triggers
                    if (relevantTriggers.SelectMany(t => t.Types).Distinct().All(t => t == TriggerType.IncreaseHPGain || t == TriggerType.ReduceHPGain))
                    {
                        willAutoGainHP = true;
                    }
                }
            }

            return willAutoGainHP;
        }

        public bool ShouldAutoDiscardHand()
        {
            bool willAutoDiscardHand = false;

            // Smart is treated the same as Always.
            if (PlayerPolicies.AutoDecideHandDiscardOrder == AlwaysSmartNever.Always || PlayerPolicies.AutoDecideHandDiscardOrder == AlwaysSmartNever.Smart)
            {
                willAutoDiscardHand = true;
            }

            return willAutoDiscardHand;
        }

        public bool DoAnyTriggersRespondToAction(GameAction action, bool excludeCancelledAndHidden = true)
        {
            IEnumerable<ITrigger> triggers = _triggerManager.FindTriggersWhere(trigger => trigger.DoesMatchTypeAndCriteria(action));
            if (excludeCancelledAndHidden)
            {
                triggers = triggers.Where(t => !t.Types.Contains(TriggerType.CancelAction) && !t.Types.Contains(TriggerType.Hidden));
            }
            return triggers.Count() > 0;
        }

        public bool ShouldAutoMakeTargets()
        {
            bool willAutoMakeTargets = false;

            // Targets are automated only when no trigger watches for a target entering play.
            if (_triggerManager.FindTriggersWhere(trigger => trigger.ActionType == typeof(TargetEntersPlayAction)).Count() == 0)
            {
                willAutoMakeTargets = true;
            }

            return willAutoMakeTargets;
        }

        #endregion

        #region Misc

        /// <summary>
        /// This does not try to estimate whether the card will actually be in the deck at the time, as triggers
        /// can mess with the hero's trash just beforehand.
        /// </summary>
        public bool WillDrawCauseReshuffle(HeroTurnTaker hero, int numberOfCardsToDraw)
        {
            // A draw reshuffles only when the deck has fewer cards than needed and the trash has
            // some. Example: 2 cards in the deck, draw 3, and the trash is not empty, so this
            // returns true.
            return hero.Deck.Cards.Count() < numberOfCardsToDraw && !hero.Trash.IsEmpty;
        }

        #endregion
    }
}
