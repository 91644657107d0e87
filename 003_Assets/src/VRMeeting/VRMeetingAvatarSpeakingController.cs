using CommonComponent;
using VRAvatar;
using VRMeeting.Events.VoiceChat;

namespace VRMeeting
{
    /// <summary>
    /// Tells the avatar when its user starts and stops speaking (facial expressions pause while speaking)
    /// </summary>
    public class VRMeetingAvatarSpeakingController
    {
        private VRAvatarController avatarController;
        private bool isLocal;
        private bool isListening = false;

        /// <summary>
        /// Repeat calls only replace the avatar and the isLocal flag; the subscriptions from the
        /// first call stay as they are.
        /// </summary>
        public void Initialize(VRAvatarController avatarController, bool isLocal)
        {
            this.avatarController = avatarController;
            this.isLocal = isLocal;
            // Without this guard a second Initialize would subscribe the handlers again, and each
            // speaking event would then reach the avatar twice.
            if (isListening)
            {
                return;
            }
            if (isLocal)
            {
                EventBus.StartListeningEvent<VoiceChatLocalPlayerStartedSpeakingEvent>(OnLocalStartedSpeaking);
                EventBus.StartListeningEvent<VoiceChatLocalPlayerStoppedSpeakingEvent>(OnLocalStoppedSpeaking);
            }
            else
            {
                EventBus.StartListeningEvent<VoiceChatOtherPlayerStartedSpeakingEvent>(OnOtherStartedSpeaking);
                EventBus.StartListeningEvent<VoiceChatOtherPlayerStoppedSpeakingEvent>(OnOtherStoppedSpeaking);
            }
            isListening = true;
        }

        public void Deinitialize()
        {
            // Calling this twice, or before Initialize, does nothing.
            if (!isListening)
            {
                return;
            }
            if (isLocal)
            {
                EventBus.StopListeningEvent<VoiceChatLocalPlayerStartedSpeakingEvent>(OnLocalStartedSpeaking);
                EventBus.StopListeningEvent<VoiceChatLocalPlayerStoppedSpeakingEvent>(OnLocalStoppedSpeaking);
            }
            else
            {
                EventBus.StopListeningEvent<VoiceChatOtherPlayerStartedSpeakingEvent>(OnOtherStartedSpeaking);
                EventBus.StopListeningEvent<VoiceChatOtherPlayerStoppedSpeakingEvent>(OnOtherStoppedSpeaking);
            }
            isListening = false;
            // Clearing the avatar makes the null checks in the handlers ignore any event that
            // still arrives.
            avatarController = null;
        }

        private void OnLocalStartedSpeaking(VoiceChatLocalPlayerStartedSpeakingEvent evt)
        {
            avatarController?.StartSpeaking();
        }

        private void OnLocalStoppedSpeaking(VoiceChatLocalPlayerStoppedSpeakingEvent evt)
        {
            avatarController?.StopSpeaking();
        }

        private void OnOtherStartedSpeaking(VoiceChatOtherPlayerStartedSpeakingEvent evt)
        {
            // Every remote avatar gets the same other-player events, so only the one whose UserId
            // matches reacts.
            if (avatarController != null && evt.playerId == avatarController.UserId)
            {
                avatarController.StartSpeaking();
            }
        }

        private void OnOtherStoppedSpeaking(VoiceChatOtherPlayerStoppedSpeakingEvent evt)
        {
            if (avatarController != null && evt.playerId == avatarController.UserId)
            {
                avatarController.StopSpeaking();
            }
        }
    }
}
