using CommonComponent;
using UnityEngine;
using VRMeeting.Events.VoiceChat;

namespace VRMeeting
{
    /// <summary>
    /// The meeting's voice chat: the voice chat manager with the meeting's user id, its voice events on the event bus,
    /// joining muted and muting while the app is paused
    /// </summary>
    public class VRMeetingVoiceChatManager : VoiceChatManager
    {
        private static VRMeetingVoiceChatManager _meetingInstance;

        private bool isJoinMeetingByMuted = false;
        private bool isApplicationPauseHandlerEnabled = false;

        /// <summary>
        /// Hides the base instance with a typed one, so code that reaches it through
        /// VoiceChatManager gets the base property instead. While nothing is cached, each access
        /// searches the scene, and it logs an error and returns null if none exists.
        /// </summary>
        public new static VRMeetingVoiceChatManager instance
        {
            get
            {
                if (_meetingInstance == null)
                {
                    _meetingInstance = FindObjectOfType<VRMeetingVoiceChatManager>();
                    if (_meetingInstance == null)
                    {
                        Debug.LogError("There need to be one active VRMeetingVoiceChatManager script on a GameObject in your scene.");
                    }
                }
                return _meetingInstance;
            }
        }

        /// <summary>
        /// Whether the local user enters the next meeting muted
        /// </summary>
        public void SetJoinMeetingByMuted(bool isMute)
        {
            isJoinMeetingByMuted = isMute;
        }

        /// <summary>
        /// Stop sending voice while the app is paused (mobile) and restore it on resume
        /// </summary>
        public void EnableApplicationPauseHandler(bool enable)
        {
            isApplicationPauseHandlerEnabled = enable;
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            // This is off by default, so pausing changes nothing until the handler is enabled.
            if (isApplicationPauseHandlerEnabled)
            {
                ApplicationPauseHandler(pauseStatus);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Clear the cache only if it points at this object, so destroying a second copy keeps
            // the live one cached.
            if (_meetingInstance == this)
            {
                _meetingInstance = null;
            }
        }

        protected override string GetLocalPlayerId()
        {
            // Any missing link before Profile gives an empty id instead of an exception.
            if (VRMeetingDataManager.instance == null || VRMeetingDataManager.instance.UsersData == null || VRMeetingDataManager.instance.UsersData.Me == null)
            {
                return string.Empty;
            }
            return VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
        }

        protected override void OnLocalPlayerJoinedSession()
        {
            // The flag is not reset here, so every later join also starts muted until it is
            // changed. A rejoin goes through OnLocalPlayerRejoinedSession and does not reapply it.
            if (isJoinMeetingByMuted)
            {
                MuteLocalPlayer(true);
            }
            EventBus.TriggerEvent(new VoiceChatLocalPlayerJoinedSessionEvent());
        }

        public override void OnLocalPlayerStartRejoiningSession(int retryCount)
        {
            // Sends the limit with the attempt number so listeners can tell how many tries remain.
            EventBus.TriggerEvent(new VoiceChatLocalPlayerStartRejoiningSessionEvent(retryCount, maxReconnectCount));
        }

        public override void OnLocalPlayerRejoinedSession()
        {
            EventBus.TriggerEvent(new VoiceChatLocalPlayerRejoinedSessionEvent());
        }

        public override void OnLocalPlayerRejoinSessionFailed(VoiceChatDisconnectedCause lastDisconnectedCause)
        {
            EventBus.TriggerEvent(new VoiceChatLocalPlayerRejoinSessionFailedEvent(lastDisconnectedCause));
        }

        protected override void OnDisconnectedFromNetwork(VoiceChatDisconnectedCause disconnectedCause)
        {
            EventBus.TriggerEvent(new VoiceChatLocalPlayerDisconnectedEvent(disconnectedCause));
        }

        protected override void OnLocalPlayerVoiceConnectionFail(VoiceChatDisconnectedCause disconnectedCause)
        {
            EventBus.TriggerEvent(new VoiceChatLocalPlayerConnectionFailEvent(disconnectedCause));
        }

        protected override void OnOtherPlayerJoinedSession(string playerId, SessionAudioInfo audioSource)
        {
            EventBus.TriggerEvent(new VoiceChatOtherPlayerJoinedSessionEvent(playerId, audioSource));
        }

        protected override void OnOtherPlayerLeftSession(string playerId)
        {
            EventBus.TriggerEvent(new VoiceChatOtherPlayerLeftSessionEvent(playerId));
        }

        protected override void OnOtherPlayerStartedSpeaking(string playerId, AudioSource audioSource)
        {
            EventBus.TriggerEvent(new VoiceChatOtherPlayerStartedSpeakingEvent(playerId, audioSource));
        }

        protected override void OnOtherPlayerStoppedSpeaking(string playerId)
        {
            EventBus.TriggerEvent(new VoiceChatOtherPlayerStoppedSpeakingEvent(playerId));
        }

        protected override void OnLocalPlayerStartedSpeaking()
        {
            EventBus.TriggerEvent(new VoiceChatLocalPlayerStartedSpeakingEvent());
        }

        protected override void OnLocalPlayerStoppedSpeaking()
        {
            EventBus.TriggerEvent(new VoiceChatLocalPlayerStoppedSpeakingEvent(0));
        }

        protected override void OnLocalPlayerMute(bool isMute)
        {
            EventBus.TriggerEvent(new VoiceChatLocalPlayerMuteStateChangedEvent(isMute));
        }
    }
}
