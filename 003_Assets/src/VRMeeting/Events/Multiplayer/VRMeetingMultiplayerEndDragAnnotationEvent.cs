/*
 * Event carrying an annotation guid, read through AnnotationGuid, and a CommonComponent.Hand in
 * the public handId field. It has no position or timestamp, unlike the content window end-drag
 * event.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace VRMeeting.Events.Multiplayer {
    public class VRMeetingMultiplayerEndDragAnnotationEvent : VRMeetingMultiplayerBaseEvent {
        readonly string annoGuid;
        public readonly CommonComponent.Hand handId;

        public string AnnotationGuid {
            get => annoGuid;
        }

        public VRMeetingMultiplayerEndDragAnnotationEvent(string senderPlayerId, string inAnnoGuid, CommonComponent.Hand inHand) : base(senderPlayerId) {
            annoGuid = inAnnoGuid;
            handId = inHand;
        }
    }
}
