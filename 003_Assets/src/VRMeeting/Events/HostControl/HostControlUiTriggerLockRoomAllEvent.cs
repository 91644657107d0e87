/*
 * Carries one readonly isLock flag that the UI applies to every room lock.
 */
namespace VRMeeting.Events.HostControl
{
    public class HostControlUiTriggerLockRoomAllEvent
    {
        public readonly bool isLock;

        public HostControlUiTriggerLockRoomAllEvent(bool inIsLock)
        {
            this.isLock = inIsLock;
        }
    }
}
