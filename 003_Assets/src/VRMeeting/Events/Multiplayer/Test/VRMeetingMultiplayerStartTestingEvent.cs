/*
 * Has no payload apart from the sender id, which the constructor forwards to the base event.
 */
namespace VRMeeting.Events.Multiplayer.Test
{
    public class VRMeetingMultiplayerStartTestingEvent : VRMeetingMultiplayerBaseEvent
    {
        public VRMeetingMultiplayerStartTestingEvent(string senderPlayerId) : base(senderPlayerId)
        {
        }
    }

}
