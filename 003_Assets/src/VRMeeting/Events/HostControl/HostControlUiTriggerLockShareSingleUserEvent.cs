/*
 * Carries the PlayerId of one user and the IsLock state for that user's sharing. Both are readonly
 * after construction.
 */
namespace VRMeeting.Events.HostControl
{
    public class HostControlUiTriggerLockShareSingleUserEvent
    {
        public readonly string PlayerId;
        public readonly bool IsLock;

        public HostControlUiTriggerLockShareSingleUserEvent(string inPlayerId, bool inLock)
        {
            this.PlayerId = inPlayerId;
            this.IsLock = inLock;
        }
    }
}
