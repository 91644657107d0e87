/*
 * Message with no fields; receivers can act only on its type.
 */
namespace VRMeeting.Events.VoiceChat{
    public class VoiceChatLocalPlayerRejoinedSessionEvent{
        public VoiceChatLocalPlayerRejoinedSessionEvent(){
        }
    }
}
