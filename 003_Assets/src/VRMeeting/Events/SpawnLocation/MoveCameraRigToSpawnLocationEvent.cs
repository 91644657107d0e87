/*
 * Carries one target position for the camera rig, a Vector3 struct copied at construction and
 * readonly afterwards; it has no rotation component.
 */
#region Namespaces

    using UnityEngine;
#endregion

namespace VRMeeting.Events.SpawnLocation
{
    #region Classes

    public class MoveCameraRigToSpawnLocationEvent
    {
        #region Members

        public readonly Vector3 cameraRigPos;

        #endregion

        #region Constructors

        public MoveCameraRigToSpawnLocationEvent(Vector3 cameraRigPos)
        {
            this.cameraRigPos = cameraRigPos;
        }

        #endregion
    }

    #endregion
}
