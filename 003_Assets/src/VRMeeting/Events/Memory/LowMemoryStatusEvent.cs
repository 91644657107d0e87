/*
 * Marker event for a low memory status; it carries no data.
 */
namespace VRMeeting.Events.Memory
{
    public class LowMemoryStatusEvent
    {

        public LowMemoryStatusEvent()
        {
        }
    }
}
