/*
 * Drives the multiplayer lobby screen. Start seeds default profile preferences, then does one of
 * three things: it leaves a leftover room, replays the arrival at the master server if already
 * connected, or connects or authenticates. Client events (state changes, room list updates, join
 * and create failures) are subscribed in Start and removed in OnDestroy. They flow into
 * StateChanged and GameListChanged, which switch the panels and rebuild the game list from
 * RoomInfoList filtered through CanJoinRoom. Button handlers start quick play, named joins, custom
 * and weekly one-shot games through MultiplayerManager. Pending one-shot requests wait in
 * PlayerPrefsX keys that StateChanged consumes on reaching the master server.
 */
using ExitGames.Client.Photon.LoadBalancing;
using Handelabra.Sentinels.Engine.Model;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ExitGames.Client.Photon;

namespace Handelabra.Sentinels.View
{
	/// <summary>
	/// Controls the multiplayer menu view.
	/// </summary>
	public class MultiplayerMenuViewController : MonoBehaviour
	{
		/// <summary>
		/// Set in Awake from the Google Play panel field and may be null, so every use checks it
		/// first. Its events are subscribed in Awake and released together with the client events
		/// in UnsubscribeEvents.
		/// </summary>
		private MultiplayerServicePanel _servicePanel;

		public UILabel StatusLabel;
		public UIPanel ConnectedPanel;
		public UIPanel PlayerNameEditPanel;
		public UIInput PlayerNameTextBox;
		public UIGrid GameListGrid;
		public GameObject GameListEntryPrefab;
        public UIScrollablePopupList QuickPlayHeroPopupList;
        public UILabel QuickPlayHeroLabel;
        public UIPlayerMarker PlayerMarker;

        public UIPanel ConnectingPanel;

		public UIPanel JoiningPanel;
		public UILabel JoiningLabel;
		
		public UIPanel RejoinGamePanel;
		public UIWidget RejoinGameEntryParent;

		public UIPanel ErrorPanel;
		public UILabel ErrorMessageLabel;
		public UILabel ErrorDetailsLabel;
        public UIButton DeveloperTestButton;
        public UIButton ObserverDemoButton;

        public UIMultiplayerSettingsDialog MultiplayerSettingsDialog;
        public UIPanel FindGamePanel;
        public UIInput RoomNameTextBox;
        public UILabel FindGameErrorLabel;
        public UIPanel DisconnectionPanel;
        public UIScrollView GameListScrollView;
        public TextAsset ProfileData;
        public UIPanel HelpPanelContainer;
        public HelpPanel HelpPanel;
        public GameCenterServicePanel GameCenterServicePanel;
        public AmazonGameCircleServicePanel AmazonGameCircleServicePanel;
        public GooglePlayGameServicePanel GooglePlayGameServicePanel;
        public SteamServicePanel SteamServicePanel;
        public UIWidget PeriodicalGameContainer;
        public PeriodicalView PeriodicalGameView;
        public UIButton PeriodicalQuickPlayButton;
        public UIButton PeriodicalCustomGameButton;
        public UIButton PeriodicalGetExpansionPacksButton;
        public UIPlayerMarkerEditor PlayerMarkerEditor;
        public GameObject NewsPanel;

        /// <summary>
        /// Hero decks ordered by SortName, built once in Start. They stay index-aligned with
        /// QuickPlayHeroPopupList items from index 1 on, because item 0 is 'any hero'. It is a
        /// deferred LINQ query, so each ElementAt call enumerates and sorts it again.
        /// </summary>
        private IEnumerable<DeckDefinition> _sortedPlayableHeroDecks;

		/// <summary>
		/// Handlers are attached only when the manager is initialized and has a client. Otherwise
		/// nothing is subscribed, and this screen never receives state or room list updates. Called
		/// once, from Start.
		/// </summary>
		private void SubscribeEvents()
		{
            Debug.Log("MultiplayerMenuViewController SubscribeEvents");
            if (MultiplayerManager.Initialized && MultiplayerManager.Instance.Client != null)
			{
				MultiplayerManager.Instance.Client.OnStateChangeAction += StateChanged;
				MultiplayerManager.Instance.Client.OnGameListChanged += GameListChanged;
				MultiplayerManager.Instance.Client.OnJoinGameFailed += JoinGameFailed;
				MultiplayerManager.Instance.Client.OnJoinRandomGameFailed += JoinRandomGameFailed;
				MultiplayerManager.Instance.Client.OnCreateGameFailed += CreateGameFailed;
			}
		}

		/// <summary>
		/// Mirrors SubscribeEvents and runs from OnDestroy, so the client no longer calls into this
		/// destroyed controller. Removing a handler that was never added does nothing for C#
		/// events, so the calls are harmless if subscription was skipped.
		/// </summary>
		private void UnsubscribeEvents()
		{
            Debug.Log("MultiplayerMenuViewController UnsubscribeEvents");
            if (MultiplayerManager.Initialized && MultiplayerManager.Instance.Client != null)
			{
				MultiplayerManager.Instance.Client.OnStateChangeAction -= StateChanged;
				MultiplayerManager.Instance.Client.OnGameListChanged -= GameListChanged;
				MultiplayerManager.Instance.Client.OnJoinGameFailed -= JoinGameFailed;
				MultiplayerManager.Instance.Client.OnJoinRandomGameFailed -= JoinRandomGameFailed;
				MultiplayerManager.Instance.Client.OnCreateGameFailed -= CreateGameFailed;
			}

			if (_servicePanel != null)
			{
				_servicePanel.UnsubscribeEvents();
			}
		}
		
