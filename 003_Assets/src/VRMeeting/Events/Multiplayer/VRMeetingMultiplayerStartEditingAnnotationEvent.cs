/*
 * Event carrying an annotation guid and a long timestamp as public readonly fields, plus the
 * sender id.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace VRMeeting.Events.Multiplayer {
    public class VRMeetingMultiplayerStartEditingAnnotationEvent : VRMeetingMultiplayerBaseEvent {
        public readonly string annoGuid;
        public readonly long timeStamp;

        public VRMeetingMultiplayerStartEditingAnnotationEvent(string senderPlayerId, string inAnnoGuid, long inTimeStamp) : base(senderPlayerId) {
            annoGuid = inAnnoGuid;
            timeStamp = inTimeStamp;
        }
    }
}
