namespace VRMeeting.Events.MeetingMinutes
{
    /// <summary>
    /// Carries no data; the type alone tells that the status update finished.
    /// </summary>
    public class MeetingMinutesUpdateStatusCompleteEvent
    {
        public MeetingMinutesUpdateStatusCompleteEvent()
        {
        }
    }
}
