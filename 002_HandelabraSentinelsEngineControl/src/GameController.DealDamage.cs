/*
 * Gathers the game controller's checks and entry points for phases, card plays, messages, damage
 * type and HP changes, and dealing damage. The checks (CanPerformPhaseAction, CanPlayCard,
 * IsLimitedAndInPlay) are synchronous and return results directly. The other methods are
 * coroutines that build a GameAction or a decision and pass it on to DoAction,
 * SelectCardsAndDoAction or SelectTargetsAndDealDamage. Every coroutine runs its inner work the
 * same way: under Unity it yields StartCoroutine, and otherwise it runs the inner enumerator to
 * the end with ExhaustCoroutine and then yields null. The damage overloads delegate to one
 * another: the multi-source overload calls the single-source dynamic-amount overload, and the
 * TurnTaker overload calls the single-target int overload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller
{
    public partial class GameController
    {
        /// <summary>
        /// Returns true only when the phase has a positive action count and, for play, power and
        /// draw phases, something can actually be done. A null count counts as zero. For example, a
        /// hero play phase with a count of 1 but no playable cards in hand returns false. Phases of
        /// any other kind depend only on the count.
        /// </summary>
        public bool CanPerformPhaseAction(Handelabra.Sentinels.Engine.Model.TurnPhase phase)
        {
            // A missing phase, a missing turn taker or a turn taker that has left the game always
            // yields false.
            if (phase == null || phase.TurnTaker == null || phase.TurnTaker.IsInGame == false)
            {
                return false;
            }

            if (phase.CanPerformAction == false)
            {
                return false;
            }

            // The count is nullable, so it is compared with null before it is compared with zero.
            int? phaseActionCount = phase.GetPhaseActionCount();
            bool isDecisionMade = phaseActionCount != null && phaseActionCount > 0;
            // Each branch ANDs extra requirements onto the count check, so any single false result
            // makes the whole answer false.
            if (phase.IsPlayCard)
            {
                if (phase.TurnTaker.IsHero)
                {
                    isDecisionMade &= GetPlayableCardsInHand(FindTurnTakerController(phase.TurnTaker).ToHero(), false).Count() > 0;
                }
                else
                {
                    // A non-hero turn taker plays from its deck, so any card in the deck or in the
                    // trash is enough here; the cards' playability is not checked.
                    isDecisionMade &= phase.TurnTaker.Deck.Cards.Count() + phase.TurnTaker.Trash.Cards.Count() > 0;
                }

                // can ever play a card
                isDecisionMade &= CanPerformAction<PlayCardAction>(FindTurnTakerController(phase.TurnTaker));
            }
            else if (phase.IsUsePower)
            {
                // The phase is converted to a hero controller here, so this branch expects a hero
                // turn taker.
                isDecisionMade &= GetUsablePowersThisTurn(FindTurnTakerController(phase.TurnTaker).ToHero()).Count() > 0;

                // can ever use a power
                isDecisionMade &= CanPerformAction<UsePowerAction>(FindTurnTakerController(phase.TurnTaker));
            }
            else if (phase.IsDrawCard)
            {
                // can ever draw a card
                isDecisionMade &= CanPerformAction<DrawCardAction>(FindTurnTakerController(phase.TurnTaker));
            }

            // When the phase is none of the three kinds, this is just the result of the
            // action-count test.
            return isDecisionMade;
        }

        /// <summary>
        /// Gets an object that represents how a card can be played, with explicit reasons for why or why not.
        /// </summary>
        /// <param name="cc">The card that will be played.</param>
        /// <param name="isPutIntoPlay">If true, other cards, status effects and the turn phase do not prevent the card from being played.</param>
        /// <param name="turnPhase">The turn phase the play will occur in, or the currently active turn phase if null.</param>
        /// <param name="evenIfAlreadyInPlay">Does the player want to play the card even if it's in play?</param>
        /// <returns>A <see cref="CanPlayCardResult"/> that determines whether or not the card can be played.</returns>
        public CanPlayCardResult CanPlayCard(CardController cc, bool isPutIntoPlay = false, TurnPhase turnPhase = null, bool evenIfAlreadyInPlay = false, bool canBeCancelled = true)
        {
            // A missing controller or card gives an unknown reason instead of an exception.
            if (cc == null || cc.Card == null)
            {
                return CanPlayCardResult.CannotBecauseUnknown;
            }

            // When canBeCancelled is false, all location, other-card, turn-phase and status-effect
            // checks are skipped, and only the limited and already-in-play checks below still
            // apply.
            if (canBeCancelled)
            {
                // hard cannots
                if (!cc.CanBePlayedFromLocation())
                {
                    return CanPlayCardResult.CannotBecauseCardText;
                }

                // Putting a card into play bypasses other cards, the turn phase and status
                // effects, but the location check above still applies.
                if (!isPutIntoPlay)
                {
                    // A non-null result is whichever card is preventing the play, and that card is
                    // enough to refuse.
                    if (DoesAnyCardPreventCardFromBeingPlayed(cc.Card) != null)
                    {
                        return CanPlayCardResult.CannotBecauseOtherCard;
                    }

                    // can be played, but may not be during this turn phase
                    if (turnPhase == null)
                    {
                        // The default is chosen here, so a null turnPhase stands for the active
                        // phase only on a regular play.
                        turnPhase = ActiveTurnPhase;
                    }
                    if (!cc.CanBePlayedInTurnPhase(turnPhase))
                    {
                        return CanPlayCardResult.CannotBecauseCardText;
                    }

                    // check status effects for forbidden card types to be played by the owner
                    foreach (var sec in from sec in _statusEffectManager.StatusEffectControllers where sec.StatusEffect is CannotPlayCardsStatusEffect select sec)
                    {
                        // The LINQ filter guarantees that this cast succeeds, so ccse is never
                        // null inside the loop.
                        var ccse = sec.StatusEffect as CannotPlayCardsStatusEffect;
                        // A status effect blocks the play only if it forbids this card and its
                        // turn-taker criteria also match the card's owner; an effect aimed at
                        // another player is ignored.
                        if (!sec.CanPlayCard(cc.Card) && ccse.TurnTakerCriteria.GetExpression().Invoke(cc.Card.Owner))
                        {
                            return CanPlayCardResult.CannotBecauseStatusEffect;
                        }
                    }
                }
            }

            // cannots that are easily bypassed
            if (cc.Card.IsLimited && IsLimitedAndInPlay(cc.Card))
            {
                // Both conditions are checked even when hard checks are skipped, so a second copy
                // of a limited card is refused whenever another copy is already out.
                return CanPlayCardResult.CannotBecauseLimitedAndInPlay;
            }

            // evenIfAlreadyInPlay lets a caller ask to play a card that is already in play with
            // game text; otherwise that card is refused.
            if (cc.Card.IsInPlayAndHasGameText && !evenIfAlreadyInPlay)
            {
                return CanPlayCardResult.CannotBecauseAlreadyInPlay;
            }

            // Reached only when no reason above applied. The checks run in order, so the reason
            // returned is the first one that matched.
            return CanPlayCardResult.CanPlay;
        }

        /// <summary>
        /// Checks whether a card that is considered limited is currently in play.
        /// </summary>
        public bool IsLimitedAndInPlay(Card card)
        {
            // Compares references, so the card does not match itself; another copy with the same
            // Identifier must be in play with game text. For example, with two copies and one in
            // play, the copy outside play gets true, and the copy in play gets true only if the
            // other copy is also in play.
            if (card.IsLimited && FindCardsWhere(otherCard => card != otherCard && otherCard.IsInPlayAndHasGameText && otherCard.Identifier == card.Identifier).Count() > 0)
            {
                return true;
            }
            return false;
        }

        #region YesNoQuestions that change game logic

        /// <summary>
        /// Wraps the responder filter in a ChangeActionRespondersAction and runs it through
        /// DoAction, so changing which triggers respond to an action goes through the normal action
        /// pipeline.
        /// </summary>
        public IEnumerator ChangeActionResponders(GameAction action, Func<ITrigger, bool> responders, CardSource cardSource)
        {
            ChangeActionRespondersAction switchCardAction = null;
            // The action is attributed to the card source when there is one, and to the controller
            // itself otherwise; the wrappers below use the same pattern.
            if (cardSource != null)
            {
                switchCardAction = new ChangeActionRespondersAction(cardSource, action, responders);
            }
            else
            {
                switchCardAction = new ChangeActionRespondersAction(this, action, responders);
            }
            // DoAction returns a lazy enumerator, and nothing happens until one of the branches
            // below runs it.
            IEnumerator coroutine = DoAction(switchCardAction);
            // Under Unity the inner work runs as a nested coroutine. Otherwise ExhaustCoroutine
            // runs it to the end, and the outer coroutine still yields once so that callers always
            // get at least one step.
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
        #endregion YesNoQuestions that change game logic


        #region GameActions that are readily performable

        /// <summary>
        /// Builds a MessageAction and runs it like any other action; associatedCards and
        /// showCardSource are passed through to the action.
        /// </summary>
        public IEnumerator SendMessageAction(string message, Priority priority, CardSource cardSource, IEnumerable<Card> associatedCards = null, bool showCardSource = false)
        {
            MessageAction action = null;
            if (cardSource != null)
            {
                action = new MessageAction(cardSource, message, priority, associatedCards, showCardSource);
            }
            else
            {
                action = new MessageAction(this, message, priority, associatedCards, showCardSource);
            }
            IEnumerator messageE = DoAction(action);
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

        /// <summary>
        /// Forwards an already-built message action to the registered OnSendMessageInvoker handler.
        /// </summary>
        public IEnumerator SendMessageEvent(MessageAction action)
        {
            // With no handler registered, the coroutine ends without yielding anything.
            if (OnSendMessageInvoker != null)
            {
                IEnumerator coroutine = OnSendMessageInvoker(action);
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
        /// Changes the type of a pending DealDamageAction through a ChangeDamageTypeAction rather
        /// than by editing the action directly.
        /// </summary>
        public IEnumerator ChangeDamageType(DealDamageAction dealDamage, DamageType damageType, CardSource cardSource = null)
        {
            ChangeDamageTypeAction action = null;
            if (cardSource != null)
            {
                action = new ChangeDamageTypeAction(cardSource, dealDamage, damageType);
            }
            else
            {
                action = new ChangeDamageTypeAction(this, dealDamage, damageType);
            }
            IEnumerator changeTypeE = DoAction(action);
            if (UseUnityCoroutines)
            {
                yield return StartCoroutine(changeTypeE);
            }
            else
            {
                ExhaustCoroutine(changeTypeE);
                yield return null;
            }
        }

        /// <summary>
        /// alsoSetHP is passed to the action unchanged; this method does nothing with the amount or
        /// the flag itself.
        /// </summary>
        public IEnumerator ChangeMaximumHP(Card card, int amount, bool alsoSetHP, CardSource cardSource = null)
        {
            ChangeMaximumHPAction action = null;
            if (cardSource != null)
            {
                action = new ChangeMaximumHPAction(cardSource, card, amount, alsoSetHP);
            }
            else
            {
                action = new ChangeMaximumHPAction(this, card, amount, alsoSetHP);
            }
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

        #endregion GameActions that are readily performable


        /// <summary>
        /// Advances the game through whole turns, once for each step of times. For example, times =
        /// 2 moves the active phase into the first phase of the turn two turn takers ahead, unless
        /// the game ends first.
        /// </summary>
        public IEnumerator CyclePhasesToNextTurn(int times = 1)
        {
            for (int i = 0; i < times; i++)
            {
                // Captured before any phase changes so the end-step check below can tell whether
                // the turn has already passed on.
                var nowTurnTaker = ActiveTurnTaker;
                var nextTurnTaker = Game.FindNextTurnTaker();
                // The target is fixed at the start of each iteration as the first phase of the
                // next turn taker.
                var firstNextPhase = nextTurnTaker.TurnPhases.First();

                // increment turn phase
                while (FindNextTurnPhase(ActiveTurnPhase) != firstNextPhase && !IsGameOver)
                {
                    // Phases are entered one at a time, so each phase's own triggers run; the loop
                    // stops when the next phase would be the target, or at game over.
                    var newPhaseEnumerator = EnterNextTurnPhase();
                    if (UseUnityCoroutines)
                    {
                        yield return StartCoroutine(newPhaseEnumerator);
                    }
                    else
                    {
                        ExhaustCoroutine(newPhaseEnumerator);
                        yield return null;
                    }
                }

                // participate in end step
                if (nowTurnTaker == ActiveTurnTaker && ActiveTurnPhase.Phase == Phase.End)
                {
                    // The loop stops one phase short of the target, so when the current turn taker
                    // is still in its End phase this enters the next phase and completes the turn.
                    var newPhaseEnumerator = EnterNextTurnPhase();
                    if (UseUnityCoroutines)
                    {
                        yield return StartCoroutine(newPhaseEnumerator);
                    }
                    else
                    {
                        ExhaustCoroutine(newPhaseEnumerator);
                        yield return null;
                    }
                }
            }
        }

        /// <summary>
        /// The hero chooses up to amount targets, and each chosen card deals damage to itself,
        /// because the same card is used as both the DamageSource and the target.
        /// </summary>
        public IEnumerator DealDamageToSelf(HeroTurnTakerController hero, Func<Card, bool> targetCriteria, int amount, DamageType type, bool isIrreducible = false, List<DealDamageAction> storedResults = null, CardSource cardSource = null)
        {
            // Untargetable cards are dropped before the caller's criteria run, so the selection
            // never offers them.
            Func<Card, bool> fullCriteria = (Card c) => { return IsTargetable(c) && targetCriteria(c); };
            // SelectionType.DealDamageSelf marks this decision as self-damage; the amount and type
            // are passed so that the decision carries them.
            SelectTargetsDecision select = new SelectTargetsDecision(this, hero, fullCriteria, null, false, null, true, null, amount,
                type, false, null, null, false, null, null, SelectionType.DealDamageSelf, null, null, null, cardSource);
            // The pending decisions are cancelled once the card that caused them is no longer in
            // play with game text.
            Func<bool> requireTurnTakerIncludesCardSource = delegate { return !cardSource.Card.IsInPlayAndHasGameText; };

            // The storedResults list and isIrreducible are passed on to every damage instance, so
            // one list collects the actions for all selected cards.
            IEnumerator dealDamageE = SelectCardsAndDoAction(select, (SelectCardDecision d) => DealDamage(new DamageSource(this, d.SelectedCard),
                d.SelectedCard, amount, type, isIrreducible, false, storedResults, null, null, null, cardSource),
                cardSource: cardSource, cancelDecisionsIfTrue: requireTurnTakerIncludesCardSource);
            if (UseUnityCoroutines)
            {
                yield return StartCoroutine(dealDamageE);
            }
            else
            {
                ExhaustCoroutine(dealDamageE);
                yield return null;
            }
        }

        /// <summary>
        /// Same as the int version, except that each target's damage comes from dynamicAmount,
        /// which is evaluated per card.
        /// </summary>
        public IEnumerator DealDamageToSelf(HeroTurnTakerController hero, Func<Card, bool> targetCriteria, Func<Card, int?> dynamicAmount, DamageType type, CardSource cardSource = null)
        {
            // This version also requires CanDealDamage to return null for the card, so a card that
            // cannot deal damage is not offered, since it would be its own source.
            Func<Card, bool> fullCriteria = (Card c) => { return targetCriteria(c) && IsTargetable(c) && CanDealDamage(c, cardSource: cardSource) == null; };
            SelectTargetsDecision select = new SelectTargetsDecision(this, hero, fullCriteria, null, false, null, true, null, dynamicAmount,
                type, false, null, null, false, null, null, SelectionType.DealDamageSelf, null, null, null, cardSource);
            // The cancel condition matches the int overload and dereferences cardSource.
            Func<bool> requireTurnTakerIncludesCardSource = delegate { return !cardSource.Card.IsInPlayAndHasGameText; };

            IEnumerator dealDamageE = SelectCardsAndDoAction(select, (SelectCardDecision d) => DealDamage(new DamageSource(this, d.SelectedCard), d.SelectedCard,
                dynamicAmount, type, cardSource: cardSource),
                cardSource: cardSource, cancelDecisionsIfTrue: requireTurnTakerIncludesCardSource);
            if (UseUnityCoroutines)
            {
                yield return StartCoroutine(dealDamageE);
            }
            else
            {
                ExhaustCoroutine(dealDamageE);
                yield return null;
            }
        }

        /// <summary>
        /// Lets the hero pick targets for damage from one source card, with two optional TargetInfo
        /// steps: exceptFor removes chosen cards from the targets, and damageSourceInfo can replace
        /// the source.
        /// </summary>
        public IEnumerator DealDamage(HeroTurnTakerController hero, Card source, Func<Card, bool> targetCriteria, int amount, DamageType type, bool isIrreducible = false,
            bool optional = false, List<DealDamageAction> storedResults = null, IEnumerable<DealDamageAction> followUpDamageInformation = null,
            Func<DealDamageAction, IEnumerator> addStatusEffect = null, bool selectTargetsEvenIfCannotPerformAction = false, TargetInfo exceptFor = null, TargetInfo damageSourceInfo = null,
            bool evenIfCannotDealDamage = false, CardSource cardSource = null)
        {
            // Wrapped so that it can be replaced below without changing the caller's delegate.
            Func<Card, bool> fullCriteria = (Card c) => { return targetCriteria(c); };

            // The exception list is filled before targets are selected, so the excluded cards are
            // removed from the criteria before the player ever sees them.
            if (exceptFor != null)
            {
                List<Card> exceptions = new List<Card>();
                // A preview DealDamageAction from the given source with no target is passed to
                // GetTargets, so the choice of excluded cards knows the damage that is being
                // considered.
                var seq = exceptFor.GetTargets(this, exceptions, new DealDamageAction(cardSource, new DamageSource(this, source), null, amount, type, isIrreducible), evenIfCannotDealDamage, SelectionType.CharacterCard, cardSource);
                if (UseUnityCoroutines)
                {
                    yield return StartCoroutine(seq);
                }
                else
                {
                    ExhaustCoroutine(seq);
                    yield return null;
                }
                // The new lambda closes over the filled list, so every later criteria check skips
                // the excluded cards.
                fullCriteria = (Card c) => { return targetCriteria(c) && !exceptions.Contains(c); };
            }
            // When damageSourceInfo is present, it can replace the source that was passed in.
            if (damageSourceInfo != null)
            {
                List<Card> storedDamageSource = new List<Card>();
                // The preview action has no source and no target, because the source is exactly
                // what is being chosen here.
                var seq = damageSourceInfo.GetTargets(this, storedDamageSource, new DealDamageAction(cardSource, null, null, amount, type, isIrreducible), evenIfCannotDealDamage, SelectionType.DealDamage, cardSource);
                if (UseUnityCoroutines)
                {
                    yield return StartCoroutine(seq);
                }
                else
                {
                    ExhaustCoroutine(seq);
                    yield return null;
                }
                // The given source is replaced only when a card was actually found; otherwise the
                // original source is kept, and it may be null.
                if (storedDamageSource.FirstOrDefault() != null)
                {
                    source = storedDamageSource.First();
                }
            }
            // Damage happens only with a source; with no source and no damageSourceInfo, the
            // method ends silently.
            if (source != null)
            {
                // Arguments are passed by position; fullCriteria goes in the additional-criteria
                // slot, after the exceptions were applied above.
                var seq = SelectTargetsAndDealDamage(hero, new DamageSource(this, source), amount, type, null, optional, null, isIrreducible, true, false,
                    fullCriteria, null, storedResults, followUpDamageInformation, addStatusEffect, selectTargetsEvenIfCannotPerformAction, null, null, cardSource);
                if (UseUnityCoroutines)
                {
                    yield return StartCoroutine(seq);
                }
                else
                {
                    ExhaustCoroutine(seq);
                    yield return null;
                }
            }
            else if (damageSourceInfo != null && !String.IsNullOrEmpty(damageSourceInfo.TargetCriteria.GetDescription()))
            {
                // Tells the players that the card source could not find a damage source matching
                // the criteria description; an empty description suppresses the message.
                var seq = SendMessageAction(cardSource.Card.Title + " could not find " + damageSourceInfo.TargetCriteria.GetDescription() + "!", Priority.Medium, cardSource, showCardSource: true);
                if (UseUnityCoroutines)
                {
                    yield return StartCoroutine(seq);
                }
                else
                {
                    ExhaustCoroutine(seq);
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Lets the decision maker pick source cards matching the sources predicate, and then runs
        /// the single-source dynamic-amount overload once for each selected source.
        /// </summary>
        public IEnumerator DealDamage(HeroTurnTakerController decisionMaker, Func<Card, bool> sources, Func<Card, bool> targetCriteria, Func<Card, int?> amount, DamageType type, bool isIrreducible = false,
            bool optional = false, List<DealDamageAction> storedResults = null, Func<Card, IEnumerable<DealDamageAction>> dynamicFollowUpDamageInformation = null,
            Func<DealDamageAction, IEnumerator> addStatusEffect = null, bool selectTargetsEvenIfCannotDealDamage = false, Func<int> dynamicNumberOfTargets = null, TargetInfo damageSourceInfo = null,
            CardSource cardSource = null)
        {

            // The same SelectionType.DealDamage is used for picking sources as for picking
            // targets.
            var turnTakerDecision = new SelectCardsDecision(this, decisionMaker, sources, SelectionType.DealDamage, cardSource: cardSource);

            // Because amount is a Func here, this call resolves to the overload that takes a
            // source Card and a dynamic amount.
            Func<SelectCardDecision, IEnumerator> dealDamage = (SelectCardDecision decision) =>
            {
                // The per-source call passes on follow-up damage, the status effect callback, the
                // target count and damageSourceInfo along with the other arguments.
                return DealDamage(decisionMaker, decision.SelectedCard, targetCriteria, amount, type, isIrreducible, optional,
                    storedResults, dynamicFollowUpDamageInformation, addStatusEffect, selectTargetsEvenIfCannotDealDamage,
                    dynamicNumberOfTargets, damageSourceInfo, cardSource);
            };

            // SelectCardsAndDoAction runs dealDamage for each source card that is selected, and
            // every source shares storedResults.
            var selectAndExhaust = SelectCardsAndDoAction(turnTakerDecision, dealDamage, cardSource: cardSource);

            if (UseUnityCoroutines)
            {
                yield return StartCoroutine(selectAndExhaust);
            }
            else
            {
                ExhaustCoroutine(selectAndExhaust);
                yield return null;
            }
        }

        /// <summary>
        /// A thin adapter that wraps the source card in a DamageSource and passes all arguments by
        /// name to SelectTargetsAndDealDamage.
        /// </summary>
        public IEnumerator DealDamage(HeroTurnTakerController hero, Card source, Func<Card, bool> targetCriteria, Func<Card, int?> dynamicAmount, DamageType type, bool isIrreducible = false,
            bool optional = false, List<DealDamageAction> storedResults = null, Func<Card, IEnumerable<DealDamageAction>> dynamicFollowUpDamageInformation = null,
            Func<DealDamageAction, IEnumerator> addStatusEffect = null, bool selectTargetsEvenIfCannotPerformAction = false, Func<int> dynamicNumberOfTargets = null, TargetInfo damageSourceInfo = null,
            CardSource cardSource = null)
        {
            // dynamicNumberOfTargets fills the target-count slot, so the number of targets can be
            // computed at selection time instead of fixed.
            IEnumerator dealE = SelectTargetsAndDealDamage(hero, new DamageSource(this, source), dynamicAmount, type, dynamicNumberOfTargets, optional, null,
                isIrreducible: isIrreducible, additionalCriteria: targetCriteria, storedResultsDamage: storedResults, dynamicFollowUpDamageInformation: dynamicFollowUpDamageInformation, addStatusEffect: addStatusEffect,
                selectTargetsEvenIfCannotDealDamage: selectTargetsEvenIfCannotPerformAction, damageSourceInfo: damageSourceInfo, cardSource: cardSource);

            if (UseUnityCoroutines)
            {
                yield return StartCoroutine(dealE);
            }
            else
            {
                ExhaustCoroutine(dealE);
                yield return null;
            }
        }

        /// <summary>
        /// Deals one instance of dynamic-amount damage to a single target; it does nothing unless
        /// the target is targetable and the source is in play with game text.
        /// </summary>
        public IEnumerator DealDamage(DamageSource source, Card target, Func<Card, int?> dynamicAmount, DamageType type, bool isIrreducible = false, bool optional = false,
            List<DealDamageAction> storedResults = null, Func<DealDamageAction, IEnumerator> addStatusEffect = null, TargetInfo damageSourceInfo = null, int? sequenceIndex = null,
            CardSource cardSource = null)
        {
            // Nothing in this method runs, not even source resolution, when the target cannot be
            // targeted.
            if (IsTargetable(target))
            {
                // Unlike the int overload, damageSourceInfo is consulted only when no source was
                // given, so an explicit source is never replaced.
                if (source == null && damageSourceInfo != null)
                {
                    List<Card> storedDamageSource = new List<Card>();
                    // The preview action carries the dynamic amount but no source or target.
                    var seq = damageSourceInfo.GetTargets(this, storedDamageSource, new DealDamageAction(cardSource, null, null, dynamicAmount, type, isIrreducible), false, SelectionType.DealDamage, cardSource);
                    if (UseUnityCoroutines)
                    {
                        yield return StartCoroutine(seq);
                    }
                    else
                    {
                        ExhaustCoroutine(seq);
                        yield return null;
                    }
                    if (storedDamageSource.FirstOrDefault() != null)
                    {
                        source = new DamageSource(this, storedDamageSource.First());
                    }
                }
                // A source that has left play or lost its game text deals nothing, so no action is
                // created or stored.
                if (source != null && source.IsInPlayAndHasGameText)
                {
                    DealDamageAction dda = null;
                    if (cardSource != null)
                    {
                        dda = new DealDamageAction(cardSource, source, target, dynamicAmount, type, isIrreducible, addStatusEffect, sequenceIndex: sequenceIndex);
                    }
                    else
                    {
                        dda = new DealDamageAction(this, source, target, dynamicAmount, type, isIrreducible, addStatusEffect, sequenceIndex: sequenceIndex);
                    }

                    // the result of an action is always stored before it is performed
                    if (storedResults != null)
                    {
                        // Added before the optional prompt, so the list also holds actions that
                        // the player declines.
                        storedResults.Add(dda);
                    }

                    // Stays null when the damage is not optional; in that case the check below
                    // short-circuits before DidAnswerYes is reached.
                    YesNoDecision yesNo = null;
                    if (optional)
                    {
                        // Here the decision maker comes from the card source's controller, so
                        // optional damage needs a non-null cardSource.
                        HeroTurnTakerController decisionMaker = cardSource.CardController.DecisionMaker;

                        yesNo = new YesNoDecision(this, decisionMaker, SelectionType.DealDamage, gameAction: dda, cardSource: cardSource);
                        IEnumerator yesNoE = MakeDecisionAction(yesNo, true);
                        if (UseUnityCoroutines)
                        {
                            yield return StartCoroutine(yesNoE);
                        }
                        else
                        {
                            ExhaustCoroutine(yesNoE);
                            yield return null;
                        }
                    }

                    // Optional damage runs only on a yes answer; mandatory damage always runs.
                    if (!optional || DidAnswerYes(yesNo))
                    {
                        IEnumerator actionEnumerator = DoAction(dda);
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
                }
            }
        }

        /// <summary>
        /// Treats a whole turn taker as the damage source, and then defers to the single-target int
        /// overload.
        /// </summary>
        public IEnumerator DealDamage(TurnTaker source, Card target, int amount, DamageType type, CardSource cardSource)
        {
            // cardSource is passed by name, so isIrreducible, optional and the other parameters
            // keep their defaults.
            IEnumerator e = DealDamage(new DamageSource(this, source), target, amount, type, cardSource: cardSource);
            if (UseUnityCoroutines)
            {
                yield return StartCoroutine(e);
            }
            else
            {
                ExhaustCoroutine(e);
                yield return null;
            }
        }

        /// <summary>
        /// Deals one instance of fixed-amount damage to a single target, with an optional player
        /// prompt and optional resolution of the source through damageSourceInfo.
        /// </summary>
        public IEnumerator DealDamage(DamageSource source, Card target, int amount, DamageType type, bool isIrreducible = false, bool optional = false, List<DealDamageAction> storedResults = null,
            Func<DealDamageAction, IEnumerator> addStatusEffect = null, TargetInfo damageSourceInfo = null, int? sequenceIndex = null, CardSource cardSource = null)
        {
            // Runs before the targetability check, and a card it finds replaces even a source that
            // was passed in.
            if (damageSourceInfo != null)
            {
                List<Card> storedDamageSource = new List<Card>();
                var seq = damageSourceInfo.GetTargets(this, storedDamageSource, new DealDamageAction(cardSource, null, null, amount, type, isIrreducible), false, SelectionType.DealDamage, cardSource);
                if (UseUnityCoroutines)
                {
                    yield return StartCoroutine(seq);
                }
                else
                {
                    ExhaustCoroutine(seq);
                    yield return null;
                }
                // An empty result keeps the original source, which may be null and then makes the
                // method skip the damage.
                if (storedDamageSource.FirstOrDefault() != null)
                {
                    source = new DamageSource(this, storedDamageSource.First());
                }
            }
            // Unlike the dynamic overload, this overload does not check whether the source is in
            // play.
            if (IsTargetable(target))
            {
                if (source != null)
                {
                    DealDamageAction dda = null;
                    if (cardSource != null)
                    {
                        // This constructor also receives storedResults, sequenceIndex and
                        // optional, so the action itself knows whether it may be declined.
                        dda = new DealDamageAction(cardSource, source, target, amount, type, isIrreducible, addStatusEffect, storedResults, sequenceIndex, optional);
                    }
                    else
                    {
                        dda = new DealDamageAction(this, source, target, amount, type, isIrreducible, addStatusEffect, storedResults, sequenceIndex, optional);
                    }

                    // the result of an action is always stored before it is performed
                    if (storedResults != null)
                    {
                        storedResults.Add(dda);
                    }

                    YesNoDecision yesNo = null;
                    if (optional)
                    {
                        // The first choice of decision maker is the hero controller of the card
                        // source.
                        HeroTurnTakerController decisionMaker = cardSource.HeroTurnTakerController;

                        // use this DamageSource hero turn taker to make the decision to cancel or not
                        HeroTurnTakerController playerCardOwner = source.Owner.IsHero ? FindHeroTurnTakerController(source.Owner.ToHero()) : null;
                        // The card source's hero is replaced when it is missing or differs from
                        // the hero that owns the damage source.
                        if (decisionMaker == null || (playerCardOwner != null && decisionMaker != playerCardOwner))
                        {
                            // The owner of a hero source takes precedence; otherwise the target's
                            // hero owner decides, or no one does. For example, a villain effect
                            // that makes a hero's card deal optional damage asks that hero's
                            // player.
                            decisionMaker = playerCardOwner != null ? playerCardOwner : (target.Owner.IsHero ? decisionMaker = FindHeroTurnTakerController(target.Owner.ToHero()) : null);
                        }

                        yesNo = new YesNoDecision(this, decisionMaker, SelectionType.DealDamage, gameAction: dda, cardSource: cardSource);
                        IEnumerator yesNoE = MakeDecisionAction(yesNo, true);
                        if (UseUnityCoroutines)
                        {
                            yield return StartCoroutine(yesNoE);
                        }
                        else
                        {
                            ExhaustCoroutine(yesNoE);
                            yield return null;
                        }
                    }

                    // DidAnswerYes is reached only for optional damage, where yesNo has been set
                    // above.
                    if (!optional || DidAnswerYes(yesNo))
                    {
                        IEnumerator actionEnumerator = DoAction(dda);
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
                }
            }
            else if (cardSource != null && cardSource.Card != null && damageSourceInfo != null && !String.IsNullOrEmpty(damageSourceInfo.TargetCriteria.GetDescription()))
            {
                // Reached only when the target is not targetable and the card source and
                // damage-source criteria have a non-empty description.
                var seq = SendMessageAction(cardSource.Card.Title + " could not find " + damageSourceInfo.TargetCriteria.GetDescription() + "!", Priority.Medium, cardSource, showCardSource: true);
                if (UseUnityCoroutines)
                {
                    yield return StartCoroutine(seq);
                }
                else
                {
                    ExhaustCoroutine(seq);
                    yield return null;
                }
            }
        }
    }
}
