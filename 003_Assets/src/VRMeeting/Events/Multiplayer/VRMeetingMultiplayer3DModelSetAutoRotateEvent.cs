/*
 * Event carrying a 3D model id, a requester id and an isAutoRotating flag, plus the base class's
 * sender id. All three fields are readonly, so each instance keeps the values it was built with.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace VRMeeting.Events.Multiplayer {
    public class VRMeetingMultiplayer3DModelSetAutoRotateEvent : VRMeetingMultiplayerBaseEvent {
        public readonly long modelId;
        public readonly string requesterId;
        public readonly bool isAutoRotating;

        public VRMeetingMultiplayer3DModelSetAutoRotateEvent(string senderPlayerId, long inModelId, string inRequesterId, bool inIsAutoRotating):
            base(senderPlayerId) {
            modelId = inModelId;
            requesterId = inRequesterId;
            isAutoRotating = inIsAutoRotating;
        }
    }
}
