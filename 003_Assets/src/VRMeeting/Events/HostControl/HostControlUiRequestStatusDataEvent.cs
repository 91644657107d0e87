/*
 * Marker event in which the UI requests host control status data; it has no fields.
 */
namespace VRMeeting.Events.HostControl
{
    public class HostControlUiRequestStatusDataEvent
    {
        public HostControlUiRequestStatusDataEvent()
        { }
    
    }
}
