/*
 * Wraps an Agora RTM client in a Unity component. InitCore builds the client with event callbacks
 * routed to this class and logs in; the login-success handler sets isInited, which the attribute
 * and presence calls check first. Requests for user attributes, channel attributes and peer online
 * status are tagged with a random request id, and the caller's callback is kept in a dictionary
 * under that id until the matching result handler removes and invokes it. Peer messages and
 * connection-state changes are passed on through public event handlers, and the last reported
 * state backs IsConnected. UnInit, also run from OnDestroy, detaches the client and logs it out
 * and disposes it on a background task.
 */
using agora_rtm;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using SendMessageOptions = agora_rtm.SendMessageOptions;

namespace VRMeeting.AgoraRtm
{
    public class SyncRTMCore : MonoBehaviour
    {
        /// <summary>
        /// Carries the sender id and the received message text as returned by GetText; no JSON
        /// parsing happens here despite the field name.
        /// </summary>
        public class PeerMessageEventArgs : EventArgs
        {
            public string PeerId;
            public string JsonData;
        }
        /// <summary>
        /// Passes the SDK's connection-state callback arguments unchanged to
        /// OnConnectionStateChanged subscribers.
        /// </summary>
        public class ConnectionStateChangedEventArgs : EventArgs
        {
            public int Id;
            public CONNECTION_STATE State;
            public CONNECTION_CHANGE_REASON Reason;
            public ConnectionStateChangedEventArgs(int id, CONNECTION_STATE state, CONNECTION_CHANGE_REASON reason) { Id = id; State = state; Reason = reason; }
        }

        /// <summary>
        /// Bundles a channel-attribute result so a single stored callback receives it; RequestId is
        /// the key the callback was stored under.
        /// </summary>
        public class GetChannelAttributesResultEventArgs : EventArgs
        {
            public int Id;
            public long RequestId;
            public RtmChannelAttribute[] Attributes;
            public int NumberOfAttributes;
            public ATTRIBUTE_OPERATION_ERR ErrorCode;
            public GetChannelAttributesResultEventArgs(int id, long requestId, RtmChannelAttribute[] attributes,
                int numberOfAttributes, ATTRIBUTE_OPERATION_ERR errCode)
            {
                Id = id;
                RequestId = requestId;
                Attributes = attributes;
                NumberOfAttributes = numberOfAttributes;
                ErrorCode = errCode;
            }
        }

        /// <summary>
        /// Bundles a peer online-status result for the callback stored under RequestId; PeersStatus
        /// may be null or empty.
        /// </summary>
        public class QueryPeersOnlineStatusEventArgs : EventArgs
        {
            public int Id;
            public long RequestId;
            public PeerOnlineStatus[] PeersStatus;
            public int PeerCount;
            public QUERY_PEERS_ONLINE_STATUS_ERR ErrorCode;
            public QueryPeersOnlineStatusEventArgs(int id, long requestId, PeerOnlineStatus[] peersStatus,
                int peerCount, QUERY_PEERS_ONLINE_STATUS_ERR errorCode)
            {
                Id = id;
                RequestId = requestId;
                PeersStatus = peersStatus;
                PeerCount = peerCount;
                ErrorCode = errorCode;
            }
        }

        public EventHandler<PeerMessageEventArgs> OnPeerMessageReceived;
        public EventHandler<ConnectionStateChangedEventArgs> OnConnectionStateChanged;
        /// <summary>
        /// Pending result callbacks keyed by request id; each entry is removed when its result
        /// arrives, and a result whose id is not present is ignored.
        /// </summary>
        private Dictionary<long, Action<string, RtmAttribute[], int, ATTRIBUTE_OPERATION_ERR>> getUserAttributesCallbacks = new Dictionary<long, Action<string, RtmAttribute[], int, ATTRIBUTE_OPERATION_ERR>>();
        private Dictionary<long, Action<GetChannelAttributesResultEventArgs>> getChannelAttributesCallbacks = new Dictionary<long, Action<GetChannelAttributesResultEventArgs>>();
        private Dictionary<long, Action<QueryPeersOnlineStatusEventArgs>> getQueryPeersOnlineStatusCallbacks = new Dictionary<long, Action<QueryPeersOnlineStatusEventArgs>>();

