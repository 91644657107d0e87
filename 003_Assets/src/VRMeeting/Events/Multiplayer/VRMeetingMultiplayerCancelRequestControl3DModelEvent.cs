/*
 * Event naming a 3D model by its long id and a requester by string id, plus the sender id; the
 * requester is stored separately from the sender and may differ.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace VRMeeting.Events.Multiplayer {
    public class VRMeetingMultiplayerCancelRequestControl3DModelEvent : VRMeetingMultiplayerBaseEvent {
        public readonly long modelId;
        public readonly string requesterId;

        public VRMeetingMultiplayerCancelRequestControl3DModelEvent(string senderPlayerId, long inModelId, string inRequesterId) : base(senderPlayerId) {
            modelId = inModelId;
            requesterId = inRequesterId;
        }
    }
}
