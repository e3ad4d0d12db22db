// Stand-in for Photon LoadBalancing (ExitGames.Client.Photon.LoadBalancing), the client of the
// multiplayer game servers. There is no server here: connecting fails at once (the client stays
// Disconnected with DisconnectedCause ExceptionOnConnect and raises OnStateChangeAction), and no
// operation is sent (each Op... returns false). Responses and events reach a subclass only when
// something calls OnOperationResponse / OnEvent on it.
using System;
using System.Collections.Generic;

namespace ExitGames.Client.Photon.LoadBalancing
{
    public enum ClientState { Disconnected, ConnectedToMaster, JoinedLobby, Joining, Joined, DisconnectingFromGameserver }

    public enum DisconnectCause { None, DisconnectByServer, DisconnectByServerUserLimit, Exception, ExceptionOnConnect, InvalidAuthentication, InvalidRegion, MaxCcuReached, TimeoutDisconnect }

    public enum ServerConnection { MasterServer, GameServer }

    public enum LobbyType { SqlLobby }

    public enum MatchmakingMode { FillRoom }

    public enum ReceiverGroup { Others, All, MasterClient }

    public enum EventCaching { DoNotCache, AddToRoomCache, RemoveFromRoomCache }

    /// <summary>Operation codes of the server's operations.</summary>
    public static class OperationCode
    {
        public const byte JoinGame = 1, CreateGame = 2, JoinRandomGame = 3, RaiseEvent = 4, SetProperties = 5;
    }

    /// <summary>Codes of the server's own events, kept clear of the low codes games use for theirs.</summary>
    public static class EventCode
    {
        public const byte Join = 255, Leave = 254, Properties = 253, GameList = 252, GameListUpdate = 251;
    }

    /// <summary>Keys of EventData.Parameters.</summary>
    public static class ParameterCode
    {
        public const byte ActorNr = 1, Data = 2, IsInactive = 3;
    }

    /// <summary>OperationResponse.ReturnCode values other than 0 (success).</summary>
    public static class ErrorCode
    {
        public const short NoRandomMatchFound = 32760;
    }

    public class TypedLobby
    {
        public TypedLobby(string name, LobbyType type)
        {
            this.Name = name;
            this.Type = type;
        }

        public string Name { get; private set; }
        public LobbyType Type { get; private set; }
    }

    public class RoomOptions
    {
        public byte MaxPlayers { get; set; }
        public int PlayerTtl { get; set; }
        public int EmptyRoomTtl { get; set; }
        public Hashtable CustomRoomProperties { get; set; }
        public string[] CustomRoomPropertiesForLobby { get; set; }
    }

    public class RaiseEventOptions
    {
        public EventCaching CachingOption { get; set; }
        public ReceiverGroup Receivers { get; set; }
        public byte SequenceChannel { get; set; }
        public int[] TargetActors { get; set; }
    }

    /// <summary>A room as listed in the lobby.</summary>
    public class RoomInfo
    {
        public string Name { get; set; }
        public bool IsOpen { get; set; }
        public bool IsVisible { get; set; }
        public byte MaxPlayers { get; set; }
        public int PlayerCount { get; set; }
        public Hashtable CustomProperties { get; set; } = new Hashtable();
    }

    /// <summary>The room the client is in.</summary>
    public class Room : RoomInfo
    {
        public Dictionary<int, Player> Players { get; } = new Dictionary<int, Player>();
        public int MasterClientId { get; set; }

        public Player GetPlayer(int id)
        {
            Player player;
            this.Players.TryGetValue(id, out player);
            return player;
        }

        public void SetCustomProperties(Hashtable propertiesToSet)
        {
            // Only merges the table locally and sends nothing; the real Room also sends the change
            // to the server so that the other players get it.
            this.CustomProperties.Merge(propertiesToSet);
        }
    }

    public class Player
    {
        private readonly LoadBalancingClient client;

        public Player(LoadBalancingClient client, string nickName, int id, bool isLocal)
        {
            this.client = client;
            this.NickName = nickName;
            this.ID = id;
            this.IsLocal = isLocal;
        }

