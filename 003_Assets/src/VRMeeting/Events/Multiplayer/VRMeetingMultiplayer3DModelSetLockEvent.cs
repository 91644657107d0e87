/*
 * Event carrying a 3D model id, a requester id and an isLocked flag, plus the base class's sender
 * id; locking and unlocking share this one type and differ only in isLocked.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace VRMeeting.Events.Multiplayer {
    public class VRMeetingMultiplayer3DModelSetLockEvent : VRMeetingMultiplayerBaseEvent {
        public readonly long modelId;
        public readonly string requesterId;
        public readonly bool isLocked;


        public VRMeetingMultiplayer3DModelSetLockEvent(string senderPlayerId, long inModelId, string inRequesterId, bool inIsLocked) :
            base(senderPlayerId) {
            modelId = inModelId;
            requesterId = inRequesterId;
            isLocked = inIsLocked;
        }
    }
}