		/// <summary>
		/// Awake runs before Start, so the service panel is chosen and subscribed before Start can
		/// call Authenticate through it.
		/// </summary>
		private void Awake()
		{
			_servicePanel = GooglePlayGameServicePanel;

			if (_servicePanel != null)
			{
				_servicePanel.SubscribeEvents();
			}
		}

		// Use this for initialization
		private void Start()
		{
			MusicHelper.EnsureMusicIsPlaying(GameConstants.MainMenuMusicID);

			// Every state panel starts hidden; Connect, StateChanged or the branch below turns the
			// right one on.
			ConnectedPanel.gameObject.SetActive(false);
            ConnectingPanel.gameObject.SetActive(false);
			JoiningPanel.gameObject.SetActive(false);
			DisconnectionPanel.gameObject.SetActive(false);

			// Subscribed before the connection branch below, so state changes caused by LeaveRoom
			// or Connect can reach StateChanged and GameListChanged.
			SubscribeEvents();

            // First visit only: a random allowed color is picked from the bundled profile data and
            // saved. Later visits keep the saved color because the key is no longer empty.
            if (string.IsNullOrEmpty(PlayerPrefsX.GetString(GameConstants.MultiplayerProfileColorKey)))
            {
                ProfileDataModel profileData = new ProfileDataModel(ProfileData.text);
                System.Random r = new System.Random();
                ProfileColor rndColor = profileData.Colors.Where(c => c.IsAllowed).TakeRandom(1, r).First();
                PlayerPrefsX.SetString(GameConstants.MultiplayerProfileColorKey, rndColor.ColorString);
                PlayerPrefsX.Save();
            }

            // Same rule for the profile image: an empty value falls back to the name DefaultIcon
            // and is saved at once.
            if (string.IsNullOrEmpty(PlayerPrefsX.GetString(GameConstants.MultiplayerProfileImageKey)))
            {
                PlayerPrefsX.SetString(GameConstants.MultiplayerProfileImageKey, "DefaultIcon");
                PlayerPrefsX.Save();
            }

            // Three entry cases. A room left over from earlier is left, with false passed to
            // LeaveRoom. An existing connection replays the ConnectedToMaster handling to fill the
            // lobby and game list. Otherwise a known player name connects directly, and an unknown
            // one goes through the service panel, which does nothing when that panel is null.
            if (MultiplayerManager.IsInRoom)
			{
                Debug.Log("MultiplayerMenuViewController Start: IsInRoom");
				MultiplayerManager.LeaveRoom(false);
			}
            else if (MultiplayerManager.IsConnected)
            {
                Debug.Log("MultiplayerMenuViewController Start: IsConnected");
                StateChanged(ClientState.ConnectedToMaster);
            }
            else
            {
                Debug.Log("MultiplayerMenuViewController Start: Not Connected");
                if (MultiplayerManager.HasPlayerName)
                {
                    Connect();
                }
                else
                {
                    Authenticate();
                }
            }

            // The popup list below must keep the same order as this sequence, offset by the 'any
            // hero' item added first. Example: decks sorted as A, B give items ['any hero',
            // A.Name, B.Name], and selecting B.Name yields index 2, which maps to deck 1.
            _sortedPlayableHeroDecks = DLCHelper.AllPlayableHeroIdentifiers.Select(DeckDefinitionCache.GetDeckDefinition).OrderBy(d => d.SortName);
            QuickPlayHeroPopupList.items.Add("any hero");
            QuickPlayHeroPopupList.items.AddRange(_sortedPlayableHeroDecks.Select(d => d.Name));

            // The developer test button stays visible only in debug builds.
            if (!Debug.isDebugBuild)
            {
                DeveloperTestButton.gameObject.SetActive(false);
            }

            // The flag is fixed at false, so the observer demo button is hidden in every build.
            bool observerDemoButtonActive = false;
            ObserverDemoButton.gameObject.SetActive(observerDemoButtonActive);

            // The cached latest periodical is shown at once and redisplayed when the async fetch
            // reports back. Without an initialized backend, the periodical area is hidden.
            if (ParseManager.Initialized)
            {
                DisplayPeriodical(ScenarioManager.LatestPeriodical);
                ScenarioManager.FetchAllPeriodicalsAsync(OnPeriodicalQueryResults);
            }
            else
            {
                DisplayPeriodical(null);
            }

            // Add the create room entry to the game list.
            Transform createEntry = NGUITools.AddChild(GameListGrid.gameObject, GameListEntryPrefab).transform;
            // The entry is sized to one grid cell, and repositionNow asks the grid to lay out its
            // children again. GameListChanged spares only a child named CreateGameEntry when
            // pruning, so this entry survives refreshes only if its object carries that name.
            UIWidget createEntryWidget = createEntry.GetComponent<UIWidget>();
            createEntryWidget.height = (int)GameListGrid.cellHeight;
            createEntry.gameObject.SetActive(true);
            GameListGrid.repositionNow = true;
            var entry = createEntry.GetComponent<MultiplayerGameListEntry>();
            entry.ConfigureAsCreateRoom();
        }
		
