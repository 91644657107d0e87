/*
 * Message carrying the current and maximum rejoin retry counts as two readonly ints, copied
 * exactly as given.
 */
namespace VRMeeting.Events.VoiceChat{
    public class VoiceChatLocalPlayerStartRejoiningSessionEvent{
        public readonly int currentRetryCount;

        public readonly int maxRetryCount;

        public VoiceChatLocalPlayerStartRejoiningSessionEvent(int currentRetryCount, int maxRetryCount){
            this.currentRetryCount = currentRetryCount;
            this.maxRetryCount = maxRetryCount;
        }
    }
}
