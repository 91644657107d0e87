/*
 * Holds one readonly Lock flag and no player id.
 */
namespace VRMeeting.Events.HostControl
{
    public class HostControlUiTriggerLockToSeatAllUsersEvent
    {
        public readonly bool Lock;

        public HostControlUiTriggerLockToSeatAllUsersEvent(bool inLock)
        {
            this.Lock = inLock;
        }
    }
}
