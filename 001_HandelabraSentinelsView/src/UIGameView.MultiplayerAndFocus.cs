/*
 * Handles the game view's option updates, restart flow, foreground-element tracking, multiplayer
 * sync and departure callbacks, fast-forward controls, and switching which turn taker's layout is
 * on screen. UpdateFromOptions reads automation flags from room properties inside a multiplayer
 * room and from player preferences otherwise, then maps each one onto the controller's player
 * policies. Sync requests are answered with stored game bytes. Sync responses are written to
 * storage, and once the resync panel closes, that data is loaded as an undo file and the remote
 * answers are registered. TemporarilyShowTurnTaker and ShowActiveTurnTaker share currentView and
 * temporaryView: the temporary view overlays the current one until the active turn taker is shown
 * again, which clears it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Handelabra;
using Handelabra.Sentinels.Engine;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

using Analytics = Handelabra.Sentinels.View.Analytics;

namespace Handelabra.Sentinels.View
{
    public partial class UIGameView : MonoBehaviour
    {
        /// <summary>
        /// Each step overwrites earlier values rather than accumulating, so calling this again
        /// simply reapplies the current settings.
        /// </summary>
        public void UpdateFromOptions () {
            float musicVolume = PlayerPrefsX.GetFloat(GameConstants.MusicVolumeKey, GameConstants.MusicVolumeDefaultValue);
            // Music is started only when the volume is above zero and an AudioController instance
            // exists, and the environment turn taker's identifier is passed as both arguments.
            if (musicVolume > 0 && SingletonMonoBehaviour<AudioController>.DoesInstanceExist()) {
                string env = GameController.FindEnvironmentTurnTakerController().TurnTaker.Identifier;
                MusicHelper.EnsureMusicIsPlaying(env, env);
            }
            // Page-turn and panel-fade durations are pushed from constants to the book and to
            // every character panel's color tween.
            BookController.book.turntime = GameConstants.PageTurnDuration;
            foreach(UICharacterPanel panel in characterPanels.Values) {
                panel.renderTexturePanel.tweenColor.duration = GameConstants.PanelFadeDuration;
            }

            bool autoDraw;
            bool autoGainHPOrder;
            bool autoDiscardHand;
            bool autoOptionalRedirectOrder;
            bool autoActivateNaturalist;

            // In a room, the shared room properties are used instead of local prefs, so every
            // client reads the same flags; offline, each flag is read from prefs with its constant
            // default.
            if (MultiplayerManager.IsInRoom) {
                autoDraw = MultiplayerManager.GetRoomProperty<bool>("ad");
                autoGainHPOrder = MultiplayerManager.GetRoomProperty<bool>("ag");
                autoDiscardHand = MultiplayerManager.GetRoomProperty<bool>("adh");
                autoOptionalRedirectOrder = MultiplayerManager.GetRoomProperty<bool>("aoro");
                autoActivateNaturalist = MultiplayerManager.GetRoomProperty<bool>("aane");
            } else {
                autoDraw = PlayerPrefsX.GetBool(GameConstants.AutoDrawKey, GameConstants.AutoDrawDefaultValue);
                autoGainHPOrder = PlayerPrefsX.GetBool(GameConstants.AutoGainHPOrderKey, GameConstants.AutoGainHPOrderDefaultValue);
                autoDiscardHand = PlayerPrefsX.GetBool(GameConstants.AutoDiscardHandKey, GameConstants.AutoDiscardHandDefaultValue);
                autoOptionalRedirectOrder = PlayerPrefsX.GetBool(GameConstants.AutoOptionalRedirectOrderKey, GameConstants.AutoOptionalRedirectOrderDefaultValue);
                autoActivateNaturalist = PlayerPrefsX.GetBool(GameConstants.AutoActivateNaturalistEffectsKey, GameConstants.AutoActivateNaturalistEffectsDefaultValue);
            }

            // Each flag is binary here: true maps to Always and false to Never, and this method
            // never assigns Smart.
            GameController.PlayerPolicies.AutoDrawCards = autoDraw ? AlwaysSmartNever.Always : AlwaysSmartNever.Never;
            GameController.PlayerPolicies.AutoDecideGainHPOrder = autoGainHPOrder ? AlwaysSmartNever.Always : AlwaysSmartNever.Never;
            GameController.PlayerPolicies.AutoDecideHandDiscardOrder = autoDiscardHand ? AlwaysSmartNever.Always : AlwaysSmartNever.Never;
            GameController.PlayerPolicies.AutoOptionalRedirectOrder = autoOptionalRedirectOrder ? AlwaysSmartNever.Always : AlwaysSmartNever.Never;
            GameController.PlayerPolicies.AutoActivateNaturalistEffects = autoActivateNaturalist ? AlwaysSmartNever.Always : AlwaysSmartNever.Never;
        }

        // Game over.
        public void RestartGamePressed () {
            // This only reveals the confirmation button; the restart itself happens in
            // RestartConfirmPressed.
            ConfirmRestartButton.gameObject.SetActive(true);
        }

        /// <summary>
        /// Removes the saved continue, builds a new-game container from either the tutorial setup
        /// or the current game's setup, then pushes the Loading view controller.
        /// </summary>
        public void RestartConfirmPressed () {
            GameSerializer.RemoveContinue();

            NewGameDataContainer nextGameContainer = NewGameDataContainer.CreateInstance(true);

            if (IsTutorialMode) {
                nextGameContainer.ConfigureForTutorial();
            } else {
                nextGameContainer.ConfigureWithGame(GameController.Game);
            }

            MenuController.PushViewController("Loading");
        }

        /// <summary>
        /// Duplicates are ignored, so each element is tracked once and a single remove call
        /// untracks it.
        /// </summary>
        public void AddVisibleForegroundElement(MonoBehaviour monoBehaviour) {
            if (!VisibleForegroundElements.Contains(monoBehaviour)) {
                VisibleForegroundElements.Add(monoBehaviour);
            }
        }

        /// <summary>
        /// Removing an element that was never added does nothing.
        /// </summary>
        public void RemoveVisibleForegroundElement(MonoBehaviour monoBehaviour) {
            if (VisibleForegroundElements.Contains(monoBehaviour)) {
                VisibleForegroundElements.Remove(monoBehaviour);
            }
        }

        /// <summary>
        /// Returns true when a temporary turn-taker view is up or any tracked element other than
        /// exclude is visible; for example, if only the caller is tracked, there is no temporary
        /// view and the caller is passed as exclude, the result is false.
        /// </summary>
        public bool IsForegroundElementPresent(MonoBehaviour exclude) {
            return temporaryView != null || VisibleForegroundElements.Any(mb => mb != exclude);
        }

        public void SetUserInteractionEnabled(bool enabled) {
            // The blocker object is active while interaction is disabled, so the flag is inverted.
            InteractionBlocker.SetActive(!enabled);
        }

        public void ContinueDemoPressed() {
            DemoPanel.gameObject.SetActive(false);
        }

        public bool CanSelectCardForDecisionPresentation(Card card, UIDecisionPresentation presentation) {
            // A card qualifies when there is no restricted choice set or the card is in it, and
            // the decision is not restricted to skipping.
            bool result = (presentation.RestrictedCardChoices == null || presentation.RestrictedCardChoices.Contains(card)) && !presentation.RestrictedToSkip;

            if (result && presentation.Decision is SelectCardDecision) {
                SelectionType selectionType = presentation.Decision.SelectionType;
                // Play-card selections are always checked against the engine; put-into-play
                // selections are checked only when the decision is optional, and a mandatory
                // put-into-play keeps the earlier result.
                if (selectionType == SelectionType.PlayCard || (presentation.Decision.IsOptional && selectionType == SelectionType.PutIntoPlay)) {
                    CardController cardController = GameController.FindCardController(card);
                    bool actionCanBeCancelled = (presentation.Decision as SelectCardDecision).ActionCanBeCancelled;
                    // The second argument says whether this is a put-into-play rather than a play,
                    // cancellability comes from the decision, and only CanPlay counts as
                    // selectable.
                    result = GameController.CanPlayCard(cardController, selectionType == SelectionType.PutIntoPlay, null, canBeCancelled: actionCanBeCancelled) == CanPlayCardResult.CanPlay;
                }
            }

            return result;
        }

        // On callback handling.
        private void HandleOnSyncRequest(string key, int playerID) {
            // Sends the locally stored data under the requested key back to the requesting player;
            // if nothing is read, only a warning is logged and no response is sent.
            byte[] bytes = GameSerializer.ReadGameData(key);
            if (bytes != null) {
                MultiplayerManager.SendSyncResponse(key, playerID, bytes);
            } else {
                Debug.LogWarning("Could not get bytes for " + key);
            }
        }

        private void HandleOnSyncResponse(string key, int playerID, byte[] bytes, IEnumerable<RemoteDecisionAnswer> answers) {
            Debug.Log("HandleOnSyncResponse for " + key);
            // The resync prompt starts only after a successful write, because the coroutine later
            // loads the undo file from this same key.
            bool success = GameSerializer.WriteGameData(key, bytes, true);
            if (success) {
                Debug.Log("Successfully wrote " + bytes.Length + " to " + key);
                StartCoroutine(PromptAndLoadResync(key, answers));
            } else {
                Debug.LogWarning("Could not write game data for " + key);
            }
        }

        private IEnumerator PromptAndLoadResync(string key, IEnumerable<RemoteDecisionAnswer> answers) {
            Analytics.LogMultiplayerResyncReceived(key);

            // The coroutine polls every frame until the resync panel becomes inactive, which holds
            // the reload until the panel is dismissed.
            ResyncPanel.Show(true);
            while (ResyncPanel.gameObject.activeSelf) {
                yield return null;
            }

            // The synced answers are registered only after the stored game data has been loaded as
            // an undo file.
            LoadUndoFile(key, true);
            MultiplayerManager.Instance.DecisionManager.AddSyncedDecisionAnswers(answers);
            yield return null;
        }

        private void HandleOnPlayerLeft(int playerID, bool isInactive) {
            Debug.Log("HandleOnPlayerLeft: " + playerID);
            // While the room property go is false, the remaining players are offered a hero
            // reassignment for the departed player and that player's votes are removed; otherwise
            // the departure is only logged.
            if (!MultiplayerManager.GetRoomProperty<bool>("go")) {
                ReassignHeroesPanel.ShowForPlayerLeft(playerID, isInactive);
                RemoveVotes(playerID);
            }
        }

        /// <summary>
        /// Runs after room properties change and refreshes hand visibility, any open decision text,
        /// and the player markers on the hero, villain and environment layouts.
        /// </summary>
        public void MultiplayerPropertiesChanged() {
            Debug.Log("UIGameView MultiplayerPropertiesChanged");

            RefreshOpenClosedHands();
            UpdateVisibleDecisionPresentations();
            foreach(UITurnTakerLayout layout in new UITurnTakerLayout[] { heroLayout, villainLayout, environmentLayout }) {
                layout.UpdateAllPlayerMarkers();
            }
        }

        public void RefreshOpenClosedHands() {
            // Runs only while the hero layout is the current view during a hero's turn and the
            // room property oh is false.
            if (currentView == (heroLayout as UITurnTakerLayout) && GameController != null && GameController.Game.ActiveTurnTaker != null && GameController.Game.ActiveTurnTaker.IsHero && !MultiplayerManager.GetRoomProperty<bool>("oh")) {
                bool closed = MultiplayerManager.IsClosedHandView(GameController.Game.ActiveTurnTaker);
                if (heroLayout.handArea != null) {
                    UICardView anyCard = heroLayout.handArea.GetOrderedCardViews().FirstOrDefault();
                    if (anyCard != null && anyCard.CardImage != null && anyCard.CardImage.spriteName != null) {
                        // A hand card whose sprite name ends in DeckBack is drawn face down; the
                        // hand is redrawn only when that disagrees with the closed-hand state, for
                        // example when closed is true but the first card shows its face.
                        bool cardClosed = anyCard.CardImage.spriteName.EndsWith("DeckBack");
                        if (closed != cardClosed) {
                            heroLayout.handArea.RefreshAllCardViews();
                            heroLayout.handArea.RefreshLayoutNextFrame(false);
                        }
                    }
                }
            }
        }

        private void RemoveVotes(int playerID) {
            // Drops the player's decision votes and also any undo vote they had cast.
            MultiplayerManager.Instance.DecisionManager.RemoveVotes(playerID);
            if (_remoteUndoVotes.ContainsKey(playerID)) {
                _remoteUndoVotes.Remove(playerID);
            }
        }

        public void StartFastForwarding() {
            Debug.Log("StartFastForwarding");
            // Entering fast-forward also clears transient UI: the prompt if it can auto-hide, any
            // temporary full card, and all damage panels.
            IsFastForwarding = true;
            if (promptDisplay.CanAutoHide()) {
                HidePrompt();
            }
            TemporaryFullCardPanel.GetComponent<DismissTemporaryCard>().DismissTheCard();
            UIGameActionFactory.Instance.GetComponent<UIDealDamageAction>().SkipAllPanels();
        }

        public void StopFastForwarding() {
            IsFastForwarding = false;
        }

        public void ShowFastForwardingWithDelay() {
            // Only one delayed show is scheduled at a time, and the coroutine handle is kept so
            // HideFastForwarding can cancel it.
            if (!FastForwarder.IsShown && _showFastForwardSoon == null) {
                _showFastForwardSoon = StartCoroutine("WaitThenShowFastForwarding");
            }
        }

        private IEnumerator WaitThenShowFastForwarding() {
            // Waits the configured delay before showing the control.
            yield return new WaitForSeconds(GameConstants.FastForwardButtonDelay);
            ShowFastForwardingNow();
        }

        public void ShowFastForwardingNow() {
            FastForwarder.Show();
        }

        public void HideFastForwarding() {
            // A pending delayed show is cancelled first, so the control cannot appear after it has
            // been hidden.
            if (_showFastForwardSoon != null) {
                StopCoroutine(_showFastForwardSoon);
                _showFastForwardSoon = null;
            }
            FastForwarder.Hide();
        }

        public void UpdateVisibleDecisionPresentations() {
            // Only refreshes inside a multiplayer room, and the open presentation's style decides
            // which widget updates its text.
            if (MultiplayerManager.IsInRoom && _currentDecisionPresentation != null) {
                if (_currentDecisionPresentation.PresentationStyle == DecisionPresentationStyle.Window) {
                    decisionWindow.UpdatePresentationText();
                } else if (_currentDecisionPresentation.PresentationStyle == DecisionPresentationStyle.YesNoDialog) {
                    yesNoDialog.UpdatePresentationText();
                } else if (_currentDecisionPresentation.PresentationStyle == DecisionPresentationStyle.DamageTypeDialog)
                {
                    DamageTypeDialog.UpdatePresentationText();
                } else if (_currentDecisionPresentation.PresentationStyle == DecisionPresentationStyle.List) {
                    _decisionLists.ForEach(d => {
                         d.UpdatePresentationText();
                    });
                } else if (_currentDecisionPresentation.PresentationStyle == DecisionPresentationStyle.Natural) {
                    // A natural-style presentation has no text widget to update; if the deciding
                    // hero's player is AFK, the related card is cleared and MakeDecision is run
                    // for that decision.
                    if (MultiplayerManager.IsAfk(_currentDecisionPresentation.Decision.HeroTurnTakerController)) {
                        ClearRelatedCard();
                        StartCoroutine(MakeDecision(_currentDecisionPresentation.Decision, _currentDecisionPresentation.DecisionGroup));
                    }
                }
            }
        }

        public IEnumerator ShowMegaComputerIntervene() {
            // The prefab is added under the UI camera and polled every frame until it becomes
            // inactive, then destroyed, so a caller that yields on this coroutine waits for it to
            // close.
            GameObject megaComputerInterveneObj = NGUITools.AddChild(this.UICamera.gameObject, MegaComputerIntervenePrefab);
            while (megaComputerInterveneObj.activeSelf) {
                yield return null;
            }
            Destroy(megaComputerInterveneObj);
        }

        private IEnumerator BloodswornVoices() {
            // This loop never exits by itself; it plays the voices sound after a random wait of 30
            // to 90 seconds, repeatedly, until the coroutine is stopped.
            while (true) {
                float delay = UnityEngine.Random.Range(30.0f, 90.0f);
                yield return new WaitForSeconds(delay);
                EffectsHelper.PlayEffect(GameConstants.BloodswornVoicesSoundID, null, true);
            }
        }

        public void ShowCardsForLocation(Location cardLocation, int depthBase = 60000) {
            // Does nothing while dialogs are disallowed; depthBase, 60000 by default, is passed to
            // the new window.
            if (_canShowDialogs) {
                // Create show card window.
                GameObject showCardWindowObj = NGUITools.AddChild(GameRoot.gameObject, ShowCardsWindowPrefab);
                UIShowCardsWindow showCardWindow = showCardWindowObj.GetComponent<UIShowCardsWindow>();
                showCardWindow.ShowCardsForLocation(cardLocation, depthBase);
            }
        }

        public IEnumerator TemporarilyShowTurnTaker(TurnTaker turnTaker) {
            Debug.Log("TemporarilyShowTurnTaker: " + turnTaker.Identifier);
            // The layout on screen before the switch is the temporary view if there is one,
            // otherwise the current view.
            UITurnTakerLayout previousLayout = temporaryView ?? currentView;
            UITurnTakerLayout layout = this.TurnTakerLayoutForTurnPhase(new TurnPhase(turnTaker, Phase.Start, null));

            ClearCharacterPanelHighlights();

            // Moving to a different layout clears and hides both the current layout and any
            // temporary one; reusing the same layout only clears its play and hand areas before
            // the cards respawn.
            if (previousLayout != layout) {
                currentView.ClearAllCards();
                currentView.gameObject.SetActive(false);
                if (temporaryView != null) {
                    temporaryView.ClearAllCards();
                    temporaryView.gameObject.SetActive(false);
                }
            } else {
                layout.ClearPlayAndHandAreas();
            }

            // Get the UI ready to render the new, temporary turn taker.
            layout.gameObject.SetActive(true);
            layout.TransitionToLayout(turnTaker, false, false);

            // Deck and discard piles are hidden while cards spawn and shown again afterward,
            // unless the turn taker is incapacitated or out of the game.
            ToggleDeckAndDiscard(turnTaker, false);
            yield return StartCoroutine(layout.SpawnCardsForLayout(turnTaker, false));
            ToggleDeckAndDiscard(turnTaker, true);

            foreach(UICharacterPanel panel in characterPanels.Values) {
                panel.CheckForFlipped();
            }

            // With no active turn taker, the first turn taker is treated as active.
            TurnTaker activeTurnTaker = GameController.Game.ActiveTurnTaker ?? GameController.Game.TurnTakers.First();

            if (_otherHeroDecisionPresentation != null && _otherHeroDecisionPresentation.Decision.HeroTurnTakerController.TurnTaker == turnTaker) {
                // If this is the player that has been given a hero decision, we need to continue showing them rather than the active turn taker.
                currentView = layout;
                temporaryView = null;
            } else if (turnTaker != activeTurnTaker || (_otherHeroDecisionPresentation != null && _otherHeroDecisionPresentation.Decision.HeroTurnTakerController.TurnTaker != turnTaker)) {
                // Set this as the temporary view.
                temporaryView = layout;

                // Update the panel to show this turn taker viewed.
                string playerDecisionId = null;
                // The highlighted panel marks whose decision is pending: the hero holding the
                // other-hero decision, else the active turn taker, else the first turn taker
                // unless that is the one being viewed, in which case nothing is highlighted.
                if (_otherHeroDecisionPresentation != null) {
                    playerDecisionId = _otherHeroDecisionPresentation.Decision.HeroTurnTakerController.TurnTaker.Identifier;
                } else if (GameController.ActiveTurnTaker != null) {
                    playerDecisionId = GameController.ActiveTurnTaker.Identifier;
                } else if (turnTaker != GameController.AllTurnTakers.First()) {
                    playerDecisionId = GameController.AllTurnTakers.First().Identifier;
                }

                if (playerDecisionId != null) {
                    UICharacterPanel panel = characterPanels[playerDecisionId];
                    panel.SetHighlighted(true);
                }
            } else {
                Debug.Log("This is the active turn taker.");
                // Viewing the active turn taker needs no overlay, so the temporary view is
                // cleared.
                temporaryView = null;
            }
        }

        public IEnumerator ShowActiveTurnTaker() {
            Debug.Log("ShowActiveTurnTaker");
            // With no active turn taker, the first turn taker is shown, matching the fallback in
            // TemporarilyShowTurnTaker.
            TurnTaker turnTaker = GameController.Game.ActiveTurnTaker ?? GameController.Game.TurnTakers.First();
            UITurnTakerLayout previousLayout = temporaryView ?? currentView;

            ClearCharacterPanelHighlights();

            UITurnTakerLayout layout = this.TurnTakerLayoutForTurnPhase(new TurnPhase(turnTaker, Phase.Start, null));

            // Unlike TemporarilyShowTurnTaker, reusing the same layout does not clear its play and
            // hand areas before respawning.
            if (previousLayout != layout) {
                currentView.ClearAllCards();
                currentView.gameObject.SetActive(false);
                if (temporaryView != null) {
                    temporaryView.ClearAllCards();
                    temporaryView.gameObject.SetActive(false);
                }
            }

            layout.gameObject.SetActive(true);
            layout.TransitionToLayout(turnTaker, false, false);

            // Get the UI ready to display this turn taker and all their cards and relevant things.
            ToggleDeckAndDiscard(turnTaker, false);
            yield return StartCoroutine(layout.SpawnCardsForLayout(turnTaker, false));
            ToggleDeckAndDiscard(turnTaker, true);

            // Get each character panel to check if they've been flipped and act appropriately
            foreach(UICharacterPanel panel in characterPanels.Values) {
                panel.CheckForFlipped();
            }

            // The shown layout becomes the current view, and the temporary overlay is dropped.
            currentView = layout;

            // Set temporary view back to null.
            temporaryView = null;
        }

        public IEnumerator ToggleTeamVillainFocus(TurnTaker turnTaker) {
            Debug.Log("ToggleTeamVillainFocus: " + turnTaker);
            // Choosing the already-focused turn taker clears the focus and falls back to the
            // active turn taker, while any other choice sets the focus; for example, choosing team
            // A twice first focuses A, then clears the focus and spawns the active turn taker's
            // cards.
            if (turnTaker != FocusedVillainTeamTurnTaker) {
                FocusedVillainTeamTurnTaker = turnTaker;
            } else {
                FocusedVillainTeamTurnTaker = null;
                turnTaker = GameController.ActiveTurnTaker;
            }

            if (FocusedVillainTeamTurnTaker == null) {
                villainPanel.FocusSprite.gameObject.SetActive(false);
            } else {
                villainPanel.FocusSprite.gameObject.SetActive(true);
                // The main villain focus sprite is tinted with the turn taker's hex background
                // color.
                villainPanel.FocusSprite.color = turnTaker.BackgroundColor.HexToRGB();
            }

            foreach (KeyValuePair<string, UICharacterPanel> entry in villainPanels) {
                // Only the villain panel whose key matches the turn taker shows its focus sprite;
                // with a null turn taker, every focus sprite is hidden.
                if (turnTaker != null && turnTaker.Identifier == entry.Key) {
                    entry.Value.FocusSprite.gameObject.SetActive(true);
                } else {
                    entry.Value.FocusSprite.gameObject.SetActive(false);
                }
            }

            // Team villain cards are respawned on the current view even when the focus was just
            // cleared.
            yield return StartCoroutine(currentView.SpawnTeamVillainCards(turnTaker, false));
        }

        private void ToggleDeckAndDiscard(TurnTaker turnTaker, bool active)
        {
            if (turnTaker != null)
            {
                // Null turn takers are skipped, and incapacitated or out-of-game turn takers
                // always keep their piles hidden.
                active = active && !turnTaker.IsIncapacitatedOrOutOfGame;
                UICharacterPanel panel = characterPanels[turnTaker.Identifier];
                panel.deckPile.gameObject.SetActive(active);
                panel.discardPile.gameObject.SetActive(active);
            }
        }
        
        public void ClearCharacterPanelHighlights() {
            foreach(UICharacterPanel panel in characterPanels.Values) {
                panel.SetHighlighted(false);
            }
        }

        public bool ShouldAllowViewingOtherTurnTakers() {
            // Viewing other turn takers needs both the allow flag and no restriction on the hero
            // detail popup.
            return _allowViewingOtherTurnTakers && !ShouldRestrictHeroDetailPopup();
        }
    }
}
