/*
 * Message with no fields, so its type alone is the signal.
 */
namespace VRMeeting.Events.VoiceChat{
    public class VoiceChatLocalPlayerStartedSpeakingEvent{
        public VoiceChatLocalPlayerStartedSpeakingEvent(){
        }
    }
}
