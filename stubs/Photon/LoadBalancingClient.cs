// Stand-in for Photon Realtime's LoadBalancingClient: an in-process server; other clients' players join this client's room, leave it and send to it only through the host's calls (JoinOtherPlayer …).
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;

namespace Photon.Realtime
{
    /// <summary>
    /// Keeps the connection state, the lobby and the current room. Operations are answered as the
    /// server would answer a lone client; the answers (callbacks) are queued and handed out by Service(),
    /// which the frame loop calls.
    /// </summary>
    public class LoadBalancingClient
    {
        private readonly Queue<Action> pending = new Queue<Action>();
        private readonly List<object> callbackTargets = new List<object>();
        private ClientState state = ClientState.PeerCreated;
        private bool inLobby;

        public LoadBalancingPeer LoadBalancingPeer { get; } = new LoadBalancingPeer();
        public AppSettings AppSettings { get; set; } = new AppSettings();
        public AuthenticationValues AuthValues { get; set; }
        public string AppId { get; set; }
        public string AppVersion { get; set; }
        public string NameServerHost = "ns.photonengine.io";
        public string MasterServerAddress { get; set; }
        public string GameServerAddress { get; protected internal set; }
        public string CloudRegion { get; private set; }
        public string CurrentCluster { get; private set; }
        public ServerConnection Server { get; private set; } = ServerConnection.NameServer;
        public DisconnectCause DisconnectedCause { get; protected set; } = DisconnectCause.None;
        public TypedLobby CurrentLobby { get; internal set; } = TypedLobby.Default;
        public Room CurrentRoom { get; set; }
        public Player LocalPlayer { get; internal set; }
        public bool EnableLobbyStatistics;
        public int PlayersOnMasterCount { get; internal set; }
        public int PlayersInRoomsCount { get; internal set; }
        public int RoomsCount { get; internal set; }
        public bool IsUsingNameServer { get; set; } = true;
        public ConnectionProtocol ExpectedProtocol;

        /// <summary>Handed each event that reaches this client.</summary>
        public event Action<EventData> EventReceived;

        /// <summary>Raised on every state change with (previous, new).</summary>
        public event Action<ClientState, ClientState> StateChanged;

        public event Action<OperationResponse> OpResponseReceived;

        public LoadBalancingClient(ConnectionProtocol protocol = ConnectionProtocol.Udp)
        {
            LocalPlayer = new Player(string.Empty, -1, true) { client = this };
            LoadBalancingPeer.TransportProtocol = protocol;
        }

        public ClientState State
        {
            get { return state; }
            set
            {
                if (state == value) return;
                var previous = state;
                state = value;
                StateChanged?.Invoke(previous, state);
            }
        }

        public string NickName
        {
            get { return LocalPlayer.NickName; }
            set { LocalPlayer.NickName = value; }
        }

        public string UserId
        {
            get { return AuthValues?.UserId; }
            set
            {
                if (AuthValues == null) AuthValues = new AuthenticationValues(value);
                else AuthValues.UserId = value;
                LocalPlayer.UserId = value;
            }
        }

        public bool IsConnected => state != ClientState.PeerCreated && state != ClientState.Disconnected && state != ClientState.Disconnecting;

        public bool IsConnectedAndReady
        {
            get
            {
                switch (state)
                {
                    case ClientState.ConnectedToMasterServer:
                    case ClientState.JoinedLobby:
                    case ClientState.Joined:
                    case ClientState.ConnectedToGameServer:
                    case ClientState.ConnectedToNameServer:
                        return true;
                    default:
                        return false;
                }
            }
        }

        public bool InLobby => state == ClientState.JoinedLobby && inLobby;
        public bool InRoom => state == ClientState.Joined && CurrentRoom != null;

        /// <summary>
        /// Always false in this stub; in Photon it is true while a friend-list request waits for
        /// its answer.
        /// </summary>
        public bool IsFetchingFriendList => false;

        // ---- callback targets ----

        public void AddCallbackTarget(object target)
        {
            if (target != null && !callbackTargets.Contains(target)) callbackTargets.Add(target);
        }

        public void RemoveCallbackTarget(object target)
        {
            callbackTargets.Remove(target);
        }

        private void ForEach<T>(Action<T> call) where T : class
        {
            foreach (var t in callbackTargets.ToArray())
            {
                if (t is T typed && callbackTargets.Contains(t)) call(typed);
            }
        }

