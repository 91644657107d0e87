/*
 * Event carrying one bool, turnOnAppearanceKey, with the sender id; both true and false travel in
 * this single type.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace VRMeeting.Events.Multiplayer {
    public class VRMeetingMultiplayerChangeRoomAppearanceEvent : VRMeetingMultiplayerBaseEvent {
        public readonly bool turnOnAppearanceKey;

        public VRMeetingMultiplayerChangeRoomAppearanceEvent(string senderPlayerId, bool turnOnAppearanceKey) : base(senderPlayerId) {
            this.turnOnAppearanceKey = turnOnAppearanceKey;
        }
    }
}
