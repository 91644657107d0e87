/*
 * Message carrying the VoiceChatDisconnectedCause for the local player's disconnection as one
 * readonly field.
 */
using CommonComponent;

namespace VRMeeting.Events.VoiceChat{
    public class VoiceChatLocalPlayerDisconnectedEvent{
        public readonly VoiceChatDisconnectedCause disconnectedCause;

        public VoiceChatLocalPlayerDisconnectedEvent(VoiceChatDisconnectedCause disconnectedCause){
            this.disconnectedCause = disconnectedCause;
        }
    }
}
