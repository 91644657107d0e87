/*
 * Carries one readonly isLock flag that the UI sets for snapshots.
 */
namespace VRMeeting.Events.HostControl
{
    public class HostControlUiTriggerLockSnapshotEvent
    {
        public readonly bool isLock;

        public HostControlUiTriggerLockSnapshotEvent(bool inIsLock)
        {
            this.isLock = inIsLock;
        }
    }
}
