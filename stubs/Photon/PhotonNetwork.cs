// Stand-in for Photon PUN 2's PhotonNetwork: the static front of one in-process LoadBalancingClient.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using ExitGames.Client.Photon;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Pun
{
    public enum PunLogLevel { ErrorsOnly, Informational, Full }

    public enum RpcTarget { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }

    public class ServerSettings
    {
        public AppSettings AppSettings = new AppSettings();
        public string DevRegion;
        public PunLogLevel PunLogging = PunLogLevel.ErrorsOnly;
        public bool EnableSupportLogger;
        public bool RunInBackground = true;
        public bool StartInOfflineMode;
        public List<string> RpcList = new List<string>();

        public bool DisableAutoOpenWizard;
        public bool ShowSettings;
    }

    public interface IPunPrefabPool
    {
        GameObject Instantiate(string prefabId, Vector3 position, Quaternion rotation);
        void Destroy(GameObject gameObject);
    }

    /// <summary>Finds prefabs by name in its cache (filled by the code) or through Resources.Load.</summary>
    public class DefaultPool : IPunPrefabPool
    {
        public readonly Dictionary<string, GameObject> ResourceCache = new Dictionary<string, GameObject>();

        public GameObject Instantiate(string prefabId, Vector3 position, Quaternion rotation)
        {
            if (!ResourceCache.TryGetValue(prefabId, out var prefab) || prefab == null)
            {
                prefab = Resources.Load<GameObject>(prefabId);
                if (prefab != null) ResourceCache[prefabId] = prefab;
            }
            GameObject instance;
            if (prefab != null)
            {
                instance = UnityEngine.Object.Instantiate(prefab, position, rotation);
            }
            else
            {
                UnityEngine.Debug.LogWarning("DefaultPool: no prefab '" + prefabId + "' registered or in Resources; making an empty object.");
                instance = new GameObject(prefabId);
                instance.transform.position = position;
                instance.transform.rotation = rotation;
            }
            return instance;
        }

        public void Destroy(GameObject gameObject)
        {
            UnityEngine.Object.Destroy(gameObject);
        }
    }

    /// <summary>Hidden object that hands out the client's queued callbacks once a frame.</summary>
    public class PhotonHandler : MonoBehaviour
    {
        internal static PhotonHandler instance;

        internal static void Ensure()
        {
            if (instance != null) return;
            var go = new GameObject("PhotonMono");
            UnityEngine.Object.DontDestroyOnLoad(go);
            instance = go.AddComponent<PhotonHandler>();
        }

        private void Update()
        {
            PhotonNetwork.NetworkingClient.Service();
        }

        private void OnDestroy()
        {
            if (instance == this) instance = null;
        }
    }

    public static partial class PhotonNetwork
    {
        public const string PunVersion = "2.45";
        public static string GameVersion { get; set; }
        public static readonly LoadBalancingClient NetworkingClient = new LoadBalancingClient();
        public static ServerSettings PhotonServerSettings { get; set; } = new ServerSettings();
        public static PunLogLevel LogLevel = PunLogLevel.ErrorsOnly;
        public static float KeepAliveInBackground = 60f;
        public static bool AutomaticallySyncScene;
        public static bool EnableCloseConnection;
        public static bool UseRpcMonoBehaviourCache;
        public static bool RunRpcCoroutines = true;
        public static float PrecisionForVectorSynchronization = 0.000099f;
        public static float PrecisionForQuaternionSynchronization = 1.0f;
        public static float PrecisionForFloatSynchronization = 0.01f;
        public static IPunPrefabPool PrefabPool { get; set; } = new DefaultPool();
        public static int MaxResendsBeforeDisconnect = 7;
        public static int QuickResends = 0;
        public static bool IsMessageQueueRunning = true;

        private static readonly Stopwatch clock = Stopwatch.StartNew();
        private static int sendRate = 30;
        private static int serializationRate = 10;
        private static bool offlineMode;
        private static int lastViewId = 1000;
        private static readonly Dictionary<int, PhotonView> views = new Dictionary<int, PhotonView>();

        // ---- state ----

        public static bool IsConnected => OfflineMode || NetworkingClient.IsConnected;
        public static bool IsConnectedAndReady => OfflineMode || NetworkingClient.IsConnectedAndReady;
        public static ClientState NetworkClientState => NetworkingClient.State;
        public static ServerConnection Server => NetworkingClient.Server;
        public static string CloudRegion => NetworkingClient.CloudRegion;
        public static string CurrentCluster => NetworkingClient.CurrentCluster;
        public static bool InRoom => NetworkingClient.InRoom;
        public static bool InLobby => NetworkingClient.InLobby;
        public static TypedLobby CurrentLobby => NetworkingClient.CurrentLobby;
        public static Room CurrentRoom => NetworkingClient.CurrentRoom;
        public static Player LocalPlayer => NetworkingClient.LocalPlayer;
        public static Player MasterClient => CurrentRoom?.GetPlayer(CurrentRoom.MasterClientId);
        public static bool IsMasterClient => OfflineMode || (InRoom && CurrentRoom.MasterClientId == LocalPlayer.ActorNumber);
        public static int CountOfPlayersOnMaster => NetworkingClient.PlayersOnMasterCount;
        public static int CountOfPlayersInRooms => NetworkingClient.PlayersInRoomsCount;
        public static int CountOfPlayers => NetworkingClient.PlayersInRoomsCount + NetworkingClient.PlayersOnMasterCount;
        public static int CountOfRooms => NetworkingClient.RoomsCount;
        public static string ServerAddress => NetworkingClient.MasterServerAddress ?? "";

        public static Player[] PlayerList
        {
            get
            {
                var room = CurrentRoom;
                return room == null ? new Player[0] : room.Players.Values.OrderBy(p => p.ActorNumber).ToArray();
            }
        }

        public static Player[] PlayerListOthers
        {
            get
            {
                var room = CurrentRoom;
                return room == null ? new Player[0] : room.Players.Values.Where(p => !p.IsLocal).OrderBy(p => p.ActorNumber).ToArray();
            }
        }

        public static string NickName
        {
            get { return NetworkingClient.NickName; }
            set { NetworkingClient.NickName = value; }
        }

        public static AuthenticationValues AuthValues
        {
            get { return NetworkingClient.AuthValues; }
            set { NetworkingClient.AuthValues = value; }
        }

        public static int SendRate
        {
            get { return sendRate; }
            set { sendRate = value; if (serializationRate > sendRate) serializationRate = sendRate; }
        }

        public static int SerializationRate
        {
            get { return serializationRate; }
            set { serializationRate = value > sendRate ? sendRate : value; }
        }

        public static bool OfflineMode
        {
            get { return offlineMode; }
            set
            {
                if (value == offlineMode) return;
                if (value && NetworkingClient.IsConnected)
                {
                    UnityEngine.Debug.LogError("Can't start OFFLINE mode while connected!");
                    return;
                }
                offlineMode = value;
                PhotonHandler.Ensure();
                if (value) NetworkingClient.ConnectToMasterServer();
                else NetworkingClient.DisconnectImmediately(DisconnectCause.DisconnectByClientLogic);
            }
        }

        /// <summary>Seconds since start, as the server clock.</summary>
        public static double Time => clock.ElapsedMilliseconds / 1000.0;
        public static int ServerTimestamp => (int)clock.ElapsedMilliseconds;

        public static int GetPing() { return NetworkingClient.LoadBalancingPeer.RoundTripTime; }

        // ---- callbacks ----

        public static void AddCallbackTarget(object target)
        {
            if (target is PhotonView) return;
            NetworkingClient.AddCallbackTarget(target);
        }

        public static void RemoveCallbackTarget(object target)
        {
            NetworkingClient.RemoveCallbackTarget(target);
        }

        // ---- connection ----

        public static bool ConnectUsingSettings()
        {
            return ConnectUsingSettings(PhotonServerSettings.AppSettings, PhotonServerSettings.StartInOfflineMode);
        }

        public static bool ConnectUsingSettings(AppSettings appSettings, bool startInOfflineMode = false)
        {
            if (NetworkingClient.IsConnected)
            {
                UnityEngine.Debug.LogWarning("ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'. Current state: " + NetworkingClient.State);
                return false;
            }
            PhotonHandler.Ensure();
            if (startInOfflineMode)
            {
                OfflineMode = true;
                return true;
            }
            if (OfflineMode) OfflineMode = false;
            if (appSettings == null || (string.IsNullOrEmpty(appSettings.AppIdRealtime) && !appSettings.IsMasterServerAddress))
            {
                UnityEngine.Debug.LogError("Can't connect: no AppId for Realtime set in the server settings.");
                return false;
            }
            if (!string.IsNullOrEmpty(GameVersion)) appSettings.AppVersion = GameVersion;
            return NetworkingClient.ConnectUsingSettings(appSettings);
        }

        public static bool ConnectToMaster(string masterServerAddress, int port, string appID)
        {
            PhotonHandler.Ensure();
            var s = PhotonServerSettings.AppSettings;
            s.UseNameServer = false;
            s.Server = masterServerAddress;
            s.Port = port;
            s.AppIdRealtime = appID;
            return NetworkingClient.ConnectUsingSettings(s);
        }

        public static bool ConnectToRegion(string region)
        {
            PhotonHandler.Ensure();
            return NetworkingClient.ConnectToRegionMaster(region);
        }

        public static bool ConnectToBestCloudServer()
        {
            PhotonHandler.Ensure();
            return NetworkingClient.ConnectToRegionMaster(string.IsNullOrEmpty(PhotonServerSettings.AppSettings.FixedRegion) ? "eu" : PhotonServerSettings.AppSettings.FixedRegion);
        }

        public static bool Reconnect()
        {
            PhotonHandler.Ensure();
            return NetworkingClient.ConnectToMasterServer();
        }

        public static bool ReconnectAndRejoin()
        {
            return Reconnect();
        }

        public static void Disconnect()
        {
            if (OfflineMode)
            {
                OfflineMode = false;
                return;
            }
            NetworkingClient.Disconnect();
        }

        /// <summary>Leaves at once, as when the application quits.</summary>
        public static void ApplicationQuit()
        {
            offlineMode = false;
            NetworkingClient.DisconnectImmediately(DisconnectCause.ApplicationQuit);
        }

        public static void SendAllOutgoingCommands() { }

        public static void FetchServerTimestamp() { }

        // ---- lobby and rooms ----

        public static bool JoinLobby() { return JoinLobby(null); }

        public static bool JoinLobby(TypedLobby typedLobby)
        {
            if (OfflineMode) return false;
            return NetworkingClient.OpJoinLobby(typedLobby);
        }

        public static bool LeaveLobby() { return NetworkingClient.OpLeaveLobby(); }

        public static bool CreateRoom(string roomName, RoomOptions roomOptions = null, TypedLobby typedLobby = null, string[] expectedUsers = null)
        {
            if (OfflineMode)
            {
                NetworkingClient.EnterNewRoom(roomName ?? "offline room", roomOptions ?? new RoomOptions(), null, true, true);
                return true;
            }
            return NetworkingClient.OpCreateRoom(new EnterRoomParams { RoomName = roomName, RoomOptions = roomOptions, Lobby = typedLobby, ExpectedUsers = expectedUsers });
        }

        public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby, string[] expectedUsers = null)
        {
            if (OfflineMode)
            {
                NetworkingClient.EnterNewRoom(roomName ?? "offline room", roomOptions ?? new RoomOptions(), null, true, true);
                return true;
            }
            return NetworkingClient.OpJoinOrCreateRoom(new EnterRoomParams { RoomName = roomName, RoomOptions = roomOptions, Lobby = typedLobby, ExpectedUsers = expectedUsers });
        }

        public static bool JoinRoom(string roomName, string[] expectedUsers = null)
        {
            if (OfflineMode)
            {
                NetworkingClient.EnterNewRoom(roomName ?? "offline room", new RoomOptions(), null, false, true);
                return true;
            }
            return NetworkingClient.OpJoinRoom(new EnterRoomParams { RoomName = roomName, ExpectedUsers = expectedUsers });
        }

        public static bool RejoinRoom(string roomName) { return JoinRoom(roomName); }

        public static bool JoinRandomRoom() { return JoinRandomRoom(null, 0); }

        public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, int expectedMaxPlayers)
        {
            return JoinRandomRoom(expectedCustomRoomProperties, expectedMaxPlayers, MatchmakingMode.FillRoom, null, null);
        }

        public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, int expectedMaxPlayers, MatchmakingMode matchingType, TypedLobby typedLobby, string sqlLobbyFilter, string[] expectedUsers = null)
        {
            if (OfflineMode)
            {
                NetworkingClient.EnterNewRoom("offline room", new RoomOptions(), null, false, true);
                return true;
            }
            return NetworkingClient.OpJoinRandomRoom(new OpJoinRandomRoomParams
            {
                ExpectedCustomRoomProperties = expectedCustomRoomProperties,
                ExpectedMaxPlayers = expectedMaxPlayers,
                MatchingType = matchingType,
                TypedLobby = typedLobby,
                SqlLobbyFilter = sqlLobbyFilter,
                ExpectedUsers = expectedUsers
            });
        }

        public static bool JoinRandomOrCreateRoom(Hashtable expectedCustomRoomProperties = null, int expectedMaxPlayers = 0, MatchmakingMode matchingType = MatchmakingMode.FillRoom, TypedLobby typedLobby = null, string sqlLobbyFilter = null, string roomName = null, RoomOptions roomOptions = null, string[] expectedUsers = null)
        {
            return CreateRoom(roomName, roomOptions, typedLobby, expectedUsers);
        }

        public static bool LeaveRoom(bool becomeInactive = true)
        {
            if (!InRoom)
            {
                UnityEngine.Debug.LogWarning("PhotonNetwork.LeaveRoom() failed: not in a room. State: " + NetworkClientState);
                return false;
            }
            DestroyLocalViews();
            return NetworkingClient.OpLeaveRoom(becomeInactive);
        }

        public static bool FindFriends(string[] friendsToFind) { return NetworkingClient.OpFindFriends(friendsToFind); }

        public static bool SetMasterClient(Player masterClientPlayer) { return CurrentRoom != null && CurrentRoom.SetMasterClient(masterClientPlayer); }

        public static bool SetPlayerCustomProperties(Hashtable customProperties)
        {
            if (customProperties == null) customProperties = new Hashtable();
            return LocalPlayer.SetCustomProperties(customProperties);
        }

        public static void RemovePlayerCustomProperties(string[] customPropertiesToDelete)
        {
            if (customPropertiesToDelete == null) { LocalPlayer.CustomProperties = new Hashtable(); return; }
            foreach (var k in customPropertiesToDelete) LocalPlayer.CustomProperties.Remove(k);
        }

        // ---- events ----

        public static bool RaiseEvent(byte eventCode, object eventContent, RaiseEventOptions raiseEventOptions, SendOptions sendOptions)
        {
            if (!InRoom || eventCode >= 200)
            {
                UnityEngine.Debug.LogWarning("RaiseEvent(" + eventCode + ") failed. Your event is not being sent! Check if your are in a Room and the eventCode must be less than 200.");
                return false;
            }
            return NetworkingClient.OpRaiseEvent(eventCode, eventContent, raiseEventOptions, sendOptions);
        }

        // ---- networked objects ----

        public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group = 0, object[] data = null)
        {
            if (!InRoom)
            {
                UnityEngine.Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room. Current connectionStateDetailed: " + NetworkClientState);
                return null;
            }
            return NetworkInstantiate(prefabName, position, rotation, group, data, false);
        }

        public static GameObject InstantiateRoomObject(string prefabName, Vector3 position, Quaternion rotation, byte group = 0, object[] data = null)
        {
            if (!InRoom || !IsMasterClient) return null;
            return NetworkInstantiate(prefabName, position, rotation, group, data, true);
        }

        // The networked object made on this client; its views are the owner's (another client's player when it instantiates it).
        internal static GameObject NetworkInstantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data, bool roomObject, Player owner = null)
        {
            owner = owner ?? LocalPlayer;
            var go = PrefabPool.Instantiate(prefabName, position, rotation);
            if (go == null) return null;
            foreach (var view in go.GetComponentsInChildren<PhotonView>(true))
            {
                view.ViewID = AllocateViewID(roomObject ? 0 : owner.ActorNumber);
                view.InstantiationData = data;
                view.Group = group;
                view.prefabName = prefabName;
                view.SetOwnerInternal(roomObject ? null : owner, roomObject ? 0 : owner.ActorNumber);
                view.isRuntimeInstantiated = true;
            }
            if (!go.activeSelf) go.SetActive(true);
            return go;
        }

        public static int AllocateViewID(bool roomObject) { return AllocateViewID(roomObject ? 0 : LocalPlayer.ActorNumber); }

        public static int AllocateViewID(int ownerId)
        {
            int owner = ownerId < 0 ? 0 : ownerId;
            int id;
            do { lastViewId++; id = owner * 1000 + lastViewId % 1000; } while (lastViewId % 1000 == 0 || views.ContainsKey(id));
            return id;
        }

        public static bool AllocateRoomViewID(PhotonView view) { view.ViewID = AllocateViewID(0); return true; }

        public static void Destroy(PhotonView targetView)
        {
            if (targetView != null) Destroy(targetView.gameObject);
        }

        public static void Destroy(GameObject targetGo)
        {
            if (targetGo == null) return;
            foreach (var v in targetGo.GetComponentsInChildren<PhotonView>(true)) UnregisterView(v);
            PrefabPool.Destroy(targetGo);
        }

        public static void DestroyPlayerObjects(Player targetPlayer) { if (targetPlayer != null) DestroyPlayerObjects(targetPlayer.ActorNumber); }

        public static void DestroyPlayerObjects(int targetPlayerId)
        {
            foreach (var v in views.Values.ToArray())
                if (v != null && v.OwnerActorNr == targetPlayerId && v.isRuntimeInstantiated) Destroy(v.gameObject);
        }

        public static void DestroyAll()
        {
            foreach (var v in views.Values.ToArray())
                if (v != null && v.isRuntimeInstantiated) Destroy(v.gameObject);
        }

        private static void DestroyLocalViews()
        {
            foreach (var v in views.Values.ToArray())
                if (v != null && v.isRuntimeInstantiated && v.IsMine) Destroy(v.gameObject);
        }

        public static PhotonView GetPhotonView(int viewID)
        {
            return views.TryGetValue(viewID, out var v) && v != null ? v : null;
        }

        internal static void RegisterView(PhotonView view)
        {
            if (view.ViewID != 0) views[view.ViewID] = view;
        }

        internal static void UnregisterView(PhotonView view)
        {
            if (view.ViewID != 0 && views.TryGetValue(view.ViewID, out var v) && v == view) views.Remove(view.ViewID);
        }

        public static void SetInterestGroups(byte group, bool enabled)
        {
            if (enabled) NetworkingClient.OpChangeGroups(null, new[] { group });
            else NetworkingClient.OpChangeGroups(new[] { group }, null);
        }

        public static void SetSendingEnabled(byte group, bool enabled) { }

        public static void RemoveRPCs(Player targetPlayer) { }
        public static void RemoveRPCs(PhotonView targetPhotonView) { }
        public static void RemoveBufferedRPCs(int viewId = 0, string methodName = null, int[] callersActorNumbers = null) { }
        public static bool CloseConnection(Player kickPlayer) { return false; }
    }
}