		private void OnDestroy()
		{
			// Detaches both the client handlers and the service panel handlers.
			UnsubscribeEvents();
		}

		// Update is called once per frame
		private void Update()
		{
			// The status line is rebuilt every frame from manager state.
			string status = MultiplayerManager.IsConnected ? "Connected!" : "Not connected!";

			string connectionError = MultiplayerManager.ConnectionError;

			// A connection error takes priority over the player counts and also hides the
			// connecting panel, so it does not stay up after a failed attempt.
			if (connectionError != null)
			{
				status += " Error: " + connectionError;
                ConnectingPanel.gameObject.SetActive(false);
			}
			else if (MultiplayerManager.IsConnected)
			{
                // exclude ourselves
                var playersOnMaster = MultiplayerManager.Instance.Client.PlayersOnMasterCount - 1;
                string playerOnMasterPart;
                // Wording has three cases. Zero or below reads as nobody (a master count of 0
                // gives -1 here). Exactly 1 is singular. Anything larger shows the number, so a
                // master count of 4 gives '3 other players are looking for a game right now.'
                if (playersOnMaster <= 0)
                {
                    playerOnMasterPart = "Nobody else is looking for a game right now.";
                }
                else if (playersOnMaster == 1)
                {
                    playerOnMasterPart = "1 other player is looking for a game right now.";
                }
                else
                {
                    playerOnMasterPart = string.Format("{0} other players are looking for a game right now.", playersOnMaster);
                }

                // Same three-way wording for players in rooms, with no subtraction for the local
                // player.
                int playersInRooms = MultiplayerManager.Instance.Client.PlayersInRoomsCount;
                string playerInRoomsPart;
                if (playersInRooms <= 0)
                {
                    playerInRoomsPart = "Nobody is in a game.";
                }
                else if (playersInRooms == 1)
                {
                    playerInRoomsPart = "1 player is in a game.";
                }
                else
                {
                    playerInRoomsPart = string.Format("{0} players are in games.", playersInRooms);
                }

                // Example result: 'Connected! 1 other player is looking for a game right now. 5
                // players are in games.'
                status += string.Format(" {0} {1}", playerOnMasterPart, playerInRoomsPart);
            }

            StatusLabel.text = status;

            // The marker shows the local player only while connected and is reconfigured on every
            // frame.
            if (MultiplayerManager.IsConnected)
            {
                PlayerMarker.gameObject.SetActive(true);
                PlayerMarker.ConfigureWithPlayer(MultiplayerManager.Instance.Client.LocalPlayer);
            } else
            {
                PlayerMarker.gameObject.SetActive(false);
            }
		}

        /// <summary>
        /// Callback from FetchAllPeriodicalsAsync. It redisplays the latest periodical, then
        /// settles a pending quick-play periodical request. If that ID is now known and the client
        /// already sits on the master server outside a room, the ConnectedToMaster case is re-run.
        /// That case did nothing for a periodical it could not yet resolve.
        /// </summary>
        private void OnPeriodicalQueryResults(IEnumerable<Periodical> periodicals)
        {
            Debug.Log("OnPeriodicalQueryResults: " + periodicals.Count());
            DisplayPeriodical(ScenarioManager.LatestPeriodical);

            if (PlayerPrefsX.HasKey(GameConstants.MultiplayerQuickPlayPeriodicalIDKey))
            {
                if (ScenarioManager.GetPeriodicalByID(PlayerPrefsX.GetString(GameConstants.MultiplayerQuickPlayPeriodicalIDKey)) == null)
                {
                    // The fetched periodicals lack it, so the quick-play request is dropped.
                    PlayerPrefsX.DeleteKey(GameConstants.MultiplayerQuickPlayPeriodicalIDKey);
                }
                else if (MultiplayerManager.IsConnected && !MultiplayerManager.IsInRoom)
                {
                    StateChanged(ClientState.ConnectedToMaster);
                }
            }
        }

        /// <summary>
        /// The one-shot area shows only for a periodical that has a scenario. The two play buttons
        /// and the get-expansions button are mutually exclusive, chosen by whether the required
        /// expansions are owned.
        /// </summary>
        private void DisplayPeriodical(Periodical periodical)
        {
            if (periodical != null && periodical.Scenario != null)
            {
                PeriodicalGameContainer.gameObject.SetActive(true);
                PeriodicalGameView.ConfigureWithPeriodical(periodical, true, true);

                // The player has it if they have all of the required expansions.
                bool hasPeriodical = periodical.Scenario.HasRequiredDLC();

                PeriodicalCustomGameButton.gameObject.SetActive(hasPeriodical);
                PeriodicalQuickPlayButton.gameObject.SetActive(hasPeriodical);
                PeriodicalGetExpansionPacksButton.gameObject.SetActive(!hasPeriodical);
            }
            else
            {
                PeriodicalGameContainer.gameObject.SetActive(false);
            }
        }

		/// <summary>
		/// With no service panel this does nothing, and the player stays unconnected until another
		/// path calls Connect, such as PlayerNameChanged.
		/// </summary>
		private void Authenticate()
		{
			if (_servicePanel != null)
			{
				Debug.Log("Authenticating...");
				_servicePanel.Authenticate();
			}
		}

