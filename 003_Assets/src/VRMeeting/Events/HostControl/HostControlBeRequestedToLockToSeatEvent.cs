/*
 * Carries one readonly isLock flag, which gives the requested state for locking users to seats.
 */
#region

using VRMeeting.Events.GroupTeleport;

#endregion


namespace VRMeeting.Events.HostControl
{
    public class HostControlBeRequestedToLockToSeatEvent
    {
        public readonly bool isLock;

        public HostControlBeRequestedToLockToSeatEvent(bool inIsLock)
        {
            this.isLock = inIsLock;
        }
    }
}
