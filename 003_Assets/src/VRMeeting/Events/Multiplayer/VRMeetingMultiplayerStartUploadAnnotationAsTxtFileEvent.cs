/*
 * Event carrying an annotation guid and a long timestamp, plus the sender id; the constructor
 * stores both as given.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace VRMeeting.Events.Multiplayer {
    public class VRMeetingMultiplayerStartUploadAnnotationAsTxtFileEvent : VRMeetingMultiplayerBaseEvent {
        public readonly string annoGuid;
        public readonly long timeStamp;

        public VRMeetingMultiplayerStartUploadAnnotationAsTxtFileEvent(
            string senderPlayerId, string inAnnoGuid, long inTimeStamp) : base(senderPlayerId) {
            annoGuid = inAnnoGuid;
            timeStamp = inTimeStamp;
        }
    }
}