		/// <summary>
		/// The connecting panel stays up until StateChanged hides it on ConnectedToMaster or Update
		/// hides it on a connection error.
		/// </summary>
		public void Connect()
		{
			if (ConnectedPanel != null)
			{
				ConnectedPanel.gameObject.SetActive(false);
			}

			if (DisconnectionPanel != null)
			{
				DisconnectionPanel.gameObject.SetActive(false);
			}

			if (ConnectingPanel != null)
			{
				ConnectingPanel.gameObject.SetActive(true);
			}

            MultiplayerManager.Instance.Connect();
		}

		/// <summary>
		/// The joining panel stays open until a failure handler swaps it for the error panel or the
		/// Joined state pushes another view.
		/// </summary>
		private void ShowJoining(string message)
		{
			JoiningLabel.text = message;
			JoiningPanel.gameObject.SetActive(true);
		}

		/// <summary>
		/// Replaces the joining panel with the error panel; the details label carries the raw
		/// return code and server message.
		/// </summary>
		private void ShowErrorDialog(string message, string debugMessage)
		{
			JoiningPanel.gameObject.SetActive(false);
			ErrorPanel.gameObject.SetActive(true);
			ErrorMessageLabel.text = message;
			ErrorDetailsLabel.text = debugMessage;
		}

		/// <summary>
		/// Clears the last-room record before joining. StateChanged compares LastRoomName with the
		/// joined room to choose between Loading and SetupGame. A null hero identifier, from 'any
		/// hero', is passed on unchanged.
		/// </summary>
		public void QuickPlay()
		{
            MultiplayerManager.ClearLastRoom();

			string heroIdentifier = GetQuickPlayHeroIdentifier();

			ShowJoining("Joining game...");

			Analytics.LogMultiplayerQuickPlay(heroIdentifier);
			MultiplayerManager.JoinRandomRoom(heroIdentifier);
        }

        public void FindGame()
        {
            FindGamePanel.gameObject.SetActive(true);
        }

        /// <summary>
        /// Finds a typed room name in the client's current room list by passing both sides through
        /// EncodeRoomName, so differences that the encoding removes do not block a match. Empty
        /// input does nothing. The check runs in by-name mode, which skips the public-slot test, so
        /// a room with no public slots can still be joined by name.
        /// </summary>
        public void JoinNamedGame()
        {
            MultiplayerManager.ClearLastRoom();

            string roomName = RoomNameTextBox.value;
            if (!string.IsNullOrEmpty(roomName))
            {
                string searchName = MultiplayerManager.EncodeRoomName(roomName);
                Dictionary<string, RoomInfo> roomList = MultiplayerManager.Instance.Client.RoomInfoList;

                Dictionary<string, RoomInfo> matches = roomList.Where((KeyValuePair<string, RoomInfo> r) =>
                {
                    return MultiplayerManager.EncodeRoomName(r.Key).Equals(searchName);
                }).ToDictionary(r => r.Key, r => r.Value);

                if (matches.Count == 0)
                {
                    Analytics.LogEvent("Multiplayer Find Game Not Found");
                    FindGameErrorLabel.text = "Could not find that game.";
                }
                else
                {
                    // When several rooms encode alike, the first in the dictionary's enumeration
                    // order is used.
                    string actualRoomName = matches.Keys.First();
                    Debug.Log("Actual room name is " + actualRoomName);
                    RoomInfo info = roomList[actualRoomName];
                    CanJoinRoomResult canJoinResult = CanJoinRoom(info, true);
                    if (canJoinResult == CanJoinRoomResult.CanJoin)
                    {
                        Analytics.LogEvent("Multiplayer Find Game Success");
                        FindGamePanel.gameObject.SetActive(false);
                        FindGameErrorLabel.text = null;
                        ShowJoining("Joining game...");
                        MultiplayerManager.JoinRoom(actualRoomName);
                    }
                    else
                    {
                        string msg = "Could not join the game";
                        // CannotJoinNoPublicSlots cannot arise here because searchingByName is
                        // true. CannotJoinUnknown falls to the default and gets just a period.
                        switch (canJoinResult)
                        {
                            case CanJoinRoomResult.CannotJoinFull:
                                msg += " because it is full.";
                                break;
                            case CanJoinRoomResult.CannotJoinGameHasStarted:
                                msg += " because it has already started.";
                                break;
                            case CanJoinRoomResult.CannotJoinKicked:
                                msg += " because you have been kicked.";
                                break;
                            case CanJoinRoomResult.CannotJoinRequiredExpansions:
                                msg += " because you do not have the required expansion packs installed.";
                                break;
                            case CanJoinRoomResult.CannotJoinMissingPeriodical:
                                msg += " because the weekly one-shot data cannot be found.";
                                break;
                            default:
                                msg += ".";
                                break;
                        }
                        Analytics.LogEvent("Multiplayer Find Game Could Not Join");
                        FindGameErrorLabel.text = msg;
                    }
                }
            }
        }

        /// <summary>
        /// With a settings dialog, this only opens it and reveals its create button;
        /// CreateCustomGame creates the room later. Without a dialog, a room with default settings
        /// is created at once.
        /// </summary>
        public void CustomGame()
		{
            MultiplayerManager.ClearLastRoom();

            if (MultiplayerSettingsDialog != null)
            {
                MultiplayerSettingsDialog.gameObject.SetActive(true);
                if (MultiplayerSettingsDialog.CreateGameButton != null)
                {
                    MultiplayerSettingsDialog.CreateGameButton.gameObject.SetActive(true);
                }
            }
            else
            {
                ShowJoining("Creating game...");
                MultiplayerManager.CreateRoom();
            }
        }

