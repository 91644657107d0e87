using agora_rtm;
using System;
using UnityEngine;

namespace VRMeeting.AgoraRtm
{
    /// <summary>
    /// Base of the personal channel handlers: waits for the RTM manager, joins the user channel and
    /// forwards the connection, join and channel message events.
    /// </summary>
    public class SyncRTMUserInteractBase : MonoBehaviour
    {
        /// <summary>
        /// Plain delegate fields rather than events, so subscribers must use += and -=; assigning
        /// with = would drop every other subscriber.
        /// </summary>
        public EventHandler OnJoinedChannelSuccess;
        public EventHandler OnJoinedChannelFail;
        public EventHandler OnConnectionConnected;
        public EventHandler OnConnectionDisconnected;
        public EventHandler<SyncRTMChannelBaseCtrl.ChannelMessageEventArgs> OnReceivedChannelMessage;

        protected SyncRTMCore rtmCore;
        protected SyncRTMCallHelper callHelper;
        protected SyncRTMChannelBaseCtrl channelCtrl;
        protected string clientId = "";
        protected string channelId = "";

        /// <summary>
        /// isInited turns true as soon as Init is called, isInternalInited only once the channel is
        /// set up, and isWaitingManager while subscribed to the manager's OnInited.
        /// </summary>
        private bool isInited = false;
        private bool isInternalInited = false;
        private bool isWaitingManager = false;

        public string JoinedChannel { get { return channelId; } }

        protected virtual void Awake()
        {
        }

        protected virtual void OnDestroy()
        {
            UnInit();
        }

        public bool IsInited()
        {
            return isInited;
        }

        public void Init(string channelId)
        {
            Debug.Log("SyncRTMUserInteractBase::Init " + SyncStringUtils.GetHideString(channelId, 3));
            this.channelId = channelId;
            // This is set before the manager check, so it stays true even when the manager is
            // missing. SyncRTMUserManager then refuses another Init until UnInit runs.
            isInited = true;

            SyncRTMManager manager = SyncRTMManager.instance;
            if (manager == null)
            {
                Debug.LogError("SyncRTMUserInteractBase::Init SyncRTMManager is null");
                return;
            }

            if (manager.IsInited)
            {
                InitInteral();
            }
            else if (!isWaitingManager)
            {
                Debug.Log("SyncRTMUserInteractBase::Init wait for SyncRTMManager inited");
                // Repeated Init calls while the manager is still starting do not subscribe the
                // handler twice.
                isWaitingManager = true;
                manager.OnInited += OnRTMManagerInited;
                // The handler is subscribed before starting the manager, so a completion raised
                // inside manager.Init is still delivered.
                manager.Init();
            }
        }

        public void UnInit()
        {
            Debug.Log("SyncRTMUserInteractBase::UnInit");
            if (isWaitingManager && SyncRTMManager.instance != null)
            {
                SyncRTMManager.instance.OnInited -= OnRTMManagerInited;
            }
            isWaitingManager = false;

            // The channel is torn down only if it was set up. An Init that is still waiting for
            // the manager only needs the unsubscription above.
            if (isInternalInited)
            {
                UnInitInteral();
            }
            isInited = false;
        }

        public bool IsConnected()
        {
            // This also needs channelCtrl, so it is false before setup and after UnInit even when
            // the shared core is connected.
            return rtmCore != null && channelCtrl != null && rtmCore.IsConnected();
        }

        public void SendChannelMessage(string message)
        {
            if (channelCtrl == null)
            {
                Debug.LogError("SyncRTMUserInteractBase::SendChannelMessage channel is null");
                return;
            }
            channelCtrl.SendMessage(message);
        }

        private void OnRTMManagerInited(object sender, SyncRTMManager.InitArgs args)
        {
            // A failed manager init leaves this subscribed and still waiting, so a later
            // successful OnInited can still finish setup. Results that arrive after UnInit, or a
            // second time, are ignored.
            if (!args.success || !isInited || isInternalInited)
            {
                return;
            }
            isWaitingManager = false;
            if (SyncRTMManager.instance != null)
            {
                SyncRTMManager.instance.OnInited -= OnRTMManagerInited;
            }
            InitInteral();
        }

