using System;
using System.Collections.Generic;
using agora_rtm;
using UnityEngine;
using VRMeeting.AgoraRtm;

namespace VRMeeting.RemoteDesktop
{
    /// <summary>
    /// Remote desktop over RTM: finds the user's devices in the discover channel, asks a device to share a screen
    /// (with its pin code) and sends it the mouse and keyboard input while the screen is controlled.
    /// </summary>
    public class RemoteDesktopManager : MonoBehaviour
    {
        public static RemoteDesktopManager instance;

        [Serializable]
        public class RemoteDesktopData
        {
            public string rdId;
            public int screenId;
            public string pinCode;
            public int encodeWidth;
            public int encodeHeight;
            public string hostUserId;
            public string channelSpId;
        }

        private const string DiscoverChannelPrefix = "RD_DISCOVER_";
        private const string ControlChannelPrefix = "RDC_";

        private RtmChannel discoverChannel;
        private RtmChannel controlChannel;
        private bool isJoinedDiscoverChannel = false;
        private readonly List<string> devices = new List<string>();

        private string currentRdId = string.Empty;
        private int currentScreenId = -1;
        private string currentChannelSpId = string.Empty;
        private Action<RemoteDesktopMessageUtils.StartShareResultMessage> onStartShareResult;
        private Action<RemoteDesktopMessageUtils.PinCodeErrorMessage> onPinCodeError;
        private bool isListeningPeerMessage = false;

        public bool IsInited => SyncRTMManager.instance != null && SyncRTMManager.instance.IsInited;
        public bool IsJoinedDiscoverChannel => isJoinedDiscoverChannel;
        public int ScreenWidth { get; private set; }
        public int ScreenHeight { get; private set; }
        public bool EnableEncryption { get; private set; } = true;

        private void Awake()
        {
            // The last instance to wake wins. OnDestroy only clears the field if it still points
            // to this one.
            instance = this;
        }

        private void OnDestroy()
        {
            LeaveDiscoverChannel();
            // Order on destroy: channels are left first, then the peer message handler is removed,
            // and only then is the static instance cleared.
            LeaveControlChannel(currentRdId, currentScreenId);
            StopListeningPeerMessage();
            if (instance == this)
            {
                instance = null;
            }
        }

        public static string GetRDCChannelName(string inHostUserId, string inChannelSpId)
        {
            // Example: host "u1" with channelSpId "pc9_2" gives "RDC_u1_pc9_2".
            return ControlChannelPrefix + inHostUserId + "_" + inChannelSpId;
        }

        public string GetRDCChannelName()
        {
            return GetRDCChannelName(GetMyUserId(), currentChannelSpId);
        }

        /// <summary>
        /// Callback runs at once if RTM is already inited. Otherwise it runs once, on the first
        /// OnInited.
        /// </summary>
        public void Init(Action<SyncRTMManager.InitArgs> inCb)
        {
            SyncRTMManager rtm = SyncRTMManager.instance;
            if (rtm == null)
            {
                inCb?.Invoke(new SyncRTMManager.InitArgs(false, "no rtm manager"));
                return;
            }
            if (rtm.IsInited)
            {
                StartListeningPeerMessage();
                inCb?.Invoke(new SyncRTMManager.InitArgs(true, string.Empty));
                return;
            }
            EventHandler<SyncRTMManager.InitArgs> handler = null;
            handler = (sender, args) =>
            {
                // The handler unsubscribes itself before calling back, so a later OnInited does
                // not call inCb again.
                rtm.OnInited -= handler;
                if (args.success)
                {
                    StartListeningPeerMessage();
                }
                inCb?.Invoke(args);
            };
            // Subscribed before Init so that a completion raised during Init is still caught.
            rtm.OnInited += handler;
            rtm.Init();
        }

        public void JoinDiscoverChannel(Action<bool, string> inCb)
        {
            if (!IsInited)
            {
                inCb?.Invoke(false, "RTM_NOT_INITED");
                return;
            }
            if (isJoinedDiscoverChannel)
            {
                inCb?.Invoke(true, string.Empty);
                return;
            }
            // The list is rebuilt from the channel members on every fresh join.
            devices.Clear();
            RtmChannelEventHandler handler = new RtmChannelEventHandler();
            // the devices already in the channel are its members when the join succeeds
            handler.OnJoinSuccess = (id) => discoverChannel.GetMembers();
            // The joined flag and the success callback are set only here, so the caller sees the
            // member list already filled.
            handler.OnGetMembers = (id, members, count, errorCode) =>
            {
                foreach (RtmChannelMember member in members)
                {
                    // Our own client id is left out, and Contains keeps each device once.
                    if (member.GetUserId() != SyncRTMManager.instance.GetClientId() && !devices.Contains(member.GetUserId()))
                    {
                        devices.Add(member.GetUserId());
                    }
                }
                isJoinedDiscoverChannel = true;
                inCb?.Invoke(true, string.Empty);
            };
            handler.OnJoinFailure = (id, errorCode) =>
            {
                isJoinedDiscoverChannel = false;
                inCb?.Invoke(false, errorCode.ToString());
            };
            // Devices that join later are added only if not already listed.
            handler.OnMemberJoined = (id, member) =>
            {
                string userId = member.GetUserId();
                if (!devices.Contains(userId))
                {
                    devices.Add(userId);
                }
            };
            handler.OnMemberLeft = (id, member) => devices.Remove(member.GetUserId());
            // The discover channel is named after our own user id. The handlers capture the field,
            // which is set before Join is called.
            discoverChannel = SyncRTMManager.instance.GetCore().CreateChannel(DiscoverChannelPrefix + GetMyUserId(), handler);
            if (discoverChannel == null)
            {
                inCb?.Invoke(false, "CREATE_CHANNEL_FAILED");
                return;
            }
            discoverChannel.Join();
        }