        private void Enqueue(Action action)
        {
            lock (pending) pending.Enqueue(action);
        }

        /// <summary>Hands out the queued answers; called once a frame.</summary>
        public void Service()
        {
            int count;
            lock (pending) count = pending.Count;
            for (int i = 0; i < count; i++)
            {
                Action a;
                lock (pending)
                {
                    if (pending.Count == 0) break;
                    a = pending.Dequeue();
                }
                a();
            }
        }

        /// <summary>
        /// Both always return false here; in Photon they return true while more commands remain to
        /// be dispatched or sent.
        /// </summary>
        public bool DispatchIncomingCommands() { Service(); return false; }
        public bool SendOutgoingCommands() { return false; }

        // ---- connection ----

        public bool ConnectUsingSettings(AppSettings appSettings)
        {
            if (IsConnected) return false;
            if (appSettings != null) AppSettings = appSettings;
            AppId = AppSettings.AppIdRealtime;
            AppVersion = AppSettings.AppVersion;
            IsUsingNameServer = AppSettings.UseNameServer;
            LoadBalancingPeer.DebugOut = AppSettings.NetworkLogging;
            if (AppSettings.IsMasterServerAddress)
            {
                MasterServerAddress = AppSettings.Port > 0 ? AppSettings.Server + ":" + AppSettings.Port : AppSettings.Server;
                CloudRegion = null;
                return ConnectToMasterServer();
            }
            // With no fixed region this stub always picks "eu". Photon pings the regions and picks
            // the best one.
            CloudRegion = string.IsNullOrEmpty(AppSettings.FixedRegion) ? "eu" : AppSettings.FixedRegion;
            return ConnectToRegionMaster(CloudRegion);
        }

        public virtual bool ConnectToMasterServer()
        {
            if (IsConnected) return false;
            DisconnectedCause = DisconnectCause.None;
            State = ClientState.ConnectingToMasterServer;
            Server = ServerConnection.MasterServer;
            Enqueue(() =>
            {
                if (state != ClientState.ConnectingToMasterServer) return;
                State = ClientState.ConnectedToMasterServer;
                PlayersOnMasterCount = 1;
                ForEach<IConnectionCallbacks>(c => c.OnConnected());
                ForEach<IConnectionCallbacks>(c => c.OnConnectedToMaster());
            });
            return true;
        }

        public bool ConnectToNameServer()
        {
            if (IsConnected) return false;
            State = ClientState.ConnectingToNameServer;
            Server = ServerConnection.NameServer;
            Enqueue(() =>
            {
                if (state != ClientState.ConnectingToNameServer) return;
                State = ClientState.ConnectedToNameServer;
                ForEach<IConnectionCallbacks>(c => c.OnConnected());
            });
            return true;
        }

        public bool ConnectToRegionMaster(string region)
        {
            if (string.IsNullOrEmpty(region)) return false;
            CloudRegion = region;
            if (state == ClientState.ConnectedToNameServer) state = ClientState.Disconnected;
            return ConnectToMasterServer();
        }

        public void Disconnect(DisconnectCause cause = DisconnectCause.DisconnectByClientLogic)
        {
            if (state == ClientState.Disconnected || state == ClientState.PeerCreated) return;
            State = ClientState.Disconnecting;
            // (done already when the client was disconnected at once in between)
            Enqueue(() => { if (state == ClientState.Disconnecting) DisconnectNow(cause); });
        }

        private void DisconnectNow(DisconnectCause cause)
        {
            bool wasInRoom = CurrentRoom != null;
            LeaveRoomState();
            inLobby = false;
            DisconnectedCause = cause;
            PlayersOnMasterCount = 0;
            State = ClientState.Disconnected;
            if (wasInRoom) ForEach<IMatchmakingCallbacks>(c => c.OnLeftRoom());
            ForEach<IConnectionCallbacks>(c => c.OnDisconnected(cause));
        }

        /// <summary>Drops the connection at once (as on quitting).</summary>
        public void SimulateConnectionLoss(bool simulateTimeout)
        {
            if (!IsConnected) return;
            DisconnectNow(simulateTimeout ? DisconnectCause.ClientTimeout : DisconnectCause.Exception);
        }

        internal void DisconnectImmediately(DisconnectCause cause)
        {
            if (state == ClientState.Disconnected || state == ClientState.PeerCreated) return;
            DisconnectNow(cause);
        }

