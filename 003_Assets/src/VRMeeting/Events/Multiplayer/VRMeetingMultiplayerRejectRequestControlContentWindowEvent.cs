/*
 * Event carrying a content window guid, a requester id and a free-text reason string, plus the
 * sender id; all three strings are stored as given, null included.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace VRMeeting.Events.Multiplayer {
    public class VRMeetingMultiplayerRejectRequestControlContentWindowEvent : VRMeetingMultiplayerBaseEvent {
        public readonly string guid;
        public readonly string requesterId;
        public readonly string reason;

        public VRMeetingMultiplayerRejectRequestControlContentWindowEvent(string senderPlayerId, string inGuid, string inRequesterId, string inReason) : base(
            senderPlayerId) {
            guid = inGuid;
            requesterId = inRequesterId;
            reason = inReason;
        }
    }
}
