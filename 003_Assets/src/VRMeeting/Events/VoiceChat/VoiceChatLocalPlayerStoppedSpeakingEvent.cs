/*
 * Message whose constructor sets only audioDataCount, taken from its one argument.
 */
namespace VRMeeting.Events.VoiceChat{
    public class VoiceChatLocalPlayerStoppedSpeakingEvent{
        public readonly string playerId;

        public readonly int audioDataCount = 0;

        public VoiceChatLocalPlayerStoppedSpeakingEvent(int audioDataCount){
            this.audioDataCount = audioDataCount;
        }
    }
}