        private bool IsOnMaster => state == ClientState.ConnectedToMasterServer || state == ClientState.JoinedLobby;

        // ---- lobby ----

        public bool OpJoinLobby(TypedLobby lobby)
        {
            if (!IsOnMaster) return false;
            CurrentLobby = lobby ?? TypedLobby.Default;
            State = ClientState.JoiningLobby;
            Enqueue(() =>
            {
                if (state != ClientState.JoiningLobby) return;
                inLobby = true;
                State = ClientState.JoinedLobby;
                ForEach<ILobbyCallbacks>(c => c.OnJoinedLobby());
                // The room list is always empty because this server holds no other rooms. Photon
                // sends the lobby's open rooms.
                ForEach<ILobbyCallbacks>(c => c.OnRoomListUpdate(new List<RoomInfo>()));
            });
            return true;
        }

        public bool OpLeaveLobby()
        {
            if (state != ClientState.JoinedLobby) return false;
            Enqueue(() =>
            {
                if (state != ClientState.JoinedLobby) return;
                inLobby = false;
                State = ClientState.ConnectedToMasterServer;
                ForEach<ILobbyCallbacks>(c => c.OnLeftLobby());
            });
            return true;
        }

        // ---- rooms ----

        public bool OpCreateRoom(EnterRoomParams enterRoomParams)
        {
            if (!IsOnMaster) return false;
            var p = enterRoomParams ?? new EnterRoomParams();
            string name = string.IsNullOrEmpty(p.RoomName) ? Guid.NewGuid().ToString() : p.RoomName;
            EnterNewRoom(name, p.RoomOptions ?? new RoomOptions(), p.PlayerProperties, true);
            return true;
        }

        public bool OpJoinOrCreateRoom(EnterRoomParams enterRoomParams)
        {
            if (!IsOnMaster || enterRoomParams == null || string.IsNullOrEmpty(enterRoomParams.RoomName)) return false;
            EnterNewRoom(enterRoomParams.RoomName, enterRoomParams.RoomOptions ?? new RoomOptions(), enterRoomParams.PlayerProperties, true);
            return true;
        }

        /// <summary>Nobody else keeps rooms open on this server, so a named room can't be found.</summary>
        public bool OpJoinRoom(EnterRoomParams enterRoomParams)
        {
            if (!IsOnMaster || enterRoomParams == null || string.IsNullOrEmpty(enterRoomParams.RoomName)) return false;
            State = ClientState.Joining;
            Enqueue(() =>
            {
                State = inLobby ? ClientState.JoinedLobby : ClientState.ConnectedToMasterServer;
                ForEach<IMatchmakingCallbacks>(c => c.OnJoinRoomFailed(ErrorCode.GameDoesNotExist, "Game does not exist"));
            });
            return true;
        }

        public bool OpRejoinRoom(string roomName)
        {
            return OpJoinRoom(new EnterRoomParams { RoomName = roomName });
        }

        public bool OpJoinRandomRoom(OpJoinRandomRoomParams opJoinRandomRoomParams = null)
        {
            if (!IsOnMaster) return false;
            State = ClientState.Joining;
            Enqueue(() =>
            {
                State = inLobby ? ClientState.JoinedLobby : ClientState.ConnectedToMasterServer;
                ForEach<IMatchmakingCallbacks>(c => c.OnJoinRandomFailed(ErrorCode.NoRandomMatchFound, "No match found"));
            });
            return true;
        }

        public bool OpJoinRandomOrCreateRoom(OpJoinRandomRoomParams opJoinRandomRoomParams, EnterRoomParams createRoomParams)
        {
            // The random-join parameters are ignored and a room is always created. Photon first
            // tries to join a matching room.
            return OpCreateRoom(createRoomParams);
        }

