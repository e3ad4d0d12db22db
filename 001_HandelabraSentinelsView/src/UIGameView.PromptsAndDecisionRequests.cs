/*
 * Sets up the board for a game, starts it, and handles per-frame input, prompts, popups and player
 * decisions for the game view. StartGame waits for the start button to be dismissed, runs the
 * engine's game start, then enters the first turn phase. Update handles back and menu keys, key
 * presses during a decision timer, and hint visibility in portrait. Decisions go through
 * PromptForMultipleDecisions, which shows a chooser list while more than one local decision is
 * open and hands the last one to MakeDecision. In a multiplayer room,
 * WaitForOtherPlayersToMakeDecisions then polls remote answers each frame, showing a "Waiting
 * for..." blocking text after a delay. The methods share _canShowDialogs, _blockingTextDelay, the
 * hero detail popup and the related card view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using UnityEngine;
using System.Linq;

using GameController = Handelabra.Sentinels.Engine.Controller.GameController;

namespace Handelabra.Sentinels.View
{
    public partial class UIGameView : MonoBehaviour
    {
        /// <summary>
        /// Picks one hero, villain and environment layout from the hero count, then activates them
        /// and places the hero and villain panels in each. A single villain selects the standard
        /// layouts and any other villain count selects the team mode ones. For example, 4 heroes
        /// and 2 villains pick the TeamMode 4-player layouts. Only hero counts of 3, 4 and 5 assign
        /// layouts here; other counts leave the three fields as they were.
        /// </summary>
        void SetupLayoutForPlayerCount()
        {
            // Every layout is deactivated first, so only the three chosen below end up visible.
            foreach (UITurnTakerLayout layout in Layouts)
            {
                layout.gameObject.SetActive(false);
            }

            IEnumerable<HeroTurnTaker> heroes = GameController.Game.HeroTurnTakers;
            IEnumerable<TurnTaker> villains = GameController.Game.VillainTurnTakers;

            int heroCount = heroes.Count();
            int villainCount = villains.Count();

            if (heroCount == 3)
            {
                heroLayout = villainCount == 1 ? HeroLayout3Players : TeamModeHeroLayout3Players;
                villainLayout = villainCount == 1 ? VillainLayout3Players : TeamModeVillainLayout3Players;
                environmentLayout = villainCount == 1 ? EnvironmentLayout3Players : TeamModeEnvironmentLayout3Players;
            }
            else if (heroCount == 4)
            {
                heroLayout = villainCount == 1 ? HeroLayout4Players : TeamModeHeroLayout4Players;
                villainLayout = villainCount == 1 ? VillainLayout4Players : TeamModeVillainLayout4Players;
                environmentLayout = villainCount == 1 ? EnvironmentLayout4Players : TeamModeEnvironmentLayout4Players;
            }
            else if (heroCount == 5)
            {
                heroLayout = villainCount == 1 ? HeroLayout5Players : TeamModeHeroLayout5Players;
                villainLayout = villainCount == 1 ? VillainLayout5Players : TeamModeVillainLayout5Players;
                environmentLayout = villainCount == 1 ? EnvironmentLayout5Players : TeamModeEnvironmentLayout5Players;
            }

            // Each of the three chosen layouts gets both the hero and the villain panel locations.
            // Heroes also receive the player marker prefab.
            foreach (UITurnTakerLayout layout in new List<UITurnTakerLayout> { heroLayout, villainLayout, environmentLayout })
            {
                layout.gameObject.SetActive(true);
                layout.ConfigureHeroPanelLocations(heroes, PlayerMarkerPrefab);
                layout.ConfigureVillainPanelLocations(villains);
            }
        }

        /// <summary>
        /// Runs the whole start sequence as one coroutine. It waits for the start button to go
        /// away, runs the engine's StartGame, applies the tutorial or developer setup, and then
        /// enters the next turn phase.
        /// </summary>
        public IEnumerator StartGame(bool isDeveloperSetup)
        {
            // Nothing below runs until the end of the current frame.
            yield return new WaitForEndOfFrame();

            if (MultiplayerManager.IsInRoom)
            {
                this.TextChatButton.gameObject.SetActive(true);
            }

            // The tutorial hook runs twice: with true before the engine starts the game, and with
            // false after it.
            if (IsTutorialMode)
            {
                yield return StartCoroutine(HandleTutorialStartOfGame(true));
            }

            // From here on, Update handles back and menu input, and hero detail popups may open.
            _canShowDialogs = true;

            // Polls once per frame and does not start the engine until the start button has been
            // hidden.
            while (this.StartGameButton.gameObject.activeSelf)
            {
                yield return null;
            }

            // If a temporary view is still showing, the active turn taker is shown again before
            // play begins. Each villain's deck and discard display is then toggled off and back
            // on.
            if (this.temporaryView != null)
            {
                Debug.Log("Returning from temporary view");
                yield return StartCoroutine(this.ShowActiveTurnTaker());
                foreach (TurnTaker turnTaker in GameController.Game.VillainTurnTakers)
                {
                    this.ToggleDeckAndDiscard(turnTaker, false);
                    this.ToggleDeckAndDiscard(turnTaker, true);
                }
            }

            ShowFastForwardingNow();

            //This is where the meat of the game takes place.
            yield return StartCoroutine(GameController.StartGame(true));

            // Tutorial mode takes precedence, so the developer setup is skipped in a tutorial even
            // when isDeveloperSetup is true.
            if (IsTutorialMode)
            {
                yield return StartCoroutine(HandleTutorialStartOfGame(false));

                PerformPostGameStartTutorialSetup();
            }
            else if (isDeveloperSetup)
            {
                Debug.Log("Performing post-start-game testing setup");
                PerformPostGameStartTestingSetup(GameController.Game);
            }

            Debug.Log("Calling EnterNextTurnPhase");

            // The first turn phase is entered only after the tutorial or testing setup has been
            // applied to the started game.
            yield return StartCoroutine(GameController.EnterNextTurnPhase());
        }

        void Update()
        {
            // Back and menu input are ignored until StartGame sets _canShowDialogs.
            if (_canShowDialogs)
            {
                // On back, the view unregisters itself so repeated back presses are not routed
                // here while the menu is open. WaitForMenuToClose registers it again once the menu
                // closes.
                if (MenuController.ShouldGoBack(this))
                {
                    MenuController.UnregisterForBackButton(this);
                    this._isRegisteredForBackButton = false;

                    this.ShowMenu();
                    StartCoroutine(WaitForMenuToClose());
                }
                else if (AndroidHelper.IsMenuButtonPressed())
                {
                    if (this.MenuPanel.gameObject.activeSelf)
                    {
                        this.HideMenu();
                    }
                    else
                    {
                        this.ShowMenu();
                    }
                }
            }

            // Any key press restarts the decision timer, but only while one exists.
            if (Input.anyKeyDown)
            {
                if (_decisionTimer != null)
                {
                    this.ResetDecisionTimer();
                }
            }

            // Runs every frame in portrait. While a temporary view is shown and no other hero's
            // decision is pending, the hint panel is disabled and the skip button and play-area
            // hint are made transparent. Otherwise all three are restored.
            if (GameConstants.IsPortrait)
            {
                if (temporaryView != null && _otherHeroDecisionPresentation == null)
                {
                    ActionHintPanel.enabled = false;
                    hudBar.skipButton.GetComponent<UISprite>().alpha = 0;

                    if (temporaryView.cardsInPlayArea != null && temporaryView.cardsInPlayArea.HintPanel != null)
                    {
                        temporaryView.cardsInPlayArea.HintPanel.alpha = 0;
                    }
                }
                else
                {
                    ActionHintPanel.enabled = true;
                    hudBar.skipButton.GetComponent<UISprite>().alpha = 1;
                    if (currentView != null && currentView.cardsInPlayArea != null && currentView.cardsInPlayArea.HintPanel != null)
                    {
                        currentView.cardsInPlayArea.HintPanel.alpha = 1;
                    }
                }
            }
        }

        /// <summary>
        /// Polls each frame until the menu panel is inactive. The flag check keeps the view from
        /// registering for the back button twice.
        /// </summary>
        IEnumerator WaitForMenuToClose()
        {
            while (this.MenuPanel.gameObject.activeSelf)
            {
                yield return null;
            }

            if (!_isRegisteredForBackButton)
            {
                MenuController.RegisterForBackButton(this);
                this._isRegisteredForBackButton = true;
            }
        }


        public void UpdateHUD()
        {
            // The HUD receives a null phase when there is no GameController, so its labels update
            // even before a game exists.
            TurnPhase phase = null;
            if (GameController != null)
            {
                phase = GameController.ActiveTurnPhase;
            }
            hudBar.UpdateLabels(phase);
        }

        void SetSkipButtonEnabled(bool enabled, UIDecisionPresentation presentation)
        {
            this.hudBar.SetSkipButtonEnabled(enabled, presentation);
        }

        #region Menu

        public void ShowMenu()
        {
            this.MenuPanel.gameObject.SetActive(true);
        }

        public void HideMenu()
        {
            this.MenuPanel.gameObject.SetActive(false);
        }

        #endregion

        #region Utility
        public void ShowPrompt(string text)
        {
            this.promptDisplay.ShowText(text);
        }

        /// <summary>
        /// Clearing _blockingTextDelay makes WaitForOtherPlayersToMakeDecisions start a fresh
        /// countdown the next time both panels are hidden. Passing null keeps the panel's current
        /// text.
        /// </summary>
        public void ShowBlockingText(string text = null)
        {
            _blockingTextDelay = null;

            if (text != null)
            {
                this.BlockingTextPanel.SetText(text);
            }

            this.BlockingTextPanel.Show();
        }

        public IEnumerator ShowPromptForDuration(string text, float seconds)
        {
            // The blocking text is hidden before the prompt appears, so the two panels are never
            // shown together by this path.
            this.HideBlockingText();

            yield return StartCoroutine(this.promptDisplay.ShowTextForDuration(text, seconds));
        }

        public IEnumerator ShowPromptWithPriority(string text, Priority priority)
        {
            this.HideBlockingText();

            yield return StartCoroutine(this.promptDisplay.ShowTextWithPriority(text, priority));
        }

        public void HidePrompt()
        {
            this.promptDisplay.Hide();
        }

        public void HideBlockingText()
        {
            // Resetting the delay here also restarts the countdown in
            // WaitForOtherPlayersToMakeDecisions.
            _blockingTextDelay = null;

            this.BlockingTextPanel.Hide();
        }


        public void ShowActionHint(string text)
        {
            this.ActionHintPanel.gameObject.SetActive(true);

            this.ActionHintLabel.text = text;
        }

        public void HideActionHint()
        {
            this.ActionHintPanel.gameObject.SetActive(false);
        }

        /// <summary>
        /// The popup is created under the UI camera on first use and reused until it is hidden.
        /// Nothing opens before StartGame enables dialogs. The pending other-hero decision, which
        /// may be null, is handed over on every show.
        /// </summary>
        public void ShowHeroDetailPopup(HeroTurnTaker turnTaker)
        {
            if (_canShowDialogs)
            {
                if (this.heroDetailPopup == null)
                {
                    GameObject popup = NGUITools.AddChild(UICamera.gameObject, this.HeroDetailPopupPrefab);
                    this.heroDetailPopup = popup.GetComponent<UIHeroDetailPopup>();
                }
                this.heroDetailPopup.PendingDecisionPresentation = _otherHeroDecisionPresentation;
                this.heroDetailPopup.ShowHeroDetailPopup(turnTaker);
            }
        }

        /// <summary>
        /// The animated path fades the popup out before destroying it. The plain path destroys it
        /// at once. Both clear the field, so the next show creates a new popup.
        /// </summary>
        public void HideHeroDetailPopup(bool animated = false)
        {
            if (this.heroDetailPopup != null)
            {
                if (animated)
                {
                    StartCoroutine(AnimateHideHeroDetailPopup());
                }
                else
                {
                    GameObject.Destroy(this.heroDetailPopup.gameObject);
                    this.heroDetailPopup = null;
                }
            }
        }

        IEnumerator AnimateHideHeroDetailPopup()
        {
            // The pending decision is detached before the fade, so the fading popup no longer
            // holds it.
            this.heroDetailPopup.PendingDecisionPresentation = null;
            yield return StartCoroutine(this.heroDetailPopup.gameObject.GetComponent<UIFadePanel>().FadeOut());
            GameObject.Destroy(this.heroDetailPopup.gameObject);
            this.heroDetailPopup = null;
        }

        /// <summary>
        /// A key equal to the unlock key of any excluded promo variant always yields true, whatever
        /// is stored. Any other key returns the stored PlayerPrefs value as read.
        /// </summary>
        public object GetPersistentValueFromPlayerPrefs(string key, Type type)
        {
            object value = PlayerPrefsX.GetValue(key, type);

            if (PromoHelper.ExcludedVariants.Any(v => key.Equals(GameController.PromoCardHasBeenUnlockedKey(v))))
            {
                value = true;
            }
            
            return value;
        }

        public void SetPersistentValueInPlayerPrefs(string key, object value)
        {
            // Each write is saved at once, so a value persists even if the app stops right after.
            PlayerPrefsX.SetValue(key, value);
            PlayerPrefsX.Save();
        }

        /// <summary>
        /// Shows an engine message as a prompt, with its first associated card alongside. The card
        /// is cleared again once the prompt coroutine finishes.
        /// </summary>
        IEnumerator ReceiveMessage(MessageAction message)
        {
            LogErrorOnFastCoroutines("ReceiveMessage");

            bool showMessage = true;
            string output = message.Message;
            if (message is StatusEffectMessageAction)
            {
                StatusEffectMessageAction statusMessage = message as StatusEffectMessageAction;
                // A removal message is hidden when the effect expires on a card's destruction and
                // that card is no longer in play. Other removals are shown with a "Removing
                // effect: " prefix.
                if (statusMessage.State == StatusEffectMessageAction.StatusEffectState.Removing)
                {
                    StatusEffect statusEffect = statusMessage.StatusEffect;
                    if (statusEffect.CardDestroyedExpiryCriteria != null && statusEffect.CardDestroyedExpiryCriteria.HasCriteria && !statusEffect.CardDestroyedExpiryCriteria.Card.IsInPlay)
                    {
                        showMessage = false;
                    }
                    else
                    {
                        output = "Removing effect: " + message.Message;
                    }
                }

                // Messages about phase-prevention effects are never shown, in any state.
                if (statusMessage.StatusEffect is PreventPhaseActionStatusEffect)
                {
                    showMessage = false;
                }
            }

            if (showMessage)
            {
                bool showingCard = false;
                if (message.HasAssociatedCards)
                {
                    this.ShowRelatedCard(message.AssociatedCards.First());
                    showingCard = true;
                }
                if (message.CardSource != null && message.CardSource.Card != null)
                {
                    // Card templates in the text are filled from the source card, and only when
                    // the message has one.
                    output = UICardViewFactory.ReplaceTemplates(message.CardSource.Card, output, true, true, "000000");
                }

                yield return StartCoroutine(ShowPromptWithPriority(output, message.Priority));

                if (showingCard)
                {
                    this.ClearRelatedCard();
                }
            }
        }

        /// <summary>
        /// Wraps a single decision as a group of one, so MakeDecision sees a one-element decision
        /// group.
        /// </summary>
        IEnumerator MakeDecisions(IDecision decision)
        {
            DebugLogger.Log("MakeDecisions start");
            yield return StartCoroutine(MakeDecision(decision, new IDecision[] { decision }));
            DebugLogger.Log("MakeDecisions end");
        }

        IEnumerator PromptForMultipleDecisions(IEnumerable<IDecision> decisions)
        {
            Debug.Log("PromptForMultipleDecisions start: " + decisions.Select(d => d.ToStringForMultiplayerDebugging()).ToCommaList());
            // Only decisions this player may make alone get presentations. The rest are only
            // waited on in multiplayer below.
            List<UIDecisionPresentation> presentations = decisions.Select(d => new UIDecisionPresentation(d, decisions)).Where(p => p.AllowedToMakeDecisionUnilaterally).ToList();
            Debug.Log("Unilateral decisions: " + presentations.Select(p => p.Decision.ToStringForMultiplayerDebugging()).ToCommaList());
            // Loops while two or more local decisions remain. Each pass shows the chooser list,
            // waits until any one completes while applying remote answers each frame, waits for
            // its consequences, and removes it. For example, three presentations drop to two and
            // then one, and the last is handled directly below.
            while (presentations.Count > 1)
            {
                HideFastForwarding();

                Debug.Log("Showing decision chooser list");
                ShowDecisionChooserList(presentations);

                while (presentations.All(p => !p.Decision.Completed))
                {
                    DebugLogger.LogInfrequent("Waiting for multiple decision chooser list to complete");
                    ApplyRemoteAnswersToDecisions(decisions);
                    yield return null;
                }

                ShowFastForwardingWithDelay();

                Debug.Log("PromptForMultipleDecisions selected a decision!");
                // This query is deferred and runs again on each use. The consequence wait and
                // RemoveAll therefore also cover presentations that completed in the meantime.
                IEnumerable<UIDecisionPresentation> completed = presentations.Where(p => p.Decision.Completed);
                while (completed.Any(p => p.Decision.PendingConsequences))
                {
                    DebugLogger.LogInfrequent("Waiting for multiple decision consequences to be finished");
                    ApplyRemoteAnswersToDecisions(decisions);
                    yield return null;
                }

                presentations.RemoveAll(p => completed.Contains(p));
                Debug.Log("PromptForMultipleDecisions completed a decision!");
            }

            if (presentations.Count == 1)
            {
                Debug.Log("Showing the last decision directly.");
                UIDecisionPresentation lastPresentation = presentations.First();
                // The last decision may already have been completed by a remote answer, so
                // MakeDecision is called only if it is still open.
                if (!lastPresentation.Decision.Completed && lastPresentation.AllowedToMakeDecisionUnilaterally)
                {
                    Debug.Log("Calling MakeDecision for the last decision");
                    yield return StartCoroutine(MakeDecision(lastPresentation.Decision, decisions));
                    Debug.Log("Finished MakeDecision for the last decision");
                }
                Debug.Log("Finished showing the last decision directly.");
            }

            // In a room, the wait covers all decisions in the group, including those this player
            // could not make.
            if (MultiplayerManager.IsInRoom)
            {
                Debug.Log("Calling WaitForOtherPlayersToMakeDecisions from PromptForMultipleDecisions");
                yield return StartCoroutine(WaitForOtherPlayersToMakeDecisions(decisions));
            }
            Debug.Log("PromptForMultipleDecisions end");
        }

        IEnumerator WaitForOtherPlayersToMakeDecisions(IEnumerable<IDecision> decisions)
        {
            Debug.Log("Initially waiting for: " + decisions.Where(d => !d.Completed || d.PendingConsequences).Select(d => d.ToStringForMultiplayerDebugging()).ToCommaList());
            // Ends only when every decision is completed and none has pending consequences. Remote
            // answers are applied once per frame.
            while (!decisions.All(d => d.Completed) || decisions.Any(d => d.PendingConsequences))
            {
                DebugLogger.LogInfrequent("Waiting for other players to make decisions");
                IDecision completedDecision = ApplyRemoteAnswersToDecisions(decisions);

                if (completedDecision != null)
                {
                    while (completedDecision.PendingConsequences)
                    {
                        DebugLogger.LogInfrequent("Waiting for decision's pending consequences to resolve: " + completedDecision.ToStringForMultiplayerDebugging());
                        yield return null;
                    }
                }

                // While neither the prompt nor the blocking panel is visible, the first frame arms
                // the delay at BlockingTextShowDelay, and later frames subtract the frame time.
                // Once the delay reaches zero or less, the waiting text is shown unless that panel
                // is temporarily hidden. ShowBlockingText resets the delay, so if a prompt hides
                // the panel later, the countdown starts over.
                if (!this.promptDisplay.gameObject.activeSelf && !this.BlockingTextPanel.gameObject.activeSelf)
                {
                    if (_blockingTextDelay != null)
                    {
                        if (_blockingTextDelay > 0)
                        {
                            _blockingTextDelay -= Time.deltaTime;
                        }
                        else if (!_temporarilyHiddenDecisionDialogs.Contains(this.BlockingTextPanel.gameObject))
                        {
                            ShowBlockingText(GetOtherHeroDecisionText(decisions));
                        }
                    }
                    else
                    {
                        _blockingTextDelay = GameConstants.BlockingTextShowDelay;
                    }
                }

                yield return null;
            }
            // Clears any temporary hidden state for the panel before hiding it, so the next wait
            // starts clean.
            CleanupTemporaryDialogState(this.BlockingTextPanel.gameObject);
            HideBlockingText();
        }

        /// <summary>
        /// Builds the waiting text from the decisions not yet completed. Several open decisions get
        /// a plural phrase, and only when all of them are the same kind. For example, two
        /// card-selection discards give "Waiting for " plus the names plus " to discard cards...".
        /// Zero open decisions, where only pending consequences remain, give a generic text.
        /// </summary>
        string GetOtherHeroDecisionText(IEnumerable<IDecision> allDecisions)
        {
            IEnumerable<IDecision> waitingForDecisions = allDecisions.Where(d => !d.Completed);
            if (waitingForDecisions.Count() > 1)
            {
                //more than one missing decision
                string names = waitingForDecisions.Select(d => d.HeroTurnTakerController.Name).ToCommaList(true);
                string prefix = "Waiting for " + names + " to ";
                string suffix = "make decisions";
                if (waitingForDecisions.All(d => d is SelectCardDecision))
                {
                    if (waitingForDecisions.All(d => d.SelectionType == SelectionType.DiscardCard))
                    {
                        suffix = "discard cards";
                    }
                    else if (waitingForDecisions.All(d => d.SelectionType == SelectionType.DestroyCard))
                    {
                        suffix = "destroy cards";
                    }
                    else if (waitingForDecisions.All(d => d.SelectionType.ToString().Contains("MoveCard")))
                    {
                        suffix = "move cards";
                    }
                    else if (waitingForDecisions.All(d => d.SelectionType == SelectionType.PlayCard))
                    {
                        suffix = "play cards";
                    }
                    else if (waitingForDecisions.All(d => d.SelectionType == SelectionType.PutIntoPlay))
                    {
                        suffix = "put cards into play";
                    }
                }
                else if (waitingForDecisions.All(d => d is YesNoDecision))
                {
                    if (waitingForDecisions.All(d => d.SelectionType == SelectionType.DiscardFromDeck))
                    {
                        suffix = "decide if they want to discard their top card";
                    }
                }
                return prefix + suffix + "...";
            }
            else if (waitingForDecisions.Count() == 1)
            {
                //there is exactly one missing decision
                IDecision decision = waitingForDecisions.FirstOrDefault();
                string prefix = "Waiting for " + decision.HeroTurnTakerController.Name + " to ";
                string suffix = "make a decision";
                if (decision is SelectCardDecision)
                {
                    if (decision.SelectionType == SelectionType.DiscardCard)
                    {
                        suffix = "discard a card";
                    }
                    else if (decision.SelectionType == SelectionType.DestroyCard)
                    {
                        suffix = "destroy a card";
                    }
                    else if (decision.SelectionType.ToString().Contains("MoveCard"))
                    {
                        suffix = "move a card";
                    }
                    else if (decision.SelectionType == SelectionType.PlayCard)
                    {
                        suffix = "play a card";
                    }
                    else if (decision.SelectionType == SelectionType.PutIntoPlay)
                    {
                        suffix = "put a card into play";
                    }
                }
                else if (decision is YesNoDecision)
                {
                    if (decision.SelectionType == SelectionType.DiscardFromDeck)
                    {
                        suffix = "decide if they want to discard their top card";
                    }
                }

                return prefix + suffix + "...";
            }
            else
            {
                return "Waiting for decisions to resolve...";
            }
        }

        public IEnumerator SelectDecision(IDecision decision, IEnumerable<IDecision> decisionGroup)
        {
            // The top decision list is hidden before the chosen decision is made.
            this.HideTopDecisionList();
            yield return StartCoroutine(MakeDecision(decision, decisionGroup));
        }

        /// <summary>
        /// Acts only for natural-style drag-and-drop presentations. Play and put-into-play
        /// decisions turn the cards-in-play area into a drop target. Discard decisions turn the
        /// deciding hero's discard pile into one. Other selection types change nothing.
        /// </summary>
        void UpdateDecisionActionAreas(UIDecisionPresentation presentation, bool active)
        {
            if (presentation.PresentationStyle == DecisionPresentationStyle.Natural)
            {
                if (presentation.Interaction == DecisionPresentationInteraction.DragDrop)
                {
                    if (presentation.Decision.SelectionType == SelectionType.PlayCard || presentation.Decision.SelectionType == SelectionType.PutIntoPlay)
                    {
                        this.currentView.cardsInPlayArea.MakeAvailableForDrop(active);
                    }
                    else if (presentation.Decision.SelectionType == SelectionType.DiscardCard)
                    {
                        // The hero panel is looked up by the turn taker's Identifier.
                        UIDiscardPile discard = heroPanels[presentation.Decision.HeroTurnTakerController.TurnTaker.Identifier].discardPile;
                        discard.MakeAvailableForDrop(active);

                        // Outside portrait, the decision's source card is shown beside the discard
                        // target while it is active, and cleared when the target is deactivated.
                        if (active && presentation.Decision.CardSource.Card != null && !GameConstants.IsPortrait)
                        {
                            ShowRelatedCard(presentation.Decision.CardSource.Card);
                        }
                        else if (!active && relatedCardView != null)
                        {
                            ClearRelatedCard();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates a full card view under the related card panel and scales it to the screen. The
        /// view is kept in relatedCardView so ClearRelatedCard can destroy it.
        /// </summary>
        public void ShowRelatedCard(Card card)
        {
            GameObject parentObject = this.relatedCardPanel.gameObject;
            UnityEngine.GameObject cardView = UICardViewFactory.CreateCard(card, UICardViewFactory.CardType.FullCard, parentObject);
            UICardView view = cardView.GetComponent<UICardView>();
            PositionFullCardView(view, this.relatedCardContainer);

            this.relatedCardView = view;
        }

        public void ClearRelatedCard()
        {
            if (this.relatedCardView != null)
            {
                UICardViewFactory.DestroyCardView(this.relatedCardView);
                this.relatedCardView = null;
            }
        }

        /// <summary>
        /// Sets a uniform x/y scale for the card view. In landscape it sizes the card's height in
        /// screen pixels to half the screen height. For example, a screen height of 1080, a
        /// background height of 1000 and a pixel adjustment of 2 give 540 / 500 = 1.08. In portrait
        /// it sizes the width to a third of the screen width. For example, a screen width of 750
        /// and a width of 500 with adjustment 1 give about 0.5. The z scale stays 1.
        /// </summary>
        void PositionFullCardView(UICardView view, GameObject container)
        {
            UIWidget background = view.resizeWidget;
            float scale = 1f;

            if (GameConstants.IsLandscape)
            {
                float actualWidth = background.height / UIRoot.GetPixelSizeAdjustment(view.gameObject);
                float desiredWidth = Screen.height * 0.5f;

                scale = desiredWidth / actualWidth;
            }
            else
            {
                float actualWidth = background.width / UIRoot.GetPixelSizeAdjustment(view.gameObject);
                float desiredWidth = Screen.width * 0.333f;

                scale = desiredWidth / actualWidth;
            }

            view.transform.localScale = new Vector3(scale, scale, 1f);
        }
        #endregion
    }
}
