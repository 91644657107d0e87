/*
 * Event keeping an annotation guid and a long timestamp private, read through AnnotationGuid and
 * StartScaleTimeStamp, with the hand exposed in the public handId field. The constructor takes
 * them in the order guid, timestamp, hand.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace VRMeeting.Events.Multiplayer {
    public class VRMeetingMultiplayerStartScaleAnnotationEvent : VRMeetingMultiplayerBaseEvent {
        readonly string annoGuid;
        readonly long timeStamp;
        public readonly CommonComponent.Hand handId;

        public string AnnotationGuid {
            get => annoGuid;
        }

        public long StartScaleTimeStamp {
            get => timeStamp;
        }

        public VRMeetingMultiplayerStartScaleAnnotationEvent(string senderPlayerId, string inAnnoGuid, long inTimeStamp, CommonComponent.Hand inHandId) : base(senderPlayerId) {
            annoGuid = inAnnoGuid;
            timeStamp = inTimeStamp;
            handId = inHandId;
        }
    }
}
