/*
 * Binds one game Card to its on-screen widgets and keeps the HP readout, highlight, dimming,
 * cards-under badge and copy count in step with it. RefreshDisplay is the main entry point: it
 * first lets UICardViewFactory swap in a different prefab, and only refreshes HP, cards under and
 * icons when this instance survives, so callers must keep using the returned view. HP flows from
 * UpdateHPView into SetHP, which either assigns values directly or starts HOTween coroutines that
 * tween the slider and the DisplayedHP property. The label text is the shared HP state that
 * DisplayedHP, ToggleHPDisplay and Update all read back. Drag and drop events are forwarded to
 * handlers found among parent objects.
 */
using Holoville.HOTween;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
using UnityEngine;

namespace Handelabra.Sentinels.View
{
    public class UICardView : MonoBehaviour
    {
        public UILabel TitleLabel;

        public UICardBodyArea CardBodyArea;

        public UICardBodyArea LeftSideCardBodyArea;

        public UICardIconArea CardIconArea;
        
        public UILabel CardAbilityLabel;

        public UILabel KeywordsLabel;

        public UILabel FlavorTextLabel;

        public UILabel FlavorTextReferenceLabel;
        public UILabel FlavorTextWithoutReferenceLabel;

        public UISprite FlavorSprite;

        public UISprite CardImage;

        public UITexture FullCardTexture;
        public UITexture FullCardDeckBackTexture;

        public UIAtlas Atlas;

        public UIWidget resizeWidget;

        public UISprite keywordsBox;

        public UISprite highlightSprite;

        public UISlider HPSlider;

        public UILabel HPLabel;

        public UISprite HPViolatorSprite;

        public UIDepthManagedDragDropItem dragDropItem;

        public UIWidget CardsUnderWidget;

        public UILabel CardsUnderLabel;

        //Connects to highlighterSprite
        public TweenAlpha highlightTween;

        public UIDragScrollView dragScrollView;

        public UISprite TextBoxBackground;

        public UISprite[] NemesisIconSprites;

        public GameObject CardFrontSide;
        public GameObject CardBackSide;

        public UISprite dimSprite;
        public TweenAlpha dimTween;

        /// <summary>
        /// When false, UpdateHPView replaces the numeric label with the definition's HitPointsText
        /// whenever that text is non-empty.
        /// </summary>
        [System.NonSerialized]
        public bool ResolveH = true;
        [System.NonSerialized]
        public bool SpritesLoadedFromResources = true;
        /// <summary>
        /// When false, the cards-under badge stays hidden even if cards lie under this one.
        /// </summary>
        [System.NonSerialized]
        public bool AllowShowCardsUnder = true;

        public UICardLocation NextToCardLocation;

        public UIKeyboardHint KeyboardHint;

        public bool IsSmallCardFlippedPrefab;

        public UIVoteMarker VoteMarker;

        public UILabel MultipleCopyLabel;

        #region Simple accessors

        public bool AllowToggleHPDisplay
        {
            // Reads true only when the violator sprite has a collider that is enabled; the setter
            // switches the collider and the button together and does nothing when no collider
            // exists.
            get { return HPViolatorSprite != null && HPViolatorSprite.GetComponent<Collider>() != null && HPViolatorSprite.GetComponent<Collider>().enabled; }
            set { if (HPViolatorSprite != null && HPViolatorSprite.GetComponent<Collider>() != null) { HPViolatorSprite.GetComponent<Collider>().enabled = value; HPViolatorSprite.GetComponent<UIButton>().enabled = value; } }
        }

        public Card Card
        {
            get { return _card; }
            set { _card = value; }
        }

        /// <summary>
        /// Parsed back from the label, so empty or non-numeric text reads as 0; AnimateHPLabel
        /// tweens this property by name, and each tween step goes through the setter into the
        /// label.
        /// </summary>
        public int DisplayedHP
        {
            get
            {
                int hp;
                int.TryParse(HPLabel.text, out hp);
                return hp;
            }
            set
            {
                HPLabel.text = value.ToString();
            }
        }

