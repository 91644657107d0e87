/*
 * Event carrying a content window guid, a long timestamp and a CommonComponent.Hand, all as public
 * readonly fields, plus the sender id.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace VRMeeting.Events.Multiplayer {
    public class VRMeetingMultiplayerStartDragContentWindowEvent : VRMeetingMultiplayerBaseEvent {
        public readonly string guid;
        public readonly long timeStamp;
        public readonly CommonComponent.Hand handId;

        public VRMeetingMultiplayerStartDragContentWindowEvent(string senderPlayerId, string inGuid, long inTimeStamp, CommonComponent.Hand inHandId) : 
            base(senderPlayerId) {
            guid = inGuid;
            timeStamp = inTimeStamp;
            handId = inHandId;
        }
    }
}
