/*
 * Event pairing a 3D model id with a Vector3 scale, plus the sender id. Vector3 is a struct, so
 * the readonly field holds its own copy of the scale passed in.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace VRMeeting.Events.Multiplayer {
    public class VRMeetingMultiplayer3DModelSetInitScaleEvent : VRMeetingMultiplayerBaseEvent {
        public readonly long modelId;
        public readonly Vector3 scale;


        public VRMeetingMultiplayer3DModelSetInitScaleEvent(string senderPlayerId, long inModelId, Vector3 inScale) : base(
            senderPlayerId) {
            modelId = inModelId;
            scale = inScale;
        }
    }
}
