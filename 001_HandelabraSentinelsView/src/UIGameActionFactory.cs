/*
 * Maps each engine game action to the view component that handles it, and returns that component
 * with the action attached. A single scene instance, set as Instance in Start and cleared on
 * destroy, holds the handler components on its own GameObject and caches them by the action's
 * runtime type. GetAction checks the cache first. Otherwise it tests the action against a fixed
 * list of engine types in order, fetches the matching component, and then sets that component's
 * gameAction. Because components are shared, each call overwrites gameAction on the one component
 * that handles every action routed to it.
 */
namespace Handelabra.Sentinels.View
{
    using Handelabra.Sentinels.Engine.Controller;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Each GameAction has a corresponding UIGameAction that represents player interpretation of the action.
    /// </summary>
    public class UIGameActionFactory : MonoBehaviour
    {
        /// <summary>
        /// Keyed by the exact runtime type, so each subclass of a listed type gets its own entry
        /// after its first lookup. Only non-null components are stored.
        /// </summary>
        public Dictionary<Type, UIGameAction> ActionComponentCache = new Dictionary<Type, UIGameAction>();

        /// <summary>
        /// Set in Start and cleared in OnDestroy. GetAction uses it without a null check, so it may
        /// only be called while a factory exists and has started.
        /// </summary>
        static public UIGameActionFactory Instance
        {
            get;
            private set;
        }

        /// <summary>
        /// Clears the static reference so it does not keep pointing at a destroyed factory.
        /// </summary>
        void OnDestroy()
        {
            Instance = null;
        }

        /// <summary>
        /// The most recent factory to start becomes Instance.
        /// </summary>
        void Start()
        {
            Instance = this;
        }

