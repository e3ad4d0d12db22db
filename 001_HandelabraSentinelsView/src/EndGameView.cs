/*
 * Drives the end-of-game screen. Start reads the finished game from the shared end-game container,
 * or builds a test game when there is none, then fills in the result text, ending art, hero and
 * villain cells, share message, music and periodical panel before fading the screen in. In a
 * multiplayer room the buttons only record each player's vote in the player property "x". Update
 * counts those votes every frame, and once everyone agrees, the room master rewrites room
 * properties while every client waits for the room "go" flag to read false. Sharing captures one
 * screenshot that is cached for later shares.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using UnityEngine;

using ExitGames.Client.Photon;
using ExitGames.Client.Photon.LoadBalancing;

using Holoville.HOTween;

namespace Handelabra.Sentinels.View
{
    public class EndGameView : MonoBehaviour
    {
        public UILabel DescriptionLabel;
        public UILabel SmallerDescriptionLabel;
        public UITexture EnvironmentTexture;
        public UITexture EndingTexture;
        public UITexture EndingEffectsTexture;

        public UITexture EnvironmentEndingTexture;
        public UITexture EnvironmentEndingEffectsTexture;

        public UIGrid HeroGrid;
        public UIButton TryAgainButton;
        public UIButton NewGameButton;
        public UIButton MainMenuButton;

        public Transform HeroCellPrefab;

        public UIWidget HeroContainer;

        public UISprite FadeInSprite;

        public UIButton ShareButton;
        public UILabel ShareButtonLabel;
        public UILabel ShareResultLabel;

        /// <summary>
        /// Single villain panel used outside team mode; team mode hides it and fills
        /// TeamVillainGrid instead.
        /// </summary>
        public EndGameTurnTakerCell VillainCell;

        /// <summary>
        /// Show which players chose try again or new game; Update refreshes them every frame while
        /// no transition is pending.
        /// </summary>
        public UIVoteMarker TryAgainVoteMarker;
        public UIVoteMarker NewGameVoteMarker;

        public UIPanel LearnToPlayPanel;
        public UIButton LearnToPlayNextButton;

        public UIPanel PeriodicalGamePanel;
        public PeriodicalView PeriodicalView;

        public UIButton FacebookInviteButton;

        /// <summary>
        /// Shown only when the villain identifier is KaargraWarfangCharacter and her CrowdsFavor
        /// card is found; each label in FavorPoolLabels is bound to that card.
        /// </summary>
        public UIWidget FavorPoolContainer;
        public UITokenPoolLabel[] FavorPoolLabels;

        /// <summary>
        /// Passed with the main camera to SharingHelper.TakeScreenshot when the share image is
        /// captured.
        /// </summary>
        public Camera WatermarkCamera;

        // The team mode-specific controls.
        public UIGrid TeamVillainGrid;
        public UIGrid TeamHeroGrid;
        public Transform TeamVillainCellPrefab;
        public Transform TeamHeroCellPrefab;
        public UIWidget TeamVillainContainer;
        public UIWidget TeamHeroContainer;

        [NonSerialized]
        private Game Game;
        [NonSerialized]
        private Texture2D _shareScreenshot;
        [NonSerialized]
        private bool _waitingForNewGame;
        [NonSerialized]
        private bool _waitingForTryAgain;
        [NonSerialized]
        private String _shareMessage = "Game over! #SentinelsGame";
        [NonSerialized]
        private bool _wasVictory;

        private void Start()
        {
            // Releases assets and managed memory left unreferenced before this screen loads its
            // ending textures.
            Resources.UnloadUnusedAssets();
            System.GC.Collect();

            // The sprite starts visible and is tweened to zero alpha at the end of Start, so the
            // screen fades in from the container's fade color.
            FadeInSprite.gameObject.SetActive(true);

            GameOverAction goa;
            EndGameDataContainer container = EndGameDataContainer.Instance;
            // With no container, a fixed test game is built instead and treated as a
            // heroes-destroyed defeat.
            if (container != null)
            {
                goa = container.GameOverAction;
                FadeInSprite.color = container.FadeColor;
            }
            else
            {
                // We build a dummy game over action here.
                Debug.Log("Using testing end game setup");

                var deckSwaps = new Dictionary<string, string>() {
                    { "Tachyon", "TheSuperScientificTachyonCharacter" },
                    { "Legacy", "YoungLegacyCharacter" },
                    { "Guise", "SantaGuiseCharacter" }
                };

                var teamVillainHeroes = new string[] { "BaronBladeTeam", "ProletariatTeam" };
                var teamHeroVillains = new string[] { "FrightTrainTeam", "ProletariatTeam" };
                var heroes = new string[] { "CitizensHammerAndAnvilTeam", "Bunker", "BiomancerTeam", "TheSentinels", "GreazerTeam", "TheWraith", "BugbearTeam", "Ra", "AmbuscadeTeam", "Legacy", "WagnerMarsBase" };
                var isPro = false;
                var randomSeed = default(int?);
                var useRandomSeed = false;
                var inPlayCards = default(HashSet<string>);

                var gc = new GameController(new Game(heroes, isPro, deckSwaps, randomSeed, useRandomSeed, null, inPlayCards, teamVillainHeroes, false, teamHeroVillains) { PeriodicalObjectID = "fUCTNl3zON" });
                goa = new GameOverAction(gc, EndingResult.HeroesDestroyedDefeat, string.Empty, null);
            }
            _wasVictory = goa.ResultIsVictory;
            Game = goa.GameController.Game;
            // Only the first villain and environment feed the art, share text and music; in team
            // mode every villain still gets a cell below.
            TurnTaker villain = goa.GameController.Game.VillainTurnTakers.First();
            TurnTaker env = goa.GameController.Game.EnvironmentTurnTakers.First();

            DescriptionLabel.text = goa.ResultIsVictory ? "you win!" : "you lose!"; 

            // Load all of the heroes.
            string messageStringNoEnvTeam = null;

            // OblivAeon endings load the special environment art and put the environment name
            // ({1}) in the message; other endings use the villain art (skipped in team mode) and
            // the villain name ({0}).
            if (goa.EndingResult == EndingResult.OblivAeonDefeat)
            {
                ResourceHelper.LoadSpecialEnvironmentEndingTexture(this.EnvironmentEndingTexture, goa, false);
                ResourceHelper.LoadSpecialEnvironmentEndingTexture(this.EnvironmentEndingEffectsTexture, goa, true);

                messageStringNoEnvTeam = Game.IsMultiplayer ? "We were defeated by {1} in #SentinelsGame" : "I was defeated by {1} in #SentinelsGame";
            }
            else if(goa.EndingResult == EndingResult.OblivAeonVictory)
            {
                ResourceHelper.LoadSpecialEnvironmentEndingTexture(this.EnvironmentEndingTexture, goa, false);
                ResourceHelper.LoadSpecialEnvironmentEndingTexture(this.EnvironmentEndingEffectsTexture, goa, true);

                messageStringNoEnvTeam = Game.IsMultiplayer ? "We triumphed over {0} with help from {1} in #SentinelsGame" : "I triumphed over {0} with help from {1} in #SentinelsGame";
            }
            else
            {
                ResourceHelper.LoadEnvironmentEndingTexture(this.EnvironmentTexture, goa, false);
                if (!Game.IsVillainTeamMode)
                {
                    ResourceHelper.LoadVillainEndingTexture(this.EndingTexture, goa, false);
                    ResourceHelper.LoadVillainEndingTexture(this.EndingEffectsTexture, goa, true);
                }

                if (goa.ResultIsVictory)
                {
                    messageStringNoEnvTeam = Game.IsMultiplayer ? "We triumphed over {0} in #SentinelsGame" : "I triumphed over {0} in #SentinelsGame";
                }
                else
                {
                    messageStringNoEnvTeam = Game.IsMultiplayer ? "We were defeated by {0} in #SentinelsGame" : "I was defeated by {0} in #SentinelsGame";
                }
            }

            if (messageStringNoEnvTeam != null)
            {
                string villainName = villain.CharacterCard.Title;
                if (Game.IsVillainTeamMode)
                {
                    villainName += "'s team";
                }
                this._shareMessage = string.Format(messageStringNoEnvTeam, villainName, env.Name);
            }

            UIGrid grid;
            var cellPrefab = default(Transform);
            // Team mode routes heroes into TeamHeroGrid and adds one cell per villain turn taker;
            // otherwise the single VillainCell shows the first villain.
            if (Game.IsVillainTeamMode)
            {
                // Team Mode, use team controls
                grid = TeamHeroGrid;
                cellPrefab = TeamHeroCellPrefab;

                // Hide the villain cell. Not even going to use it.
                VillainCell.gameObject.SetActive(false);

                if (GameConstants.IsPortrait)
                {
                    // Align the bottom of the Environment texture to the top of the container
                    EnvironmentTexture.bottomAnchor.relative = 0.0f;
                    EnvironmentTexture.bottomAnchor.absolute = 0;

                    EnvironmentTexture.ResetAndUpdateAnchors();
                }

                foreach (TurnTaker tt in Game.VillainTurnTakers)
                {
                    EndGameTurnTakerCell cell = this.AddCell(TeamVillainCellPrefab, TeamVillainGrid);
                    cell.ConfigureWithVillain(tt);
                }

                TeamVillainGrid.repositionNow = true;
            }
            else
            {
                // Regular, use regular controls
                grid = HeroGrid;
                cellPrefab = HeroCellPrefab;

                VillainCell.ConfigureWithVillain(villain);

                // Example: a container 600 wide with 4 heroes leaves 600 - 5*3 = 585, so each cell
                // is 585 / 4 = 146, the remainder dropped by integer division. This has to run
                // before the hero loop, because AddCell copies grid.cellWidth into each cell.
                if (GameConstants.IsPortrait)
                {
                    int totalWidth = HeroContainer.width;
                    int cellSpacing = 5;
                    int heroCount = Game.TurnTakers.Where(tt => tt.IsHero).Count();

                    int remainingWidth = totalWidth - (cellSpacing * (heroCount - 1));
                    HeroGrid.cellWidth = remainingWidth / heroCount;
                }
            }

            foreach (HeroTurnTaker h in Game.HeroTurnTakers)
            {
                EndGameTurnTakerCell cell = this.AddCell(cellPrefab, grid);
                cell.ConfigureWithHero(h);
            }

            // Asks the grid to lay out the cells just added.
            grid.repositionNow = true;

            // Try again is offered only after a defeat; in a room, Update also hides it while any
            // hero is orphaned.
            this.TryAgainButton.gameObject.SetActive(!goa.ResultIsVictory);

            String musicID;
            String sharingPiece = null;
            String villainIdentifier = villain.CharacterCard.PromoIdentifierOrIdentifier;
            bool isVillainTeamMode = false;

            // A victory plays the victory theme suffixed with the villain identifier. A defeat
            // plays the environment's ending music for OblivAeon, a team theme in team mode, or
            // the villain's ending music otherwise.
            if (goa.ResultIsVictory)
            {
                musicID = GameConstants.EndGameVictoryMusicID + "-" + villainIdentifier;
                sharingPiece = villain.DeckDefinition.Identifier;
            }
            else
            {
                musicID = GameConstants.EndGameDefeatMusicID;

                if (goa.EndingResult == EndingResult.OblivAeonDefeat)
                {
                    musicID = GameConstants.EndGameMusicPrefix + env.Identifier;
                    sharingPiece = env.Identifier;
                }
                else if (Game.IsVillainTeamMode)
                {
                    isVillainTeamMode = true;
                }
                else
                {
                    musicID = GameConstants.EndGameMusicPrefix + villainIdentifier;
                    sharingPiece = villain.DeckDefinition.Identifier;
                }
            }

            // Start the victory music playing
            bool foundMusic;
            if (isVillainTeamMode)
            {
                IEnumerable<string> villainInternalIdentifiers = Game.VillainTurnTakers.Select(v => v.Identifier);
                foundMusic = MusicHelper.EnsureVillainTeamMusicIsPlaying(villainInternalIdentifiers);
            }
            else
            {
                foundMusic = MusicHelper.EnsureMusicIsPlaying(musicID, sharingPiece);
            }

            // If the chosen track or team theme was not found, the generic victory or defeat track
            // plays instead.
            if (!foundMusic)
            {
                // If we couldn't find that hero's music, just play the generic victory or defeat theme.
                musicID = goa.ResultIsVictory ? GameConstants.EndGameVictoryMusicID : GameConstants.EndGameDefeatMusicID;
                MusicHelper.EnsureMusicIsPlaying(musicID, null);
            }

            if (MultiplayerManager.IsInRoom)
            {
                // Clear the N, X properties
                MultiplayerManager.SetPlayerProperty("x", null, null);

                // Check if we got the multiplayer infection achievement
                AchievementHelper.CheckAndSyncEndGameMultiplayerInfection();
            }

            // If this game is part of a Weekly One Shot or some other challenge, configure it
            string periodicalID = Game.PeriodicalObjectID;
            // The panel is shown only when the ID resolves to a known periodical; both other cases
            // hide it.
            if (!string.IsNullOrEmpty(periodicalID))
            {
                Periodical periodical = ScenarioManager.GetPeriodicalByID(periodicalID);
                if (periodical != null)
                {
                    this.PeriodicalGamePanel.gameObject.SetActive(true);
                    this.PeriodicalView.ConfigureWithPeriodical(periodical, Game.IsMultiplayer, false);

                    var award = ScenarioManager.GetAwardForPeriodical(periodicalID, Game.IsMultiplayer);
                    if (goa.ResultIsVictory && award != ScenarioManager.PeriodicalAward.None)
                    {
                        // Add the award to the sharing message
                        var p2titleString = string.Empty;
                        if (!string.IsNullOrEmpty(periodical.Title))
                        {
                            p2titleString = " \"" + periodical.Title + "\"";
                        }

                        _shareMessage = string.Format("{0} earned {1} in the #WeeklyOneShot{2} #SentinelsGame", (MultiplayerManager.IsInRoom ? "We" : "I"), ScenarioManager.GetTitleForAward(award), p2titleString);
                    }

                    // In team mode the panel moves. In landscape it is anchored centered at the
                    // top and one panel height tall. In portrait its anchors are dropped, it is
                    // centered, and the villain container shifts 40 left while the hero container
                    // shifts 35 right.
                    if (Game.IsVillainTeamMode)
                    {
                        // Redo the positioning of the panel.
                        var widget = PeriodicalView.GetComponent<UIWidget>();
                        if (GameConstants.IsLandscape)
                        {
                            widget.leftAnchor.relative = 0.5f;
                            widget.leftAnchor.absolute = -widget.width/2;
                            widget.rightAnchor.relative = 0.5f;
                            widget.rightAnchor.absolute = widget.width / 2;
                            widget.topAnchor.relative = 0.0f;
                            widget.topAnchor.absolute = 0;
                            widget.bottomAnchor.relative = 0.0f;
                            widget.bottomAnchor.absolute = -widget.height;

                            widget.ResetAndUpdateAnchors();
                        }
                        else
                        {
                            widget.SetAnchor(null, 0, 0, 0, 0);
                            widget.transform.localPosition = Vector3.zero;

                            // Stretch the villains out to the left, heroes to the right
                            TeamVillainContainer.leftAnchor.absolute -= 40;
                            TeamVillainContainer.rightAnchor.absolute -= 40;
                            TeamHeroContainer.leftAnchor.absolute += 35;
                            TeamHeroContainer.rightAnchor.absolute += 35;
                        }
                    }
                }
                else
                {
                    this.PeriodicalGamePanel.gameObject.SetActive(false);
                }
            }
            else
            {
                this.PeriodicalGamePanel.gameObject.SetActive(false);
            }

            // The CrowdsFavor card is taken from the villain's play area. In portrait, the result
            // text also moves to the smaller label.
            if (villainIdentifier == "KaargraWarfangCharacter")
            {
                // Configure the crowd's favor for Kaargra.
                Card card = villain.PlayArea.Cards.Where(c => c.Identifier == "CrowdsFavor").First();
                if (card != null && this.FavorPoolContainer != null)
                {
                    this.FavorPoolContainer.gameObject.SetActive(true);
                    foreach (UITokenPoolLabel label in this.FavorPoolLabels)
                    {
                        label.Card = card;
                    }

                    if (GameConstants.IsPortrait && SmallerDescriptionLabel != null)
                    {
                        SmallerDescriptionLabel.text = DescriptionLabel.text;
                        DescriptionLabel.gameObject.SetActive(false);
                        SmallerDescriptionLabel.gameObject.SetActive(true);
                    }
                }
            }

            // The invite button stays visible only when the Facebook SDK is initialized;
            // FacebookInvitePressed checks this again before calling it.
            if (!Facebook.Unity.FB.IsInitialized)
            {
                this.FacebookInviteButton.gameObject.SetActive(false);
            }

            // Fades the sprite from the container's color to transparent over the music fade time.
            HOTween.To(FadeInSprite, GameConstants.MusicFadeOutTime, new TweenParms()
                .Prop("alpha", 0.0f)
                .Ease(EaseType.EaseOutQuad));
        }

        /// <summary>
        /// Deferred query over the room's players whose "x" player property holds a byte equal to
        /// action; players with no "x" or a non-byte value are skipped. It is re-evaluated on every
        /// enumeration, so each Count() and each ShowVotesForPlayers call sees the current
        /// properties.
        /// </summary>
        private IEnumerable<Player> PlayersVotingForAction(byte action)
        {
            return MultiplayerManager.PlayersInCurrentRoom.Values.Where(
                p => p != null &&
                     p.CustomProperties != null &&
                     p.CustomProperties.ContainsKey("x") &&
                     p.CustomProperties["x"] is Byte &&
                     (byte)p.CustomProperties["x"] == action);
        }

        /// <summary>
        /// Runs each frame in a room. While a transition is pending, it waits for the room "go"
        /// flag to read false, clears decision state and leaves the screen. Otherwise it refreshes
        /// the vote markers and starts a transition once every player in the room has voted the
        /// same way.
        /// </summary>
        private void Update()
        {
            if (MultiplayerManager.IsInRoom)
            {
                if (_waitingForNewGame)
                {
                    // Moves on to game setup once "go" reads false; while it reads true, this
                    // branch repeats next frame.
                    bool go = MultiplayerManager.GetRoomProperty<bool>("go");
                    if (!go)
                    {
                        MultiplayerManager.Instance.DecisionManager.ClearState();
                        MenuController.PushViewController("SetupGame");
                    }
                }
                else if (_waitingForTryAgain)
                {
                    bool go = MultiplayerManager.GetRoomProperty<bool>("go");
                    if (!go)
                    {
                        MultiplayerManager.Instance.DecisionManager.ClearState();
                        // Rebuilds the setup from the finished game but takes the seed from room
                        // property "s", which the room master either refreshed or kept for a
                        // fixed-seed periodical.
                        NewGameDataContainer data = NewGameDataContainer.CreateInstance(true);
                        data.ConfigureWithGame(Game);
                        data.RandomSeed = (int?)MultiplayerManager.GetRoomProperty<int>("s");

                        MenuController.PushViewController("Loading");
                    }
                }
                else
                {
                    // We're not waiting, so see if we need to take action.
                    int numOrphans = MultiplayerManager.GetOrphanedHeroes().Count();

                    // Disable try again if there are orphans.
                    if (this.TryAgainButton.gameObject.activeSelf && numOrphans > 0)
                    {
                        TryAgainButton.gameObject.SetActive(false);
                    }

                    // Action byte 1 feeds the new-game marker and byte 2 the try-again marker.
                    var playersVotingNewGame = PlayersVotingForAction(1);
                    NewGameVoteMarker.ShowVotesForPlayers(playersVotingNewGame);

                    var playersVotingTryAgain = PlayersVotingForAction(2);
                    TryAgainVoteMarker.ShowVotesForPlayers(playersVotingTryAgain);

                    // New game is checked first and needs a vote from every player in the room: 3
                    // votes out of 3 players trigger it, 2 out of 3 do not.
                    if (playersVotingNewGame.Count() == MultiplayerManager.PlayersInCurrentRoom.Count)
                    {
                        _waitingForNewGame = true;
                        // Only the room master rewrites shared room state. It stores a new
                        // time-based seed in "s" and sets the listed keys, "go" included, to null,
                        // then clears the final decision answer queue.
                        if (MultiplayerManager.IsRoomMaster)
                        {
                            Hashtable roomProperties = MultiplayerManager.Instance.Client.CurrentRoom.CustomProperties;
                            roomProperties["s"] = (int)DateTime.Now.ToFileTimeUtc();
                            roomProperties["C4"] = null;
                            roomProperties["go"] = null;
                            roomProperties["C2"] = null;
                            roomProperties["C1"] = null;
                            roomProperties["C5"] = null;
                            roomProperties["C3"] = null;
                            roomProperties["a"] = null;
                            roomProperties["c"] = null;
                            roomProperties["C8"] = null;
                            roomProperties["f"] = null;
                            roomProperties["ai"] = null;
                            roomProperties["ci"] = null;
                            roomProperties["m"] = null;
                            MultiplayerManager.SetRoomProperties(roomProperties);
                            MultiplayerManager.ClearFinalDecisionAnswerQueue();
                        }

                        // Every client, master or not, clears its own "r", "u" and "h" player
                        // properties.
                        MultiplayerManager.SetPlayerProperties(new Hashtable() { { "r", null }, { "u", null }, { "h", null } });
                    }
                    else if (playersVotingTryAgain.Count() == MultiplayerManager.PlayersInCurrentRoom.Count && numOrphans == 0)
                    {
                        _waitingForTryAgain = true;

                        // Now set the go flag on the room.
                        if (MultiplayerManager.IsRoomMaster)
                        {
                            Hashtable roomProperties = MultiplayerManager.Instance.Client.CurrentRoom.CustomProperties;

                            // The seed is kept when room property "C8" names a periodical whose
                            // scenario fixes a random seed, so the replay reuses that seed;
                            // otherwise a new time-based seed is written.
                            bool refreshSeed = true;
                            string periodicalObjectID = MultiplayerManager.GetRoomProperty<string>("C8");
                            if (!string.IsNullOrEmpty(periodicalObjectID))
                            {
                                var periodical = ScenarioManager.GetPeriodicalByID(periodicalObjectID);
                                if (periodical != null && periodical.Scenario != null && periodical.Scenario.RandomSeed.HasValue)
                                {
                                    refreshSeed = false;
                                }
                            }

                            if (refreshSeed)
                                roomProperties["s"] = (int)DateTime.Now.ToFileTimeUtc();
                            roomProperties["go"] = null;
                            MultiplayerManager.SetRoomProperties(roomProperties);
                            MultiplayerManager.ClearFinalDecisionAnswerQueue();
                        }

                        // Here each client clears only its "u" player property, fewer keys than on
                        // the new-game path.
                        MultiplayerManager.SetPlayerProperties(new Hashtable() { { "u", null } });
                    }
                }
            }
        }

        /// <summary>
        /// Instantiates prefab as a child of grid, activates it and returns its
        /// EndGameTurnTakerCell. In portrait the widget is forced to the grid's cell size, so
        /// cellWidth and cellHeight must be set before this is called.
        /// </summary>
        private EndGameTurnTakerCell AddCell(Transform prefab, UIGrid grid)
        {
            GameObject go = NGUITools.AddChild(grid.gameObject, prefab.gameObject);
            go.SetActive(true);

            EndGameTurnTakerCell cell = go.GetComponent<EndGameTurnTakerCell>();
            if (GameConstants.IsPortrait)
            {
                // Ensure that the cells in the grid are all the same size to deal with screen resolutions. This is NOT elegant.
                UIWidget widget = go.GetComponent<UIWidget>();
                widget.width = (int)grid.cellWidth;
                widget.height = (int)grid.cellHeight;
            }

            return cell;
        }

        private System.Collections.IEnumerator StressTest()
        {
            yield return new WaitForSeconds(1f);
            this.MainMenuPressed();           
        }

        /// <summary>
        /// In a room this only records this player's try-again vote and leaves the transition to
        /// Update. Playing alone, it starts loading a new game configured from the finished one.
        /// </summary>
        public void TryAgainPressed()
        {
            if (Game != null)
            {
                if (MultiplayerManager.IsInRoom)
                {
                    MultiplayerManager.SetPlayerProperty("x", SentinelsClient.PlayerEndGameActionTryAgain, null);
                }
                else
                {
                    NewGameDataContainer data = NewGameDataContainer.CreateInstance(true);
                    data.ConfigureWithGame(Game);
                    MenuController.PushViewController("Loading");
                }
            }
        }
        
        /// <summary>
        /// In a room, leaves it and returns to the multiplayer menu; otherwise returns to the root
        /// menu.
        /// </summary>
        public void MainMenuPressed()
        {
            if (MultiplayerManager.IsInRoom)
            {
                MultiplayerManager.LeaveRoom(false);
                MenuController.PopToViewController("MultiplayerMenu");
            }
            else
            {
                MenuController.PopToRootViewController();
            }
        }

        /// <summary>
        /// In a room this records a new-game vote. Playing alone, it destroys any existing new-game
        /// container so setup starts fresh.
        /// </summary>
        public void NewGamePressed()
        {
            if (MultiplayerManager.IsInRoom)
            {
                MultiplayerManager.SetPlayerProperty("x", SentinelsClient.PlayerEndGameActionNewGame, null);
            }
            else
            {
                UnityEngine.Object.Destroy(NewGameDataContainer.Instance);
                MenuController.PushViewController("SetupGame");
            }
        }

        public void SharePressed()
        {
            StartCoroutine(this.ShareScreenshot());
        }

        /// <summary>
        /// The share button stays disabled until sharing is done. On the first share, every button
        /// is disabled and its sprite set to alpha 0, and the effects fades are stopped at fixed
        /// alphas. One frame is awaited so this state gets drawn, then the screenshot is captured
        /// and buttons and fades are restored.
        /// </summary>
        private System.Collections.IEnumerator ShareScreenshot()
        {
            this.ShareButtonLabel.text = "Sharing...";
            this.ShareButton.isEnabled = false;
            this.ShareResultLabel.gameObject.SetActive(false);

            yield return new WaitForEndOfFrame();
            if (this._shareScreenshot == null)
            {
                UIButton[] buttons = FindObjectsOfType<UIButton>();
                foreach (UIButton button in buttons)
                {
                    button.enabled = false;

                    UISprite sprite = button.GetComponent<UISprite>();
                    if (sprite != null)
                    {
                        sprite.alpha = 0.0f;
                    }
                }

                // Make the effects textures more visible.
                this.EndingEffectsTexture.GetComponent<TweenAlpha>().enabled = false;
                this.EndingEffectsTexture.alpha = 0.5f;

                this.EnvironmentEndingEffectsTexture.GetComponent<TweenAlpha>().enabled = false;
                this.EnvironmentEndingEffectsTexture.alpha = 0.55f;

                // Wait until the buttons have rendered before we take the screenshot.
                yield return new WaitForEndOfFrame();

                Camera cam = GameObject.Find("Camera").GetComponent<Camera>();
                this._shareScreenshot = SharingHelper.TakeScreenshot(cam, this.WatermarkCamera);

                foreach (UIButton button in buttons)
                {
                    button.enabled = true;

                    UISprite sprite = button.GetComponent<UISprite>();
                    if (sprite != null)
                    {
                        sprite.alpha = 1.0f;
                    }
                }

                // Restore the effects animation.
                this.EndingEffectsTexture.GetComponent<TweenAlpha>().enabled = true;

                this.EnvironmentEndingEffectsTexture.GetComponent<TweenAlpha>().enabled = true;
            }

            // The result text appears at full alpha and fades out after 3 seconds.
            bool result = SharingHelper.ShareImage(this._shareScreenshot, this._shareMessage);
            yield return new WaitForEndOfFrame();

            this.ShareButton.isEnabled = true;
            this.ShareButtonLabel.text = "Share";

            var resultMessage = result ? "Screenshot shared!" : "Could not share screenshot, please try again.";

            this.ShareResultLabel.gameObject.SetActive(true);
            this.ShareResultLabel.alpha = 1.0f;
            this.ShareResultLabel.text = resultMessage;

            yield return new WaitForSeconds(3.0f);
            HOTween.To(ShareResultLabel, GameConstants.FadeOutDuration, new TweenParms().Prop("alpha", 0.0f));
        }

        /// <summary>
        /// A victory continues to the villains lesson scene and a defeat to the heroes lesson
        /// scene. The button is disabled so a second press cannot start another transition.
        /// </summary>
        public void LearnToPlayNextScreen()
        {
            string sceneName = _wasVictory ? "LearnToPlayEndGameVillains" : "LearnToPlayEndGameHeroes";

            this.LearnToPlayNextButton.isEnabled = false;

            StartCoroutine(this.AnimateLearnToPlayNextScreen(sceneName));
        }

        /// <summary>
        /// Fades every widget under the UI root except the environment and ending textures over the
        /// music fade time, waits that long, then loads the scene additively on top.
        /// </summary>
        private System.Collections.IEnumerator AnimateLearnToPlayNextScreen(string scene)
        {
            // Fade out everything except the env and villain pains.  Then stack the scenes.
            UIRoot root = FindObjectOfType<UIRoot>();
            UIWidget[] widgets = root.GetComponentsInChildren<UIWidget>();
            TweenParms parms = new TweenParms().Prop("alpha", 0.0f).Ease(EaseType.EaseOutQuad);

            foreach (UIWidget widget in widgets)
            {
                if (widget != this.EnvironmentTexture && widget != this.EndingTexture && widget != this.EndingEffectsTexture)
                {
                    HOTween.To(widget, GameConstants.MusicFadeOutTime, parms);
                }
            }

            yield return new WaitForSeconds(GameConstants.MusicFadeOutTime);
            MenuController.PushViewControllerAdditive(scene);
            yield return null;
        }

        public void FacebookInvitePressed()
        {
            if (Facebook.Unity.FB.IsInitialized)
            {
                Facebook.Unity.FB.Mobile.AppInvite(new Uri(GameConstants.FacebookLaunchGameURL), new Uri(GameConstants.FacebookLaunchGameImageURL));
            }
        }
    }
}
