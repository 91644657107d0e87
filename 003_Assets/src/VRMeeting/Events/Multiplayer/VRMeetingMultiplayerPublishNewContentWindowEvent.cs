/*
 * Event carrying a single content window guid beside the sender id.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace VRMeeting.Events.Multiplayer {
    public class VRMeetingMultiplayerPublishNewContentWindowEvent : VRMeetingMultiplayerBaseEvent {
        public readonly string guid;

        public VRMeetingMultiplayerPublishNewContentWindowEvent(string senderPlayerId, string inGuid) : base(senderPlayerId) {
            guid = inGuid;
        }
    }
}
