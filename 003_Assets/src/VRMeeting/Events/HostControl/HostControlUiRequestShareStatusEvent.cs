/*
 * Marker event in which the UI requests share status; it carries no data.
 */
namespace VRMeeting.Events.HostControl
{
    public class HostControlUiRequestShareStatusEvent
    {
        public HostControlUiRequestShareStatusEvent()
        {
        }
    }
}
