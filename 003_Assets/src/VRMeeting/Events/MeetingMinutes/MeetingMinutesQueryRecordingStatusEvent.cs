namespace VRMeeting.Events.MeetingMinutes
{
    /// <summary>
    /// Carries no data; the type alone asks for the recording status.
    /// </summary>
    public class MeetingMinutesQueryRecordingStatusEvent
    {
        public MeetingMinutesQueryRecordingStatusEvent()
        {
        }
    }
}
