/*
 * Event naming a content window by guid and a requester by id, plus the sender id from the base
 * class; all three are readonly once constructed.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace VRMeeting.Events.Multiplayer {
    public class VRMeetingMultiplayerCancelRequestControlContentWindowEvent : VRMeetingMultiplayerBaseEvent {
        public readonly string guid;
        public readonly string requesterId;
        
        public VRMeetingMultiplayerCancelRequestControlContentWindowEvent(string senderPlayerId, string inGuid, string inRequesterId) : base(
            senderPlayerId) {
            guid = inGuid;
            requesterId = inRequesterId;
        }
    }
}
