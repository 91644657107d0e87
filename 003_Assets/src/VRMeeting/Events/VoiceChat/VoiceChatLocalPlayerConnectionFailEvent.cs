/*
 * Message carrying the VoiceChatDisconnectedCause reported when the local player's voice-chat
 * connection fails, fixed at construction.
 */
using CommonComponent;

namespace VRMeeting.Events.VoiceChat{
    public class VoiceChatLocalPlayerConnectionFailEvent{
        public readonly VoiceChatDisconnectedCause disconnectedCause;

        public VoiceChatLocalPlayerConnectionFailEvent(VoiceChatDisconnectedCause disconnectedCause){
            this.disconnectedCause = disconnectedCause;
        }
    }
}
