/*
 * Message carrying the joining player's id and their SessionAudioInfo; the constructor replaces
 * the empty and null initializers.
 */
using CommonComponent;

namespace VRMeeting.Events.VoiceChat{
    public class VoiceChatOtherPlayerJoinedSessionEvent{
        public readonly string playerId = "";

        public readonly SessionAudioInfo audioSessionInfo = null;

        public VoiceChatOtherPlayerJoinedSessionEvent(string playerId, SessionAudioInfo audioSessionInfo){
            this.playerId = playerId;
            this.audioSessionInfo = audioSessionInfo;
        }
    }
}