        /// <summary>Makes a room with the local player alone in it (actor 1, master client).</summary>
        internal void EnterNewRoom(string name, RoomOptions options, Hashtable playerProperties, bool raiseCreated, bool offline = false)
        {
            State = ClientState.Joining;
            Server = ServerConnection.GameServer;
            Enqueue(() =>
            {
                if (state != ClientState.Joining) return;
                var room = new Room(name, options, offline) { client = this };
                room.masterClientId = 1;
                LocalPlayer.ActorNumber = 1;
                LocalPlayer.client = this;
                if (string.IsNullOrEmpty(LocalPlayer.UserId)) LocalPlayer.UserId = AuthValues?.UserId ?? Guid.NewGuid().ToString();
                if (playerProperties != null) RoomInfo.MergeStringKeys(LocalPlayer.CustomProperties, playerProperties);
                room.StorePlayer(LocalPlayer);
                CurrentRoom = room;
                inLobby = false;
                RoomsCount = 1;
                PlayersInRoomsCount = 1;
                State = ClientState.Joined;
                if (raiseCreated) ForEach<IMatchmakingCallbacks>(c => c.OnCreatedRoom());
                ForEach<IMatchmakingCallbacks>(c => c.OnJoinedRoom());
            });
        }

        /// <summary>
        /// becomeInactive and sendAuthCookie are ignored here. In Photon, becomeInactive keeps the
        /// player in the room as inactive so it can rejoin.
        /// </summary>
        public bool OpLeaveRoom(bool becomeInactive, bool sendAuthCookie = false)
        {
            if (CurrentRoom == null || state != ClientState.Joined) return false;
            State = ClientState.Leaving;
            Enqueue(() =>
            {
                if (state != ClientState.Leaving) return;
                bool offline = CurrentRoom != null && CurrentRoom.IsOffline;
                LeaveRoomState();
                Server = ServerConnection.MasterServer;
                State = ClientState.ConnectedToMasterServer;
                ForEach<IMatchmakingCallbacks>(c => c.OnLeftRoom());
                if (!offline) ForEach<IConnectionCallbacks>(c => c.OnConnectedToMaster());
            });
            return true;
        }

        private void LeaveRoomState()
        {
            if (CurrentRoom == null) return;
            CurrentRoom = null;
            LocalPlayer.ActorNumber = -1;
            RoomsCount = 0;
            PlayersInRoomsCount = 0;
        }

        public bool OpChangeGroups(byte[] groupsToRemove, byte[] groupsToAdd)
        {
            if (groupsToAdd != null) foreach (var g in groupsToAdd) listenedGroups.Add(g);
            if (groupsToRemove != null)
            {
                if (groupsToRemove.Length == 0) listenedGroups.Clear();
                else foreach (var g in groupsToRemove) listenedGroups.Remove(g);
            }
            return IsConnectedAndReady;
        }

        private readonly HashSet<byte> listenedGroups = new HashSet<byte>();

        public bool OpFindFriends(string[] friendsToFind)
        {
            if (!IsOnMaster || friendsToFind == null) return false;
            Enqueue(() =>
            {
                var list = new List<FriendInfo>();
                // Only this client's own user id is reported online. Photon reports each friend's
                // real status and room.
                foreach (var f in friendsToFind) list.Add(new FriendInfo { UserId = f, IsOnline = f == UserId });
                ForEach<IMatchmakingCallbacks>(c => c.OnFriendListUpdate(list));
            });
            return true;
        }

        // ---- events ----

        /// <summary>The RPCs this client sent to other players: the target actor (0: all the others) and the RPC's parameters.</summary>
        public readonly List<KeyValuePair<int, object[]>> SentRpcs = new List<KeyValuePair<int, object[]>>();

        /// <summary>Delivers an event to this client's listeners when the receivers include the local player.</summary>
        public virtual bool OpRaiseEvent(byte eventCode, object customEventContent, RaiseEventOptions raiseEventOptions, SendOptions sendOptions)
        {
            if (!InRoom) return false;
            var opts = raiseEventOptions ?? RaiseEventOptions.Default;
            // Cache removal succeeds without doing anything, and no event is kept for later
            // joiners, unlike the room cache in Photon.
            if (opts.CachingOption == EventCaching.RemoveFromRoomCache || opts.CachingOption == EventCaching.RemoveCache) return true;
            bool toLocal;
            if (opts.TargetActors != null) toLocal = Array.IndexOf(opts.TargetActors, LocalPlayer.ActorNumber) >= 0;
            else if (opts.Receivers == ReceiverGroup.All) toLocal = true;
            else if (opts.Receivers == ReceiverGroup.MasterClient) toLocal = LocalPlayer.IsMasterClient;
            else toLocal = false;
            if (opts.InterestGroup != 0 && !listenedGroups.Contains(opts.InterestGroup)) toLocal = false;
            if (!toLocal) return true;
            var ev = new EventData { Code = eventCode, Sender = LocalPlayer.ActorNumber, CustomData = customEventContent };
            ev.Parameters[ev.SenderKey] = ev.Sender;
            ev.Parameters[ev.CustomDataKey] = customEventContent;
            Enqueue(() => DeliverEvent(ev));
            return true;
        }