        /// <summary>
        /// Collects room properties from the settings dialog. If CustomPeriodicalGame stored a
        /// periodical ID, the periodical's room properties are merged in and the max player count
        /// is set to its hero count. The key is then deleted, so the next custom game is plain.
        /// With no dialog, options stay null and no max is passed.
        /// </summary>
        public void CreateCustomGame()
        {
            MultiplayerManager.ClearLastRoom();

            Hashtable options = null;
            string joiningText = "Creating game...";
            byte? expectedMaxPlayers = null;
            if (MultiplayerSettingsDialog != null)
            {
                options = MultiplayerSettingsDialog.GetMultiplayerSettings();

                if (PlayerPrefsX.HasKey(GameConstants.MultiplayerCustomGamePeriodicalIDKey))
                {
                    string id = PlayerPrefsX.GetString(GameConstants.MultiplayerCustomGamePeriodicalIDKey);
                    Periodical periodical = ScenarioManager.GetPeriodicalByID(id);
                    options.Merge(periodical.GetMultiplayerRoomProperties());

                    // Example: a scenario with 3 heroes gives expectedMaxPlayers 3.
                    expectedMaxPlayers = (byte)periodical.Scenario.Heroes.Count();

                    PlayerPrefsX.DeleteKey(GameConstants.MultiplayerCustomGamePeriodicalIDKey);
                    joiningText = "Creating weekly one-shot...";
                }

                MultiplayerSettingsDialog.gameObject.SetActive(false);
            }

            Analytics.LogMultiplayerCustomGameCreated(options);

            ShowJoining(joiningText);
            MultiplayerManager.CreateRoom(roomCustomProperties: options, expectedMaxPlayers: expectedMaxPlayers);
        }

        /// <summary>
        /// Joins a random room matching the latest periodical. It is ignored when the backend is
        /// not initialized or no periodical is loaded.
        /// </summary>
        public void QuickPlayPeriodicalGame()
        {
            if (ParseManager.Initialized && ScenarioManager.LatestPeriodical != null)
            {
                Analytics.LogMultiplayerPlayQuickPeriodical(ScenarioManager.LatestPeriodical);

                MultiplayerManager.ClearLastRoom();
                ShowJoining("Joining weekly one-shot...");

                Periodical latestPeriodical = ScenarioManager.LatestPeriodical;

                MultiplayerManager.JoinRandomRoom(periodical: latestPeriodical);
            }
        }

        /// <summary>
        /// Stores the periodical ID for CreateCustomGame and opens the custom game flow. If the
        /// stored key is still present on a later ConnectedToMaster pass, StateChanged calls
        /// CustomGame again.
        /// </summary>
        public void CustomPeriodicalGame()
        {
            if (ParseManager.Initialized && ScenarioManager.LatestPeriodical != null)
            {
                Analytics.LogMultiplayerPlayCustomPeriodical(ScenarioManager.LatestPeriodical);
                PlayerPrefsX.SetString(GameConstants.MultiplayerCustomGamePeriodicalIDKey, ScenarioManager.LatestPeriodical.ObjectId);
                CustomGame();
            }
        }

		/// <summary>
		/// Turns on developer setup, which lets the Joined handler go straight to Loading whatever
		/// the last room was. The room name is the OS user name plus ' test game', so a listed room
		/// is joined and a missing one is created. A user name of devtester in any case becomes
		/// 'DevTester test game' and gets the oh property set to false.
		/// </summary>
		public void DeveloperTestGame()
		{
            MultiplayerManager.ClearLastRoom();

            MultiplayerManager.Instance.UseDeveloperSetup = true;
			string testRoomName = System.Environment.UserName;
            Hashtable props = new Hashtable();
            if (testRoomName.ToLower() == "devtester")
            {
                testRoomName = "DevTester";
                props["oh"] = false;
            }
			testRoomName += " test game";

			if (MultiplayerManager.Instance.Client.RoomInfoList.ContainsKey(testRoomName))
			{
				ShowJoining("Joining game...");
				MultiplayerManager.JoinRoom(testRoomName);
			}
			else
			{
				ShowJoining("Creating game...");
                // The open-hands preference is switched off only on the create path.
                PlayerPrefsX.SetBool(GameConstants.OpenHandsKey, false);
                MultiplayerManager.CreateRoom(testRoomName, roomCustomProperties: props);
			}
		}

        public void ObserverDemoGame()
        {
            MultiplayerManager.ClearLastRoom();

            ShowJoining("Creating game...");

            System.Random r = new System.Random();
            Hashtable props = new Hashtable();
            // Each property gets one name picked at random from a fixed list, for example C3 =
            // Omnitron and C4 = InsulaPrimalis.
            props["C3"] = new[] { "Ambuscade", "BaronBlade", "Omnitron" }.TakeRandom(1, r).First();
            props["C4"] = new[] { "InsulaPrimalis", "SilverGulch1883" }.TakeRandom(1, r).First();

            MultiplayerManager.CreateRoom(roomCustomProperties: props);
        }

