/*
 * Delivers a HostControlGroupTeleportWholeRegionsData in one readonly field; the object reference
 * is kept exactly as passed.
 */
namespace VRMeeting.Events.HostControl
{
    using VRMeeting.HostControl;

    public class HostControlRetrieveGroupTeleportRegionDataEvent
    {
        public readonly HostControlGroupTeleportWholeRegionsData regionsData;

        public HostControlRetrieveGroupTeleportRegionDataEvent(HostControlGroupTeleportWholeRegionsData inData)
        {
            this.regionsData = inData;
        }
    }
}
