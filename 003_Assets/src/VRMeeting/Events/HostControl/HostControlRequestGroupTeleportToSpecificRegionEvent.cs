/*
 * Carries a group teleport target as a region name plus a GroupTeleportSpecifySpotData. Both are
 * readonly and are exposed through PascalCase field names.
 */
using VRMeeting.GroupTeleport;

namespace VRMeeting.Events.HostControl
{
    public class HostControlRequestGroupTeleportToSpecificRegionEvent
    {
        public readonly string RegionName;
        public readonly GroupTeleportSpecifySpotData SpecifySpotData;

        public HostControlRequestGroupTeleportToSpecificRegionEvent(string regionName,
            GroupTeleportSpecifySpotData specifySpotData)
        {
            RegionName = regionName;
            SpecifySpotData = specifySpotData;
        }
    }
}