        internal void DeliverEvent(EventData ev)
        {
            EventReceived?.Invoke(ev);
            ForEach<IOnEventCallback>(c => c.OnEvent(ev));
        }

        // ---- property changes (called by Room and Player) ----

        internal void QueueRoomPropertiesUpdate(Hashtable changed)
        {
            if (!InRoom) return;
            Enqueue(() => ForEach<IInRoomCallbacks>(c => c.OnRoomPropertiesUpdate(changed)));
        }

        internal void QueuePlayerPropertiesUpdate(Player player, Hashtable changed)
        {
            Enqueue(() => ForEach<IInRoomCallbacks>(c => c.OnPlayerPropertiesUpdate(player, changed)));
        }

        internal void QueueMasterClientSwitched(Player newMaster)
        {
            Enqueue(() => ForEach<IInRoomCallbacks>(c => c.OnMasterClientSwitched(newMaster)));
        }

        // ---- the host: another client's player in this client's room ----

        /// <summary>Another client's player joins the current room with its properties (the next actor number); the room's
        /// callbacks hear of it on the next frame, as from the server.</summary>
        public Player JoinOtherPlayer(string userId, string nickName, Hashtable properties = null)
        {
            int actor = 1;
            foreach (int taken in CurrentRoom.Players.Keys) actor = Math.Max(actor, taken + 1);
            var player = new Player(nickName, actor, false) { client = this, UserId = userId };
            if (properties != null) RoomInfo.MergeStringKeys(player.CustomProperties, properties);
            CurrentRoom.StorePlayer(player);
            Enqueue(() => ForEach<IInRoomCallbacks>(c => c.OnPlayerEnteredRoom(player)));
            return player;
        }

        /// <summary>The other client's player leaves the current room; the room's callbacks hear of it on the next frame.</summary>
        public void LeaveOtherPlayer(Player player)
        {
            CurrentRoom.RemovePlayer(player);
            Enqueue(() => ForEach<IInRoomCallbacks>(c => c.OnPlayerLeftRoom(player)));
        }

        /// <summary>The other client's player raises an event that reaches this client.</summary>
        public void RaiseEventFrom(Player sender, byte eventCode, object customEventContent)
        {
            var ev = new EventData { Code = eventCode, Sender = sender.ActorNumber, CustomData = customEventContent };
            ev.Parameters[ev.SenderKey] = ev.Sender;
            ev.Parameters[ev.CustomDataKey] = customEventContent;
            Enqueue(() => DeliverEvent(ev));
        }

        /// <summary>The other client's player instantiates a networked prefab (PhotonNetwork.Instantiate), which appears on this
        /// client as that player's.</summary>
        public void InstantiateFrom(Player sender, string prefabName)
        {
            Enqueue(() => Photon.Pun.PhotonNetwork.NetworkInstantiate(prefabName, UnityEngine.Vector3.zero, UnityEngine.Quaternion.identity, 0, null, false, sender));
        }

        /// <summary>The other client's player calls an RPC on the view of that id, which reaches this client.</summary>
        public void RpcFrom(Player sender, int viewId, string methodName, params object[] parameters)
        {
            Enqueue(() =>
            {
                var view = Photon.Pun.PhotonNetwork.GetPhotonView(viewId);
                view.ExecuteRpc(methodName, parameters ?? new object[0], new Photon.Pun.PhotonMessageInfo(sender, Photon.Pun.PhotonNetwork.ServerTimestamp, view));
            });
        }

        public bool OpSetCustomPropertiesOfRoom(Hashtable propertiesToSet, Hashtable expectedProperties = null, WebFlags webFlags = null)
        {
            return CurrentRoom != null && CurrentRoom.SetCustomProperties(propertiesToSet, expectedProperties, webFlags);
        }

        public bool OpSetCustomPropertiesOfActor(int actorNr, Hashtable propertiesToSet, Hashtable expectedProperties = null, WebFlags webFlags = null)
        {
            var p = CurrentRoom?.GetPlayer(actorNr);
            return p != null && p.SetCustomProperties(propertiesToSet, expectedProperties, webFlags);
        }
    }
}
