/*
 * An empty type, so receivers act on its type alone.
 */
namespace VRMeeting.Events.HostControl
{
    public class PDSHostControlClosePopupDialogEvent
    {
        public PDSHostControlClosePopupDialogEvent() { }
    }
}