        /// <summary>
        /// Set for the lifetime of the matching coroutine, so other code can wait until an HP
        /// animation finishes.
        /// </summary>
        public bool AnimatingHPSlider { get; private set; }
        public bool AnimatingHPLabel { get; private set; }

        #endregion

        #region Unity lifecycle methods

        /// <summary>
        /// Replaces any inspector-assigned drag item with the one on this object, starts the card
        /// unhighlighted, and draws HP without animation, honouring OverrideFlipped.
        /// </summary>
        void Start()
        {
            dragDropItem = GetComponent<UIDepthManagedDragDropItem>();

            if (highlightTween != null)
            {
                highlightTween.enabled = false;
            }

            if (highlightSprite != null)
            {
                highlightSprite.alpha = 0;
            }

            UpdateHPView(false, OverrideFlipped);
        }

        void Update()
        {
            //this is a workaround for some staggering between NGUI versions 2.5.4-> 3.x
            //basically the front side would be disabled for about 50% of cards when highlighting.
            //That's why we always enable it in every frame
            if (CardType == UICardViewFactory.CardType.SmallCard)
            {
                if (CardFrontSide != null && !CardFrontSide.activeSelf)
                {
                    CardFrontSide.SetActive(true);
                }

                int hp;
                if (HPLabel != null && int.TryParse(HPLabel.text, out hp))
                {
                    // Three-digit values get the smaller font, e.g. "100" gives 17 and "99" gives
                    // 24; a label that does not parse keeps its current size.
                    HPLabel.fontSize = hp >= 100 ? 17 : 24;
                }
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// The incapacitation overlay follows the back side, so it appears only when the front is
        /// hidden.
        /// </summary>
        public void ShowFrontSide(bool showFront)
        {
            if (CardFrontSide != null)
                CardFrontSide.SetActive(showFront);
            if (CardBackSide != null)
                CardBackSide.SetActive(!showFront);
            if (IncapOverlayTexture != null)
                IncapOverlayTexture.gameObject.SetActive(!showFront);
        }

        /// <summary>
        /// Needs both Card and UIGameView.Instance set; true when the controller's active turn
        /// taker owns the card.
        /// </summary>
        public bool IsItMyTurn()
        {
            TurnTaker activeTurnTaker = UIGameView.Instance.GameController.ActiveTurnTaker;
            return activeTurnTaker == Card.Owner;
        }

        /// <summary>
        /// Turning off plays the tween forward, rewinds it to its start, disables it and zeroes
        /// alpha so no leftover glow remains; turning on just enables the tween, which animates the
        /// alpha.
        /// </summary>
        public void SetHighlighted(bool highlighted)
        {
            if (highlightSprite != null)
            {
                if (!highlighted)
                {
                    highlightTween.PlayForward();
                    highlightTween.ResetToBeginning();
                    highlightTween.enabled = false;
                    highlightSprite.alpha = 0f;
                }
                else
                {
                    highlightTween.enabled = true;
                }
            }

        }

        /// <summary>
        /// Only tints the highlight: green when approved, white otherwise.
        /// </summary>
        public void SetHighlightApproved(bool approved)
        {
            if (highlightSprite != null)
            {
                if (approved)
                {
                    highlightSprite.color = Color.green;
                }
                else
                {
                    highlightSprite.color = Color.white;
                }
            }
        }

        /// <summary>
        /// The tween is enabled on every call and played forward to dim or backward to undim.
        /// </summary>
        public void SetDimmed(bool dimmed)
        {
            if (dimSprite != null && dimTween != null)
            {
                dimTween.enabled = true;
                if (dimmed)
                {
                    dimTween.PlayForward();
                }
                else
                {
                    dimTween.PlayReverse();
                }
            }
        }

        /// <summary>
        /// When the factory returns a different view, this one is not refreshed, and the caller
        /// gets the replacement.
        /// </summary>
        public UICardView RefreshDisplay(bool animated = false)
        {
            UICardView replacementCardView = UICardViewFactory.ReplaceCardViewPrefabIfNecessary(this);
            if (replacementCardView == this)
            {
                UpdateHPView(animated);
                UpdateCardsUnderAndRepositionContainer();
                if (CardIconArea != null)
                {
                    CardIconArea.UpdateIcons(Card);
                }
            }
            return replacementCardView;
        }

        /// <summary>
        /// Three cases. With overrideFlipped true on an unflipped card that has FlippedHitPoints,
        /// e.g. 30, SetHP(30, 30) shows 30 with a full slider. If the card counts as flipped and is
        /// a hero character, face down, or not flagged to show flipped HP, the label and violator
        /// are hidden. Otherwise current HP, or OverrideHP when set, is shown against the maximum.
        /// </summary>
        public void UpdateHPView(bool animated, bool? overrideFlipped = null)
        {
            if (Card != null && HPLabel != null)
            {
                if (overrideFlipped != null && overrideFlipped.Value && !Card.IsFlipped && Card.Definition.FlippedHitPoints.HasValue)
                {
                    int flippedHitPoints = Card.Definition.FlippedHitPoints.Value;
                    SetHP(flippedHitPoints, flippedHitPoints, animated);
                }
                else if (ShouldConsiderCardFlipped(overrideFlipped) && (Card.IsHeroCharacterCard || Card.IsFaceDownNonCharacter || !Card.Definition.FlippedShowHitPoints))
                {
                    //if it's flipped
                    //and (it's a character card without FlippedShowHitPoints)
                    //or (if it's a non-character card not flagged as FlippedShowHitPoints)
                    //then we hide HP label and return
                    HPLabel.gameObject.SetActive(false);
                    if (HPViolatorSprite != null)
                    {
                        HPViolatorSprite.gameObject.SetActive(false);
                    }
                }
                else
                {
                    HPLabel.gameObject.SetActive(true);
                    int? hitPoints = Card.HitPoints;
                    if (OverrideHP != null)
                    {
                        hitPoints = OverrideHP;
                    }
                    SetHP(hitPoints, Card.MaximumHitPoints, animated);
                }

                if (!ResolveH && !string.IsNullOrEmpty(Card.Definition.HitPointsText))
                {
                    HPLabel.text = Card.Definition.HitPointsText;
                }
            }
        }

        /// <summary>
        /// An explicit override wins over the card's own flipped state.
        /// </summary>
        private bool ShouldConsiderCardFlipped(bool? overrideFlipped = null)
        {
            if (overrideFlipped != null)
            {
                return overrideFlipped.Value;
            }
            else
            {
                return Card.IsFlipped;
            }
        }

        /// <summary>
        /// Both values are needed to draw anything. The slider ratio clamps HP at 0 first, e.g. 15
        /// of 20 gives 0.75 and -3 of 20 gives 0, and KeepHPSliderAtMax forces 1. Animated label
        /// changes start from the HP currently displayed. If either value is null, the label is
        /// cleared, and the violator shows only while hp is non-null.
        /// </summary>
        public void SetHP(int? hp, int? maxHP, bool animated)
        {
            if (hp != null && maxHP != null)
            {
                if (HPSlider != null)
                {
                    float oldValue = HPSlider.value;
                    float newValue = Mathf.Max(hp.Value, 0) / ((float)maxHP.Value);
                    if (KeepHPSliderAtMax) newValue = 1.0f;
                    if (animated)
                    {
                        StartCoroutine(AnimateHPSlider(oldValue, newValue));
                    }
                    else
                    {
                        HPSlider.value = newValue;
                    }
                }
                if (HPLabel != null)
                {
                    if (animated)
                    {
                        StartCoroutine(AnimateHPLabel(DisplayedHP, hp.Value));
                    }
                    else
                    {
                        HPLabel.text = hp.ToString();
                    }
                }
            }
            else if (HPLabel != null)
            {
                HPLabel.text = null;
            }

            if (HPViolatorSprite != null)
            {
                HPViolatorSprite.gameObject.SetActive(hp != null);
            }
        }

        /// <summary>
        /// The duration scales with the fraction of the bar moved: going from 1.0 to 0.5 takes 0.5
        /// / ChangeHPAnimationFractionPerSecond seconds. The flag clears only after the tween
        /// completes.
        /// </summary>
        IEnumerator AnimateHPSlider(float oldValue, float newValue)
        {
            AnimatingHPSlider = true;

            TweenParms parms = new TweenParms().Prop("value", newValue).Ease(EaseType.EaseInOutQuad);

            float difference = Math.Abs(oldValue - newValue);
            float duration = difference / GameConstants.ChangeHPAnimationFractionPerSecond;
            yield return StartCoroutine(HOTween.To(HPSlider, duration, parms).WaitForCompletion());

            AnimatingHPSlider = false;
        }

        /// <summary>
        /// The change is measured relative to the new value and capped at 1, e.g. 20 to 15 gives
        /// 5/15 ≈ 0.33 of the full duration. Dropping to 0 divides by zero into infinity, which the
        /// cap turns into the full duration.
        /// </summary>
        IEnumerator AnimateHPLabel(int oldValue, int newValue)
        {
            AnimatingHPLabel = true;

            TweenParms parms = new TweenParms().Prop("DisplayedHP", newValue).PixelPerfect().Ease(EaseType.Linear);

            int change = Math.Abs(oldValue - newValue);
            float relativeChange = Mathf.Min(1.0f, (float)change / (float)newValue);
            float duration = relativeChange / GameConstants.ChangeHPAnimationFractionPerSecond;
            yield return StartCoroutine(HOTween.To(this, duration, parms).WaitForCompletion());

            AnimatingHPLabel = false;
        }

        /// <summary>
        /// The badge count is refreshed first, so the containing location lays out again after the
        /// badge may have appeared or disappeared.
        /// </summary>
        public void UpdateCardsUnderAndRepositionContainer()
        {
            UpdateCardsUnder();

            if (Location != null) Location.RepositionContainer();
        }

        /// <summary>
        /// Shows the number of cards in the card's under location; a count of zero, or
        /// AllowShowCardsUnder being false, hides the badge.
        /// </summary>
        public void UpdateCardsUnder()
        {
            if (CardsUnderWidget != null && CardsUnderLabel != null && Card != null)
            {
                int numCardsUnder = Card.UnderLocation.Cards.Count();
                if (numCardsUnder > 0 && AllowShowCardsUnder)
                {
                    CardsUnderWidget.gameObject.SetActive(true);
                    CardsUnderLabel.text = numCardsUnder.ToString();
                }
                else
                {
                    CardsUnderWidget.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Flags both the parent hierarchy and this object's widget so NGUI rebuilds their
        /// geometry.
        /// </summary>
        public void MarkAsChanged()
        {
            NGUITools.MarkParentAsChanged(gameObject);

            var widget = GetComponent<UIWidget>();
            if (widget != null)
            {
                widget.MarkAsChanged();
                widget.SetDirty();
            }
        }

        /// <summary>
        /// The parameter is the dragged object; the search starts from this card's own object. A
        /// game-setup handler above the card takes precedence over a card-location handler, and if
        /// neither exists the drop is ignored.
        /// </summary>
        public void OnDrop(GameObject gameObject)
        {
            GameSetupDropHandler gameSetupDropHandler = NGUITools.FindInParents<GameSetupDropHandler>(this.gameObject);
            if (gameSetupDropHandler != null)
            {
                gameSetupDropHandler.OnDrop(gameObject);
            }
            else
            {
                UICardLocationDropHandler dropHandler = NGUITools.FindInParents<UICardLocationDropHandler>(this.gameObject);
                if (dropHandler != null)
                {
                    dropHandler.OnDrop(gameObject);
                }
            }
        }

        /// <summary>
        /// Only card-location handlers receive drag-over; game-setup handlers are not consulted
        /// here.
        /// </summary>
        public void OnDragOver(GameObject gameObject)
        {
            UICardLocationDropHandler dropHandler = NGUITools.FindInParents<UICardLocationDropHandler>(this.gameObject);
            if (dropHandler != null)
            {
                dropHandler.OnDragOver(gameObject);
            }
        }

        public void OnDragOut(GameObject gameObject)
        {
            UICardLocationDropHandler dropHandler = NGUITools.FindInParents<UICardLocationDropHandler>(this.gameObject);
            if (dropHandler != null)
            {
                dropHandler.OnDragOut(gameObject);
            }
        }

        /// <summary>
        /// Flips the label between current and maximum HP. With 12 of 20 shown as "12", the match
        /// switches it to "20"; the next call sees 20 ≠ 12 and restores "12". Null HP compares as
        /// 0, and a non-numeric label makes this a no-op.
        /// </summary>
        public void ToggleHPDisplay()
        {
            int displayedHitPoints;
            if (HPViolatorSprite != null && HPLabel != null && int.TryParse(HPLabel.text, out displayedHitPoints))
            {
                int? hitPoints = Card.HitPoints;
                if (OverrideHP != null)
                {
                    hitPoints = OverrideHP;
                }

                if (displayedHitPoints == (hitPoints ?? 0))
                {
                    HPLabel.text = Card.MaximumHitPoints.ToString();
                }
                else
                {
                    HPLabel.text = hitPoints.ToString();
                }
            }
        }

        /// <summary>
        /// GetComponentInParent also checks this object itself before walking up its ancestors.
        /// </summary>
        public UIWidgetContainer FindWidgetContainer()
        {
            return gameObject.GetComponentInParent<UIWidgetContainer>();
        }

        /// <summary>
        /// The card turns 90° about z while the label turns -90° so its text stays upright, and
        /// later SetHP calls keep the slider full.
        /// </summary>
        public void ApplyRotation()
        {
            transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 90f));
            if (HPLabel != null)
            {
                HPLabel.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, -90f));
                KeepHPSliderAtMax = true;
            }
        }

        [System.NonSerialized]
        private int _extraCopyCount;
        [System.NonSerialized]
        private Card _card;

        /// <summary>
        /// The label shows the total number of copies, so the first call sets the count to 1 and
        /// displays "2".
        /// </summary>
        public void ShowExtraCopy()
        {
            if (MultipleCopyLabel != null)
            {
                _extraCopyCount++;
                MultipleCopyLabel.text = (_extraCopyCount + 1).ToString();
                MultipleCopyLabel.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Resets only when the label exists, matching ShowExtraCopy, which counts only when it
        /// exists.
        /// </summary>
        public void HideExtraCopies()
        {
            if (MultipleCopyLabel != null)
            {
                MultipleCopyLabel.gameObject.SetActive(false);
                _extraCopyCount = 0;
            }
        }

        public UILabel FooterTitleLabel;

        public UILabel FooterBodyLabel;

        public UICardLocation BelowCardLocation;

        public UISprite[] TitleIconSprites;

        /// <summary>
        /// Set from outside; UpdateCardsUnderAndRepositionContainer asks it to reposition its
        /// container.
        /// </summary>
        [System.NonSerialized]
        public UICardLocation Location;

        /// <summary>
        /// Update applies its per-frame front-side and font-size handling only to SmallCard views.
        /// </summary>
        [System.NonSerialized]
        public UICardViewFactory.CardType CardType;

        /// <summary>
        /// Set by ApplyRotation and read by SetHP, where it pins the slider at 1.
        /// </summary>
        [System.NonSerialized]
        public bool KeepHPSliderAtMax;

        public UISprite CharacterCutoutSprite;

        public UISprite GameSetupUnavailableSprite;

        public UISprite MagicNumber;

        [System.NonSerialized]
        public bool IsWideCard;

        /// <summary>
        /// When set, replaces Card.HitPoints in UpdateHPView and ToggleHPDisplay.
        /// </summary>
        [System.NonSerialized]
        public int? OverrideHP;

        /// <summary>
        /// Passed as the flip override to UpdateHPView when Start runs.
        /// </summary>
        [System.NonSerialized]
        public bool? OverrideFlipped;

        public bool IsBeingDestroyed;

        /// <summary>
        /// Toggled by ShowFrontSide so it is visible only while the front side is hidden.
        /// </summary>
        public UITexture IncapOverlayTexture;

        public UILabel RedownloadNoticeLabel;

        public UITexture TeamVillainRightSideTexture;
        #endregion
    }
}
