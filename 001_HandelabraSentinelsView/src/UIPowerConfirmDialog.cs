/*
 * Pops up a list of powers or abilities for one card, anchored above that card view, and turns
 * each entry into a decision answer. ShowPowersOrAbilities toggles: tapping the shown card again
 * closes the dialog, while tapping another card rebuilds the list. It raises the panel above the
 * card's panel, gathers the card's distinct choices from a use-power or activate-ability decision,
 * sizes and anchors the box and nudges it back on screen, then builds buttons with AddItem.
 * AddItem stacks each button under the last one in the shared buttons list, so Clear must run
 * before a rebuild.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Handelabra.Sentinels.View
{
    public class UIPowerConfirmDialog : MonoBehaviour
    {
        /// <summary>
        /// Gap in pixels around and between buttons, used both in button anchors and in the box
        /// height.
        /// </summary>
        private static int BorderWidth = 4;

        // Backing bounding box for the dialog
        public UIWidget box;

        // What the new buttons are cloned from
        public Transform buttonPrefab;

        // When showing the dialog, the widgets are anchored to this card view
        [System.NonSerialized]
        private UICardView _associatedCardView;

        // The depth of the panel before we started to modify it
        [System.NonSerialized]
        private int? _originalDepth;

        // The buttons for each shown power or ability. Filled in by AddItem
        [System.NonSerialized]
        private List<GameObject> buttons = new List<GameObject>();

        public void Clear()
        {
            foreach (GameObject go in buttons)
            {
                Destroy(go);
            }

            buttons.Clear();

            _associatedCardView = null;
        }

        public void ShowPowersOrAbilities(UIDecisionAnswer answer)
        {
            UIPanel panel = this.GetComponent<UIPanel>();

            // Depth is restored to the first value seen before any raise, so repeated shows don't
            // keep adding 10.
            if (_originalDepth != null)
            {
                panel.depth = _originalDepth.Value;
            }
            else
            {
                _originalDepth = panel.depth;
            }

            UIPanel parentPanel = NGUITools.FindInParents<UIPanel>(answer.transform);

            // Places this panel 10 above the answer's panel when it isn't already above it, e.g.
            // parent depth 5 and own depth 3 gives 15.
            if (parentPanel != null && panel.depth <= parentPanel.depth)
            {
                panel.depth = parentPanel.depth + 10;
            }

            UICardView cardView = answer.GetComponent<UICardView>();

            UIDecisionPresentation decisionPresentation = answer.DecisionPresentation;

            // Choices are listed even when not allowed; allow only decides whether their buttons
            // work.
            bool allow = decisionPresentation.RestrictedCardChoices == null
                         || decisionPresentation.RestrictedCardChoices.Contains(cardView.Card);

            // In a tutorial with an interaction hint, an allowed dialog can't be closed by tapping
            // the card again.
            bool inTutorialRestrictionMode = allow
                    && UIGameView.Instance.IsTutorialMode
                    && decisionPresentation.TutorialInteractionHint != TutorialInteractionHint.None;

            // A second tap on the shown card closes the dialog, unless tutorial restriction mode
            // is on.
            if (cardView == _associatedCardView && this.gameObject.activeSelf)
            {
                if (!inTutorialRestrictionMode)
                {
                    Clear();
                    this.gameObject.SetActive(false);

                    if (UIGameView.Instance.IsTutorialMode)
                    {
                        UIGameView.Instance.RemoveTutorialHintArrow();
                    }
                }
            }
            else
            {
                EffectsHelper.PlaySelectEffect();

                this.gameObject.SetActive(true);
                // Clear resets the associated card view, so it must run before the new card view
                // is stored.
                Clear();

                _associatedCardView = cardView;

                IDecision decision = null;
                IEnumerable<IChoosableText> choosables = null;

                // Only choices from the tapped card are kept; for powers the card is matched
                // without replacements when the controller has one.
                if (decisionPresentation.Decision is UsePowerDecision)
                {
                    decision = decisionPresentation.Decision as UsePowerDecision;
                    choosables = ((UsePowerDecision)decision).Choices
                        .Where((Power p) => (p.CardController.CardWithoutReplacements ?? p.CardController.Card) == cardView.Card)
                        .Cast<IChoosableText>();
                }
                else if (decisionPresentation.Decision is ActivateAbilityDecision)
                {
                    decision = decisionPresentation.Decision as ActivateAbilityDecision;
                    choosables = ((ActivateAbilityDecision)decision).Choices
                        .Where((ActivatableAbility p) => p.CardController.Card == cardView.Card)
                        .Cast<IChoosableText>();
                }

                // Entries that ChoosableComparer treats as equal are listed only once.
                choosables = choosables.Distinct(new ChoosableComparer());

                // Height is 15 plus each entry's height plus one border per entry, e.g. two
                // landscape entries of 44 give 15 + 88 + 8 = 111.
                int listHeight = 15 + choosables.Sum((IChoosableText p) => this.HeightForChoosable(p)) + BorderWidth * choosables.Count<IChoosableText>();

                // The box bottom sits 10 above the card's top and its top listHeight above it; in
                // landscape the sides run from half a card width left of the card to 0.6 of a
                // width right of it.
                box.bottomAnchor.target = cardView.transform;
                box.bottomAnchor.relative = 1f;
                box.bottomAnchor.absolute = 10;

                box.leftAnchor.target = cardView.transform;
                box.leftAnchor.relative = GameConstants.IsPortrait ? -0.6f : -0.5f;
                box.leftAnchor.absolute = 0;

                box.rightAnchor.target = cardView.transform;
                box.rightAnchor.relative = GameConstants.IsPortrait ? 1.5f : 1.6f;
                box.rightAnchor.absolute = 0;

                box.topAnchor.target = cardView.transform;
                box.topAnchor.relative = 1f;
                box.topAnchor.absolute = listHeight;

                box.ResetAndUpdateAnchors();

                // Measures the laid-out box in world space to check whether it leaves the screen.
                Bounds b = NGUIMath.CalculateAbsoluteWidgetBounds(box.transform);

                Camera cam = NGUITools.FindCameraForLayer(box.gameObject.layer);

                Vector3 midTop = cam.WorldToScreenPoint(b.min);

                float pixelScale = UIRoot.GetPixelSizeAdjustment(box.gameObject);

                // Off the left edge, both sides shift right by the overflow plus 10, scaled to UI
                // units, e.g. x of -30 with scale 1 gives an offset of 40.
                if (midTop.x < 0)
                {
                    int offset = Mathf.CeilToInt((-midTop.x + 10) * pixelScale);

                    box.leftAnchor.absolute = offset;
                    box.rightAnchor.absolute = offset;
                    box.ResetAndUpdateAnchors();
                }
                else if (midTop.x > Screen.width)
                {
                    // Past the right edge the offset is negative, moving the box left in the same
                    // way.
                    int offset = Mathf.CeilToInt((Screen.width - midTop.x - 10) * pixelScale);

                    box.leftAnchor.absolute = offset;
                    box.rightAnchor.absolute = offset;
                    box.ResetAndUpdateAnchors();
                }

                // If the top runs off the screen, the box is anchored from the card's bottom
                // instead: top 40 and bottom 50 - listHeight, keeping its listHeight - 10 height
                // but covering the card.
                if (cam.WorldToScreenPoint(b.max).y > Screen.height)
                {
                    box.topAnchor.relative = 0f;
                    box.topAnchor.absolute = 40;

                    box.bottomAnchor.relative = 0f;
                    box.bottomAnchor.absolute = 50 - listHeight;
                }

                // Hero character cards list their choices in reverse order.
                if (cardView.Card.IsHeroCharacterCard)
                {
                    choosables = choosables.Reverse();
                }

                foreach (IChoosableText power in choosables)
                {
                    GameObject button = this.AddItem(power);

                    if (allow)
                    {
                        UIPowerConfirmButton powerConfirmButton = button.GetComponent<UIPowerConfirmButton>();

                        // For a power that needs extra confirmation, the answer goes on the
                        // second-stage button, not the main one.
                        if (power.RequireExtraConfirmation)
                        {
                            button = powerConfirmButton.ExtraConfirmButton.gameObject;
                        }

                        UIDecisionAnswer decisionAnswer = button.AddComponent<UIDecisionAnswer>();
                        decisionAnswer.DecisionPresentation = answer.DecisionPresentation;
                        decisionAnswer.AllowClick = true;

                        // AnswerIndex is the position in the decision's full choice list, not in
                        // the filtered list.
                        if (decision is UsePowerDecision)
                        {
                            decisionAnswer.AnswerIndex = ((UsePowerDecision)decision).Choices.IndexOf((Power)power).Value;
                        }
                        else if (decision is ActivateAbilityDecision)
                        {
                            decisionAnswer.AnswerIndex = ((ActivateAbilityDecision)decision).Choices.IndexOf((ActivatableAbility)power).Value;
                        }

                        decisionAnswer.SupportDoubleClick = false;
                        decisionAnswer.IsConfirmation = true;
                    }
                    else
                    {
                        // Choices on a card that isn't allowed are still listed, but their buttons
                        // are disabled.
                        UIButton uibutton = button.GetComponent<UIButton>();
                        uibutton.isEnabled = false;
                    }
                }

                if (inTutorialRestrictionMode)
                {
                    // The tutorial hint arrow points at the box.
                    UIGameView.Instance.ShowTutorialHintArrow(box.gameObject, decisionPresentation, TutorialInteractionHint.SingleClick);
                }
            }
        }

        private int HeightForChoosable(IChoosableText choosable)
        {
            float minHeight = GameConstants.IsPortrait ? 66 : 44;
            float maxHeight = GameConstants.IsPortrait ? 100 : 80;

            // Height is the description's character count clamped to 44–80 in landscape or 66–100
            // in portrait, e.g. a 120-character text in landscape gives 80.
            return Mathf.CeilToInt(Mathf.Clamp(choosable.Description.Length, minHeight, maxHeight));
        }

        private GameObject AddItem(IChoosableText choosable)
        {
            Transform transformButton = Object.Instantiate(this.buttonPrefab);
            GameObject goButton = transformButton.gameObject;

            transformButton.parent = box.transform;

            NGUITools.MarkParentAsChanged(goButton);

            // Scale is reset to 1 after reparenting under the box, which keeps the old world
            // scale.
            transformButton.localScale = Vector3.one;

            UILabel uiLabel = goButton.GetComponentInChildren<UILabel>();

            if (uiLabel != null)
            {
                // Templates in the label are filled from the card without replacements when there
                // is one.
                uiLabel.text = UICardViewFactory.ReplaceTemplates(choosable.CardController.CardWithoutReplacements ?? choosable.CardController.Card, choosable.Description, true);
            }

            int height = HeightForChoosable(choosable);

            UISprite uiSprite = goButton.GetComponent<UISprite>();

            if (uiSprite != null)
            {
                uiSprite.height = height;
                uiSprite.leftAnchor.target = this.box.transform;
                uiSprite.leftAnchor.relative = 0f;
                uiSprite.leftAnchor.absolute = BorderWidth;
                uiSprite.rightAnchor.target = this.box.transform;
                uiSprite.rightAnchor.relative = 1f;
                uiSprite.rightAnchor.absolute = -BorderWidth;

                // The first button hangs from the top of the box; later ones hang from the
                // previous button's bottom, forming a stack with BorderWidth gaps.
                if (this.buttons.Count == 0)
                {
                    uiSprite.topAnchor.target = this.box.transform;
                    uiSprite.topAnchor.relative = 1f;
                    uiSprite.topAnchor.absolute = -BorderWidth;
                    uiSprite.bottomAnchor.target = this.box.transform;
                    uiSprite.bottomAnchor.relative = 1f;
                }
                else
                {
                    Transform lastButton = this.buttons.Last<GameObject>().transform;
                    uiSprite.topAnchor.target = lastButton.transform;
                    uiSprite.topAnchor.relative = 0f;
                    uiSprite.topAnchor.absolute = -BorderWidth;
                    uiSprite.bottomAnchor.target = lastButton.transform;
                    uiSprite.bottomAnchor.relative = 0f;
                }

                // The bottom sits height below the top anchor point, so the sprite is height tall
                // with a BorderWidth gap above it.
                uiSprite.bottomAnchor.absolute = -(BorderWidth + height);
                uiSprite.ResetAndUpdateAnchors();
            }

            this.buttons.Add(goButton);
            return goButton;
        }
    }
}
