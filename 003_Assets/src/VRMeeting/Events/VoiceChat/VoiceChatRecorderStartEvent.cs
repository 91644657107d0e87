/*
 * Message carrying the IVoiceChat.MicrophoneType to record with, in a writable field.
 */
using CommonComponent;

namespace VRMeeting.Events.VoiceChat{
    public class VoiceChatRecorderStartEvent{
        public IVoiceChat.MicrophoneType micType;

        public VoiceChatRecorderStartEvent(IVoiceChat.MicrophoneType micType){
            this.micType = micType;
        }
    }
}
