/*
 * Wraps a Photon load-balancing client in a persistent Unity singleton. Static helpers cover
 * connecting, matchmaking, room and player custom properties, decision and undo events, state
 * sync, hero ownership, kicking and AFK tracking. Update pumps Client.Service every frame, and
 * that call drives OnStateChanged and the request handlers hooked up in SubscribeToClientEvents.
 * Room-wide state, such as the C1 hero list and the promo and foil choices, lives in room custom
 * properties that the master writes. Per-player state, such as the "h" hero list, "u" undo hashes
 * and "a" AFK flag, lives in player properties. Non-masters ask for hero changes by raising
 * events, and the master's handlers check each request against room state before writing.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using ExitGames.Client.Photon.LoadBalancing;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using UnityEngine;
using Unibill.Impl;
using Handelabra;
using Handelabra.Sentinels.Engine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace Handelabra.Sentinels.View
{
    /// <summary>
    /// A MonoBehaviour singleton; most members are static and reach the live object through
    /// Instance.
    /// </summary>
    public class MultiplayerManager : MonoBehaviour
    {
        private const string APP_ID = "YOUR_PHOTON_APP_ID";

        /// <summary>
        /// Photon only matches clients that share the same AppVersion, so changing this value
        /// separates players running different values.
        /// </summary>
        private const string DISTRIBUTION_APP_VERSION = "25";

        /// <summary>
        /// One-letter service codes form the first field of the encoded player name; PlayerName
        /// writes the GOOGLE_PLAY_GAME_SERVICES_SERVICE_ID code.
        /// </summary>
        private const string NO_SERVICE_ID = "n";
        private const string STEAM_SERVICE_ID = "s";
        private const string APPLE_GAME_CENTER_SERVICE_ID = "i";
        private const string AMAZON_GAME_CIRCLE_SERVICE_ID = "a";
        private const string GOOGLE_PLAY_GAME_SERVICES_SERVICE_ID = "g";

        /// <summary>
        /// Built lazily by SplitPlayerName and reused for every later split.
        /// </summary>
        private static string[] PLAYER_NAME_SPLIT_ARRAY;
        /// <summary>
        /// Character code of the field separator in encoded player names, turned into a string with
        /// char.ConvertFromUtf32.
        /// </summary>
        private const int PLAYER_NAME_SPLIT_CHAR = 31;
        /// <summary>
        /// When true, StartControllingHero lets a non-master write hero ownership directly instead
        /// of raising a request.
        /// </summary>
        public bool UseDeveloperSetup = false;

        [System.NonSerialized]
        private static MultiplayerManager s_instance;

        [System.NonSerialized]
        private bool _subscribedToClientEvents = false;

        /// <summary>
        /// Remembered by JoinRandomRoom and consumed once by ChooseQuickPlayHero.
        /// </summary>
        private static string _quickPlayHeroIdentifier;

        public static AGSPlayer AmazonGameCircleLocalPlayer;

        /// <summary>
        /// True once a manager has registered itself; unlike Instance, reading it never creates
        /// one.
        /// </summary>
        public static bool Initialized
        {
            get
            {
                return s_instance != null;
            }
        }

        /// <summary>
        /// Created in Awake and set to null in OnApplicationQuit, after which the static wrappers
        /// that read Instance.Client see null.
        /// </summary>
        public SentinelsClient Client { get; private set; }
        public TextChatManager TextChatManager { get; private set; }
        public RemoteDecisionManager DecisionManager { get; private set; }

        /// <summary>
        /// Resolves the singleton lazily: the cached field first, then a scene object named after
        /// the class, then a new object. For a new object, AddComponent runs Awake at once, which
        /// stores s_instance, so the next access hits the cache.
        /// </summary>
        public static MultiplayerManager Instance
        {
            get
            {
                if (s_instance != null)
                {
                    return s_instance;
                }

                // GameObject.Find only returns active objects, so an inactive manager in the scene
                // is not found here.
                GameObject managerGO = GameObject.Find(typeof(MultiplayerManager).Name);
                if (managerGO != null)
                {
                    // If the named object has no MultiplayerManager component, GetComponent gives
                    // null and that null is stored and returned.
                    s_instance = managerGO.GetComponent<MultiplayerManager>();
                    return s_instance;
                }
                else
                {
                    MultiplayerManager manager = new GameObject(typeof(MultiplayerManager).Name).AddComponent<MultiplayerManager>();
                    Debug.LogWarning("Instantiated a new MultiplayerManager", manager);
                    return manager;
                }
            }
        }

        /// <summary>
        /// Maps the client's last disconnect cause to a message for the user; null when there is no
        /// manager or client, or when the cause is None.
        /// </summary>
        public static string ConnectionError
        {
            get
            {
                string error = null;
                if (Initialized && Instance.Client != null && Instance.Client.DisconnectedCause != DisconnectCause.None)
                {
                    switch (Instance.Client.DisconnectedCause)
                    {
                        case DisconnectCause.DisconnectByServer:
                            error = "The server disconnected.";
                            break;
                        case DisconnectCause.DisconnectByServerUserLimit:
                            error = "The server disconnected because there are too many players.";
                            break;
                        case DisconnectCause.Exception:
                            error = "Internal network communication exception.";
                            break;
                        case DisconnectCause.ExceptionOnConnect:
                            error = "Cannot connect to the server. Check your Internet connection. The server may be temporarily down.";
                            break;
                        case DisconnectCause.InvalidAuthentication:
                            error = "Invalid app ID.";
                            break;
                        case DisconnectCause.InvalidRegion:
                            error = "Invalid region.";
                            break;
                        case DisconnectCause.MaxCcuReached:
                            error = "Too many players on the server.";
                            break;
                        case DisconnectCause.TimeoutDisconnect:
                            error = "Timed out.";
                            break;
                        // Causes without a message of their own fall back to the enum member's
                        // name.
                        default:
                            error = Instance.Client.DisconnectedCause.ToString();
                            break;
                    }
                }

                return error;
            }
        }

        /// <summary>
        /// Dereferences CurrentRoom directly, so it expects the client to be in a room.
        /// </summary>
        public static Dictionary<int, Player> PlayersInCurrentRoom
        {
            get
            {
                return Instance.Client.CurrentRoom.Players;
            }
        }

        public static Player GetPlayerById(int playerId, bool checkPastPlayers = false)
        {
            // Current players are checked first; past players only if requested
            if (IsInRoom)
            {
                if (PlayersInCurrentRoom.ContainsKey(playerId))
                {
                    return PlayersInCurrentRoom[playerId];
                }
                else if (checkPastPlayers && PlayersEverInCurrentRoom.ContainsKey(playerId))
                {
                    return PlayersEverInCurrentRoom[playerId];
                }
            }
            // Null outside a room or when the ID is in neither dictionary; past players come from
            // PlayersEverInCurrentRoom, which HandleOnPlayerJoined fills.
            return null;
        }

        /// <summary>
        /// Reads room key "vs" as an int; a missing key or a non-int value gives 0, cast to
        /// whichever VotingStyle member has that value.
        /// </summary>
        public static GameConstants.VotingStyle RoomVotingStyle
        {
            get
            {
                return (GameConstants.VotingStyle)GetRoomProperty<int>("vs");
            }
        }

        public static Player LocalPlayer
        {
            get
            {
                if (Initialized && Instance.Client != null)
                {
                    return Instance.Client.LocalPlayer;
                }
                return null;
            }
        }

        public static int LocalPlayerID
        {
            get
            {
                if (Initialized && Instance.Client != null)
                {
                    return Instance.Client.LocalPlayer.ID;
                }
                // -1 is returned when there is no manager or client.
                return -1;
            }
        }

        /// <summary>
        /// A second manager destroys its own GameObject and returns before it creates a client, so
        /// only the first instance owns a SentinelsClient.
        /// </summary>
        void Awake()
        {
            if (s_instance != null)
            {
                Destroy(this.gameObject);
                return;
            }

            s_instance = this;
            // Keeps the manager and its connection alive across scene loads.
            DontDestroyOnLoad(this.gameObject);
            // Lets Update keep servicing the connection while the application is not in focus.
            Application.runInBackground = true;
            Client = new SentinelsClient();
            Client.AppId = APP_ID;
            Client.AppVersion = DISTRIBUTION_APP_VERSION;
            // Subscribes before any connection exists, so state changes and master-side requests
            // are handled from the first Service call.
            SubscribeToClientEvents();

            TextChatManager = new TextChatManager();
            DecisionManager = new RemoteDecisionManager();
        }

        void OnEnable()
        {
            // Recovers a lost instance reference when the object is found
            // without having been created through Awake.
            if (s_instance == null)
            {
                s_instance = this;
            }
        }

        /// <summary>
        /// Without the flag, each Connect would register another copy of every handler, and every
        /// request would then be processed more than once.
        /// </summary>
        private void SubscribeToClientEvents()
        {
            if (!_subscribedToClientEvents)
            {
                _subscribedToClientEvents = true;
                Client.OnStateChangeAction += OnStateChanged;
                Client.OnRequestStartControllingHero += HandleOnRequestStartControllingHero;
                Client.OnRequestStopControllingHero += HandleOnRequestStopControllingHero;
                Client.OnRequestUpdateHero += HandleOnRequestUpdateHero;
                Client.OnRequestRegainControlOfHero += HandleOnRequestRegainControlOfHero;
                Client.OnPlayerJoined += HandleOnPlayerJoined;
            }
        }

        /// <summary>
        /// Starts a connection and returns whether the client accepted the connect call; lobby
        /// joining and later states arrive through OnStateChanged during Update. If a connection
        /// already exists, it returns true at once.
        /// </summary>
        public bool Connect()
        {
            if (Client.IsConnected)
            {
                Debug.Log("Already connected.");
                return true;
            }

            // PlayerName packs the service, service ID, hashed device ID and display name
            // together; it is null while HasPlayerName is false, and it is assigned as it is.
            Client.NickName = PlayerName;
            Debug.Log("Setting player name: " + Client.NickName);
            SubscribeToClientEvents();
            // OnStateChanged joins the default lobby itself on ConnectedToMaster, so automatic
            // lobby joining is turned off here.
            Client.AutoJoinLobby = false;

            bool success;
            bool doLocalConnect = false;
            string serverAddress = null;

            // When this branch runs, a PlayerPrefs override address takes priority over a
            // server.txt file.
            if (doLocalConnect)
            {
                if (PlayerPrefsX.HasKey(GameConstants.MultiplayerOverrideServerAddressKey))
                {
                    serverAddress = PlayerPrefsX.GetString(GameConstants.MultiplayerOverrideServerAddressKey);
                    Debug.Log("Found PlayerPrefs override address: " + serverAddress);
                }
                else
                {
                    // Use the file server.txt in the same folder as the game binary
                    string binaryFolder = Path.GetFullPath(".");
                    string serverPath = Path.Combine(binaryFolder, "server.txt");
                    if (File.Exists(serverPath))
                    {
                        Debug.Log("Found local server address in: " + serverPath);
                        // Surrounding whitespace and newlines from the file are trimmed before the
                        // address is used.
                        serverAddress = File.ReadAllText(serverPath).Trim();
                    }
                }
            }

            if (!string.IsNullOrEmpty(serverAddress))
            {
                // A host with no colon gets port 5055 appended, e.g. "host" becomes "host:5055";
                // an address that already has a port is left as it is.
                if (!serverAddress.Contains(":"))
                {
                    serverAddress = serverAddress + ":5055";
                }

                Debug.Log("Using local multiplayer server: " + serverAddress);
                Client.MasterServerAddress = serverAddress;
                success = Client.Connect();
            }
            else
            {
                Debug.Log("Using internet server");
                // With no explicit address, connects through the region lookup to the master
                // server for the "US" region.
                success = Client.ConnectToRegionMaster("US");
            }

            Debug.Log("Connect: " + success + " error: " + Client.DisconnectedCause);

            return success;
        }

        /// <summary>
        /// Only the registered singleton clears s_instance and unhooks its handlers. Duplicates
        /// destroyed in Awake return at the first check and leave the live instance untouched;
        /// their Client is null in any case.
        /// </summary>
        void OnDestroy()
        {
            if (s_instance != this)
            {
                return;
            }
            s_instance = null;

            if (Client != null && _subscribedToClientEvents)
            {
                Client.OnStateChangeAction -= OnStateChanged;
                Client.OnRequestStartControllingHero -= HandleOnRequestStartControllingHero;
                Client.OnRequestStopControllingHero -= HandleOnRequestStopControllingHero;
                Client.OnRequestUpdateHero -= HandleOnRequestUpdateHero;
                Client.OnRequestRegainControlOfHero -= HandleOnRequestRegainControlOfHero;
                _subscribedToClientEvents = false;
            }
        }

        /// <summary>
        /// Disconnects, stops the peer's background thread and destroys the manager's GameObject.
        /// Once Unity runs OnDestroy, s_instance is cleared, so the next Instance access finds or
        /// creates a fresh manager with a new client.
        /// </summary>
        public static void DisconnectAndDestroy()
        {
            if (Initialized)
            {
                if (s_instance.Client != null)
                {
                    s_instance.Client.Disconnect();
                    if (s_instance.Client.loadBalancingPeer != null)
                    {
                        s_instance.Client.loadBalancingPeer.StopThread();
                    }
                }
                GameObject.Destroy(s_instance.gameObject);
            }
        }

        /// <summary>
        /// Disconnects and stops the peer thread at quit; clearing Client makes Update stop calling
        /// Service.
        /// </summary>
        public void OnApplicationQuit()
        {
            if (Client != null && Client.loadBalancingPeer != null)
            {
                Client.Disconnect();
                Client.loadBalancingPeer.StopThread();
            }
            Client = null;
        }

        /// <summary>
        /// Service dispatches incoming messages and sends queued outgoing ones; state changes and
        /// request handlers fire inside this call, on the main thread.
        /// </summary>
        void Update()
        {
            if (Client != null)
            {
                Client.Service();
            }
        }

        /// <summary>
        /// connected ends up true only for ConnectedToMaster, JoinedLobby and Joined; Joining and
        /// every other state leave it false.
        /// </summary>
        private void OnStateChanged(ClientState state)
        {
            Debug.Log("OnStateChanged: " + state);

            bool connected = false;
            switch (state)
            {
                case ClientState.ConnectedToMaster:
                    // Join the given lobby
                    Client.OpJoinLobby(SentinelsClient.DefaultLobby);
                    // Counts as connected even though the lobby join just requested has not
                    // completed yet.
                    connected = true;
                    break;
                case ClientState.JoinedLobby:
                    connected = true;
                    break;
                case ClientState.Joining:
                    // Transitional state
                    break;
                case ClientState.Joined:
                    // Room joined or created
                    ResetLocalPlayerProperties();
                    connected = true;
                    break;
                case ClientState.DisconnectingFromGameserver:
                    // Clear all players ever in the room, for the next room
                    PlayersEverInCurrentRoom.Clear();
                    break;
            }

            // Screen sleep timeout: NeverSleep keeps the screen on while connected, and
            // SystemSetting restores the system setting. Any state not listed here counts as
            // disconnected.
            Screen.sleepTimeout = connected ? SleepTimeout.NeverSleep : SleepTimeout.SystemSetting;
            Debug.Log("Connected: " + connected);
        }

        /// <summary>
        /// Doubles each double quote so a value can sit inside the double-quoted LIKE patterns that
        /// JoinRandomRoom builds, e.g. ab"c becomes ab""c; null stays null.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value == null ? null : value.Replace("\"", "\"\"");
        }

        /// <summary>
        /// Builds a lobby SQL filter on room keys and asks for a random room in fill mode. With no
        /// unplayable expansions, no hero and no periodical the filter is: (C2 IS NULL OR C2 = 0)
        /// AND (C6 IS NULL OR C6 NOT LIKE "%k%") AND (C7 IS NULL OR C7 &gt; 0), where k is the
        /// local kick string.
        /// </summary>
        public static bool JoinRandomRoom(string heroIdentifier = null, Periodical periodical = null)
        {
            Debug.Log("JoinRandomRoom: " + heroIdentifier + " " + periodical);
            IEnumerable<string> undesiredExpansions = DLCHelper.AllUnplayableExpansionIdentifiers;
            // C2 is the key that HasGameStarted reads, so only rooms where it is absent or zero
            // qualify.
            string sql = string.Format("({0} IS NULL OR {0} = 0)", "C2");
            if (undesiredExpansions.Count() > 0)
            {
                // When some expansions are unplayable here, rooms must have C9 equal to 1, and
                // their C0 value must mention none of those expansions.
                string needsOps = string.Format("({0} IS NOT NULL AND {0} = 1)", "C9");
                // Each unplayable expansion adds its own NOT LIKE clause on C0, and all of them
                // are joined with AND; e.g. two expansions give two clauses.
                IEnumerable<string> expansionsNotUndesired = undesiredExpansions.Select(i => string.Format("({0} IS NULL OR {0} NOT LIKE \"%{1}%\")", "C0", EscapeSqlValue(i)));
                sql += " AND " + needsOps + " AND " + expansionsNotUndesired.ToRecursiveString(" AND ");
            }
            if (heroIdentifier != null)
            {
                // With a quick-play hero, rooms whose C1 already contains that hero are excluded,
                // and C0 must contain the hero's expansion when the deck has one.
                string notSameHero = string.Format("({0} IS NULL OR {0} NOT LIKE \"%{1}%\")", "C1", EscapeSqlValue(heroIdentifier));
                DeckDefinition def = DeckDefinitionCache.GetDeckDefinition(heroIdentifier);
                if (def.ExpansionIdentifier != null)
                {
                    notSameHero += string.Format(" AND ({0} LIKE \"%{1}%\")", "C0", EscapeSqlValue(def.ExpansionIdentifier));
                }

                // C8 is the key IsFixedScenario checks, so quick play with a hero only matches
                // rooms that are not fixed scenarios.
                notSameHero += string.Format(" AND ({0} IS NULL)", "C8");
                sql += " AND " + notSameHero;
            }

            // The kick string holds only the service and the service ID, so a kick recorded in C6
            // keeps the account out on any device and under any display name.
            string kickCheckStr = GetKickCheckString(PlayerName);
            sql += string.Format(" AND ({0} IS NULL OR {0} NOT LIKE \"%{1}%\")", "C6", EscapeSqlValue(kickCheckStr));
            sql += string.Format(" AND ({0} IS NULL OR {0} > 0)", "C7");

            if (periodical != null)
            {
                // With a periodical, C8 must match its ObjectId; the pattern adds no % wildcards
                // around it.
                sql += string.Format(" AND ({0} LIKE \"{1}\")", "C8", EscapeSqlValue(periodical.ObjectId));
            }

            Debug.Log("SQL is " + sql);
            // Stored so that ChooseQuickPlayHero can claim this hero after the room is joined.
            _quickPlayHeroIdentifier = heroIdentifier;

            // Only the request is sent here; the result of matchmaking arrives later through the
            // client.
            return Instance.Client.JoinRandomRoom(null, 0, MatchmakingMode.FillRoom, SentinelsClient.DefaultLobby, sql, periodical);
        }

        public static bool JoinRoom(string name)
        {
            // Publishes the local playable expansions in "e" before joining by name, so the value
            // is already set when the player enters.
            SetPlayerCommaSeparatedProperty("e", DLCHelper.AllPlayableExpansionIdentifiers);
            return Instance.Client.OpJoinRoom(name);
        }
        
        public static bool CreateRoom(string name = null, Hashtable roomCustomProperties = null, byte? expectedMaxPlayers = null)
        {
            return Instance.Client.CreateRoom(name, roomCustomProperties, expectedMaxPlayers);
        }

        /// <summary>
        /// willReturnLater keeps this player inactive in the room and saves the room name and
        /// heroes for RegainControlOfLastHeroes; otherwise any saved room is forgotten.
        /// </summary>
        public static bool LeaveRoom(bool willReturnLater = false)
        {
            Debug.Log("LeaveRoom: " + willReturnLater);
            if (willReturnLater)
            {
                // This must run before ResetLocalPlayerProperties, because it reads the local "h"
                // property that the reset removes.
                SaveCurrentInfoForLastRoom();
            }
            else
            {
                ClearLastRoom();
            }

            ResetLocalPlayerProperties();
            return Instance.Client.OpLeaveRoom(willReturnLater);
        }

        /// <summary>
        /// Stored with PlayerPrefsX and saved at once, so the value survives a restart before the
        /// player rejoins.
        /// </summary>
        public static string LastRoomName
        {
            get
            {
                return PlayerPrefsX.GetString(GameConstants.MultiplayerLastRoomNameKey);
            }
            set
            {
                Debug.Log("Setting LastRoomName to " + value);
                PlayerPrefsX.SetString(GameConstants.MultiplayerLastRoomNameKey, value);
                PlayerPrefsX.Save();
            }
        }
        /// <summary>
        /// Comma-joined hero identifiers, written by SaveCurrentInfoForLastRoom and split again in
        /// RegainControlOfLastHeroes.
        /// </summary>
        public static string LastRoomHeroIdentifiers
        {
            get
            {
                return PlayerPrefsX.GetString(GameConstants.MultiplayerLastRoomHeroIdentifiersKey);
            }
            set
            {
                Debug.Log("Setting LastRoomHeroIdentifiers to " + value);
                PlayerPrefsX.SetString(GameConstants.MultiplayerLastRoomHeroIdentifiersKey, value);
                PlayerPrefsX.Save();
            }
        }

        /// <summary>
        /// Keeps only letters and digits, then lower-cases them, e.g. "My Room #1" becomes
        /// "myroom1". Input with no letters or digits gives an empty string, and a null input
        /// throws.
        /// </summary>
        public static string EncodeRoomName(string name)
        {
            var letterOrDigitChars = name.Where(char.IsLetterOrDigit).ToArray();
            var encodedName = new string(letterOrDigitChars);
            encodedName = encodedName.ToLower();

            return encodedName;
        }

        /// <summary>
        /// Stores RoomName together with the comma-joined heroes that the local player controls
        /// right now.
        /// </summary>
        public static void SaveCurrentInfoForLastRoom()
        {
            LastRoomName = RoomName;
            IEnumerable<string> heroes = GetHeroesControlledByPlayer();
            LastRoomHeroIdentifiers = heroes.ToRecursiveString(",");
        }

        /// <summary>
        /// Deletes both saved keys without calling PlayerPrefsX.Save, unlike the setters above.
        /// </summary>
        public static void ClearLastRoom()
        {
            Debug.Log("ClearLastRoom");
            PlayerPrefsX.DeleteKey(GameConstants.MultiplayerLastRoomNameKey);
            PlayerPrefsX.DeleteKey(GameConstants.MultiplayerLastRoomHeroIdentifiersKey);
        }

        /// <summary>
        /// In Photon custom properties, setting a key to null removes it. This call clears "r", "h"
        /// and "u", sets "a" to false and republishes the profile keys from PlayerPrefs.
        /// </summary>
        public static void ResetLocalPlayerProperties()
        {
            Debug.Log("ResetLocalPlayerProperties");
            Hashtable props = new Hashtable();
            props["r"] = null;
            props["h"] = null;
            props["u"] = null;
            props["c"] = PlayerPrefsX.GetString(GameConstants.MultiplayerProfileColorKey);
            props["i"] = PlayerPrefsX.GetString(GameConstants.MultiplayerProfileImageKey);
            // Comma-joined, the same format that GetPlayerCommaSeparatedProperty splits back
            // apart.
            props["e"] = DLCHelper.AllPlayableExpansionIdentifiers.ToRecursiveString(",");
            props["a"] = false;
            props["ia"] = PlayerPrefsX.GetBool("Base_MultiplayerInfection");
            Instance.Client.LocalPlayer.SetCustomProperties(props);
        }

        /// <summary>
        /// Same profile keys as ResetLocalPlayerProperties, but it leaves "r", "h", "u" and "a"
        /// alone, so it can run inside a room without dropping heroes or AFK state.
        /// </summary>
        public static void SetPlayerProfileProperties()
        {
            Hashtable props = new Hashtable();
            props["c"] = PlayerPrefsX.GetString(GameConstants.MultiplayerProfileColorKey);
            props["i"] = PlayerPrefsX.GetString(GameConstants.MultiplayerProfileImageKey);
            props["e"] = DLCHelper.AllPlayableExpansionIdentifiers.ToRecursiveString(",");
            props["ia"] = PlayerPrefsX.GetBool("Base_MultiplayerInfection");
            Instance.Client.LocalPlayer.SetCustomProperties(props);
        }

        public static void UpdatePlayerName()
        {
            // Recomputes the encoded nickname from PlayerName, which is null while HasPlayerName
            // is false.
            Instance.Client.NickName = PlayerName;
        }

        /// <summary>
        /// A non-master call is logged but still applied; with no current room, only an error is
        /// logged.
        /// </summary>
        public static void SetRoomProperties(Hashtable props)
        {
            if (!IsRoomMaster)
            {
                Debug.LogWarning("WARNING: SetRoomProperties called by non-master!");
            }
            if (Instance.Client.CurrentRoom != null)
            {
                Instance.Client.CurrentRoom.SetCustomProperties(props);
            }
            else
            {
                Debug.LogError("ERROR: SetRoomProperties called with a null current room!");
            }
        }

        public static void SetRoomProperty(string key, object value)
        {
            Debug.Log("SetRoomProperty: " + key + " = " + value);
            if (!IsRoomMaster)
            {
                Debug.LogWarning("WARNING: SetRoomProperty called by non-master! Key = " + key);
            }
            // Wraps one key and value in a table; a non-master caller is warned both here and
            // again in SetRoomProperties.
            SetRoomProperties(new Hashtable { { key, value } });
        }

        /// <summary>
        /// Reads from the given RoomInfo, or from the current room by default. Returns default(T)
        /// when there is no room, no key, or a value of another type; e.g. asking for bool where an
        /// int is stored gives false.
        /// </summary>
        public static T GetRoomProperty<T>(string key, RoomInfo roomInfo = null)
        {
            T val = default(T);
            if (roomInfo == null)
            {
                roomInfo = Instance.Client.CurrentRoom;
            }
            if (roomInfo != null)
            {
                Hashtable table = roomInfo.CustomProperties;

                if (table.ContainsKey(key))
                {
                    object rawValue = table[key];
                    if (rawValue is T)
                    {
                        val = (T)rawValue;
                    }
                }
            }
            else
            {
                Debug.LogWarning("Room info is null!");
            }

            return val;
        }

        /// <summary>
        /// Splits on commas without trimming, e.g. "a,b" gives [a, b]; null or empty gives an empty
        /// array.
        /// </summary>
        public static IEnumerable<string> GetRoomCommaSeparatedProperty(string key, RoomInfo roomInfo = null)
        {
            string identifiers = GetRoomProperty<string>(key, roomInfo);
            if (!string.IsNullOrEmpty(identifiers))
            {
                return identifiers.Split(',');
            }
            else
            {
                return new string[] { };
            }
        }

        public static void SetRoomCommaSeparatedProperty(string key, IEnumerable<string> values)
        {
            if (!IsRoomMaster)
            {
                Debug.LogWarning("WARNING: SetRoomCommaSeparatedProperty called by non-master! Key = " + key);
            }
            // An empty sequence is stored as an empty string, which GetRoomCommaSeparatedProperty
            // turns back into an empty array rather than one empty element.
            string storedValue = string.Empty;
            if (values.Count() > 0)
            {
                storedValue = values.ToRecursiveString(",");
            }
            SetRoomProperty(key, storedValue);
        }

        /// <summary>
        /// A missing or empty value yields a new empty dictionary, so callers can add and remove
        /// entries without checking for null.
        /// </summary>
        public static Dictionary<string, object> GetRoomSimpleJSONProperty(string key, RoomInfo roomInfo = null)
        {
            string data = GetRoomProperty<string>(key, roomInfo);
            if (!string.IsNullOrEmpty(data))
            {
                return data.hashtableFromJson();
            }
            else
            {
                return new Dictionary<string, object>();
            }
        }

        public static void SetRoomSimpleJSONProperty(string key, Dictionary<string, object> dict)
        {
            if (!IsRoomMaster)
            {
                Debug.LogWarning("WARNING: SetRoomSimpleJSONProperty called by non-master! Key = " + key);
            }

            // An empty dictionary is stored as an empty string instead of JSON, which matches the
            // empty check in GetRoomSimpleJSONProperty.
            string storedValue = string.Empty;
            if (dict.Count() > 0)
            {
                storedValue = dict.toJson();
            }
            SetRoomProperty(key, storedValue);
        }

        public static void SetPlayerProperties(Hashtable props, Player player = null)
        {
            // A null player means the local player; the player helpers below keep the same
            // default.
            if (player == null)
            {
                player = Instance.Client.LocalPlayer;
            }
            player.SetCustomProperties(props);
        }

        public static void SetPlayerProperty(string key, object value, Player player = null)
        {
            Debug.Log("SetPlayerProperty: " + key + " = " + value);
            SetPlayerProperties(new Hashtable { { key, value } }, player);
        }

        public static T GetPlayerProperty<T>(string key, Player player = null)
        {
            if (player == null)
            {
                player = Instance.Client.LocalPlayer;
            }
            return player.GetCustomProperty<T>(key);
        }

        public static IEnumerable<string> GetPlayerCommaSeparatedProperty(string key, Player player = null)
        {
            if (player == null)
            {
                player = Instance.Client.LocalPlayer;
            }
            return player.GetCommaSeparatedProperty(key);
        }

        /// <summary>
        /// Returns the exact string that was written, which is empty for an empty sequence.
        /// </summary>
        public static string SetPlayerCommaSeparatedProperty(string key, IEnumerable<string> values, Player player = null)
        {
            string storedValue = string.Empty;
            if (values.Count() > 0)
            {
                storedValue = values.ToRecursiveString(",");
            }
            SetPlayerProperty(key, storedValue, player);
            return storedValue;
        }

        // ----------------------------------------------------
        // Start wrappers around MultiplayerManager.Client
        // ----------------------------------------------------

        public static RoomInfo GetRoomInfo(string name)
        {
            RoomInfo result = null;
            // Looks the name up in the lobby's room list; null when not connected or when the room
            // is not listed.
            if (IsConnected && Instance.Client.RoomInfoList.ContainsKey(name))
            {
                result = Instance.Client.RoomInfoList[name];
            }
            return result;
        }

        /// <summary>
        /// Requires the client to be connected and ready, a stricter test than the
        /// Client.IsConnected check in Connect.
        /// </summary>
        public static bool IsConnected
        {
            get
            {
                return Initialized && Instance.Client != null && Instance.Client.IsConnectedAndReady;
            }
        }

        public static bool IsLocalPlayerReady
        {
            get
            {
                // Reads local key "r", which ResetLocalPlayerProperties removes each time a room
                // is joined.
                return GetPlayerProperty<bool>("r");
            }
        }

        public static bool HasGameStarted
        {
            get
            {
                // Reads room key "C2"; JoinRandomRoom's filter requires that same key to be null
                // or 0.
                return GetRoomProperty<bool>("C2");
            }
        }

        public static string RoomName
        {
            get
            {
                if (Initialized && Instance.Client != null && Instance.Client.CurrentRoom != null)
                {
                    return Instance.Client.CurrentRoom.Name;
                }
                return null;
            }
        }

        public static Player RoomMaster
        {
            get
            {
                if (Initialized && Instance.Client != null && Instance.Client.CurrentRoom != null)
                {
                    // Looks up the room's player dictionary using MasterClientId as the key.
                    return Instance.Client.CurrentRoom.Players[Instance.Client.CurrentRoom.MasterClientId];
                }
                return null;
            }
        }

        public static bool IsInRoom
        {
            get
            {
                return Initialized && Instance.Client != null && Instance.Client.CurrentRoom != null;
            }
        }

        public static bool IsRoomMaster
        {
            get
            {
                return IsInRoom && Instance.Client.LocalPlayer.IsMasterClient;
            }
        }


        public static bool IsFixedScenario
        {
            get
            {
                // True when room key "C8" holds any string; HandleOnRequestStartControllingHero
                // passes that value to ScenarioManager.GetPeriodicalByID.
                return Initialized && IsInRoom && GetRoomProperty<string>("C8") != null;
            }
        }

        /// <summary>
        /// Predicts a master handover so the request handlers can act before the master ID changes.
        /// The local player qualifies when the master is gone or inactive and either no other IDs
        /// remain or the local ID is the lowest of them. Example: master 1 inactive, players 2, 3
        /// and 5; local ID 2 gives true, local ID 3 gives false.
        /// </summary>
        public static bool WillBecomeRoomMaster
        {
            get
            {
                bool willBecomeMaster = false;

                // If the current master is either gone, or (still here, but) not active
                int masterID = Instance.Client.CurrentRoom.MasterClientId;

                // Reads CurrentRoom directly, so it expects to be in a room; inactive non-master
                // players still count in the ordering.
                if (!PlayersInCurrentRoom.ContainsKey(masterID) || PlayersInCurrentRoom[masterID].IsInactive)
                {
                    // Take every remaining player who is not the master, into account...
                    var minPlayerIDs = PlayersInCurrentRoom.Keys
                        .Where(i => i != masterID)
                        .OrderBy(i => i);

                    // If there aren't any (you're the only one in the room) you're the new master
                    if (minPlayerIDs.Count() == 0 || minPlayerIDs.First() == LocalPlayerID)
                    {
                        willBecomeMaster = true;
                    }
                }

                return willBecomeMaster;
            }
        }

        public static bool HasPlayerName
        {
            get
            {
                bool hasPlayerName = false;
                // Requires an authenticated social user with both an ID and a user name.
                hasPlayerName = Social.localUser != null && Social.localUser.authenticated && !string.IsNullOrEmpty(Social.localUser.id) && !string.IsNullOrEmpty(Social.localUser.userName);
                return hasPlayerName;
            }
        }

        // This needs to be unique
        public static string PlayerName
        {
            get
            {
                // Builds "g" + sep + social ID + sep + hashed device ID + sep + user name, where
                // sep is the character with code 31.
                if (HasPlayerName)
                {
                    string service = NO_SERVICE_ID;
                    string servicePlayerId = null;
                    string deviceIdentifier = null;
                    string displayName = null;

                    // The device ID comes from Android Java interop calls.
                    deviceIdentifier = GenerateAndroidDeviceUniqueIdentifier();
                    service = GOOGLE_PLAY_GAME_SERVICES_SERVICE_ID;
                    servicePlayerId = Social.localUser.id;
                    displayName = Social.localUser.userName;

                    string finalPlayerName = BuildPlayerName(service, servicePlayerId, deviceIdentifier, displayName);

                    return finalPlayerName;
                }
                return null;
            }
        }

        /// <summary>
        /// Hashes the input with MD5 and writes the 16 digest bytes as 32 lowercase hex characters;
        /// an empty input returns an empty string instead.
        /// </summary>
        private static string GetMd5Hash(string input)
        {
            if (input == string.Empty)
                return string.Empty;

            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            byte[] inputBytes = System.Text.Encoding.Default.GetBytes(input);
            byte[] hashBytes = md5.ComputeHash(inputBytes);

            // Convert the byte array to hexadecimal string
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hashBytes.Length; i++)
            {
                // "x2" pads each byte to two hex digits, e.g. 0x0a becomes "0a".
                sb.Append(hashBytes[i].ToString("x2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Reads the Android secure-settings ID through JNI. If that is null or empty, it falls
        /// back to the wlan0 hardware address with colons removed. Whichever value it gets is
        /// MD5-hashed into 32 hex characters.
        /// </summary>
        private static string GenerateAndroidDeviceUniqueIdentifier()
        {
            string deviceId = string.Empty;

            // Gets the current activity's content resolver, which Settings.Secure.getString needs.
            AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = up.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaClass secure = new AndroidJavaClass("android.provider.Settings$Secure");
            string ANDROID_ID = secure.GetStatic<string>("ANDROID_ID");
            AndroidJavaObject contentResolver = currentActivity.Call<AndroidJavaObject>("getContentResolver");
            deviceId = secure.CallStatic<string>("getString", contentResolver, ANDROID_ID);

            Debug.Log("ANDROID_ID: " + deviceId);

            // Turns null into an empty string so the single check below covers both cases.
            if (deviceId == null || deviceId == string.Empty)
                deviceId = string.Empty;
            if (deviceId == string.Empty)
            {
                string fallBackString = "00000000000000000000000000000000";
                // If the read fails, the exception is swallowed and the fixed fallback string
                // stays in place.
                try
                {
                    StreamReader sr = new StreamReader("/sys/class/net/wlan0/address");
                    fallBackString = sr.ReadLine();
                    sr.Close();
                }
                catch (System.Exception)
                {
                }

                // Removing the colons leaves only the hex digits of the address before hashing.
                deviceId = fallBackString.Replace(":", string.Empty);
                Debug.Log("Using MAC: " + deviceId);
            }

            // Make privacy-safe and user-friendly
            {
                deviceId = GetMd5Hash(deviceId);
            }
            return deviceId;
        }

        /// <summary>
        /// No part may contain the separator character, or SplitPlayerName will not get exactly
        /// four fields back.
        /// </summary>
        private static string BuildPlayerName(string service, string servicePlayerID, string deviceIdentifier, string displayName)
        {
            // The parts are joined with PLAYER_NAME_SPLIT_CHAR
            string splitter = char.ConvertFromUtf32(PLAYER_NAME_SPLIT_CHAR);
            string newPlayerName = service + splitter + servicePlayerID + splitter + deviceIdentifier + splitter + displayName;
            return newPlayerName;
        }

        // As outputs:
        // $serviceName = Non-identifiable string to explain which online multiplayer service is
        // $servicePlayerID = The online service's ID for the account
        // $deviceIdentifier = The hashed device identifier
        // $displayName = The online service's display name, used in lobbies and chat
        // Returns:
        // [$serviceName, $servicePlayerID, $deviceIdentifier, $displayName]
        private static string[] SplitPlayerName(string playerName, out string service, out string servicePlayerID, out string deviceIdentifier, out string displayName)
        {
            service = null;
            servicePlayerID = null;
            displayName = null;
            deviceIdentifier = null;

            // A null name logs an error and returns null, with every output left null.
            if (playerName == null)
            {
                Debug.LogError("Null playerName!");
                return null;
            }

            if (PLAYER_NAME_SPLIT_ARRAY == null)
            {
                PLAYER_NAME_SPLIT_ARRAY = new string[] { char.ConvertFromUtf32(PLAYER_NAME_SPLIT_CHAR) };
            }

            string[] splitString = playerName.Split(PLAYER_NAME_SPLIT_ARRAY, System.StringSplitOptions.None);
            // Only exactly four fields fill the outputs. Any other count leaves them null but
            // still returns the split array; e.g. a name with no separator returns a one-element
            // array.
            if (splitString.Length == 4)
            {
                service = splitString[0];
                servicePlayerID = splitString[1];
                deviceIdentifier = splitString[2];
                displayName = splitString[3];
            }
            else
            {
                Debug.LogError("Invalid player name: " + playerName);
            }

            return splitString;
        }

        // Used for text chat
        public static string GetPlayerDisplayName(string playerName)
        {
            // Returns the fourth field, or null for a null or malformed name.
            string service = null;
            string serviceId = null;
            string deviceId = null;
            string displayName = null;
            SplitPlayerName(playerName, out service, out serviceId, out deviceId, out displayName);

            return displayName;
        }

        /// <summary>
        /// Returns the second field, the account ID on the service, or null for a malformed name.
        /// </summary>
        public static string GetPlayerServiceID(string playerName)
        {
            string service = null;
            string serviceId = null;
            string deviceId = null;
            string displayName = null;
            SplitPlayerName(playerName, out service, out serviceId, out deviceId, out displayName);

            return serviceId;
        }

        /// <summary>
        /// Keeps the service and service ID plus a trailing separator, e.g. g sep 42 sep ab sep Ann
        /// gives g sep 42 sep. The trailing separator stops ID 42 from matching a C6 entry for ID
        /// 421. A null or malformed name gives just two separators.
        /// </summary>
        public static string GetKickCheckString(string playerName)
        {
            string service = null;
            string serviceId = null;
            string deviceId = null;
            string displayName = null;
            SplitPlayerName(playerName, out service, out serviceId, out deviceId, out displayName);

            string splitter = char.ConvertFromUtf32(PLAYER_NAME_SPLIT_CHAR);
            string kickIdentifier = service + splitter + serviceId + splitter;

            return kickIdentifier;
        }

        /// <summary>
        /// Raises the local player's answer as an event, and unilateral answers take precedence
        /// over votes. Unilateral answers go to the master only with code 0. Votes go to all
        /// players, sender included, with code 1. Other answers use code 0 with default receivers,
        /// which the log calls everyone else. Returns false outside a room.
        /// </summary>
        public static bool SendDecisionAnswer(string decisionIdentifier, bool isVote, int? answerIndex, bool autoDecided, bool skipped, bool isUnilateral, bool isUnilateralForAnotherPlayer)
        {
            if (IsInRoom)
            {
                RemoteDecisionAnswer answer = new RemoteDecisionAnswer(decisionIdentifier, answerIndex, autoDecided, skipped, Instance.Client.LocalPlayer.ID, isUnilateral, isUnilateralForAnotherPlayer); 
                byte eventCode = 0;
                
                RaiseEventOptions options = null;
                string description = "Sending decision answer to everyone else: ";
                if (isUnilateral)
                {
                    options = new RaiseEventOptions { Receivers = ExitGames.Client.Photon.LoadBalancing.ReceiverGroup.MasterClient };
                    description = "Sending unilateral decision answer to master only: ";
                }
                else if (isVote)
                {
                    eventCode = 1;
                    options = new RaiseEventOptions { Receivers = ExitGames.Client.Photon.LoadBalancing.ReceiverGroup.All };
                    description = "Sending vote decision answer to everyone including me: ";
                }
                Debug.Log(description + answer);
                // The true argument sends the event reliably.
                return Instance.Client.OpRaiseEvent(eventCode, answer.ToHashtable(), true, options);
            }
            else
            {
                Debug.LogWarning("Not in room!");
            }
            return false;
        }

        /// <summary>
        /// Master-only broadcast of a settled answer with code 12, added to the room cache so that
        /// players who join later also receive it. onlyToPlayerID narrows delivery to that one
        /// other player, and the event is still cached.
        /// </summary>
        public static bool SendFinalDecisionAnswer(RemoteDecisionAnswer answer, int? onlyToPlayerID = null)
        {
            if (IsInRoom)
            {
                if (IsRoomMaster)
                {
                    Debug.Log("SendFinalDecisionAnswer: " + answer);
                    RaiseEventOptions options = new RaiseEventOptions { Receivers = ExitGames.Client.Photon.LoadBalancing.ReceiverGroup.All, CachingOption = ExitGames.Client.Photon.LoadBalancing.EventCaching.AddToRoomCache };

                    if (onlyToPlayerID != null)
                    {
                        options.Receivers = ExitGames.Client.Photon.LoadBalancing.ReceiverGroup.Others;
                        options.TargetActors = new int[] { onlyToPlayerID.Value };
                    }

                    bool result = Instance.Client.OpRaiseEvent(12, answer.ToHashtable(), true, options);
                    Debug.Log("Result: " + result);
                    return result;
                }
                else
                {
                    Debug.LogWarning("Not the room master!");
                }
            }
            else
            {
                Debug.LogWarning("Not in room!");
            }

            return false;
        }

        public static bool ClearFinalDecisionAnswerQueue()
        {
            if (IsInRoom)
            {
                if (IsRoomMaster)
                {
                    // Asks the server to drop cached code-12 events, so players joining later no
                    // longer receive earlier final answers; only the master does this.
                    RaiseEventOptions options = new RaiseEventOptions { CachingOption = ExitGames.Client.Photon.LoadBalancing.EventCaching.RemoveFromRoomCache };
                    Debug.Log("ClearFinalDecisionAnswerQueue");
                    return Instance.Client.OpRaiseEvent(12, null, true, options);
                }
                else
                {
                    Debug.LogWarning("Not the room master!");
                }
            }
            else
            {
                Debug.LogWarning("Not in room!");
            }
            return false;
        }

        public static TextChatMessage SendTextChatMessage(string message)
        {
            // Hands the message to TextChatManager; outside a room it logs and returns null.
            if (IsInRoom)
            {
                return Instance.TextChatManager.SendTextChatMessage(message);
            }
            else
            {
                Debug.LogWarning("Not in room!");
            }
            return null;
        }

        // ----------------------------------------------- UNDO

        public static bool SendUndo(string key, bool isVote = true)
        {
            // Vote undos use code 2 and reach all players, sender included; non-vote undos use
            // code 3 with default receivers.
            if (IsInRoom)
            {
                Debug.Log("Sending undo: " + key + " isVote: " + isVote);
                RemoteUndo undo = new RemoteUndo(key, Instance.Client.LocalPlayer.ID);
                byte eventCode = 3;
                RaiseEventOptions options = null;
                if (isVote)
                {
                    eventCode = 2;
                    options = new RaiseEventOptions { Receivers = ExitGames.Client.Photon.LoadBalancing.ReceiverGroup.All };
                }
                return Instance.Client.OpRaiseEvent(eventCode, undo.ToHashtable(), true, options);
            }
            else
            {
                Debug.LogWarning("Not in room!");
            }
            return false;
        }

        /// <summary>
        /// Hashes the game's state string as UTF-8 with MD5 in lowercase hex, so identical states
        /// give identical 32-character strings on every client. RecordUndoHash stores these values
        /// per key, and CheckUndoHash compares them.
        /// </summary>
        public static string ComputeUndoHash(Game game, string key)
        {
            MD5 md5 = MD5.Create();

            string gameString = game.ToStateString();

            byte[] hashBytes = md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(gameString));

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hashBytes.Length; i++)
            {
                sb.Append(hashBytes[i].ToString("x2").ToLower());
            }
            string md5Hash = sb.ToString();
            return md5Hash;
        }

        /// <summary>
        /// Scans the "u" tables of remote players for the key and returns the first player whose
        /// stored hash differs. A player with no table, or no entry for that key, never counts as
        /// different.
        /// </summary>
        private static Player FindPlayerWithDifferentHash(string key, string hash)
        {
            foreach (Player player in Instance.Client.CurrentRoom.Players.Values.Where(p => !p.IsLocal))
            {
                Hashtable otherPlayerHashTable = GetPlayerProperty<Hashtable>("u", player);
                // string.Equals(object) is true only for a string with the same characters, so a
                // stored value that is not a string counts as different.
                if (otherPlayerHashTable != null && otherPlayerHashTable.ContainsKey(key) && !hash.Equals(otherPlayerHashTable[key]))
                {
                    Debug.LogWarning("Hash mismatch: we have " + hash + " but " + player.NickName + " has " + otherPlayerHashTable[key]);
                    return player;
                }
            }
            return null;
        }

        /// <summary>
        /// True when no remote player has recorded a different hash for the key, including when
        /// nobody else has recorded it yet; false outside a room.
        /// </summary>
        public static bool CheckUndoHash(string key, string hash)
        {
            if (IsInRoom)
            {
                Debug.Log("Checking undo hash " + key + ": " + hash);

                Player playerWithDifferentHash = FindPlayerWithDifferentHash(key, hash);
                return playerWithDifferentHash == null;
                
            }
            else
            {
                Debug.LogWarning("Not in room!");
            }
            return false;
        }

        /// <summary>
        /// Adds or overwrites one key in the local "u" table and republishes it, so that
        /// FindPlayerWithDifferentHash on other clients can compare against it.
        /// </summary>
        public static void RecordUndoHash(string key, string hash)
        {
            if (IsInRoom)
            {
                Debug.Log("Recording undo hash " + key + ": " + hash);
                Hashtable undoHashTable = GetPlayerProperty<Hashtable>("u");
                if (undoHashTable == null)
                {
                    undoHashTable = new Hashtable();
                }
                undoHashTable[key] = hash;
                // The whole table is written back as one property value, so every call resends all
                // the recorded keys.
                SetPlayerProperty("u", undoHashTable);
            }
            else
            {
                Debug.LogWarning("Not in room!");
            }
        }

        /// <summary>
        /// Republishes the table even when the key was not there, which creates an empty table if
        /// none existed.
        /// </summary>
        public static void RemoveUndoHash(string key)
        {
            if (IsInRoom)
            {
                Debug.Log("Removing undo hash for " + key);
                Hashtable undoHashTable = GetPlayerProperty<Hashtable>("u");
                if (undoHashTable == null)
                {
                    undoHashTable = new Hashtable();
                }
                if (undoHashTable.ContainsKey(key))
                {
                    undoHashTable.Remove(key);
                }
                SetPlayerProperty("u", undoHashTable);
            }
            else
            {
                Debug.LogWarning("Not in room!");
            }
        }

        /// <summary>
        /// Removes many keys with a single property write instead of one write per key.
        /// </summary>
        public static void RemoveUndoHashes(IEnumerable<string> keys)
        {
            if (IsInRoom)
            {
                Debug.Log("Removing undo hashes for " + keys.ToRecursiveString(", "));
                Hashtable undoHashTable = GetPlayerProperty<Hashtable>("u");
                if (undoHashTable == null)
                {
                    undoHashTable = new Hashtable();
                }
                foreach (string key in keys)
                {
                    if (undoHashTable.ContainsKey(key))
                    {
                        undoHashTable.Remove(key);
                    }
                }
                SetPlayerProperty("u", undoHashTable);
            }
            else
            {
                Debug.LogWarning("Not in room!");
            }
        }

        // ----------------------------------------------- SYNC GAME

        public static bool RequestSync(string key, string badHash)
        {
            // Sends the key with code 4 to the first remote player whose recorded hash differs
            // from badHash; returns false when no such player is found or outside a room.
            if (IsInRoom)
            {
                Debug.Log("Requesting sync for " + key + ": " + badHash);
                Player playerWithDifferentHash = FindPlayerWithDifferentHash(key, badHash);
                if (playerWithDifferentHash != null)
                {
                    RaiseEventOptions options = new RaiseEventOptions();
                    options.TargetActors = new int[] { playerWithDifferentHash.ID };
                    return Instance.Client.OpRaiseEvent(4, key, true, options);
                }
                else
                {
                    Debug.LogWarning("Different hash no longer found??");
                }
            }
            else
            {
                Debug.LogWarning("Not in room!");
            }
            return false;
        }

        public static bool SendSyncResponse(string key, int playerID, byte[] bytes)
        {
            if (IsInRoom)
            {
                // Replies to one player with code 5, carrying the key in "k", the supplied bytes
                // in "b" and every completed remote decision answer from DecisionManager in "d".
                RaiseEventOptions options = new RaiseEventOptions();
                options.TargetActors = new int[] { playerID };

                Hashtable eventDictionary = new Hashtable();
                eventDictionary["k"] = key;
                eventDictionary["b"] = bytes;
                Hashtable[] answers = Instance.DecisionManager.CompletedRemoteDecisionAnswers.Select(a => a.ToHashtable()).ToArray();
                eventDictionary["d"] = answers;

                return Instance.Client.OpRaiseEvent(5, eventDictionary, true, options);
            }
            else
            {
                Debug.LogWarning("Not in room!");
            }
            return false;
        }

        public static void ChooseQuickPlayHero()
        {
            // Claims the hero remembered by JoinRandomRoom. Nothing is claimed when C1 already
            // lists the hero or an active player controls it, and the remembered value is cleared
            // either way, so each hero is tried only once.
            if (_quickPlayHeroIdentifier != null)
            {
                List<string> existingHeroIds = GetRoomCommaSeparatedProperty("C1").ToList();
                if (!existingHeroIds.Contains(_quickPlayHeroIdentifier) && MultiplayerManager.PlayerControllingHero(_quickPlayHeroIdentifier) == null)
                {
                    Debug.Log("Choosing quick play hero: " + _quickPlayHeroIdentifier);
                    IEnumerable<string> foilIdentifiers = FoilHelper.GetPreferredFoilIdentifiers(_quickPlayHeroIdentifier);
                    // A master adds the hero to C1 and writes its foils itself; a non-master
                    // relies on the start request below, whose master-side handler makes those
                    // room updates.
                    if (IsRoomMaster)
                    {
                        existingHeroIds.Add(_quickPlayHeroIdentifier);
                        SetRoomCommaSeparatedProperty("C1", existingHeroIds.Distinct());
                        UpdateRoomFoilIdentifiersForHero(_quickPlayHeroIdentifier, foilIdentifiers);
                    }
                    // A null player means the local player: the master assigns the hero directly,
                    // and anyone else raises a request event.
                    StartControllingHero(_quickPlayHeroIdentifier, null, null, false, foilIdentifiers);
                }
                else
                {
                    Debug.LogWarning("Quick play hero is already chosen, not choosing it.");
                }
                _quickPlayHeroIdentifier = null;
            }
        }

        // Master-only
        public static void StartControllingHero(string identifier, Dictionary<string, object> promoIdentifiers = null, Player player = null, bool isRegainRequest = false, IEnumerable<string> foilIdentifiers = null)
        {
            // The master, a client about to become master, or the developer setup writes the
            // target player's "h" list directly. A non-master with no target raises a request to
            // the master instead, with the hero in "h", foils in "f" and promos in "p".
            if (IsInRoom)
            {
                Debug.Log("StartControllingHero: " + identifier);
                if (IsRoomMaster || WillBecomeRoomMaster || Instance.UseDeveloperSetup)
                {
                    Player existing = MultiplayerManager.PlayerControllingHero(identifier);
                    // A hero has one controller, so a holder other than the given player object is
                    // stripped of it first.
                    if (existing != null && existing != player)
                    {
                        MultiplayerManager.StopControllingHero(identifier, existing);
                    }
                    
                    Debug.Log("Room master setting player property for " + player);
                    List<string> myHeroes = MultiplayerManager.GetPlayerCommaSeparatedProperty("h", player).ToList();
                    myHeroes.Add(identifier);
                    Debug.Log("Player heroes are now " + myHeroes.ToRecursiveString(", "));
                    // Distinct keeps "h" free of duplicates if the player already held the hero.
                    MultiplayerManager.SetPlayerCommaSeparatedProperty("h", myHeroes.Distinct(), player);
                    // Chat notifications about control are only sent once the game has started.
                    if (MultiplayerManager.HasGameStarted)
                    {
                        Instance.TextChatManager.SendControlHeroNotification(player, identifier);
                    }
                }
                else if (player == null) // No player subject: requesting start controlling by us
                {
                    Debug.Log("Requesting to start controlling hero: " + identifier);
                    RaiseEventOptions options = new RaiseEventOptions { Receivers = ExitGames.Client.Photon.LoadBalancing.ReceiverGroup.MasterClient };
                    Hashtable heroIdentifierTable = new Hashtable();
                    heroIdentifierTable["h"] = identifier;
                    if (foilIdentifiers != null)
                    {
                        heroIdentifierTable["f"] = foilIdentifiers.ToRecursiveString(",");
                    }
                    if (promoIdentifiers != null)
                    {
                        heroIdentifierTable["p"] = promoIdentifiers.toJson();
                    }

                    // Regain requests use code 11 and ordinary requests code 8, so the master can
                    // tell the two apart.
                    byte eventCode = isRegainRequest ? (byte)11 : (byte)8;
                    Instance.Client.OpRaiseEvent(eventCode, heroIdentifierTable, true, options);
                }
                else
                {
                    Debug.LogWarning("Non-master is asking to StartControllingHero on another player! " + identifier);
                }
            }
        }

        public static void RegainControlOfLastHeroes()
        {
            // After a rejoin, requests each saved hero that no active player controls, with the
            // regain flag set; heroes that someone holds are skipped here.
            if (IsInRoom)
            {
                string heroes = LastRoomHeroIdentifiers;
                Debug.Log("Attempting to regain control of: " + heroes);
                if (!string.IsNullOrEmpty(heroes))
                {
                    string [] heroFtw = heroes.Split(',');
                    foreach (string hero in heroFtw)
                    {
                        Player currentController = MultiplayerManager.PlayerControllingHero(hero);
                        Debug.Log("Player controlling " + hero + " is: " + currentController);
                        if (currentController == null)
                        {
                            Debug.Log("Regaining control of hero: " + hero);
                            MultiplayerManager.StartControllingHero(hero, null, null, true);
                        }
                    }
                }
            }
        }

        public static void StopControllingHero(string identifier, Player player = null)
        {
            if (IsInRoom)
            {
                Debug.Log("StopControllingHero: " + identifier);
                // The master or the player about to become master rewrites the player's "h" list
                // without the hero; unlike StartControllingHero, UseDeveloperSetup is not
                // consulted.
                if (IsRoomMaster || WillBecomeRoomMaster)
                {
                    IEnumerable<string> myHeroes = MultiplayerManager.GetPlayerCommaSeparatedProperty("h", player).Where(h => h != identifier);
                    MultiplayerManager.SetPlayerCommaSeparatedProperty("h", myHeroes.Distinct(), player);
                }
                else if (player == null) // No player subject: Requesting stop controlling by us
                {
                    RaiseEventOptions options = new RaiseEventOptions { Receivers = ExitGames.Client.Photon.LoadBalancing.ReceiverGroup.MasterClient };
                    Hashtable heroIdentifierTable = new Hashtable();
                    heroIdentifierTable["h"] = identifier;
                    // A non-master asking for itself sends code 9 to the master with the hero in
                    // "h".
                    Instance.Client.OpRaiseEvent(9, heroIdentifierTable, true, options);
                }
                else
                {
                    Debug.LogWarning("Non-master is asking to StopControllingHero on another player! " + identifier);
                }
            }
        }

        // Master Only
        private void HandleOnRequestStopControllingHero(int playerID, string heroIdentifier, Dictionary<string, object> promoIdentifiers, IEnumerable<string> foilIdentifiers)
        {
            // Acts only on the master or the player about to become master, and only before the
            // game starts. The hero must be in C1 and held by the requester; it is then removed
            // from C1, from the C5 promo map and finally from the player's "h" list.
            if ((IsRoomMaster || WillBecomeRoomMaster) && !HasGameStarted)
            {
                if (PlayersInCurrentRoom.ContainsKey(playerID))
                {
                    Player player = PlayersInCurrentRoom[playerID];

                    // Check hero is in room
                    List<string> heroes = GetRoomCommaSeparatedProperty("C1").ToList();
                    if (heroes.Contains(heroIdentifier) && MultiplayerManager.PlayerControllingHero(heroIdentifier) == player)
                    {
                        Debug.Log("Approving StartControllingHeroRequest from " + playerID + " for " + heroIdentifier);
                        heroes.Remove(heroIdentifier);
                        SetRoomCommaSeparatedProperty("C1", heroes.Distinct());
                
                        // In fixed-scenario rooms the C5 promo map is left as it is.
                        if (!MultiplayerManager.IsFixedScenario)
                        {
                            Dictionary<string, object> roomPromos = GetRoomSimpleJSONProperty("C5");
                            if (roomPromos.ContainsKey(heroIdentifier))
                            {
                                roomPromos.Remove(heroIdentifier);
                            }
                            SetRoomSimpleJSONProperty("C5", roomPromos);
                        }

                        MultiplayerManager.StopControllingHero(heroIdentifier, player);
                    }
                    else
                    {
                        Debug.LogWarning("Received HandleOnRequestStopControllingHero but the hero is not in the game, or that player is not controlling it.");
                    }
                }
                else
                {
                    Debug.LogWarning("Received HandleOnRequestStopControllingHero from playerID not in the room: " + playerID);
                }
            }
            else
            {
                Debug.LogWarning("Non-master received HandleOnRequestStopControllingHero!");
            }
        }

        // Master Only
        private void HandleOnRequestStartControllingHero(int playerID, string heroIdentifier, Dictionary<string, object> promoIdentifiers, IEnumerable<string> foilIdentifiers)
        {
            // Same master and not-started gate as the stop handler. The hero must be missing from
            // C1 and have no active controller; the master then adds it to C1, writes its promos
            // and foils into the room and assigns it to the requester.
            if ((IsRoomMaster || WillBecomeRoomMaster) && !HasGameStarted)
            {
                Debug.Log("Received StartControllingHeroRequest from " + playerID + " for " + heroIdentifier);
                if (PlayersInCurrentRoom.ContainsKey(playerID))
                {
                    Player player = PlayersInCurrentRoom[playerID];

                    List<string> heroes = GetRoomCommaSeparatedProperty("C1").ToList();
                    if (!heroes.Contains(heroIdentifier) && MultiplayerManager.PlayerControllingHero(heroIdentifier) == null)
                    {
                        Debug.Log("Approving StartControllingHeroRequest from " + playerID + " for " + heroIdentifier);
                        heroes.Add(heroIdentifier);
                        IEnumerable<string> allHeroesPlusNextOne = heroes.Distinct();

                        // For a fixed scenario, C1 is ordered by each hero's index in the
                        // scenario's hero list. The requester's promos are replaced by the
                        // scenario's variant for this hero, or dropped when it has none.
                        if (MultiplayerManager.IsFixedScenario)
                        {
                            string identifier = GetRoomProperty<string>("C8");
                            Periodical periodical = ScenarioManager.GetPeriodicalByID(identifier);
                            if (periodical != null)
                            {
                                allHeroesPlusNextOne = allHeroesPlusNextOne.OrderBy(i => periodical.Scenario.Heroes.IndexOf(i));

                                // Scenario variants
                                Dictionary<string, string> variants = periodical.Scenario.Variants;
                                if (variants.ContainsKey(heroIdentifier))
                                {
                                    promoIdentifiers = new Dictionary<string, object>();
                                    promoIdentifiers[heroIdentifier] = variants[heroIdentifier];
                                }
                                else
                                {
                                    promoIdentifiers = null;
                                }
                            }
                        }
                        SetRoomCommaSeparatedProperty("C1", allHeroesPlusNextOne);
                        // Passing null promos here only clears this hero's existing entries in C5.
                        UpdateRoomPromoIdentifiersForHero(heroIdentifier, promoIdentifiers);
                        UpdateRoomFoilIdentifiersForHero(heroIdentifier, foilIdentifiers);
                        MultiplayerManager.StartControllingHero(heroIdentifier, promoIdentifiers, player, false, foilIdentifiers);
                    }
                    else
                    {
                        Debug.LogWarning("Received HandleOnRequestStartControllingHero but the hero is already in the game, or someone else is controlling it.");
                    }
                }
                else
                {
                    Debug.LogWarning("Received HandleOnRequestStartControllingHero from playerID not in the room: " + playerID);
                }
            }
            else
            {
                Debug.LogWarning("Non-master received HandleOnRequestStartControllingHero!");
            }
        }

        private void HandleOnRequestRegainControlOfHero(int playerID, string heroIdentifier, Dictionary<string, object> promoIdentifiers, IEnumerable<string> foilIdentifiers)
        {
            // Unlike the start and stop handlers, this one does not check HasGameStarted. The hero
            // must already be in C1, and any current controller loses it to the requester.
            if (IsRoomMaster || WillBecomeRoomMaster)
            {
                if (PlayersInCurrentRoom.ContainsKey(playerID))
                {
                    Player player = PlayersInCurrentRoom[playerID];

                    List<string> heroes = GetRoomCommaSeparatedProperty("C1").ToList();
                    if (heroes.Contains(heroIdentifier))
                    {
                        Debug.Log("Approving RequestRegainControlOfHero from " + playerID + " for " + heroIdentifier);
                        // This is the difference compared to the non regain request.
                        // If someone else is controlling it, and they request a regain, they take it from them.
                        Player existing = MultiplayerManager.PlayerControllingHero(heroIdentifier);
                        if (existing != null)
                        {
                            Debug.Log("Taking control of " + heroIdentifier + " away from " + existing.ID);

                            MultiplayerManager.StopControllingHero(heroIdentifier, existing);
                        }

                        MultiplayerManager.StartControllingHero(heroIdentifier, promoIdentifiers, player, false, foilIdentifiers);
                    }
                    else
                    {
                        Debug.LogWarning("Received HandleOnRequestRegainControlOfHero but the hero is not in the game.");
                    }
                }
                else
                {
                    Debug.LogWarning("Received HandleOnRequestRegainControlOfHero from playerID not in the room: " + playerID);
                }
            }
            else
            {
                Debug.LogWarning("Non-master received HandleOnRequestRegainControlOfHero!");
            }
        }

        public static bool IsControllingHero(string identifier)
        {
            // Checks only the local player's "h" list; false outside a room.
            if (IsInRoom)
            {
                IEnumerable<string> myHeroes = MultiplayerManager.GetPlayerCommaSeparatedProperty("h");
                return myHeroes.Contains(identifier);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the first active player whose "h" list contains the hero, or null. Inactive
        /// players are skipped, so a hero held only by an inactive player reads as uncontrolled.
        /// </summary>
        public static Player PlayerControllingHero(string identifier)
        {
            Player result = null;
            if (IsInRoom)
            {
                foreach (Player player in Instance.Client.CurrentRoom.Players.Values)
                {
                    if (player.IsInactive)
                    {
                        continue;
                    }

                    IEnumerable<string> heroes = GetPlayerCommaSeparatedProperty("h", player);
                    if (heroes.Contains(identifier))
                    {
                        result = player;
                        break;
                    }
                }
            }
            return result;
        }

        public static IEnumerable<string> GetHeroesControlledByPlayer(int? playerID = null)
        {
            // A given ID is looked up with CurrentRoom.GetPlayer; otherwise the local player is
            // used. An inactive player gives an empty list, and outside a room or for an unknown
            // ID the result is null.
            if (IsInRoom)
            {
                Player player;
                if (playerID != null)
                {
                    player = Instance.Client.CurrentRoom.GetPlayer(playerID.Value);
                }
                else
                {
                    player = Instance.Client.LocalPlayer;
                }

                if (player != null)
                {
                    if (player.IsInactive)
                        return new string[] { };

                    return GetPlayerCommaSeparatedProperty("h", player);
                }
            }
            return null;
        }

        public static IEnumerable<string> GetOrphanedHeroes()
        {
            // Heroes listed in C1 with no active controller, including heroes whose holder is
            // inactive.
            IEnumerable<string> lobbyHeroIdentifiers = GetRoomCommaSeparatedProperty("C1");
            List<string> orphans = lobbyHeroIdentifiers.Where(h => PlayerControllingHero(h) == null).ToList();
            return orphans;
        }

        public static IEnumerable<Player> GetPlayersControllingAnyHeroes()
        {
            // Players with a non-empty hero list; inactive players drop out because their list
            // reads as empty. Null outside a room.
            if (IsInRoom)
            {
                return Instance.Client.CurrentRoom.Players.Values.Where(p => GetHeroesControlledByPlayer(p.ID).Count() > 0);
            }
            return null;
        }

        public static bool IsSpectating
        {
            get
            {
                // True in a room when the local player controls no hero.
                return IsInRoom && GetHeroesControlledByPlayer().Count() == 0;
            }
        }

        public static void KickPlayerFromRoom(Player player)
        {
            // Master only: adds the player's kick string to C6 unless it is already there, so
            // JoinRandomRoom filters this room out for that account later, then sends code 7 to
            // that player alone.
            if (IsRoomMaster)
            {
                string kickCheckStr = GetKickCheckString(player.NickName);
                IEnumerable<string> players = GetRoomCommaSeparatedProperty("C6");
                if (!players.Contains(kickCheckStr))
                {
                    var updated = players.ToList();
                    updated.Add(kickCheckStr);
                    SetRoomCommaSeparatedProperty("C6", updated);
                }
                RaiseEventOptions options = new RaiseEventOptions { TargetActors = new int[] { player.ID } };
                Instance.Client.OpRaiseEvent(7, null, true, options);
            }
            else
            {
                Debug.LogError("KickPlayerFromRoom called by non-master!");
            }
        }

        public static void MissingExpansionsLeaveRoom()
        {
            // Non-master only: forgets the saved room, resets the local properties, then raises
            // code 14 addressed to the local player's own ID.
            if (!IsRoomMaster)
            {
                Debug.Log("MissingExpansionsLeaveRoom");
                ClearLastRoom();
                ResetLocalPlayerProperties();
                RaiseEventOptions options = new RaiseEventOptions { TargetActors = new int[] { LocalPlayerID } };
                Instance.Client.OpRaiseEvent(14, null, true, options);
            }
            else
            {
                Debug.LogError("MissingExpansionsLeaveRoom called by master!");
            }
        }

        /// <summary>
        /// Sends code 10 to the master with the hero, the promos as JSON and the comma-joined
        /// foils; promos or foils that are null are left out of the table.
        /// </summary>
        public static void RequestUpdateHero(string heroIdentifier, Dictionary<string, object> promoIdentifiers, IEnumerable<string> foilIdentifiers)
        {
            Debug.Log("Requesting to update hero: " + heroIdentifier + " promos: " + promoIdentifiers.toJson() + " foil: " + foilIdentifiers.ToRecursiveString(", "));
            RaiseEventOptions options = new RaiseEventOptions();
            options.Receivers = ExitGames.Client.Photon.LoadBalancing.ReceiverGroup.MasterClient;
            Hashtable heroIdentifierTable = new Hashtable();
            heroIdentifierTable["h"] = heroIdentifier;
            if (promoIdentifiers != null)
            {
                heroIdentifierTable["p"] = promoIdentifiers.toJson();
            }
            if (foilIdentifiers != null)
            {
                heroIdentifierTable["f"] = foilIdentifiers.ToRecursiveString(",");
            }
            Instance.Client.OpRaiseEvent(10, heroIdentifierTable, true, options);
        }

        // Idempotent update of a hero's promos and foils, requested from the lobby
        private void HandleOnRequestUpdateHero(int playerID, string heroIdentifier, Dictionary<string, object> promoIdentifiers, IEnumerable<string> foilIdentifiers)
        {
            // Only the current master acts, and only before the game starts. The requester must be
            // the hero's active controller and the hero must be in C1; then the room's promo and
            // foil entries for that hero are replaced.
            if (IsRoomMaster && !HasGameStarted)
            {
                if (PlayersInCurrentRoom.ContainsKey(playerID))
                {
                    Player player = PlayersInCurrentRoom[playerID];
                    if (MultiplayerManager.PlayerControllingHero(heroIdentifier) == player)
                    {
                        IEnumerable<string> heroes = GetRoomCommaSeparatedProperty("C1");
                        if (heroes.Contains(heroIdentifier))
                        {
                            UpdateRoomPromoIdentifiersForHero(heroIdentifier, promoIdentifiers);
                            UpdateRoomFoilIdentifiersForHero(heroIdentifier, foilIdentifiers);
                        }
                        else
                        {
                            Debug.LogWarning("Received HandleOnRequestUpdateHero but the hero " + heroIdentifier + " is not in the game");
                        }
                    }
                    else
                    {
                        Debug.LogWarning("Received HandleOnRequestUpdateHero but the hero " + heroIdentifier + " is not controlled by player " + playerID);
                    }
                }
                else
                {
                    Debug.LogWarning("Received HandleOnRequestUpdateHero from playerID not in the room: " + playerID);
                }
            }
            else
            {
                Debug.LogWarning("Non-master received HandleOnRequestUpdateHero!");
            }
        }

        /// <summary>
        /// Replaces this hero's entries in the C5 promo map. It removes the hero key and the
        /// identifier of every possible variant card in its deck, then adds each requested pair
        /// with its value turned into a string. Example: C5 {h: p1, v: p2}, where v is a variant
        /// card of hero h, plus request {h: p3}, gives {h: p3}.
        /// </summary>
        private static void UpdateRoomPromoIdentifiersForHero(string heroIdentifier, Dictionary<string, object> promoIdentifiers)
        {
            Debug.Log("UpdateRoomPromoIdentifiersForHero: " + heroIdentifier + " to " + (promoIdentifiers == null ? "null" : promoIdentifiers.toJson()));
            Dictionary<string, object> roomPromos = GetRoomSimpleJSONProperty("C5");
            Debug.Log("Existing room promos are: " + roomPromos.toJson());
            IEnumerable<CardDefinition> oldCards = PromoHelper.GetAllPossibleVariantCardsInDeck(heroIdentifier);
            Debug.Log("Possible promos are: " + oldCards.Select(c => c.PromoIdentifier).ToRecursiveString(", "));
            if (roomPromos.ContainsKey(heroIdentifier))
            {
                roomPromos.Remove(heroIdentifier);
            }
            foreach (CardDefinition oldCard in oldCards)
            {
                if (roomPromos.ContainsKey(oldCard.Identifier))
                {
                    roomPromos.Remove(oldCard.Identifier);
                }
            }
            if (promoIdentifiers != null)
            {
                foreach (KeyValuePair<string, object> newIdAndPromo in promoIdentifiers)
                {
                    roomPromos[newIdAndPromo.Key] = newIdAndPromo.Value.ToString();
                }
            }
            Debug.Log("New room promos are: " + roomPromos.toJson());
            SetRoomSimpleJSONProperty("C5", roomPromos);
        }

        /// <summary>
        /// Only foil identifiers possible for this hero are toggled in room key "f", and other
        /// foils stay as they are. Example: possible {x, y}, room {x, z}, requested {y} removes x
        /// and adds y, giving {z, y}.
        /// </summary>
        private static void UpdateRoomFoilIdentifiersForHero(string heroIdentifier, IEnumerable<string> requestedFoils)
        {
            var foils = GetRoomCommaSeparatedProperty("f").ToList();
            var promos = FoilHelper.GetPossibleFoilIdentifiers(heroIdentifier);
            foreach (string promo in promos)
            {
                bool isRequested = requestedFoils.Contains(promo);
                bool isEnabled = foils.Contains(promo);
                if (isRequested && !isEnabled)
                {
                    foils.Add(promo);
                }
                else if (!isRequested && isEnabled)
                {
                    foils.Remove(promo);
                }
            }

            SetRoomCommaSeparatedProperty("f", foils);
        }

        public static bool IsClosedHandView(Card card, bool? overrideFlipped = null)
        {
            // An override of false forces the open view; true or null fall through to the normal
            // test.
            if (overrideFlipped != null && !(bool)overrideFlipped)
            {
                return false;
            }

            // Closed means: in a room, room key "oh" not true, the card is in a hand, the owning
            // hero is not controlled locally, and that hero is not AFK.
            return IsInRoom && !MultiplayerManager.GetRoomProperty<bool>("oh") && card.Location.IsHand && !MultiplayerManager.IsControllingHero(card.Location.OwnerTurnTaker.Identifier) && !MultiplayerManager.IsAfk(card.Location.OwnerTurnTaker.ToHero());
        }

        public static bool IsClosedHandView(TurnTaker turnTaker)
        {
            // Same test as the card overload, applied to a hero turn taker.
            return IsInRoom && !MultiplayerManager.GetRoomProperty<bool>("oh") && turnTaker.IsHero && !MultiplayerManager.IsControllingHero(turnTaker.Identifier) && !MultiplayerManager.IsAfk(turnTaker.ToHero());
        }

        /// <summary>
        /// Marking AFK is refused while a game view exists and room key "go" is true, but clearing
        /// AFK is always allowed. The property is written only when the value changes, so repeated
        /// calls send nothing.
        /// </summary>
        public static void SetAfk(bool afk, Player player = null)
        {
            bool canSetAfk = true;
            if (UIGameView.Instance != null)
            {
                bool gameOver = MultiplayerManager.GetRoomProperty<bool>("go");
                if (gameOver && afk)
                {
                    canSetAfk = false;
                }
            }
            if (canSetAfk)
            {
                bool currentlyAfk = GetPlayerProperty<bool>("a", player);
                if (currentlyAfk != afk)
                {
                    SetPlayerProperty("a", afk, player);
                    if (UIGameView.Instance != null)
                    {
                        UIGameView.Instance.UpdateVisibleDecisionPresentations();
                    }
                    if (afk)
                    {
                        // Only the local player's own change sends the AFK chat notification.
                        if (player == null || player == LocalPlayer)
                        {
                            Instance.TextChatManager.SendAFKNotification();
                        }
                    }
                }
            }
        }

        public static void ClearAfk()
        {
            // Clears the flag only when a game view exists, the client is in a room and the local
            // player is AFK.
            if (UIGameView.Instance != null && IsInRoom && IsAfk())
            {
                SetAfk(false);
            }
        }

        public static bool IsAfk(Player player = null)
        {
            return GetPlayerProperty<bool>("a", player);
        }

        public static bool IsAfk(int playerId)
        {
            // An unknown ID gives a null player, which GetPlayerProperty treats as the local
            // player.
            return IsAfk(GetPlayerById(playerId));
        }

        public static bool IsAfk(TurnTaker turnTaker)
        {
            // A hero is AFK when its active controller is; non-heroes and uncontrolled heroes are
            // not.
            if (turnTaker.IsHero)
            {
                Player controller = PlayerControllingHero(turnTaker.Identifier);
                return controller != null && IsAfk(controller);
            }
            return false;
        }

        public static bool IsAfk(TurnTakerController ttc)
        {
            if (ttc != null)
            {
                return IsAfk(ttc.TurnTaker);
            }
            return false;
        }

        public static IEnumerable<Player> GetAfkPlayers()
        {
            IEnumerable<Player> controllers = GetPlayersControllingAnyHeroes();
            // Filters GetPlayersControllingAnyHeroes through the Player overload of IsAfk.
            return controllers.Where(IsAfk);
        }

        private void HandleOnPlayerJoined(int playerID)
        {
            // Copies each joining player into PlayersEverInCurrentRoom, so GetPlayerById can still
            // resolve them after they leave.
            if (PlayersInCurrentRoom.ContainsKey(playerID))
            {
                PlayersEverInCurrentRoom[playerID] = PlayersInCurrentRoom[playerID];
            }
        }

        public static bool ShouldShowMessageToNonControllingHeroes(TurnTaker turntaker)
        {
            // True for a hero this client does not control, or whose controller is AFK; false for
            // non-heroes or outside a room.
            if (turntaker.IsHero && MultiplayerManager.IsInRoom)
            {
                return !MultiplayerManager.IsControllingHero(turntaker.Identifier) || MultiplayerManager.IsAfk(turntaker);
            }
            return false;
        }

        /// <summary>
        /// Shared by all instances; filled by HandleOnPlayerJoined and cleared in OnStateChanged on
        /// DisconnectingFromGameserver.
        /// </summary>
        public static Dictionary<int, Player> PlayersEverInCurrentRoom = new Dictionary<int, Player>();

        // ----------------------------------------------- End wrappers around MultiplayerManager.Client
    }
}
