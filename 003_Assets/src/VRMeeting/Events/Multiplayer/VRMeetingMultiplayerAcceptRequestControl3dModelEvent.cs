/*
 * Event naming a 3D model by its long id and a requester by string id, plus the sender id from the
 * base class; requester and sender are separate fields and may differ.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace VRMeeting.Events.Multiplayer {
    public class VRMeetingMultiplayerAcceptRequestControl3dModelEvent : VRMeetingMultiplayerBaseEvent {
        public readonly long modelId;
        public readonly string requesterId;

        public VRMeetingMultiplayerAcceptRequestControl3dModelEvent(string senderPlayerId, long inModelId, string inRequesterId) : base(senderPlayerId) {
            modelId = inModelId;
            requesterId = inRequesterId;
        }
    }
}
