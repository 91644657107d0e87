/*
 * Carries a PlayerId and an IsLock flag, both readonly, and so names one player.
 */
namespace VRMeeting.Events.HostControl
{
    public class HostControlUiTriggerLockToSeatSingleUserEvent
    {
        public readonly string PlayerId;
        public readonly bool IsLock;

        public HostControlUiTriggerLockToSeatSingleUserEvent(string inPlayerId, bool inLock)
        {
            this.PlayerId = inPlayerId;
            this.IsLock = inLock;
        }
    }
}