        protected RtmClient rtmClient;
        protected RtmClientEventHandler clientEventHandler;
        /// <summary>
        /// Stored by InitCore and invoked by the login result handlers; a later InitCore replaces
        /// them.
        /// </summary>
        private Action successCallback;
        private Action failCallback;

        /// <summary>
        /// Updated only by the connection-state handler and reset by InitCore; read by IsConnected.
        /// </summary>
        private CONNECTION_STATE currentConnectionState = CONNECTION_STATE.CONNECTION_STATE_DISCONNECTED;
        /// <summary>
        /// Shared by every SendPeerMessage call: both offline and historical messaging are turned
        /// off.
        /// </summary>
        private SendMessageOptions _MessageOptions = new SendMessageOptions()
        {
            enableOfflineMessaging = false,
            enableHistoricalMessaging = false,
        };

        /// <summary>
        /// Becomes true only on login success; CreateChannelAttribute, SetChannelAttributes and the
        /// three query methods return early while it is false.
        /// </summary>
        private bool isInited = false;

        void OnDestroy()
        {
            UnInit();
        }

        /// <summary>
        /// Login is asynchronous: the result arrives later through OnClientLoginSuccessHandler or
        /// OnClientLoginFailureHandler, which run the callbacks given here.
        /// </summary>
        public void InitCore(string clientId, string appId, string token, Action successCallback, Action failCallback)
        {
            // Reset first so calls made before the new login succeeds are refused, even if an
            // earlier session was initialized.
            isInited = false;
            this.successCallback = successCallback;
            this.failCallback = failCallback;

            currentConnectionState = CONNECTION_STATE.CONNECTION_STATE_DISCONNECTED;

            Debug.Log("SyncRTMCore::Login " + SyncStringUtils.GetHideString(appId,3) + ", " + SyncStringUtils.GetHideString(clientId,3));
			
            // Passing null makes InitRTMClient build the default handler wired to this class's
            // methods; an existing client is torn down there first.
            InitRTMClient(appId, null);
            rtmClient.Login(token, clientId);
        }


        public void UnInit()
        {
            Debug.Log("SyncRTMCore::UnInit");
            if (rtmClient != null)
            {
                // The field is cleared before the background task starts, so later calls on this
                // component no longer reach the client being shut down.
                RtmClient tmpRtmClient = rtmClient;
                rtmClient = null;
                // Logout and Dispose run on a thread-pool task that is not awaited, so UnInit
                // returns before the client has finished shutting down.
                Task.Run(() =>
                {
                    tmpRtmClient.Logout();
                    tmpRtmClient.Dispose();
                    tmpRtmClient = null;
                });
            }

            // Only OnPeerMessageReceived subscribers are dropped; OnConnectionStateChanged keeps
            // its subscribers across UnInit and re-init.
            OnPeerMessageReceived = null;
            clientEventHandler = null;
            isInited = false;
        }

