using UnityEngine;

namespace VRMeeting.NewLobby.Events.UI
{
    // The lobby portal moved; the lobby panels placed around it follow.
    public class ViverseUpdatePortalTransformEvent
    {
        public readonly Vector3 v3Position;
        /// <summary>
        /// Rotation is kept as Euler angles rather than as a quaternion.
        /// </summary>
        public readonly Vector3 v3EulerAngles;

        public ViverseUpdatePortalTransformEvent(Vector3 v3Position, Vector3 v3EulerAngles)
        {
            this.v3Position = v3Position;
            this.v3EulerAngles = v3EulerAngles;
        }
    }
}