        /// <summary>
        /// Returns the handler for this action with its gameAction set, or null with a warning when
        /// no handler is found.
        /// </summary>
        static public UIGameAction GetAction(UITurnTakerLayout turnTakerView, GameAction action)
        {
            UIGameAction actionComponent = null;

            // GetType gives the concrete class rather than the declared type, so the cache key is
            // the actual action class.
            Type actionType = action.GetType();

            // A cache hit skips the whole type chain. The cache lives on Instance, so it goes away
            // with the factory.
            if(Instance.ActionComponentCache.ContainsKey(actionType))
            {
                actionComponent = Instance.ActionComponentCache[actionType];
            }
            else
            {
                // Checks run from top to bottom with is, which also matches subclasses, so an
                // action takes the first listed type it derives from. A mapping for a subtype must
                // therefore sit above all of its base types. Each GetComponent looks only on the
                // factory's own GameObject and gives null if that handler is not attached.
                if(action is ActivateAbilityAction)
                {
                    actionComponent = Instance.GetComponent<UIActivateAbilityAction>();
                }
                else if (action is AddStatusEffectAction)
                {
                    actionComponent = Instance.GetComponent<UIAddStatusEffectAction>();
                }
                else if (action is AddTokensToPoolAction)
                {
                    actionComponent = Instance.GetComponent<UIAddTokensToPoolAction>();
                }
                else if (action is BulkMakeTargetsAction)
                {
                    actionComponent = Instance.GetComponent<UIBulkMakeTargetsAction>();
                }
                else if (action is BulkMoveCardsAction)
                {
                    actionComponent = Instance.GetComponent<UIBulkMoveCardsAction>();
                }
                else if (action is BulkRemoveTargetsAction)
                {
                    actionComponent = Instance.GetComponent<UIBulkRemoveTargetsAction>();
                }
                else if (action is CancelAction)
                {
                    actionComponent = Instance.GetComponent<UICancelAction>();
                }
                else if (action is CardEntersPlayAction)
                {
                    actionComponent = Instance.GetComponent<UICardEntersPlayAction>();
                }
                else if (action is ChangeActionRespondersAction)
                {
                    actionComponent = Instance.GetComponent<UIChangeActionRespondersAction>();
                }
                else if (action is ChangeDamageTypeAction)
                {
                    actionComponent = Instance.GetComponent<UIChangeDamageTypeAction>();
                }
                else if (action is ChangeMaximumHPAction)
                {
                    actionComponent = Instance.GetComponent<UIChangeMaximumHPAction>();
                }
                else if (action is CompletedCardPlayAction)
                {
                    actionComponent = Instance.GetComponent<UICompletedCardPlayAction>();
                }
                else if (action is DealDamageAction)
                {
                    actionComponent = Instance.GetComponent<UIDealDamageAction>();
                }
                else if (action is DestroyCardAction)
                {
                    actionComponent = Instance.GetComponent<UIDestroyCardAction>();
                }
                else if (action is DiscardCardAction)
                {
                    actionComponent = Instance.GetComponent<UIDiscardCardAction>();
                }
                else if (action is DoneRoundOfDamageAction)
                {
                    actionComponent = Instance.GetComponent<UIDoneRoundOfDamageAction>();
                }
                else if (action is DrawCardAction)
                {
                    actionComponent = Instance.GetComponent<UIDrawCardAction>();
                }
                else if (action is ExpireStatusEffectAction)
                {
                    actionComponent = Instance.GetComponent<UIExpireStatusEffectAction>();
                }
                else if (action is FlipCardAction)
                {
                    actionComponent = Instance.GetComponent<UIFlipCardAction>();
                }
                else if (action is GainHPAction)
                {
                    // GainHPAction goes to UIGainHPAction, whose DidApplyActionChanges updates the
                    // HP views and reports the gain.
                    actionComponent = Instance.GetComponent<UIGainHPAction>();
                }
                else if (action is GameOverAction)
                {
                    actionComponent = Instance.GetComponent<UIGameOverAction>();
                }
                else if (action is GiveHighFiveAction)
                {
                    actionComponent = Instance.GetComponent<UIGiveHighFiveAction>();
                }
                else if (action is ImmediatelyEndTurnAction)
                {
                    actionComponent = Instance.GetComponent<UIImmediatelyEndTurnAction>();
                }
                else if (action is ImmuneToDamageAction)
                {
                    actionComponent = Instance.GetComponent<UIImmuneToDamageAction>();
                }
                else if (action is IncreaseDamageAction)
                {
                    actionComponent = Instance.GetComponent<UIIncreaseDamageAction>();
                }
                else if (action is IncreaseHPGainAction)
                {
                    actionComponent = Instance.GetComponent<UIIncreaseHPGainAction>();
                }
                else if (action is IncreasePhaseActionCountAction)
                {
                    actionComponent = Instance.GetComponent<UIIncreasePhaseActionCountAction>();
                }
                else if (action is IncrementAchievementAction)
                {
                    actionComponent = Instance.GetComponent<UIIncrementAchievementAction>();
                }
                else if (action is MakeDamageIrreducibleAction)
                {
                    actionComponent = Instance.GetComponent<UIMakeDamageIrreducibleAction>();
                }
                else if (action is MakeDamageNotRedirectableAction)
                {
                    actionComponent = Instance.GetComponent<UIMakeDamageNotRedirectableAction>();
                }
                else if (action is MakeDamageUnincreasableAction)
                {
                    actionComponent = Instance.GetComponent<UIMakeDamageUnincreasableAction>();
                }
                else if (action is MakeDecisionAction)
                {
                    // MakeDecisionAction and MakeDecisionsAction are separate types, each with its
                    // own handler component.
                    actionComponent = Instance.GetComponent<UIMakeDecisionAction>();
                }
                else if (action is MakeDecisionsAction)
                {
                    actionComponent = Instance.GetComponent<UIMakeDecisionsAction>();
                }
                else if (action is MakeTargetAction)
                {
                    actionComponent = Instance.GetComponent<UIMakeTargetAction>();
                }
                else if (action is MessageAction)
                {
                    actionComponent = Instance.GetComponent<UIMessageAction>();
                }
                else if (action is MoveCardAction)
                {
                    actionComponent = Instance.GetComponent<UIMoveCardAction>();
                }
                else if (action is MoveTokensFromPoolToPoolAction)
                {
                    actionComponent = Instance.GetComponent<UIMoveTokensFromPoolToPoolAction>();
                }
                else if (action is PlayAirGuitarAction)
                {
                    actionComponent = Instance.GetComponent<UIPlayAirGuitarAction>();
                }
                else if (action is PlayCardAction)
                {
                    actionComponent = Instance.GetComponent<UIPlayCardAction>();
                }
                else if (action is PhaseChangeAction)
                {
                    actionComponent = Instance.GetComponent<UIPhaseChangeAction>();
                }
                else if (action is PreventPhaseAction)
                {
                    actionComponent = Instance.GetComponent<UIPreventPhaseAction>();
                }
                else if (action is RedirectDamageAction)
                {
                    actionComponent = Instance.GetComponent<UIRedirectDamageAction>();
                }
                else if (action is ReduceDamageAction)
                {
                    actionComponent = Instance.GetComponent<UIReduceDamageAction>();
                }
                else if (action is ReducePhaseActionCountAction)
                {
                    actionComponent = Instance.GetComponent<UIReducePhaseActionCountAction>();
                }
                else if (action is RemoveTargetAction)
                {
                    actionComponent = Instance.GetComponent<UIRemoveTargetAction>();
                }
                else if (action is RemoveTokensFromPoolAction)
                {
                    actionComponent = Instance.GetComponent<UIRemoveTokensFromPoolAction>();
                }
                else if (action is ReplaceTurnTakerAction)
                {
                    actionComponent = Instance.GetComponent<UIReplaceTurnTakerAction>();
                }
                else if (action is RevealCardsAction)
                {
                    actionComponent = Instance.GetComponent<UIRevealCardsAction>();
                }
                else if (action is SetHPAction)
                {
                    actionComponent = Instance.GetComponent<UISetHPAction>();
                }
                else if (action is SetNemesisIdentifiersAction)
                {
                    actionComponent = Instance.GetComponent<UISetNemesisIdentifiersAction>();
                }
                else if (action is SetPhaseActionCountAction)
                {
                    actionComponent = Instance.GetComponent<UISetPhaseActionCountAction>();
                }
                else if (action is ShuffleCardsAction)
                {
                    actionComponent = Instance.GetComponent<UIShuffleCardsAction>();
                }
                else if (action is ShuffleCardsInPlayAreaAction)
                {
                    actionComponent = Instance.GetComponent<UIShuffleCardsInPlayAreaAction>();
                }
                else if (action is ShuffleTrashIntoDeckAction)
                {
                    actionComponent = Instance.GetComponent<UIShuffleTrashIntoDeckAction>();
                }
                else if (action is SkipToTurnPhaseAction)
                {
                    actionComponent = Instance.GetComponent<UISkipToNextTurnAction>();
                }
                else if (action is SwitchCardsAction)
                {
                    actionComponent = Instance.GetComponent<UISwitchCardsAction>();
                }
                else if (action is TargetEntersPlayAction)
                {
                    actionComponent = Instance.GetComponent<UITargetEntersPlayAction>();
                }
                else if (action is TargetLeavesPlayAction)
                {
                    actionComponent = Instance.GetComponent<UITargetLeavesPlayAction>();
                }
                else if (action is UnincapacitateHeroAction)
                {
                    actionComponent = Instance.GetComponent<UIUnincapacitateHeroAction>();
                }
                else if (action is UnlockAchievementAction)
                {
                    actionComponent = Instance.GetComponent<UIUnlockAchievementAction>();
                }
                else if (action is UnlockPromoCardAction)
                {
                    actionComponent = Instance.GetComponent<UIUnlockPromoCardAction>();
                }
                else if (action is UseIncapacitatedAbilityAction)
                {
                    actionComponent = Instance.GetComponent<UIUseIncapacitatedAbilityAction>();
                }
                else if (action is UsePowerAction)
                {
                    // An action that matches none of the listed types leaves actionComponent null.
                    actionComponent = Instance.GetComponent<UIUsePowerAction>();
                }

                // Misses are not cached, so an unmapped type runs the whole chain and logs the
                // warning on every call.
                if (actionComponent != null)
                {
                    Instance.ActionComponentCache[actionType] = actionComponent;
                }
            }

            if (actionComponent != null)
            {
                // The shared component is pointed at this action. Any earlier use of the same
                // component now sees this action in gameAction.
                actionComponent.gameAction = action;
            }
            else
            {
                // Logs a warning and returns null, so callers must handle a null result.
                Debug.LogWarning("UIGameAction component is null for action: " + action.ToString() + ". Did you add it to the UIGameActionFactory?");
            }

            return actionComponent;
        }
    }
}