        protected virtual void InitRTMClient(string appId, RtmClientEventHandler newClientEventHandler = null)
        {
            Debug.Log("SyncRTMCore::InitRTMClient");
			
            // Re-initializing tears down the previous client through UnInit, which also clears
            // OnPeerMessageReceived and resets isInited.
            if (rtmClient != null)
            {
                UnInit();
            }

            // A caller-supplied handler is used as given, so none of this class's result handlers
            // are attached and the stored callbacks are never invoked.
            if (newClientEventHandler != null)
            {
                clientEventHandler = newClientEventHandler;
            }
            else
            {
                clientEventHandler = new RtmClientEventHandler();
                clientEventHandler.OnQueryPeersOnlineStatusResult = OnQueryPeersOnlineStatusResultHandler;
                clientEventHandler.OnLoginSuccess = OnClientLoginSuccessHandler;
                clientEventHandler.OnLoginFailure = OnClientLoginFailureHandler;
                clientEventHandler.OnMessageReceivedFromPeer = OnMessageReceivedFromPeerHandler;
                clientEventHandler.OnConnectionStateChanged = OnConnectionStateChangedHandler;
                clientEventHandler.OnGetChannelAttributesResult = OnGetChannelAttributesResultHandler;
                clientEventHandler.OnGetUserAttributesResult = OnGetUserAttributesResultHandler;
            }

            rtmClient = new RtmClient(appId, clientEventHandler);

            // When a LogManager instance is present, the SDK log file is placed in its log folder
            // and that path is reported through OnFileArchived.
            if (CommonComponent.LogManager.LogManager.instance)
            {
                string logFolderPath = System.IO.Path.Combine(CommonComponent.LogManager.LogManager.instance.LogFolderPath(), "agorartmsdk_rd.log");
                rtmClient.SetLogFile(logFolderPath);
                CommonComponent.LogManager.LogManager.instance.OnFileArchived(logFolderPath);
            }
        }

        public virtual RtmCallManager GetRtmCallManager(RtmCallEventHandler eventHandler)
        {
            return rtmClient.GetRtmCallManager(eventHandler);
        }

        public virtual RtmChannel CreateChannel(string name, RtmChannelEventHandler handler)
        {
            Debug.Log("SyncRTMCore::CreateChannel - " + SyncStringUtils.GetHideString(name, 3));
            return rtmClient.CreateChannel(name, handler);
        }

        /// <summary>
        /// Send a cpeer-to-peer message.
        /// </summary>
        public virtual void SendPeerMessage(string peerId, string message)
        {
            Debug.Log("SyncRTMCore::SendPeerMessage to " + SyncStringUtils.GetHideString(peerId,3) + ", msg : " + SyncStringUtils.GetHideString(message,3));
			
            string strMsg = message;
            string strPeerId = peerId;

            // CreateMessage can return null, in which case the send is skipped with an error log.
            TextMessage msg = rtmClient.CreateMessage(strMsg);
            if (msg == null)
            {
                Debug.LogError("SyncRTMCore::SendPeerMessage txtMsg NULL, return");
                return;
            }
            rtmClient.SendMessageToPeer(strPeerId, msg, _MessageOptions);
        }

        public virtual IMessage CreateMessage(string msg)
        {
            return rtmClient.CreateMessage(msg);
        }

        /// <summary>
        /// Returns null if login has not succeeded or the SDK returns no attribute object, so
        /// callers must check the result.
        /// </summary>
        public virtual RtmChannelAttribute CreateChannelAttribute(string key, string value)
        {
            if (isInited == false)
            {
                Debug.LogError("SyncRTMCore::CreateChannelAttribute , not initailized");
                return null;
            }

            RtmChannelAttribute tmpAttr = rtmClient.CreateChannelAttribute();

            if (tmpAttr == null)
            {
                Debug.LogError("SyncRTMCore::CreateChannelAttribute attribute NULL, return");
                return null;
            }

            tmpAttr.SetKey(key);
            tmpAttr.SetValue(value);

            return tmpAttr;
        }

        public virtual void SetChannelAttributes(string channelName, RtmChannelAttribute[] attributes, bool enableNotificationToChannelMembers = true)
        {
            Debug.Log("SyncRTMCore::SetChannelAttributes " + channelName);

            if (isInited == false)
            {
                Debug.LogError("SyncRTMCore::SetChannelAttributes , not initailized");
                return;
            }

            ChannelAttributeOptions attributeOptions = new ChannelAttributeOptions();
            attributeOptions.enableNotificationToChannelMembers = enableNotificationToChannelMembers;
            // UnityEngine.Random.Range with ints excludes the upper bound, so ids fall in 1 to
            // Int32.MaxValue - 2. No callback is stored for this request, so its result is not
            // tracked here.
            long reqId = UnityEngine.Random.Range(1, Int32.MaxValue - 1);
            rtmClient.SetChannelAttributes(channelName, attributes, attributeOptions, ref reqId);
        }

