using VRMeeting.Data;

namespace VRMeeting.Events.MeetingMinutes
{
    /// <summary>
    /// status may be null; the constructor stores whatever is passed.
    /// </summary>
    public class MeetingMinutesReturnRecordingStatusEvent
    {
        public readonly MeetingMinuteRoomStatusModelDb status;

        public MeetingMinutesReturnRecordingStatusEvent(MeetingMinuteRoomStatusModelDb inStatus)
        {
            status = inStatus;
        }
    }
}
