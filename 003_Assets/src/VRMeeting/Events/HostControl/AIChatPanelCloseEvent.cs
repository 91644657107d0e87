/*
 * Carries no data, so the type itself is the whole message.
 */
namespace VRMeeting.Events.HostControl
{
    public class AIChatPanelCloseEvent
    {
        public AIChatPanelCloseEvent () { }
    }
}
