/*
 * Event carrying an annotation guid, read through AnnotationGuid, and the CommonComponent.Hand in
 * handId. It has the same shape as the end-drag annotation event and differs only by type.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace VRMeeting.Events.Multiplayer {
    public class VRMeetingMultiplayerEndScaleAnnotationEvent : VRMeetingMultiplayerBaseEvent {
        readonly string annoGuid;
        public readonly CommonComponent.Hand handId;

        public string AnnotationGuid {
            get => annoGuid;
        }

        public VRMeetingMultiplayerEndScaleAnnotationEvent(string senderPlayerId, string inAnnoGuid, CommonComponent.Hand inHandId) : base(
            senderPlayerId) {
            annoGuid = inAnnoGuid;
            handId = inHandId;
        }
    }
}
