/*
 * Message carrying the id of the player who stopped speaking, set once.
 */
namespace VRMeeting.Events.VoiceChat{
    public class VoiceChatOtherPlayerStoppedSpeakingEvent{
        public readonly string playerId = "";

        public VoiceChatOtherPlayerStoppedSpeakingEvent(string playerId){
            this.playerId = playerId;
        }
    }
}
