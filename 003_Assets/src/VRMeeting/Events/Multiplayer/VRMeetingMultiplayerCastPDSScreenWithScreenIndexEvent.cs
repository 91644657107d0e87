/*
 * Event pairing a screen index with an isOccupiedByRoomCreator flag, plus the sender id. The int
 * index is stored as given with no bounds check, so a negative or out-of-range value is kept
 * unchanged.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace VRMeeting.Events.Multiplayer {
    public class VRMeetingMultiplayerCastPDSScreenWithScreenIndexEvent : VRMeetingMultiplayerBaseEvent {
        public readonly int screenIndex;
        public readonly bool isOccupiedByRoomCreator;

        public VRMeetingMultiplayerCastPDSScreenWithScreenIndexEvent(string senderPlayerId, int inScreenIndex, bool inIsOccupiedByRoomCreator) : base(
            senderPlayerId) {
            screenIndex = inScreenIndex;
            isOccupiedByRoomCreator = inIsOccupiedByRoomCreator;
        }
    }
}
