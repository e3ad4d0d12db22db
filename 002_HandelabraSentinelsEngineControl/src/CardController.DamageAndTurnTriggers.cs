/*
 * Wraps GameController operations for card behaviour: choosing targets to damage, redirecting
 * damage, choosing turn takers, granting extra phase actions, and registering triggers that cancel
 * actions, change damage type, strike back after damage or fire at the start or end of a turn.
 * Each coroutine wrapper builds an inner enumerator and either yields it through
 * GameController.StartCoroutine when UseUnityCoroutines is set, or passes it to
 * GameController.ExhaustCoroutine and then yields null. Triggers that change lasting state also
 * register a before-destroy action that undoes the change when this card leaves play. Counter
 * damage records per-turn activations under string keys built by GeneratePerTargetKey, and the
 * same key is set in the response and checked in the criteria.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    public partial class CardController
    {
        /// <summary>
        /// Single-target form of the dynamic overload: the target count is fixed at one, and
        /// optionality is expressed through requiredDecisions rather than the optional flag. For
        /// example, optional true gives 0 required decisions, so the player may skip; optional
        /// false gives 1.
        /// </summary>
        public IEnumerator SelectTargetAndDealDamage(Card source, Func<Card, int?> dynamicAmount, DamageType damageType, bool optional = false, bool isIrreducible = false, Func<Card, bool> additionalCriteria = null, List<SelectCardDecision> storedResultsDecision = null, List<DealDamageAction> storedResultsAction = null, bool allowAutoDecide = false, bool autoDecide = false, Func<Card, IEnumerable<DealDamageAction>> dynamicFollowUpDamageInformation = null, Func<DealDamageAction, IEnumerator> addStatusEffect = null, bool selectEvenIfCannotDealDamage = false)
        {
            IEnumerator selectAndDealE = SelectTargetsAndDealDamage(source, dynamicAmount, damageType, () => 1, false, optional ? 0 : 1, isIrreducible, allowAutoDecide, autoDecide, additionalCriteria, storedResultsDecision, storedResultsAction, dynamicFollowUpDamageInformation, addStatusEffect, selectEvenIfCannotDealDamage);

            // Under Unity the inner coroutine is yielded so the engine drives it. Otherwise it is
            // run through ExhaustCoroutine here, and a single null is yielded so the wrapper still
            // yields one step.
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(selectAndDealE);
            }
            else
            {
                GameController.ExhaustCoroutine(selectAndDealE);
                yield return null;
            }
            yield break;
        }

        public IEnumerator SelectTargetsAndDealDamage(Card source, int amount, DamageType damageType, int numberOfTargets, bool optional = false, int? requiredDecisions = 0, bool isIrreducible = false, bool allowAutoDecide = false, bool autoDecide = false, Func<Card, bool> additionalCriteria = null, List<SelectCardDecision> storedResultsDecisions = null, List<DealDamageAction> storedResultsActions = null, IEnumerable<DealDamageAction> followUpDamageInformation = null, Func<DealDamageAction, IEnumerator> addStatusEffect = null, bool selectTargetsEvenIfCannotDealDamage = false, int? overrideSequenceIndex = null, Func<bool> stopDealingDamage = null, StatusEffect statusEffectSource = null)
        {
            // The decision maker comes from the controller of the damage source card, not from
            // this card, so damage dealt by another card is chosen by that card's decision maker.
            HeroTurnTakerController decisionMakerController = FindCardController(source).DecisionMaker;
            // The optional status effect is folded into the card source, so the GameController
            // call can associate the damage with that effect.
            IEnumerator selectAndDealE = GameController.SelectTargetsAndDealDamage(decisionMakerController, new DamageSource(GameController, source), amount, damageType, numberOfTargets, optional, requiredDecisions, isIrreducible, allowAutoDecide, autoDecide, additionalCriteria, storedResultsDecisions, storedResultsActions, followUpDamageInformation, addStatusEffect, selectTargetsEvenIfCannotDealDamage, overrideSequenceIndex, stopDealingDamage, GetCardSource(statusEffectSource));

            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(selectAndDealE);
            }
            else
            {
                GameController.ExhaustCoroutine(selectAndDealE);
                yield return null;
            }
            yield break;
        }

        /// <summary>
        /// Both the amount and the target count are delegates, evaluated per card and at selection
        /// time. This overload passes no stopDealingDamage callback and uses a card source with no
        /// status effect.
        /// </summary>
        public IEnumerator SelectTargetsAndDealDamage(Card source, Func<Card, int?> dynamicAmount, DamageType damageType, Func<int> dynamicNumberOfTargets, bool optional = false, int? requiredDecisions = 0, bool isIrreducible = false, bool allowAutoDecide = false, bool autoDecide = false, Func<Card, bool> additionalCriteria = null, List<SelectCardDecision> storedResultsDecision = null, List<DealDamageAction> storedResultsAction = null, Func<Card, IEnumerable<DealDamageAction>> dynamicFollowUpDamageInformation = null, Func<DealDamageAction, IEnumerator> addStatusEffect = null, bool selectTargetsEvenIfCannotDealDamage = false, int? overrideSequenceIndex = null)
        {
            HeroTurnTakerController decisionMakerController = FindCardController(source).DecisionMaker;
            IEnumerator selectAndDealE = GameController.SelectTargetsAndDealDamage(decisionMakerController, new DamageSource(GameController, source), dynamicAmount, damageType, dynamicNumberOfTargets, optional, requiredDecisions, isIrreducible, allowAutoDecide, additionalCriteria, storedResultsDecision, storedResultsAction, dynamicFollowUpDamageInformation, addStatusEffect, selectTargetsEvenIfCannotDealDamage, overrideSequenceIndex, null, GetCardSource());

            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(selectAndDealE);
            }
            else
            {
                GameController.ExhaustCoroutine(selectAndDealE);
                yield return null;
            }
            yield break;
        }

        public IEnumerator SelectTargetAndRedirectDamage(DealDamageAction dealDamage, Func<Card, bool> criteria = null, bool optional = false, List<SelectCardDecision> storedResults = null)
        {
            // Unlike the damage wrappers, the choice of new target belongs to this card's own
            // HeroTurnTakerController. The redirection is applied to the supplied pending
            // dealDamage action.
            IEnumerator redirectE = GameController.SelectTargetAndRedirectDamage(HeroTurnTakerController, criteria, dealDamage, optional, storedResults, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(redirectE);
            }
            else
            {
                GameController.ExhaustCoroutine(redirectE);
                yield return null;
            }
            yield break;
        }

        public IEnumerator SelectTurnTaker(HeroTurnTakerController hero, SelectionType selectionType, List<SelectTurnTakerDecision> storedResults, bool optional = false, bool allowAutoDecide = false, Func<TurnTaker, bool> additionalCriteria = null, int? numberOfCards = null, IEnumerable<DealDamageAction> dealDamageInfo = null)
        {
            // Arguments are reordered for the GameController signature, and the selection is
            // tagged with this card as its source.
            IEnumerator e = GameController.SelectTurnTaker(hero, selectionType, optional, allowAutoDecide, storedResults, additionalCriteria, numberOfCards, dealDamageInfo, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(e);
            }
            else
            {
                GameController.ExhaustCoroutine(e);
                yield return null;
            }
            yield break;
        }

        /// <summary>
        /// Raises the action count for the given phase right away, but only if that phase is the
        /// current one and belongs to this exact turn taker (matched by reference).
        /// </summary>
        protected IEnumerator AddAdditionalPhaseActionPlay(TurnTaker turnTaker, Phase phaseType, int amount)
        {
            IEnumerator increaseNowE = IncreasePhaseActionCountIfInPhase((TurnTaker tt) => tt == turnTaker, phaseType, amount);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(increaseNowE);
            }
            else
            {
                GameController.ExhaustCoroutine(increaseNowE);
                yield return null;
            }
            yield break;
        }

        /// <summary>
        /// Same immediate increase as the overload above, but any turn taker passing the predicate
        /// qualifies.
        /// </summary>
        protected IEnumerator AddAdditionalPhaseActionPlay(Func<TurnTaker, bool> turnTakerCriteria, Phase phaseType, int amount)
        {
            IEnumerator increaseNowE = IncreasePhaseActionCountIfInPhase(turnTakerCriteria, phaseType, amount);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(increaseNowE);
            }
            else
            {
                GameController.ExhaustCoroutine(increaseNowE);
                yield return null;
            }
            yield break;
        }

        /// <summary>
        /// Shortcut that targets this card's own TurnTaker by going through the TurnTaker overload.
        /// </summary>
        protected IEnumerator AddAdditionalPhaseActionPlay(Phase phaseType, int amount)
        {
            IEnumerator e = AddAdditionalPhaseActionPlay(TurnTaker, phaseType, amount);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(e);
            }
            else
            {
                GameController.ExhaustCoroutine(e);
                yield return null;
            }
            yield break;
        }

        /// <summary>
        /// Grants amount extra actions each time a matching phase is entered. The trigger only
        /// reacts to a phase change, so a phase already running when it is added gets nothing from
        /// it.
        /// </summary>
        protected ITrigger AddAdditionalPhaseActionTrigger(Func<TurnTaker, bool> turnTakerCriteria, Phase phaseType, int amount)
        {
            // Raises the count on phaseChange.ToPhase, the phase being entered. Because the timing
            // is Before, the bonus is in place as that phase begins.
            Func<PhaseChangeAction, IEnumerator> response = delegate (PhaseChangeAction phaseChange)
            {
                IEnumerator increaseLaterE = IncreasePhaseActionCount(phaseChange.ToPhase, amount);
                // Under Unity the unrun enumerator is returned for the trigger system to run.
                // Otherwise it is finished here and an empty DoNothing enumerator is returned.
                if (UseUnityCoroutines)
                {
                    return increaseLaterE;
                }
                else
                {
                    GameController.ExhaustCoroutine(increaseLaterE);
                    return DoNothing();
                }
            };
            ITrigger trigger = AddTrigger((PhaseChangeAction phaseChange) => phaseChange.ToPhase.Phase == phaseType && turnTakerCriteria(phaseChange.ToPhase.TurnTaker), response, TriggerType.Hidden, TriggerTiming.Before, priority: TriggerPriority.Medium);

            // When this card is about to be destroyed, the bonus is taken back from the current
            // phase if it matches. A bonus granted by this trigger therefore does not outlive the
            // card.
            Func<GameAction, IEnumerator> afterDestroyResponse = delegate (GameAction destroy)
            {
                IEnumerator decreaseNowE = ReducePhaseActionCountIfInPhase(turnTakerCriteria, phaseType, amount);
                if (UseUnityCoroutines)
                {
                    return decreaseNowE;
                }
                else
                {
                    GameController.ExhaustCoroutine(decreaseNowE);
                    return DoNothing();
                }
            };
            AddBeforeDestroyAction(afterDestroyResponse);
            return trigger;
        }

        /// <summary>
        /// With criteria, the acting TurnTakerController is resolved only for PlayCardAction,
        /// UsePowerAction and DrawCardAction, and only actions by controllers passing criteria are
        /// cancelled. For any other T, or with no criteria, every action of type T is cancelled
        /// before it happens.
        /// </summary>
        protected ITrigger AddCancelActionTrigger<T>(Func<TurnTakerController, bool> criteria = null) where T : GameAction
        {
            if (criteria != null)
            {
                if (typeof(T) == typeof(PlayCardAction))
                {
                    // The cast cannot fail because T was just checked to be PlayCardAction. The
                    // criteria are re-applied to all controllers on each check, rather than once
                    // at registration.
                    return AddTrigger<T>((T action) => GameController.TurnTakerControllers.Where(criteria).Contains((action as PlayCardAction).TurnTakerController), CancelResponse, TriggerType.CancelAction, TriggerTiming.Before);
                }
                else if (typeof(T) == typeof(UsePowerAction))
                {
                    return AddTrigger<T>((T action) => GameController.TurnTakerControllers.Where(criteria).Contains((action as UsePowerAction).Power.TurnTakerController), CancelResponse, TriggerType.CancelAction, TriggerTiming.Before);
                }
                else if (typeof(T) == typeof(DrawCardAction))
                {
                    // Draw actions carry a HeroTurnTaker, so its controller is looked up before
                    // the membership test.
                    return AddTrigger<T>((T action) => GameController.TurnTakerControllers.Where(criteria).Contains(GameController.FindTurnTakerController((action as DrawCardAction).HeroTurnTaker)), CancelResponse, TriggerType.CancelAction, TriggerTiming.Before);
                }
                else
                {
                    // The criteria is ignored here, so a caller passing criteria for an unhandled
                    // action type still cancels every action of that type.
                    return AddTrigger<T>((T action) => true, CancelResponse, TriggerType.CancelAction, TriggerTiming.Before);
                }
            }
            else
            {
                return AddTrigger<T>((T action) => true, CancelResponse, TriggerType.CancelAction, TriggerTiming.Before);
            }
        }

        protected void AddCancelMakeDecisionTrigger(Func<MakeDecisionAction, bool> criteria)
        {
            // Cancels any decision matching criteria before it is made.
            AddTrigger(criteria, CancelResponse, TriggerType.CancelAction, TriggerTiming.Before);
        }

        /// <summary>
        /// The source criteria is added to _cannotDealDamage immediately at registration, and is
        /// removed by the before-destroy action, so the list entry lives exactly as long as this
        /// card.
        /// </summary>
        protected ITrigger AddCannotDealDamageTrigger(Func<Card, bool> damageSourceCriteria)
        {
            // DoesApplyToCriteria applies the card predicate to the damage source, and every
            // damage action from a matching source is cancelled before it resolves.
            Func<DealDamageAction, bool> criteria = (DealDamageAction dealDamage) => dealDamage.DamageSource.DoesApplyToCriteria(damageSourceCriteria);
            _cannotDealDamage.Add(damageSourceCriteria);
            Func<GameAction, IEnumerator> afterDestroyResponse = delegate (GameAction d)
            {
                _cannotDealDamage.Remove(damageSourceCriteria);
                return DoNothing();
            };

            AddBeforeDestroyAction(afterDestroyResponse);
            return AddTrigger(criteria, CancelResponse, TriggerType.CancelAction, TriggerTiming.Before);
        }

        protected ITrigger AddChangeDamageTypeTrigger(Func<DealDamageAction, bool> criteria, DamageType newType)
        {
            // Rewrites the damage type of each matching damage action to newType.
            Func<DealDamageAction, IEnumerator> response = delegate (DealDamageAction dealDamage)
            {
                IEnumerator changeE = ChangeDamageType(dealDamage, newType);
                if (UseUnityCoroutines)
                {
                    return changeE;
                }
                else
                {
                    GameController.ExhaustCoroutine(changeE);
                    return DoNothing();
                }
            };

            // newType is declared on the trigger as well as used in the response, so the trigger
            // carries the type it produces.
            var trigger = new ChangeDamageTypeTrigger(GameController, criteria, response, new TriggerType[] { TriggerType.ChangeDamageType }, new DamageType[] { newType }, GetCardSource());

            return AddTrigger(trigger);
        }

        protected ITrigger AddPhaseChangeTrigger(Func<TurnTaker, bool> turnTakerCriteria, Func<Phase, bool> phaseCriteria, Func<PhaseChangeAction, bool> additionalCriteria, Func<PhaseChangeAction, IEnumerator> response, IEnumerable<Handelabra.Sentinels.Engine.Model.TriggerType> types, TriggerTiming timing)
        {
            // Phase, turn taker and extra criteria are handed to PhaseChangeTrigger separately,
            // with this card as the source.
            var trigger = new PhaseChangeTrigger(GameController, turnTakerCriteria, phaseCriteria, additionalCriteria, response, types, timing, GetCardSource());
            return AddTrigger(trigger);
        }

        protected ITrigger AddCounterDamageTrigger(Func<DealDamageAction, bool> receivingDealDamageActionCriteria, Func<Card> cardReceivingDamage, Func<Card> cardDealingCounterDamage, bool oncePerTargetPerTurn, int damageAmount, DamageType damageType, Func<Card, bool> multipleTargetCriteria = null, bool requireSourceTarget = true, int? limitPerTurn = null)
        {
            // After-damage reaction that deals damage back. Without multipleTargetCriteria it can
            // only answer a card source, since it damages dealDamage.DamageSource.Card. In that
            // case a non-card source makes the response return null.
            Func<DealDamageAction, IEnumerator> response = delegate (DealDamageAction dealDamage)
            {
                // Important! Always use SetCardPropertyToTrueIfRealAction()!
                if (multipleTargetCriteria != null || dealDamage.DamageSource.IsCard)
                {
                    Log.Debug(Card.Title + " reacts!");

                    // Mark it so that it can't activate again this turn, if necessary.
                    SetCardPropertyToTrueIfRealAction(GeneratePerTargetKey("CounterDamage", dealDamage.DamageSource));

                    // Actually do the damage. We need to do multi-target damage if
                    // the trigger has a criteria for multiple targets.
                    IEnumerator dealDamageE = null;
                    if (multipleTargetCriteria != null)
                    {
                        // With multipleTargetCriteria, the damage goes to every target matching it
                        // instead of back to the attacker. This path also runs for non-card
                        // sources.
                        dealDamageE = DealDamage(cardDealingCounterDamage(), multipleTargetCriteria, damageAmount, damageType, isIrreducible: false);
                    }
                    else
                    {
                        // The retaliation is dealt as optional and is not itself marked as counter
                        // damage.
                        dealDamageE = DealDamage(cardDealingCounterDamage(), dealDamage.DamageSource.Card, damageAmount, damageType, isCounterDamage: false, isIrreducible: false, optional: true);
                    }

                    if (UseUnityCoroutines)
                    {
                        return dealDamageE;
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(dealDamageE);
                        return DoNothing();
                    }
                }
                else
                {
                    return null;
                }
            };

            Func<DealDamageAction, bool> criteria = delegate (DealDamageAction dd)
            {
                // The trigger requires that damage was actually dealt, and that the card dealing
                // the counter damage is not already on its way to destruction.
                bool result = receivingDealDamageActionCriteria(dd) &&
                    dd.DidDealDamage &&
                    !WillBeDestroyed(cardDealingCounterDamage());

                // Then, if we should require a source, require that source is a target!
                if (result && requireSourceTarget)
                {
                    // Only card sources are checked for being targets. A turn-taker or other
                    // non-card source passes this test.
                    if (dd.DamageSource.IsCard)
                    {
                        result &= dd.DamageSource.Card.IsTarget;
                    }
                }

                // If we should only activate once per target per turn, check that this source
                // hasn't already activated this turn.
                if (result && oncePerTargetPerTurn)
                {
                    result &= !HasBeenSetToTrueThisTurn(GeneratePerTargetKey("CounterDamage", dd.DamageSource));
                }

                // If we should only activate a limited number of times per turn, do this!
                if (result && limitPerTurn.HasValue)
                {
                    // Counts the damage dealt to the receiving card this turn and compares it with limitPerTurn.
                    result &= Journal.DealDamageEntriesThisTurn().Where(e => e.TargetCard == cardReceivingDamage()).Where(d => d.Amount > 0).Count() <= limitPerTurn.Value;
                }

                return result;
            };
            // The trigger fires after damage resolves, described to the player as damage taken.
            return AddTrigger(criteria, response, TriggerType.DealDamage, TriggerTiming.After, ActionDescription.DamageTaken);
        }

        /// <summary>
        /// Card sources get the detailed card key. A turn-taker source gets the prefix plus its
        /// identifier. Any other source gets the bare prefix, so all such sources share one key.
        /// </summary>
        protected string GeneratePerTargetKey(string keyPrefix, DamageSource source)
        {
            if (source.IsCard)
            {
                return GeneratePerTargetKey(keyPrefix, source.Card);
            }
            else if (source.IsTurnTaker)
            {
                return keyPrefix + source.TurnTaker.Identifier;
            }
            return keyPrefix;
        }

        /// <summary>
        /// The key joins, with no separators, the prefix, this card's identifier and play index,
        /// then the target's shared identifier (or its own identifier if it has none) and play
        /// index. For example, prefix "CounterDamage", this card "X" at play index 3, and target
        /// "Y" at play index 5 give "CounterDamageX3Y5". Targets with the same shared identifier
        /// and play index map to one key.
        /// </summary>
        protected string GeneratePerTargetKey(string keyPrefix, Card target)
        {
            string key = keyPrefix + Card.Identifier;
            if (Card.PlayIndex.HasValue)
            {
                key += Card.PlayIndex.Value;
            }
            if (target.SharedIdentifier != null)
            {
                key += target.SharedIdentifier;
            }
            else
            {
                key += target.Identifier;
            }
            if (target.PlayIndex.HasValue)
            {
                key += target.PlayIndex.Value;
            }
            return key;
        }

        protected ITrigger AddEndOfTurnTrigger(Func<TurnTaker, bool> turnTakerCriteria, Func<PhaseChangeAction, IEnumerator> response, TriggerType[] triggerTypes, Func<PhaseChangeAction, bool> additionalCriteria = null)
        {
            // A null extra criteria becomes always-true, so callers may omit it.
            if (additionalCriteria == null)
            {
                additionalCriteria = (PhaseChangeAction p) => true;
            }
            // Fires after the game moves into the End phase of a turn taker passing the predicate.
            return AddPhaseChangeTrigger(turnTakerCriteria, (Phase p) => p == Phase.End, additionalCriteria, response, triggerTypes, TriggerTiming.After);
        }

        protected ITrigger AddEndOfTurnTrigger(Func<TurnTaker, bool> turnTaker, Func<PhaseChangeAction, IEnumerator> response, TriggerType triggerType, Func<PhaseChangeAction, bool> additionalCriteria = null)
        {
            // Wraps a single trigger type in an array for the main overload.
            return AddEndOfTurnTrigger(turnTaker, response, new TriggerType[] { triggerType }, additionalCriteria);
        }


        /// <summary>
        /// Deals the configured damage when this specific turn taker's End phase begins, matched by
        /// reference. The response is built once by DealDamageOnPhaseChangeTrigger and reused on
        /// every firing.
        /// </summary>
        protected ITrigger AddDealDamageAtEndOfTurnTrigger(TurnTaker turnTaker, Card damageSource, Func<Card, bool> targetCriteria, TargetType targetType, int amount, DamageType damageType, bool isIrreducible = false, bool optional = false, int highestLowestRanking = 1, int numberOfTargets = 1, List<DealDamageAction> storedResults = null, Func<Card, int?> dynamicAmount = null)
        {
            Func<PhaseChangeAction, IEnumerator> endResponse = DealDamageOnPhaseChangeTrigger(turnTaker, damageSource, targetCriteria, targetType, amount, damageType, isIrreducible, optional, highestLowestRanking, numberOfTargets, storedResults, dynamicAmount);
            return AddEndOfTurnTrigger((TurnTaker tt) => tt == turnTaker, endResponse, TriggerType.DealDamage);
        }

        protected ITrigger AddDealDamageAtStartOfTurnTrigger(TurnTaker turnTaker, Card damageSource, Func<Card, bool> targetCriteria, TargetType targetType, int amount, DamageType damageType, bool isIrreducible = false, bool optional = false, int highestLowestRanking = 1, int numberOfTargets = 1, List<DealDamageAction> storedResults = null, Func<Card, int?> dynamicAmount = null)
        {
            // Start-of-turn version of the trigger above, registered through AddStartOfTurnTrigger
            // with the same response builder and reference match on turnTaker.
            Func<PhaseChangeAction, IEnumerator> response = DealDamageOnPhaseChangeTrigger(turnTaker, damageSource, targetCriteria, targetType, amount, damageType, isIrreducible, optional, highestLowestRanking, numberOfTargets, storedResults, dynamicAmount);
            return AddStartOfTurnTrigger((TurnTaker tt) => tt == turnTaker, response, Handelabra.Sentinels.Engine.Model.TriggerType.DealDamage);
        }
    }
}
