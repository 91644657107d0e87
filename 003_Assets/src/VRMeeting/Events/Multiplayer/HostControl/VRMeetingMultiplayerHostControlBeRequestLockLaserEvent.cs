/*
 * Follows the same shape as the other lock events here: the sender id goes to the base event, plus
 * a readonly target user id and lock flag assigned straight from the arguments.
 */
namespace VRMeeting.Events.Multiplayer.HostControl
{
    /// <summary>
    /// 被Host控制雷射訊息
    /// </summary>
    public class VRMeetingMultiplayerHostControlBeRequestLockLaserEvent : VRMeetingMultiplayerBaseEvent
    {
        public readonly bool Lock;
        public readonly string SlaveUserId;

        public VRMeetingMultiplayerHostControlBeRequestLockLaserEvent(string inSenderPlayerId, string inSlaveUserId, bool inLock) : base(inSenderPlayerId)
        {
            SlaveUserId = inSlaveUserId;
            Lock = inLock;
        }
    }
}
