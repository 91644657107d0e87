/*
 * Plain container holding the data of every teleport region.
 */
using UnityEngine;

namespace VRMeeting.HostControl
{
    public class HostControlGroupTeleportWholeRegionsData
    {
        public HostControlGroupTeleportRegionData[] regions;
    }
}
