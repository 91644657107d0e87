/*
 * Marker event asking to close the host control menu; it has no fields.
 */
namespace VRMeeting.Events.HostControl
{
    public class HostControlRequestCloseHostControlMenuEvent
    {
        public HostControlRequestCloseHostControlMenuEvent()
        {
        }
    }
}
