/*
 * Event pairing a 3D model's long id with a requester id, plus the sender id held by the base
 * class; both fields are readonly and set only in the constructor.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace VRMeeting.Events.Multiplayer {
    public class VRMeetingMultiplayer3DModelAskTransformEvent : VRMeetingMultiplayerBaseEvent {
        public readonly long modelId;
        public readonly string requesterId;

        public VRMeetingMultiplayer3DModelAskTransformEvent(string senderPlayerId, long inModelId, string inRequesterId) : base(senderPlayerId) {
            modelId = inModelId;
            requesterId = inRequesterId;
        }
    }
}
