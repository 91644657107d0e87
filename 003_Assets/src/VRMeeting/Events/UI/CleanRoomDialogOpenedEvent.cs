/*
 * Holds nothing, so receivers react to the type alone.
 */
namespace VRMeeting.Events.UI
{
    public class CleanRoomDialogOpenedEvent
    {
        public CleanRoomDialogOpenedEvent() { }
    }
}
