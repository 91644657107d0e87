/*
 * Has no payload of its own, and only the sender id reaches the base event.
 */
namespace VRMeeting.Events.Multiplayer.HostControl
{
    public class VRMeetingMultiplayerHostControlBeUnAssignedCoHostEvent : VRMeetingMultiplayerBaseEvent
    {
        public VRMeetingMultiplayerHostControlBeUnAssignedCoHostEvent(string inSenderPlayerId) : base(inSenderPlayerId)
        {
        }
    }
}
