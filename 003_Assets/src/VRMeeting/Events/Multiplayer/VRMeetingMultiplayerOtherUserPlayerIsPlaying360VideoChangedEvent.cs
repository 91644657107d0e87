/*
 * Event carrying one isPlaying360Video flag with the sender id; this. keeps the field apart from
 * the parameter of the same name.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace VRMeeting.Events.Multiplayer{
    public class VRMeetingMultiplayerOtherUserPlayerIsPlaying360VideoChangedEvent: VRMeetingMultiplayerBaseEvent {
        public readonly bool isPlaying360Video;
        
        public VRMeetingMultiplayerOtherUserPlayerIsPlaying360VideoChangedEvent(string senderPlayerId, bool isPlaying360Video) : base(
            senderPlayerId) {
            this.isPlaying360Video = isPlaying360Video;
        }
    }
}
