/*
 * Event holding another sender's id and serial number beside its own sender id in the base class;
 * the parameters share the fields' names, so this. is needed to assign them.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace VRMeeting.Events.Multiplayer {
    public class VRMeetingMultiplayerAckEvent : VRMeetingMultiplayerBaseEvent {
        public readonly string originalSenderId;
        public readonly int originalSerialNum;

        public VRMeetingMultiplayerAckEvent(string senderPlayerId, string originalSenderId, int originalSerialNum) : base(senderPlayerId) {
            this.originalSenderId = originalSenderId;
            this.originalSerialNum = originalSerialNum;
        }
    }
}
