/*
 * Carries one readonly Lock flag that applies to sharing for all users at once.
 */
namespace VRMeeting.Events.HostControl
{
    public class HostControlUiTriggerLockShareAllUsersEvent
    {
        public readonly bool Lock;

        public HostControlUiTriggerLockShareAllUsersEvent(bool inLock)
        {
            this.Lock = inLock;
        }
    }
}
