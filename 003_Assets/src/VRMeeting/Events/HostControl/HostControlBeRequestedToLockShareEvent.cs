/*
 * Carries one readonly isLock flag, which gives the requested lock state for sharing.
 */
#region

using VRMeeting.Events.GroupTeleport;

#endregion


namespace VRMeeting.Events.HostControl
{
    public class HostControlBeRequestedToLockShareEvent
    {
        public readonly bool isLock;

        public HostControlBeRequestedToLockShareEvent(bool inIsLock)
        {
            this.isLock = inIsLock;
        }
    }
}
