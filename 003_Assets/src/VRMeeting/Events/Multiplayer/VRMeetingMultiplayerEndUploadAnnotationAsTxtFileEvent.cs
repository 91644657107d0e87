/*
 * Event carrying an annotation guid and a long timestamp, plus the sender id. It has the same
 * shape as VRMeetingMultiplayerStartUploadAnnotationAsTxtFileEvent, so only the type tells them
 * apart.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace VRMeeting.Events.Multiplayer {
    public class VRMeetingMultiplayerEndUploadAnnotationAsTxtFileEvent : VRMeetingMultiplayerBaseEvent {
        public readonly string annoGuid;
        public readonly long timeStamp;

        public VRMeetingMultiplayerEndUploadAnnotationAsTxtFileEvent(string senderPlayerId, string inAnnoGuid, long inTimeStamp) : base(senderPlayerId) {
            annoGuid = inAnnoGuid;
            timeStamp = inTimeStamp;
        }
    }
}
