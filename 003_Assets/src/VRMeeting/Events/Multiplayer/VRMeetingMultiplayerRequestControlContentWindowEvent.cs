/*
 * Event naming a content window by guid and a requester by id, plus the sender id held by the base
 * class.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace VRMeeting.Events.Multiplayer {
    public class VRMeetingMultiplayerRequestControlContentWindowEvent : VRMeetingMultiplayerBaseEvent {
        public readonly string guid;
        public readonly string requesterId;

        public VRMeetingMultiplayerRequestControlContentWindowEvent(string senderPlayerId, string inGuid, string inRequesterId) : base(senderPlayerId) {
            guid = inGuid;
            requesterId = inRequesterId;
        }
    }
}
