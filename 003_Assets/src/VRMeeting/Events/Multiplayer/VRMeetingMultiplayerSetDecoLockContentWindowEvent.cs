/*
 * Event pairing a content window guid with a decoLock flag, plus the sender id; both values are
 * readonly once constructed.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace VRMeeting.Events.Multiplayer {
    public class VRMeetingMultiplayerSetDecoLockContentWindowEvent : VRMeetingMultiplayerBaseEvent {
        public readonly string guid;
        public readonly bool decoLock;

        public VRMeetingMultiplayerSetDecoLockContentWindowEvent(string senderPlayerId, string inGuid, bool inDecoLock) : base(
            senderPlayerId) {
            guid = inGuid;
            decoLock = inDecoLock;
        }
    }
}
