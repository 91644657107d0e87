// Stand-in for Photon Realtime's Player, RoomInfo and Room (Photon.Realtime).
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;

namespace Photon.Realtime
{
    public class Player
    {
        internal LoadBalancingClient client;
        private string nickName = string.Empty;

        public int ActorNumber { get; internal set; }
        public readonly bool IsLocal;
        public string UserId { get; internal set; }
        public bool IsInactive { get; internal set; }
        public Hashtable CustomProperties { get; set; } = new Hashtable();
        public object TagObject;
        public bool HasRejoined { get; internal set; }

        internal Player(string nickName, int actorNumber, bool isLocal)
        {
            this.nickName = nickName ?? string.Empty;
            ActorNumber = actorNumber;
            IsLocal = isLocal;
        }

        public string NickName
        {
            get { return nickName; }
            set { nickName = value ?? string.Empty; }
        }

        protected internal Room RoomReference => client?.CurrentRoom;

        public bool IsMasterClient => RoomReference != null && RoomReference.MasterClientId == ActorNumber;

        public Player Get(int id) { return RoomReference?.GetPlayer(id); }

        public Player GetNext() { return GetNextFor(ActorNumber); }

        public Player GetNextFor(int currentPlayerId)
        {
            var room = RoomReference;
            if (room == null || room.Players.Count < 2) return null;
            var ids = room.Players.Keys.OrderBy(i => i).ToList();
            foreach (var id in ids) if (id > currentPlayerId) return room.Players[id];
            return room.Players[ids[0]];
        }

        /// <summary>Merges the given properties (null values remove keys) and tells the room's listeners.</summary>
        public bool SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, WebFlags webFlags = null)
        {
            if (propertiesToSet == null || propertiesToSet.Count == 0) return false;
            if (expectedValues != null)
            {
                foreach (var kv in expectedValues)
                    if (!Equals(CustomProperties[kv.Key], kv.Value)) return false;
            }
            var changed = RoomInfo.MergeStringKeys(CustomProperties, propertiesToSet);
            if (client != null && client.InRoom && RoomReference.Players.ContainsKey(ActorNumber))
                client.QueuePlayerPropertiesUpdate(this, changed);
            return true;
        }

        public override string ToString() { return "#" + ActorNumber.ToString("00") + " '" + NickName + "'"; }
        public string ToStringFull() { return ToString() + (IsInactive ? " (inactive)" : "") + " " + CustomProperties; }

