// Stand-in for Photon PUN 2's PhotonView, MonoBehaviourPun(Callbacks), PunRPC and stream types.
using System;
using System.Collections.Generic;
using System.Reflection;
using ExitGames.Client.Photon;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Pun
{
    [AttributeUsage(AttributeTargets.Method)]
    public class PunRPC : Attribute { }

    public enum ViewSynchronization { Off, ReliableDeltaCompressed, Unreliable, UnreliableOnChange }
    public enum OwnershipOption { Fixed, Takeover, Request }

    public struct PhotonMessageInfo
    {
        private readonly int timeInt;
        public readonly Player Sender;
        public readonly PhotonView photonView;

        public PhotonMessageInfo(Player player, int timestamp, PhotonView view)
        {
            Sender = player;
            timeInt = timestamp;
            photonView = view;
        }

        public double SentServerTime => (uint)timeInt / 1000.0;
        public int SentServerTimestamp => timeInt;

        public override string ToString() { return string.Format("[PhotonMessageInfo: Sender='{1}' Senttime={0}]", SentServerTime, Sender); }
    }

    public class PhotonStream
    {
        private readonly List<object> data;
        private int currentItem;

        public PhotonStream(bool write, object[] incomingData)
        {
            IsWriting = write;
            data = incomingData == null ? new List<object>() : new List<object>(incomingData);
        }

        public bool IsWriting { get; private set; }
        public bool IsReading => !IsWriting;
        public int Count => data.Count;

        public object ReceiveNext()
        {
            if (IsWriting || currentItem >= data.Count) return null;
            return data[currentItem++];
        }

        public object PeekNext()
        {
            return IsWriting || currentItem >= data.Count ? null : data[currentItem];
        }

        public void SendNext(object obj)
        {
            if (IsWriting) data.Add(obj);
        }

        public object[] ToArray() { return data.ToArray(); }

        public void Serialize<T>(ref T obj)
        {
            if (IsWriting) data.Add(obj);
            else if (currentItem < data.Count) obj = (T)data[currentItem++];
        }
    }

    public interface IPunObservable
    {
        void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
    }

    public interface IPunInstantiateMagicCallback
    {
        void OnPhotonInstantiate(PhotonMessageInfo info);
    }

    /// <summary>Identifies an object on the network. RPCs reach the local copy only (this client is alone in its room).</summary>
    public class PhotonView : MonoBehaviour
    {
        private int viewIdField;
        private Player owner;
        private int ownerActorNr;
        internal bool isRuntimeInstantiated;
        internal string prefabName;

        public byte Group;
        public ViewSynchronization Synchronization = ViewSynchronization.UnreliableOnChange;
        public OwnershipOption OwnershipTransfer = OwnershipOption.Fixed;
        public List<Component> ObservedComponents = new List<Component>();
        public object[] InstantiationData;
        public int sceneViewId;

        public int ViewID
        {
            get { return viewIdField; }
            set
            {
                if (viewIdField == value) return;
                PhotonNetwork.UnregisterView(this);
                viewIdField = value;
                PhotonNetwork.RegisterView(this);
            }
        }

        public int OwnerActorNr => ownerActorNr;
        public bool IsRoomView => ownerActorNr == 0;
        public bool IsSceneView => IsRoomView && !isRuntimeInstantiated;

        /// <summary>The owning player; a room object belongs to the master client.</summary>
        public Player Owner => owner ?? (ownerActorNr == 0 ? (PhotonNetwork.MasterClient ?? PhotonNetwork.LocalPlayer) : PhotonNetwork.CurrentRoom?.GetPlayer(ownerActorNr));

        public Player Controller => Owner;
        public int ControllerActorNr => Owner != null ? Owner.ActorNumber : 0;

        /// <summary>True for the local player's objects (and for room objects while this client is master or offline).</summary>
        public bool IsMine
        {
            get
            {
                if (ownerActorNr == 0) return PhotonNetwork.IsMasterClient || !PhotonNetwork.IsConnected;
                return owner == null || owner.IsLocal;
            }
        }

        public bool AmOwner => IsMine;
        public bool AmController => IsMine;

        internal void SetOwnerInternal(Player newOwner, int actorNr)
        {
            owner = newOwner;
            ownerActorNr = actorNr;
        }

        public void TransferOwnership(Player newOwner)
        {
            if (newOwner != null) SetOwnerInternal(newOwner, newOwner.ActorNumber);
        }

        public void TransferOwnership(int newOwnerId)
        {
            var p = PhotonNetwork.CurrentRoom?.GetPlayer(newOwnerId);
            SetOwnerInternal(p, newOwnerId);
        }

        public void RequestOwnership()
        {
            if (PhotonNetwork.LocalPlayer != null) TransferOwnership(PhotonNetwork.LocalPlayer);
        }

        protected internal void Awake()
        {
            if (viewIdField != 0) PhotonNetwork.RegisterView(this);
        }

        protected internal void OnDestroy()
        {
            PhotonNetwork.UnregisterView(this);
        }

        // ---- RPCs ----

        public void RPC(string methodName, RpcTarget target, params object[] parameters)
        {
            SendRpc(methodName, target, null, parameters);
        }

        public void RPC(string methodName, Player targetPlayer, params object[] parameters)
        {
            SendRpc(methodName, null, targetPlayer, parameters);
        }

        public void RpcSecure(string methodName, RpcTarget target, bool encrypt, params object[] parameters)
        {
            SendRpc(methodName, target, null, parameters);
        }

        public void RpcSecure(string methodName, Player targetPlayer, bool encrypt, params object[] parameters)
        {
            SendRpc(methodName, null, targetPlayer, parameters);
        }

        private void SendRpc(string methodName, RpcTarget? target, Player targetPlayer, object[] parameters)
        {
            if (!PhotonNetwork.InRoom)
            {
                Debug.LogWarning("RPCs can only be sent in rooms. Call of \"" + methodName + "\" gets executed locally only, if at all.");
                return;
            }
            bool toLocal;
            if (target.HasValue)
            {
                switch (target.Value)
                {
                    case RpcTarget.Others:
                    case RpcTarget.OthersBuffered:
                        toLocal = false;
                        break;
                    case RpcTarget.MasterClient:
                        toLocal = PhotonNetwork.IsMasterClient;
                        break;
                    default:
                        toLocal = true;
                        break;
                }
            }
            else
            {
                toLocal = targetPlayer != null && targetPlayer.IsLocal;
            }
            if (targetPlayer == null || !targetPlayer.IsLocal)
            {
                PhotonNetwork.NetworkingClient.SentRpcs.Add(new KeyValuePair<int, object[]>(targetPlayer?.ActorNumber ?? 0, parameters));
            }
            if (!toLocal) return;
            var info = new PhotonMessageInfo(PhotonNetwork.LocalPlayer, PhotonNetwork.ServerTimestamp, this);
            ExecuteRpc(methodName, parameters ?? new object[0], info);
        }

        /// <summary>Calls the [PunRPC] method of that name on this object's components, as a received RPC would.</summary>
        internal void ExecuteRpc(string methodName, object[] args, PhotonMessageInfo info)
        {
            bool found = false;
            foreach (var mb in GetComponents<MonoBehaviour>())
            {
                if (mb == null) continue;
                for (var t = mb.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name != methodName || m.GetCustomAttribute<PunRPC>() == null) continue;
                        var call = Match(m.GetParameters(), args, info);
                        if (call == null) continue;
                        found = true;
                        var result = m.Invoke(m.IsStatic ? null : mb, call);
                        if (result is System.Collections.IEnumerator routine && PhotonNetwork.RunRpcCoroutines) mb.StartCoroutine(routine);
                        goto nextComponent;
                    }
                }
            nextComponent:;
            }
            if (!found) Debug.LogError("PhotonView with ID " + ViewID + " has no [PunRPC] method \"" + methodName + "\" that takes " + args.Length + " argument(s).");
        }

        private static object[] Match(ParameterInfo[] ps, object[] args, PhotonMessageInfo info)
        {
            bool withInfo = ps.Length == args.Length + 1 && ps[ps.Length - 1].ParameterType == typeof(PhotonMessageInfo);
            if (ps.Length != args.Length && !withInfo) return null;
            for (int i = 0; i < args.Length; i++)
            {
                var pt = ps[i].ParameterType;
                if (args[i] == null) { if (pt.IsValueType) return null; continue; }
                if (!pt.IsInstanceOfType(args[i])) return null;
            }
            if (!withInfo) return args;
            var call = new object[ps.Length];
            Array.Copy(args, call, args.Length);
            call[ps.Length - 1] = info;
            return call;
        }

        public override string ToString()
        {
            return string.Format("View {0} on {1} {2}", ViewID, gameObject != null ? gameObject.name : "GO==null", IsSceneView ? "(scene)" : string.Empty);
        }
    }

    public class MonoBehaviourPun : MonoBehaviour
    {
        private PhotonView pvCache;

        public PhotonView photonView
        {
            get
            {
                if (pvCache == null) pvCache = GetComponent<PhotonView>();
                return pvCache;
            }
        }
    }

    /// <summary>Registers itself for all Photon callbacks while enabled; override the ones needed.</summary>
    public class MonoBehaviourPunCallbacks : MonoBehaviourPun, IConnectionCallbacks, IMatchmakingCallbacks, IInRoomCallbacks, ILobbyCallbacks, IWebRpcCallback, IErrorInfoCallback
    {
        public virtual void OnEnable() { PhotonNetwork.AddCallbackTarget(this); }
        public virtual void OnDisable() { PhotonNetwork.RemoveCallbackTarget(this); }

        public virtual void OnConnected() { }
        public virtual void OnLeftRoom() { }
        public virtual void OnMasterClientSwitched(Player newMasterClient) { }
        public virtual void OnCreateRoomFailed(short returnCode, string message) { }
        public virtual void OnJoinRoomFailed(short returnCode, string message) { }
        public virtual void OnCreatedRoom() { }
        public virtual void OnJoinedLobby() { }
        public virtual void OnLeftLobby() { }
        public virtual void OnDisconnected(DisconnectCause cause) { }
        public virtual void OnRegionListReceived(RegionHandler regionHandler) { }
        public virtual void OnRoomListUpdate(List<RoomInfo> roomList) { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnPlayerEnteredRoom(Player newPlayer) { }
        public virtual void OnPlayerLeftRoom(Player otherPlayer) { }
        public virtual void OnJoinRandomFailed(short returnCode, string message) { }
        public virtual void OnConnectedToMaster() { }
        public virtual void OnRoomPropertiesUpdate(Hashtable propertiesThatChanged) { }
        public virtual void OnPlayerPropertiesUpdate(Player targetPlayer, Hashtable changedProps) { }
        public virtual void OnFriendListUpdate(List<FriendInfo> friendList) { }
        public virtual void OnCustomAuthenticationResponse(Dictionary<string, object> data) { }
        public virtual void OnCustomAuthenticationFailed(string debugMessage) { }
        public virtual void OnWebRpcResponse(OperationResponse response) { }
        public virtual void OnLobbyStatisticsUpdate(List<TypedLobbyInfo> lobbyStatistics) { }
        public virtual void OnErrorInfo(ErrorInfo errorInfo) { }
    }
}

namespace Photon.Pun.Demo.PunBasics
{
    internal static class PunBasicsPlaceholder { }
}
