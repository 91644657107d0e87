/*
 * Plain data form of one region: its name and spot locations.
 */
using UnityEngine;

namespace VRMeeting.HostControl
{
    public class HostControlGroupTeleportRegionData
    {
        public string regionName;
        public HostControlGroupTeleportLocationData[] spots;
    }
}
