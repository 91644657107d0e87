namespace VRMeeting.Events.MeetingMinutes
{
    /// <summary>
    /// Carries no data; it is the counterpart of MeetingMinutesBeRequestToStartRecordingEvent.
    /// </summary>
    public class MeetingMinutesBeRequestToStopRecordingEvent
    {
        public MeetingMinutesBeRequestToStopRecordingEvent()
        {
        }
    }
}
