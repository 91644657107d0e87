/*
 * Keeps a target user id and a boolean lock value, neither of which can change after construction,
 * and forwards the sender's id to the base event.
 */
namespace VRMeeting.Events.Multiplayer.HostControl
{
    /// <summary>
    /// 被Host控制SnapShot訊息
    /// </summary>
    public class VRMeetingMultiplayerHostControlBeRequestLockSnapshotEvent : VRMeetingMultiplayerBaseEvent
    {
        public readonly bool Lock;
        public readonly string SlaveUserId;

        public VRMeetingMultiplayerHostControlBeRequestLockSnapshotEvent(string inSenderPlayerId, string inSlaveUserId, bool inLock) : base(inSenderPlayerId)
        {
            SlaveUserId = inSlaveUserId;
            Lock = inLock;
        }
    }
}
