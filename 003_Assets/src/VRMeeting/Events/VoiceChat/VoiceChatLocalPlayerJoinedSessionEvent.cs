/*
 * Message with no fields, so its type alone is the signal.
 */
using CommonComponent;

namespace VRMeeting.Events.VoiceChat{
    public class VoiceChatLocalPlayerJoinedSessionEvent{
        public VoiceChatLocalPlayerJoinedSessionEvent(){
        }
    }
}
