/*
 * Builds and lays out the vertical list of buttons in a decision dialog, in two modes:
 * ShowDecision lists the answers of one decision, and ShowDecisions lists several waiting
 * decisions so a player can pick which one to make first or next. Both fill the list through
 * AddItem, which stacks each new button under the previous one with NGUI anchors. Both then call
 * UpdateDialogSizing, which sizes the backdrop and scroll area from those anchors, and then fade
 * the dialog in. The buttons list, extraButtons and bottomWidget are the shared layout state, and
 * Clear removes the old buttons and the old bottom spacer before ShowDecisions builds a new list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Handelabra;
using Handelabra.Sentinels;
using Handelabra.Sentinels.Engine.Controller;
using System.Linq.Expressions;

namespace Handelabra.Sentinels.View
{
	public class UIDecisionList : UIDecisionDialog
	{

		/// <summary>
		/// Vertical gap in pixels between stacked buttons. It is doubled before the first extra
		/// button and kept as space below the last button in the scroll view.
		/// </summary>
		public int ButtonPadding = 10;
		public GameObject buttonPrefab;
		public UISprite anchorSprite;
		public UISprite box;
        public UIWidget ButtonContainer;
        public string NoneButtonText;
        public UIScrollView ButtonScrollView;
        public UIScrollBar ButtonScrollBar;

        /// <summary>
        /// Every button in creation order, extras included. Each button is anchored to the one
        /// before it, so this order is the on-screen order. NonSerialized keeps Unity from saving
        /// the list, so it starts empty.
        /// </summary>
        [System.NonSerialized]
        private System.Collections.Generic.List<UIDecisionListButton> buttons = new System.Collections.Generic.List<UIDecisionListButton>();

        /// <summary>
        /// Subset of buttons added as extras (skip, auto-decide, none). Only its count is read, to
        /// give the first extra its wider gap.
        /// </summary>
        [System.NonSerialized]
        private System.Collections.Generic.List<UIDecisionListButton> extraButtons = new System.Collections.Generic.List<UIDecisionListButton>();

        [System.NonSerialized]
        private int originalHeight;

        /// <summary>
        /// Spacer under the last button that gives the scroll view room below it; each
        /// UpdateDialogSizing call adds a new one.
        /// </summary>
        [System.NonSerialized]
        private UIWidget bottomWidget;

        /// <summary>
        /// Verbs for the ShowDecisions title. If any listed decision has a selection type missing
        /// from this map, the title uses the generic "make a decision".
        /// </summary>
        private Dictionary<SelectionType, string> makeDecisionsTypes = new Dictionary<SelectionType, string>()
        {
            {SelectionType.DestroyCard, "destroy"},
            {SelectionType.DiscardCard, "discard"},
            {SelectionType.MoveCard, "move"},
            {SelectionType.DrawCard, "draw"},
            {SelectionType.PlayCard, "play"}
        };

        public override void Clear ()
		{
            base.Clear();

            foreach (var button in buttons)
            {
                // Unity defers Destroy to the end of the frame, so detaching first takes the
                // button out of the container at once, before anything else walks its children
                // this frame.
                button.transform.parent = null;
                Destroy(button.gameObject);
            }

            buttons.Clear();
            // extraButtons only holds entries that are also in buttons, so clearing it is enough.
            extraButtons.Clear();

            // Removed here because UpdateDialogSizing adds a fresh spacer each time; without this,
            // spacers would pile up in the container.
            if (bottomWidget != null)
            {
                bottomWidget.transform.parent = null;
                Destroy(bottomWidget.gameObject);
                bottomWidget = null;
            }
        }

        public override void ShowDecision(UIDecisionPresentation presentation)
        {
            base.ShowDecision(presentation);

            if (originalHeight == 0)
            {
                originalHeight = box.height;
            }

            int i = 0;
            foreach (var title in presentation.ButtonTitles)
            {
                UIDecisionListButton button = AddItem(title);
                int answerIndex = i;
                // ButtonIndexes, when given, maps the i-th title to the answer index the decision
                // expects; e.g. indexes {2, 5} make the second button answer 5. Without it, a
                // button's position is its answer.
                if(presentation.ButtonIndexes != null)
                {
                    answerIndex = presentation.ButtonIndexes.ElementAt(i);
                }

                // A restricted answer leaves only the matching button enabled, and only that
                // button gets a UIDecisionAnswer.
                if(presentation.RestrictedAnswerIndex.HasValue)
                {
                    button.Button.isEnabled = answerIndex == presentation.RestrictedAnswerIndex.Value;
                }
                if (!presentation.RestrictedAnswerIndex.HasValue || answerIndex == presentation.RestrictedAnswerIndex.Value)
                {
                    UIDecisionAnswer decisionAnswer = button.gameObject.AddComponent<UIDecisionAnswer>();
                    decisionAnswer.VoteMarker = button.VoteMarker;
                    decisionAnswer.DecisionPresentation = presentation;
                    decisionAnswer.AnswerIndex = answerIndex;
                    decisionAnswer.AllowClick = true;
                    decisionAnswer.SupportDoubleClick = false;
                }

                if (presentation.ButtonColors != null)
                {
                    // Colors are matched by position i, not by answer index; ElementAtOrDefault
                    // gives the default Color when the list is shorter than the titles.
                    Color buttonColor = presentation.ButtonColors.ElementAtOrDefault(i);

                    button.Button.defaultColor = buttonColor;
                    button.Button.SetDynamicColors(buttonColor, 0.5f, 0.97f);
                }

                i++;
            }

            if (presentation.AllowSkip)
            {
                // Added as an extra button, so it gets the wider gap from the answers above it.
                // Its AnswerIndex of -1, and the -2 of auto-decide below, lie outside the 0-based
                // positions that i counts through.
                UIDecisionListButton skipButton = AddItem(presentation.SkipText, true);
                UIDecisionAnswer decisionAnswer = skipButton.gameObject.AddComponent<UIDecisionAnswer>();
                decisionAnswer.VoteMarker = skipButton.VoteMarker;
                decisionAnswer.DecisionPresentation = presentation;
                decisionAnswer.AllowClick = true;
                decisionAnswer.SupportDoubleClick = false;
                decisionAnswer.AnswerIndex = -1;
                skipButton.Button.SetDynamicColors(GameConstants.DecisionListSkipButtonColor, 0.5f, 0.97f);
            }
            // This button is added after skip, so when both appear only the skip button gets the
            // wider gap above it.
            if (presentation.AllowAutoDecide)
            {
                //for operations that have an auto decide, add a button that indicates the auto decide
                UIDecisionListButton autoDecideButton = AddItem(presentation.AutoDecideText, true);
                UIDecisionAnswer decisionAnswer = autoDecideButton.gameObject.AddComponent<UIDecisionAnswer>();
                decisionAnswer.VoteMarker = autoDecideButton.VoteMarker;
                decisionAnswer.DecisionPresentation = presentation;
                decisionAnswer.AllowClick = true;
                decisionAnswer.SupportDoubleClick = false;
                decisionAnswer.AnswerIndex = -2;
                autoDecideButton.Button.SetDynamicColors(GameConstants.DecisionListChooseForMeButtonColor, 0.5f, 0.97f);
            }

            // Sizing must wait until every button exists, because the backdrop height is summed
            // from their anchors.
            UpdateDialogSizing();

            TweenAlpha.Begin(gameObject, GameConstants.DialogAppearDuration, 1f, 0f);
        }

        private void ApplyKeyBinding(UIButton uiButton, InputCode code, string text)
        {
            if (uiButton != null)
            {
                UICustomKeyBinding hint = uiButton.gameObject.AddComponent<UICustomKeyBinding>();

                hint.Contexts = new KeyboardContext[]
                {
                    KeyboardContext.DecisionList
                };
                hint.CustomInputCode = code;

                hint.SearchForKeyboardHint();
                hint.SetKeyboardHintText(text);
                hint.ShowHintPolicy = KeyboardHintPolicy.Some;
            }
        }

        private void ApplyKeyBinding(UIButton uiButton, int index)
        {
            if(uiButton != null)
            {
                UICustomKeyBinding hint = uiButton.gameObject.AddComponent<UICustomKeyBinding>();

                hint.Contexts = new KeyboardContext[]
                {
                    KeyboardContext.DecisionList
                };
                hint.CustomInputCode = UICustomKeyBinding.GetInputCodeForItem(index);

                hint.SearchForKeyboardHint();
                hint.ShowHintPolicy = KeyboardHintPolicy.Some;

                string hintText = UICustomKeyBinding.GetOutputForIndex(index);
                if (hintText != null)
                {
                    hint.SetKeyboardHintText(hintText);
                }
                else
                {
                    hint.HideKeyboardHint();
                }
            }
        }

        private IEnumerator StressTestChooseAnswer(IDecision decision)
        {
            yield return new WaitForSeconds(1f);
            if (decision.AllowAutoDecide)
            {
                decision.AutoDecide();
            }
            else
            {
                decision.ChooseIndex(0);
            }
        }

        /// <summary>
        /// Each button gets a UIDecisionSelection carrying its decision plus the whole group. A
        /// None button is added when skipping is allowed, and the source card of the first decision
        /// that has one is shown alongside.
        /// </summary>
        public void ShowDecisions(IEnumerable<UIDecisionPresentation> presentations, bool isFirst)
        {
            this.gameObject.SetActive(true);
            this.Clear();
            TemporaryHideButton.gameObject.SetActive(UIGameView.Instance.AllowTemporaryDecisionHiding());

            string decisionText = null;
            if (isFirst)
            {
                decisionText = "first";
            }
            else
            {
                decisionText = "next";
            }
			string decisionType = null;
            var decisionTypes = presentations.Select(p => p.Decision.SelectionType);
			// Title example: two DiscardCard SelectCardsDecision entries whose first has
			// NumberOfCards 2, with isFirst true, give "Select the first player to discard 2
			// cards". Only the first decision's type and count are read; a count of 1 or less
			// gives "a card", and a null count leaves "cards".
			if (decisionTypes.All(t => makeDecisionsTypes.ContainsKey(t)))
            {
                string amount = "cards";

                if (presentations.All(p => p.Decision is SelectCardsDecision))
                {
                    var d = presentations.First().Decision as SelectCardsDecision;
                    if (d.NumberOfCards != null)
                    {
                        if (d.NumberOfCards.Value > 1)
                        {
                            amount = d.NumberOfCards.Value + " cards";
                        }
                        else
                        {
                            amount = "a card";
                        }
                    }
                }
                else if (presentations.All(p => p.Decision is SelectCardDecision))
                {
                    amount = "a card";
                }
                else if (presentations.All(p => p.Decision is YesNoDecision))
                {
                    // A yes/no group reads as "a card" unless every entry is a YesNoAmountDecision
                    // and the first one's Amount is above 1; e.g. Amount 3 gives "3 cards".
                    amount = "a card";
                    if (presentations.All(p => p.Decision is YesNoAmountDecision))
                    {
                        var d = presentations.First().Decision as YesNoAmountDecision;
                        if (d.Amount != null)
                        {
                            if (d.Amount.Value > 1)
                            {
                                amount = d.Amount.Value + " cards";
                            }
                        }

                    }
                }

				var type = decisionTypes.First();

				decisionType = makeDecisionsTypes[type] + " " + amount;
            }
            else
            {
                decisionType = "make a decision";
            }

			if (decisionType != null) {
                this.titleLabel.text = "Select the " + decisionText + " player to " + decisionType;
			}
			else {
				this.titleLabel.text = "Select which decision to make";
			}

            if (originalHeight == 0)
            {
                originalHeight = box.height;
            }

            // Every button's UIDecisionSelection receives this same group of all listed decisions.
            IEnumerable<IDecision> decisionGroup = presentations.Select(p => p.Decision);

            int count = presentations.Count();
            for (int i = 0; i < count; i++)
            {
                UIDecisionPresentation presentation = presentations.ElementAt(i);
                string name = presentation.Title;
                if (this.ShouldUseVotingTitle(presentation))
                {
                    name = presentation.TextForVotingPlayers;
                }

                Color buttonColor = GameConstants.DecisionListDefaultButtonColor;
				// Both title branches above set decisionType, so each button is labelled with its
				// hero controller's name. It is tinted with that TurnTaker's background color when
				// one is set, and otherwise keeps the default color.
				if (decisionType != null) {
                    name = presentation.Decision.HeroTurnTakerController.Name;
                    
                    string heroColor = presentation.Decision.HeroTurnTakerController.TurnTaker.BackgroundColor;
                    if (heroColor != null)
                    {
                        buttonColor = HexColor.HexToRGB(heroColor);
                    }
				}

                UIDecisionListButton button = this.AddItem(name);

                UIDecisionSelection decisionSelection = button.gameObject.AddComponent<UIDecisionSelection>();
                decisionSelection.Decision = presentation.Decision;
                decisionSelection.DecisionGroup = decisionGroup;

                button.Button.SetDynamicColors(buttonColor, 0.5f, 0.97f);
            }

            // Skipping starts as allowed only when every decision is optional. In an
            // all-SelectCardsDecision group the first decision's RequiredDecisions decides
            // instead, with 0 meaning skippable. An all-yes/no group is always skippable, and None
            // then answers no to each decision.
            bool allowSkip = presentations.All(d => d.Decision.IsOptional);
            if (presentations.All(d => d.Decision is SelectCardsDecision))
            {
                var decision = presentations.First().Decision as SelectCardsDecision;
                if (decision != null)
                {
                    allowSkip = decision.RequiredDecisions == 0;
                }
            }

            if(presentations.All(d => d.Decision is YesNoDecision))
            {
                allowSkip = true;
            }
            
            if (allowSkip)
            {
                UIDecisionListButton skipButton = this.AddItem(NoneButtonText, true);
                UIDecisionNone skip = skipButton.gameObject.AddComponent<UIDecisionNone>();
                skip.Presentations = presentations;
                skipButton.Button.SetDynamicColors(GameConstants.DecisionListSkipButtonColor, 0.5f, 0.97f);
            }

            UpdateDialogSizing();

            // Only the first presentation with a card source has its card shown, through the
            // ShowSourceCard coroutine after layout.
            UIDecisionPresentation decisionPresentation = presentations.FirstOrDefault((UIDecisionPresentation p) => p.Decision.CardSource != null && p.Decision.CardSource.Card != null);
            if (decisionPresentation != null)
            {
                StartCoroutine(ShowSourceCard(decisionPresentation.Decision.CardSource.Card));
            }

            TweenAlpha.Begin(gameObject, GameConstants.DialogAppearDuration, 1f, 0f);
        }

		private IEnumerator StressTestChooseDecision(IDecision decision, IEnumerable<IDecision> decisionGroup)
		{
			yield return new WaitForSeconds(1f);
			StartCoroutine(UIGameView.Instance.SelectDecision(decision, decisionGroup));
		}

        private void UpdateDialogSizing()
        {
            // Backdrop height is 40 plus each button's distance below its anchor, which AddItem
            // sets to padding plus button height. Example: two 44-high buttons with padding 10
            // give 40 + 54 + 54 = 148.
            int height = 40;
            foreach(UIDecisionListButton button in this.buttons)
            {
            	height += -button.Sprite.bottomAnchor.absolute;
            }
            box.height = height;
            box.ResetAndUpdateAnchors();

            // The backdrop is then trimmed by how far the temporary-hide button's top sits above
            // the backdrop's bottom, plus 10. For example, a top 30 above trims 40, while a result
            // of zero or less leaves the height unchanged.
            Bounds localBounds = NGUIMath.CalculateRelativeWidgetBounds(box.transform.parent, box.transform);
            Bounds temporaryHideButtonBounds = NGUIMath.CalculateRelativeWidgetBounds(box.transform.parent, TemporaryHideButton.transform);
            int bottomOverhang = Mathf.RoundToInt(temporaryHideButtonBounds.max.y - localBounds.min.y); //need to shrink backdrop by about this much
            bottomOverhang += 10; //add an extra bit of padding
            if (bottomOverhang > 0)
            {
                box.height -= bottomOverhang;
                box.ResetAndUpdateAnchors();
            }

            // Container and scroll bar widgets are re-anchored after the box is resized; the
            // scroll bar starts hidden at alpha 0.
            ButtonContainer.ResetAndUpdateAnchors();
            if (ButtonScrollBar != null)
            {
                ButtonScrollBar.backgroundWidget.ResetAndUpdateAnchors();
                ButtonScrollBar.foregroundWidget.ResetAndUpdateAnchors();
                ButtonScrollBar.alpha = 0;
            }
            
            if (ButtonScrollView != null)
            {
                ButtonScrollView.panel.ResetAndUpdateAnchors();
                // The spacer is anchored to the last button, with its top on that button's bottom
                // edge and its bottom ButtonPadding lower, so the scroll content ends one gap
                // below the list. ResetPosition then returns the scroll view to its start.
                bottomWidget = NGUITools.AddWidget<UIWidget>(this.ButtonContainer.gameObject, int.MaxValue);
                bottomWidget.SetAnchor(this.buttons.Last().transform);
                bottomWidget.topAnchor.relative = 0f;
                bottomWidget.bottomAnchor.absolute = -this.ButtonPadding;
                bottomWidget.ResetAndUpdateAnchors();
                ButtonScrollView.ResetPosition();
            }
        }
        
        /// <summary>
        /// Creates a button under ButtonContainer and stacks it under the last entry in buttons, or
        /// at the container's top when it is the first. isExtraButton marks skip-like buttons.
        /// </summary>
        public UIDecisionListButton AddItem(string buttonText, bool isExtraButton = false)
        {
            GameObject buttonObject = NGUITools.AddChild(this.ButtonContainer.gameObject, this.buttonPrefab);
            buttonObject.transform.localScale = Vector3.one;
            UIDecisionListButton button = buttonObject.GetComponent<UIDecisionListButton>();

            // Text is expanded against the current presentation's source card when there is one,
            // and otherwise wrapped in the same color tag. HeightForItem then measures this
            // marked-up text, tags included.
            if (this._presentation != null && this._presentation.Decision != null
                && this._presentation.Decision.CardSource != null && this._presentation.Decision.CardSource.Card != null)
            {
                buttonText = UICardViewFactory.ReplaceTemplates(this._presentation.Decision.CardSource.Card, buttonText, true, true, "FEFE00");
            }
            else
            {
                buttonText = "[FEFE00]" + buttonText + "[-]";
            }
            
            button.Label.text = buttonText;
            // Each button spans 5% to 95% of the container's width.
            button.Sprite.leftAnchor.target = this.ButtonContainer.transform;
            button.Sprite.leftAnchor.relative = 0.05f;
            button.Sprite.rightAnchor.target = this.ButtonContainer.transform;
            button.Sprite.rightAnchor.relative = 0.95f;

            int padding = this.ButtonPadding;
            int height = HeightForItem(buttonText);

            // Top and bottom are both anchored to a single edge: the container's top for the first
            // button, and the previous button's bottom otherwise. The absolute offsets below
            // therefore fix both position and height.
            if (this.buttons.Count == 0)
            {
                button.Sprite.topAnchor.target = this.ButtonContainer.transform;
                button.Sprite.topAnchor.relative = 1f;
                button.Sprite.bottomAnchor.target = this.ButtonContainer.transform;
                button.Sprite.bottomAnchor.relative = 1f;
            }
            else
            {
                Transform targetTransform = this.buttons.Last().transform;
                button.Sprite.topAnchor.target = targetTransform;
                button.Sprite.topAnchor.relative = 0f;
                button.Sprite.bottomAnchor.target = targetTransform;
                button.Sprite.bottomAnchor.relative = 0f;
            }

            // The first extra button after at least two buttons gets double padding; e.g. padding
            // 10 gives a 20 gap. With only one button before it, the gap stays 10.
            if (isExtraButton && this.buttons.Count > 1 && this.extraButtons.Count == 0)
            {
                padding += this.ButtonPadding;
            }
            button.Sprite.topAnchor.absolute = -padding;
            // Example: padding 10 and height 44 put the top 10 and the bottom 54 below the anchor
            // edge.
            button.Sprite.bottomAnchor.absolute = -(padding + height);

            button.Sprite.ResetAndUpdateAnchors();

            button.name = "Button " + this.buttons.Count;
            this.buttons.Add(button);
            if (isExtraButton)
            {
                this.extraButtons.Add(button);
            }

            if (this.ButtonScrollView != null)
            {
                // Lets a drag that starts on a button scroll the list.
                UIDragScrollView dragScroll = buttonObject.AddComponent<UIDragScrollView>();
                dragScroll.scrollView = this.ButtonScrollView;
            }
            return button;
        }

        /// <summary>
        /// Height is the text's character count, clamped to 44..120 in landscape or 66..140 in
        /// portrait; e.g. a 30-character landscape string gives 44, and a 200-character one gives
        /// 120.
        /// </summary>
        private int HeightForItem(string text)
        {
            int minLength = GameConstants.IsPortrait ? 66 : 44;
            int maxLength = GameConstants.IsPortrait ? 140 : 120;
            int length = Math.Max(Math.Min(text.Length, maxLength), minLength);
            return Mathf.CeilToInt(length);
        }
    }
}
