/*
 * Holds no data, so only the request type is sent.
 */
namespace VRMeeting.Events.HostControl
{
    public class VfbHostControlRequestHostListEvent
    {
        public VfbHostControlRequestHostListEvent()
        {

        }
    }
}
