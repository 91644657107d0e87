/*
 * Event pairing a content window guid with a flat flag, plus the sender id from the base class.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace VRMeeting.Events.Multiplayer {
    public class VRMeetingMultiplayerSetFlatContentWindowEvent : VRMeetingMultiplayerBaseEvent {
        public readonly string guid;
        public readonly bool flat;

        public VRMeetingMultiplayerSetFlatContentWindowEvent(string senderPlayerId, string inGuid, bool inFlat) : base(
            senderPlayerId) {
            guid = inGuid;
            flat = inFlat;
        }
    }
}
