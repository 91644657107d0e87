/*
 * Plain data pair of a world location and rotation vector.
 */
using UnityEngine;

namespace VRMeeting.HostControl
{
    public class HostControlGroupTeleportLocationData
    {
        public Vector3 worldLocation;
        public Vector3 worldRotation;
    }
}
