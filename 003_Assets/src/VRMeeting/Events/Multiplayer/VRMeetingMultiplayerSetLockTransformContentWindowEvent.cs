/*
 * Event pairing a content window guid with a lockTransform flag, plus the sender id; true and
 * false share this one type.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace VRMeeting.Events.Multiplayer {
    public class VRMeetingMultiplayerSetLockTransformContentWindowEvent : VRMeetingMultiplayerBaseEvent {
        public readonly string guid;
        public readonly bool lockTransform;

        public VRMeetingMultiplayerSetLockTransformContentWindowEvent(string senderPlayerId, string inGuid, bool inLockTransform) : base(
            senderPlayerId) {
            guid = inGuid;
            lockTransform = inLockTransform;
        }
    }
}
