/*
 * Records which user is targeted and a boolean lock state, both read-only after construction,
 * while the base event receives the sender's player id.
 */
namespace VRMeeting.Events.Multiplayer.HostControl
{
    public class VRMeetingMultiplayerHostControlBeRequestLockAllEvent : VRMeetingMultiplayerBaseEvent
    {
        public readonly bool Lock;
        public readonly string SlaveUserId;

        public VRMeetingMultiplayerHostControlBeRequestLockAllEvent(string inSenderPlayerId,string inSlaveUserId, bool inLock) : base(inSenderPlayerId)
        {
            SlaveUserId = inSlaveUserId;
            Lock = inLock;
        }
    }
}
