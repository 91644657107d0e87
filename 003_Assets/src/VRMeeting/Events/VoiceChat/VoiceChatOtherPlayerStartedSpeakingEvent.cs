/*
 * Message carrying the speaking player's id and the Unity AudioSource tied to them, both fixed at
 * construction.
 */
using UnityEngine;

namespace VRMeeting.Events.VoiceChat{
    public class VoiceChatOtherPlayerStartedSpeakingEvent{
        public readonly string playerId = "";

        public readonly AudioSource audioSource;

        public VoiceChatOtherPlayerStartedSpeakingEvent(string playerId, AudioSource audioSource){
            this.playerId = playerId;
            this.audioSource = audioSource;
        }
    }
}
