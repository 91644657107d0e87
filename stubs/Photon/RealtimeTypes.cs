// Stand-in for Photon Realtime's enums, options and settings (Photon.Realtime).
using System.Collections.Generic;
using ExitGames.Client.Photon;

namespace Photon.Realtime
{
    public enum ClientState
    {
        PeerCreated, Authenticating, Authenticated, JoiningLobby, JoinedLobby, DisconnectingFromMasterServer,
        ConnectingToGameServer, ConnectedToGameServer, Joining, Joined, Leaving, DisconnectingFromGameServer,
        ConnectingToMasterServer, Disconnecting, Disconnected, ConnectedToMasterServer, ConnectingToNameServer,
        ConnectedToNameServer, DisconnectingFromNameServer, ConnectWithFallbackProtocol
    }

    public enum DisconnectCause
    {
        None, ExceptionOnConnect, DnsExceptionOnConnect, ServerAddressInvalid, Exception, ServerTimeout, ClientTimeout,
        DisconnectByServerLogic, DisconnectByServerReasonUnknown, InvalidAuthentication, CustomAuthenticationFailed,
        AuthenticationTicketExpired, MaxCcuReached, InvalidRegion, OperationNotAllowedInCurrentState,
        DisconnectByClientLogic, DisconnectByOperationLimit, DisconnectByDisconnectMessage, ApplicationQuit
    }

    public enum ServerConnection { MasterServer, GameServer, NameServer }

    public enum ReceiverGroup : byte { Others = 0, All = 1, MasterClient = 2 }

    public enum EventCaching : byte
    {
        DoNotCache = 0, MergeCache = 1, ReplaceCache = 2, RemoveCache = 3, AddToRoomCache = 4,
        AddToRoomCacheGlobal = 5, RemoveFromRoomCache = 6, RemoveFromRoomCacheForActorsLeft = 7,
        SliceIncreaseIndex = 10, SliceSetIndex = 11, SlicePurgeIndex = 12, SlicePurgeUpToIndex = 13
    }

    public enum LobbyType : byte { Default = 0, SqlLobby = 2, AsyncRandomLobby = 3 }

    public enum MatchmakingMode : byte { FillRoom = 0, SerialMatching = 1, RandomMatching = 2 }

    public enum CustomAuthenticationType : byte
    {
        Custom = 0, Steam = 1, Facebook = 2, Oculus = 3, PlayStation4 = 4, Xbox = 5, Viveport = 10,
        NintendoSwitch = 11, PlayStation5 = 12, Epic = 13, FacebookGaming = 15, None = byte.MaxValue
    }

    public class TypedLobby
    {
        public static readonly TypedLobby Default = new TypedLobby();
        public string Name;
        public LobbyType Type;

        public TypedLobby() { }
        public TypedLobby(string name, LobbyType type) { Name = name; Type = type; }

        public bool IsDefault => string.IsNullOrEmpty(Name);
        public override string ToString() { return "lobby '" + Name + "'[" + Type + "]"; }
    }

    public class RoomOptions
    {
        public bool IsVisible = true;
        public bool IsOpen = true;
        public int MaxPlayers;
        public int PlayerTtl;
        public int EmptyRoomTtl;
        public bool CleanupCacheOnLeave = true;
        public Hashtable CustomRoomProperties;
        public string[] CustomRoomPropertiesForLobby = new string[0];
        public string[] Plugins;
        public bool SuppressRoomEvents;
        public bool SuppressPlayerInfo;
        public bool PublishUserId;
        public bool DeleteNullProperties;
        public bool BroadcastPropsChangeToAll = true;
    }

    public class EnterRoomParams
    {
        public string RoomName;
        public RoomOptions RoomOptions;
        public TypedLobby Lobby;
        public Hashtable PlayerProperties;
        public string[] ExpectedUsers;
        public object Ticket;
    }

    public class OpJoinRandomRoomParams
    {
        public Hashtable ExpectedCustomRoomProperties;
        public int ExpectedMaxPlayers;
        public MatchmakingMode MatchingType;
        public TypedLobby TypedLobby;
        public string SqlLobbyFilter;
        public string[] ExpectedUsers;
    }

    public class RaiseEventOptions
    {
        public static readonly RaiseEventOptions Default = new RaiseEventOptions();
        public EventCaching CachingOption;
        public byte InterestGroup;
        public int[] TargetActors;
        public ReceiverGroup Receivers;
        public byte SequenceChannel;
        public WebFlags Flags = WebFlags.Default;
    }

    public class WebFlags
    {
        public static readonly WebFlags Default = new WebFlags(0);
        public byte WebhookFlags;
        public WebFlags(byte webhookFlags) { WebhookFlags = webhookFlags; }
    }

    public class AuthenticationValues
    {
        public CustomAuthenticationType AuthType = CustomAuthenticationType.None;
        public string AuthGetParameters = "";
        public object AuthPostData { get; private set; }
        public string Token { get; set; }
        public string UserId { get; set; }

        public AuthenticationValues() { }
        public AuthenticationValues(string userId) { UserId = userId; }

        public void SetAuthPostData(string stringData) { AuthPostData = string.IsNullOrEmpty(stringData) ? null : stringData; }
        public void SetAuthPostData(byte[] byteData) { AuthPostData = byteData; }
        public void SetAuthPostData(Dictionary<string, object> dictData) { AuthPostData = dictData; }

