using agora_rtm;
using System;
using UnityEngine;

namespace VRMeeting.AgoraRtm
{
    /// <summary>
    /// Wraps one RTM channel: join, leave, channel messages, members and channel attributes.
    /// </summary>
    public class SyncRTMChannelBaseCtrl
    {
        public class ChannelMessageEventArgs : EventArgs
        {
            public string ChannelName;
            public string UserId;
            public string JsonData;
        }

        public class ChannelEventArgs : EventArgs
        {
            public bool IsSuccess;
            public string ErrMsg;
        }

        public EventHandler<ChannelEventArgs> OnJoinResult;
        public EventHandler<ChannelMessageEventArgs> OnChannelMessageReceived;
        public EventHandler<string> OnMemberJoined;
        public EventHandler<string> OnMemberLeft;
        public EventHandler<RtmChannelAttribute[]> OnAttributesUpdated;

        private SyncRTMCore rtmCore;
        private RtmChannel channel;
        private RtmChannelEventHandler channelEventHandler;
        private string channelName;
        private bool isJoined = false;

        public string ChannelName { get { return channelName; } }
        public bool IsJoined { get { return isJoined; } }

        public SyncRTMChannelBaseCtrl(SyncRTMCore core, string channelName)
        {
            this.rtmCore = core;
            this.channelName = channelName;
        }

        /// <summary>
        /// Failures found here raise OnJoinResult before returning. Success is reported later, from
        /// OnJoinSuccessHandler.
        /// </summary>
        public void Join()
        {
            Debug.Log("SyncRTMChannelBaseCtrl::Join " + SyncStringUtils.GetHideString(channelName, 3));
            if (rtmCore == null)
            {
                Debug.LogError("SyncRTMChannelBaseCtrl::Join rtmCore is null");
                OnJoinResult?.Invoke(this, new ChannelEventArgs() { IsSuccess = false, ErrMsg = "rtmCore is null" });
                return;
            }

            // An existing channel object is reused, so calling Join again does not create a second
            // channel.
            if (channel == null)
            {
                channelEventHandler = new RtmChannelEventHandler();
                channelEventHandler.OnJoinSuccess = OnJoinSuccessHandler;
                channelEventHandler.OnJoinFailure = OnJoinFailureHandler;
                channelEventHandler.OnLeave = OnLeaveHandler;
                channelEventHandler.OnMessageReceived = OnMessageReceivedHandler;
                channelEventHandler.OnMemberJoined = OnMemberJoinedHandler;
                channelEventHandler.OnMemberLeft = OnMemberLeftHandler;
                channelEventHandler.OnAttributesUpdated = OnAttributesUpdatedHandler;
                channel = rtmCore.CreateChannel(channelName, channelEventHandler);
            }

            if (channel == null)
            {
                Debug.LogError("SyncRTMChannelBaseCtrl::Join create channel failed");
                OnJoinResult?.Invoke(this, new ChannelEventArgs() { IsSuccess = false, ErrMsg = "create channel failed" });
                return;
            }

            // A nonzero return is reported by its JOIN_CHANNEL_ERR name.
            int ret = channel.Join();
            if (ret != 0)
            {
                Debug.LogError("SyncRTMChannelBaseCtrl::Join failed " + ret);
                OnJoinResult?.Invoke(this, new ChannelEventArgs() { IsSuccess = false, ErrMsg = ((JOIN_CHANNEL_ERR)ret).ToString() });
            }
        }

        /// <summary>
        /// Leave is sent only when joined, but the channel is always disposed. A later Join creates
        /// a new channel.
        /// </summary>
        public void Leave()
        {
            Debug.Log("SyncRTMChannelBaseCtrl::Leave " + SyncStringUtils.GetHideString(channelName, 3));
            if (channel != null)
            {
                if (isJoined)
                {
                    channel.Leave();
                }
                channel.Dispose();
                channel = null;
            }
            channelEventHandler = null;
            isJoined = false;
        }

        public void SendMessage(string message)
        {
            // Messages are dropped with a log until the join has succeeded.
            if (channel == null || !isJoined || rtmCore == null)
            {
                Debug.LogError("SyncRTMChannelBaseCtrl::SendMessage channel is not joined");
                return;
            }
            channel.SendMessage(rtmCore.CreateMessage(message));
        }

        private void OnJoinSuccessHandler(int id)
        {
            Debug.Log("SyncRTMChannelBaseCtrl::OnJoinSuccess " + SyncStringUtils.GetHideString(channelName, 3));
            isJoined = true;
            OnJoinResult?.Invoke(this, new ChannelEventArgs() { IsSuccess = true, ErrMsg = string.Empty });
        }

        private void OnJoinFailureHandler(int id, JOIN_CHANNEL_ERR errorCode)
        {
            Debug.LogError("SyncRTMChannelBaseCtrl::OnJoinFailure " + errorCode);
            // Already joined is treated as a successful join.
            if (errorCode == JOIN_CHANNEL_ERR.JOIN_CHANNEL_ERR_ALREADY_JOINED)
            {
                isJoined = true;
                OnJoinResult?.Invoke(this, new ChannelEventArgs() { IsSuccess = true, ErrMsg = string.Empty });
                return;
            }
            isJoined = false;
            OnJoinResult?.Invoke(this, new ChannelEventArgs() { IsSuccess = false, ErrMsg = errorCode.ToString() });
        }

        /// <summary>
        /// Only clears the flag; the channel object is kept until Leave.
        /// </summary>
        private void OnLeaveHandler(int id, LEAVE_CHANNEL_ERR errorCode)
        {
            Debug.Log("SyncRTMChannelBaseCtrl::OnLeave " + errorCode);
            isJoined = false;
        }

        private void OnMessageReceivedHandler(int id, string userId, TextMessage message)
        {
            ChannelMessageEventArgs args = new ChannelMessageEventArgs();
            args.ChannelName = channelName;
            args.UserId = userId;
            args.JsonData = message != null ? message.GetText() : string.Empty;
            OnChannelMessageReceived?.Invoke(this, args);
        }

        private void OnMemberJoinedHandler(int id, RtmChannelMember member)
        {
            OnMemberJoined?.Invoke(this, member.GetUserId());
        }

        private void OnMemberLeftHandler(int id, RtmChannelMember member)
        {
            OnMemberLeft?.Invoke(this, member.GetUserId());
        }

        /// <summary>
        /// numberOfAttributes is not passed on; listeners use the array length.
        /// </summary>
        private void OnAttributesUpdatedHandler(int id, RtmChannelAttribute[] attributesList, int numberOfAttributes)
        {
            OnAttributesUpdated?.Invoke(this, attributesList);
        }
    }
}
