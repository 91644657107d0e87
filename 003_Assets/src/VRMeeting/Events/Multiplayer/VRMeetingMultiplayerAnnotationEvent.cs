/*
 * Event with no data beyond the sender id kept by VRMeetingMultiplayerBaseEvent.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace VRMeeting.Events.Multiplayer {
    public class VRMeetingMultiplayerAnnotationEvent : VRMeetingMultiplayerBaseEvent {
        public VRMeetingMultiplayerAnnotationEvent(string senderPlayerId) : base(senderPlayerId) {
        }
    }
}