        public virtual void GetUserAttributes(string rtmUserId, Action<string, RtmAttribute[], int, ATTRIBUTE_OPERATION_ERR> callback)
        {
            Debug.Log("SyncRTMCore::GetUserAttributes - " + SyncStringUtils.GetHideString(rtmUserId, 3));

            if (isInited == false)
            {
                Debug.LogError("SyncRTMCore::GetUserAttributes , not initailized");
                return;
            }

            long reqId = UnityEngine.Random.Range(1, Int32.MaxValue - 1);
            // reqId is passed by ref, and the callback is stored under the value it holds after
            // the call. Storing under an id already present replaces the earlier callback.
            rtmClient.GetUserAttributes(rtmUserId, ref reqId);
            getUserAttributesCallbacks[reqId] = callback;
        }

        public virtual void GetChannelAttributes(string channelName, Action<GetChannelAttributesResultEventArgs> callback)
        {
            Debug.Log("SyncRTMCore::GetChannelAttributes");

            if (isInited == false)
            {
                Debug.LogError("SyncRTMCore::GetChannelAttributes , not initailized");
                return;
            }

            long reqId = UnityEngine.Random.Range(1, Int32.MaxValue - 1);
            // Same request-id scheme as GetUserAttributes; the callback is stored under the
            // post-call reqId.
            rtmClient.GetChannelAttributes(channelName, ref reqId);
            getChannelAttributesCallbacks[reqId] = callback;
        }

        public virtual void QueryPeersOnlineStatus(string[] ids, Action<QueryPeersOnlineStatusEventArgs> callback)
        {
            Debug.Log("SyncRTMCore::QueryPeersOnlineStatus");

            if (isInited == false)
            {
                Debug.LogError("SyncRTMCore::QueryPeersOnlineStatus , not initailized");
                return;
            }

            long reqId = UnityEngine.Random.Range(1, Int32.MaxValue - 1);
            // The callback is stored under reqId after the call and receives the result through
            // OnQueryPeersOnlineStatusResultHandler.
            rtmClient.QueryPeersOnlineStatus(ids, ref reqId);
            getQueryPeersOnlineStatusCallbacks[reqId] = callback;
        }

        protected virtual void OnClientLoginSuccessHandler(int id)
        {
            Debug.Log("[SyncRTMCore] client login successful! id = " + id.ToString());
            // Set before successCallback runs, so that callback can immediately use the attribute
            // and query methods.
            isInited = true;
            if (successCallback != null) successCallback();
        }

        protected virtual void OnClientLoginFailureHandler(int id, LOGIN_ERR_CODE errorCode)
        {
            Debug.Log("[SyncRTMCore] client login unsuccessful! id = " + id.ToString() + " errorCode = " + errorCode.ToString());
            // isInited stays false after a failed login, so attribute and query calls keep
            // returning early.
            if (failCallback != null) failCallback();
        }

        protected virtual void OnMessageReceivedFromPeerHandler(int id, string peerId, agora_rtm.TextMessage message)
        {
            UnityEngine.Debug.Log("[SyncRTMCore] client OnMessageReceivedFromPeer id = " + id.ToString() + ", from user:" +SyncStringUtils.GetHideString(peerId,3)+" text:"+ SyncStringUtils.GetHideString(message.GetText(),3));

            PeerMessageEventArgs args = new PeerMessageEventArgs();
            args.PeerId = peerId;
            args.JsonData = message.GetText();

            // Handlers are invoked on whatever thread the SDK uses for this callback; no dispatch
            // to the Unity main thread happens here.
            if (OnPeerMessageReceived != null) OnPeerMessageReceived(this, args);
        }

