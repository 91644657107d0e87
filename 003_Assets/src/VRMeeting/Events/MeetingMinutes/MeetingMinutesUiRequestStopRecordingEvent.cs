namespace VRMeeting.Events.MeetingMinutes
{
    /// <summary>
    /// Carries no data, unlike the start request, which carries a time span.
    /// </summary>
    public class MeetingMinutesUiRequestStopRecordingEvent
    {
        public MeetingMinutesUiRequestStopRecordingEvent()
        {
        }
    }
}
