using CommonComponent;
using UnityEngine;
using VRAvatar;
using VRMeeting.Events.VoiceChat;

namespace VRMeeting
{
    /// <summary>
    /// Connects the avatar's lip sync to its user's voice: the voice audio source of a remote user, the mute state of the local one
    /// </summary>
    public class VRMeetingAvatarVoiceChatController
    {
        private VRAvatarController avatarController;
        private bool isLocal;
        private bool isListening = false;
        private AudioSource voiceSource;
        private bool isMute = false;

        /// <summary>
        /// Repeat calls only replace the avatar and the isLocal flag; the first call's subscription
        /// stays.
        /// </summary>
        public void Initialize(VRAvatarController avatarController, bool isLocal)
        {
            this.avatarController = avatarController;
            this.isLocal = isLocal;
            if (isListening)
            {
                return;
            }
            // The local avatar follows the mute state. A remote avatar follows the audio source
            // carried by its first speaking event.
            if (isLocal)
            {
                EventBus.StartListeningEvent<VoiceChatLocalPlayerMuteStateChangedEvent>(OnLocalMuteStateChanged);
            }
            else
            {
                EventBus.StartListeningEvent<VoiceChatOtherPlayerStartedSpeakingEvent>(OnOtherStartedSpeaking);
            }
            isListening = true;
        }

        public void Deinitialize()
        {
            if (!isListening)
            {
                return;
            }
            if (isLocal)
            {
                EventBus.StopListeningEvent<VoiceChatLocalPlayerMuteStateChangedEvent>(OnLocalMuteStateChanged);
            }
            else
            {
                EventBus.StopListeningEvent<VoiceChatOtherPlayerStartedSpeakingEvent>(OnOtherStartedSpeaking);
            }
            isListening = false;
            avatarController = null;
            // isMute is kept across Deinitialize, so a later ReRun applies the last known mute
            // state again.
            voiceSource = null;
        }

        /// <summary>
        /// Apply the known voice source and mute state again (e.g. after the avatar or the microphone changed)
        /// </summary>
        public void ReRun()
        {
            if (avatarController == null)
            {
                return;
            }
            if (voiceSource != null)
            {
                avatarController.LipSyncAudioSource = voiceSource;
            }
            // isMute changes only on local mute events, so a remote avatar always gets
            // SetMute(false) here.
            avatarController.SetMute(isMute);
        }

        private void OnLocalMuteStateChanged(VoiceChatLocalPlayerMuteStateChangedEvent evt)
        {
            // The state is stored before it is applied, so ReRun can apply it later even if no
            // avatar is set now.
            isMute = evt.isMute;
            avatarController?.SetMute(isMute);
        }

        private void OnOtherStartedSpeaking(VoiceChatOtherPlayerStartedSpeakingEvent evt)
        {
            // Events for other players, and events with no audio source, leave the current source
            // unchanged.
            if (avatarController == null || evt.playerId != avatarController.UserId || evt.audioSource == null)
            {
                return;
            }
            // The source is set only when it changes, not on every speaking event from the same
            // user.
            if (voiceSource != evt.audioSource)
            {
                voiceSource = evt.audioSource;
                avatarController.LipSyncAudioSource = voiceSource;
            }
        }
    }
}
