/*
 * Carries a PlayerId string and an IsLock flag, both readonly; the constructor parameters are
 * named inPlayerId and inLock.
 */
namespace VRMeeting.Events.HostControl
{
    public class HostControlUiTriggerLockTeleportSingleUserEvent
    {
        public readonly string PlayerId;
        public readonly bool IsLock;

        public HostControlUiTriggerLockTeleportSingleUserEvent(string inPlayerId, bool inLock)
        {
            this.PlayerId = inPlayerId;
            this.IsLock = inLock;
        }
    }
}
