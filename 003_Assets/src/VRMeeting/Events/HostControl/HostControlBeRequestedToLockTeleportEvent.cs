/*
 * Carries a teleport lock flag plus a sender string. isLock is readonly, while sender stays a
 * writable public field and is empty when the argument is omitted.
 */
#region

using VRMeeting.Events.GroupTeleport;

#endregion


namespace VRMeeting.Events.HostControl
{
    public class HostControlBeRequestedToLockTeleportEvent
    {
        public readonly bool isLock;
        public string sender = "";
        
        public HostControlBeRequestedToLockTeleportEvent(bool inIsLock, string sender = "")
        {
            this.isLock = inIsLock;
            this.sender = sender;
        }
    }
}
