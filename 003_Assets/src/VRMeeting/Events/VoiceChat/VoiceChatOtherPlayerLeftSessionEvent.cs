/*
 * Message carrying the id of the player who left, fixed at construction.
 */
namespace VRMeeting.Events.VoiceChat{
    public class VoiceChatOtherPlayerLeftSessionEvent{
        public readonly string playerId = "";

        public VoiceChatOtherPlayerLeftSessionEvent(string playerId){
            this.playerId = playerId;
        }
    }
}