		public void RejoinGame()
		{
            // The last-room record is kept, so the Joined handler sees a matching name and pushes
            // Loading instead of SetupGame.
            Analytics.LogEvent("Multiplayer Rejoin Game Accepted");
            RejoinGamePanel.gameObject.SetActive(false);
			ShowJoining("Re-joining game...");
			MultiplayerManager.JoinRoom(MultiplayerManager.LastRoomName);
		}

		public void AbandonRejoinGame()
		{
            Analytics.LogEvent("Multiplayer Rejoin Game Abandoned");
            // Clears the last-room record and closes the prompt without joining.
            MultiplayerManager.ClearLastRoom();
			RejoinGamePanel.gameObject.SetActive(false);
		}

        public void ShowHelp()
        {
            HelpPanelContainer.gameObject.SetActive(true);
            // Opens the help container directly at its multiplayer section.
            HelpPanel.ShowSection("multiplayer");
        }

        /// <summary>
        /// Runs after each game list refresh while any room exists. A join path from a custom URL
        /// comes first and goes through the normal named-join flow, so its errors appear on the
        /// find-game panel. Otherwise, a remembered room whose C2 property is true gets a rejoin
        /// prompt with a list entry built for that room.
        /// </summary>
        private void CheckForAutoJoin()
        {
            string customURLJoinPath = CustomURLHelper.GetPath("join", true);
            if (!string.IsNullOrEmpty(customURLJoinPath))
            {
                Debug.Log("Joining game from custom URL: " + customURLJoinPath);
                RoomNameTextBox.value = customURLJoinPath;
                FindGamePanel.gameObject.SetActive(true);
                JoinNamedGame();
            }
            else
            {
                string lastRoomName = MultiplayerManager.LastRoomName;
                if (!string.IsNullOrEmpty(lastRoomName))
                {
                    var room = MultiplayerManager.GetRoomInfo(lastRoomName);
                    if (room != null && MultiplayerManager.GetRoomProperty<bool>("C2", room))
                    {
                        Analytics.LogEvent("Multiplayer Rejoin Game Prompt");
                        // Game is still going, we should rejoin it.
                        RejoinGamePanel.gameObject.SetActive(true);

                        Transform createEntry = NGUITools.AddChild(RejoinGameEntryParent.gameObject, GameListEntryPrefab).transform;
                        // The entry is named after the room, matching how the main game list names
                        // its entries.
                        createEntry.name = lastRoomName;
                        createEntry.gameObject.SetActive(true);

                        MultiplayerGameListEntry entry = createEntry.GetComponent<MultiplayerGameListEntry>();
                        entry.UpdateWithRoomInfo(room);
                    }
                    else
                    {
                        // Game is over, or data is missing (not a real room, etc);
                        RejoinGamePanel.gameObject.SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// A non-empty name is saved as the override, the editor closes, and the client connects if
        /// needed before the new name is pushed. Empty input leaves the panel open and changes
        /// nothing.
        /// </summary>
        public void PlayerNameChanged()
        {
            string input = PlayerNameTextBox.value;
            if (!string.IsNullOrEmpty(input))
            {
                PlayerPrefsX.SetString(GameConstants.MultiplayerOverridePlayerNameKey, input);
                PlayerNameEditPanel.gameObject.SetActive(false);
                if (!MultiplayerManager.IsConnected)
                {
                    Connect();
                }
                MultiplayerManager.UpdatePlayerName();
            }
        }

        public void QuickPlayHeroChanged()
        {
            Analytics.LogMultiplayerQuickPlayHeroChanged(QuickPlayHeroPopupList.value);
            // The label mirrors the popup text. GetQuickPlayHeroIdentifier reads the popup value,
            // not this label.
            QuickPlayHeroLabel.text = QuickPlayHeroPopupList.value;
        }

        private string GetQuickPlayHeroIdentifier()
        {
            // This will give us the index of the specified list item, or -1 if not found.
            // Remember that the 0 item is 'any hero', so because we use the list to make
            // a sorted data source we have to decrement the found index before using it.
            int heroIndex = QuickPlayHeroPopupList.items.IndexOf(QuickPlayHeroPopupList.value);
            string deckIdentifier = null;
            // Index 0 ('any hero') and -1 (value not in the list) both leave the identifier null.
            if (heroIndex > 0)
            {
                DeckDefinition heroDeck = _sortedPlayableHeroDecks.ElementAt(heroIndex - 1);
                deckIdentifier = heroDeck.Identifier;
            }
            return deckIdentifier;
        }

        /// <summary>
        /// Outcomes of CanJoinRoom. Only CanJoin lets a room into the game list or through a named
        /// join.
        /// </summary>
        public enum CanJoinRoomResult
        {
            CanJoin,
            CannotJoinUnknown,
            CannotJoinGameHasStarted,
            CannotJoinFull,
            CannotJoinRequiredExpansions,
            CannotJoinNoPublicSlots,
            CannotJoinKicked,
            CannotJoinMissingPeriodical,
        }

        /// <summary>
        /// Checks run in a fixed order, and the first failure wins. A hidden or closed room gives
        /// Unknown. Then come: started (C2), full, missing required expansions (C0 not all playable
        /// while C9 is true), no public slots (C7 at most 0, skipped by name), kicked (our kick
        /// string in C6), and a C8 periodical ID with no loaded scenario. Example: an unstarted
        /// room at 4 of 4 players reports Full, even if we are also on its kick list.
        /// </summary>
        private CanJoinRoomResult CanJoinRoom(RoomInfo info, bool searchingByName = false)
        {
            if (info.IsVisible && info.IsOpen)
            {
                bool gameHasStarted = MultiplayerManager.GetRoomProperty<bool>("C2", info);
                if (gameHasStarted)
                {
                    return CanJoinRoomResult.CannotJoinGameHasStarted;
                }
                else if (info.PlayerCount >= info.MaxPlayers)
                {
                    return CanJoinRoomResult.CannotJoinFull;
                }
                else
                {
                    var expectedExpansions = MultiplayerManager.GetRoomCommaSeparatedProperty("C0", info);
                    // All is true for no elements, so an empty expansion list always passes.
                    bool expansionsPlayable = expectedExpansions.All(DLCHelper.IsExpansionPlayable);
                    bool expansionsRequired = MultiplayerManager.GetRoomProperty<bool>("C9", info);
                    // Unplayable expansions block joining only when the room requires them.
                    if (!expansionsPlayable && expansionsRequired)
                    {
                        return CanJoinRoomResult.CannotJoinRequiredExpansions;
                    }

                    if (!searchingByName)
                    {
                        int publicSlotCount = MultiplayerManager.GetRoomProperty<int>("C7", info);
                        if (publicSlotCount <= 0)
                        {
                            return CanJoinRoomResult.CannotJoinNoPublicSlots;
                        }
                    }

                    string kickCheckString = MultiplayerManager.GetKickCheckString(MultiplayerManager.PlayerName);
                    var kickList = MultiplayerManager.GetRoomCommaSeparatedProperty("C6", info);
                    if (kickList.Contains(kickCheckString))
                    {
                        return CanJoinRoomResult.CannotJoinKicked;
                    }

                    string periodicalID = MultiplayerManager.GetRoomProperty<string>("C8", info);
                    if (!string.IsNullOrEmpty(periodicalID))
                    {
                        var periodical = ScenarioManager.GetPeriodicalByID(periodicalID);
                        if (periodical == null || periodical.Scenario == null)
                        {
                            return CanJoinRoomResult.CannotJoinMissingPeriodical;
                        }
                    }

                    return CanJoinRoomResult.CanJoin;
                }
            }
            return CanJoinRoomResult.CannotJoinUnknown;
        }

		/// <summary>
		/// Brings the grid in line with rooms that pass CanJoinRoom. Entries whose names are no
		/// longer in that set are removed and destroyed. New rooms get entries named after the
		/// room, and every remaining entry is refreshed from its RoomInfo. StateChanged passes
		/// false; the flag only decides whether a new entry plays the blip sound.
		/// </summary>
		private void GameListChanged(bool isUpdate)
		{
            Debug.Log("GameListChanged: " + isUpdate);

            // Clean up from last query.
            Dictionary<string, RoomInfo> roomDict = MultiplayerManager.Instance.Client.RoomInfoList;

            roomDict = roomDict.Where((KeyValuePair<string, RoomInfo> r) => { return CanJoinRoom(r.Value) == CanJoinRoomResult.CanJoin; }).ToDictionary(r => r.Key, r => r.Value);
            List<Transform> children = GameListGrid.GetChildList();
            // Entries are matched to rooms by GameObject name. The create entry is spared by its
            // fixed name.
            IEnumerable<Transform> badRooms = children.Where(v => { return !roomDict.ContainsKey(v.name) && v.name != "CreateGameEntry"; });
            foreach (Transform badRoom in badRooms)
            {
                GameListGrid.RemoveChild(badRoom);
                Object.Destroy(badRoom.gameObject);
            }

            // Now repopulate.
            children = GameListGrid.GetChildList();

            foreach (string roomName in roomDict.Keys)
            {
                Transform listEntry = children.FirstOrDefault(v => { return v.name == roomName; });
                if (listEntry == null)
                {
                    listEntry = NGUITools.AddChild(GameListGrid.gameObject, GameListEntryPrefab).transform;
                    listEntry.name = roomName;
                    UIWidget entryWidget = listEntry.GetComponent<UIWidget>();
                    entryWidget.height = (int)GameListGrid.cellHeight;
                    listEntry.gameObject.SetActive(true);
                    listEntry.SetParent(GameListGrid.transform);
                    GameListGrid.repositionNow = true;
                    // Play blip sound.
                    if (isUpdate)
                    {
                        EffectsHelper.PlayEffect(GameConstants.NewGameSoundID);
                    }
                }

                MultiplayerGameListEntry entry = listEntry.GetComponent<MultiplayerGameListEntry>();
                entry.UpdateWithRoomInfo(roomDict[roomName]);
            }

            // The scroll position is reset after every rebuild.
            GameListScrollView.ResetPosition();

            // The unfiltered list is checked here, so auto-join and rejoin checks run whenever any
            // room exists, even if none passed CanJoinRoom.
            if (MultiplayerManager.Instance.Client.RoomInfoList.Count > 0)
            {
                CheckForAutoJoin();
            }
        }

		/// <summary>
		/// Central reaction to client state. ConnectedToMaster shows the lobby, rebuilds the list,
		/// updates profile info and handles at most one pending request. Disconnected shows the
		/// disconnection panel. Joined resets per-room tracking and leaves this screen. Other
		/// states are ignored.
		/// </summary>
		private void StateChanged(ClientState state)
		{
			
			switch (state)
			{
				case ClientState.ConnectedToMaster:
					DisconnectionPanel.gameObject.SetActive(false);
					ConnectingPanel.gameObject.SetActive(false);
                    ConnectedPanel.gameObject.SetActive(true);
					GameListChanged(false);
					if (_servicePanel != null)
					{
						_servicePanel.ShowProfileButton(true);
					}

                    // The achievement sync and player ID box run on every arrival at the master
                    // server, including the replay from Start.
                    AchievementHelper.CheckAndSyncInitialMultiplayerInfection(PlayerMarkerEditor.ProfileData);

                    PlayerMarkerEditor.PlayerIDTextBox.value = MultiplayerManager.GetPlayerServiceID(MultiplayerManager.PlayerName);

                    // A pending quick-play periodical key wins over a pending custom-game key. The
                    // quick-play key is kept until its periodical is known, then deleted before
                    // joining, so it runs at most once, even if the join fails.
                    if (PlayerPrefsX.HasKey(GameConstants.MultiplayerQuickPlayPeriodicalIDKey))
                    {
                        // Quick play the periodical if we can.
                        string id = PlayerPrefsX.GetString(GameConstants.MultiplayerQuickPlayPeriodicalIDKey);
                        Periodical periodical = ScenarioManager.GetPeriodicalByID(id);

                        // An unresolved ID is kept as is; OnPeriodicalQueryResults re-runs this
                        // case once the fetch knows the periodical.
                        if (periodical != null)
                        {
                            // Clean up.
                            PlayerPrefsX.DeleteKey(GameConstants.MultiplayerQuickPlayPeriodicalIDKey);

                            ShowJoining("Joining weekly one-shot...");
                            MultiplayerManager.JoinRandomRoom(periodical: periodical);
                        }
                    }
                    else if (PlayerPrefsX.HasKey(GameConstants.MultiplayerCustomGamePeriodicalIDKey))
                    {
                        // Launch the custom game.
                        CustomGame();
                    }
                    else
                    {
                        ShowNewsPanelIfNecessary();
                    }

					break;
				case ClientState.Disconnected:
					ConnectedPanel.gameObject.SetActive(false);
					DisconnectionPanel.gameObject.SetActive(true);
					if (_servicePanel != null)
					{
						_servicePanel.ShowProfileButton(false);
					}
					break;
				case ClientState.Joining:
                    JoiningPanel.gameObject.SetActive(true);
					break;
				case ClientState.Joined:
                    // Decision state is cleared, and the set of everyone ever in the room is reset
                    // to the current occupants on each join.
                    MultiplayerManager.Instance.DecisionManager.ClearState();
                    MultiplayerManager.PlayersEverInCurrentRoom.Clear();
                    MultiplayerManager.PlayersEverInCurrentRoom.Merge(MultiplayerManager.PlayersInCurrentRoom);
					
					string lastRoomName = MultiplayerManager.LastRoomName;
					Debug.Log("last room is " + lastRoomName + " and CurrentRoom is " + MultiplayerManager.Instance.Client.CurrentRoom.Name);
					// If we are developer or observer, allow us to bypass matching stored last room name.
                    if (MultiplayerManager.Instance.UseDeveloperSetup || lastRoomName == MultiplayerManager.Instance.Client.CurrentRoom.Name)
					{
						// When the stored last room matches, setup is skipped and Loading is
						// pushed. Any other room clears the record and goes to SetupGame.
						MenuController.PushViewController("Loading");
					}
					else
					{
                        MultiplayerManager.ClearLastRoom();
						MenuController.PushViewController("SetupGame");
					}
					break;
				default:
					break;
			}
		}

		private void JoinGameFailed(short returnCode, string debugMessage)
		{
            // Shows details as 'Code <returnCode>: <debugMessage>' and closes the joining panel
            // through ShowErrorDialog.
            ShowErrorDialog("Could not join the game.", string.Format("Code {0}: {1}", returnCode, debugMessage));

            // Remove the current room reference, so we don't attempt to query it on the next game list refresh.
            MultiplayerManager.Instance.Client.CurrentRoom = null;
        }

		private void JoinRandomGameFailed(short returnCode, string debugMessage)
        {
            // Same handling as a failed named join, with its own headline.
            ShowErrorDialog("Could not join a random game.", string.Format("Code {0}: {1}", returnCode, debugMessage));

            // Remove the current room reference, so we don't attempt to query it on the next game list refresh.
            MultiplayerManager.Instance.Client.CurrentRoom = null;
		}

		private void CreateGameFailed(short returnCode, string debugMessage)
		{
			// Unlike the join failures, the current room reference is left unchanged here.
			ShowErrorDialog("Could not create the game.", string.Format("Code {0}: {1}", returnCode, debugMessage));
		}

        private void ShowNewsPanelIfNecessary()
        {
            // Horrible but intentionally placed after all of the authentication.
            if (!PlayerPrefsX.GetBool(GameConstants.MultiplayerRequiredExpansionsNewsHasBeenShownKey))
            {
                NewsPanel.SetActive(true);
                PlayerPrefsX.SetBool(GameConstants.MultiplayerRequiredExpansionsNewsHasBeenShownKey, true);
                PlayerPrefsX.Save();
            }
        }
    }
}
