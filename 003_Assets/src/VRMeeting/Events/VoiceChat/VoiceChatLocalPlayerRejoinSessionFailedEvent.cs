/*
 * Message carrying a disconnect cause; the constructor parameter is named lastDisconnectedCause
 * and is stored in disconnectedCause.
 */
using CommonComponent;

namespace VRMeeting.Events.VoiceChat{
    public class VoiceChatLocalPlayerRejoinSessionFailedEvent{
        public readonly VoiceChatDisconnectedCause disconnectedCause;

        public VoiceChatLocalPlayerRejoinSessionFailedEvent(VoiceChatDisconnectedCause lastDisconnectedCause){
            this.disconnectedCause = lastDisconnectedCause;
        }
    }
}