        public virtual void AddAuthParameter(string key, string value)
        {
            string ands = string.IsNullOrEmpty(AuthGetParameters) ? "" : "&";
            AuthGetParameters = string.Format("{0}{1}{2}={3}", AuthGetParameters, ands, System.Uri.EscapeDataString(key), System.Uri.EscapeDataString(value));
        }

        public override string ToString() { return "AuthenticationValues = AuthType: " + AuthType + " UserId: " + UserId; }
    }

    public class AppSettings
    {
        public string AppIdRealtime;
        public string AppIdFusion;
        public string AppIdChat;
        public string AppIdVoice;
        public string AppVersion;
        public bool UseNameServer = true;
        public string FixedRegion;
        public string BestRegionSummaryFromStorage;
        public string Server;
        public int Port;
        public string ProxyServer;
        public ConnectionProtocol Protocol = ConnectionProtocol.Udp;
        public bool EnableProtocolFallback = true;
        public bool EnableLobbyStatistics;
        public DebugLevel NetworkLogging = DebugLevel.ERROR;

        public bool IsMasterServerAddress => !UseNameServer;
        public bool IsBestRegion => UseNameServer && string.IsNullOrEmpty(FixedRegion);
        public bool IsDefaultNameServer => UseNameServer && string.IsNullOrEmpty(Server);
        public bool IsDefaultPort => Port <= 0;

        public AppSettings CopyTo(AppSettings d)
        {
            d.AppIdRealtime = AppIdRealtime; d.AppIdFusion = AppIdFusion; d.AppIdChat = AppIdChat; d.AppIdVoice = AppIdVoice;
            d.AppVersion = AppVersion; d.UseNameServer = UseNameServer; d.FixedRegion = FixedRegion; d.Server = Server;
            d.Port = Port; d.ProxyServer = ProxyServer; d.Protocol = Protocol; d.EnableProtocolFallback = EnableProtocolFallback;
            d.EnableLobbyStatistics = EnableLobbyStatistics; d.NetworkLogging = NetworkLogging;
            return d;
        }
    }

    public class LoadBalancingPeer : PhotonPeer
    {
    }

    public interface IConnectionCallbacks
    {
        void OnConnected();
        void OnConnectedToMaster();
        void OnDisconnected(DisconnectCause cause);
        void OnRegionListReceived(RegionHandler regionHandler);
        void OnCustomAuthenticationResponse(Dictionary<string, object> data);
        void OnCustomAuthenticationFailed(string debugMessage);
    }

    public interface ILobbyCallbacks
    {
        void OnJoinedLobby();
        void OnLeftLobby();
        void OnRoomListUpdate(List<RoomInfo> roomList);
        void OnLobbyStatisticsUpdate(List<TypedLobbyInfo> lobbyStatistics);
    }

    public interface IMatchmakingCallbacks
    {
        void OnFriendListUpdate(List<FriendInfo> friendList);
        void OnCreatedRoom();
        void OnCreateRoomFailed(short returnCode, string message);
        void OnJoinedRoom();
        void OnJoinRoomFailed(short returnCode, string message);
        void OnJoinRandomFailed(short returnCode, string message);
        void OnLeftRoom();
    }

    public interface IInRoomCallbacks
    {
        void OnPlayerEnteredRoom(Player newPlayer);
        void OnPlayerLeftRoom(Player otherPlayer);
        void OnRoomPropertiesUpdate(Hashtable propertiesThatChanged);
        void OnPlayerPropertiesUpdate(Player targetPlayer, Hashtable changedProps);
        void OnMasterClientSwitched(Player newMasterClient);
    }

    public interface IOnEventCallback
    {
        void OnEvent(EventData photonEvent);
    }

    public interface IErrorInfoCallback
    {
        void OnErrorInfo(ErrorInfo errorInfo);
    }

    public interface IWebRpcCallback
    {
        void OnWebRpcResponse(OperationResponse response);
    }

    public class RegionHandler
    {
        public List<Region> EnabledRegions = new List<Region>();
        public Region BestRegion;
        public string SummaryToCache = "";
    }

    public class Region
    {
        public string Code;
        public string HostAndPort;
        public int Ping;
        public Region(string code, string address) { Code = code; HostAndPort = address; }
    }

    public class TypedLobbyInfo : TypedLobby
    {
        public int PlayerCount;
        public int RoomCount;
    }

    public class FriendInfo
    {
        public string UserId;
        public bool IsOnline;
        public string Room;
        public bool IsInRoom => IsOnline && !string.IsNullOrEmpty(Room);
    }

    public class ErrorInfo
    {
        public readonly string Info;
        public ErrorInfo(string info) { Info = info; }
    }

    public class OperationResponse
    {
        public byte OperationCode;
        public short ReturnCode;
        public string DebugMessage;
        public Dictionary<byte, object> Parameters = new Dictionary<byte, object>();
    }

    public static class ErrorCode
    {
        public const int Ok = 0;
        public const int OperationNotAllowedInCurrentState = -3;
        public const int GameFull = 32765;
        public const int GameClosed = 32764;
        public const int GameIdAlreadyExists = 32766;
        public const int GameDoesNotExist = 32758;
        public const int NoRandomMatchFound = 32760;
    }
}