        public string NickName { get; set; }
        public int ID { get; private set; }
        public bool IsLocal { get; private set; }
        public bool IsInactive { get; set; }
        public Hashtable CustomProperties { get; } = new Hashtable();

        public bool IsMasterClient
        {
            get { return this.client.CurrentRoom != null && this.client.CurrentRoom.MasterClientId == this.ID; }
        }

        public void SetCustomProperties(Hashtable propertiesToSet)
        {
            // Only merges the table locally and sends nothing; the real Player also sends the
            // change to the server so that the other players in the room get it.
            this.CustomProperties.Merge(propertiesToSet);
        }
    }

    public class LoadBalancingPeer : PhotonPeer
    {
    }

    public class LoadBalancingClient
    {
        private ClientState state = ClientState.Disconnected;

        public LoadBalancingClient()
        {
            this.loadBalancingPeer = new LoadBalancingPeer();
            this.LocalPlayer = new Player(this, null, -1, true);
        }

        public LoadBalancingPeer loadBalancingPeer { get; private set; }
        public string AppId { get; set; }
        public string AppVersion { get; set; }
        public bool AutoJoinLobby { get; set; }
        public string MasterServerAddress { get; set; }
        public ServerConnection Server { get; private set; }
        public DisconnectCause DisconnectedCause { get; private set; }
        public Player LocalPlayer { get; private set; }
        public Room CurrentRoom { get; set; }
        public Dictionary<string, RoomInfo> RoomInfoList { get; } = new Dictionary<string, RoomInfo>();
        public int PlayersOnMasterCount { get; private set; }
        public int PlayersInRoomsCount { get; private set; }

        public Action<ClientState> OnStateChangeAction;

        public string NickName
        {
            get { return this.LocalPlayer.NickName; }
            set { this.LocalPlayer.NickName = value; }
        }

        public bool IsConnected
        {
            get { return this.state != ClientState.Disconnected; }
        }

        public bool IsConnectedAndReady
        {
            get { return this.state == ClientState.ConnectedToMaster || this.state == ClientState.JoinedLobby || this.state == ClientState.Joined; }
        }

        /// <summary>Connects to MasterServerAddress; there is no server, so this fails.</summary>
        public bool Connect()
        {
            return this.FailToConnect();
        }

        /// <summary>Connects to the master server of a region; there is no server, so this fails.</summary>
        public bool ConnectToRegionMaster(string region)
        {
            return this.FailToConnect();
        }

        private bool FailToConnect()
        {
            this.DisconnectedCause = DisconnectCause.ExceptionOnConnect;
            this.SetState(ClientState.Disconnected);
            return false;
        }

        /// <summary>
        /// The state goes straight to Disconnected here; the real client first enters Disconnecting
        /// and reaches Disconnected only once the peer has closed the connection.
        /// </summary>
        public void Disconnect()
        {
            if (this.IsConnected)
            {
                this.CurrentRoom = null;
                this.SetState(ClientState.Disconnected);
            }
        }

        private void SetState(ClientState newState)
        {
            this.state = newState;
            if (this.OnStateChangeAction != null)
            {
                this.OnStateChangeAction(newState);
            }
        }

        /// <summary>Dispatches what the server sent; with no connection nothing arrives.</summary>
        public void Service()
        {
        }

        public bool OpJoinLobby(TypedLobby lobby)
        {
            return false;
        }

        public bool OpCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby lobby)
        {
            return false;
        }

        public bool OpJoinRoom(string roomName)
        {
            return false;
        }

        public bool OpJoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers, MatchmakingMode matchmakingMode, TypedLobby lobby, string sqlLobbyFilter)
        {
            return false;
        }

        public bool OpLeaveRoom(bool becomeInactive)
        {
            return false;
        }

        public bool OpRaiseEvent(byte eventCode, object customEventContent, bool sendReliable, RaiseEventOptions raiseEventOptions)
        {
            return false;
        }

        /// <summary>Called with each response of the server; subclasses react to them.</summary>
        public virtual void OnOperationResponse(OperationResponse operationResponse)
        {
        }

        /// <summary>Called with each event from the server or another player; subclasses react to them.</summary>
        public virtual void OnEvent(EventData photonEvent)
        {
        }
    }
}
