/*
 * Has no fields and an empty constructor, so instances carry no data.
 */
namespace VRMeeting
{
    public class MeetingRoomFullEvent
    {
        public MeetingRoomFullEvent()
        {
        }
    }
}
