/*
 * Carries one readonly isLock flag, which gives the requested lock state for the laser.
 */
#region

using VRMeeting.Events.GroupTeleport;

#endregion


namespace VRMeeting.Events.HostControl
{
    public class HostControlBeRequestedToLockLaserEvent
    {
        public readonly bool isLock;

        public HostControlBeRequestedToLockLaserEvent(bool inIsLock)
        {
            this.isLock = inIsLock;
        }
    }
}