        public void LeaveDiscoverChannel()
        {
            if (discoverChannel != null)
            {
                discoverChannel.Leave();
                discoverChannel.Dispose();
                discoverChannel = null;
            }
            // Can be called when not joined; the flag and the device list are reset either way.
            isJoinedDiscoverChannel = false;
            devices.Clear();
        }

        public void GetRemoteDesktopDevices(Action<bool, string, List<string>> inCb)
        {
            if (!isJoinedDiscoverChannel)
            {
                inCb?.Invoke(false, "NOT_JOINED_DISCOVER_CHANNEL", new List<string>());
                return;
            }
            // Gives a copy, so later member changes and caller edits do not affect each other.
            inCb?.Invoke(true, string.Empty, new List<string>(devices));
        }

        public void GetRemoteDesktopDeviceInfo(string inRtmId, Action<string, RtmAttribute[], int, ATTRIBUTE_OPERATION_ERR> inCb)
        {
            if (!IsInited)
            {
                return;
            }
            SyncRTMManager.instance.GetCore().GetUserAttributes(inRtmId, inCb);
        }

        public void SendStartShareToDevice(string inRdId, int inScreenId, string inPinCode, int inEncodeWidth, int inEncodeHeight,
            Action<RemoteDesktopMessageUtils.StartShareResultMessage> inOnResult, Action<RemoteDesktopMessageUtils.PinCodeErrorMessage> inOnPinCodeError)
        {
            // The ids are set before GetRDCChannelName, so the channel name uses this device and
            // screen. Setting them before the send also lets the reply pass the PeerId filter.
            currentRdId = inRdId;
            currentScreenId = inScreenId;
            currentChannelSpId = inRdId + "_" + inScreenId;
            // Replaces the callbacks of any earlier share; results for that share will no longer
            // reach them.
            onStartShareResult = inOnResult;
            onPinCodeError = inOnPinCodeError;

            var msg = new RemoteDesktopMessageUtils.StartShareMessage();
            msg.ScreenId = inScreenId;
            msg.PinCode = inPinCode;
            msg.EncodeWidth = inEncodeWidth;
            msg.EncodeHeight = inEncodeHeight;
            msg.ChannelName = GetRDCChannelName();
            SendToDevice(inRdId, RemoteDesktopMessageUtils.ToJson(msg, RemoteDesktopMessageUtils.TypeStartShare));
        }

        public void SendStopShareToDevice(string inRdId, int inScreenId)
        {
            var msg = new RemoteDesktopMessageUtils.StopShareMessage();
            msg.ScreenId = inScreenId;
            SendToDevice(inRdId, RemoteDesktopMessageUtils.ToJson(msg, RemoteDesktopMessageUtils.TypeStopShare));
            // Cleared so that a late result or pin code error for this share is dropped.
            onStartShareResult = null;
            onPinCodeError = null;
        }

        /// <summary> Joins the control channel of the current share; the exit callback gets the user that left it (the device). </summary>
        public void JoinControlChannel(Action<bool, string> inOnJoin, Action<string> inOnExit)
        {
            if (!IsInited)
            {
                inOnJoin?.Invoke(false, "RTM_NOT_INITED");
                return;
            }
            // At most one control channel is held; the previous one is left before a new one is
            // created.
            LeaveControlChannel(currentRdId, currentScreenId);
            RtmChannelEventHandler handler = new RtmChannelEventHandler();
            handler.OnJoinSuccess = (id) => inOnJoin?.Invoke(true, string.Empty);
            handler.OnJoinFailure = (id, errorCode) => inOnJoin?.Invoke(false, errorCode.ToString());
            handler.OnMemberLeft = (id, member) =>
            {
                // Only the current device leaving triggers the exit callback; other members
                // leaving are ignored.
                if (member.GetUserId() == currentRdId)
                {
                    inOnExit?.Invoke(member.GetUserId());
                }
            };
            controlChannel = SyncRTMManager.instance.GetCore().CreateChannel(GetRDCChannelName(), handler);
            if (controlChannel == null)
            {
                inOnJoin?.Invoke(false, "CREATE_CHANNEL_FAILED");
                return;
            }
            controlChannel.Join();
        }

