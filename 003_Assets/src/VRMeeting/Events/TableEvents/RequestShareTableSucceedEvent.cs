/*
 * Holds no data; unlike the fail message it carries no control code.
 */
namespace VRMeeting.Events.TableEvents
{
    public class RequestShareTableSucceedEvent
    {
        public RequestShareTableSucceedEvent()
        {
        }
    }

}
