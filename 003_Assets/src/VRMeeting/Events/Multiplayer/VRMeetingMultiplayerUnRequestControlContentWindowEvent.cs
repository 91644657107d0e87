/*
 * Event naming a content window by guid and a requester by id, plus the sender id; the requester
 * may differ from the sender.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace VRMeeting.Events.Multiplayer {
    public class VRMeetingMultiplayerUnRequestControlContentWindowEvent : VRMeetingMultiplayerBaseEvent {
        public readonly string guid;
        public readonly string requesterId;
        
        public VRMeetingMultiplayerUnRequestControlContentWindowEvent(string senderPlayerId, string inGuid, string inRequesterId) : base(
            senderPlayerId) {
            guid = inGuid;
            requesterId = inRequesterId;
        }
    }
}
