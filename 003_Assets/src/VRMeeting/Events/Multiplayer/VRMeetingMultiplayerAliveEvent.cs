/*
 * Event holding only a serial number beside the base sender id; this. keeps the field apart from
 * the parameter of the same name.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace VRMeeting.Events.Multiplayer {
    public class VRMeetingMultiplayerAliveEvent : VRMeetingMultiplayerBaseEvent {
        public readonly int serialNum;

        public VRMeetingMultiplayerAliveEvent(string senderPlayerId, int serialNum) : base(senderPlayerId) {
            this.serialNum = serialNum;
        }
    }
}
