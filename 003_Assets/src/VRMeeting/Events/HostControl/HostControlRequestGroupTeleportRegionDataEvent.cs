/*
 * Marker event requesting group teleport region data; it has no fields.
 */
namespace VRMeeting.Events.HostControl
{
    public class HostControlRequestGroupTeleportRegionDataEvent
    {
        public HostControlRequestGroupTeleportRegionDataEvent()
        {
        }
    }
}