        public override bool Equals(object p) { return p is Player pp && GetHashCode() == pp.GetHashCode(); }
        public override int GetHashCode() { return ActorNumber; }
    }

    public class RoomInfo
    {
        public bool RemovedFromList;
        protected int maxPlayers;
        protected int emptyRoomTtl;
        protected int playerTtl;
        protected string[] expectedUsers;
        protected bool isOpen = true;
        protected bool isVisible = true;
        protected string name;
        protected internal int masterClientId;
        protected string[] propertiesListedInLobby;
        private readonly Hashtable customProperties = new Hashtable();

        public Hashtable CustomProperties => customProperties;
        public string Name => name;
        public int PlayerCount { get; protected internal set; }
        public int MaxPlayers => maxPlayers;
        public bool IsOpen => isOpen;
        public bool IsVisible => isVisible;

        protected internal RoomInfo(string roomName, Hashtable roomProperties)
        {
            name = roomName;
            if (roomProperties != null) MergeStringKeys(customProperties, roomProperties);
        }

        internal static Hashtable MergeStringKeys(Hashtable target, Hashtable source)
        {
            var changed = new Hashtable();
            foreach (var kv in source)
            {
                if (!(kv.Key is string)) continue;
                if (kv.Value == null) target.Remove(kv.Key);
                else target[kv.Key] = kv.Value;
                changed[kv.Key] = kv.Value;
            }
            return changed;
        }

        public override bool Equals(object other) { return other is RoomInfo r && Name == r.Name; }
        public override int GetHashCode() { return name != null ? name.GetHashCode() : 0; }
        public override string ToString() { return string.Format("Room: '{0}' {1},{2} {4}/{3} players.", name, isVisible ? "visible" : "hidden", isOpen ? "open" : "closed", maxPlayers, PlayerCount); }
    }

    public class Room : RoomInfo
    {
        internal LoadBalancingClient client;

        public Dictionary<int, Player> Players { get; private set; } = new Dictionary<int, Player>();
        public bool IsOffline { get; internal set; }
        public bool BroadcastPropertiesChangeToAll { get; internal set; } = true;
        public bool SuppressRoomEvents { get; internal set; }
        public bool SuppressPlayerInfo { get; internal set; }
        public bool PublishUserId { get; internal set; }
        public bool DeleteNullProperties { get; internal set; }
        public bool AutoCleanUp { get; internal set; } = true;
        public string[] Plugins { get; internal set; }
        public string[] ExpectedUsers => expectedUsers;
        public string[] PropertiesListedInLobby => propertiesListedInLobby;
        public int MasterClientId => masterClientId;

        public Room(string roomName, RoomOptions options, bool isOffline = false) : base(roomName, options?.CustomRoomProperties)
        {
            IsOffline = isOffline;
            if (options != null)
            {
                isVisible = options.IsVisible;
                isOpen = options.IsOpen;
                maxPlayers = options.MaxPlayers;
                playerTtl = options.PlayerTtl;
                emptyRoomTtl = options.EmptyRoomTtl;
                propertiesListedInLobby = options.CustomRoomPropertiesForLobby;
                PublishUserId = options.PublishUserId;
                DeleteNullProperties = options.DeleteNullProperties;
                BroadcastPropertiesChangeToAll = options.BroadcastPropsChangeToAll;
                SuppressRoomEvents = options.SuppressRoomEvents;
                AutoCleanUp = options.CleanupCacheOnLeave;
                Plugins = options.Plugins;
            }
        }

        public new string Name
        {
            get { return name; }
            internal set { name = value; }
        }

        public new int PlayerCount => Players.Count;

        public new bool IsOpen
        {
            get { return isOpen; }
            set { isOpen = value; }
        }

        public new bool IsVisible
        {
            get { return isVisible; }
            set { isVisible = value; }
        }

        public new int MaxPlayers
        {
            get { return maxPlayers; }
            set { maxPlayers = value; }
        }

        public int PlayerTtl
        {
            get { return playerTtl; }
            set { playerTtl = value; }
        }

        public int EmptyRoomTtl
        {
            get { return emptyRoomTtl; }
            set { emptyRoomTtl = value; }
        }

        public Player GetPlayer(int id, bool findMaster = false)
        {
            int key = findMaster && id == 0 ? masterClientId : id;
            return Players.TryGetValue(key, out var p) ? p : null;
        }

        internal void StorePlayer(Player player)
        {
            Players[player.ActorNumber] = player;
            base.PlayerCount = Players.Count;
        }

        internal void RemovePlayer(Player player)
        {
            Players.Remove(player.ActorNumber);
            base.PlayerCount = Players.Count;
        }

        /// <summary>Merges the given properties (null values remove keys) and tells the room's listeners.</summary>
        public virtual bool SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedProperties = null, WebFlags webFlags = null)
        {
            if (propertiesToSet == null || propertiesToSet.Count == 0) return false;
            if (expectedProperties != null)
            {
                foreach (var kv in expectedProperties)
                    if (!Equals(CustomProperties[kv.Key], kv.Value)) return false;
            }
            var changed = MergeStringKeys(CustomProperties, propertiesToSet);
            client?.QueueRoomPropertiesUpdate(changed);
            return true;
        }

        public bool SetPropertiesListedInLobby(string[] lobbyProps)
        {
            propertiesListedInLobby = lobbyProps;
            return true;
        }

        public bool SetMasterClient(Player masterClientPlayer)
        {
            if (masterClientPlayer == null || !Players.ContainsKey(masterClientPlayer.ActorNumber)) return false;
            if (masterClientId == masterClientPlayer.ActorNumber) return true;
            masterClientId = masterClientPlayer.ActorNumber;
            client?.QueueMasterClientSwitched(masterClientPlayer);
            return true;
        }

        public bool ClearExpectedUsers() { expectedUsers = new string[0]; return true; }
        public bool SetExpectedUsers(string[] newExpectedUsers) { expectedUsers = newExpectedUsers; return true; }

        public override string ToString() { return string.Format("Room: '{0}' {1},{2} {4}/{3} players.", name, isVisible ? "visible" : "hidden", isOpen ? "open" : "closed", maxPlayers, PlayerCount); }
    }
}
