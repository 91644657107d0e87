/*
 * Event with no data beyond the sender id; its type alone sets it apart.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace VRMeeting.Events.Multiplayer {
    public class VRMeetingMultiplayerRequestReloadAnnotationEvent : VRMeetingMultiplayerBaseEvent {
        public VRMeetingMultiplayerRequestReloadAnnotationEvent(string senderPlayerId) : base(senderPlayerId) {
        }
    }
}
