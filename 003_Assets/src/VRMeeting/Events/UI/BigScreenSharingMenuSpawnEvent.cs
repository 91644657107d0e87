/*
 * Empty type, so its arrival alone is meaningful.
 */
namespace VRMeeting.Events.UI
{
    public class BigScreenSharingMenuSpawnEvent
    {
        public BigScreenSharingMenuSpawnEvent() { }
    }
}
