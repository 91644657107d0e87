/*
 * Event carrying a content window guid, an x and y pair and a scaleX and scaleY pair, plus the
 * sender id. It has only two axes, unlike the content window transform events, which use three.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace VRMeeting.Events.Multiplayer {
    public class VRMeetingMultiplayerPDSContentWindowUpdateImageMoveZoomEvent : VRMeetingMultiplayerBaseEvent {
        public readonly string guid;
        public readonly float x;
        public readonly float y;
        public readonly float scaleX;
        public readonly float scaleY;

        public VRMeetingMultiplayerPDSContentWindowUpdateImageMoveZoomEvent(string senderPlayerId, string inGuid, float inX, float inY, float inScaleX,
            float inScaleY) : base(senderPlayerId) {
            guid = inGuid;
            x = inX;
            y = inY;
            scaleX = inScaleX;
            scaleY = inScaleY;
        }
    }
}
