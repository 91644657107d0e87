/*
 * Holds a read-only target user id and lock flag, set once by the constructor. The argument order
 * differs from field order, with target before flag.
 */
namespace VRMeeting.Events.Multiplayer.HostControl
{
    /// <summary>
    /// 被Host控制Share訊息
    /// </summary>
    public class VRMeetingMultiplayerHostControlBeRequestLockShareEvent : VRMeetingMultiplayerBaseEvent
    {
        public readonly bool Lock;
        public readonly string SlaveUserId;

        public VRMeetingMultiplayerHostControlBeRequestLockShareEvent(string inSenderPlayerId, string inSlaveUserId, bool inLock) : base(inSenderPlayerId)
        {
            SlaveUserId = inSlaveUserId;
            Lock = inLock;
        }
    }
}
