namespace VRMeeting.Events.MeetingMinutes
{
    /// <summary>
    /// Carries no data; the type alone is the signal to subscribers.
    /// </summary>
    public class MeetingMinutesStartToRecordEvent
    {
        public MeetingMinutesStartToRecordEvent()
        {
        }
    }
}
