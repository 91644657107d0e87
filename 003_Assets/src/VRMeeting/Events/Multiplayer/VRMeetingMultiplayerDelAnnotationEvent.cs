/*
 * Event keeping an annotation guid and a long timestamp in private readonly fields. Callers read
 * them through the get-only properties AnnotationGuid and DeleteTimeStamp, so neither value can be
 * changed after construction.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace VRMeeting.Events.Multiplayer {
    public class VRMeetingMultiplayerDelAnnotationEvent : VRMeetingMultiplayerBaseEvent {
        readonly string annoGuid;

        readonly long timeStamp;

        public string AnnotationGuid {
            get => annoGuid;
        }

        public long DeleteTimeStamp {
            get => timeStamp;
        }

        public VRMeetingMultiplayerDelAnnotationEvent(string senderPlayerId, string inAnnoGuid, long inTimeStamp) : base(senderPlayerId) {
            annoGuid = inAnnoGuid;
            timeStamp = inTimeStamp;
        }
    }
}
