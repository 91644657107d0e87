/*
 * Event carrying one isPlaying360Image flag with the sender id; this. is needed because the
 * parameter has the same name as the field.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace VRMeeting.Events.Multiplayer{
    public class VRMeetingMultiplayerOtherUserPlayerIsPlaying360ImageChangedEvent : VRMeetingMultiplayerBaseEvent {
        public readonly bool isPlaying360Image;
        
        public VRMeetingMultiplayerOtherUserPlayerIsPlaying360ImageChangedEvent(string senderPlayerId, bool isPlaying360Image) : base(
            senderPlayerId) {
            this.isPlaying360Image = isPlaying360Image;
        }
    }
}
