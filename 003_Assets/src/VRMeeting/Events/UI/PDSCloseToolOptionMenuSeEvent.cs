/*
 * A marker with no data and an empty constructor.
 */
namespace VRMeeting.Events.UI
{
    public class PDSCloseToolOptionMenuSeEvent
    {
        public PDSCloseToolOptionMenuSeEvent() { }
    }
}
