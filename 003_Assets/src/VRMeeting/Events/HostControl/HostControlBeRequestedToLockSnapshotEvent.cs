/*
 * Carries one readonly isLock flag, which gives the requested lock state for snapshots.
 */
#region

using VRMeeting.Events.GroupTeleport;

#endregion


namespace VRMeeting.Events.HostControl
{
    public class HostControlBeRequestedToLockSnapshotEvent
    {
        public readonly bool isLock;

        public HostControlBeRequestedToLockSnapshotEvent(bool inIsLock)
        {
            this.isLock = inIsLock;
        }
    }
}
