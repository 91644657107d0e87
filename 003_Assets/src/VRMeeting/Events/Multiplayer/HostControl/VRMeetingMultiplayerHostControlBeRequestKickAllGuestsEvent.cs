/*
 * Carries only the sender id, passed to the base event, so the type itself is the whole message.
 */
namespace VRMeeting.Events.Multiplayer.HostControl
{
    public class VRMeetingMultiplayerHostControlBeRequestKickAllGuestsEvent : VRMeetingMultiplayerBaseEvent
    {
        public VRMeetingMultiplayerHostControlBeRequestKickAllGuestsEvent(string inSenderPlayerId) : base(inSenderPlayerId)
        {
        }
    }
}
