/*
 * Mirrors the start testing event, with no fields and only the sender id handed to the base.
 */
namespace VRMeeting.Events.Multiplayer.Test
{
    public class VRMeetingMultiplayerStopTestingEvent : VRMeetingMultiplayerBaseEvent
    {
        public VRMeetingMultiplayerStopTestingEvent(string senderPlayerId) : base(senderPlayerId)
        {
        }
    }
}
