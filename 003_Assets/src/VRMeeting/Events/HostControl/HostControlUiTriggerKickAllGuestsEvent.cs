/*
 * Marker event in which the UI triggers kicking all guests; it has no fields.
 */
namespace VRMeeting.Events.HostControl
{
    public class HostControlUiTriggerKickAllGuestsEvent
    {
        public HostControlUiTriggerKickAllGuestsEvent()
        {
        }
    }
}
