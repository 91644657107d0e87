/*
 * Reports a caption meeting state change. Two readonly flags, both false unless passed, record
 * whether joining a room or leaving a room triggered it.
 */
namespace VRMeeting.Events.Caption
{
    public class CaptionMeetingStateUpdateEvent
    {
        public readonly bool triggeredByJoinRoom;
        public readonly bool triggeredByLeaveRoom;

        public CaptionMeetingStateUpdateEvent(bool triggeredByJoinRoom = false, bool triggeredByLeaveRoom = false)
        {
            this.triggeredByJoinRoom = triggeredByJoinRoom;
            this.triggeredByLeaveRoom = triggeredByLeaveRoom;
        }
    }
}
