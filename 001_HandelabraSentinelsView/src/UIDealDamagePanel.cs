/*
 * Shows one damage event in stages, each stage a coroutine. ConfigureWithDealDamageAction sets up
 * the source and target card views and the starting amount. DisplayModifier is called once per
 * modifying action; it adds an entry to the modifier list and changes the shown amount, damage
 * type, target or outline. ShowDamageAnimation then applies the new HP to the target and plays an
 * effect. Every wait loop watches the shared displayWaitingTime, which Update counts down and Skip
 * sets to zero. Hide either clears everything at once or starts a delay that Update finishes.
 */
using ExitGames.Client.Photon;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.View
{
    public class UIDealDamagePanel : MonoBehaviour
    {
        /// <summary>
        /// Set by Hide(false) while the delayed hide is pending. Show clears it, which cancels that
        /// hide.
        /// </summary>
        public bool HideRequested
        {
            get;
            private set;
        }

        public GameObject sourceCardContainer;
        public UIPanel sourceCardPanel;
        public GameObject targetCardContainer;
        public UIPanel targetCardPanel;
        public GameObject DamageContainer;

        public UISprite DamageTypeSprite;
        public UILabel DamageAmountLabel;
        public UIDamageModifierList DamageModifierList;
        public GameObject[] DamageEffectPrefabs;
        public UIPanel[] PanelsForOffset;

        [NonSerialized]
        public bool TargetCardWasDestroyed = false;

        [NonSerialized]
        private UICardView sourceCardView;
        [NonSerialized]
        private UICardView targetCardView;
        public DealDamageAction DealDamageAction
        {
            get;
            private set;
        }
        /// <summary>
        /// displayedAmount is the damage shown on the label, and each modifier changes it.
        /// originalAmount holds the action's OriginalAmount as last seen, so UpdateAmounts can tell
        /// when the engine revised it.
        /// </summary>
        [NonSerialized]
        private int displayedAmount;
        [NonSerialized]
        private int originalAmount;

        /// <summary>
        /// Target HP before damage, taken when the panel is configured or when damage is
        /// redirected. ShowDamageAnimation subtracts displayedAmount from it.
        /// </summary>
        [NonSerialized]
        private int priorTargetHP;
        /// <summary>
        /// Shared countdown used by every wait loop in the coroutines. Update decrements it and
        /// Skip sets it to zero.
        /// </summary>
        [NonSerialized]
        private float displayWaitingTime = 0f;
        [NonSerialized]
        private bool skipRequested = false;
        /// <summary>
        /// Countdown for a hide started by Hide(false). When it runs out, Update calls Hide(true).
        /// </summary>
        [NonSerialized]
        private float hideWaitingTime = 0f;

        [NonSerialized]
        private UIDamageEffect damageEffect;

        /// <summary>
        /// Returns false while fast-forwarding, after Skip, or when animated modifiers are off in
        /// GameConstants. Animations then jump to their end values, and wait loops that test this
        /// end at once.
        /// </summary>
        private bool AnimateModifiers
        {
            get
            {
                return !UIGameView.Instance.IsFastForwarding && !UIGameView.Instance.IsFastForwardingProgrammatically && !skipRequested && GameConstants.AnimatedDealDamageModifiers;
            }
        }

        /// <summary>
        /// The coroutines do not count time themselves. Their waits end only because this method
        /// lowers displayWaitingTime each frame.
        /// </summary>
        private void Update()
        {
            if (displayWaitingTime > 0)
            {
                displayWaitingTime -= Time.deltaTime;
            }
            if (HideRequested)
            {
                if (hideWaitingTime > 0)
                {
                    hideWaitingTime -= Time.deltaTime;
                }
                else
                {
                    Hide(true);
                }
            }
        }

        /// <summary>
        /// Does what ClearMinimal does and also destroys both card views. Only the immediate Hide
        /// path calls it.
        /// </summary>
        private void ClearEverything()
        {
            ClearMinimal();
            UICardViewFactory.DestroyCardView(sourceCardView);
            sourceCardView = null;
            UICardViewFactory.DestroyCardView(targetCardView);
            targetCardView = null;
        }

        /// <summary>
        /// Resets the labels, the list and the effect, but keeps the card views. A following action
        /// with the same source or target card can then reuse them.
        /// </summary>
        private void ClearMinimal()
        {
            DealDamageAction = null;

            DamageModifierList.Clear();
            this.DamageAmountLabel.gradientTop = GameConstants.DamageUnchangedTopColor;
            this.DamageAmountLabel.gradientBottom = GameConstants.DamageUnchangedBottomColor;
            this.DamageAmountLabel.effectColor = GameConstants.DamageNormalOutlineColor;
            this.DamageAmountLabel.transform.localScale = Vector3.one;
            this.DamageAmountLabel.text = null;
            this.DamageTypeSprite.spriteName = null;
            // The effect is deactivated first because Destroy only takes effect at the end of the
            // frame. This way it vanishes at once.
            if (damageEffect != null)
            {
                damageEffect.gameObject.SetActive(false);
                Destroy(damageEffect.gameObject);
                damageEffect = null;
            }
            skipRequested = false;
            TargetCardWasDestroyed = false;
        }

        /// <summary>
        /// Adds to the current depth rather than setting it, so offsets add up. Two calls with 5
        /// raise each panel's depth by 10.
        /// </summary>
        public void ApplyDepthOffset(int offset)
        {
            foreach (UIPanel panel in PanelsForOffset)
            {
                panel.depth += offset;
            }
        }
        
        public IEnumerator ConfigureWithDealDamageAction(DealDamageAction action)
        {
            ClearMinimal();

            DealDamageAction = action;

            // The card view is rebuilt only when the source card differs from the one already
            // shown.
            if (sourceCardView == null || sourceCardView.Card != action.DamageSource.Card)
            {
                UICardViewFactory.DestroyCardView(sourceCardView);

                Card card = action.DamageSource.Card;
                bool? useCardBack = null;
                if(card == null)
                {
                    card = action.DamageSource.TurnTaker.GetAllCards(true).Last(); //if no card is associated, such as DamageSource created by an expedition, set to turntaker's character card.
                    useCardBack = true;
                }

                if (card != null)
                {
                    sourceCardView = ShowCard(card, sourceCardPanel, sourceCardContainer, useCardBack);
                }
            }
            // The target view is rebuilt the same way, comparing against the original target.
            if(targetCardView == null || targetCardView.Card != action.OriginalTarget)
            {
                UICardViewFactory.DestroyCardView(targetCardView);
                targetCardView = ShowCard(action.OriginalTarget, targetCardPanel, targetCardContainer);
            }

            // Both amounts start equal. They differ only after DisplayModifier changes
            // displayedAmount.
            originalAmount = action.OriginalAmount;
            displayedAmount = action.OriginalAmount;
            priorTargetHP = action.OriginalTarget.HitPoints.Value;
            
            DamageAmountLabel.text = displayedAmount.ToString();
            // The outline starts in the irreducible colour if the action is irreducible from the
            // outset.
            DamageAmountLabel.effectColor = action.IsIrreducible ? GameConstants.DamageIrreducibleOutlineColor : GameConstants.DamageNormalOutlineColor;
            DamageTypeSprite.spriteName = action.OriginalDamageType.ToString();

            // When the damage comes from a card, that card and its amount become the first list
            // entry. DisplayModifier stacks later entries below it.
            if (action.CardSource != null && action.CardSource.Card != null)
            {
                UIDamagePreviewEntry entry = DamageModifierList.AddDamagePreviewEntry();
                entry.ConfigureWithCard(action.CardSource.Card, action.Amount);

                DamageModifierList.RepositionNextFrame();
            }

            displayWaitingTime = GameConstants.DealDamageInitialDisplayDuration;
            // Waits the initial display time. It stops early when fast-forwarding or after Skip,
            // since AnimateModifiers then turns false.
            while (displayWaitingTime > 0 && AnimateModifiers)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Moves displayedAmount by the same change as OriginalAmount, so earlier modifiers still
        /// count. Example: original 3, displayed 5; the engine changes the original to 4, so the
        /// change is +1 and 6 is shown.
        /// </summary>
        private void UpdateAmounts()
        {
            if (DealDamageAction != null)
            {
                int newAmount = DealDamageAction.OriginalAmount;
                if (newAmount != originalAmount)
                {
                    Debug.Log("Original amount has changed from " + originalAmount + " to " + newAmount);

                    int amountToChange = newAmount - originalAmount;
                    originalAmount = newAmount;
                    displayedAmount = displayedAmount + amountToChange;

                    DamageAmountLabel.text = displayedAmount.ToString();
                }
            }
        }

        public IEnumerator DisplayModifier(GameAction action)
        {
            UpdateAmounts();
            // Uses the shorter of the animation and display durations, so an animation never
            // outlasts the modifier's display time.
            float animationDuration = Mathf.Min(GameConstants.DealDamageModifierAnimationDuration, GameConstants.DealDamageModifierDisplayDuration);

            //Get topmost entry
            Transform lastEntryTransform = null;
            // The last child of the table is the lowest entry so far. If the table is empty, an
            // error is logged but the entry is still added, without being positioned.
            if (DamageModifierList.DamageCalculationTable.transform.childCount > 0)
            {
                lastEntryTransform = DamageModifierList.DamageCalculationTable.transform.GetChild(DamageModifierList.DamageCalculationTable.transform.childCount - 1);
            }
            else
            {
                Debug.LogError("UIDealDamagePanel.DisplayModifier called when there is nothing in the DamageCalculationTable, something has gone wrong! Action: " + action);
            }

            UIDamagePreviewEntry entry = this.DamageModifierList.AddDamagePreviewEntryForAction(action, false);
            if (lastEntryTransform != null)
            {
                // Places the new entry one row below the last one. Example: last entry at y 0,
                // height 40, padding 5 gives y -45.
                entry.transform.localPosition = lastEntryTransform.localPosition + (Vector3.down * (lastEntryTransform.GetComponent<UIWidget>().height + DamageModifierList.DamageCalculationTable.padding.y));
            }

            bool interrupted = false;
            // The entry fades in and slides up from 100 units lower, over half the animation time.
            if (AnimateModifiers)
            {
                UIWidget widget = entry.GetComponent<UIWidget>();

                widget.alpha = 0;
                Vector3 initialLocalPosition = entry.transform.localPosition;
                entry.transform.localPosition = initialLocalPosition + Vector3.down * 100;
                Holoville.HOTween.HOTween.To(entry.transform, animationDuration * 0.5f, new Holoville.HOTween.TweenParms().Prop("localPosition", initialLocalPosition).Ease(Holoville.HOTween.EaseType.EaseOutCubic));
                Holoville.HOTween.HOTween.To(widget, animationDuration * 0.5f, new Holoville.HOTween.TweenParms().Prop("alpha", 1f).Ease(Holoville.HOTween.EaseType.EaseOutCubic));
            }

            if (action is IncreaseDamageAction)
            {
                IncreaseDamageAction increaseDamageAction = action as IncreaseDamageAction;
                displayedAmount += increaseDamageAction.AmountToIncrease;
                StartCoroutine(AnimateLabelTextChange(displayedAmount.ToString(), 1.3f, animationDuration));
            }
            else if (action is ReduceDamageAction)
            {
                ReduceDamageAction reduceDamageAction = action as ReduceDamageAction;
                displayedAmount -= reduceDamageAction.AmountToReduce;
                StartCoroutine(AnimateLabelTextChange(displayedAmount.ToString(), 0.7f, animationDuration));
            }
            else if (action is ChangeDamageTypeAction)
            {
                ChangeDamageTypeAction changeDamageTypeAction = action as ChangeDamageTypeAction;
                StartCoroutine(AnimateDamageTypeChange(changeDamageTypeAction.DamageType, 0.25f, animationDuration));
            }
            else if (action is RedirectDamageAction)
            {
                // Swaps the target view and takes the new target's HP, so ShowDamageAnimation
                // subtracts damage from the card that now receives it.
                RedirectDamageAction redirectDamageAction = action as RedirectDamageAction;
                UICardViewFactory.DestroyCardView(targetCardView);
                targetCardView = ShowCard(redirectDamageAction.NewTarget, targetCardPanel, targetCardContainer);
                priorTargetHP = redirectDamageAction.NewTarget.HitPoints.Value;
            }
            else if (action is MakeDamageIrreducibleAction)
            {
                if (AnimateModifiers)
                {
                    Holoville.HOTween.HOTween.To(DamageAmountLabel, animationDuration, new Holoville.HOTween.TweenParms().Prop("effectColor", GameConstants.DamageIrreducibleOutlineColor).Ease(Holoville.HOTween.EaseType.EaseInOutCubic));
                }
                else
                {
                    DamageAmountLabel.effectColor = GameConstants.DamageIrreducibleOutlineColor;
                }
            }
            else if (action is ImmuneToDamageAction || action is CancelAction)
            {
                // Immunity or cancellation shows 0 damage and marks the panel interrupted, so no
                // damage animation follows.
                displayedAmount = 0;
                interrupted = true;
                StartCoroutine(AnimateLabelTextChange(displayedAmount.ToString(), 0.7f, animationDuration));
            }

            Color labelTop = GameConstants.DamageUnchangedTopColor;
            Color labelBottom = GameConstants.DamageUnchangedBottomColor;
            // Colours compare against the original amount, not the previous step. Example:
            // original 3 reduced to 1 uses the reduce colours, even after an earlier increase.
            if (displayedAmount < originalAmount)
            {
                labelTop = GameConstants.DamageReduceTopColor;
                labelBottom = GameConstants.DamageReduceBottomColor;
            }
            else if (displayedAmount > originalAmount)
            {
                labelTop = GameConstants.DamageIncreaseTopColor;
                labelBottom = GameConstants.DamageIncreaseBottomColor;
            }
            StartCoroutine(AnimateLabelColorChange(labelTop, labelBottom, animationDuration));
            
            if (interrupted)
            {
                // The hide delay is taken off first because Hide(false) adds it back. The panel
                // thus stays up for about the ending display duration in total.
                displayWaitingTime = GameConstants.DealDamageEndingDisplayDuration - GameConstants.DealDamagePanelHideDelay;
                skipRequested = false; //Reset skip request in case this dealdamage action was about to be skipped
                while (displayWaitingTime > 0 && !skipRequested)
                {
                    yield return null;
                }
                Hide(false);
            }
            else if (AnimateModifiers)
            {
                // Without animation there is no wait at all, so modifiers go by at once.
                displayWaitingTime = GameConstants.DealDamageModifierDisplayDuration;
                while (displayWaitingTime > 0 && AnimateModifiers)
                {
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Splits the duration 40% shrinking to the given scale, 20% pause, then the text swap,
        /// then 40% back to full size. A duration of 1 gives 0.4, 0.2 and 0.4 seconds.
        /// </summary>
        private IEnumerator AnimateLabelTextChange(string text, float scale, float duration)
        {
            if (AnimateModifiers)
            {
                yield return StartCoroutine(Holoville.HOTween.HOTween.To(DamageAmountLabel.transform, duration * 0.4f, new Holoville.HOTween.TweenParms().Prop("localScale", Vector3.one * scale).Ease(Holoville.HOTween.EaseType.EaseInCubic)).WaitForCompletion());
            }

            if (AnimateModifiers)
            {
                yield return new WaitForSeconds(duration * 0.2f);
            }
            DamageAmountLabel.text = text;

            if (AnimateModifiers)
            {
                yield return StartCoroutine(Holoville.HOTween.HOTween.To(DamageAmountLabel.transform, duration * 0.4f, new Holoville.HOTween.TweenParms().Prop("localScale", Vector3.one).Ease(Holoville.HOTween.EaseType.EaseOutCubic)).WaitForCompletion());
            }
            else
            {
                DamageAmountLabel.transform.localScale = Vector3.one;
            }
        }

        /// <summary>
        /// Tweens both gradient colours together, or sets them at once when not animating.
        /// </summary>
        private IEnumerator AnimateLabelColorChange(Color topColor, Color bottomColor, float duration)
        {
            if (AnimateModifiers)
            {
                Holoville.HOTween.TweenParms parms = new Holoville.HOTween.TweenParms();
                parms.Prop("gradientTop", topColor);
                parms.Prop("gradientBottom", bottomColor);
                yield return StartCoroutine(Holoville.HOTween.HOTween.To(DamageAmountLabel, duration, parms.Ease(Holoville.HOTween.EaseType.EaseInOutCubic)).WaitForCompletion());
            }
            else
            {
                DamageAmountLabel.gradientTop = topColor;
                DamageAmountLabel.gradientBottom = bottomColor;
            }
        }

        /// <summary>
        /// Same shrink, pause, swap and regrow steps as AnimateLabelTextChange, applied to the
        /// damage type sprite.
        /// </summary>
        private IEnumerator AnimateDamageTypeChange(DamageType type, float scale, float duration)
        {
            if (AnimateModifiers)
            {
                yield return StartCoroutine(Holoville.HOTween.HOTween.To(DamageTypeSprite.transform, duration * 0.4f, new Holoville.HOTween.TweenParms().Prop("localScale", Vector3.one * scale).Ease(Holoville.HOTween.EaseType.EaseInCubic)).WaitForCompletion());
            }
            
            if (AnimateModifiers)
            {
                yield return new WaitForSeconds(duration * 0.2f);
            }
            DamageTypeSprite.spriteName = type.ToString();

            if (AnimateModifiers)
            {
                yield return StartCoroutine(Holoville.HOTween.HOTween.To(DamageTypeSprite.transform, duration * 0.4f, new Holoville.HOTween.TweenParms().Prop("localScale", Vector3.one).Ease(Holoville.HOTween.EaseType.EaseOutCubic)).WaitForCompletion());
            }
            else
            {
                DamageTypeSprite.transform.localScale = Vector3.one;
            }
        }

        /// <summary>
        /// Ends the sequence. It shows the resulting HP, plays the effect and sound for the damage
        /// type, then waits until the display time runs out or Skip is called.
        /// </summary>
        public IEnumerator ShowDamageAnimation()
        {
            UpdateAmounts();
            // Example: prior HP 10 and 6 shown damage give 4. The value is not clamped here.
            int newHP = priorTargetHP - displayedAmount;
            targetCardView.SetHP(newHP, targetCardView.Card.MaximumHitPoints, true);
            // When a card damages itself, the source view shows the new HP too.
            if (sourceCardView.Card == targetCardView.Card)
            {
                sourceCardView.SetHP(newHP, sourceCardView.Card.MaximumHitPoints, true);
            }

            displayWaitingTime = GameConstants.DealDamageEndingDisplayDuration;
            // The effect prefab is chosen by the damage type sprite name, and two specific card
            // identifiers override it.
            String prefabName = DamageTypeSprite.spriteName;
            if(DealDamageAction.CardSource != null && DealDamageAction.CardSource.Card != null)
            {
                if(DealDamageAction.CardSource.Card.Identifier == "LookWhatIFound")
                {
                    prefabName = "MeleeThwack";
                }
                else if(DealDamageAction.CardSource.Card.Identifier == "SayCheese")
                {
                    prefabName = "ColdSayCheese";
                }
            }
            // If no prefab matches, there is no effect, and the wait stays at the ending display
            // duration.
            GameObject prefab = DamageEffectPrefabs.FirstOrDefault(d => d.name == prefabName);
            if (prefab != null)
            {
                GameObject damageEffectObject = NGUITools.AddChild(targetCardView.gameObject, prefab);
                damageEffectObject.SetActive(true);
                damageEffect = damageEffectObject.GetComponent<UIDamageEffect>();

                // With an effect, its own duration sets the wait, replacing the default.
                displayWaitingTime = GameConstants.GetPromptTextDuration(damageEffect.Duration, true);
                StartCoroutine(damageEffect.Play(false));
            }

            UIDealDamageAction.PlayDamageTypeSoundEffect(DealDamageAction);

            // Takes off the hide delay, which the later Hide(false) adds back.
            displayWaitingTime -= GameConstants.DealDamagePanelHideDelay;
            skipRequested = false; //Reset skip request in case this dealdamage action was about to be skipped
            while (displayWaitingTime > 0 && !skipRequested)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Clearing HideRequested cancels a pending delayed hide before the panel is reused.
        /// </summary>
        public void Show()
        {
            UIGameView.Instance.ShowFastForwardingNow();
            HideRequested = false;
            this.gameObject.SetActive(true);
        }

        /// <summary>
        /// Immediate hide clears all state and deactivates the panel. Otherwise it only starts the
        /// hide delay, and Update performs the immediate hide later.
        /// </summary>
        public void Hide(bool immediate = false)
        {
            if (immediate)
            {
                HideRequested = false;
                ClearEverything();
                this.gameObject.SetActive(false);
            }
            else
            {
                HideRequested = true;
                hideWaitingTime = GameConstants.DealDamagePanelHideDelay;
            }
        }

        /// <summary>
        /// Deactivates the panel without clearing any state. While it is inactive, Update does not
        /// run, so countdowns and a pending hide pause.
        /// </summary>
        public void TemporarilyHide()
        {
            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// Ends the current wait at once. skipRequested also turns AnimateModifiers false, so the
        /// remaining steps of this action play without animation.
        /// </summary>
        public void Skip()
        {
            displayWaitingTime = 0f;
            this.skipRequested = true;
        }
        /// <summary>
        /// Builds a full card view under the given panel and turns off its HP toggle and collider,
        /// so the shown card cannot be clicked.
        /// </summary>
        private UICardView ShowCard(Card card, UIPanel panel, GameObject container, bool? useCardBack = null)
        {
            GameObject cardPanel = panel.gameObject;
            GameObject cardObject = UICardViewFactory.CreateCard(card, UICardViewFactory.CardType.FullCard, cardPanel, true, true, useCardBack ?? false, false, true, useCardBack, null, true, true, true, true, null, null);
            UICardView cardView = cardObject.GetComponent<UICardView>();
            cardView.AllowToggleHPDisplay = false;
            cardView.resizeWidget.GetComponent<Collider>().enabled = false;
            PositionFullCardView(cardView, container);
            return cardView;
        }

        /// <summary>
        /// Scales the card to half the screen height in landscape, otherwise to a third of the
        /// screen width. Example: a 400-unit-high widget with pixel adjustment 1 on a
        /// 1080-pixel-high landscape screen gives 540 / 400 = 1.35.
        /// </summary>
        private void PositionFullCardView(UICardView view, GameObject container)
        {
            UIWidget resizeWidget = view.resizeWidget;
            float scale = 1.0f;
            if (GameConstants.IsLandscape)
            {
                float maxHeight = resizeWidget.height / UIRoot.GetPixelSizeAdjustment(view.gameObject);
                float maxScreenHeight = (Screen.height * 0.5f);
                scale = maxScreenHeight / maxHeight;
            }
            else
            {
                float maxWidth = resizeWidget.width / UIRoot.GetPixelSizeAdjustment(view.gameObject);
                float maxScreenWidth = (Screen.width * 0.33f);
                scale = maxScreenWidth / maxWidth;
            }

            view.transform.localScale = new Vector3(scale, scale, 1f);
        }
    }
}
