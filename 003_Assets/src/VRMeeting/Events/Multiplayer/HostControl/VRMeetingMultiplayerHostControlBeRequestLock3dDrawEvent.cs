/*
 * Pairs a target user id with a lock flag, both stored unchanged at construction, and passes the
 * sender id to the base event.
 */
namespace VRMeeting.Events.Multiplayer.HostControl
{
    public class VRMeetingMultiplayerHostControlBeRequestLock3dDrawEvent : VRMeetingMultiplayerBaseEvent
    {
        public readonly bool Lock;
        public readonly string SlaveUserId;

        public VRMeetingMultiplayerHostControlBeRequestLock3dDrawEvent(string inSenderPlayerId,string inSlaveUserId, bool inLock) : base(inSenderPlayerId)
        {
            SlaveUserId = inSlaveUserId;
            Lock = inLock;
        }
    }
}
