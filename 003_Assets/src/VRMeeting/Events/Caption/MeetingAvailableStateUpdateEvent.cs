/*
 * Marker event for a meeting availability change; it carries no data.
 */
namespace VRMeeting.Events.Caption
{
    public class MeetingAvailableStateUpdateEvent
    {
        public MeetingAvailableStateUpdateEvent()
        { }
    }
}
