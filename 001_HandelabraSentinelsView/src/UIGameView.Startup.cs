/*
 * Builds the game screen when the view starts. It picks where the game comes from: a developer
 * test setup, new-game data left by the menu, or the saved continue file. It then creates a
 * GameController wired to this view's handlers and a character panel for each villain, hero and
 * the environment. Finally it runs InitializeView as a coroutine to lay out cards and start or
 * resume play. Undo takes a similar path: LoadUndoFile tears down dialogs, coroutines and the old
 * controller, builds a new controller from the saved state, reconfigures the existing panels and
 * runs InitializeView again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Controller.Achievements;
using Handelabra.Sentinels.Engine.Model;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Handelabra.Sentinels.View
{
    public partial class UIGameView
    {
        private void Start()
        {
            MemoryHelper.DebugPrintReport();
            this.WriteLogFileOutput("GameView Start");

            // Engine log output is routed through this view's handlers from here on, so even the
            // set-up below is logged through them.
            Log.DebugDelegate += this.EngineLogDebugHandler;
            Log.WarningDelegate += this.EngineLogWarningHandler;
            Log.ErrorDelegate += this.EngineLogErrorHandler;

            
            // The three flags are read at the end by InitializeView. A new game is started only
            // when shouldStartGame is true. A loaded game is resumed only when shouldRunGame is
            // true and shouldStartGame is false.
            Game game = null;
            bool shouldStartGame = true;
            bool shouldRunGame = true;
            bool isDeveloperSetup = false;

            NewGameDataContainer newGameManager = NewGameDataContainer.Instance;
            // ToFileTimeUtc returns a long, and the cast keeps only its low 32 bits in the default
            // unchecked context, so the seed can be negative. It is replaced only when the
            // new-game container supplies its own seed.
            int seed = (int)DateTime.Now.ToFileTimeUtc();


            // Because && binds tighter than ||, this reads as (no container and no menu) or (in a
            // room that asks for developer setup). A multiplayer developer room therefore takes
            // this branch even when a container exists.
            if (newGameManager == null && MenuController.Instance == null || (MultiplayerManager.IsInRoom && MultiplayerManager.Instance.UseDeveloperSetup))
            {
                Debug.Log("Setting up game with developer testing method");
                isDeveloperSetup = true;
                game = SetupTestingGame(ref shouldStartGame);
                // A test game must not leave an older continue file behind, so it is removed
                // before play.
                GameSerializer.RemoveContinue();
            }
            else if (newGameManager != null)
            {
                Debug.Log("Found new game data container");
                

                if (newGameManager.RandomSeed != null)
                {
                    Debug.Log("Random seed is " + newGameManager.RandomSeed);
                    seed = newGameManager.RandomSeed.Value;
                }
                else
                {
                    Debug.Log("Using date based seed: " + seed);
                }


                if (newGameManager.IsTutorial)
                {
                    AllowUndo(false);
                    game = SetupTutorialGame(newGameManager, ref shouldStartGame);
                }
                else
                {
                    Debug.Log("Multiplayer: " + MultiplayerManager.IsInRoom);

                    // For a challenge game against this specific villain character, the promo
                    // identifier for "Spite" is forced before the Game is built.
                    if (newGameManager.IsChallenge && newGameManager.VillainCharacter == "GloomWeaverSkinWalkerCharacter")
                    {
                        newGameManager.VillainIdentifiers.Replace("GloomWeaver", "Spite");
                        newGameManager.PromoIdentifiers["Spite"] = "SpiteAgentOfGloomCharacter";
                    }

                    // The seed passed here is the one picked above, so the engine's random order
                    // follows the container's seed when one was given.
                    game = new Game(newGameManager.TurnTakerIdentifiers, newGameManager.IsAdvanced, newGameManager.PromoIdentifiers, seed, MultiplayerManager.IsInRoom, null, newGameManager.FoilIdentifiers, newGameManager.AdvancedIdentifiers, newGameManager.IsChallenge, newGameManager.ChallengeIdentifiers);
                    // Spectators never get the start button, so only participants can begin the
                    // game.
                    if (!MultiplayerManager.IsSpectating)
                    {
                        StartGameButton.gameObject.SetActive(true);
                    }

                    PlayerPrefsX.SetBool(GameConstants.IsPlayingTutorialKey, false);
                }



                // Any older continue file is removed before the new game is saved over the same
                // continue name below.
                GameSerializer.RemoveContinue();
                
                if (newGameManager.PeriodicalObjectID != null)
                {
                    Debug.Log("Periodical ID is " + newGameManager.PeriodicalObjectID);
                    game.PeriodicalObjectID = newGameManager.PeriodicalObjectID;
                    // The attempt is counted as soon as the game is created, before any turn is
                    // played.
                    ScenarioManager.IncrementNumberOfAttemptsForPeriodical(newGameManager.PeriodicalObjectID, game.IsMultiplayer);
                }

                // The freshly built game is saved as the continue file right away, so quitting
                // before the first action still resumes this game.
                GameSerializer.SaveGame(game, GameConstants.ContinueFilename, true);
                Analytics.LogStartGame(game, newGameManager.IsTutorial, false);

                // The container is destroyed once its data has been turned into a saved game.
                DestroyObject(newGameManager.gameObject);
                newGameManager = null;

                // When an intro controller is in the scene, both flags are cleared. InitializeView
                // then only lays out the view and neither starts nor resumes play.
                GameIntroViewController giv = FindObjectOfType<GameIntroViewController>();
                if (giv != null)
                {
                    shouldStartGame = false;
                    shouldRunGame = false;
                }
            }
            else if (GameSerializer.HasContinue())
            {
                Debug.Log("Loading continue file!");
                game = GameSerializer.LoadContinue();
                if (game != null)
                {
                    this.WriteLogFileOutput("***** LOADED CONTINUE FILE *****", true);
                    Debug.Log("Continue file random seed is " + game.RandomSeed);

                    // A continue file whose game has no active turn taker was saved before play
                    // began, so it is started as new; otherwise it is resumed.
                    shouldStartGame = game.ActiveTurnTaker == null;

                    // Tutorial mode is restored from player prefs only offline; in a room it is
                    // always off.
                    this.IsTutorialMode = (!MultiplayerManager.IsInRoom && PlayerPrefsX.GetBool(GameConstants.IsPlayingTutorialKey, GameConstants.IsPlayingTutorialDefaultValue));
                    if (this.IsTutorialMode)
                    {
                        this.SetupTutorialInterface();
                    }
                    Analytics.LogStartGame(game, this.IsTutorialMode, true);

                    if (MultiplayerManager.IsInRoom)
                    {
                        MultiplayerManager.RegainControlOfLastHeroes();
                    }
                }
                else
                {
                    // Returning here skips all panel and controller set-up, so nothing below runs
                    // with a null game.
                    Debug.LogError("Failed to load continue file.");

                    //back to the menu
                    MenuController.PopToRootViewController();
                    return;
                }
            }
            else
            {
                // With no developer case, no container and no continue file, there is nothing to
                // show, so any continue state is removed and the player goes back to the menu.
                GameSerializer.RemoveContinue();
                Debug.LogError("No game setup information found!");

                //back to the menu
                MenuController.PopToRootViewController();
                return;
            }

            // In the continue and developer branches the seed is still the time-based value from
            // above, not the loaded game's own seed.
            ResourceHelper.InitializeResourceNameRandomizer(seed);
            ResourceHelper.GenerateNewGuiseIndex();

            //setup gamecontroller
            this.SetupGameController(game);

            //update hud
            this.UpdateHUD();
            
            // depthIndex stacks panel depths in creation order. For example, in landscape with two
            // villains and four heroes, the common villain panel keeps its own depth, the villains
            // get +1 and +2, the heroes +3 to +6 and the environment +7.
            int depthIndex = 0;
            if (GameConstants.IsLandscape && game.VillainTurnTakers.Count() > 1)
            {
                this.villainPanel = this.SetupCommonVillainCharacterPanel();
                depthIndex++;
            }

            foreach (TurnTaker turnTaker in game.VillainTurnTakers)
            {
                var panel = this.SetupCharacterPanel(turnTaker);
                panel.GetComponent<UIPanel>().depth += depthIndex;
                villainPanels.Add(turnTaker.Identifier, panel);

                depthIndex++;
            }

            // With exactly one villain, its own panel serves as villainPanel. With several
            // villains in landscape, the common panel set above serves instead.
            if (villainPanels.Count == 1)
            {
                this.villainPanel = villainPanels.Values.First();
            }

            foreach (HeroTurnTaker turnTaker in game.HeroTurnTakers)
            {
                var panel = this.SetupCharacterPanel(turnTaker);
                panel.GetComponent<UIPanel>().depth += depthIndex;
                depthIndex++;
                heroPanels.Add(turnTaker.Identifier, panel);
            }

            // The environment panel is created last, so it gets the highest depth offset.
            this.environmentPanel = this.SetupCharacterPanel(GameController.FindEnvironmentTurnTakerController().TurnTaker);
            this.environmentPanel.GetComponent<UIPanel>().depth += depthIndex;

            this.UpdateAllPanels();

            //set layout
            this.SetupLayoutForPlayerCount();

            //set active turn taker
            if (GameController.ActiveTurnPhase == null)
            {
                villainLayout.gameObject.SetActive(true);
                heroLayout.gameObject.SetActive(false);
                environmentLayout.gameObject.SetActive(false);
            }
            else
            {
                heroLayout.gameObject.SetActive(GameController.ActiveTurnPhase.IsHero);
                villainLayout.gameObject.SetActive(GameController.ActiveTurnPhase.IsVillain);
                environmentLayout.gameObject.SetActive(GameController.ActiveTurnPhase.IsEnvironment);
            }

            
            var envTT = GameController.FindEnvironmentTurnTakerController().TurnTaker;
            // Unity's global random generator is seeded with the game seed just before the
            // environment textures are set up, so any Unity random draws from here repeat for the
            // same seed.
            UnityEngine.Random.InitState(seed);
            this.InitializeStaticEnvironmentTextures(envTT);

            this.UpdateFromOptions();

            // Only the first turn taker's identifier is checked here, while the Guise check below
            // looks at every turn taker.
            if (game.TurnTakers.First().Identifier == "KaargraWarfang")
            {
                EffectsHelper.LoadExpansionEffectsController("BloodswornAudioController", "WrathOfTheCosmos");
                EffectsHelper.PlayEffect(GameConstants.BloodswornCrowdLoopSoundID, null, true);
                // The crowd sound is started as a loop, and the voices run on this view's
                // coroutines, so StopAllCoroutines during undo also stops them.
                this.StartCoroutine(this.BloodswornVoices());
            }

            if (game.TurnTakers.Any(tt => tt.Identifier == "Guise"))
            {
                EffectsHelper.LoadExpansionEffectsController("GuiseAudioController", "MiniPack3");
            }

            //setup view
            this.StartCoroutine(
                this.InitializeView(shouldStartGame, shouldRunGame, isDeveloperSetup)
            );

            // The chat button stays hidden until InitializeView resumes a running game in a room.
            this.TextChatButton.gameObject.SetActive(false);
            if (MultiplayerManager.IsInRoom)
            {
                MultiplayerManager.Instance.Client.OnRemoteUndo += this.RemoteUndo;
                MultiplayerManager.Instance.Client.OnSyncRequest += HandleOnSyncRequest;
                MultiplayerManager.Instance.Client.OnSyncResponse += HandleOnSyncResponse;
                MultiplayerManager.Instance.Client.OnPlayerLeft += HandleOnPlayerLeft;
                MultiplayerManager.Instance.Client.OnPropertiesChanged += this.MultiplayerPropertiesChanged;

                // The "x" player property is read first and then cleared, so a nonzero value is
                // acted on once and a later start of this view does not see it again.
                byte needsResync = MultiplayerManager.GetPlayerProperty<byte>("x");
                MultiplayerManager.SetPlayerProperty("x", null);
                if (needsResync != 0 /* if it was currently set */)
                {
                    this.ClearMultiplayerState();
                    // Only the room master clears the shared final-decision answer queue; other
                    // players clear only their local multiplayer state.
                    if (MultiplayerManager.IsRoomMaster)
                    {
                        MultiplayerManager.ClearFinalDecisionAnswerQueue();
                    }
                }
            }
        }
        /// <summary>
        /// Every engine coroutine is started through this view's StartCoroutine, so they all belong
        /// to this MonoBehaviour and stop with StopAllCoroutines. ExhaustCoroutine lets the engine
        /// run an enumerator synchronously instead.
        /// </summary>
        private void SetupGameController(Game game)
        {
            GameController = new GameController(game);
            GameController.StartCoroutine = this.StartCoroutine;
            GameController.ExhaustCoroutine = ExhaustCoroutine;
            GameController.OnWillPerformAction += this.WillPerformAction;
            GameController.OnDidPerformAction += this.DidPerformAction;
            GameController.OnWillApplyActionChanges += this.WillApplyActionChanges;
            GameController.OnDidApplyActionChanges += this.DidApplyActionChanges;
            GameController.OnMakeDecisions += this.MakeDecisions;
            GameController.OnSendMessage += this.ReceiveMessage;
            GameController.OnGetPersistentValueFromView += this.GetPersistentValueFromPlayerPrefs;
            GameController.OnSetPersistentValueInView += this.SetPersistentValueInPlayerPrefs;
        }

        /// <summary>
        /// Detaches the engine delegates and drops the controller, so the old engine can no longer
        /// call into the view after an undo replaces it. SetupGameController must run again before
        /// GameController is used.
        /// </summary>
        private void CleanupGameController()
        {
            GameController.StartCoroutine = null;
            GameController.ExhaustCoroutine = null;
            GameController.OnWillPerformAction -= this.WillPerformAction;
            GameController.OnDidPerformAction -= this.DidPerformAction;
            GameController.OnWillApplyActionChanges -= this.WillApplyActionChanges;
            GameController.OnDidApplyActionChanges -= this.DidApplyActionChanges;
            GameController.OnMakeDecisions -= this.MakeDecisions;
            GameController.OnSendMessage -= this.ReceiveMessage;
            GameController = null;
        }

        /// <summary>
        /// Waits for the platform's achievement list for up to five seconds of frame time. It loads
        /// engine controllers only for identifiers starting with "Base_", and pushes up any
        /// incremental progress tracked locally that is ahead of the platform's.
        /// </summary>
        private IEnumerator LoadAchievements()
        {
            bool finished = false;
            float timeout = 5f;
            AchievementHelper.GetEngineAchievements(delegate (IEnumerable<Achievement> achievements)
            {
                if (achievements != null)
                {
                    IEnumerable<Achievement> baseGameAchievements = achievements.Where(a => a.Identifier.StartsWith("Base_"));
                    if (baseGameAchievements.Count() > 0)
                    {
                        Debug.Log("Calling LoadAchievementControllers with " + baseGameAchievements.Count() + " achievements");
                        IEnumerable<AchievementControllerBase> results = this.GameController.LoadAchievementControllers(baseGameAchievements);

                        //only track updates for incremental achievements, other types need to be sent the exact right trigger
                        IEnumerable<IncrementalAchievementController> incrementalTracking = results.Where(c => c is IncrementalAchievementController).Select(c => (IncrementalAchievementController)c);
                        foreach (IncrementalAchievementController incremental in incrementalTracking)
                        {
                            Achievement achievement = achievements.Where(a => a.Identifier == incremental.Achievement.Identifier).FirstOrDefault();
                            if (achievement != null)
                            {
                                double gamePercent = achievement.PercentComplete;
                                double localPercent = incremental.GetProgress();
                                // Progress is only ever raised. For example, a platform value of
                                // 40 and a local value of 60 sends 60, while a local value of 30
                                // sends nothing.
                                if (localPercent > gamePercent)
                                {
                                    AchievementHelper.IncrementAchievement(achievement.Identifier, localPercent, false);
                                }
                            }
                        }
                    }
                }

                // The callback sets the flag even when the list is null or empty, so the wait
                // below ends as soon as the platform answers.
                finished = true;
            }, true);

            // The timeout counts down by each frame's deltaTime, so roughly five seconds of frames
            // pass before giving up.
            while (!finished && timeout > 0)
            {
                yield return null;
                timeout -= UnityEngine.Time.deltaTime;
            }

            if (timeout <= 0)
            {
                Debug.LogWarning("LoadAchievements timed out!");
            }

            yield break;
        }

        /// <summary>
        /// Steps the given enumerator to its end within one call and discards whatever it yields.
        /// Only this enumerator advances; yielded values are not run.
        /// </summary>
        public void ExhaustCoroutine(IEnumerator e)
        {
            while (e.MoveNext())
            {
                //exhaust
            }
        }

        /// <summary>
        /// In a room the undo key is sent to the other players rather than loaded here directly.
        /// </summary>
        public void Undo(UndoManager.UndoFile undoFile)
        {
            Analytics.LogSelectUndo(undoFile);
            if (MultiplayerManager.IsInRoom)
            {
                MultiplayerManager.SendUndo(undoFile.Key);
            }
            else
            {
                this.LoadUndoFile(undoFile.Key);
            }
        }

        /// <summary>
        /// Replaces the running game with the state saved under key. The undo files to delete are
        /// worked out from the current game before it is replaced. wasResync stops the periodical
        /// from being marked as having used undo.
        /// </summary>
        private void LoadUndoFile(string key, bool wasResync = false)
        {
            Debug.Log("LoadUndoFile: " + key);

            //get files to delete and save off other matching undo files
            var undoFilesToDelete = UndoManager.FindUndoFilesToDelete(GameController.Game, key);
            // This must be read from the old game before the load replaces GameController.
            var wasGuiseTurn = GameController.Game.ActiveTurnTaker.Identifier == "Guise" && !key.Contains("Guise");

            //load new game state
            var game = GameSerializer.LoadGame(key);
            if (game != null)
            {
                this.WriteLogFileOutput("***** LOADED UNDO FILE: " + key + " *****", true);
                Debug.Log("Loaded undo file, active turn phase is: " + game.ActiveTurnPhase);
                // Undo files hold the state at the start of a phase, before any of its actions
                // (or at the end of the phase before it), so the loaded phase is run again.

                //turn off undo dialog and clean up undo files
                UndoDialog.gameObject.SetActive(false);
                // Undo files made after the restored point are removed, and the continue file is
                // updated to the loaded game.
                UndoManager.UpdateContinueAndRemoveUndoFiles(game, undoFilesToDelete);

                //turn off all dialogs and clean up any state relating to them
                while (_decisionLists.Count > 0)
                {
                    var list = _decisionLists.Pop();
                    list.Clear();
                    list.gameObject.SetActive(false);
                    Destroy(list.gameObject);
                }

                decisionWindow.Clear();
                decisionWindow.gameObject.SetActive(false);

                yesNoDialog.Clear();
                yesNoDialog.gameObject.SetActive(false);

                powerConfirmDialog.Clear();
                powerConfirmDialog.gameObject.SetActive(false);

                _temporarilyHiddenDecisionDialogs.Clear();
                ShowHiddenDecisionDialogButton.gameObject.SetActive(false);

                ClearRelatedCard();

                //stop everything related to past game
                UIGameActionFactory.Instance.StopAllCoroutines();
                UIGameActionFactory.Instance.GetComponent<UIPlayCardAction>().HideAllAssociatedCards();
                UIGameActionFactory.Instance.GetComponent<UIDealDamageAction>().ClearModifiers();
                HidePrompt();
                HideBlockingText();
                HideActionHint();
                HideHeroDetailPopup(false);
                SetSkipButtonEnabled(false, null);

                this._otherHeroDecisionPresentation = null;
                this.temporaryView = null;
                this.FocusedVillainTeamTurnTaker = null;
                ClearCharacterPanelHighlights();
                // Card views still under the temporary full-card panel are returned to the card
                // view factory so none stay on screen.
                UICardView[] remainingCardViews = TemporaryFullCardPanel.GetComponentsInChildren<UICardView>();
                foreach (var v in remainingCardViews)
                {
                    UICardViewFactory.DestroyCardView(v);
                }

                if (MultiplayerManager.IsInRoom)
                {
                    ClearMultiplayerState();
                }

                // This stops every coroutine the old engine started through this view, and it has
                // to happen before CleanupGameController so no engine step runs against a
                // controller that has been dropped.
                base.StopAllCoroutines();
                CleanupGameController();

                //create new gamecontroller
                this.SetupGameController(game);

                //set active turn taker
                heroLayout.gameObject.SetActive(GameController.ActiveTurnPhase.IsHero);
                villainLayout.gameObject.SetActive(GameController.ActiveTurnPhase.IsVillain);
                environmentLayout.gameObject.SetActive(GameController.ActiveTurnPhase.IsEnvironment);
                // Existing panels are reused and rebound to the loaded game's turn takers by
                // identifier. A key with no matching turn taker, such as the common villain panel,
                // is left unchanged.
                foreach (var id in characterPanels.Keys)
                {
                    TurnTaker turnTaker = game.TurnTakers.Where(tt => tt.Identifier == id).FirstOrDefault();
                    if (turnTaker != null)
                    {
                        characterPanels[id].ConfigureWithTurnTaker(turnTaker);
                    }
                }
                UpdateAllPanels();

                UpdateFromOptions();

                // The loaded game is always resumed with its current phase run again, never
                // started as a new game.
                base.StartCoroutine(this.InitializeView(false, true, false));

                Instance.ShowFastForwardingNow();

                // A resync load does not count as the player choosing to undo a periodical.
                if (game.PeriodicalObjectID != null && !wasResync)
                {
                    ScenarioManager.SetUsedUndoForPeriodical(game.PeriodicalObjectID, true, game.IsMultiplayer, true);
                }

                if (wasGuiseTurn)
                {
                    StartCoroutine(EffectsHelper.PlayGuiseEffect("GuiseUndo", 0.2f));
                }
            }
            else
            {
                Debug.LogError("Failed to load undo file: " + key);
            }
        }

        /// <summary>
        /// Tutorial mode always disables the undo button, whatever is passed in.
        /// </summary>
        public void AllowUndo(bool allowed)
        {
            this.hudBar.undoButton.isEnabled = (allowed && !this.IsTutorialMode);
        }

        /// <summary>
        /// Input stays disabled while achievements load and panels and cards are set up, and is
        /// enabled again only once every layout's active state has been restored.
        /// </summary>
        private IEnumerator InitializeView(bool shouldStartGame, bool shouldRunGame, bool isDeveloperSetup, bool shouldEnterNextTurnPhase = false)
        {
            SetUserInteractionEnabled(false);

            yield return StartCoroutine(this.LoadAchievements());

            this.currentView = UIGameView.Instance.TurnTakerLayoutForTurnPhase(GameController.ActiveTurnPhase);

            //this block of stuff is required to cause the panels to load the correct character skins
            bool heroActive = heroLayout.gameObject.activeSelf;
            heroLayout.gameObject.SetActive(true);
            bool villainActive = villainLayout.gameObject.activeSelf;
            villainLayout.gameObject.SetActive(true);
            bool environmentActive = environmentLayout.gameObject.activeSelf;
            environmentLayout.gameObject.SetActive(true);
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            foreach (UICharacterPanel panel in characterPanels.Values)
            {
                panel.gameObject.SetActive(true);
            }

            // A game that has not begun has no active turn taker, so the first turn taker is used
            // to pick the initial layout and cards.
            TurnTaker turnTaker = GameController.ActiveTurnTaker ?? GameController.AllTurnTakers.First();

            this.currentView.TransitionToLayout(turnTaker, animated: true);

            yield return StartCoroutine(this.currentView.SpawnCardsForLayout(turnTaker, false));

            //set initial state of hero panel logos to hide HeroHandPanel
            foreach (var location in heroLayout.heroPanelLocations)
            {
                if (location.HeroLogoSprite != null)
                {
                    location.HeroLogoSprite.enabled = true;
                }
            }

            foreach (var layout in Layouts)
            {
                if (layout.inactiveVillainPanelLocations != null)
                {
                    foreach (var location in layout.inactiveVillainPanelLocations)
                    {
                        if (location.HeroLogoSprite != null)
                        {
                            location.HeroLogoSprite.enabled = true;
                        }
                    }
                }
            }

            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            // The saved states are restored here, so only the layout for the current phase stays
            // visible.
            heroLayout.gameObject.SetActive(heroActive);
            villainLayout.gameObject.SetActive(villainActive);
            environmentLayout.gameObject.SetActive(environmentActive);

            SetUserInteractionEnabled(true);

            // A new game is started through StartGame; otherwise an existing or loaded game
            // resumes through the engine's StartGame, without running the decks' set-up again,
            // followed by either the next phase or the current phase.
            if (shouldStartGame)
            {
                StartCoroutine(StartGame(isDeveloperSetup));
            }
            else if (shouldRunGame)
            {
                // Dialogs can be shown only on the resume path; a new game goes through StartGame
                // instead.
                this._canShowDialogs = true;
                if (MultiplayerManager.IsInRoom)
                {
                    this.TextChatButton.gameObject.SetActive(true);
                }
                yield return this.StartCoroutine(this.GameController.StartGame(false));

                if (shouldEnterNextTurnPhase)
                {
                    Debug.Log("Calling EnterNextTurnPhase");
                    StartCoroutine(this.GameController.EnterNextTurnPhase());
                }
                else
                {
                    this.StartCoroutine(this.RunTurnPhase(false));
                }
            }
        }

        /// <summary>
        /// Picks the layout for a phase. A null phase, a phase with no turn taker, or a phase that
        /// is not villain, environment or hero all fall back to the villain layout.
        /// </summary>
        public UITurnTakerLayout TurnTakerLayoutForTurnPhase(TurnPhase phase)
        {
            UITurnTakerLayout layout = UIGameView.Instance.villainLayout;
            
            if (phase != null && phase.TurnTaker != null)
            {
                if (phase.IsVillain)
                    layout = UIGameView.Instance.villainLayout;
                else if (phase.IsEnvironment)
                    layout = UIGameView.Instance.environmentLayout;
                else if (phase.IsHero)
                    layout = UIGameView.Instance.heroLayout;
            }
            return layout;
        }

        /// <summary>
        /// Creates the extra panel used when several villains share one area in landscape. It is
        /// stored under the fixed key "CommonVillainPanel" and starts inactive.
        /// </summary>
        private UICharacterPanel SetupCommonVillainCharacterPanel()
        {
            GameObject panelObj = global::NGUITools.AddChild(this.GameRoot.gameObject, this.CharacterPanelPrefab.gameObject);
            panelObj.transform.localScale = Vector3.one;
            panelObj.name = "Common Villain Panel";
            panelObj.SetActive(false);

            UICharacterPanel uicp = panelObj.GetComponent<UICharacterPanel>();
            this.characterPanels.Add("CommonVillainPanel", uicp);
            uicp.ConfigureForCommonVillainArea();

            return uicp;
        }
        /// <summary>
        /// Creates a panel from the prefab under GameRoot, keyed by the turn taker's identifier.
        /// The panel starts inactive and is switched on later by InitializeView. Its object name
        /// combines the deck kind and the identifier.
        /// </summary>
        private UICharacterPanel SetupCharacterPanel(TurnTaker turnTaker)
        {
            GameObject panelObj = global::NGUITools.AddChild(this.GameRoot.gameObject, this.CharacterPanelPrefab.gameObject);
            panelObj.transform.localScale = Vector3.one;
            panelObj.name = turnTaker.DeckDefinition.Kind + " Panel " + turnTaker.Identifier;
            UICharacterPanel uicp = panelObj.GetComponent<UICharacterPanel>();
            uicp.ConfigureWithTurnTaker(turnTaker);
            DebugLogger.Log("Created Panel for " + turnTaker.Identifier);
            this.characterPanels.Add(turnTaker.Identifier, uicp);
            // The panel is configured and registered before it is switched off, so it is already
            // bound to its turn taker when InitializeView activates it.
            panelObj.SetActive(false);
            return uicp;
        }
    }
}
