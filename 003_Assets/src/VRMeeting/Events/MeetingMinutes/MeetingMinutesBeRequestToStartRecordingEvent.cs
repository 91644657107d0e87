namespace VRMeeting.Events.MeetingMinutes
{
    /// <summary>
    /// Carries no data, unlike MeetingMinutesUiRequestStartRecordingEvent, which also passes a time
    /// span.
    /// </summary>
    public class MeetingMinutesBeRequestToStartRecordingEvent
    {
        public MeetingMinutesBeRequestToStartRecordingEvent()
        {
        }
    }
}
