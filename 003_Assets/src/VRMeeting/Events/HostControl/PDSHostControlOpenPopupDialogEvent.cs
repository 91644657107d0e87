/*
 * A type with no fields, so its only content is the fact that it was sent.
 */
namespace VRMeeting.Events.HostControl
{
    public class PDSHostControlOpenPopupDialogEvent
    {
        public PDSHostControlOpenPopupDialogEvent() { }
    }
}
