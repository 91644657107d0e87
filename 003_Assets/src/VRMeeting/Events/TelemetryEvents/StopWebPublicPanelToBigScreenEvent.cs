/*
 * Fieldless message; its empty constructor only creates the instance.
 */
namespace VRMeeting.Events.TelemetryEvents
{
    public class StopWebPublicPanelToBigScreenEvent
    {
        public StopWebPublicPanelToBigScreenEvent()
        {
        }
    }
}