        public void LeaveControlChannel(string inRdId, int inScreenId)
        {
            if (controlChannel != null)
            {
                controlChannel.Leave();
                controlChannel.Dispose();
                controlChannel = null;
            }
        }

        /// <summary>
        /// Input goes to the device set by SendStartShareToDevice. Before that, currentRdId is
        /// empty and SendToDevice drops the message.
        /// </summary>
        public void SetMousePos(float inX, float inY)
        {
            var msg = new RemoteDesktopMessageUtils.MousePosMessage();
            msg.X = inX;
            msg.Y = inY;
            SendToDevice(currentRdId, RemoteDesktopMessageUtils.ToJson(msg, RemoteDesktopMessageUtils.TypeMousePos));
        }

        /// <summary> inButton: Left, Right, Middle; inAction: Down, Up, Scroll (x, y are the scroll amount then). </summary>
        public void MouseAction(string inButton, string inAction, float inX, float inY)
        {
            var msg = new RemoteDesktopMessageUtils.MouseActionMessage();
            msg.Button = inButton;
            msg.Action = inAction;
            msg.X = inX;
            msg.Y = inY;
            SendToDevice(currentRdId, RemoteDesktopMessageUtils.ToJson(msg, RemoteDesktopMessageUtils.TypeMouseAction));
        }

        public void KeyboardAction(string inKey, string inAction)
        {
            var msg = new RemoteDesktopMessageUtils.KeyboardActionMessage();
            msg.Key = inKey;
            msg.Action = inAction;
            SendToDevice(currentRdId, RemoteDesktopMessageUtils.ToJson(msg, RemoteDesktopMessageUtils.TypeKeyboardAction));
        }

        public void TypeStringAction(string inText)
        {
            var msg = new RemoteDesktopMessageUtils.TypeStringMessage();
            msg.Text = inText;
            SendToDevice(currentRdId, RemoteDesktopMessageUtils.ToJson(msg, RemoteDesktopMessageUtils.TypeTypeString));
        }

        private void SendToDevice(string inRdId, string inJson)
        {
            // The message is dropped with a warning and no callback, since peer sends here report
            // nothing back.
            if (!IsInited || string.IsNullOrEmpty(inRdId))
            {
                Debug.LogWarning("[RemoteDesktopManager][SendToDevice] rtm not inited or no device");
                return;
            }
            SyncRTMManager.instance.GetCore().SendPeerMessage(inRdId, inJson);
        }

        private void StartListeningPeerMessage()
        {
            // The flag stops repeated Init calls from adding the handler twice.
            if (isListeningPeerMessage || !IsInited)
            {
                return;
            }
            SyncRTMManager.instance.GetCore().OnPeerMessageReceived += OnPeerMessageReceived;
            isListeningPeerMessage = true;
        }

        private void StopListeningPeerMessage()
        {
            if (!isListeningPeerMessage)
            {
                return;
            }
            // At destroy the RTM manager or core may already be gone. The flag is reset either
            // way.
            if (SyncRTMManager.instance != null && SyncRTMManager.instance.GetCore() != null)
            {
                SyncRTMManager.instance.GetCore().OnPeerMessageReceived -= OnPeerMessageReceived;
            }
            isListeningPeerMessage = false;
        }

        private void OnPeerMessageReceived(object inSender, SyncRTMCore.PeerMessageEventArgs inArgs)
        {
            // Messages from any peer other than the current device are ignored.
            if (inArgs == null || inArgs.PeerId != currentRdId)
            {
                return;
            }
            string type = RemoteDesktopMessageUtils.GetType(inArgs.JsonData);
            if (type == RemoteDesktopMessageUtils.TypeStartShareResult)
            {
                var msg = JsonUtility.FromJson<RemoteDesktopMessageUtils.StartShareResultMessage>(inArgs.JsonData);
                // Stored before the callback runs, so the callback can read ScreenWidth,
                // ScreenHeight and EnableEncryption. EnableEncryption stays true until a result
                // arrives.
                ScreenWidth = msg.ScreenWidth;
                ScreenHeight = msg.ScreenHeight;
                EnableEncryption = msg.EnableEncryption;
                onStartShareResult?.Invoke(msg);
            }
            else if (type == RemoteDesktopMessageUtils.TypePinCodeError)
            {
                var msg = JsonUtility.FromJson<RemoteDesktopMessageUtils.PinCodeErrorMessage>(inArgs.JsonData);
                onPinCodeError?.Invoke(msg);
            }
        }

        private static string GetMyUserId()
        {
            return SyncRTMManager.instance != null ? SyncRTMManager.instance.GetUserId() : string.Empty;
        }
    }
}
