using UnityEngine;
using VRMeeting.AR.ScenePerception;

namespace VRMeeting.Events.AR
{
    // Another player sent the planes of his real room, with the pose of his room root.
    public class OtherPlayerShareRoomObjectEvent
    {
        /// <summary>
        /// Player whose room the planes come from.
        /// </summary>
        public readonly string senderPlayerId;
        public readonly ScenePlane[] scenePlanes;
        public readonly Vector3 roomPosition;
        public readonly Quaternion roomRotation;

        public OtherPlayerShareRoomObjectEvent(string senderPlayerId, ScenePlane[] scenePlanes, Vector3 roomPosition, Quaternion roomRotation)
        {
            this.senderPlayerId = senderPlayerId;
            // The array is stored as given, not copied, so changes to it show through the event.
            this.scenePlanes = scenePlanes;
            this.roomPosition = roomPosition;
            this.roomRotation = roomRotation;
        }
    }
}
