/*
 * Holds nothing, so only its type reaches receivers.
 */
namespace VRMeeting.Events.UI
{
    public class PDSOpenToolOptionMenuSeEvent
    {
        public PDSOpenToolOptionMenuSeEvent() { }
    }
}
