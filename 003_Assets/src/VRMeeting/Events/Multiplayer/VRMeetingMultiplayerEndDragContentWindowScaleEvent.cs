/*
 * Event carrying a content window guid, a hand and nine floats: three each for position, rotation
 * and scale, plus the sender id. Each value is stored as passed, with no check on scale values of
 * zero or below.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace VRMeeting.Events.Multiplayer {
    public class VRMeetingMultiplayerEndDragContentWindowScaleEvent : VRMeetingMultiplayerBaseEvent {
        public readonly string guid;
        public readonly CommonComponent.Hand handId;
        public readonly float posX;
        public readonly float posY;
        public readonly float posZ;
        public readonly float rotX;
        public readonly float rotY;
        public readonly float rotZ;
        public readonly float scaleX;
        public readonly float scaleY;
        public readonly float scaleZ;

        /// <summary>
        /// The nine floats fill posX to posZ, rotX to rotZ, then scaleX to scaleZ in that order.
        /// Because all nine are float, a call site that passes them in the wrong order still
        /// compiles and keeps the wrong values.
        /// </summary>
        public VRMeetingMultiplayerEndDragContentWindowScaleEvent(string senderPlayerId, string inGuid, CommonComponent.Hand inHand, float inPosX,
            float inPosY, float inPosZ, float inRotX, float inRotY, float inRotZ, float inScaleX, float inScaleY, float inScaleZ) : base(senderPlayerId) {
            guid = inGuid;
            handId = inHand;
            posX = inPosX;
            posY = inPosY;
            posZ = inPosZ;
            rotX = inRotX;
            rotY = inRotY;
            rotZ = inRotZ;
            scaleX = inScaleX;
            scaleY = inScaleY;
            scaleZ = inScaleZ;
        }
    }
}
