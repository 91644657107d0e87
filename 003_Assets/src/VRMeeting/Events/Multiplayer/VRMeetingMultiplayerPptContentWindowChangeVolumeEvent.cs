/*
 * Event pairing a content window guid with an int volume, plus the sender id; volume needs this.
 * because its parameter shares the field's name.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace VRMeeting.Events.Multiplayer{
    public class VRMeetingMultiplayerPptContentWindowChangeVolumeEvent : VRMeetingMultiplayerBaseEvent {
        public readonly string guid;
        public readonly int volume;
        
        public VRMeetingMultiplayerPptContentWindowChangeVolumeEvent(string senderPlayerId, string inGuid, int volume) : base(senderPlayerId) {
            guid = inGuid;
            this.volume = volume;
        }
    }
}