        protected virtual void InitInteral()
        {
            Debug.Log("SyncRTMUserInteractBase::InitInteral");
            isInternalInited = true;
            rtmCore = SyncRTMManager.instance.GetCore();
            callHelper = SyncRTMManager.instance.GetCallHelper();
            clientId = SyncRTMManager.instance.GetClientId();

            if (rtmCore != null)
            {
                rtmCore.OnConnectionStateChanged += OnConnectionStateChangedHandler;
            }

            channelCtrl = new SyncRTMChannelBaseCtrl(rtmCore, channelId);
            channelCtrl.OnJoinResult += OnChannelJoinResult;
            channelCtrl.OnChannelMessageReceived += OnChannelMessageReceivedHandler;
            channelCtrl.OnMemberJoined += OnChannelMemberJoined;
            channelCtrl.OnMemberLeft += OnChannelMemberLeft;
            channelCtrl.OnAttributesUpdated += OnChannelAttributesUpdatedHandler;
            // Join comes last so every handler is attached before any join result can arrive.
            channelCtrl.Join();
        }

        protected virtual void UnInitInteral()
        {
            Debug.Log("SyncRTMUserInteractBase::UnInitInteral");
            isInternalInited = false;
            if (rtmCore != null)
            {
                rtmCore.OnConnectionStateChanged -= OnConnectionStateChangedHandler;
            }
            if (channelCtrl != null)
            {
                channelCtrl.OnJoinResult -= OnChannelJoinResult;
                channelCtrl.OnChannelMessageReceived -= OnChannelMessageReceivedHandler;
                channelCtrl.OnMemberJoined -= OnChannelMemberJoined;
                channelCtrl.OnMemberLeft -= OnChannelMemberLeft;
                channelCtrl.OnAttributesUpdated -= OnChannelAttributesUpdatedHandler;
                // Handlers are detached before Leave, so nothing raised while leaving reaches this
                // object.
                channelCtrl.Leave();
                channelCtrl = null;
            }
        }

        protected virtual void OnJoineChannel(bool isSuccess, string err)
        {
            Debug.Log(string.Format("SyncRTMUserInteractBase::OnJoineChannel {0} {1}", isSuccess, err));
            if (isSuccess)
            {
                OnJoinedChannelSuccess?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                OnJoinedChannelFail?.Invoke(this, EventArgs.Empty);
            }
        }

        protected virtual void OnChannelMemberJoined(object sender, string userId)
        {
        }

        protected virtual void OnChannelMemberLeft(object sender, string userId)
        {
        }

        protected virtual void OnChannelAttributesUpdated(RtmChannelAttribute[] attributes)
        {
        }

        private void OnChannelJoinResult(object sender, SyncRTMChannelBaseCtrl.ChannelEventArgs args)
        {
            OnJoineChannel(args.IsSuccess, args.ErrMsg);
        }

        private void OnChannelMessageReceivedHandler(object sender, SyncRTMChannelBaseCtrl.ChannelMessageEventArgs args)
        {
            OnReceivedChannelMessage?.Invoke(this, args);
        }

        private void OnChannelAttributesUpdatedHandler(object sender, RtmChannelAttribute[] attributes)
        {
            OnChannelAttributesUpdated(attributes);
        }

        private void OnConnectionStateChangedHandler(object sender, SyncRTMCore.ConnectionStateChangedEventArgs args)
        {
            // Only connected, disconnected and aborted are forwarded. Every other state raises
            // nothing.
            if (args.State == CONNECTION_STATE.CONNECTION_STATE_CONNECTED)
            {
                OnConnectionConnected?.Invoke(this, EventArgs.Empty);
            }
            else if (args.State == CONNECTION_STATE.CONNECTION_STATE_DISCONNECTED || args.State == CONNECTION_STATE.CONNECTION_STATE_ABORTED)
            {
                OnConnectionDisconnected?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
