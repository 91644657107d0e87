/*
 * Marker event in which the UI requests data for newly joined users; it has no fields.
 */
namespace VRMeeting.Events.HostControl
{
    public class HostControlUiRequestNewJoinRoomUserDataEvent
    {
        public HostControlUiRequestNewJoinRoomUserDataEvent()
        { }
    
    }
}
