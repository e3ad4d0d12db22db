using System;
using System.Linq;
using UnityEngine;

namespace Handelabra.Sentinels.View {
/// <summary>
/// Keyboard focus for the setup screen: card views and buttons get custom key navigation, and focus
/// starts on the first villain.
/// </summary>
public class GameSetupKeyboardController : KeyboardController {

        public UIRoot UIRoot;
        public GameSetupViewController GameSetupViewController;
        public UITabController TabController;
        public GameObject ArrowPrefab;

        [NonSerialized] private GameObject PreviouslyFocusedItem;
        [NonSerialized] private UICardView MostRecentFullCard;

        void Start() {
            GameSetupViewController.OnFinishedSetup += GameSetupFinishedSetup;
        }

        private void GameSetupFinishedSetup() {

            var heroViews = GameSetupViewController.AvailableHeroesArea.AvailableCardViews;
            var villainViews = GameSetupViewController.AvailableVillainsArea.AvailableCardViews;
            var environmentViews = GameSetupViewController.AvailableEnvironmentsArea.AvailableCardViews;
            // Union drops duplicates, so a view listed in two areas gets its components and press
            // handler added only once.
            var cardViews = heroViews.Union(villainViews.Union(environmentViews));

            // Add the keyboard custom nav script to the game objects
            foreach (var cardView in cardViews) {
                var kcList = cardView.gameObject.AddComponent<UICustomKeyNavigation>();
                kcList.OnNavigatorFocusRequest += SetFocus;
                kcList.CenterIfNeeded = true;

                var spriteColor = cardView.gameObject.AddComponent<ChangeSpriteColorWhenSelected>();
                spriteColor.KeyboardController = this;

                var centerOnChild = cardView.gameObject.AddComponent<UICenterOnChild>();
                // Added disabled so it does nothing until something enables it.
                centerOnChild.enabled = false;

                cardView.ArrowPrefab = ArrowPrefab;

                // Pressing a card also moves keyboard focus to it, keeping mouse and keyboard
                // selection in step.
                UIEventListener.Get(cardView.gameObject).onPress += CardViewPressed;
            }

            // select the first villain
            var villainChildTransform = GameSetupViewController.AvailableVillainsArea.Table.GetChildList().FirstOrDefault();
            // If the villain table has no children, FirstOrDefault returns null and no focus is
            // set here.
            if (villainChildTransform != null) {
                SetFocus(villainChildTransform.gameObject);
            }

            // Gather all map buttons and make them able to be navigated
            // Exclude the deck selection and variants buttons
            var nonCardButtons = UIRoot.GetComponentsInChildren<UIButton>()
                .Select(b => b.gameObject)
                .Where(b => b.GetComponent<DeckSelectionArea>() == null && b.name != "Variants Button")
                .Distinct();
            // Buttons on deck selection areas and the variants button are filtered out above, so
            // they get no key navigation here.
            foreach (var mapButton in nonCardButtons) {
                var kcList = mapButton.AddComponent<UICustomKeyNavigation>();
                kcList.OnNavigatorFocusRequest += SetFocus;
            }
        }

        private void CardViewPressed(GameObject go, bool state) {
            SetFocus(go);
        }

        private void HandleOnFullCardHidden(UICardView smallCard, UICardView fullCard) {
        }

        /// <summary>
        /// Engage the selected card's move mode
        /// </summary>
        public void TurnOnMoveMode() {
            var selectedCardView = GetGameSetupCardView(GameObjectWithKeyboardFocus);
            if (selectedCardView != null) {
                // The context changes only when a card view is focused; with no card, nothing
                // happens.
                SetContext(KeyboardContext.GameSetupSelectionArea, null);
                selectedCardView.TurnOnMoveMode();
            }
        }

        /// <summary>
        /// Turn off the move mode of the selected card
        /// </summary>
        public void TurnOffMoveMode() {
            var selectedCardView = GetGameSetupCardView(GameObjectWithKeyboardFocus);
            if (selectedCardView != null) {
                selectedCardView.TurnOffMoveMode();
            }

            // Unlike turning move mode on, this resets the context even when no card is focused.
            SetContext(KeyboardContext.GameSetup, null);
        }

        /// <summary>
        /// Returns whether the screen is currently showing full card panel
        /// </summary>
        private bool IsInFullCardMode() {
            return UIFullCardPanel.FrontMostPanel != null;
        }

        /// <summary>
        /// Sets the full card to be shown and initializes the context and focus
        /// </summary>
        private void ShowFullCard(UICardView cardView) {
            var fullCardToggle = cardView.GetComponent<UIShowFullCard>();
            if (fullCardToggle != null) {
                // Opens only when no full card panel is in front, so repeated requests do not
                // stack panels or reset focus.
                if (!IsInFullCardMode()) {
                    fullCardToggle.ShowFullCard();
                    SetContext(KeyboardContext.FullCard, null);
                    // Runs after ShowFullCard so FrontMostPanel refers to the panel just opened.
                    FindFocusInFullCard();
                }
            }
        }

        /// <summary>
        /// Find an element in the newly opened full card panel to select
        /// </summary>
        private void FindFocusInFullCard(GameObject preference = null) {

            // if a preference is provided, check if that can be the default provided it's active
            if (preference != null && preference.activeSelf) {
                SetFocus(preference);
            // otherwise just go based on the heirarchy.
            } else if (UIFullCardPanel.FrontMostPanel.PrimaryActionButton.gameObject.activeSelf) {
                // Fallback order: primary action, next, previous, then flip; the first active
                // button gets focus.
                SetFocus(UIFullCardPanel.FrontMostPanel.PrimaryActionButton.gameObject);
            } else if (UIFullCardPanel.FrontMostPanel.NextCardButton.gameObject.activeSelf) {
                SetFocus(UIFullCardPanel.FrontMostPanel.NextCardButton.gameObject);
            } else if (UIFullCardPanel.FrontMostPanel.PreviousCardButton.gameObject.activeSelf) {
                SetFocus(UIFullCardPanel.FrontMostPanel.PreviousCardButton.gameObject);
            } else if (UIFullCardPanel.FrontMostPanel.FlipCardButton.gameObject.activeSelf) {
                SetFocus(UIFullCardPanel.FrontMostPanel.FlipCardButton.gameObject);
            } else {
                // Clears focus when none of the panel buttons is active.
                SetToNoFocus();
            }
        }

        // convenience method
        private bool IsGameSetupCardView(GameObject go) {
            return GetGameSetupCardView(go) != null;
        }

        /// <summary>
        /// Gets the GameSetupCardView component from the focused GameObject
        /// </summary>
        private GameSetupCardView GetGameSetupCardView(GameObject go) {
            // The go argument is ignored; the lookup always uses the currently focused object, so
            // IsGameSetupCardView answers for the focus, not its input.
            if (GameObjectWithKeyboardFocus != null) {
                return GameObjectWithKeyboardFocus.GetComponentsInChildren<GameSetupCardView>().FirstOrDefault();
            }
            return null;
        }
    }
}
