/*
 * Wraps the Photon load-balancing client so the game's view layer can run multiplayer sessions. It
 * defines short string keys for room and player custom properties and byte codes for the game's
 * own events. Photon calls the two overridden handlers; they log, unpack Hashtable payloads into
 * objects such as RemoteDecisionAnswer, RemoteUndo and TextChatMessage, and raise typed C# events
 * for subscribers. JoinRandomRoom stores a quick-play periodical in a static field. The
 * JoinRandomGame response reads that field and clears it, and when no match is found it calls
 * CreateRoom with that periodical's settings. CreateRoom fills any room settings the caller left
 * out from saved player preferences.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.LoadBalancing;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Unibill.Impl;

namespace Handelabra.Sentinels.View
{
    /// <summary>
    /// Overrides only OnOperationResponse and OnEvent of the base client and adds JoinRandomRoom
    /// and CreateRoom, which wrap the base OpJoinRandomRoom and OpCreateRoom calls.
    /// </summary>
    public class SentinelsClient : LoadBalancingClient
    {
        #region Keys
        /// <summary>
        /// Some values repeat across groups: "a" and "c" are both room and player keys, and "h" and
        /// "f" also appear as keys inside request payloads. Each group is read from its own
        /// Hashtable, so a value must be unique only within its group.
        /// </summary>
        public const string RoomRandomSeedKey = "s"; // (int) Seed

        public const string RoomVillainIdentifiersKey = "C3"; // (string[])
        public const string RoomHeroIdentifiersKey = "C1"; // (string[])
        public const string RoomPromoIdentifiersKey = "C5"; // (HashTable)
        public const string RoomEnvironmentIdentifiersKey = "C4"; // (string[])
        public const string RoomIsAdvancedKey = "a"; // (bool)
        public const string RoomIsChallengeKey = "c"; // (bool)
        public const string RoomRequiredExpansionsKey = "C0"; // (string[])
        public const string RoomHasGameStartedKey = "C2"; // (bool)
        public const string RoomHasGameEndedKey = "go"; // (bool)
        /// <summary>
        /// The auto-play and table settings from here to RoomVotingStyleKey are filled by
        /// CreateRoom from PlayerPrefs when the caller does not supply them.
        /// </summary>
        public const string RoomAutoDrawKey = "ad";
        public const string RoomAutoGainHPOrderKey = "ag";
        public const string RoomAutoDiscardHandKey = "adh";
        public const string RoomAutoOptionalRedirectOrderKey = "aoro";
        public const string RoomAutoActivateNaturalistEffectsKey = "aane";
        public const string RoomOpenHandsKey = "oh";
        public const string RoomVotingStyleKey = "vs";
        /// <summary>
        /// Kicked players, public player count and periodical ID are among the keys CreateRoom
        /// exposes to the lobby.
        /// </summary>
        public const string RoomKickedPlayersKey = "C6"; // (string[])
        public const string RoomNumberOfPublicPlayersKey = "C7"; // (int)
        public const string RoomPeriodicalIDKey = "C8"; // (int) Quick play

        // List of commaseparated of identifiers; at least one per hero
        public const string RoomFoilIdentifiersKey = "f";
        // List of commaseparated of identifiers
        public const string RoomAdvancedIdentifiersKey = "ai"; 
        // List of commaseparated of identifiers
        public const string RoomChallengeIdentifiersKey = "ci";

        public const string RoomGameModeKey = "m";
        public const string RoomEnforceRequiredExpansionsKey = "C9"; // (bool)

        /// <summary>
        /// Player keys are per-player custom properties, separate from the room keys above even
        /// where the strings match.
        /// </summary>
        public const string PlayerIsReadyKey = "r"; // (bool)
        public const string PlayerHeroIdentifiersKey = "h"; // (string[])
        public const string PlayerUndoHashesKey = "u"; // (int[])
        public const string PlayerProfileColorKey = "c"; // (string)
        public const string PlayerProfileImageKey = "i"; // (string)
        public const string PlayerOwnedExpansionsKey = "e"; // (string[])
        public const string PlayerEndGameActionKey = "x"; // (bool)
        public const string PlayerAfkModeKey = "a"; // (int)
        public const string PlayerIsInfectedKey = "ia"; // (bool)

        /// <summary>
        /// Byte values describing what a player chose at game end.
        /// </summary>
        public const byte PlayerEndGameActionNewGame = 1;
        public const byte PlayerEndGameActionTryAgain = 2;

        /// <summary>
        /// Custom event codes 0 to 14 share one switch in OnEvent with Photon's built-in EventCode
        /// constants, so a new code equal to one of those would be a duplicate case label and would
        /// not compile.
        /// </summary>
        public const byte DecisionAnswerEventCode = 0;
        public const byte DecisionVoteEventCode = 1;
        public const byte UndoVoteEventCode = 2;
        public const byte UndoCommandEventCode = 3;
        public const byte SyncRequestEventCode = 4;
        public const byte SyncResponseEventCode = 5;
        public const byte TextChatMessageEventCode = 6;
        public const byte PlayerKickedEventCode = 7;
        public const byte RequestStartControllingHeroEventCode = 8;
        public const byte RequestStopControllingHeroEventCode = 9;
        public const byte RequestUpdateHeroEventCode = 10;
        public const byte RequestRegainControlOfHeroEventCode = 11;
        public const byte DecisionFinalAnswerEventCode = 12;
        public const byte TextChatNotificationEventCode = 13;
        public const byte PlayerMissingExpansionsLeftEventCode = 14;
        public const byte TextChatSequenceChannel = 1;

        /// <summary>
        /// Entry names inside the SyncResponse Hashtable: undo file key, raw bytes, and an array of
        /// decision-answer Hashtables.
        /// </summary>
        public const string SyncResponseUndoFileKey = "k";
        public const string SyncResponseBytesKey = "b";
        public const string SyncResponseDecisionAnswersKey = "d";

        /// <summary>
        /// Entry names inside the payload of the four hero-control requests. Promos are carried as
        /// a JSON string and foils as a comma-separated string.
        /// </summary>
        public const string RequestHeroIdentifierKey = "h";
        public const string RequestPromoIdentifiersKey = "p";
        public const string RequestFoilIdentifiersKey = "f";

        /// <summary>
        /// CreateRoom uses this value when it is given no maxPlayers.
        /// </summary>
        public const byte DefaultMaxPlayers = 5;
        
        #endregion

        #region Events

        /// <summary>
        /// Carries no data, so subscribers must read the changed room or player properties
        /// themselves.
        /// </summary>
        public delegate void PropertiesChangedHandler();

        /// <param name="answer">that was received</param>
        /// <param name="isVote">It is a vote</param>
        /// <param name="isFinalAnswer">It is a final answer</param>
        public delegate void RemoteDecisionAnsweredHandler(RemoteDecisionAnswer answer, bool isVote, bool isFinalAnswer);
        /// <summary>
        /// isVote is true for UndoVoteEventCode and false for UndoCommandEventCode.
        /// </summary>
        public delegate void RemoteUndoHandler(RemoteUndo remoteUndo, bool isVote);
        /// <summary>
        /// isUpdate is true for GameListUpdate (a partial change) and false for a full GameList.
        /// </summary>
        public delegate void GameListChangedHandler(bool isUpdate);
        /// <summary>
        /// key is the undo file key sent by the requester, and playerID is the requesting actor's
        /// number.
        /// </summary>
        public delegate void SyncRequestHandler(string key, int playerID);
        public delegate void SyncResponseHandler(string key, int playerID, byte[] bytes, IEnumerable<RemoteDecisionAnswer> answers);
        public delegate void PlayerLeftHandler(int playerID, bool isInactive);
        public delegate void PlayerJoinedHandler(int playerID);
        public delegate void TextChatMessageHandler(TextChatMessage message);
        /// <summary>
        /// promoIdentifiers and foilIdentifiers are null for stop and regain requests, and for
        /// start or update requests whose payload lacks those entries.
        /// </summary>
        public delegate void HeroRequestHandler(int playerID, string heroIdentifier, Dictionary<string, object> promoIdentifiers, IEnumerable<string> foilIdentifiers);
        /// <summary>
        /// Kick and missing-expansion notices reuse this signature with returnCode 0 and a fixed
        /// message.
        /// </summary>
        public delegate void OperationErrorHandler(short returnCode, string debugMessage);

        /// <summary>
        /// Every event is null when it has no subscriber, so each raise below checks for null
        /// first.
        /// </summary>
        public event PropertiesChangedHandler OnPropertiesChanged;
        public event RemoteDecisionAnsweredHandler OnRemoteDecisionAnswered;
        public event RemoteUndoHandler OnRemoteUndo;
        public event GameListChangedHandler OnGameListChanged;
        public event SyncRequestHandler OnSyncRequest;
        public event SyncResponseHandler OnSyncResponse;
        public event PlayerLeftHandler OnPlayerLeft;
        public event PlayerJoinedHandler OnPlayerJoined;
        public event TextChatMessageHandler OnTextChatMessage;
        public event HeroRequestHandler OnRequestStartControllingHero;
        public event HeroRequestHandler OnRequestStopControllingHero;
        public event HeroRequestHandler OnRequestUpdateHero;
        public event HeroRequestHandler OnRequestRegainControlOfHero;
        public event OperationErrorHandler OnJoinGameFailed;
        public event OperationErrorHandler OnCreateGameFailed;
        public event OperationErrorHandler OnJoinRandomGameFailed;
        public event OperationErrorHandler OnRaiseEventFailed;
        public event OperationErrorHandler OnSetPropertiesFailed;
        public event OperationErrorHandler OnKickedFromRoom;
        public event OperationErrorHandler OnMissingExpansions;

        /// <summary>
        /// Runs the base handling first, so the checks below see whatever state it updated, such as
        /// CurrentRoom and Server. Operations not listed in the switch are only logged.
        /// </summary>
        public override void OnOperationResponse(OperationResponse operationResponse)
        {
            base.OnOperationResponse(operationResponse);
            UnityEngine.Debug.Log("OnOperationResponse: " + operationResponse);

            switch (operationResponse.OperationCode)
            {
                case OperationCode.JoinGame:
                    // A ReturnCode of 0 means success. Any other value is logged to analytics and
                    // passed to the failure event with Photon's code and debug message.
                    if (operationResponse.ReturnCode != 0)
                    {
                        Analytics.LogError(string.Format("Join failed for: '{2}' Code: {0} Msg: {1}", 
                            operationResponse.ReturnCode, operationResponse.DebugMessage, CurrentRoom));

                        if (OnJoinGameFailed != null)
                        {
                            OnJoinGameFailed(operationResponse.ReturnCode, operationResponse.DebugMessage);
                        }
                    }
                    else
                    {
                        UnityEngine.Debug.Log("Joined a game!");
                    }
                    break;
                case OperationCode.CreateGame:
                    if (operationResponse.ReturnCode != 0)
                    {
                        Analytics.LogError(string.Format("Create failed for: '{2}' Code: {0} Msg: {1}", 
                            operationResponse.ReturnCode, operationResponse.DebugMessage, CurrentRoom));

                        if (OnCreateGameFailed != null)
                        {
                            OnCreateGameFailed(operationResponse.ReturnCode, operationResponse.DebugMessage);
                        }
                    }

                    // A CreateGame response can come from the master server or the game server.
                    // Only a successful game-server response is logged here, and neither raises an
                    // event.
                    if (Server == ServerConnection.GameServer && operationResponse.ReturnCode == 0)
                    {
                        // Success on Game Server. 
                        // Real success of creating the game is the join
                        UnityEngine.Debug.Log("Created a game! " + CurrentRoom);
                    }
                    break;
                case OperationCode.JoinRandomGame:
                    // With no random match, a new room is created instead. With a periodical whose
                    // scenario has 4 heroes, the room gets that periodical's properties and 4 max
                    // players. Without one, both arguments are null, so CreateRoom generates a
                    // name, fills defaults from preferences and uses DefaultMaxPlayers (5).
                    if (operationResponse.ReturnCode == ErrorCode.NoRandomMatchFound)
                    {
                        // Create Random Room using specific periodical settings

                        Hashtable properties = null;
                        byte? maxPlayers = null;
                        if (_quickPlayPeriodical != null)
                        {
                            properties = _quickPlayPeriodical.GetMultiplayerRoomProperties();
                            maxPlayers = (byte) _quickPlayPeriodical.Scenario.Heroes.Count();
                        }

                        CreateRoom(customProperties: properties, maxPlayers: maxPlayers);
                    }
                    else if (operationResponse.ReturnCode != 0)
                    {
                        Analytics.LogError(string.Format("Join random failed for: '{2}' Code: {0} Msg: {1}", 
                            operationResponse.ReturnCode, operationResponse.DebugMessage, CurrentRoom));

                        if (OnJoinRandomGameFailed != null)
                        {
                            OnJoinRandomGameFailed(operationResponse.ReturnCode, operationResponse.DebugMessage);
                        }
                    }
                    else
                    {
                        UnityEngine.Debug.Log("Joined a random game!");
                    }

                    // Cleared after every JoinRandomGame response, whatever the outcome, so a
                    // later plain join cannot reuse a stale periodical.
                    _quickPlayPeriodical = null;
                    break;
                case OperationCode.RaiseEvent:
                    if (operationResponse.ReturnCode != 0)
                    {
                        Analytics.LogError("Raise event error: " + operationResponse.ReturnCode + " " + operationResponse.DebugMessage);

                        if (OnRaiseEventFailed != null)
                        {
                            OnRaiseEventFailed(operationResponse.ReturnCode, operationResponse.DebugMessage);
                        }
                    }
                    break;
                case OperationCode.SetProperties:
                    if (operationResponse.ReturnCode != 0)
                    {
                        Analytics.LogError("Set properties error: " + operationResponse.ReturnCode + " " + operationResponse.DebugMessage);

                        if (OnSetPropertiesFailed != null)
                        {
                            OnSetPropertiesFailed(operationResponse.ReturnCode, operationResponse.DebugMessage);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Calls base first, then takes the optional Data and ActorNr parameters. Payloads of the
        /// wrong type are silently ignored in every custom case.
        /// </summary>
        public override void OnEvent(EventData photonEvent)
        {
            base.OnEvent(photonEvent);

            object eventData = null;
            if (photonEvent.Parameters.ContainsKey(ParameterCode.Data))
            {
                eventData = photonEvent.Parameters[ParameterCode.Data];
            }

            // Stays null when the event has no ActorNr. Join, Leave and both sync cases read
            // playerId.Value without checking and so depend on it being present. The hero-request
            // cases check HasValue and skip otherwise.
            int? playerId = null;
            if (photonEvent.Parameters.ContainsKey(ParameterCode.ActorNr))
            {
                // The direct cast only succeeds when the parameter is a boxed int.
                playerId = (int)photonEvent.Parameters[ParameterCode.ActorNr];
            }

            switch (photonEvent.Code)
            {
                case EventCode.Properties:
                    if (OnPropertiesChanged != null) OnPropertiesChanged();
                    break;
                case EventCode.GameListUpdate:
                case EventCode.GameList:
                    if (OnGameListChanged != null) OnGameListChanged(photonEvent.Code == EventCode.GameListUpdate);
                    break;
                case EventCode.Join:
                    UnityEngine.Debug.Log("A player joined: " + playerId);

                    if (OnPlayerJoined != null) OnPlayerJoined(playerId.Value);
                    break;
                case EventCode.Leave:
                    UnityEngine.Debug.Log("A player left: " + playerId);

                    // Defaults to false when the parameter is absent. A true value marks a player
                    // who became inactive rather than leaving for good; CreateRoom sets the
                    // PlayerTtl that governs this.
                    bool isInactive = false;
                    if (photonEvent.Parameters.ContainsKey(ParameterCode.IsInactive))
                    {
                        isInactive = (bool)photonEvent.Parameters[ParameterCode.IsInactive];
                    }
                    UnityEngine.Debug.Log("IsInactive: " + isInactive);

                    // Guarded because the leaving actor may no longer be in the room's player
                    // list.
                    if (CurrentRoom.Players.ContainsKey(playerId.Value))
                    {
                        UnityEngine.Debug.Log("Their name was: " + CurrentRoom.Players[playerId.Value].NickName);
                    }

                    if (OnPlayerLeft != null) OnPlayerLeft(playerId.Value, isInactive);
                    break;
                case DecisionAnswerEventCode:
                case DecisionVoteEventCode:
                case DecisionFinalAnswerEventCode:
                    UnityEngine.Debug.Log("Decision answered event! " + photonEvent.Code);
                    if (eventData is Hashtable)
                    {
                        var answer = new RemoteDecisionAnswer(eventData as Hashtable);
                        
                        UnityEngine.Debug.Log("Received remote decision answer: " + answer);
                        // Both flags come from the event code: DecisionAnswer gives (false,
                        // false), DecisionVote gives (true, false) and DecisionFinalAnswer gives
                        // (false, true).
                        if (OnRemoteDecisionAnswered != null) OnRemoteDecisionAnswered(answer, photonEvent.Code == DecisionVoteEventCode, photonEvent.Code == DecisionFinalAnswerEventCode);
                    }
                    break;
                case UndoVoteEventCode:
                case UndoCommandEventCode:
                    if (eventData is Hashtable)
                    {
                        var undo = new RemoteUndo(eventData as Hashtable);
                        if (OnRemoteUndo != null) OnRemoteUndo(undo, photonEvent.Code == UndoVoteEventCode);
                    }
                    break;
                case SyncRequestEventCode:
                    UnityEngine.Debug.Log("Sync request event!");
                    // The request payload is just the undo file key string. It is passed on with
                    // the requesting actor's number.
                    if (eventData is string)
                    {
                        var fileKey = eventData as string;
                        UnityEngine.Debug.Log("Undo file key is " + fileKey);
                        if (OnSyncRequest != null) OnSyncRequest(fileKey, playerId.Value);
                    }
                    break;
                case SyncResponseEventCode:
                    UnityEngine.Debug.Log("Sync response event!");

                    if (eventData is Hashtable)
                    {
                        var hashTable = eventData as Hashtable;
                        // All three entries must be present: bytes.Length throws on a null array,
                        // and the query over answerHashes throws on null.
                        var fileKey = hashTable[SyncResponseUndoFileKey] as string;
                        var bytes = hashTable[SyncResponseBytesKey] as byte[];
                        var answerHashes = hashTable[SyncResponseDecisionAnswersKey] as Hashtable[];
                        // The query is lazy, so each enumeration builds new RemoteDecisionAnswer
                        // objects. Count() in the log runs it once, and subscribers that enumerate
                        // get fresh instances.
                        var answers = from Hashtable a in answerHashes select new RemoteDecisionAnswer(a);

                        UnityEngine.Debug.Log("Key is " + fileKey + " and bytes has " + bytes.Length + " and there are " + answers.Count() + " answers");
                        if (OnSyncResponse != null) OnSyncResponse(fileKey, playerId.Value, bytes, answers);
                    }
                    break;
                case TextChatMessageEventCode:
                    UnityEngine.Debug.Log("Text chat message event from " + playerId);
                    if (eventData is Hashtable)
                    {
                        var hashTable = eventData as Hashtable;
                        var message = new TextChatMessage(hashTable);
                        if (OnTextChatMessage != null) OnTextChatMessage(message);
                    }
                    break;
                case TextChatNotificationEventCode:
                    UnityEngine.Debug.Log("Text chat notification event from " + playerId);
                    if (eventData is Hashtable)
                    {
                        var hashTable = eventData as Hashtable;
                        // Notifications become TextChatNotification objects but go out through the
                        // same OnTextChatMessage event as ordinary chat messages.
                        var message = new TextChatNotification(hashTable);
                        if (OnTextChatMessage != null) OnTextChatMessage(message);
                    }
                    break;
                case PlayerKickedEventCode:
                    UnityEngine.Debug.Log("You've been kicked!");

                    // The client leaves the room and clears the remembered room before subscribers
                    // are told, so handlers see the client already out of the room.
                    MultiplayerManager.LeaveRoom(false);
                    MultiplayerManager.ClearLastRoom();

                    if (OnKickedFromRoom != null) OnKickedFromRoom(0, "You've been kicked from this game by the team leader.");
                    break;
                #region Controlling a Hero
                case RequestStartControllingHeroEventCode:
                    UnityEngine.Debug.Log("RequestStartControllingHero from " + playerId);
                    // Needs both a Hashtable payload and a known sender. Otherwise the request is
                    // dropped.
                    if (eventData is Hashtable && playerId.HasValue)
                    {
                        var hashTable = eventData as Hashtable;
                        var heroIdentifier = hashTable[RequestHeroIdentifierKey] as string;

                        Dictionary<string, object> promoIdentifiers = null;
                        if (hashTable.ContainsKey(RequestPromoIdentifiersKey))
                        {
                            var rawPromoIdentifiers = hashTable[RequestPromoIdentifiersKey] as string;
                            // Promo identifiers arrive as JSON and are parsed into a dictionary.
                            promoIdentifiers = rawPromoIdentifiers.hashtableFromJson();
                        }

                        IEnumerable<string> foilIdentifiers = null;
                        if (hashTable.ContainsKey(RequestFoilIdentifiersKey))
                        {
                            var rawFoilIdentifiers = hashTable[RequestFoilIdentifiersKey] as string;
                            // Foils arrive comma-separated, so "a,b" becomes ["a", "b"]. An empty
                            // string gives a single empty identifier.
                            foilIdentifiers = rawFoilIdentifiers.Split(',');
                        }

                        if (OnRequestStartControllingHero != null) OnRequestStartControllingHero(playerId.Value, heroIdentifier, promoIdentifiers, foilIdentifiers);
                    }
                    break;
                case RequestStopControllingHeroEventCode:
                    UnityEngine.Debug.Log("RequestStopControllingHero from " + playerId);
                    if (eventData is Hashtable && playerId.HasValue)
                    {
                        var hashTable = eventData as Hashtable;
                        var heroIdentifier = hashTable[RequestHeroIdentifierKey] as string;

                        // Stop requests carry only the hero identifier, so null is passed for
                        // promos and foils.
                        if (OnRequestStopControllingHero != null) OnRequestStopControllingHero(playerId.Value, heroIdentifier, null, null);
                    }

                    break;
                case RequestUpdateHeroEventCode:
                    UnityEngine.Debug.Log("RequestUpdateHero from " + playerId);
                    // Update requests are parsed the same way as start requests, with optional
                    // promos and foils.
                    if (eventData is Hashtable && playerId.HasValue)
                    {
                        var hashTable = eventData as Hashtable;
                        var heroIdentifier = hashTable[RequestHeroIdentifierKey] as string;

                        Dictionary<string, object> promoIdentifiers = null;
                        if (hashTable.ContainsKey(RequestPromoIdentifiersKey))
                        {
                            var rawPromoIdentifiers = hashTable[RequestPromoIdentifiersKey] as string;
                            promoIdentifiers = rawPromoIdentifiers.hashtableFromJson();
                        }

                        IEnumerable<string> foilIdentifiers = null;
                        if (hashTable.ContainsKey(RequestFoilIdentifiersKey))
                        {
                            var rawFoilIdentifiers = hashTable[RequestFoilIdentifiersKey] as string;
                            foilIdentifiers = rawFoilIdentifiers.Split(',');
                        }

                        if (OnRequestUpdateHero != null) OnRequestUpdateHero(playerId.Value, heroIdentifier, promoIdentifiers, foilIdentifiers);
                    }
                    break;
                case RequestRegainControlOfHeroEventCode:
                    UnityEngine.Debug.Log("RequestRegainControlOfHero from " + playerId);
                    if (eventData is Hashtable && playerId.HasValue)
                    {
                        var hashTable = eventData as Hashtable;
                        var heroIdentifier = hashTable[RequestHeroIdentifierKey] as string;

                        // Regain requests, like stop requests, carry only the hero identifier.
                        if (OnRequestRegainControlOfHero != null) OnRequestRegainControlOfHero(playerId.Value, heroIdentifier, null, null);
                    }

                    break;
                #endregion // Controlling a Hero
                case PlayerMissingExpansionsLeftEventCode:
                    UnityEngine.Debug.Log("You are missing expansions!");
                    UnityEngine.Debug.Log("==============MASTER: " + MultiplayerManager.IsRoomMaster);
                    // Uses the same leave, clear and notify order as a kick, with a message about
                    // enforced expansions.
                    MultiplayerManager.LeaveRoom(false);
                    MultiplayerManager.ClearLastRoom();

                    if (OnMissingExpansions != null) OnMissingExpansions(0, "The team leader is enforcing expansion packs that you do not have.");
                    break;
            }
        }

        /// <summary>
        /// Stores the periodical before sending the request, so the JoinRandomGame response can
        /// build a matching room if none is found. A null periodical means the fallback room uses
        /// plain defaults. Returns whatever OpJoinRandomRoom returns, and the real outcome arrives
        /// later in OnOperationResponse.
        /// </summary>
        public bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers, MatchmakingMode matchmakingMode, TypedLobby lobby, string sqlLobbyFilter, Periodical periodical)
        {
            _quickPlayPeriodical = periodical;
            return OpJoinRandomRoom(expectedCustomRoomProperties, expectedMaxPlayers, matchmakingMode, lobby, sqlLobbyFilter);
        }
        #endregion // Events

        public SentinelsClient()
        {
        }
        
        /// <summary>
        /// A static SQL-type lobby shared by all instances. CreateRoom creates rooms in it, and the
        /// lobby-visible properties set there are what a JoinRandomRoom SQL filter can match
        /// against.
        /// </summary>
        private static TypedLobby _defaultLobby = new TypedLobby("myLobby", LobbyType.SqlLobby);
        private static Periodical _quickPlayPeriodical;
        public static TypedLobby DefaultLobby
        {
            get { return _defaultLobby; }
        }

        /// <summary>
        /// Issues a create request whose result later reaches OnOperationResponse. Caller-supplied
        /// properties take precedence, and only missing keys get defaults.
        /// </summary>
        public bool CreateRoom(
            string name = null,
            Hashtable customProperties = null, byte? maxPlayers = null)
        {
            if (name == null)
            {
                // Keeps generating random names until one is not in RoomInfoList. That list holds
                // only rooms this client currently knows about.
                do
                {
                    name = RoomNameGenerator.GetRandomName();
                } while (RoomInfoList.ContainsKey(name));
            }
                

            UnityEngine.Debug.Log(string.Format("CreateTurnbasedRoom(): {0}", name));

            // When a table is supplied, that same Hashtable object gains the default entries added
            // below.
            if (customProperties == null)
            {
                customProperties = new Hashtable();
            }

            if (!customProperties.ContainsKey(RoomAutoDrawKey))
            {
                customProperties[RoomAutoDrawKey] = PlayerPrefsX.GetBool(GameConstants.AutoDrawKey, GameConstants.AutoDrawDefaultValue);
            }

            if (!customProperties.ContainsKey(RoomAutoGainHPOrderKey))
            {
                customProperties[RoomAutoGainHPOrderKey] = PlayerPrefsX.GetBool(GameConstants.AutoGainHPOrderKey, GameConstants.AutoGainHPOrderDefaultValue);
            }

            if (!customProperties.ContainsKey(RoomAutoDiscardHandKey))
            {
                customProperties[RoomAutoDiscardHandKey] = PlayerPrefsX.GetBool(GameConstants.AutoDiscardHandKey, GameConstants.AutoDiscardHandDefaultValue);
            }

            if (!customProperties.ContainsKey(RoomAutoOptionalRedirectOrderKey))
            {
                customProperties[RoomAutoOptionalRedirectOrderKey] = PlayerPrefsX.GetBool(GameConstants.AutoOptionalRedirectOrderKey, GameConstants.AutoOptionalRedirectOrderDefaultValue);
            }

            if (!customProperties.ContainsKey(RoomAutoActivateNaturalistEffectsKey))
            {
                customProperties[RoomAutoActivateNaturalistEffectsKey] = PlayerPrefsX.GetBool(GameConstants.AutoActivateNaturalistEffectsKey, GameConstants.AutoActivateNaturalistEffectsDefaultValue);
            }

            if (!customProperties.ContainsKey(RoomOpenHandsKey))
            {
                customProperties[RoomOpenHandsKey] = PlayerPrefsX.GetBool(GameConstants.OpenHandsKey, GameConstants.OpenHandsDefaultValue);
            }

            if (!customProperties.ContainsKey(RoomNumberOfPublicPlayersKey))
            {
                customProperties[RoomNumberOfPublicPlayersKey] = PlayerPrefsX.GetInt(GameConstants.NumberOfPublicPlayersKey, GameConstants.NumberOfPublicPlayersDefaultValue);
            }

            if (!customProperties.ContainsKey(RoomVotingStyleKey))
            {
                // The voting style is stored as an int, with the default enum value cast to int.
                var votingStyle = PlayerPrefsX.GetInt(GameConstants.VotingStyleKey, (int)GameConstants.VotingStyleDefaultValue);
                customProperties[RoomVotingStyleKey] = votingStyle;

                UnityEngine.Debug.Log("Room voting style set to: " + votingStyle);
            }

            if (!customProperties.ContainsKey(RoomEnforceRequiredExpansionsKey))
            {
                customProperties[RoomEnforceRequiredExpansionsKey] = PlayerPrefsX.GetBool(GameConstants.EnforceRequiredExpansionsKey, GameConstants.EnforceRequiredExpansionsDefaultValue);
            }

            if (!customProperties.ContainsKey(RoomRequiredExpansionsKey))
            {
                // Stores every playable expansion identifier joined by commas.
                var dlcIDs = DLCHelper.AllPlayableExpansionIdentifiers;
                customProperties[RoomRequiredExpansionsKey] = dlcIDs.ToRecursiveString(",");
            }

            if (!customProperties.ContainsKey(RoomRandomSeedKey))
            {
                // ToFileTimeUtc returns a 64-bit tick count. The int cast keeps only the low 32
                // bits, so 0x100000005 becomes 5, and the seed can be negative.
                customProperties[RoomRandomSeedKey] = (int) DateTime.Now.ToFileTimeUtc();
            }

            if (maxPlayers == null)
            {
                maxPlayers = DefaultMaxPlayers;
            }
            // Only the keys listed in CustomRoomPropertiesForLobby appear in lobby listings and
            // SQL filters; settings such as the seed and auto-play flags are visible only inside
            // the room. Both TTLs are in milliseconds, so inactive players and an empty room are
            // each kept for 60 seconds.
            var roomOptions = new RoomOptions()
            {
                MaxPlayers = maxPlayers.Value,
                
                CustomRoomPropertiesForLobby = new[] { RoomRequiredExpansionsKey, RoomHeroIdentifiersKey, RoomHasGameStartedKey, RoomVillainIdentifiersKey, RoomEnvironmentIdentifiersKey, RoomPromoIdentifiersKey, RoomKickedPlayersKey, RoomNumberOfPublicPlayersKey, RoomPeriodicalIDKey, RoomEnforceRequiredExpansionsKey },
                CustomRoomProperties = customProperties,
                PlayerTtl = 60000, EmptyRoomTtl = 60000
            };

            // Creates the room in DefaultLobby. The bool result only reports whether the request
            // was sent; success or failure comes back in the CreateGame case.
            return OpCreateRoom(name, roomOptions, DefaultLobby);
        }
    }
}
