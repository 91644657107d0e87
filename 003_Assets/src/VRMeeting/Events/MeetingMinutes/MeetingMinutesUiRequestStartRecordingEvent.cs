namespace VRMeeting.Events.MeetingMinutes
{
    public class MeetingMinutesUiRequestStartRecordingEvent
    {
        /// <summary>
        /// Stored as given with no range check, so zero or negative values pass through.
        /// </summary>
        public readonly long timeSpan;

        public MeetingMinutesUiRequestStartRecordingEvent(long inTimeSpan)
        {
            timeSpan = inTimeSpan;
        }
    }
}
