using VRMeeting.CommonComponent;

namespace VRMeeting.Events.HostControl
{
    public class HostControlTelemetryOpenUiEvent
    {
        public HostControlTelemetryOpenUiEvent()
        {
        }
    }
}
