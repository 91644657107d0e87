/*
 * Message carrying the local player's new mute state as one readonly flag.
 */
namespace VRMeeting.Events.VoiceChat{
    public class VoiceChatLocalPlayerMuteStateChangedEvent{
        public readonly bool isMute;

        public VoiceChatLocalPlayerMuteStateChangedEvent(bool isMute){
            this.isMute = isMute;
        }
    }
}
