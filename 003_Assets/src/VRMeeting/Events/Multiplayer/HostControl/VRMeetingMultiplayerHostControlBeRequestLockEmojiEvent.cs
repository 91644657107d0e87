/*
 * Stores the target user id and a lock flag beside the sender id. The constructor takes sender,
 * target, then flag, and assigns the target before the flag.
 */
namespace VRMeeting.Events.Multiplayer.HostControl
{
    /// <summary>
    /// 被Host控制表情訊息
    /// </summary>
    public class VRMeetingMultiplayerHostControlBeRequestLockEmojiEvent : VRMeetingMultiplayerBaseEvent
    {
        public readonly bool Lock;
        public readonly string SlaveUserId;

        public VRMeetingMultiplayerHostControlBeRequestLockEmojiEvent(string inSenderPlayerId, string inSlaveUserId, bool inLock) : base(inSenderPlayerId)
        {
            SlaveUserId = inSlaveUserId;
            Lock = inLock;
        }
    }
}
