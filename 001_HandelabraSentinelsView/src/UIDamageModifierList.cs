/*
 * Builds the scrollable damage preview list, one row per effect that changes a pending damage or
 * per decision the player will face. AddDamagePreviewEntryForAction picks the row layout from the
 * action's runtime type and calls the matching Configure method on a new UIDamagePreviewEntry.
 * AddDamagePreviewEntry makes each row from the prefab, sizes it to the container and adds it to
 * the table. Clear removes every row. RepositionNextFrame lays the table out again and scrolls
 * back to the start after any change.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using UnityEngine;

namespace Handelabra.Sentinels.View
{
    public class UIDamageModifierList : MonoBehaviour
    {
        public UIWidget DamageCalculationContainer;
        public UITable DamageCalculationTable;
        
        public GameObject DamagePreviewEntryPrefab;
        
        public UIScrollView ScrollView;

        // Use this for initialization
        void Start()
        {
        }
        
        // Update is called once per frame
        void Update()
        {
        }

        /// <summary>
        /// Setting repositionNow makes the UITable re-lay its children on its next update; the
        /// scroll reset is deferred so it sees the new layout.
        /// </summary>
        public void RepositionNextFrame()
        {
            this.DamageCalculationTable.repositionNow = true;
            
            // Coroutines cannot be started on an inactive object, so while hidden only the table
            // flag is set and the scroll position is not reset.
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(ResetScrollViewNextFrame());
            }
        }
        
        private IEnumerator ResetScrollViewNextFrame()
        {
            // Waiting for the end of the frame lets the table finish repositioning before the
            // scroll view measures its content.
            yield return new WaitForEndOfFrame();
            
            if (ScrollView != null)
            {
                ScrollView.ResetPosition();
            }
        }
        
        public void Clear()
        {
            // Destroy is deferred, so each child is unparented first; otherwise childCount would
            // not drop and GetChild(0) would keep returning the same child forever.
            while (this.DamageCalculationTable.transform.childCount > 0)
            {
                Transform child = this.DamageCalculationTable.transform.GetChild(0);
                child.parent = null;
                UnityEngine.Object.Destroy(child.gameObject);
            }
            RepositionNextFrame();
        }

        /// <summary>
        /// The new row is parented to the table, drawn one depth above the container, and its left
        /// and right edges are tied to the container's edges so it spans the container's full
        /// width. The table itself does not move it until it is repositioned. The text goes through
        /// SetText, which lowercases it.
        /// </summary>
        public UIDamagePreviewEntry AddDamagePreviewEntry(string text = null)
        {
            GameObject damagePreviewEntryObject = NGUITools.AddChild(this.DamageCalculationTable.gameObject, DamagePreviewEntryPrefab);
            // The scale is reset to one so the row is not shrunk or stretched by the parent's
            // scale.
            damagePreviewEntryObject.transform.localScale = Vector3.one;
            
            UIDamagePreviewEntry damagePreviewEntry = damagePreviewEntryObject.GetComponent<UIDamagePreviewEntry>();

            UIWidget widget = damagePreviewEntryObject.GetComponent<UIWidget>();
            widget.depth = this.DamageCalculationContainer.depth + 1;
            widget.leftAnchor.target = this.DamageCalculationContainer.transform;
            widget.leftAnchor.relative = 0;
            
            widget.rightAnchor.target = this.DamageCalculationContainer.transform;
            widget.rightAnchor.relative = 1;
            widget.ResetAndUpdateAnchors();
            
            damagePreviewEntry.SetText(text);

            return damagePreviewEntry;
        }

        /// <summary>
        /// The first type check that matches decides the row. The method returns the last row it
        /// added, or null when it added none. Action types it does not handle are logged as
        /// warnings and add nothing.
        /// </summary>
        public UIDamagePreviewEntry AddDamagePreviewEntryForAction(GameAction action, bool allowExtraRedirectEntry = true)
        {
            UIDamagePreviewEntry entry = null;
            
            if (action is IncreaseDamageAction)
            {
                entry = AddDamagePreviewEntry();
                entry.ConfigureWithIncrease(action as IncreaseDamageAction);
            }
            else if (action is ReduceDamageAction)
            {
                entry = AddDamagePreviewEntry();
                entry.ConfigureWithReduce(action as ReduceDamageAction);
            }
            else if (action is ChangeDamageTypeAction)
            {
                entry = AddDamagePreviewEntry();
                entry.ConfigureWithChangeType(action as ChangeDamageTypeAction);
            }
            else if (action is RedirectDamageAction)
            {
                RedirectDamageAction redirectDamage = action as RedirectDamageAction;
                entry = AddDamagePreviewEntry();
                entry.ConfigureWithRedirectAction(redirectDamage);

                // A redirect with a known new target gets a second, text-only row tied to that
                // card, so clicking it opens the target. That row is the one returned. Passing
                // allowExtraRedirectEntry as false keeps just the single redirect row.
                if (redirectDamage.NewTarget != null && allowExtraRedirectEntry)
                {
                    entry = AddDamagePreviewEntry(string.Empty);
                    entry.AssociatedCard = redirectDamage.NewTarget;
                    entry.ConfigureWithText("New Target: " + redirectDamage.NewTarget.Title);
                }
            }
            else if (action is ImmuneToDamageAction)
            {
                entry = AddDamagePreviewEntry();
                entry.ConfigureWithImmune(action as ImmuneToDamageAction);
            }
            else if (action is MakeDamageIrreducibleAction)
            {
                entry = AddDamagePreviewEntry();
                entry.ConfigureMakeDamageIrreducible(action as MakeDamageIrreducibleAction);
            }
            else if (action is MakeDamageNotRedirectableAction)
            {
                entry = AddDamagePreviewEntry();
                entry.ConfigureMakeDamageNotRedirectable(action as MakeDamageNotRedirectableAction);
            }
            else if (action is MakeDamageUnincreasableAction)
            {
                entry = AddDamagePreviewEntry();
                entry.ConfigureMakeDamageUnincreasable(action as MakeDamageUnincreasableAction);
            }
            else if (action is DestroyCardAction)
            {
                entry = AddDamagePreviewEntry();
                entry.ConfigureWithDestroyCardAction(action as DestroyCardAction);
            }
            else if (action is CancelAction)
            {
                CancelAction cancelAction = action as CancelAction;
                // Only cancels of damage, or of a redirect (as an action or a decision flagged as
                // a redirect), add a row; other cancels return null without logging a warning.
                if (cancelAction.ActionToCancel is DealDamageAction)
                {
                    entry = AddDamagePreviewEntry();
                    entry.ConfigureWithCancelDamage(cancelAction);
                }
                else if (cancelAction.ActionToCancel is RedirectDamageAction || 
                         (cancelAction.ActionToCancel is MakeDecisionAction &&
                          (cancelAction.ActionToCancel as MakeDecisionAction).Decision != null && 
                          (cancelAction.ActionToCancel as MakeDecisionAction).Decision.IsRedirectDecision))
                {
                    entry = AddDamagePreviewEntry();
                    entry.ConfigureWithCancelRedirect(cancelAction);
                }
            }
            else if (action is MakeDecisionAction)
            {
                MakeDecisionAction makeDecision = action as MakeDecisionAction;
                
                Debug.Log("Showing decision action for " + makeDecision.Decision);
                
                if (makeDecision.Decision is SelectCardDecision)
                {
                    SelectCardDecision selectCard = makeDecision.Decision as SelectCardDecision;

                    if (selectCard.SelectionType == SelectionType.RedirectTarget)
                    {
                        entry = AddDamagePreviewEntry();
                        entry.ConfigureWithRedirectDecision(makeDecision);
                    }
                    else if (selectCard.SelectionType == SelectionType.MoveCardOnDeck)
                    {
                        // Each candidate card gets its own row with "OR" rows between them: three
                        // choices give card, OR, card, OR, card, and the last card row is
                        // returned. With no choices nothing is added and null is returned.
                        List<Card> choices = selectCard.Choices.ToList();
                        for (int i = 0; i < choices.Count; i++)
                        {
                            entry = AddDamagePreviewEntry();
                            entry.ConfigureWithCard(choices.ElementAt(i));

                            if (i < choices.Count - 1)
                            {
                                entry = AddDamagePreviewEntry("OR");
                            }
                        }
                    }
                    else
                    {
                        entry = AddDamagePreviewEntry();
                        entry.ConfigureWithUnknownDecision(makeDecision);
                    }
                }
                else if (makeDecision.Decision is YesNoDecision)
                {
                    entry = AddDamagePreviewEntry();
                    entry.ConfigureWithYesNoDecision(makeDecision);
                }
                else if (makeDecision.Decision is SelectDamageTypeDecision)
                {
                    entry = AddDamagePreviewEntry();
                    entry.ConfigureWithSelectDamageTypeDecision(makeDecision);
                }
                else if (makeDecision.Decision is SelectFunctionDecision)
                {
                    entry = AddDamagePreviewEntry();
                    entry.ConfigureWithSelectFunctionDecision(makeDecision);
                }
                else if (makeDecision.Decision is MoveCardDecision)
                {
                    entry = AddDamagePreviewEntry();
                    entry.ConfigureWithMoveCardDecision(makeDecision);
                }
                else if (makeDecision.Decision is SelectNumberDecision)
                {
                    entry = AddDamagePreviewEntry();
                    entry.ConfigureWithSelectNumberDecision(makeDecision);
                }
                else if (makeDecision.Decision is SelectTurnTakerDecision)
                {
                    entry = AddDamagePreviewEntry();
                    entry.ConfigureWithSelectTurnTakerDecision(makeDecision);
                }
                else if (makeDecision.Decision is SelectTurnTakersDecision)
                {
                    entry = AddDamagePreviewEntry();
                    entry.ConfigureWithSelectTurnTakersDecision(makeDecision);
                }
                else if (makeDecision.Decision is SelectWordDecision)
                {
                    entry = AddDamagePreviewEntry();
                    entry.ConfigureWithSelectWordDecision(makeDecision);
                }
                else
                {
                    Debug.LogWarning("Unhandled decision type in damage preview: " + makeDecision.Decision);
                }
            }
            else
            {
                Debug.LogWarning("Unhandled action in damage preview: " + action);
            }

            return entry;
        }
    }
}