        protected virtual void OnConnectionStateChangedHandler(int id, CONNECTION_STATE state, CONNECTION_CHANGE_REASON reason)
        {
            Debug.Log(String.Format("[SyncRTMCore] connection state changed id:{0} state:{1} reason:{2}", id, state, reason));

            // Stored before the event is raised, so subscribers calling IsConnected see the new
            // state.
            currentConnectionState = state;
            ConnectionStateChangedEventArgs args = new ConnectionStateChangedEventArgs(id, state, reason);
            if (OnConnectionStateChanged != null) OnConnectionStateChanged(this, args);
        }

        protected virtual void OnGetChannelAttributesResultHandler(int id, long requestId, RtmChannelAttribute[] attributes,
            int numberOfAttributes, ATTRIBUTE_OPERATION_ERR errorCode)
        {
            Debug.Log("[SyncRTMCore] client OnGetChannelAttributesResultHandler id = " + id.ToString() + ", numberOfAttributes:" + numberOfAttributes);

            GetChannelAttributesResultEventArgs args = new GetChannelAttributesResultEventArgs(id, requestId, attributes, numberOfAttributes, errorCode);
            // Remove takes the callback out in the same step it is found, so each request id
            // triggers at most one invocation.
            if (getChannelAttributesCallbacks.Remove(requestId, out var getChannelAttributesCallback) && getChannelAttributesCallback != null) getChannelAttributesCallback(args);
        }

        protected virtual void OnQueryPeersOnlineStatusResultHandler(int id, long requestId, PeerOnlineStatus[] peersStatus,
            int peerCount, QUERY_PEERS_ONLINE_STATUS_ERR errorCode)
        {
            // The callback is removed before the empty check, so it is consumed on both the empty
            // and non-empty paths.
            getQueryPeersOnlineStatusCallbacks.Remove(requestId, out var getQueryPeersOnlineStatusCallback);
            // The log below reads peersStatus[0], so a null or empty array skips it; the callback
            // still receives the result, including errorCode.
            if (peersStatus == null || peersStatus.Length == 0)
            {
                if (getQueryPeersOnlineStatusCallback != null) getQueryPeersOnlineStatusCallback(new QueryPeersOnlineStatusEventArgs(id, requestId, peersStatus, peerCount, errorCode));
                return;
            }
            // Only the first peer's status is logged, whatever the number of peers.
            Debug.Log("[SyncRTMCore] OnQueryPeersOnlineStatusResultHandler requestId = " + requestId.ToString()
                + " peersStatus: peerId=" + SyncStringUtils.GetHideString(peersStatus[0].peerId,3) + " online=" + peersStatus[0].isOnline.ToString()
                + " onlinestate=" + peersStatus[0].onlineState.ToString());

            QueryPeersOnlineStatusEventArgs args =
                new QueryPeersOnlineStatusEventArgs(id, requestId, peersStatus, peerCount, errorCode);
            if (getQueryPeersOnlineStatusCallback != null) getQueryPeersOnlineStatusCallback(args);
        }

        protected virtual void OnGetUserAttributesResultHandler(int id, long requestId, string userId, RtmAttribute[] attributes, int numberOfAttributes, ATTRIBUTE_OPERATION_ERR errorCode)
        {
            Debug.Log("[SyncRTMCore] client OnGetChannelAttributesResultHandler id = " + id.ToString() + ", numberOfAttributes:" + numberOfAttributes);

            // The callback receives the raw result fields rather than an event-args object;
            // unknown ids are ignored.
            if (getUserAttributesCallbacks.Remove(requestId, out var getUserAttributesCallback) && getUserAttributesCallback != null) getUserAttributesCallback(userId, attributes, numberOfAttributes, errorCode);
        }

        public virtual bool IsConnected()
        {
            // Only CONNECTION_STATE_CONNECTED counts; every other state, including the reset value
            // DISCONNECTED, returns false.
            Debug.Log(String.Format("[SyncRTMCore] IsConnected : {0}", currentConnectionState));

            return currentConnectionState == CONNECTION_STATE.CONNECTION_STATE_CONNECTED;
        }
    }
}
