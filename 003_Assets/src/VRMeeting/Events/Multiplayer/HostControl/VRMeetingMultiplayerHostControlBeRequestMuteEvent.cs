/*
 * Carries a target user id and a mute flag instead of a lock flag. Both are readonly, and the
 * sender id is passed to the base event.
 */
namespace VRMeeting.Events.Multiplayer.HostControl
{
    public class VRMeetingMultiplayerHostControlBeRequestMuteEvent : VRMeetingMultiplayerBaseEvent
    {
        public readonly bool Mute;
        public readonly string SlaveUserId;

        public VRMeetingMultiplayerHostControlBeRequestMuteEvent(string inSenderPlayerId , string inSlaveUserId , bool inMute) : base(inSenderPlayerId)
        {
            SlaveUserId = inSlaveUserId;
            Mute = inMute;
        }
    }
}
