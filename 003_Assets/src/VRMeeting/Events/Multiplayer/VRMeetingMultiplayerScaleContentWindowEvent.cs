/*
 * Event carrying a content window guid and three scale floats, plus the sender id; it carries no
 * position or rotation, and the scale values are stored unchecked.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace VRMeeting.Events.Multiplayer {
    public class VRMeetingMultiplayerScaleContentWindowEvent : VRMeetingMultiplayerBaseEvent {
        public readonly string guid;
        public readonly float scaleX;
        public readonly float scaleY;
        public readonly float scaleZ;

        public VRMeetingMultiplayerScaleContentWindowEvent(string senderPlayerId, string inGuid, float inScaleX, float inScaleY, float inScaleZ) : base(
            senderPlayerId) {
            guid = inGuid;
            scaleX = inScaleX;
            scaleY = inScaleY;
            scaleZ = inScaleZ;
        }
    }
}
