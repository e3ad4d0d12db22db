/*
 * Drives one deck card on the game setup screen: which variant and foil art it shows, whether it
 * can be dragged, tapped or varied, and the arrows shown while it is moved. Update runs every
 * frame to re-check interactivity against the multiplayer room state and to resync the difficulty
 * indicator for villain team cards. Variant changes go through ShowVariant, which swaps the card
 * on the UICardView and re-picks the atlas, and listeners hear of them through the Notify methods.
 * Taps are delayed, then open info, show the full card, or toggle the card between the available
 * and selection areas through SourceArea.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using UnityEngine;

namespace Handelabra.Sentinels.View
{
    public class GameSetupCardView : MonoBehaviour
    {
        #region Event Types

        /// <summary>
        /// Handlers receive the view raising the event and the card it concerns; for the Notify
        /// methods this defaults to the card currently shown.
        /// </summary>
        public delegate void VariantChangedHandler(GameSetupCardView gameSetupCardView, Card card);

        #endregion

        #region Events

        public event VariantChangedHandler OnVariantChanged;
        public event VariantChangedHandler OnFoilChanged;
        public event VariantChangedHandler OnDifficultyChanged;

        #endregion

        #region Private or Protected Fields

        /// <summary>
        /// Cached in Start, or earlier by ConfigurePlayerMakerWithHeroIdentifier if that runs
        /// first; Update reads it each frame, so the component must exist on the same object.
        /// </summary>
        private UIDepthManagedDragDropItem _dragDropItem;

        #endregion

        #region Public Variables
        
        // The variants button.
        public UIButton VariantsButton;
        // The variants banner sprite.
        public UISprite VariantsBannerSprite;

        // The available decks area of the card is in.
        public AvailableDecksArea SourceArea;

        // The arrow prefab
        public GameObject ArrowPrefab;
        // The player marker prefab
        public GameObject PlayerMarkerPrefab;
        /// <summary>
        /// Created on the first ConfigurePlayerMakerWithHeroIdentifier call inside a multiplayer
        /// room and reused afterwards.
        /// </summary>
        [NonSerialized]
        private UIPlayerMarker PlayerMarker;
        public UIWidget PlayerMarkerContainer;

        // Handles the card's UI elements.
        public UICardView UICardView;

        // The label for the currently chosen variant on promo cards.
        public UILabel VariantNameLabel;

        /// The atlas to use for full size artwork for hero decks.
        public UIAtlasList HeroAtlases;
        public UIAtlasList HeroFoilAtlases;

        /// The atlas to use for full size artwork for villain decks.
        public UIAtlas VillainsAtlas;

        /// The atlas to use for full size artwork for environment decks.
        public UIAtlas EnvironmentsAtlas;

        public UISprite ExpansionSprite;
        public UISprite ExpansionArrowSprite;


        #endregion

        #region Private Variables

        /// <summary>
        /// Assigned from outside; ShowNextVariant and ShowVariant(string, ...) pick cards from it,
        /// so it must be set and non-empty before they run.
        /// </summary>
        [NonSerialized]
        public IEnumerable<Card> Variants;

        [NonSerialized]
        private GameObject _leftArrow;
        [NonSerialized]
        private GameObject _rightArrow;
        [NonSerialized]
        private GameObject _upArrow;

        /// <summary>
        /// Set only through TurnOnMoveMode and TurnOffMoveMode; arrows are shown only while it is
        /// true.
        /// </summary>
        public bool IsInMoveMode { get; private set; }
        
        public bool IsInSelectionArea
        {
            get
            {
                // Matches only direct children of the selection grid, so a card counts as selected
                // exactly when it is parented there.
                return SourceArea.SelectionArea.Grid.GetChildList().Contains(transform);
            }
        }

        public bool IsInAvailableArea
        {
            get
            {
                return SourceArea.Table.GetChildList().Contains(transform);
            }
        }

        public GameSetupDifficultyIndicator DifficultyIndicator;

        #endregion

        #region Startup

        /// <summary>
        /// Choose the atlas to get full artwork from.
        /// </summary>
        public void ChooseAtlas()
        {
            Card card = UICardView.Card;
            // Heroes pick between foil and normal atlas lists by sprite name, while villain and
            // environment art each come from a single atlas.
            if (card.Owner.IsHero)
            {
                // Foil art needs both a foil card and the global foil setting; otherwise the
                // normal atlas list is searched.
                bool useFoil = card.IsFoilVersion && GameConstants.ShouldUseFoilEffect();
                UIAtlasList atlases = useFoil ? HeroFoilAtlases : HeroAtlases;
                string foilCardName = UICardView.CardImage.spriteName;
                // Keeps the sprite name's suffix in step with the card. For example, a non-foil
                // card showing "XFoil" becomes "X", and a foil card showing "X" becomes "XFoil".
                if (!card.IsFoilVersion)
                {
                    if (foilCardName.Contains("Foil"))
                    {
                        foilCardName = foilCardName.Replace("Foil", String.Empty);
                    }
                }
                else
                {
                    if (!foilCardName.Contains("Foil"))
                    {
                        foilCardName += "Foil";
                    }
                }
                UICardView.CardImage.SetSpriteName(foilCardName, atlases, useFoil);
            }
            else if (card.Owner.IsVillain)
            {
                UICardView.CardImage.atlas = VillainsAtlas;
            }
            else if (card.Owner.IsEnvironment)
            {
                UICardView.CardImage.atlas = EnvironmentsAtlas;
            }

            // The title text appears only when no sprite was found in the atlas, so a card without
            // art still shows its name.
            UICardView.TitleLabel.gameObject.SetActive(UICardView.CardImage.GetAtlasSprite() == null);
        }

        #endregion

        #region Update

        private void Start()
        {
            _dragDropItem = GetComponent<UIDepthManagedDragDropItem>();
        }

        private void Update()
        {
            //enable and disable variant or foil changing contextually
            bool variantOrFoilChanging = CanChangeVariantOrFoil();
            // In a fixed multiplayer scenario the variants button is hidden outright, not just
            // disabled.
            if (MultiplayerManager.IsInRoom && MultiplayerManager.IsFixedScenario)
            {
                variantOrFoilChanging = false;
                VariantsButton.gameObject.SetActive(false);
            }
            // Drag permission is recomputed every frame because ready state and room role can
            // change at any time.
            _dragDropItem.interactable = CanMoveGameSetupCardView(this.gameObject);
            VariantsButton.isEnabled = variantOrFoilChanging;

            bool advanced = false;
            bool challenge = false;
            // Only villain team cards read difficulty from the shared game data; other cards pass
            // false for both flags.
            if (UICardView.Card.IsVillainTeam)
            {
                NewGameDataContainer container = NewGameDataContainer.Instance;
                string identifier = UICardView.Card.ParentDeck.Identifier;
                advanced = container.IsVillainAdvanced(identifier);
                challenge = container.IsVillainChallenge(identifier);
            }

            // Refreshes the individual difficulty indicator if toggled
            if (DifficultyIndicator != null)
            {
                // The indicator is re-enabled and redrawn only when it is inactive or its flags
                // differ, so an unchanged state costs nothing per frame.
                if (!DifficultyIndicator.isActiveAndEnabled || DifficultyIndicator.advanced != advanced || DifficultyIndicator.challenge != challenge)
                {
                    DifficultyIndicator.gameObject.SetActive(true);
                    DifficultyIndicator.UpdateDifficultyIndicator(advanced, challenge);
                }
            }
        }

        #endregion

        #region Multiplayer or Foil Check

        /// <summary>
        /// Outside a room, changing is always allowed. In a room, a hero card can be changed only
        /// by its controlling player while not ready, or freely if no player controls it. A villain
        /// card can be changed only by the room master while not ready, and any other card stays
        /// changeable.
        /// </summary>
        public bool CanChangeVariantOrFoil()
        {
            bool changingEnabled = true;
            if (MultiplayerManager.IsInRoom)
            {
                UICardView cardView = UICardView;

                if (cardView.Card != null)
                {
                    if (cardView.Card.Owner.IsHero)
                    {
                        ExitGames.Client.Photon.LoadBalancing.Player player = MultiplayerManager.PlayerControllingHero(cardView.Card.ParentDeck.Identifier);
                        if (player != null)
                        {
                            changingEnabled = player.IsLocal && !MultiplayerManager.IsLocalPlayerReady;
                        }
                    }
                    else if (cardView.Card.Owner.IsVillain)
                    {
                        changingEnabled = MultiplayerManager.IsRoomMaster && !MultiplayerManager.IsLocalPlayerReady;
                    }
                }
            }

            return changingEnabled;
        }

        #endregion

        #region Player Markers

        /// <summary>
        /// Does nothing outside a multiplayer room; the marker is built on the first call and only
        /// reconfigured after that.
        /// </summary>
        public void ConfigurePlayerMakerWithHeroIdentifier(string heroIdentifier)
        {
            if (MultiplayerManager.IsInRoom)
            {
                if (PlayerMarker == null)
                {
                    PlayerMarker = NGUITools.AddChild(PlayerMarkerContainer.gameObject, this.PlayerMarkerPrefab).GetComponent<UIPlayerMarker>();
                    // Lets drops that land on the marker reach the card's drop handler instead of
                    // stopping at the marker.
                    PlayerMarker.gameObject.AddComponent<GameSetupDropForwarder>();

                    // Every depth unit in the marker, inactive ones included, is tied to this
                    // card's drag item so the marker layers with the card while it is dragged.
                    UIWidgetRelativeDepthUnit[] widgets = PlayerMarker.GetComponentsInChildren<UIWidgetRelativeDepthUnit>(true);
                    // This can run before Start has cached the drag item.
                    if (_dragDropItem == null)
                    {
                        _dragDropItem = GetComponent<UIDepthManagedDragDropItem>();
                    }
                    foreach (UIWidgetRelativeDepthUnit widget in widgets)
                    {
                        widget.depthItem = _dragDropItem;
                    }
                }
                PlayerMarker.ConfigureWithHeroIdentifier(heroIdentifier);
            }
        }

        public void UpdatePlayerMarker()
        {
            if (MultiplayerManager.IsInRoom && PlayerMarker != null)
            {
                PlayerMarker.UpdatePlayer();
            }
        }

        #endregion

        #region Single Click Action

        /// <summary>
        /// Handles a single tap/click on the card after a short delay.
        /// </summary>
        public void OnClick()
        {
            // An NGUI touch ID of -1 is the left mouse button, so other mouse buttons are ignored,
            // while any touch under the touch scheme is accepted.
            if (UICamera.currentTouchID == -1 || UICamera.currentScheme == UICamera.ControlScheme.Touch)
            {
                StartCoroutine("SingleClick");
            }
        }

        IEnumerator SingleClick()
        {
            // Pause for the double click delay.
            yield return new WaitForSeconds(GameConstants.SingleClickDelay);

            // A locked promo opens its info panel, an unplayable deck shows the enlarged card, and
            // only a playable, movable card changes area; fixed scenarios treat promos as usable.
            bool card_can_not_be_used = UICardView.Card.IsPromoCard && !PromoHelper.IsPromoUnlocked(UICardView.Card, true) && !MultiplayerManager.IsFixedScenario;
            if (card_can_not_be_used)
            {
                //Switch to variant info screen.
                SourceArea.VariantInfoPanel.ShowForVariant(UICardView.Card);
            }
            else if (!DLCHelper.IsDeckPlayable(UICardView.Card.ParentDeck.Identifier))
            {
                //show large version of card
                UIShowFullCard showFullCard = GetComponent<UIShowFullCard>();
                showFullCard.ShowFullCard();
            }
            else
            {
                bool canMoveGameSetupCardView = CanMoveGameSetupCardView(this.gameObject);
                if (canMoveGameSetupCardView)
                {
                    ToggleLocation();
                }
            }
        }

        public void ToggleLocation()
        {
            // The source area decides the destination, moving the card between its table and the
            // selection grid.
            SourceArea.ToggleSelectedItem(transform);
        }
        #endregion

        #region Player / Villain Variants

        /// <summary>
        /// Show the next variant in this deck in my card view.
        /// </summary>
        public void VariantsClicked()
        {
            Analytics.LogSetupGameVariantsTapped(UICardView.Card.ParentDeck.Identifier);

            ShowNextVariant();
        }
        
        public void ShowNextVariant()
        {
            // Wraps to the first variant after the last: with three variants and the current card
            // at index 2, the next index 3 becomes 0.
            int? nextIndex = Variants.IndexOf(UICardView.Card) + 1;
            if (nextIndex >= Variants.Count())
            {
                nextIndex = 0;
            }
            Card card = Variants.ElementAt(nextIndex.Value);
            ShowVariant(card);
            NotifyVariantChanged(card);
        }

        /// <summary>
        /// Does nothing when no listener is attached; a null card means the one currently shown.
        /// </summary>
        public void NotifyVariantChanged(Card card = null)
        {
            if (OnVariantChanged != null)
            {
                if (card == null)
                {
                    card = UICardView.Card;
                }
                OnVariantChanged(this, card);
            }
        }

        public void NotifyFoilChanged(Card card = null)
        {
            if (OnFoilChanged != null)
            {
                if (card == null)
                {
                    card = UICardView.Card;
                }
                OnFoilChanged(this, card);
            }
        }

        public void NotifyDifficultyChanged()
        {
            if (OnDifficultyChanged != null)
            {
                OnDifficultyChanged(this, UICardView.Card);
            }
        }

        public void ShowVariant(Card card, bool forceUpdate = false)
        {
            UICardView cardView = UICardView;
            // Skips all work when the same card is already shown, unless forceUpdate is set.
            // Callers pass forceUpdate after changing properties such as IsFoilVersion on the same
            // card object.
            if (cardView.Card != card || forceUpdate)
            {
                cardView.Card = card;
                // Environment cards keep their current image and atlas; only hero and villain art
                // is refreshed.
                if (!card.IsEnvironment)
                {
                    UICardViewFactory.UpdateImageForCardView(cardView);
                    ChooseAtlas();
                }
                
                UIShowFullCard showFullCard = GetComponent<UIShowFullCard>();
                // Re-enabled for every shown card so that a previously shown locked promo does not
                // leave the full view disabled.
                showFullCard.enabled = true;

                bool card_can_not_be_used = card.IsPromoCard && !PromoHelper.IsPromoUnlocked(card, true) && !MultiplayerManager.IsFixedScenario;
                if (card_can_not_be_used)
                {
                    // A locked promo shows a placeholder sprite tinted with the card's background
                    // color, blocks the full view and names the variant in the label.
                    cardView.CardImage.spriteName = "LockedPromoCard";
                    cardView.CardImage.color = HexColor.HexToRGB(card.BackgroundColor);
                    showFullCard.enabled = false;
                    VariantNameLabel.text = card.Title;
                }
                else
                {
                    cardView.CardImage.color = Color.white;
                    VariantNameLabel.text = null;
                }
            }
        }

        public void ShowVariant(string promoIdentifier, HashSet<string> foilIdentifiers = null)
        {
            // An unknown promo identifier falls back to the first variant with a warning.
            Card card = Variants.FirstOrDefault(c => c.Definition.PromoIdentifier == promoIdentifier);
            if (card == null)
            {
                Debug.LogWarning("Unable to show variant: " + promoIdentifier);
                card = Variants.First();
            }

            // Sets the flag on the Card object itself; a null set means not foil.
            card.IsFoilVersion = foilIdentifiers != null
                && foilIdentifiers.Contains(card.PromoIdentifierOrIdentifier);

            ShowVariant(card, true);
        }

        public void RefreshVariant()
        {
            ShowVariant(UICardView.Card, true);
        }
        #endregion

        #region Move Arrows

        public void TurnOnMoveMode()
        {
            IsInMoveMode = true;

            UpdateArrows();
        }

        public void TurnOffMoveMode()
        {
            IsInMoveMode = false;
            UpdateArrows();
        }

        public void HideArrows()
        {
            if (_upArrow != null)
            {
                _upArrow.SetActive(false);
            }
            if (_leftArrow != null)
            {
                _leftArrow.SetActive(false);
            }
            if (_rightArrow != null)
            {
                _rightArrow.SetActive(false);
            }
        }

        public void UpdateArrows()
        {
            MakeArrows();
            ShowHideArrows();
        }

        private void MakeArrows()
        {
            // Anchor offsets are in pixels from the card's edges. The up arrow spans 60 either
            // side of the centre, sits in the 60 above the top edge, and is rotated 90 degrees.
            MakeArrow(ref _upArrow, 0.5f, -60, 0.5f, 60, 1.0f, 0, 1f, 60, Quaternion.Euler(new Vector3(0, 0, 90)));
            // Side arrows are 40 wide and straddle their edge, from 30 outside to 10 inside, inset
            // 60 from top and bottom; the left one is mirrored by a 180 degree turn about Y.
            MakeArrow(ref _leftArrow, 0.0f, -30, 0.0f, 10, 0f, 60, 1.0f, -60, Quaternion.Euler(new Vector3(0, 180, 0)));
            MakeArrow(ref _rightArrow, 1.0f, -10, 1.0f, 30, 0, 60, 1.0f, -60, Quaternion.Euler(new Vector3(0, 0, 0)));
        }

        private void ShowHideArrows()
        {
            // The up arrow shows whenever move mode is on; side arrows also need the selection
            // area to allow a move one step left (-1) or right (1).
            ShowHideArrow(_upArrow, null);
            ShowHideArrow(_leftArrow, -1);
            ShowHideArrow(_rightArrow, 1);
        }

        private void ShowHideArrow(GameObject arrow, int? direction)
        {
            if (arrow != null)
            {
                if (IsInMoveMode && (!direction.HasValue || SourceArea.SelectionArea.CanMoveItem(transform, direction.Value)))
                {
                    arrow.SetActive(true);
                }
                else
                {
                    arrow.SetActive(false);
                }
            }
        }

        private void MakeArrow(ref GameObject arrow, float leftRel, int leftAbs, float rightRel, int rightAbs, float botRel, int botAbs, float topRel, int topAbs, Quaternion rotation)
        {
            // Each arrow is built once from the prefab and later only toggled; with no prefab
            // there is no arrow.
            if (arrow == null && ArrowPrefab != null)
            {
                arrow = UnityEngine.Object.Instantiate(ArrowPrefab);
                UISprite sprite = arrow.GetComponent<UISprite>();
                sprite.SetAnchor(gameObject);
                sprite.leftAnchor.relative = leftRel;
                sprite.leftAnchor.absolute = leftAbs;
                sprite.rightAnchor.relative = rightRel;
                sprite.rightAnchor.absolute = rightAbs;
                sprite.topAnchor.relative = topRel;
                sprite.topAnchor.absolute = topAbs;
                sprite.bottomAnchor.relative = botRel;
                sprite.bottomAnchor.absolute = botAbs;
                // Reparenting after anchoring keeps the arrow under this card, and the NGUI
                // parent-changed mark lets widgets refresh for the new hierarchy.
                arrow.transform.parent = transform;
                NGUITools.MarkParentAsChanged(gameObject);
                // Scale is reset after parenting so the arrow keeps a local scale of one under the
                // card.
                arrow.transform.localScale = new Vector3(1, 1, 1);
                arrow.transform.rotation = rotation;
            }
        }

        #endregion

        #region Static Operators

        /// <summary>
        /// Static so that drop handlers can check any dropped object; a missing component skips the
        /// per-card checks.
        /// </summary>
        public static bool CanMoveGameSetupCardView(GameObject go)
        {
            var gameSetupCardView = go.GetComponent<GameSetupCardView>();

            bool canMove = true;
            if (MultiplayerManager.IsInRoom)
            {
                // In a room, a non-master may move only hero cards. Otherwise, ready state blocks
                // any move, and non-hero cards are also blocked in fixed scenarios.
                if (!MultiplayerManager.IsRoomMaster && gameSetupCardView != null && !gameSetupCardView.UICardView.Card.IsHero)
                {
                    canMove = false;
                }
                else
                {
                    //check player ready status
                    if (MultiplayerManager.IsLocalPlayerReady)
                    {
                        canMove = false;
                    }

                    //prevent players from moving owned character cards in a fixed multiplayer game
                    if (MultiplayerManager.IsFixedScenario && gameSetupCardView != null && !gameSetupCardView.UICardView.Card.IsHero)
                    {
                        canMove = false;
                    }
                }
            }
            else
            {
                if (gameSetupCardView != null)
                {
                    // Offline, a card moves only when its deck is playable.
                    canMove = DLCHelper.IsDeckPlayable(gameSetupCardView.UICardView.Card.ParentDeck.Identifier);
                }
            }

            return canMove;
        }

        #endregion

        #region Application Events

        private void OnApplicationFocus(bool hasFocus)
        {
            // Losing focus or pausing ends any drag in progress, so the card is not left following
            // a pointer that is gone.
            if (!hasFocus && _dragDropItem != null)
            {
                _dragDropItem.StopDragging(null);
            }
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus && _dragDropItem != null)
            {
                _dragDropItem.StopDragging(null);
            }
        }

        #endregion
    }
}
