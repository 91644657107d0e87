namespace VRMeeting.Events.MeetingMinutes
{
    /// <summary>
    /// Carries no data; it is the counterpart of MeetingMinutesStartToRecordEvent.
    /// </summary>
    public class MeetingMinutesStopToRecordEvent
    {
        public MeetingMinutesStopToRecordEvent()
        {
        }
    }
}
