/*
 * Runs the scripted tutorial inside the game view. It builds a game with fixed hands and stacked
 * decks, loads popup and decision data from JSON, and then answers view events (start of game,
 * phase changes, decisions, special actions) by showing popups, restricting choices and placing
 * hint arrows. Tutorial state is shared through IsTutorialMode, _tutorialDataModel and
 * ActiveArrow. SetupTutorialGame must run before the Handle* coroutines, because it loads the data
 * model they all query, and StopTutorial undoes that setup. The rest covers developer setup chosen
 * by OS account name, camera re-render on pause and focus, engine log forwarding, and the
 * Awake/OnDestroy lifecycle of the singleton, back button, multiplayer events and log delegates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using UnityEngine;

namespace Handelabra.Sentinels.View
{
    public partial class UIGameView : MonoBehaviour
    {
        /// <summary>
        /// Empty body: the developer dispatch in PerformPostGameStartTestingSetup calls it, but it
        /// changes nothing.
        /// </summary>
        private void PerformPostGameStartTestingSetupJohn()
        {
            // do nothing
        }

        #region Tutorial Setup

        /// <summary>
        /// Sets shouldStartGame to true so the caller starts the game at once. The turn takers come
        /// from setup, but the code below looks them up as "Bunker", "Legacy", "Tachyon" and
        /// "TheWraith", so setup must contain all four; each FindTurnTaker result is dereferenced
        /// directly.
        /// </summary>
        private Game SetupTutorialGame(NewGameDataContainer setup, ref bool shouldStartGame)
        {
            Debug.Log("Setting up Tutorial Game");

            // Persisted in player prefs before the game is built; StopTutorial sets it back to
            // false.
            PlayerPrefsX.SetBool(GameConstants.IsPlayingTutorialKey, true);

            shouldStartGame = true;
            // IsTutorialMode gates RemoveTutorialHintArrow and the ShouldRestrict/CanShow checks
            // at the end of the tutorial region.
            IsTutorialMode = true;

            // Must run before any Handle* coroutine, since it assigns _tutorialDataModel.
            SetupTutorialInterface();

            var game = new Game(setup.TurnTakerIdentifiers, setup.IsAdvanced, setup.PromoIdentifiers, null, isChallenge: setup.IsChallenge) { };

            // Bunker: Flak Cannon, External Combustion, Turret Mode, Maintenance Unit + Heavy Plating

            HeroTurnTaker bunker = game.FindTurnTaker("Bunker").ToHero();
            // ReplaceHand and StackDeck give each hero known cards, so the popup script, which is
            // keyed by phase, round and decision, meets the same game state every run.
            bunker.ReplaceHand(new[] { "FlakCannon", "ExternalCombustion", "TurretMode", "MaintenanceUnit" });
            bunker.StackDeck(new[] { "HeavyPlating" });

            // Legacy: Back Fist Strike, Flying Smash, The Legacy Ring, Next Evolution + Fortitude

            HeroTurnTaker legacy = game.FindTurnTaker("Legacy").ToHero();
            legacy.ReplaceHand(new[] { "BackFistStrike", "FlyingSmash", "TheLegacyRing", "NextEvolution" });
            legacy.StackDeck(new[] { "Fortitude" });

            // Tachyon: Pushing the Limits, Nimble Strike, Supersonic Response, Lightspeed Barrage

            HeroTurnTaker tachyon = game.FindTurnTaker("Tachyon").ToHero();
            tachyon.ReplaceHand(new[] { "PushingTheLimits", "NimbleStrike", "SupersonicResponse", "LightspeedBarrage" });
            tachyon.StackDeck(new[] { "AcceleratedAssault", "ResearchGrant", "BlindingSpeed", "SuckerPunch" });

            // Wraith: Throwing Knives, Utility Belt, Suture Self, Trust Fund + Mega Computer

            HeroTurnTaker wraith = game.FindTurnTaker("TheWraith").ToHero();
            wraith.ReplaceHand(new[] { "ThrowingKnives", "UtilityBelt", "SutureSelf", "TrustFund" });
            wraith.StackDeck(new[] { "MegaComputer" });

            // Velociraptor Pack, Volcanic Eruption stacked on the last turn taker's deck

            TurnTaker villain = game.TurnTakers.Last();
            // TurnTakers.Last() takes the final turn taker in game order rather than a villain
            // lookup, unlike PerformPostGameStartTutorialSetup, which uses
            // VillainTurnTakers.First().
            villain.StackDeck(new[] { "VelociraptorPack", "VolcanicEruption" });

            return game;
        }

        /// <summary>
        /// Undo stays off for the whole tutorial; StopTutorial turns it back on.
        /// </summary>
        private void SetupTutorialInterface()
        {
            AllowUndo(false);

            StopTutorialButton.gameObject.SetActive(true);
            TutorialPanel.gameObject.SetActive(true);
            // The portrait JSON is used only when the layout is portrait and that asset is
            // assigned; otherwise TutorialJSON is used, so TutorialJSON must always be set.
            if (GameConstants.IsPortrait && TutorialJSONPortrait != null)
            {
                this._tutorialDataModel = new TutorialDataModel(TutorialJSONPortrait.text);
            }

            else
            {
                this._tutorialDataModel = new TutorialDataModel(TutorialJSON.text);
            }
        }

        /// <summary>
        /// Runs after the game has started and stacks four more cards on the first villain's deck,
        /// apart from the deck stacking done before the start.
        /// </summary>
        private void PerformPostGameStartTutorialSetup()
        {
            TurnTaker villain = GameController.Game.VillainTurnTakers.First();

            villain.StackDeck(new[] { "BladeBattalion", "HastenDoom", "PoweredRemoteTurret", "FleshRepairNanites" });

        }

        public IEnumerator ShowPregameTutorialPopup()
        {
            // Yielding on StartCoroutine suspends this coroutine until the popup coroutine
            // finishes, so callers can wait for the popup to be dismissed.
            yield return StartCoroutine(TutorialPanel.ShowTutorialPopup(this._tutorialDataModel.PregamePopup));
        }

        public IEnumerator HandleTutorialStartOfGame(bool beforeTransition)
        {
            // A null phase with round 0 is the key this method uses for start-of-game popups;
            // beforeTransition picks the set shown before or after the transition.
            var popups = this._tutorialDataModel.FindPopupsForTurnPhase(null, 0, beforeTransition);
            foreach (var popup in popups)
            {
                yield return StartCoroutine(TutorialPanel.ShowTutorialPopup(popup));
            }
        }

        public IEnumerator HandleTutorialTurnPhaseChange(PhaseChangeAction action, bool beforeTransition)
        {
            Debug.Log($"HandleTutorialTurnPhaseChange: {action}, before = {beforeTransition}");

            var round = GameController.Game.Round;

            // From round 3 on, the temporary hide button flag is set; nothing here clears it
            // again.
            if (round >= 3)
            {
                this._tutorialAllowTemporaryHideButton = true;
            }

            // The end check comes before the popup lookup, so no popups for the ending phase are
            // shown once the tutorial has ended.
            if (this._tutorialDataModel.HasTutorialEnded(action.ToPhase, round))
            {
                StopTutorial();
                yield break;
            }

            var popups = this._tutorialDataModel.FindPopupsForTurnPhase(action.ToPhase, round, beforeTransition);
            foreach (var popup in popups)
            {
                yield return StartCoroutine(TutorialPanel.ShowTutorialPopup(popup));

                // The loop does not break after StopTutorial, so any later popups in the list are
                // still passed to ShowTutorialPopup.
                if (popup.EndTutorial)
                {
                    Analytics.LogEvent("Game Tutorial Completed", false, false);
                    StopTutorial();
                }
            }
        }

        /// <summary>
        /// Both the scripted end and the stop button come through here, so either one records the
        /// tutorial as completed in player prefs.
        /// </summary>
        private void StopTutorial()
        {
            PlayerPrefsX.SetBool(GameConstants.HasCompletedTutorialKey, true);
            PlayerPrefsX.SetBool(GameConstants.IsPlayingTutorialKey, false);

            this.IsTutorialMode = false;

            TutorialPanel.StopTutorial();

            StopTutorialButton.gameObject.SetActive(false);

            AllowUndo(true);
        }

        /// <summary>
        /// For each matching tutorial decision, in order, it tries a card restriction, then an
        /// answer index, then skip. The first that applies ends the loop. Example: an entry whose
        /// RestrictCardIdentifier is not among CardChoices but has RestrictAnswerIndex 2 restricts
        /// to answer 2.
        /// </summary>
        public IEnumerator HandleTutorialDecisionBefore(UIDecisionPresentation presentation)
        {
            var decision = presentation.Decision;
            
            var tutorialDecisions = this._tutorialDataModel.FindDecisions(GameController.Game, decision);

            foreach (var td in tutorialDecisions)
            {
                // When the named card is not offered, this entry's index and skip checks still run
                // before the next entry is tried.
                if (td.RestrictCardIdentifier != null && presentation.CardChoices.Any(c => c.Identifier == td.RestrictCardIdentifier))
                {
                    presentation.RestrictChoicesToIdentifier(td.RestrictCardIdentifier, td.InteractionHint, td.EnforcedInteraction);
                    break;
                }

                if (td.RestrictAnswerIndex.HasValue)
                {
                    presentation.RestrictAnswerIndex(td.RestrictAnswerIndex.Value, td.InteractionHint, td.EnforcedInteraction);
                    break;
                }

                if (td.RestrictToSkip)
                {
                    presentation.RestrictToSkip(td.InteractionHint, td.EnforcedInteraction);
                    break;
                }
            }

            // Yields one frame even when no restriction applied, so callers can always wait on it.
            yield return null;
        }

        /// <summary>
        /// Shows the Popups of the first entry that has no card restriction or whose restricted
        /// card is among the choices; entries naming a card that is not offered are skipped.
        /// </summary>
        public IEnumerator HandleTutorialDecisionPopups(UIDecisionPresentation presentation)
        {
            var decision = presentation.Decision;

            var tutorialDecisions = this._tutorialDataModel.FindDecisions(GameController.Game, decision);

            foreach (var td in tutorialDecisions)
            {
                var showPopups = true;

                if (td.RestrictCardIdentifier != null && presentation.CardChoices.All(c => c.Identifier != td.RestrictCardIdentifier))
                {
                    showPopups = false;
                }

                if (showPopups)
                {
                    foreach (var popup in td.Popups)
                    {
                        // Stops the rest of the list once the player has answered, even while the
                        // popups are still being shown.
                        if (presentation.Decision.Completed)
                        {
                            break;
                        }

                        yield return StartCoroutine(TutorialPanel.ShowTutorialPopup(popup));
                    }

                    // Only one entry's popups are shown per decision.
                    break;
                }
            }
        }

        /// <summary>
        /// Unlike HandleTutorialDecisionPopups, it shows the SelectionPopups of every matching
        /// entry, not just the first.
        /// </summary>
        public IEnumerator HandleTutorialDecisionSelectionPopups(UIDecisionPresentation presentation)
        {
            var decision = presentation.Decision;

            var tutorialDecisions = this._tutorialDataModel.FindDecisions(GameController.Game, decision);

            foreach (var td in tutorialDecisions)
            {
                foreach (var popup in td.SelectionPopups)
                {
                    // This break leaves only the inner loop, but once the decision is completed
                    // each later entry's loop breaks before showing anything.
                    if (presentation.Decision.Completed)
                    {
                        break;
                    }

                    yield return StartCoroutine(TutorialPanel.ShowTutorialPopup(popup));
                }
            }
        }
        
        public IEnumerator HandleTutorialDecisionAfter(UIDecisionPresentation presentation)
        {
            var shouldClear = false;

            var tutorialDecisions = this._tutorialDataModel.FindDecisions(GameController.Game, presentation.Decision);

            foreach (var td in tutorialDecisions)
            {
                // An OR over all matching entries, so ClearPopups runs at most once even if
                // several entries ask for it.
                shouldClear = shouldClear || td.ClearPopupsAfter;
            }

            if (shouldClear)
            {
                yield return StartCoroutine(TutorialPanel.ClearPopups());
            }
        }

        public IEnumerator HandleTutorialSpecialActionEvent(TutorialSpecialAction specialAction, string parameter = null)
        {
            // parameter defaults to null and goes to the lookup unchanged.
            var events = this._tutorialDataModel.FindSpecialActionEvents(GameController.Game, specialAction, parameter);
            foreach (var actionEvent in events)
            {
                // An event with no interaction hint removes the current arrow before its popups
                // are shown.
                if (actionEvent.InteractionHint == TutorialInteractionHint.None)
                {
                    RemoveTutorialHintArrow();
                }

                foreach (var popup in actionEvent.Popups)
                {
                    yield return StartCoroutine(TutorialPanel.ShowTutorialPopup(popup));
                }
            }
        }

        public void StopTutorialPressed()
        {
            StopTutorial();
        }

        /// <summary>
        /// An explicit interactionHint wins over the presentation's hint. Trash and Meanwhile
        /// ignore view and anchor to the active hero's discard pile or the hidden-decision button.
        /// None, and any hint not listed, leave prefab null, so the old arrow is removed and no new
        /// one is added.
        /// </summary>
        public void ShowTutorialHintArrow(GameObject view, UIDecisionPresentation presentation, TutorialInteractionHint? interactionHint = null)
        {
            GameObject prefab = null;

            if (!interactionHint.HasValue)
            {
                interactionHint = presentation.TutorialInteractionHint;
            }

            switch (interactionHint.Value)
            {
                case TutorialInteractionHint.SingleClick:
                    prefab = this.AnimatedArrowSingleClickPrefab;
                    break;

                case TutorialInteractionHint.DoubleClick:
                    prefab = this.AnimatedArrowDoubleClickPrefab;
                    break;

                case TutorialInteractionHint.DragUp:
                    prefab = this.AnimatedArrowDragUpPrefab;
                    break;

                case TutorialInteractionHint.None:
                    prefab = null;
                    break;

                case TutorialInteractionHint.Trash:
                    prefab = this.AnimatedArrowSingleClickPrefab;
                    view = Instance.heroLayout.ActiveHeroPanelLocation.DiscardPileLocation.gameObject;
                    break;

                case TutorialInteractionHint.Meanwhile:
                    prefab = this.AnimatedArrowSingleClickPrefab;
                    view = Instance.ShowHiddenDecisionDialogButton.gameObject;
                    break;
            }

            // Get rid of an old one if it exists
            if (this.ActiveArrow != null)
            {
                RemoveTutorialHintArrow();
            }

            if (prefab != null)
            {
                // NGUITools.AddChild instantiates the prefab under the tutorial panel; SetAnchor
                // ties the arrow widget to the target object so it follows its position.
                this.ActiveArrow = NGUITools.AddChild(TutorialPanel.gameObject, prefab);
                this.ActiveArrow.GetComponent<UIWidget>().SetAnchor(view.gameObject);
            }
        }

        public void RemoveTutorialHintArrow()
        {
            // Clearing ActiveArrow after Destroy keeps later calls from touching a destroyed
            // object.
            if (this.IsTutorialMode && this.ActiveArrow != null)
            {
                Destroy(this.ActiveArrow);
                this.ActiveArrow = null;
            }
        }

        public bool ShouldRestrictFullCardPanel()
        {
            // True only in tutorial mode, in round 1, on Legacy's turn.
            return (this.IsTutorialMode && GameController.Game.Round == 1 && GameController.ActiveTurnTaker.Identifier == "Legacy");
        }

        public bool CanShowFullCard(string identifier)
        {
            // Same window as ShouldRestrictFullCardPanel. In the play-card phase only
            // BackFistStrike may be shown, and in the use-power phase only LegacyCharacter.
            // Example: round 1, Legacy, play phase, "FlyingSmash" gives false. Other phases in
            // that window, and every other case, give true.
            if (this.IsTutorialMode && GameController.Game.Round == 1 && GameController.ActiveTurnTaker.Identifier == "Legacy")
            {
                var phase = GameController.ActiveTurnPhase;
                if (phase.IsPlayCard)
                {
                    return identifier == "BackFistStrike";
                }
                if (phase.IsUsePower)
                {
                    return identifier == "LegacyCharacter";
                }
            }
            return true;
        }

        public bool ShouldRestrictHeroDetailPopup()
        {
            // In tutorial mode it restricts in rounds 1 and 2 on any turn, and on villain turns in
            // every round.
            return (this.IsTutorialMode && (GameController.Game.Round < 3 || GameController.ActiveTurnTaker.IsVillain));
        }

        #endregion

        public static UIGameView Instance
        {
            // Set by the first Awake and set to null in OnDestroy.
            get { return _instance; }
        }

        public GameController GameController { get; private set; }

        public bool IsFastForwarding { get; set; }

        public bool IsFastForwardingProgrammatically { get; set; }

        public bool CanShowDialogs
        {
            get { return _canShowDialogs; }
        }

        #region Testing

        /// <summary>
        /// Chooses a developer setup by OS account name, with any other name going to the final
        /// branch. The branches using out must assign shouldStartGame; the ref branches may leave
        /// the caller's value as it is.
        /// </summary>
        private Game SetupTestingGame(ref bool shouldStartGame)
        {
            Game game = null;

            if (Environment.UserName == "devuser1")
            {
                game = SetupTestingGameJohn(ref shouldStartGame);
            }
            else if (Environment.UserName == "devuser2" || Environment.UserName == "devuser3")
            {
                game = SetupTestingGameJeanMarc(out shouldStartGame);
            }
            else if (Environment.UserName == "devuser4")
            {
                game = SetupTestingGameDavid(ref shouldStartGame);
            }
            else
            {
                game = SetupTestingGameJennifer(out shouldStartGame);
            }

            // Runs only when a game was built, a multiplayer room is open and developer setup is
            // enabled. It then publishes the identifiers of the villain, hero and environment turn
            // takers as room properties, in game.TurnTakers order.
            if (game != null && MultiplayerManager.IsInRoom && MultiplayerManager.Instance.UseDeveloperSetup)
            {
                IEnumerable<string> villainIdentifiers = from t in game.TurnTakers
                                                         where t.IsVillain
                                                         select t.Identifier;
                IEnumerable<string> heroIdentifiers = from t in game.TurnTakers
                                                      where t.IsHero
                                                      select t.Identifier;
                IEnumerable<string> environmentIdentifiers = from t in game.TurnTakers
                                                             where t.IsEnvironment
                                                             select t.Identifier;

                MultiplayerManager.SetRoomCommaSeparatedProperty("C3", villainIdentifiers);
                MultiplayerManager.SetRoomCommaSeparatedProperty("C1", heroIdentifiers);
                MultiplayerManager.SetRoomCommaSeparatedProperty("C4", environmentIdentifiers);
                MultiplayerManager.SetRoomProperty("C2", true);
                MultiplayerManager.SetRoomProperty("oh", false);
            }

            return game;
        }

        /// <summary>
        /// Dispatches by OS account name like SetupTestingGame; only one branch receives the game.
        /// </summary>
        private void PerformPostGameStartTestingSetup(Game game)
        {
            if (Environment.UserName == "devuser1")
            {
                PerformPostGameStartTestingSetupJohn();
            }
            else if (Environment.UserName == "devuser2" || Environment.UserName == "devuser3")
            {
                PerformPostGameStartTestingSetupJeanMarc(game);
            }
            else
            {
                PerformPostGameStartTestingSetupJennifer();
            }
        }
        #endregion

        private void ForceCameraRender()
        {
            // Does nothing without a UI camera or without a target texture; otherwise it discards
            // the old texture contents and renders once.
            if (this.UICamera != null && this.UICamera.targetTexture != null)
            {
                this.UICamera.targetTexture.DiscardContents();
                this.UICamera.Render();
            }
        }

        /// <summary>
        /// Unity calls this on pause and resume; the camera is re-rendered in both cases.
        /// </summary>
        private void OnApplicationPause(bool pauseStatus)
        {
            ForceCameraRender();
        }

        private void OnApplicationFocus(bool focusStatus)
        {
            ForceCameraRender();
        }

        /// <summary>
        /// Each engine log level goes both to the Unity console and to the log file; OnDestroy
        /// detaches these handlers from Log's delegates.
        /// </summary>
        private void EngineLogDebugHandler(string message)
        {
            Debug.Log(@"ENGINE DEBUG: " + message);
            WriteLogFileOutput(message, true);
        }

        private void EngineLogWarningHandler(string message)
        {
            Debug.LogWarning(@"ENGINE WARNING: " + message);
            WriteLogFileOutput("WARNING: " + message, true);
        }

        private void EngineLogErrorHandler(string message)
        {
            Debug.LogError(@"ENGINE ERROR: " + message);
            WriteLogFileOutput("ERROR:" + message, true);
        }

        private void OnDestroy()
        {
            // The flag keeps the back-button unregister from running more than once.
            if (_isRegisteredForBackButton)
            {
                MenuController.UnregisterForBackButton(this);
                _isRegisteredForBackButton = false;
            }

            if (MultiplayerManager.Initialized)
            {
              // Handlers are detached only when the manager is initialized and has a client.
              if (MultiplayerManager.Instance.Client != null) {
                MultiplayerManager.Instance.Client.OnRemoteUndo -= RemoteUndo;
                // Removing with new delegate instances works because C# delegate equality compares
                // the target and method, not the instance.
                MultiplayerManager.Instance.Client.OnSyncRequest -= new SentinelsClient.SyncRequestHandler(HandleOnSyncRequest);
                MultiplayerManager.Instance.Client.OnSyncResponse -= new SentinelsClient.SyncResponseHandler(HandleOnSyncResponse);
                MultiplayerManager.Instance.Client.OnPlayerLeft -= new SentinelsClient.PlayerLeftHandler(HandleOnPlayerLeft);
                MultiplayerManager.Instance.Client.OnPropertiesChanged -= new SentinelsClient.PropertiesChangedHandler(MultiplayerPropertiesChanged);
              }
            }

            Log.DebugDelegate -= EngineLogDebugHandler;
            Log.WarningDelegate -= EngineLogWarningHandler;
            Log.ErrorDelegate -= EngineLogErrorHandler;

            // Runs after the log delegates are detached, so no engine message arrives after the
            // file is closed.
            CloseLogFileOutput();

            _instance = null;
        }

        private void ClearMultiplayerState()
        {
            // Resets the shared decision manager and drops any pending remote undo votes.
            MultiplayerManager.Instance.DecisionManager.ClearState();
            _remoteUndoVotes.Clear();
        }

        private void Awake()
        {
            // Only the first view to wake becomes Instance; later ones still register for the back
            // button.
            if (_instance == null)
            {
                _instance = this;
            }
            MenuController.RegisterForBackButton(this);
            _isRegisteredForBackButton = true;

            // Caps the frame rate at 60 and sets a process-wide environment variable before any
            // game setup.
            Application.targetFrameRate = 60;
            Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
            // Static assignment: the card view factory reads its prefabs from this view's
            // CardPrefabs.
            UICardViewFactory.CardPrefabs = CardPrefabs;

            HideFastForwarding();
        }
    }
}
