/*
 * Drives the pre-game setup screen, where the player picks villains, heroes and an environment,
 * then checks the choice and launches the game. The selection lives in the shared
 * NewGameDataContainer singleton. Card moves in the available and selected areas reach
 * CardViewWasMoved, which edits that model, and UpdateViewToMatchModel then pushes the model back
 * onto the areas. In a multiplayer room the room master copies the model into room properties
 * through SetMultiplayerPropertiesFromModel, and every client rebuilds its model from those
 * properties when they change; other players change heroes only through start, stop or update
 * hero-control requests. Start sets the mode, builds the candidate Game through
 * UpdateAvailableCards and subscribes to room events before any card can be moved. Once StartGame
 * sets _startingGame, later card moves and property updates are ignored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Holoville.HOTween;
using Handelabra.Sentinels.Engine.Model;
using ExitGames.Client.Photon.LoadBalancing;
using Unibill.Impl;

namespace Handelabra.Sentinels.View
{
    /// <summary>
    /// Unity component whose public fields are wired in the scene. Each available area holds
    /// candidate decks and is paired with one selected area; the code reaches across the pairs
    /// through SourceArea, SelectionArea and their Table and Grid children, so the pairing must
    /// stay consistent in the scene.
    /// </summary>
    public class GameSetupViewController : MonoBehaviour
    {
        /// <summary>
        /// Candidate villain cards. Which villains appear depends on Mode: only team villains
        /// outside Normal, only non-team villains in Normal.
        /// </summary>
        public AvailableDecksArea AvailableVillainsArea;
        public AvailableDecksArea AvailableHeroesArea;
        public AvailableDecksArea AvailableEnvironmentsArea;

        /// <summary>
        /// Chosen decks live as children of each selected area's Grid. The villain and hero grids
        /// are ordered by SortSelectedDecks, and MaxItems on the villain area is reset by
        /// LayoutToMode to 1 (Normal) or 5 (team).
        /// </summary>
        public DeckSelectionArea SelectedVillainArea;
        public DeckSelectionArea SelectedHeroesArea;
        public DeckSelectionArea SelectedEnvironmentArea;

        /// <summary>
        /// Backdrop behind the three selected areas, moved with them when LayoutToMode switches
        /// layouts.
        /// </summary>
        public UIWidget SelectedAreaBackground;

        /// <summary>
        /// Used only outside a room: AdjustLayoutForMultiplayer hides it, and FightClick routes to
        /// ToggleReady whenever the player is in a room.
        /// </summary>
        public UIButton FightButton;

		public UILabel FightButtonLabel;

        /// <summary>
        /// Holds the per-mode instruction text set by LayoutToMode. Randomize saves the current
        /// text, may overwrite it with progress messages while waiting on the room, and restores
        /// the saved text when it ends.
        /// </summary>
        public UILabel StatusLabel;

        /// <summary>
        /// Shows the error string from ValidateGame, and in a room the note that the player is
        /// waiting for others after pressing ready. LayoutToMode limits it to one line in landscape
        /// Normal mode and unlimited lines in team mode.
        /// </summary>
        public UILabel ErrorLabel;

        public UILabel FixedScenarioTitleLabel;

        public UILabel MoreInfoLabel;

        /// <summary>
        /// Mirrors the model's advanced and challenge flags after UpdateViewToMatchModel. In a
        /// room, Update enables its button only for the master, while the master is not ready and
        /// the room is not a fixed scenario.
        /// </summary>
        public GameSetupDifficultyToggle DifficultyToggle;

        /// <summary>
        /// Shows the start-of-game art of the first selected environment. Update starts
        /// UpdateEnvironmentBackground whenever that environment changes, and FadeOutAndContinue
        /// leaves this texture out of the closing fade.
        /// </summary>
        public UITexture EnvironmentBackgroundTexture;

        public UIRoot Root;

        /// <summary>
        /// Turned off in FadeOutAndContinue only when the intro view is pushed additively on top of
        /// this screen.
        /// </summary>
        public AudioListener Listener;

        /// <summary>
        /// Destroyed after the closing fade, before the next view is pushed.
        /// </summary>
        public BackButton BackButton;

        public UIButton RandomButton;

        /// <summary>
        /// Tab index 0 is villains, 1 heroes and 2 environments, as mapped in LayoutToMode. Awake
        /// may change which tab opens first.
        /// </summary>
        public UITabController TabController;

        public UIButton FilterButton;

        /// <summary>
        /// Shown once from Start when a foil product is owned and no default foil choice is stored;
        /// ChooseDefault hides it again.
        /// </summary>
        public UIPanel FoilWelcomePanel;

        /// <summary>
        /// Activated only in a room. In landscape the three available areas are re-anchored so they
        /// end just left of it.
        /// </summary>
        public UIWidget MultiplayerInfoContainer;
        public UILabel RoomNameLabel;
        /// <summary>
        /// Each player marker child is named with the player's ID as a string, which lets
        /// AddPlayerMarker skip duplicates and MultiplayerPlayerLeft find the marker to remove.
        /// </summary>
        public UIGrid PlayerGrid;
        /// <summary>
        /// Its label and colours are switched by ToggleReady. Update enables it only when the local
        /// player meets the ready rules.
        /// </summary>
        public UIButton ReadyButton;
        public UILabel ReadyButtonLabel;
        public GameObject PlayerMarkerPrefab;
        public UIButton InviteButton;
        public UILabel InviteResultLabel;
        /// <summary>
        /// Set by AddPlayerMarker when the local player's marker is created and refreshed on each
        /// ready toggle; it stays null outside a room.
        /// </summary>
        private UIPlayerMarker LocalPlayerMarker;

		/// <summary>
		/// Handed to the static card view factory in Awake, before Start builds any card views.
		/// </summary>
		public UICardPrefabs CardPrefabs;

		/// <summary>
		/// Passed to DLCHelper.InitializeProductDataModel at the start of every
		/// UpdateAvailableCards call.
		/// </summary>
		public TextAsset ProductData;

        /// <summary>
        /// Layouts hold target widgets only. LayoutToMode anchors or animates the live widgets onto
        /// the targets of the layout chosen for the mode, using the multiplayer variants only in a
        /// room and only when they are assigned.
        /// </summary>
        public GameSetupLayout NormalLayout;
        public GameSetupLayout TeamModeLayout;
        public UIButton ToggleModeButton;
        public GameSetupLayout NormalMultiplayerLayout;
        public GameSetupLayout TeamModeMultiplayerLayout;

        /// <summary>
        /// Shown once for each combination of difficulty flags, tracked through player prefs keys
        /// in ToggleDifficulty.
        /// </summary>
        public UILabel DifficultyHintLabel;

        [NonSerialized]
        private Game _game;

        [NonSerialized]
        private string _loadedEnvironmentBackgroundIdentifier = string.Empty;

        [NonSerialized]
        private string _requiredExpansionIdentifiers;

        [NonSerialized]
        private bool _startingGame;

        [NonSerialized]
        private bool _randomizing;

        [NonSerialized]
        private float _randomizeTimeout;

        [NonSerialized]
        public GameMode Mode;
        #region Enums
        /// <summary>
        /// Setup modes. ToggleGameMode switches only between Normal and TeamVillain, and the member
        /// names travel as text in room property "m" and are read back with Enum.Parse, so a
        /// renamed member would not parse on peers. Any value other than Normal takes the team
        /// branches in LayoutToMode and UpdateAvailableCards.
        /// </summary>
        public enum GameMode
        {
            Normal,
            TeamVillain,
            OblivAeon
        }
        #endregion Enums

        /// <summary>
        /// Returns a new array on every call, in the fixed order villains, heroes, environments; it
        /// is used to run LINQ queries across all three areas.
        /// </summary>
        public IEnumerable<AvailableDecksArea> AllAvailableAreas
        {
            get
            {
                return new AvailableDecksArea[] { AvailableVillainsArea, AvailableHeroesArea, AvailableEnvironmentsArea };
            }
        }

        #region Events
        /// <summary>
        /// Signature for OnFinishedSetup; the event carries no data.
        /// </summary>
        public delegate void FinishedSetupHandler();

        /// <summary>
        /// Raised once at the end of Start, after available cards, room state, custom URL settings
        /// and the foil welcome check are done; it is skipped when nobody has subscribed.
        /// </summary>
        public event FinishedSetupHandler OnFinishedSetup;
        #endregion Events

        /// <summary>
        /// Awake runs before Start, so the card prefabs are registered before any card view is
        /// built.
        /// </summary>
        private void Awake()
        {
            UICardViewFactory.CardPrefabs = CardPrefabs;

            // In a landscape room, players who do not pick the villain (non-masters) and all
            // players in fixed scenarios open on the heroes tab.
            if (GameConstants.IsLandscape && MultiplayerManager.IsInRoom)
            {
                if (!MultiplayerManager.IsRoomMaster || MultiplayerManager.IsFixedScenario)
                {
                    // On iPad in multiplayer, we should see heroes by default
                    TabController.InitialTabIndex = 1;
                }
            }
        }

        /// <summary>
        /// Start must finish before the player interacts. It wires the area events, loads the mode,
        /// applies the layout, builds the available cards, then sets up the room, custom URL and
        /// foil welcome, and finally raises OnFinishedSetup.
        /// </summary>
        private void Start()
        {
            // All three areas report moves to the same handler, which uses the card owner's kind
            // to decide which part of the model to edit.
            AvailableVillainsArea.OnCardViewWasMoved += CardViewWasMoved;
            AvailableHeroesArea.OnCardViewWasMoved += CardViewWasMoved;
            AvailableEnvironmentsArea.OnCardViewWasMoved += CardViewWasMoved;

            // ToFileTimeUtc returns a 64-bit count of 100-ns ticks; the cast keeps only the low 32
            // bits, so the Randomize seed changes from launch to launch.
            UnityEngine.Random.InitState((int)System.DateTime.Now.ToFileTimeUtc());

            // Makes the hero and villain grids order their children by the model's turn-taker
            // order rather than the grid's default ordering.
            SelectedHeroesArea.Grid.onCustomSort += SortSelectedDecks;
            SelectedVillainArea.Grid.onCustomSort += SortSelectedDecks;

            // Free up as much memory as possible
            Resources.UnloadUnusedAssets();
            GC.Collect();

            // When team mode is unavailable, Mode keeps its default value Normal (the enum's first
            // member) and the mode toggle is hidden.
            if (DLCHelper.IsTeamModeAvailable())
            {
                if (MultiplayerManager.IsInRoom)
                {
                    // Room property "m" holds the mode name written by
                    // SetMultiplayerPropertiesFromModel. A missing or empty value leaves Mode
                    // unchanged.
                    string roomMode = MultiplayerManager.GetRoomProperty<string>("m");
                    if(!string.IsNullOrEmpty(roomMode))
                    {
                        // Enum.Parse throws for a name that is not a member of GameMode.
                        Mode = (GameMode)Enum.Parse(typeof(GameMode), roomMode);
                    }
                }
                else
                {
                    // The stored int is the one ToggleGameMode saves; the default comes from
                    // GameConstants when nothing has been stored.
                    Mode = (GameMode)PlayerPrefsX.GetInt(GameConstants.GameSetupModeKey, (int)GameConstants.GameSetupModeDefaultValue);
                }
            }
            else
            {
                ToggleModeButton.gameObject.SetActive(false);
            }
            // Applied without animation because the screen is only now appearing. It also rebuilds
            // the villain cards for the current mode.
            LayoutToMode(false);

            // A full rebuild with no predicate, so every area is cleared and refilled.
            UpdateAvailableCards();

            MusicHelper.EnsureMusicIsPlaying(GameConstants.MainMenuMusicID);

            // The order below matters: the layout is adjusted and events subscribed before the
            // room state is read, so the property-driven rebuild and the markers find their
            // widgets in place.
            if (MultiplayerManager.IsInRoom)
            {
                AdjustLayoutForMultiplayer();

                SubscribeEvents();

                // Local player properties are reset before a quick-play hero is claimed, so the
                // new claim starts from a clean state.
                MultiplayerManager.ResetLocalPlayerProperties();

                // Ensure that in a multiplayer game, players are never both controlling the same character
                MultiplayerManager.ChooseQuickPlayHero();

                // Rebuilds the model and view from the current room properties without animation.
                // This also checks required expansions and can start the game at once if every
                // player is already ready.
                UpdateModelAndViewFromMultiplayerProperties(false);

                // Adds markers for players already in the room; later arrivals come through
                // MultiplayerPlayerJoined, and AddPlayerMarker ignores duplicates.
                foreach (Player player in MultiplayerManager.Instance.Client.CurrentRoom.Players.Values)
                {
                    AddPlayerMarker(player);
                }

                if (MultiplayerManager.IsFixedScenario)
                {
                    // Hide tabs
                    for (int i = 0; i < TabController.TabButtons.Length; i++)
                    {
                        // But keep heroes button in portrait
                        bool show = GameConstants.IsPortrait && i == 1;
                        // In landscape all three tabs are hidden; in portrait only the heroes tab
                        // at index 1 stays visible.
                        TabController.TabButtons[i].gameObject.SetActive(show);
                    }

                    // The periodical ID was copied into the container from room property "C8" by
                    // the rebuild above, so that rebuild must run first.
                    Periodical periodical = ScenarioManager.GetPeriodicalByID(NewGameDataContainer.Instance.PeriodicalObjectID);
                    FixedScenarioTitleLabel.gameObject.SetActive(true);
                    FixedScenarioTitleLabel.text = string.Format("weekly one-shot: {0}", periodical.Title.ToLower());
                    // Hide team mode
                    ToggleModeButton.gameObject.SetActive(false);
                }

                Debug.Log("Join URL is: " + CustomURLHelper.GetJoinGameURL(MultiplayerManager.RoomName));
                UpdateInviteButton();
            }

            // Returns null when no custom URL targets this screen; otherwise its parameters
            // overwrite the selection made so far.
            Dictionary<string, string> customParams = CustomURLHelper.GetParametersForAction("screen", "SetupGame", true);
            if (customParams != null)
            {
                ApplyCustomURL(customParams);
            }

            // The welcome panel appears only when either foil product is owned and the player has
            // not yet stored a default foil choice.
            if (DLCHelper.IsProductPurchased("DigitalFoilHero") || DLCHelper.IsProductPurchased("DigitalFoilVillain"))
            {
                if (!PlayerPrefsX.HasKey(GameConstants.DefaultFoilsKey))
                {
                    FoilWelcomePanel.gameObject.SetActive(true);
                    EffectsHelper.PlayEffect("FoilWelcomeAppear");
                }
            }
            // Raised last so listeners see a fully built screen.
            if (OnFinishedSetup != null)
            {
                OnFinishedSetup();
            }
        }

        /// <summary>
        /// Applies settings from custom url parameters
        /// </summary>
        /// <param name="customParams">Params.</param>
        private void ApplyCustomURL(Dictionary<string, string> customParams)
        {
            // Start fresh
            NewGameDataContainer newGame = NewGameDataContainer.Instance;
            // Clears the current selection so the URL defines the whole setup rather than adding
            // to it.
            newGame.ResetIdentifiers();

            // Deck Selection
            // Villain
            if (customParams.ContainsKey("villain"))
            {
                // A deck is added only if it is both purchased and downloaded. The singular
                // "villain" key takes priority over "villains".
                string villainIdentifier = customParams["villain"];
                if (DLCHelper.IsDeckPurchased(villainIdentifier) && DLCHelper.IsDeckDownloaded(villainIdentifier))
                {
                    newGame.VillainIdentifiers.Add(villainIdentifier);
                }
                // Mode becomes Normal even when the named villain is rejected.
                Mode = GameMode.Normal;
            }
            // Team villains. Team mode must be available for us to consider this
            else if (customParams.ContainsKey("villains")
                     && DLCHelper.IsTeamModeAvailable())
            {
                // A value such as "A,B,C" yields three identifiers. Each is kept only if purchased
                // and downloaded, in URL order, and Mode becomes TeamVillain even if none survive.
                string[] villainIdentifiers = customParams["villains"].Split(',');
                var availableIdentifiers = from i in villainIdentifiers
                                           where DLCHelper.IsDeckPurchased(i) && DLCHelper.IsDeckDownloaded(i)
                                           select i;
                newGame.VillainIdentifiers.AddRange(availableIdentifiers);
                Mode = GameMode.TeamVillain;
            }
            // Heroes
            if (customParams.ContainsKey("heroes"))
            {
                // Heroes use the same purchase and download filter. No count limit is applied
                // here; the count is checked later by Validate.
                string[] heroIdentifiers = customParams["heroes"].Split(',');
                var availableIdentifiers = from i in heroIdentifiers
                                           where DLCHelper.IsDeckPurchased(i) && DLCHelper.IsDeckDownloaded(i)
                                           select i;
                newGame.HeroIdentifiers.AddRange(availableIdentifiers);
            }
            // Environment
            if (customParams.ContainsKey("environment"))
            {
                // The singular "environment" key wins over "environments". The plural form is read
                // only when OblivAeon mode is available and can add several environments.
                string environmentIdentifier = customParams["environment"];
                if (DLCHelper.IsDeckPurchased(environmentIdentifier) && DLCHelper.IsDeckDownloaded(environmentIdentifier))
                {
                    newGame.EnvironmentIdentifiers.Add(environmentIdentifier);
                }
            }
            // Or environments. Oblivaeon mode must be available for us to consider this
            else if (customParams.ContainsKey("environments")
                     && DLCHelper.IsOblivAeonModeAvailable())
            {
                string[] environmentIdentifiers = customParams["environments"].Split(',');
                var availableIdentifiers = from i in environmentIdentifiers
                                           where DLCHelper.IsDeckPurchased(i) && DLCHelper.IsDeckDownloaded(i)
                                           select i;
                newGame.EnvironmentIdentifiers.AddRange(availableIdentifiers);
            }

            // Advanced and Challenge
            if (customParams.ContainsKey("advanced"))
            {
                // Only the exact text "1" enables advanced; any other value, including "true",
                // disables it.
                newGame.SetAdvanced(customParams["advanced"] == "1");
            }
            if (customParams.ContainsKey("challenge"))
            {
                // IsChallengeAvailable checks the villains added above, so the villain parsing
                // must come first. Challenge is switched off again if any chosen villain has no
                // challenge text.
                newGame.SetChallenge(customParams["challenge"] == "1");
                if (!IsChallengeAvailable())
                {
                    newGame.SetChallenge(false);
                }
            }

            // Specific turn takers advanced and challenge mode
            if (customParams.ContainsKey("advancedIdentifiers"))
            {
                string[] advancedIdentifiers = customParams["advancedIdentifiers"].Split(',');
                // UnionWith adds the identifiers to the existing set; they are not checked against
                // the selected decks.
                newGame.AdvancedIdentifiers.UnionWith(advancedIdentifiers);
            }
            if (customParams.ContainsKey("challengeIdentifiers"))
            {
                string[] challengeIdentifiers = customParams["challengeIdentifiers"].Split(',');
                // The per-deck challenge identifiers are kept even when the global challenge flag
                // is then cleared because a villain lacks challenge text.
                newGame.ChallengeIdentifiers.UnionWith(challengeIdentifiers);
                if (!IsChallengeAvailable())
                {
                    newGame.SetChallenge(false);
                }
            }

            // Promos
            foreach (string ttIdentifier in newGame.TurnTakerIdentifiers)
            {
                // For each selected turn taker, a URL key equal to its identifier names a promo
                // for it, as in X=Y, and the promo is used only if unlocked.
                SetCustomPromo(customParams, ttIdentifier);
                // Ignore Mainstay Writhe Adamant Sentinels Instructions check, which only works if we are logged in
                if (ttIdentifier == "TheSentinels" && PromoHelper.IsPromoUnlocked("AdamantSentinelsInstructions"))
                {
                    // These four character keys are accepted without their own unlock check. They
                    // are written to PromoIdentifiers even though they are not selected turn-taker
                    // identifiers.
                    SetCustomPromo(customParams, "DrMedicoCharacter", true);
                    SetCustomPromo(customParams, "TheIdealistCharacter", true);
                    SetCustomPromo(customParams, "MainstayCharacter", true);
                    SetCustomPromo(customParams, "WritheCharacter", true);
                }
            }

            // The layout is applied before the view update so the villain area holds the cards of
            // the mode just chosen when the URL's identifiers are selected.
            LayoutToMode(false);
            UpdateViewToMatchModel();
        }

        /// <summary>
        /// Writes the promo named by customParams[identifier] into the model under the same key,
        /// replacing any earlier entry. ignoreCheck skips the unlock test, and a missing key leaves
        /// the model untouched.
        /// </summary>
        private void SetCustomPromo(Dictionary<string,string> customParams, string identifier, bool ignoreCheck = false)
        {
            NewGameDataContainer newGame = NewGameDataContainer.Instance;
            // Specific promos
            if (customParams.ContainsKey(identifier))
            {
                string promoIdentifier = customParams[identifier];
                if(ignoreCheck || PromoHelper.IsPromoUnlocked(promoIdentifier))
                {
                    newGame.PromoIdentifiers[identifier] = customParams[identifier];
                }
            }
        }

        /// <summary>
        /// Updates the available cards and filters based on any installed products.
        /// </summary>
        public void UpdateAvailableCards(Func<Card, bool> cardsToUpdate = null)
        {
			// Narrows the full deck list to the allowed identifiers, builds a fresh Game over
			// them, then clears and refills each available area. Only cards that pass
			// cardsToUpdate are cleared and re-added, so other card views stay as they are.
			DLCHelper.InitializeProductDataModel(ProductData);

            // The starting set; each rule below only removes identifiers from it.
            IEnumerable<string> allIdentifiers = DLCHelper.AllDeckIdentifiers;
            // Fixed scenario, restrict identifiers to scenario identifiers
            if (MultiplayerManager.IsFixedScenario)
            {
                // In a fixed scenario the list is replaced by the scenario's turn takers, found
                // through the periodical in room property "C8", and no expansion filtering
                // applies.
                string periodicalObjectID = MultiplayerManager.GetRoomProperty<string>("C8");
                Periodical periodical = ScenarioManager.GetPeriodicalByID(periodicalObjectID);
                Scenario scenario = periodical.Scenario;
                allIdentifiers = scenario.TurnTakerIdentifiers;
            }
            // Normal operation
            else if (DLCHelper.ProductDataModel != null)
            {
				// Example: if expansion E holds decks D1 and D2 and no available product lists E,
				// then D1 and D2 are removed from the list.
				IEnumerable<Expansion> expansions = DLCHelper.ProductDataModel.AllExpansions;
				IEnumerable<Product> products = DLCHelper.ProductDataModel.AvailableProducts;
				
				// Remove the decks of expansions that no available product contains
				foreach(var expansion in expansions)
				{
					if(!products.Any(p => p.ExpansionIdentifiers.Contains(expansion.Identifier)))
					{
						// Except is deferred, so each call wraps the previous query and all
						// removals run when the list is finally read; Except also yields each
						// identifier only once.
						allIdentifiers = allIdentifiers.Except(expansion.DeckIdentifiers);
					}
				}
				
				// Further restrict identifiers to match expansions, when in multiplayer
				if (MultiplayerManager.IsInRoom)
				{
					// In a room an expansion's decks survive only if the expansion is in both the
					// room's list ("C0") and the local player's own list ("e").
					IEnumerable<string> roomExpansionIdentifiers = MultiplayerManager.GetRoomCommaSeparatedProperty("C0");
                    IEnumerable<string> localPlayerExpansionIdentifiers = MultiplayerManager.GetPlayerCommaSeparatedProperty("e");
					foreach(var expansion in DLCHelper.ProductDataModel.AllExpansions)
					{
                        if (!localPlayerExpansionIdentifiers.Contains(expansion.Identifier) || !roomExpansionIdentifiers.Contains(expansion.Identifier))
						{
                            allIdentifiers = allIdentifiers.Except(expansion.DeckIdentifiers);
						}
					}
				}
				// Eliminate any decks due to missing expansion in single player / non-multiplayer
				else
				{
					// Filter any decks for expansions that are not selected
					foreach (var expansion in DLCHelper.ProductDataModel.AllExpansions)
					{
						// Outside a room the player's expansion filters decide. The base decks are
						// dropped separately when the core bundle's filter is off.
						if (!GameConstants.IsExpansionFilterEnabled(expansion.Identifier))
						{
							allIdentifiers = allIdentifiers.Except(expansion.DeckIdentifiers);
						}
					}
					if (!GameConstants.IsExpansionFilterEnabled(ResourceHelper.CoreAssetBundleIdentifier))
					{
                        allIdentifiers = allIdentifiers.Except(DLCHelper.AllBaseDeckIdentifiers);
					}
				}
			}

			// The same preferred-foil set is passed to the Game and to the villain and hero areas,
			// so the cards and their foil toggles agree.
			HashSet<string> preferredFoils = FoilHelper.PreferredFoilIdentifiers;

			_game = new Game(allIdentifiers, false, null, null, false, null, preferredFoils, null, false, null);

            if(cardsToUpdate == null)
            {
                // With no predicate every card counts, making this a full rebuild.
                cardsToUpdate = (Card c) => { return true; };
            }

            IEnumerable<TurnTaker> villains = _game.VillainTurnTakers;
            // Normal mode lists only non-team villains; any other mode lists only team villains,
            // which is why LayoutToMode rebuilds the villain cards on each mode change.
            if(Mode == GameMode.Normal)
            {
                villains = villains.Where(v => !v.IsVillainTeam);
            }
            else
            {
                villains = villains.Where(v => v.IsVillainTeam);
            }
            // Villains and heroes are shown by the bottom card of their play area; environments
            // below use the top card of their deck.
            var villainCards = from v in villains
                                   select v.PlayArea.BottomCard into card where cardsToUpdate(card) select card;

			// Clearing with the same predicate used for adding keeps the area consistent: only the
			// cards being replaced are removed.
			AvailableVillainsArea.ClearAvailableCards(cardsToUpdate);
			// Villain cards get variant, foil and difficulty callbacks, hero cards only variant
			// and foil, and environment cards none.
			AvailableVillainsArea.AddCards(villainCards, false, VariantChanged, preferredFoils, FoilChanged, DifficultyChanged);

			IEnumerable<HeroTurnTaker> heroTurnTakers = _game.HeroTurnTakers;
			var heroCards = from h in heroTurnTakers
							select h.PlayArea.BottomCard into card where cardsToUpdate(card) select card;

			AvailableHeroesArea.ClearAvailableCards(cardsToUpdate);
			AvailableHeroesArea.AddCards(heroCards, false, VariantChanged, preferredFoils, FoilChanged, null);

			IEnumerable<TurnTaker> environments = _game.EnvironmentTurnTakers;
			var environmentCards = from e in environments
								   select e.Deck.TopCard into card where cardsToUpdate(card) select card;

			AvailableEnvironmentsArea.ClearAvailableCards(cardsToUpdate);
			// Environments get no callbacks, so changing them never pushes promo, foil or
			// difficulty changes.
			AvailableEnvironmentsArea.AddCards(environmentCards, true, null, null, null, null);
		}

        /// <summary>
        /// Anchors the area's right edge to the multiplayer container: relative 0 is the
        /// container's left edge, and absolute -5 leaves a 5-pixel gap.
        /// </summary>
        private void AdjustAvailableAreaForMultiplayer(AvailableDecksArea area)
        {
            UIWidget widget = area.GetComponent<UIWidget>();
            widget.rightAnchor.target = MultiplayerInfoContainer.transform;
            widget.rightAnchor.relative = 0.0f;
            widget.rightAnchor.absolute = -5;

            // The widget and both scroll bar parts are re-anchored at once, so the scroll bar does
            // not lag behind the narrowed area.
            widget.ResetAndUpdateAnchors();
            area.ScrollView.horizontalScrollBar.backgroundWidget.ResetAndUpdateAnchors();
            area.ScrollView.horizontalScrollBar.foregroundWidget.ResetAndUpdateAnchors();
        }

        /// <summary>
        /// In a room the ready button in the info container replaces the fight button. Portrait
        /// gives up the more-info label, and landscape narrows the available areas instead.
        /// </summary>
        private void AdjustLayoutForMultiplayer()
        {
            MultiplayerInfoContainer.gameObject.SetActive(true);
            FightButton.gameObject.SetActive(false);

            if (GameConstants.IsPortrait)
            {
                MoreInfoLabel.gameObject.SetActive(false);
                // A max line count of 0 lets the scenario title wrap onto as many lines as it
                // needs.
                FixedScenarioTitleLabel.maxLineCount = 0;
            }
            else
            {
                AdjustAvailableAreaForMultiplayer(AvailableVillainsArea);
                AdjustAvailableAreaForMultiplayer(AvailableHeroesArea);
                AdjustAvailableAreaForMultiplayer(AvailableEnvironmentsArea);
            }
        }

        #region Multiplayer Manager Events
        /// <summary>
        /// Subscribes only in a room. The three hero request handlers and the property handler all
        /// end in a full rebuild from room properties.
        /// </summary>
        private void SubscribeEvents()
        {
            if (MultiplayerManager.IsInRoom)
            {
                MultiplayerManager.Instance.Client.OnPropertiesChanged += MultiplayerPropertiesChanged;
                MultiplayerManager.Instance.Client.OnPlayerLeft += MultiplayerPlayerLeft;
                MultiplayerManager.Instance.Client.OnPlayerJoined += MultiplayerPlayerJoined;
                MultiplayerManager.Instance.Client.OnRequestStartControllingHero += HandleOnRequestStartControllingHero;
                MultiplayerManager.Instance.Client.OnRequestStopControllingHero += HandleOnRequestStopControllingHero;
                MultiplayerManager.Instance.Client.OnRequestUpdateHero += HandleOnRequestUpdateHero;
            }
        }

        /// <summary>
        /// Guarded by Initialized and the client so it runs safely during teardown. It can run
        /// twice, from StartMultiplayerGameIfReady and again from OnDestroy, and C# ignores the
        /// removal of a handler that is no longer attached.
        /// </summary>
        private void UnsubscribeEvents()
        {
            if (MultiplayerManager.Initialized && MultiplayerManager.Instance.Client != null)
            {
                MultiplayerManager.Instance.Client.OnPropertiesChanged -= MultiplayerPropertiesChanged;
                MultiplayerManager.Instance.Client.OnPlayerLeft -= MultiplayerPlayerLeft;
                MultiplayerManager.Instance.Client.OnPlayerJoined -= MultiplayerPlayerJoined;
                MultiplayerManager.Instance.Client.OnRequestStartControllingHero -= HandleOnRequestStartControllingHero;
                MultiplayerManager.Instance.Client.OnRequestStopControllingHero -= HandleOnRequestStopControllingHero;
                MultiplayerManager.Instance.Client.OnRequestUpdateHero -= HandleOnRequestUpdateHero;
            }
        }

        /// <summary>
        /// Unsubscribes before leaving so no room callback reaches this destroyed component.
        /// </summary>
        private void OnDestroy()
        {
            // If we are destroyed without starting a game, leave the game
            // This will happen if we go back and forth between this screen and gallery
            if (MultiplayerManager.Initialized && MultiplayerManager.Instance.Client != null)
            {
                UnsubscribeEvents();
                // Leaving is skipped once a game is starting, so the room is kept for the game
                // scene.
                if (!_startingGame && MultiplayerManager.IsInRoom)
                {
                    MultiplayerManager.LeaveRoom(false);
                }
            }
        }
        #endregion Multiplayer Manager Events

        private IEnumerator StressTest()
        {
            yield return new WaitForSeconds(1.0f);
            RandomClick();
            yield return new WaitForSeconds(1.0f);
            FightClick();
        }

        /// <summary>
        /// Runs every frame: swaps the environment background when the selection changes and, in a
        /// room, refreshes the room name, control enabling, orphan cleanup, required expansions and
        /// the ready button.
        /// </summary>
        private void Update()
        {
            // FirstOrDefault yields null when no environment is selected, which leads to a
            // fade-out and unload of the background.
            string newVolume = NewGameDataContainer.Instance.EnvironmentIdentifiers.FirstOrDefault();
            if (newVolume != _loadedEnvironmentBackgroundIdentifier)
            {
                _loadedEnvironmentBackgroundIdentifier = newVolume;
                StartCoroutine(UpdateEnvironmentBackground(newVolume));
            }

            if (MultiplayerManager.IsInRoom)
            {
                // The room name is rewritten every frame.
                RoomNameLabel.text = MultiplayerManager.RoomName;

                // The difficulty toggle is disabled for room members
                bool isEnabled = true;
                // Only the master chooses the difficulty, while not ready and not in a fixed scenario
                if (!MultiplayerManager.IsRoomMaster || MultiplayerManager.IsLocalPlayerReady
                    || MultiplayerManager.IsFixedScenario)
                {
                    isEnabled = false;
                }
                // The mode toggle follows the same rule as the difficulty toggle.
                DifficultyToggle.GetComponent<UIButton>().isEnabled = isEnabled;
                ToggleModeButton.GetComponent<UIButton>().isEnabled = isEnabled;

                // Master may need to remove heroes who are orphaned from players who left the room
                if (MultiplayerManager.IsRoomMaster)
                {
                    // Heroes that MultiplayerManager reports as orphaned are removed from the
                    // model. The view and both hero areas are refreshed, and the trimmed model is
                    // pushed to the room.
                    var orphanedHeroes = MultiplayerManager.GetOrphanedHeroes();
                    if (orphanedHeroes.Count() > 0)
                    {
                        foreach (string hero in orphanedHeroes)
                        {
                            Debug.Log("Returning orphaned hero: " + hero);
                            NewGameDataContainer.Instance.RemoveHero(hero);
                        }
                        UpdateViewToMatchModel();
                        SelectedHeroesArea.NeedReposition = true;
                        AvailableHeroesArea.NeedReposition = true;
                        SetMultiplayerPropertiesFromModel();
                    }

                    // The master re-checks required expansions every frame, so a player who drops
                    // an expansion is picked up without an event.
                    UpdateRequiredExpansions();
                }

                // In a room, check if we're ready
                bool enableReadyButton = true;
                // Master rule: both a villain and an environment must be in the selected areas.
                // Example: a master with a villain but no environment cannot ready.
                if (MultiplayerManager.IsRoomMaster)
                {
                    // Local player is master and has not selected villain or environment
                    if (SelectedVillainArea.SelectedCards.Count() == 0
                        || SelectedEnvironmentArea.SelectedCards.Count() == 0)
                    {
                        enableReadyButton = false;
                    }
                }
                // Every player, master included, must control at least one hero before the ready
                // button is enabled.
                if (enableReadyButton)
                {
                    // Local player has not selected hero(es)
                    if (MultiplayerManager.GetHeroesControlledByPlayer().Count() == 0)
                    {
                        enableReadyButton = false;
                    }
                }
                ReadyButton.isEnabled = enableReadyButton;
            }
        }

        /// <summary>
        /// Updates Model for required expansions in multiplayer
        /// </summary>
        private void UpdateRequiredExpansions()
        {
            // "C9" flags a fixed scenario, and "C0" holds the room's required expansions as
            // comma-separated text.
            bool isFixedScenario = MultiplayerManager.GetRoomProperty<bool>("C9");
            IEnumerable<string> roomExpansionIdentifiers = MultiplayerManager.GetRoomCommaSeparatedProperty("C0");
            
            // The master narrows "C0" to the expansions every player reports in "e". Example:
            // players with {A,B,C} and {A,C} give {A,C}. The room property is written only when
            // the counts differ.
            if (MultiplayerManager.IsRoomMaster)
            {
                // Restrict identifiers to intersection of all players' expansions, in case of expansions becoming unavailable for anyone
                Dictionary<int, Player> players = MultiplayerManager.Instance.Client.CurrentRoom.Players;
                // Fixed scenarios keep their required list unchanged; only the joining side is
                // checked below.
                if (!isFixedScenario)
                {
                    IEnumerable<string> commonExpansionIdentifiers = null;
                    foreach (Player player in players.Values)
                    {
                        // The first player's list seeds the intersection, and each further
                        // player's list narrows it.
                        IEnumerable<string> playerExpansions = MultiplayerManager.GetPlayerCommaSeparatedProperty("e", player);
                        if (commonExpansionIdentifiers == null)
                        {
                            commonExpansionIdentifiers = playerExpansions;
                        }
                        else
                        {
                            commonExpansionIdentifiers = commonExpansionIdentifiers.Intersect(playerExpansions);
                        }
                    }
                    if (commonExpansionIdentifiers.Count() != roomExpansionIdentifiers.Count())
                    {
                        MultiplayerManager.SetRoomCommaSeparatedProperty("C0", commonExpansionIdentifiers);
                    }
                }
            }
            else
            {
                // Check if local player needs to leave room because we disabled an expansion
                if (isFixedScenario)
                {
                    // A non-master in a fixed scenario leaves when the room needs an expansion it
                    // cannot play. Example: room {A,B}, player {A}; B is left over, so the player
                    // leaves.
                    var playerExpansions = DLCHelper.AllPlayableExpansionIdentifiers;
                    if (roomExpansionIdentifiers.Except(playerExpansions).Count() > 0)
                    {
                        MultiplayerManager.MissingExpansionsLeaveRoom();
                    }
                }
            }


            // Re-reads the raw text after any write above, whichever client made it.
            string newExpansions = MultiplayerManager.GetRoomProperty<string>("C0");
            if (_requiredExpansionIdentifiers != newExpansions)
            {
                // The first observed value is only recorded; pruning starts only when the value
                // changes afterwards.
                bool needReposition = (_requiredExpansionIdentifiers != null);
                _requiredExpansionIdentifiers = newExpansions;
                if (needReposition && _requiredExpansionIdentifiers != null)
                {
                    var ttIdentifiers = NewGameDataContainer.Instance.TurnTakerIdentifiers;
                    // Collects the cards currently in all three selected grids, so each selected
                    // turn taker can be matched to its deck.
                    IEnumerable<Card> cards = AllAvailableAreas.SelectMany((AvailableDecksArea a) => a.SelectionArea.Grid.GetChildList()).Select((Transform t) => t.GetComponent<GameSetupCardView>().UICardView.Card);

                    // If we have a turn taker in our selection area whose parent deck's expansion has been disabled, remove the turn taker
                    foreach (var ttID in ttIdentifiers)
                    {
                        Card card = cards.Where(c => c.Owner != null && c.Owner.Identifier == ttID).FirstOrDefault();
                        if (card != null)
                        {
                            string expansion = card.ParentDeck.ExpansionIdentifier;
                            // Decks with no expansion identifier are never removed. Membership is
                            // tested with string.Contains on the comma-joined text, for example
                            // "A,B" contains "B".
                            if (!string.IsNullOrEmpty(expansion)
							    && !_requiredExpansionIdentifiers.Contains(expansion))
                            {
                                // Heroes are also released from room control, so other players see
                                // them freed.
                                RemoveTurnTakerFromMultiplayerGame(NewGameDataContainer.Instance, ttID, card.ParentDeck.Kind == DeckDefinition.DeckKind.Hero);
                            }
                        }
                    }
                    UpdateViewToMatchModel();

                    // For the cards in our available card area, keep the cards that still have a valid expansion, or the expansion is not applicable (e.g. base set)
                    UpdateAvailableCards((Card c) => c.ParentDeck.ExpansionIdentifier != null && !_requiredExpansionIdentifiers.Contains(c.ParentDeck.ExpansionIdentifier) ||
                        !AllAvailableAreas.SelectMany<AvailableDecksArea, Card>((AvailableDecksArea a) => a.AvailableCards).
                            Select<Card, string>((Card card) => card.ParentDeck.Identifier).Contains(c.ParentDeck.Identifier));

                    // Force game mode to normal if we can't play team villain
                    if (Mode == GameMode.TeamVillain
                        && !DLCHelper.IsModeAvailable(GameMode.TeamVillain, _requiredExpansionIdentifiers))
                    {
                        // ToggleGameMode also clears the villain, pushes room properties and saves
                        // the mode, and the toggle is then hidden. The else branch shows it again
                        // once team mode becomes available.
                        ToggleGameMode();
                        ToggleModeButton.gameObject.SetActive(false);
                    } 
                    else if (!ToggleModeButton.isActiveAndEnabled
                             && DLCHelper.IsModeAvailable(GameMode.TeamVillain, _requiredExpansionIdentifiers))
                    {
                        ToggleModeButton.gameObject.SetActive(true);
                    }
                }
            }
        }
        #region Comparers

        /// <summary>
        /// Grid comparer: grid children are named by deck identifier, and they are ordered by that
        /// identifier's position in the model's turn-taker list. Example: with the order [V, H1,
        /// H2], H1 comes before H2.
        /// </summary>
        private int SortSelectedDecks(Transform x, Transform y)
        {
            int toRtn = 0;
            if(x == y)
            {
                return toRtn;
            }

            // The nullable indexes matter only when both have values; otherwise the result stays 0
            // and the two children count as equal.
            int? xIndex = NewGameDataContainer.Instance.TurnTakerIdentifiers.IndexOf(x.name);
            int? yIndex = NewGameDataContainer.Instance.TurnTakerIdentifiers.IndexOf(y.name);

            if (xIndex.HasValue && yIndex.HasValue && xIndex < yIndex)
            {
                toRtn = -1;
            }
            else if (xIndex.HasValue && yIndex.HasValue && xIndex > yIndex)
            {
                toRtn = 1;
            }

            return toRtn;
        }

        #endregion Comparers

        #region IEnumerators

        /// <summary>
        /// Fades the old background out, then either loads the new environment's texture and fades
        /// it in, or unloads the texture when no environment is selected. Each step waits for the
        /// previous one to finish.
        /// </summary>
        private IEnumerator UpdateEnvironmentBackground(string identifier)
        {
            if (EnvironmentBackgroundTexture != null)
            {
                // Runs only when a background texture is assigned.
                yield return StartCoroutine(HOTween.To(EnvironmentBackgroundTexture, GameConstants.FadeOutDuration, new TweenParms().Prop("alpha", (object)0f).Ease(EaseType.EaseInOutCubic)).WaitForCompletion());
                if (!string.IsNullOrEmpty(identifier))
                {
                    yield return StartCoroutine(ResourceHelper.LoadEnvironmentStartOfGameTextureAsync(this, EnvironmentBackgroundTexture, identifier));
                    yield return StartCoroutine(HOTween.To(EnvironmentBackgroundTexture, GameConstants.FadeInDuration, new TweenParms().Prop("alpha", (object)1f).Ease(EaseType.EaseInOutCubic)).WaitForCompletion());
                }
                else
                {
                    // With no environment the faded-out texture is released rather than kept
                    // hidden in memory.
                    MemoryHelper.UnloadTexture(EnvironmentBackgroundTexture);
                }
            }
        }
        #endregion IEnumerators

        /// <summary>
        /// Moves every selected card back under its source area's table. Each moved child's parent
        /// is marked as changed so the UI system picks up the move.
        /// </summary>
        private void ResetSelection(DeckSelectionArea area, bool forceReposition)
        {
            Debug.Log("Reset Selection");
            foreach (Transform t in area.Grid.GetChildList())
            {
                t.parent = area.SourceArea.Table.transform;
                NGUITools.MarkParentAsChanged(t.gameObject);
            }

            // forceReposition lays both containers out immediately; otherwise they are only
            // flagged to lay out again on their next update.
            if(forceReposition)
            {
                area.Grid.Reposition();
                area.SourceArea.Table.Reposition();
            }
            else
            {
                area.Grid.repositionNow = true;
                area.SourceArea.Table.repositionNow = true;
            }
        }

        /// <summary>
        /// Clears all three selected areas in view only; the model is not touched here.
        /// </summary>
        private void ResetAllSelections(bool forceReposition)
        {
            ResetSelection(SelectedVillainArea, forceReposition);
            ResetSelection(SelectedHeroesArea, forceReposition);
            ResetSelection(SelectedEnvironmentArea, forceReposition);
        }

        /// <summary>
        /// Button handler: in a room it toggles the ready state, otherwise it validates and starts
        /// a local game.
        /// </summary>
        public void FightClick()
        {
            if (MultiplayerManager.IsInRoom)
            {
                ToggleReady();
            }
            else
            {
                ValidateAndStartGame();
            }
        }

        /// <summary>
        /// Toggles ready state
        /// </summary>
        private void ToggleReady()
        {
            // ready is the new state. After toggling on, the button reads "not ready!" in green,
            // offering the way back, and the red "ready!" appears after toggling off.
            bool ready = !MultiplayerManager.IsLocalPlayerReady;
            MultiplayerManager.SetPlayerProperty("r", ready);
            if(ready)
            {
                Analytics.LogEvent("Multiplayer SetupGame Unready", false, false);

                // The label and colours show the action the next press will take.
                ReadyButtonLabel.text = "not ready!";
                ReadyButton.defaultColor = GameConstants.GreenButtonColor;
                ReadyButton.hover = GameConstants.GreenButtonHoverColor;
                ReadyButton.pressed = GameConstants.GreenButtonPressedColor;

                // Inform player they cannot start because others are not ready
                if (!AreAllPlayersReady())
                {
                    ErrorLabel.gameObject.SetActive(true);
                    ErrorLabel.text = "Ready to start once the other players are ready. To make changes, press Not Ready.";
                }
            }
            else
            {
                Analytics.LogEvent("Multiplayer SetupGame Ready", false, false);

                ReadyButtonLabel.text = "ready!";
                ReadyButton.defaultColor = GameConstants.RedButtonColor;
                ReadyButton.hover = GameConstants.RedButtonHoverColor;
                ReadyButton.pressed = GameConstants.RedButtonPressedColor;
                ErrorLabel.gameObject.SetActive(false);
            }

            // Randomizing is blocked while the player is ready, so the agreed selection cannot be
            // rerolled.
            RandomButton.enabled = !ready;

            if (LocalPlayerMarker != null)
            {
                LocalPlayerMarker.UpdateDisplayFromPlayer();
            }
            SelectedHeroesArea.SelectedGameSetupCardViews.ForEach((v) => v.UpdatePlayerMarker());
            // A ready toggle can be the last one missing, so the start check runs straight away.
            StartMultiplayerGameIfReady();
        }

        /// <summary>
        /// Validates the game.
        /// </summary>
        /// <returns><c>true</c>, if game was validated, <c>false</c> otherwise.</returns>
        private bool ValidateGame()
        {
            // Validate returns null when the setup is valid, otherwise an error text. The error
            // label is visible exactly when an error exists.
            string error = NewGameDataContainer.Instance.Validate();
            ErrorLabel.gameObject.SetActive(error != null);
            if (error != null)
            {
                Debug.Log("Validation error: " + error);
                ErrorLabel.text = error;
                EffectsHelper.PlayErrorEffect();
            }
            // True only when no error came back.
            return (error == null);
        }

        /// <summary>
        /// Starts the game
        /// </summary>
        private void StartGame()
        {
            // The _startingGame guard keeps a second start from a ready event and a click from
            // running the fade twice.
            if (!_startingGame)
            {
                Debug.Log("Starting game with " + NewGameDataContainer.Instance.TurnTakerIdentifiers.ToRecursiveString(", "));

                if (MultiplayerManager.IsInRoom)
                {
                    Analytics.LogMultiplayerGameStarted();
                }

                // Every input that could change the selection is disabled before the scene
                // transition begins.
                _startingGame = true;
                FightButton.isEnabled = false;
                ReadyButton.isEnabled = false;
                SelectedVillainArea.GetComponent<UIButton>().isEnabled = false;
                SelectedHeroesArea.GetComponent<UIButton>().isEnabled = false;
                SelectedEnvironmentArea.GetComponent<UIButton>().isEnabled = false;

                // Let NewGameDataContainer persist between screens, so we can keep our immutable model
                DontDestroyOnLoad(NewGameDataContainer.Instance);

                // The selection container was kept alive across the scene load just above, so the
                // next scene can read the chosen setup.
                StartCoroutine(FadeOutAndContinue());
            }
        }

        /// <summary>
        /// Starts the game only when validation passes; an invalid setup just shows the error.
        /// </summary>
        private bool ValidateAndStartGame()
        {
            bool valid = ValidateGame();
            if (valid)
            {
                StartGame();
            }
            return valid;
        }

        /// <summary>
        /// Fades out the screen, then continues to the intro or loading view.
        /// </summary>
		private IEnumerator FadeOutAndContinue()
        {
            // Open card panels are closed before the fade so none remain over the next view.
            UIFullCardPanel.CloseAll(true);

            // Stop whatever music is currently playing
            MusicHelper.StopMusic();
            EffectsHelper.PlayEffect(GameConstants.GameStartSoundID);

            // Fade out all the widgets on screen
            UIRoot root = FindObjectOfType<UIRoot>();
            // Every widget under the first UIRoot found is faded to alpha 0 over the music fade
            // time, except the environment background, which stays visible.
            UIWidget[] widgets = root.GetComponentsInChildren<UIWidget>();
            
            TweenParms parms = new TweenParms().Prop("alpha", (object)0f).Ease(EaseType.EaseInOutCubic);
            foreach (UIWidget widget in widgets)
            {
                // Skipping the background leaves the environment art showing during the handoff.
                if (widget != EnvironmentBackgroundTexture)
                {
                    HOTween.To(widget, GameConstants.MusicFadeOutTime, parms);
                }
            }
            // Wait for them to fade out
            yield return new WaitForSeconds(GameConstants.MusicFadeOutTime);

            // Destroy on a component removes only the BackButton component, not its game object.
            Destroy(BackButton);

            GameSerializer.RemoveMultiplayerDebugLogs();

            // When the intro is enabled it is pushed additively and this scene's audio listener is
            // turned off; otherwise the loading view replaces this screen.
            if (PlayerPrefsX.GetBool(GameConstants.ShowGameIntroKey, GameConstants.ShowGameIntroDefaultValue))
            {
                MenuController.PushViewControllerAdditive("GameIntro");
                Listener.enabled = false;
            }
            else
            {
                MenuController.PushViewController("Loading");
            }
        }

        public void StatusTweenFinished()
        {
        }

        /// <summary>
        /// Ignores clicks while a randomize is running or a game is starting.
        /// </summary>
        public void RandomClick()
        {
            if(!_randomizing && !_startingGame)
            {
                _randomizing = true;
                StartCoroutine(Randomize());
            }
        }

        private IEnumerator Randomize()
        {
            // masterOrSolo decides whether villains and environment may be rerolled here and
            // whether the model is pushed to the view and room at the end.
            bool masterOrSolo = false;
            var oldStatusLabelText = StatusLabel.text;

            bool randomizeVillain = true;
            bool randomizeEnvironment = true;
            bool randomizeHeroes = true;

            // Random.Range with int arguments excludes the upper bound, so this draws 3, 4 or 5
            // heroes.
            int numHeroes = UnityEngine.Random.Range(3, 6);
            bool isTeam = Mode == GameMode.TeamVillain;
            // In team mode the villain count matches the hero count; in Normal there is one
            // villain.
            int numVillains = (isTeam ? numHeroes : 1);

            var newgame = NewGameDataContainer.Instance;

            if (MultiplayerManager.IsInRoom)
            {
                // Heroes in the model that this player controls; other players' heroes are never
                // touched.
                var myHeroes = newgame.HeroIdentifiers.Where(MultiplayerManager.IsControllingHero).ToList();

                // The master fills only the missing parts. Example: villain and environment chosen
                // but no hero of its own, so only heroes are rerolled. If nothing is missing, all
                // three flags stay true and everything is rerolled.
                if (MultiplayerManager.IsRoomMaster && !MultiplayerManager.IsFixedScenario)
                {
                    masterOrSolo = true;

                    // NOTE: If true randomization is necessary, we can replace this with calls to AddVillainFromCard() and SetEnvironmentFromCard() in the hope that the serialized deck definition remains in the available area
                    var done = Mode == GameMode.TeamVillain ? newgame.HasEnoughTeamVillains : newgame.HasVillain;
                    if (!done || !newgame.HasEnvironment || myHeroes.Count == 0)
                    {
                        randomizeVillain = !done;
                        randomizeEnvironment = !newgame.HasEnvironment;
                        randomizeHeroes = myHeroes.Count == 0;
                    }
                }

                // Team mode only tops villains up to the drawn count. Example: 4 heroes drawn and
                // 2 villains present leaves 2 to add.
                if (randomizeVillain && Mode == GameMode.TeamVillain)
                {
                    numVillains -= newgame.VillainIdentifiers.Count;
                }
                // The player's own heroes are released and the same number drawn again, at least
                // 1, replacing the 3 to 5 drawn above. Example: controlling 2 heroes leads to
                // drawing 2 new ones.
                if (randomizeHeroes)
                {
                    var heroesToRemove = myHeroes;
                    numHeroes = Math.Max(heroesToRemove.Count, 1);

                    foreach (string hero in heroesToRemove)
                    {
                        RemoveTurnTakerFromMultiplayerGame(newgame, hero, true);
                    }

                    // Only non-masters wait here, until the room confirms none of the old heroes
                    // are controlled. After 5 seconds the wait gives up and no new heroes are
                    // drawn.
                    if (!masterOrSolo)
                    {
                        StatusLabel.text = "Removing heroes...";
                        _randomizeTimeout = 5.0f;
                        while (heroesToRemove.Any(MultiplayerManager.IsControllingHero))
                        {
                            yield return null;
                            _randomizeTimeout -= Time.deltaTime;
                            if (_randomizeTimeout < 0.0f)
                            {
                                Debug.LogWarning("Randomizer timed out waiting to remove heroes!");
                                numHeroes = 0;
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                // Solo play fills the gaps in a partly specified setup; an empty or complete setup
                // is cleared and randomized in full.
                masterOrSolo = true;
                if (newgame.TurnTakerIdentifiers.Count() > 0 && !newgame.IsFullySpecified(Mode))
                {

                    int villainCount = newgame.VillainIdentifiers.Count;
                    int heroCount = newgame.HeroIdentifiers.Count;

                    if (isTeam)
                    {
                        Debug.Log("Villain team, we have " + villainCount + " villains and " + heroCount + " heroes");

                        // Both sides under 3: each is topped up to the drawn count. Example: 4
                        // drawn with 1 villain and 2 heroes adds 3 villains and 2 heroes, giving 4
                        // each.
                        if (villainCount < 3 && heroCount < 3)
                        {
                            numHeroes -= heroCount;
                            numVillains -= villainCount;
                        }
                        else if (villainCount == heroCount)
                        {
                            // Equal counts with at least one side at 3 or more are left as they
                            // are.
                            numHeroes = 0;
                            numVillains = 0;
                        }
                        else if (villainCount < heroCount)
                        {
                            // Fewer villains than heroes: heroes are topped up only when under 3,
                            // then villains are added to match the hero total. Example: 4 drawn
                            // with 1 villain and 3 heroes adds 0 heroes and 3+0-1=2 villains.
                            if (heroCount < 3)
                            {
                                numHeroes -= heroCount;
                            }
                            else
                            {
                                numHeroes = 0;
                            }
                            numVillains = numHeroes + heroCount - villainCount;
                        }
                        else if (heroCount < villainCount)
                        {
                            // Mirror of the case above: villains are topped up only when under 3,
                            // then heroes are added to match the villain total.
                            if (villainCount < 3)
                            {
                                numVillains -= villainCount;
                            }
                            else
                            {
                                numVillains = 0;
                            }
                            numHeroes = numVillains + villainCount - heroCount;
                        }
                        else
                        {
                            Debug.LogWarning("What to do with " + heroCount + " heroes and " + villainCount + " villains?");
                        }
                    }
                    else
                    {
                        // Only random villain if we don't have one
                        randomizeVillain = !newgame.HasVillain;

                        // In Normal mode heroes are added only when there are not enough;
                        // otherwise the count tops up to the drawn number. Example: 5 drawn with 2
                        // heroes adds 3.
                        if (newgame.HasEnoughHeroes)
                        {
                            numHeroes = 0;
                        }
                        else
                        {
                            numHeroes -= heroCount;
                        }
                    }

                    // Only random env if we don't have one
                    randomizeEnvironment = !newgame.HasEnvironment;

                    Debug.Log("Randomizing villains: " + randomizeVillain + " " + numVillains + " environment: " + randomizeEnvironment + " heroes: " + numHeroes);
                }
                else
                {
                    // Randomize everything
                    Debug.Log("Randomizing everything!");
                    // Clears the whole selection so all three parts are drawn fresh.
                    newgame.ResetIdentifiers();
                }
            }

            // Villain and environment draws run only for the master or for solo play; other room
            // members go straight to heroes.
            if (masterOrSolo)
            {
                // Randomize the villain
                if (randomizeVillain && numVillains > 0)
                {
                    // Candidates match the team flag of the mode, are not already chosen and are
                    // playable. The list shrinks as villains are picked, so no villain is drawn
                    // twice.
                    var availableVillains = _game.VillainTurnTakers.Where((t) => t.IsVillainTeam == isTeam
                        && !newgame.VillainIdentifiers.Contains(t.Identifier) && DLCHelper.IsDeckPlayable(t.Identifier)).ToList();
                    if (availableVillains.Count() > 0)
                    {
                        // In Normal mode the current villain is removed before the draw, and
                        // because it was left out of the candidates, the new one always differs.
                        if (Mode == GameMode.Normal && newgame.HasVillain)
                        {
                            // Remove the current identifier from the model
                            newgame.RemoveTurnTaker(newgame.VillainIdentifiers.First());
                        }


                        // Caps the total at 5 villains. Example: 4 chosen and 3 requested leaves
                        // 1.
                        if (numVillains + newgame.VillainIdentifiers.Count() > 5)
                        {
                            numVillains = 5 - newgame.VillainIdentifiers.Count();
                        }
                        // Choose villains
                        Debug.Log("Randomizer choosing " + numVillains);
                        for (int chosenVillains = 0; chosenVillains < numVillains && availableVillains.Count > 0; chosenVillains++)
                        {
                            Debug.Log("Chosen " + chosenVillains + " so far");
                            // Pick a random villain
                            int nextVillainIndex = UnityEngine.Random.Range(0, availableVillains.Count);
                            // Draws uniformly from the candidates left.
                            TurnTaker nextVillain = availableVillains.ElementAt(nextVillainIndex);
                            string nextVillainIdentifier = nextVillain.Identifier;
                            var definition = nextVillain.DeckDefinition;
                            // A second check against 5 stops the loop if the list is already full.
                            if (newgame.VillainIdentifiers.Count < 5)
                            {
                                newgame.VillainIdentifiers.Add(nextVillainIdentifier);
                                // Add advanced and challenge identifiers
                                if (newgame.IsAdvanced)
                                {
                                    newgame.AdvancedIdentifiers.Add(nextVillainIdentifier);
                                }
                                // IsChallengeAvailable already sees the villain added above. If
                                // that villain lacks challenge text, challenge is switched off for
                                // the whole game and the toggle is updated to match.
                                if (newgame.IsChallenge)
                                {
                                    // Ensure that the challenge text is available
                                    if (IsChallengeAvailable())
                                    {
                                        newgame.ChallengeIdentifiers.Add(nextVillainIdentifier);
                                    }
                                    else
                                    {
                                        // No more challenge identifiers
                                        newgame.IsChallenge = false;
                                        DifficultyToggle.challenge = false;
                                        DifficultyToggle.UpdateDifficultyButton();
                                    }
                                }
                            }
                            else
                            {
                                Debug.LogWarning("Randomizer tried to add more than 5 villains!");
                                break;
                            }

                            // Promos are only drawn in Normal mode; team villains keep their base
                            // card.
                            string promoIdentifier = null;
                            // Mode must be Normal to use promos since promos are for Normal mode only
                            if(Mode==GameMode.Normal)
                            {
                                var promoIdentifiers = PromoHelper.UnlockedPromosForDeck(definition);
                                // The range 0..count is inclusive of the base card: 0 keeps the
                                // base card and k picks promo k-1. Example: 2 unlocked promos
                                // gives a 1/3 chance each for base, promo 1 and promo 2.
                                int nextvariant = UnityEngine.Random.Range(0, 1 + promoIdentifiers.Count());
                                if (nextvariant > 0)
                                {
                                    CardDefinition promo = promoIdentifiers.ElementAt(nextvariant - 1);
                                    promoIdentifier = promo.PromoIdentifier;
                                    newgame.PromoIdentifiers[nextVillainIdentifier] = promoIdentifier;
                                }
                            }
                            // The drawn villain is removed whether or not it got a promo.
                            availableVillains.Remove(nextVillain);
                        }
                    }
                }

                // Randomize the environment
                if (randomizeEnvironment)
                {
                    // Candidates are playable environments not already chosen. The query is
                    // deferred, so it is evaluated again by Count and by ElementAt.
                    IEnumerable<string> availableEnvs = _game.EnvironmentTurnTakers.Where((t) => DLCHelper.IsDeckPlayable(t.Identifier) && !newgame.EnvironmentIdentifiers.Contains(t.Identifier)).
                                                                                     Select((TurnTaker t) => t.Identifier);
                    if (availableEnvs.Count() > 0)
                    {
                        string environmentIdentifier = null;

						int randomVariation = UnityEngine.Random.Range(0, availableEnvs.Count());
						environmentIdentifier = availableEnvs.ElementAt(randomVariation);

						// The list is cleared first, so exactly one environment remains
						// afterwards.
						newgame.EnvironmentIdentifiers.Clear();
						newgame.EnvironmentIdentifiers.Add(environmentIdentifier);
					}
				}
			}

			// Randomize the heroes
			if (randomizeHeroes && numHeroes > 0)
			{
				// Heroes are drawn by every player, not only the master. Heroes in the model,
				// including those held by others, are excluded.
				var availableHeroes = _game.HeroTurnTakers.Where((HeroTurnTaker t) => !newgame.HeroIdentifiers.Contains(t.Identifier) && 
                                                                 DLCHelper.IsDeckPlayable(t.Identifier)).ToList();
				if (availableHeroes.Count() > 0)
				{
					// Account for adding more heroes than we actually need
					if (numHeroes + newgame.HeroIdentifiers.Count() > 5)
					{
						// Caps the total at 5 heroes, counting those already chosen.
						numHeroes = 5 - newgame.HeroIdentifiers.Count();
					}
					// Choose heroes
					int chosenHeroes = 0;
					Debug.Log("Randomizer choosing " + numHeroes);
					// Stops once the target is reached or the candidates run out.
					while (chosenHeroes < numHeroes && availableHeroes.Count > 0)
					{
						Debug.Log("Chosen " + chosenHeroes + " so far");
						// Pick a random hero
						int nextHeroIndex = UnityEngine.Random.Range(0, availableHeroes.Count);
						HeroTurnTaker nextHero = availableHeroes.ElementAt(nextHeroIndex);
						string nextHeroIdentifier = nextHero.Identifier;
                        var definition = nextHero.DeckDefinition;
                        // A second check against 5 guards the list if it fills up during the loop.
                        if (newgame.HeroIdentifiers.Count < 5)
                        {
                            newgame.HeroIdentifiers.Add(nextHeroIdentifier);
                        }
                        else
                        {
                            Debug.LogWarning("Randomizer tried to add more than 5 heroes!");
                            break;
                        }

                        // Choose promo
                        string promoIdentifier = null;
                        Dictionary<string, object> promoIdentifiers = null;
                        // Outside fixed scenarios a promo is drawn as for villains. In a fixed
                        // scenario the model's existing promo for the deck is sent with the
                        // control request instead.
                        if (!MultiplayerManager.IsFixedScenario)
                        {
							var availablePromos = PromoHelper.UnlockedPromosForDeck(definition);

							int nextvariant = UnityEngine.Random.Range(0, 1 + availablePromos.Count());
							if (nextvariant > 0)
							{
								CardDefinition promo = availablePromos.ElementAt(nextvariant - 1);
								promoIdentifier = promo.PromoIdentifier;
                                newgame.SetPromoCard(promo);
                                promoIdentifiers = PromoHelper.GetPromoIdentifiersDictionary(nextHeroIdentifier, promoIdentifier);
							}
						}
                        else
                        {
                            promoIdentifiers = newgame.GetPromoIdentifiersForDeck(nextHeroIdentifier);
                        }
						// Choose foil
						IEnumerable<string> foilIdentifiers = FoilHelper.GetPreferredFoilIdentifiers(nextHeroIdentifier);
						// The deck's preferred foils go into the model, and the same set is sent
						// with the control request below.
						foreach (string foil in foilIdentifiers) {
							newgame.FoilIdentifiers.Add(foil);
						}
						availableHeroes.Remove(nextHero);
						chosenHeroes++;

						// In a room each drawn hero is claimed through a control request.
						if(MultiplayerManager.IsInRoom)
						{
                            MultiplayerManager.StartControllingHero(nextHeroIdentifier, promoIdentifiers, foilIdentifiers: foilIdentifiers);
							// A non-master waits up to 5 seconds for the claim to be confirmed
							// before drawing the next hero.
							if (!masterOrSolo)
							{
								StatusLabel.text = "Adding heroes...";
								_randomizeTimeout = 5.0f;
								while (!MultiplayerManager.IsControllingHero(nextHeroIdentifier))
								{
									yield return null;
									_randomizeTimeout -= Time.deltaTime;
									if (_randomizeTimeout < 0.0f)
									{
										Debug.LogWarning("Randomizer timed out waiting to add hero! Stopping.");
										// Setting the target to 0 also ends the outer loop, so no
										// further heroes are drawn after a timeout.
										numHeroes = 0;
										break;
									}
								}
							}
						}
                    }
                }
            }

            // The master and solo play redraw the view and, for the master, push the model to the
            // room. Non-masters outside fixed scenarios instead receive the result through room
            // property updates.
            if (masterOrSolo || MultiplayerManager.IsFixedScenario)
            {
                UpdateViewToMatchModel();
                SetMultiplayerPropertiesFromModel();
                Debug.Log("Randomized model: " + NewGameDataContainer.Instance);
            }
            // Restores the status text saved at the start and allows the next randomize.
            StatusLabel.text = oldStatusLabelText;
            _randomizing = false;
        }

        private void RemoveTurnTakerFromMultiplayerGame(NewGameDataContainer newgame, string turnTakerIdentifier, bool isHero)
        {
            // Removes the turn taker from the model; in a room a hero is also released from this
            // player's control.
            newgame.RemoveTurnTaker(turnTakerIdentifier);
            if (MultiplayerManager.IsInRoom && isHero)
            {
                MultiplayerManager.StopControllingHero(turnTakerIdentifier);
            }
        }

        private void UpdateViewToMatchModel()
        {
            // Pushes the model's identifiers, promos and foils to every available area, which then
            // moves cards between their table and selected grid to match.
            IEnumerable<string> allIdentifiers = NewGameDataContainer.Instance.TurnTakerIdentifiers;
            Dictionary<string, string> promoIdentifiers = NewGameDataContainer.Instance.PromoIdentifiers;
            HashSet<string> foilIdentifiers = NewGameDataContainer.Instance.FoilIdentifiers;
            // In fixed scenarios the cards are shown but cannot be interacted with.
            bool disableInteractions = MultiplayerManager.IsFixedScenario;
            AvailableVillainsArea.EnsureCorrectIdentifiersAreSelected(allIdentifiers, promoIdentifiers, disableInteractions, foilIdentifiers);
			AvailableHeroesArea.EnsureCorrectIdentifiersAreSelected(allIdentifiers, promoIdentifiers, disableInteractions, foilIdentifiers);
            AvailableEnvironmentsArea.EnsureCorrectIdentifiersAreSelected(allIdentifiers, promoIdentifiers, disableInteractions, foilIdentifiers);

            // The difficulty toggle copies both flags from the model and then redraws.
            if (DifficultyToggle != null)
            {
                DifficultyToggle.advanced = NewGameDataContainer.Instance.IsAdvanced;
                DifficultyToggle.challenge = NewGameDataContainer.Instance.IsChallenge;

                DifficultyToggle.UpdateDifficultyButton();
            }
        }

        #region UI Events
        public void OnVariantUnlocked()
        {
            Debug.Log("OnVariantUnlocked");
            // Finds every setup card view in the scene and refreshes its variant, so a newly
            // unlocked promo shows at once.
            GameSetupCardView[] gameSetupCardViews = FindObjectsOfType<GameSetupCardView>();
            foreach (GameSetupCardView gameSetupCardView in gameSetupCardViews)
            {
                Debug.Log("Calling refresh variant on " + gameSetupCardView, gameSetupCardView);
                gameSetupCardView.RefreshVariant();
            }
        }

        /// <summary>
        /// Handles moves from all three areas. isSelected tells whether the card now sits in the
        /// selected area, and dragged separates drags from clicks, which changes how order and the
        /// item cap are handled.
        /// </summary>
        public void CardViewWasMoved(AvailableDecksArea area, UICardView cardView, bool isSelected, int? originalIndex = null, bool dragged = false)
        {
            Debug.Log("CardViewWasMoved: " + cardView.name + " toSelected: " + isSelected + " dragged: " + dragged, cardView);
            // Moves during a game start are ignored.
            if (_startingGame)
            {
				Debug.Log("Already starting game!");
				return;
			}
            var newgame = NewGameDataContainer.Instance;
            if (cardView != null)
            {
                // The deck identifier is also the name of the card's transform in the grids, which
                // the Find calls below depend on.
                string deckIdentifier = cardView.Card.ParentDeck.Identifier;

                // Start race condition fix hack
                // In the case of a mouse that is doing double click to quick play, the second mouse up can land BEFORE the animation finishes
                // and we'll register it as a zone change
                if (!isSelected && dragged && !newgame.TurnTakerIdentifiers.Contains(deckIdentifier) && 
                    area.Table.transform.Find(deckIdentifier) != null)
                {
                    Debug.Log("Ignoring drag of non-selected card in available area");
                    return;
                }
                // end race condition fix hack

                if (cardView.Card.Owner.IsVillain)
                {
                    // Only master can change the game in multiplayer
                    if (!MultiplayerManager.IsInRoom || MultiplayerManager.IsRoomMaster)
                    {
                        // Only the master or solo play edits villains. Other players' moves are
                        // dropped, and the view refresh at the end redraws from the unchanged
                        // model.
                        if (Mode == GameMode.Normal)
                        {
                            newgame.SetVillainFromCard(isSelected ? cardView.Card : null);
                        }
                        else if (Mode == GameMode.TeamVillain)
                        {
                            var currentIdentifiers = NewGameDataContainer.Instance.VillainIdentifiers;
                            if (isSelected)
                            {
                                // In a fixed scenario the position comes from the scenario's
                                // villain list rather than from where the card was dropped.
                                int? index = null;
                                // If we're in a fixed scenario, set the index here
                                if(!string.IsNullOrEmpty(newgame.PeriodicalObjectID))
                                {
                                    var periodical = ScenarioManager.GetPeriodicalByID(newgame.PeriodicalObjectID);
                                    index = periodical.Scenario.Villains.IndexOf(deckIdentifier).Value;
                                }
                                // In a drag, see if we need to swap the order of any of the villains
                                if (dragged)
                                {
                                    if (currentIdentifiers.Count > 0)
                                    {
                                        Transform card = null;
                                        // If we're not in a fixed scenario, iterate over current cards to find insertion location
                                        if (string.IsNullOrEmpty(newgame.PeriodicalObjectID))
                                        {
                                            // The insertion index counts the selected villains
                                            // before the first card lying to the right of the
                                            // drop. Example: A, B, C at x 0, 100 and 200 with a
                                            // drop at x 150 gives index 2, before C.
                                            index = 0;
                                            foreach (string identifier in currentIdentifiers)
                                            {
                                                card = SelectedVillainArea.Grid.transform.Find(identifier);
                                                if (card != null)
                                                {
                                                    if (cardView.transform.localPosition.x < card.localPosition.x)
                                                    {
                                                        break;
                                                    }
                                                }
                                                index = index + 1;
                                            }
                                        }
                                        // Otherwise our our periodical set the index at the head of this if statement
                                        else
                                        {
                                            var periodical = ScenarioManager.GetPeriodicalByID(newgame.PeriodicalObjectID);
                                            index = periodical.Scenario.Villains.IndexOf(deckIdentifier).Value;
                                        }

                                        // The card existed before, move it
                                        if (currentIdentifiers.Contains(deckIdentifier))
                                        {
                                            // Only in multiplayer, ensure master has valid index
                                            if (!MultiplayerManager.IsInRoom || MultiplayerManager.IsRoomMaster)
                                            {
                                                // Reordering takes the identifier currently at the
                                                // target index, removes the moved one and reinserts
                                                // it before that identifier, appending when the
                                                // index is past the end. Example: [A,B,C] with A
                                                // moved to index 2 gives [B,A,C].
                                                int currentIndex = currentIdentifiers.IndexOf(deckIdentifier);
                                                if (currentIndex != index.GetValueOrDefault() || !index.HasValue)
                                                {
                                                    string nextIdentifier = currentIdentifiers.ElementAtOrDefault(index.Value);
                                                    currentIdentifiers.Remove(deckIdentifier);
                                                    if (nextIdentifier != null)
                                                    {
                                                        int nextIndex = currentIdentifiers.IndexOf(nextIdentifier);
                                                        currentIdentifiers.Insert(nextIndex, deckIdentifier);
                                                    }
                                                    else
                                                    {
                                                        currentIdentifiers.Add(deckIdentifier);
                                                    }
                                                }
                                            }
                                        }
                                        // It was not in the selected area before - it's possible we currently have more than max items selected from a prior setup
                                        else
                                        {
                                            // When the add goes over MaxItems, the villain whose
                                            // transform the position loop looked at last is
                                            // returned to the available area.
                                            newgame.AddVillainFromCard(cardView.Card, index);

                                            if (currentIdentifiers.Count > SelectedVillainArea.MaxItems)
                                            {
                                                newgame.RemoveTurnTaker(card.name);
                                                AvailableVillainsArea.AddItem(card);
                                            }
                                        }
                                    }
                                    // No cards were present in the selected area, this is extremely unlikely due to quick play filling in a villain immediately
                                    else
                                    {
                                        // With nothing selected yet the villain is simply added.
                                        newgame.AddVillainFromCard(cardView.Card);
                                    }
                                }
                                // Not a drag, simple selection action
                                else
                                {
                                    // Don't let us select the same team again via click
                                    if (currentIdentifiers.Contains(deckIdentifier))
                                    {
                                        Debug.LogWarning("Ignoring click selection of the same villain we already have.");
                                    }
                                    else
                                    {
                                        // Clicks add at the scenario index, if any. Clicking a
                                        // villain that is already chosen was rejected just above.
                                        newgame.AddVillainFromCard(cardView.Card, index);
                                        if (currentIdentifiers.Count > SelectedVillainArea.MaxItems)
                                        {
                                            // Over the cap, the entry just before the last one is
                                            // evicted. Example: with a cap of 5 and 6 entries,
                                            // index 4 goes.
                                            var identToRemove = currentIdentifiers.ElementAt(currentIdentifiers.Count - 2);
                                            newgame.RemoveTurnTaker(identToRemove);
                                            AvailableVillainsArea.AddItem(SelectedVillainArea.Grid.transform.Find(identToRemove));
                                        }
                                    }
                                }
                            }
                            else
                            {
                                newgame.RemoveTurnTaker(deckIdentifier);
                            }
                        }

                        // In portrait Normal mode, picking a villain closes the tabs.
                        if (GameConstants.IsPortrait && Mode == GameMode.Normal)
                        {
                            TabController.DeselectAllTabs();
                        }
                        // Adding and removing villains might disable challenge mode
                        if (!IsChallengeAvailable())
                        {
                            // After any villain change, a missing challenge text clears both
                            // advanced and challenge, in the model and on the toggle.
                            newgame.IsAdvanced = false;
                            newgame.IsChallenge = false;
                            DifficultyToggle.advanced = false;
                            DifficultyToggle.challenge = false;
                            DifficultyToggle.UpdateDifficultyButton();
                        }
                    }
                }
                else if (cardView.Card.Owner.IsEnvironment)
                {
                    // Only master can change the game in multiplayer
                    if (!MultiplayerManager.IsInRoom || MultiplayerManager.IsRoomMaster)
                    {
                        // Single environment: set from the card on select, cleared on deselect;
                        // only the master or solo play can change it.
                        newgame.SetEnvironmentFromCard(isSelected ? cardView.Card : null);
                        if (GameConstants.IsPortrait)
                        {
                            TabController.DeselectAllTabs();
                        }
                    }
                }
                else if (cardView.Card.Owner.IsHero)
                {
                    // Any player may move heroes, but in a room each addition also claims control,
                    // so the room records which player holds each hero.
                    var currentIdentifiers = NewGameDataContainer.Instance.HeroIdentifiers;
                    Dictionary<string, object> promoIdentifiers = null;
                    // The promo dictionary is built only for promo cards that are unlocked, or for
                    // any promo in a fixed scenario; otherwise it stays null.
                    if (cardView.Card.IsPromoCard)
                    {
                        bool isPromoUnlocked = PromoHelper.IsPromoUnlocked(cardView.Card);
                        // Unlocked or we're in a fixed scenario
                        if (isPromoUnlocked || MultiplayerManager.IsFixedScenario)
                        {
                            promoIdentifiers = PromoHelper.GetPromoIdentifiersDictionary(deckIdentifier, cardView.Card.Definition.PromoIdentifier);
                        }
                    }

                    if (isSelected)
                    {
                        // Guise special: sfx for guise if we're adding it
                        if (!currentIdentifiers.Contains(deckIdentifier) && deckIdentifier == "Guise")
                        {
                            StartCoroutine(EffectsHelper.PlayGuiseEffect("GuiseNewGame", 0.2f));
                        }

                        // Ensure model uses correct preferred foil identifiers
                        IEnumerable<string> foilIdentifiers = FoilHelper.GetPreferredFoilIdentifiers(deckIdentifier);

                        // As with villains, a fixed scenario fixes the position from the
                        // scenario's hero list.
                        int? index = null;
                        // If we're in a fixed scenario, set the index here
                        if (!string.IsNullOrEmpty(newgame.PeriodicalObjectID))
                        {
                            var periodical = ScenarioManager.GetPeriodicalByID(newgame.PeriodicalObjectID);
                            index = periodical.Scenario.Heroes.IndexOf(deckIdentifier).Value;
                        }
                        // In a drag, see if we need to swap the order of any of the heroes
                        if (dragged)
                        {
                            if (currentIdentifiers.Count > 0)
                            {
                                Transform card = null;
                                // If we're not in a fixed scenario, iterate over current cards to find insertion location
                                if (string.IsNullOrEmpty(newgame.PeriodicalObjectID))
                                {
                                    // Same position rule as for villains: count the selected
                                    // heroes before the first card to the right of the drop.
                                    index = 0;
                                    foreach (string identifier in currentIdentifiers)
                                    {
                                        card = SelectedHeroesArea.Grid.transform.Find(identifier);
                                        if (card != null)
                                        {
                                            if (cardView.transform.localPosition.x < card.localPosition.x)
                                            {
                                                break;
                                            }
                                        }
                                        index = index + 1;
                                    }
                                }
                                // Otherwise our our periodical set the index at the head of this if statement
                                else
                                {
                                    var periodical = ScenarioManager.GetPeriodicalByID(newgame.PeriodicalObjectID);
                                    index = periodical.Scenario.Heroes.IndexOf(deckIdentifier).Value;
                                }

                                // The card already existed
                                if (currentIdentifiers.Contains(deckIdentifier))
                                {
                                    // Only in multiplayer, ensure master has valid index
                                    if (!MultiplayerManager.IsInRoom || MultiplayerManager.IsRoomMaster)
                                    {
                                        // Same reordering as for villains: reinsert before the
                                        // identifier at the target index, or append.
                                        int currentIndex = currentIdentifiers.IndexOf(deckIdentifier);
                                        if (currentIndex != index.GetValueOrDefault() || !index.HasValue)
                                        {
                                            string nextIdentifier = currentIdentifiers.ElementAtOrDefault(index.Value);
                                            currentIdentifiers.Remove(deckIdentifier);
                                            if (nextIdentifier != null)
                                            {
                                                int nextIndex = currentIdentifiers.IndexOf(nextIdentifier);
                                                currentIdentifiers.Insert(nextIndex, deckIdentifier);
                                            }
                                            else
                                            {
                                                currentIdentifiers.Add(deckIdentifier);
                                            }
                                        }
                                    }
                                }
                                // The card is new or previously unselected
                                else
                                {
                                    // Non-multiplayer, only one hero will handle this case, and this is a drag event so it's the start
                                    if (!MultiplayerManager.IsInRoom)
                                    {
                                        // In solo play over the cap, the hero whose transform the
                                        // position loop saw last is returned to the available
                                        // area.
                                        newgame.AddHeroFromCard(cardView.Card, index);

                                        if (currentIdentifiers.Count > SelectedHeroesArea.MaxItems)
                                        {
                                            newgame.RemoveHero(card.name);
                                            AvailableHeroesArea.AddItem(card);
                                        }
                                    }
                                    // In multiplayer, we must ensure that we don't exceed max, or else any changes to model will propagate to other players and fail
                                    else
                                    {
                                        // Example: with a cap of 5 and 5 heroes already selected,
                                        // nothing is added and no control request is sent.
                                        if (currentIdentifiers.Count < SelectedHeroesArea.MaxItems)
                                        {
                                            newgame.AddHeroFromCard(cardView.Card, index);

                                            MultiplayerManager.StartControllingHero(deckIdentifier, promoIdentifiers, foilIdentifiers: foilIdentifiers);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // The first hero in an empty selection is added and a control
                                // request is sent; no IsInRoom check is made here.
                                NewGameDataContainer.Instance.AddHeroFromCard(cardView.Card);
                                MultiplayerManager.StartControllingHero(deckIdentifier, promoIdentifiers, foilIdentifiers: foilIdentifiers);
                            }
                        }
                        // Not a drag, simple selection action
                        else
                        {
                            // Don't let us select the same hero again via click
                            if (currentIdentifiers.Contains(deckIdentifier))
                            {
                                Debug.LogWarning("Ignoring click selection of the same hero we already have.");
                            }
                            // Non-multiplayer, just always add it
                            else if (!MultiplayerManager.IsInRoom)
                            {
                                // Solo click: add, then evict the entry just before the last one
                                // if the cap is exceeded.
                                newgame.AddHeroFromCard(cardView.Card, index);
                                // Don't exceed max
                                if (currentIdentifiers.Count > SelectedHeroesArea.MaxItems)
                                {
                                    var identToRemove = currentIdentifiers.ElementAt(currentIdentifiers.Count - 2);
                                    newgame.RemoveHero(identToRemove);
                                    AvailableHeroesArea.AddItem(SelectedHeroesArea.Grid.transform.Find(identToRemove));
                                }
                            }
                            // Multiplayer, only add it if we're still below max
                            else if(currentIdentifiers.Count < SelectedHeroesArea.MaxItems)
                            {
                                // Multiplayer click: added and claimed only while below the cap.
                                newgame.AddHeroFromCard(cardView.Card, index);

                                MultiplayerManager.StartControllingHero(deckIdentifier, promoIdentifiers, foilIdentifiers: foilIdentifiers);
                            }
                        }
                    }
                    // We are deselecting a hero
                    else
                    {
                        // Mulitplayer, only stop controlling hero if we have control
                        if (!MultiplayerManager.IsInRoom || MultiplayerManager.IsControllingHero(deckIdentifier))
                        {
                            // In a room, only a hero this player controls can be removed, so one
                            // player cannot drop another's hero.
                            newgame.RemoveHero(deckIdentifier);
                            MultiplayerManager.StopControllingHero(deckIdentifier);
                        }
                    }
                }
                Debug.Log("CardViewWasMoved finished, new model: " + newgame);

                // Every accepted move ends here: the view is redrawn from the model, both areas
                // are marked for re-layout and the master pushes the model to the room.
                UpdateViewToMatchModel();

                area.NeedReposition = true;
                area.SelectionArea.NeedReposition = true;
                SetMultiplayerPropertiesFromModel();
            }
        }

        private void SetMultiplayerPropertiesFromModel()
        {
            // Only the master writes the shared selection. All keys go out in one
            // SetRoomProperties call, so peers receive the whole setup together.
            if (MultiplayerManager.IsInRoom && MultiplayerManager.IsRoomMaster)
            {
                ExitGames.Client.Photon.Hashtable roomProperties = new ExitGames.Client.Photon.Hashtable();
                // Lists are comma-joined, for example villains [X,Y] become "X,Y".
                // UpdateModelAndViewFromMultiplayerProperties splits them back with the same keys.
                roomProperties["C3"] = NewGameDataContainer.Instance.VillainIdentifiers.ToRecursiveString(",");
                roomProperties["C4"] = NewGameDataContainer.Instance.EnvironmentIdentifiers.ToRecursiveString(",");
                roomProperties["C1"] = NewGameDataContainer.Instance.HeroIdentifiers.ToRecursiveString(",");
                // Promos are sent as JSON and read back with GetRoomSimpleJSONProperty.
                roomProperties["C5"] = NewGameDataContainer.Instance.PromoIdentifiers.toJson();
                roomProperties["a"] = NewGameDataContainer.Instance.IsAdvanced;
                roomProperties["c"] = NewGameDataContainer.Instance.IsChallenge;
                roomProperties["f"] = NewGameDataContainer.Instance.FoilIdentifiers.ToRecursiveString(",");
                roomProperties["ai"] = NewGameDataContainer.Instance.AdvancedIdentifiers.ToRecursiveString(",");
                roomProperties["ci"] = NewGameDataContainer.Instance.ChallengeIdentifiers.ToRecursiveString(",");
                // The mode travels as its enum name and is parsed back with Enum.Parse.
                roomProperties["m"] = Mode.ToString();
                // Don't set PeriodCalObjectID because none of this setup logic applies in fixed scenario

                Debug.Log("SetMultiplayerPropertiesFromModel: " + roomProperties);
				// Required expansions, the start flag, the seed and the scenario ID are not
				// written here.
				MultiplayerManager.SetRoomProperties(roomProperties);
			}
        }

        /// <summary>
        /// Room property changes and all three hero request events end in this full rebuild.
        /// </summary>
        private void MultiplayerPropertiesChanged()
        {
            Debug.Log("MultiplayerPropertiesChanged");
            UpdateModelAndViewFromMultiplayerProperties(true);
        }

        private void UpdateModelAndViewFromMultiplayerProperties(bool animate)
        {
            Debug.Log("UpdateModelAndViewFromMultiplayerProperties: " + MultiplayerManager.Instance.Client.CurrentRoom.CustomProperties);
            // Room updates are ignored once the game is starting, so the launched setup stays as
            // it is.
            if (_startingGame)
            {
                Debug.Log("Already starting game!");
                return;
            }

            var newgame = NewGameDataContainer.Instance;
            // The model is rebuilt from scratch, so any room key that is missing clears that part
            // of the setup.
            newgame.ResetIdentifiers();

            // Update model
            newgame.VillainIdentifiers.AddRange(MultiplayerManager.GetRoomCommaSeparatedProperty("C3"));
            // Reads back the comma-joined lists written under "C3", "C4" and "C1".
            newgame.EnvironmentIdentifiers.AddRange(MultiplayerManager.GetRoomCommaSeparatedProperty("C4"));
            newgame.HeroIdentifiers.AddRange(MultiplayerManager.GetRoomCommaSeparatedProperty("C1"));

            // Promo entries are read from the JSON dictionary under "C5".
            Dictionary<string, object> promos = MultiplayerManager.GetRoomSimpleJSONProperty("C5");
            foreach (string key in promos.Keys)
            {
                // Values that are not strings become null through the as cast.
                NewGameDataContainer.Instance.PromoIdentifiers[key] = promos[key] as string;
            }

            // Reads the advanced ("a") and challenge ("c") flags written by the master.
            newgame.IsAdvanced = MultiplayerManager.GetRoomProperty<bool>("a");
            newgame.IsChallenge = MultiplayerManager.GetRoomProperty<bool>("c");
            // Seed ("s") and periodical ID ("C8") are read here but never written by this class.
            newgame.RandomSeed = MultiplayerManager.GetRoomProperty<int>("s");
            // The periodical ID is what the fixed-scenario checks in CardViewWasMoved and the
            // title in Start rely on.
            newgame.PeriodicalObjectID = MultiplayerManager.GetRoomProperty<string>("C8");

            newgame.FoilIdentifiers.UnionWith(MultiplayerManager.GetRoomCommaSeparatedProperty("f"));

            newgame.AdvancedIdentifiers.UnionWith(MultiplayerManager.GetRoomCommaSeparatedProperty("ai"));
            newgame.ChallengeIdentifiers.UnionWith(MultiplayerManager.GetRoomCommaSeparatedProperty("ci"));

            // The layout is redone only when the mode actually changed, animated as the caller
            // asks.
            GameMode previousMode = Mode;
            string newMode = MultiplayerManager.GetRoomProperty<string>("m");
            if (!string.IsNullOrEmpty(newMode))
            {
                Mode = (GameMode)Enum.Parse(typeof(GameMode), newMode);
                // An empty or missing mode leaves the current mode and layout untouched.
                if (previousMode != Mode)
                {
                    LayoutToMode(animate);
                }
            }

            Debug.Log("Model is now: " + newgame);

            // Expansions are checked before the view is redrawn, so decks that are no longer
            // allowed are pruned first.
            UpdateRequiredExpansions();
            UpdateViewToMatchModel();

            // A rebuild may carry the last ready flag, so the start check runs here too.
            StartMultiplayerGameIfReady();
        }

        private void MultiplayerPlayerLeft(int playerID, bool isInactive)
        {
            // Markers are named by player ID, so the departed player's marker is found by name.
            Transform child = PlayerGrid.transform.Find("" + playerID);
            if (child != null)
            {
                PlayerGrid.RemoveChild(child);
                Destroy(child.gameObject);
            }
            // A departure frees a slot and may widen the common expansion set.
            UpdateInviteButton();
            UpdateRequiredExpansions();
        }

        /// <summary>
        /// Adds the newcomer's marker, updates the invite button and checks expansions, since a new
        /// player may lack some.
        /// </summary>
        private void MultiplayerPlayerJoined(int playerID)
        {
            Player player = MultiplayerManager.Instance.Client.CurrentRoom.GetPlayer(playerID);
            AddPlayerMarker(player);
            UpdateInviteButton();
            UpdateRequiredExpansions();
        }

        private void UpdateInviteButton()
        {
            // Invite button should only be available if there are open slots in the room
            if (InviteButton != null)
            {
                bool hasOpenSlots = false;
                // The invite button is visible while the room has free slots. Example: 3 of 4
                // players shows it, 4 of 4 hides it.
                hasOpenSlots = MultiplayerManager.Instance.Client.CurrentRoom.PlayerCount < MultiplayerManager.Instance.Client.CurrentRoom.MaxPlayers;

                InviteButton.gameObject.SetActive(hasOpenSlots);
            }
        }

        /// <summary>
        /// The request details are ignored; the whole model is rebuilt from room properties.
        /// </summary>
        private void HandleOnRequestStopControllingHero(int playerID, string heroIdentifier, Dictionary<string, object> promoIdentifiers, IEnumerable<string> foilIdentifiers)
        {
            Debug.Log("HandleOnRequestStopControllingHero");
            MultiplayerPropertiesChanged();
        }

        /// <summary>
        /// Same handling as a stop request: a full rebuild.
        /// </summary>
        private void HandleOnRequestStartControllingHero(int playerID, string heroIdentifier, Dictionary<string, object> promoIdentifiers, IEnumerable<string> foilIdentifiers)
        {
            Debug.Log("HandleOnRequestStartControllingHero");
            MultiplayerPropertiesChanged();
        }

        /// <summary>
        /// Promo or foil updates from another player also end in a full rebuild.
        /// </summary>
        private void HandleOnRequestUpdateHero(int playerID, string heroIdentifier, Dictionary<string, object> promoIdentifiers, IEnumerable<string> foilIdentifiers)
        {
            Debug.Log("HandleOnRequestUpdateHero");
            MultiplayerPropertiesChanged();
        }

        private void AddPlayerMarker(Player player)
        {
            // The player ID as text names the marker, matching the lookup in
            // MultiplayerPlayerLeft.
            string name = "" + player.ID;
            // Don't add a duplicate
            Transform existing = PlayerGrid.transform.Find(name);
            // A marker that already exists is left alone, so repeated calls for one player add
            // nothing.
            if (existing == null)
            {
                GameObject playerMarker = PlayerGrid.gameObject.AddChild(PlayerMarkerPrefab);
                playerMarker.name = name;
                UIPlayerMarker marker = playerMarker.GetComponent<UIPlayerMarker>();
                marker.ConfigureWithPlayer(player);

                // The grid lays out again on its next update to place the new marker.
                PlayerGrid.repositionNow = true;

                if (player.IsLocal)
                {
                    LocalPlayerMarker = marker;
                }
            }
        }

        // Checks if we're ready and that all players are ready, then starts the game if needed
        private void StartMultiplayerGameIfReady()
        {
            // Already started
            if(_startingGame)
            {
                // A second start attempt after launching is ignored.
                return;
            }

            // Requires at least two players, all of them ready; see AreAllPlayersReady.
            if (AreAllPlayersReady())
            {
                // Validation runs on every client, so an invalid setup shows its error everywhere.
                bool valid = ValidateGame();
                if (valid)
                {
                    // The master sets "C2" and starts at once. Other players start only once
                    // MultiplayerManager reports the game as started.
                    bool startGame = false;
                    // Set property to notify others to start, and setup room in preparation for game
                    if (MultiplayerManager.IsRoomMaster)
                    {
                        Debug.Log("Master is starting multiplayer game!");
                        // Setting "C2" signals the other players to start.
                        MultiplayerManager.SetRoomProperty("C2", true);
                        startGame = true;
                    }
                    else if (MultiplayerManager.HasGameStarted)
                    {
                        Debug.Log("Non-master is starting multiplayer game!");
                        startGame = true;
                    }

                    // Other players who are ready but not yet signalled just wait for a later
                    // update.
                    if (startGame)
                    {
                        // Last-room information is saved and room events are dropped before the
                        // scene change begins.
                        MultiplayerManager.SaveCurrentInfoForLastRoom();
                        UnsubscribeEvents();
                        StartGame();
                    }
                }
            }
        }

        /// <summary>
        /// A single player in the room never counts as all ready, so solo rooms cannot auto-start.
        /// </summary>
        private bool AreAllPlayersReady()
        {
            Dictionary<int, Player> allPlayers = MultiplayerManager.Instance.Client.CurrentRoom.Players;
            // Each player's "r" property must be true. Example: 3 players with 2 ready returns
            // false.
            return allPlayers.Count >= 2 && allPlayers.Values.All((p) => MultiplayerManager.GetPlayerProperty<bool>("r", p));
        }
        #endregion UI Events

        #region Card Events
        /// <summary>
        /// Only decks in the selection are affected: an unlocked promo (or any promo in a fixed
        /// scenario) is stored, otherwise the promo is cleared, and foils are brought in line with
        /// the new variant.
        /// </summary>
        private void VariantChanged(GameSetupCardView gameSetupCardView, Card card)
        {
            Debug.Log("VariantChanged: " + card.PromoIdentifierOrIdentifier);
            string identifier = card.ParentDeck.Identifier;
            // Variant changes on unselected cards only change the card view, never the model.
            if (NewGameDataContainer.Instance.TurnTakerIdentifiers.Contains(identifier))
            {
                // A locked promo falls through to clearing, so the model never holds one outside
                // fixed scenarios.
                if (card.IsPromoCard && (PromoHelper.IsPromoUnlocked(card) || MultiplayerManager.IsFixedScenario))
                {
                    NewGameDataContainer.Instance.SetPromoCard(card);
                }
                else
                {
                    NewGameDataContainer.Instance.ClearPromoForCard(card);
                }
                // Update preferred foil in case it's disabled by the variant change
                NewGameDataContainer.Instance.UpdateFoilIdentifersForCard(card);

                Debug.Log("Model is now: " + NewGameDataContainer.Instance);

                // The master pushes room properties. Other players send an update request for that
                // deck with its promos and preferred foils.
                if (MultiplayerManager.IsInRoom)
                {
                    if (MultiplayerManager.IsRoomMaster)
                    {
                        SetMultiplayerPropertiesFromModel();
                    }
                    else
                    {
                        // Update the local player control properties, will update host as well
                        var promoIdentifiers = NewGameDataContainer.Instance.GetPromoIdentifiersForDeck(identifier);
                        var foilIdentifiers = FoilHelper.GetPreferredFoilIdentifiers(identifier);
                        // Only the changed deck's promo and foils are sent, not the whole model.
                        MultiplayerManager.RequestUpdateHero(identifier, promoIdentifiers, foilIdentifiers);
                    }
                }
            }
        }

        /// <summary>
        /// Adds or removes the card's promo-or-base identifier in the foil set, for selected decks
        /// only, and then spreads the change in the same way as a variant change.
        /// </summary>
        private void FoilChanged(GameSetupCardView gameSetupCardView, Card card)
        {
            Debug.Log("FoilChanged", gameSetupCardView);
            string identifier = card.ParentDeck.Identifier;
            var newgame = NewGameDataContainer.Instance;
            if (newgame.TurnTakerIdentifiers.Contains(identifier))
            {
                // Foils are keyed by the promo identifier when there is one, so the base card and
                // its promo keep separate foil settings.
                string promoIdentifier = card.PromoIdentifierOrIdentifier;
                if (card.IsFoilVersion)
                {
                    newgame.FoilIdentifiers.Add(promoIdentifier);
                }
                else if (newgame.FoilIdentifiers.Contains(promoIdentifier))
                {
                    newgame.FoilIdentifiers.Remove(promoIdentifier);
                }

                if(MultiplayerManager.IsInRoom)
                {
                    if (MultiplayerManager.IsRoomMaster)
                    {
                        SetMultiplayerPropertiesFromModel();
                    }
                    else
                    {
                        // Update the local player control properties, will update host as well
                        var promoIdentifiers = NewGameDataContainer.Instance.GetPromoIdentifiersForDeck(identifier);
                        var foilIdentifiers = FoilHelper.GetPreferredFoilIdentifiers(identifier);
                        MultiplayerManager.RequestUpdateHero(identifier, promoIdentifiers, foilIdentifiers);
                    }
                }
            }
        }

        /// <summary>
        /// The card view has already changed the model's difficulty. Only the master needs to push
        /// it; other players' difficulty changes are not sent.
        /// </summary>
        private void DifficultyChanged(GameSetupCardView gameSetupCardView, Card card)
        {
            // Changes propagate similar to card variant changes
            if(MultiplayerManager.IsInRoom)
            {
                if(MultiplayerManager.IsRoomMaster)
                {
                    SetMultiplayerPropertiesFromModel();
                }
            }
        }
        #endregion Card Events

        /// <summary>
        /// Returns false as soon as any selected villain's card has null or empty challenge text.
        /// With no villains, or when a card definition cannot be found, the result is true.
        /// </summary>
        private bool IsChallengeAvailable()
        {
            // Each villain is checked against the card actually in use: its promo if one is set,
            // otherwise its first initial card.
            foreach (string villainIdentifier in NewGameDataContainer.Instance.VillainIdentifiers)
            {
                DeckDefinition definition = DeckDefinitionCache.GetDeckDefinition(villainIdentifier);
                CardDefinition cardDefinition;

                // Specific promo checks
                if (NewGameDataContainer.Instance.PromoIdentifiers.ContainsKey(villainIdentifier))
                {
                    // The promo identifier stored for the villain picks the matching promo
                    // definition.
                    string promoIdentifier = NewGameDataContainer.Instance.PromoIdentifiers[villainIdentifier];
                    cardDefinition = definition.PromoCardDefinitions.Where(c => c.PromoIdentifier == promoIdentifier).FirstOrDefault();
                }
                // Not promo
                else
                {
                    // Without a promo the first initial card identifier decides which definition
                    // is checked.
                    string identifier = definition.InitialCardIdentifiers.First();
                    cardDefinition = definition.CardDefinitions.Where(c => c.Identifier == identifier).FirstOrDefault();
                }

                if(cardDefinition != null)
                {
                    // A null or empty challenge text list makes challenge unavailable for the
                    // whole game.
                    if(cardDefinition.ChallengeText == null || cardDefinition.ChallengeText.Count() == 0) 
                    {
                        Debug.Log("Card has no challenge text: " + cardDefinition);
                        return false;
                    }
                }
            }
            // Reached only when every checked villain has challenge text.
            return true;
        }

        /// <summary>
        /// Public button handler: advances the toggle, reverts to neither flag if challenge is
        /// picked but unavailable, stores the result, logs it, pushes it to the room and shows a
        /// one-time hint.
        /// </summary>
        public void ToggleDifficulty()
        {
            // The toggle decides the next combination of flags; this method only reads the result.
            DifficultyToggle.ToggleDifficulty();

            bool advanced = DifficultyToggle.advanced;
            bool challenge = DifficultyToggle.challenge;

            // Need to find new challenge cards
            if (challenge && !IsChallengeAvailable())
            {
                advanced = false;
                challenge = false;
                DifficultyToggle.advanced = false;
                DifficultyToggle.challenge = false;
                DifficultyToggle.UpdateDifficultyButton();
            }
            // The model is written only after the check, so it never holds challenge without
            // challenge text.
            NewGameDataContainer.Instance.SetAdvanced(advanced);
            NewGameDataContainer.Instance.SetChallenge(challenge);
            Analytics.LogSetupGameToggleVillainDifficulty(advanced, challenge);
            SetMultiplayerPropertiesFromModel();

            // Each hint is shown once for its combination, remembered with a player prefs key; the
            // label is switched on but not off here.
            bool trigger = false;
            if(advanced && !challenge && !PlayerPrefsX.GetBool(GameConstants.GameSetupAdvancedHintShownKey))
            {
                trigger = true;
                DifficultyHintLabel.text = "The villain character cards have an \"advanced\" section on each side which gives the villains notable advantages, forcing the heroes to fight harder than ever. Note that the advanced rules are not considered \"balanced\" play.";
                PlayerPrefsX.SetBool(GameConstants.GameSetupAdvancedHintShownKey, true);
            }
            else if(!advanced && challenge && !PlayerPrefsX.GetBool(GameConstants.GameSetupChallengeHintShownKey))
            {
                trigger = true;
                DifficultyHintLabel.text = "Challenge Mode is a new and dangerous way to play Sentinels of the Multiverse. It gives each of the villains a new style of playing to make the Multiverse scarier than ever!";
                PlayerPrefsX.SetBool(GameConstants.GameSetupChallengeHintShownKey, true);
            }
            else if (advanced && challenge && !PlayerPrefsX.GetBool(GameConstants.GameSetupAdvancedChallengeHintShownKey))
            {
                trigger = true;
                DifficultyHintLabel.text = "For the ultimate test, you can battle the villains with both Advanced and Challenge rules enabled. Warning: Ultimate mode is not for the faint of heart. [b]Good Luck![/b]";
                PlayerPrefsX.SetBool(GameConstants.GameSetupAdvancedChallengeHintShownKey, true);
            }

            if(trigger)
            {
                DifficultyHintLabel.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Handle when expansion filters change
        /// </summary>
        public void ExpansionFilterChanged(string expansionIdentifier)
        {
            // Mapping the core bundle to null makes the equality tests below match decks with a
            // null expansion identifier.
            if (expansionIdentifier == ResourceHelper.CoreAssetBundleIdentifier)
            {
                expansionIdentifier = null;
            }

			// Turn-taker identifiers are read from the model, while cards are taken from the three
			// selected grids.
			var ttIdentifiers = NewGameDataContainer.Instance.TurnTakerIdentifiers;
            IEnumerable<Card> cards = AllAvailableAreas.SelectMany((AvailableDecksArea a) => a.SelectionArea.Grid.GetChildList()).Select((Transform t) => t.GetComponent<GameSetupCardView>().UICardView.Card);

			// If we have a turn taker in our selection area whose parent deck's expansion has been disabled, remove the turn taker
			foreach (var ttID in ttIdentifiers)
			{
                // Any selected turn taker from the changed expansion is removed, whichever way its
                // filter moved.
                Card card = cards.Where(c => c.Owner != null && c.Owner.Identifier == ttID && c.ParentDeck.ExpansionIdentifier == expansionIdentifier).FirstOrDefault();
                if (card != null)
                {
                    NewGameDataContainer.Instance.RemoveTurnTaker(ttID);
                }
            }
            // The view is updated before the cards are rebuilt, so removed selections first return
            // to their available areas.
            UpdateViewToMatchModel();

            // Update the available cards that belong to the changed expansion
            UpdateAvailableCards((Card c) => c.ParentDeck.ExpansionIdentifier == expansionIdentifier);
            // Only cards of the changed expansion are rebuilt. Scroll views are reset, and
            // inactive areas are flagged to reset when they are next enabled.
            foreach (var a in AllAvailableAreas)
            {
                a.ScrollView.ResetPosition();
                if (!a.gameObject.activeInHierarchy)
                {
                    a.ResetScrollViewOnEnable = true;
                }
            }
        }

        #region Multiplayer Room Sharing

        /// <summary>
        /// Shares a text holding the room name and its join URL through the platform share sheet.
        /// </summary>
        public void MultiplayerInvite()
        {
	        string URLString = CustomURLHelper.GetJoinGameURL(MultiplayerManager.RoomName);
            string text = string.Format("Join me in {0} - {1}", MultiplayerManager.RoomName, URLString);
	        SharingHelper.ShareText(text, "Send an invitation to this game", "Sentinels of the Multiverse invitation");
        }
        #endregion Multiplayer Roome Sharing

        #region Foil Welcome
        /// <summary>
        /// Button handlers for the foil welcome panel; both play their effect and then go through
        /// ChooseDefault.
        /// </summary>
        public void ChooseDefaultFoil()
        {
            EffectsHelper.PlayEffect("FoilWelcomeYes");
            ChooseDefault(true);
        }

        public void ChooseDefaultRegular()
        {
            EffectsHelper.PlayEffect("FoilWelcomeNo");
            ChooseDefault(false);
        }

        /// <summary>
        /// Hides the panel, changes the default foil preference and fully rebuilds the available
        /// cards so the new defaults show.
        /// </summary>
        private void ChooseDefault(bool defaultToFoil)
        {
            Analytics.LogSetupGameFoilWelcomeButtonPressed(defaultToFoil);
            FoilWelcomePanel.gameObject.SetActive(false);
            FoilHelper.ChangeDefaults(defaultToFoil);
            UpdateAvailableCards();
        }
        #endregion Foil Welcome

        #region Game Mode Toggle
        /// <summary>
        /// Flips Normal to TeamVillain and any other mode to Normal. Then it clears the villain
        /// selection, redraws, pushes to the room, re-lays out with animation and saves the mode.
        /// </summary>
        public void ToggleGameMode()
        {
            if(Mode == GameMode.Normal)
            {
                Mode = GameMode.TeamVillain;
            }
            else
            {
                Mode = GameMode.Normal;
            }
            Analytics.LogSetupGameToggleGameMode(Mode);
            // Clearing the villain is needed because the villains of one mode are not listed in
            // the other.
            NewGameDataContainer.Instance.SetVillainFromCard(null);
            UpdateViewToMatchModel();
            SetMultiplayerPropertiesFromModel();
            LayoutToMode(true);

            // The saved int is what Start reads outside a room.
            PlayerPrefsX.SetInt(GameConstants.GameSetupModeKey, (int)Mode);
        }

        /// <summary>
        /// Chooses the layout for the mode, and the multiplayer variant when in a room and
        /// assigned. It sets the toggle sprites, status text, title visibility, villain cap and
        /// error line limit, moves the widgets and rebuilds the villain cards.
        /// </summary>
        private void LayoutToMode(bool animated)
        {
            GameSetupLayout newLayout = null;
            string normalSprite = null, disabledSprite = null;
            if(Mode == GameMode.Normal)
            {
                newLayout = NormalLayout;
                if(MultiplayerManager.IsInRoom && NormalMultiplayerLayout != null)
                {
                    newLayout = NormalMultiplayerLayout;
                }
                normalSprite = "ToggleButtonClassic";
                disabledSprite = "ToggleButtonClassicDisabled";
                StatusLabel.text = "choose a villain, 3-5 heroes, and an environment";
                if(SelectedVillainArea.TitleLabel != null)
                {
                    SelectedVillainArea.TitleLabel.gameObject.SetActive(true);
                }
                if (SelectedHeroesArea.TitleLabel != null)
                {
                    SelectedHeroesArea.TitleLabel.gameObject.SetActive(true);
                }
                // Normal mode allows one selected villain; team mode allows five.
                SelectedVillainArea.MaxItems = 1;
                if(GameConstants.IsLandscape)
                {
                    // In landscape the error label is held to one line in Normal mode.
                    ErrorLabel.maxLineCount = 1;
                }
            }
            else
            {
                newLayout = TeamModeLayout;
                if (MultiplayerManager.IsInRoom && TeamModeMultiplayerLayout != null)
                {
                    newLayout = TeamModeMultiplayerLayout;
                }
                normalSprite = "ToggleButtonTeam";
                disabledSprite = "ToggleButtonTeamDisabled";
                StatusLabel.text = "choose 3-5 villains, an equal number of heroes, and an environment";
                if (SelectedVillainArea.TitleLabel != null)
                {
                    SelectedVillainArea.TitleLabel.gameObject.SetActive(false);
                }
                if (SelectedHeroesArea.TitleLabel != null)
                {
                    SelectedHeroesArea.TitleLabel.gameObject.SetActive(false);
                }
                // Team mode uses the same cap of five as the hero checks in Randomize.
                SelectedVillainArea.MaxItems = 5;
                if (GameConstants.IsLandscape)
                {
                    // A max line count of 0 lets team-mode errors wrap freely in landscape.
                    ErrorLabel.maxLineCount = 0;
                }
            }
            // The toggle's sprites show which mode is active.
            ToggleModeButton.normalSprite = normalSprite;
            ToggleModeButton.disabledSprite = disabledSprite;

            // Without a matching layout the widgets stay where they are, but the texts and limits
            // above still apply.
            if (newLayout != null)
            {
                UpdateLayoutForObject(SelectedVillainArea, newLayout.SelectedVillainArea, animated);
                UpdateLayoutForObject(SelectedHeroesArea, newLayout.SelectedHeroesArea, animated);
                UpdateLayoutForObject(SelectedEnvironmentArea, newLayout.SelectedEnvironmentArea, animated);
                UpdateLayoutForObject(SelectedAreaBackground, newLayout.SelectedAreaBackground, animated);
                UpdateLayoutForObject(StatusLabel, newLayout.StatusLabel, animated);
                UpdateLayoutForObject(FixedScenarioTitleLabel, newLayout.FixedScenarioTitleLabel, animated);
                UpdateLayoutForObject(DifficultyToggle, newLayout.DifficultyToggle, animated);
                UpdateLayoutForObject(RandomButton, newLayout.RandomButton, animated);

                // The tab buttons map in order: index 0 villains, 1 heroes, 2 environments.
                UpdateLayoutForObject(TabController.TabButtons[0], newLayout.VillainsButton, animated);
                UpdateLayoutForObject(TabController.TabButtons[1], newLayout.HeroesButton, animated);
                UpdateLayoutForObject(TabController.TabButtons[2], newLayout.EnvironmentsButton, animated);

                // The multiplayer error position is used only in a room and only when the layout
                // provides one.
                if (MultiplayerManager.IsInRoom && newLayout.ErrorLabelMultiplayer != null)
                {
                    UpdateLayoutForObject(ErrorLabel, newLayout.ErrorLabelMultiplayer, animated);
                }
                else
                {
                    UpdateLayoutForObject(ErrorLabel, newLayout.ErrorLabel, animated);
                }

                // The more-info label moves in landscape or when width divided by height is over
                // 0.6. Example: 768/1024 = 0.75 moves it, while 640/1136 ≈ 0.56 does not.
                if (GameConstants.IsLandscape || (float)Screen.width / (float)Screen.height > 0.6f)
                {
                    UpdateLayoutForObject(MoreInfoLabel, newLayout.MoreInfoLabel, animated);
                }
            }
            // Only villain cards are rebuilt, since the mode decides between team and non-team
            // villains.
            UpdateAvailableCards((Card c) => { return c.Owner.IsVillain; });
            AvailableVillainsArea.ScrollView.ResetPosition();
            AvailableVillainsArea.ResetScrollViewOnEnable = true;
        }

        /// <summary>
        /// Both the live widget and the target must exist; otherwise nothing changes.
        /// </summary>
        private void UpdateLayoutForObject(MonoBehaviour obj, UIWidget target, bool animated)
        {
            if (obj != null && target != null)
            {
                // The animated path needs a UIAnimatedWidget on the object; without one nothing
                // moves.
                if (animated)
                {
                    UIAnimatedWidget widget = obj.GetComponent<UIAnimatedWidget>();
                    if (widget != null)
                    {
                        widget.UpdateToTargetWidget(target, animated: animated);
                    }
                }
                else
                {
                    var widget = obj.GetComponent<UIWidget>();
                    if (widget != null)
                    {
                        // The four zero offsets anchor every edge straight onto the target, so the
                        // widget takes the target's rectangle at once.
                        widget.SetAnchor(target.gameObject, 0, 0, 0, 0);
                    }
                }
            }
        }

        #endregion Game Mode Toggle
    }
}
