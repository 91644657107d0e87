/*
 * Carries only a Lock flag and no player id, unlike the single-user form.
 */
namespace VRMeeting.Events.HostControl
{
    public class HostControlUiTriggerLockTeleportAllUsersEvent
    {
        public readonly bool Lock;

        public HostControlUiTriggerLockTeleportAllUsersEvent(bool inLock)
        {
            this.Lock = inLock;
        }
    }
}
