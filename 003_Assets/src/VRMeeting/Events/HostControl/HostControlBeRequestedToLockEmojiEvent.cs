/*
 * Carries one readonly isLock flag, which gives the requested lock state for emoji.
 */
#region

using VRMeeting.Events.GroupTeleport;

#endregion


namespace VRMeeting.Events.HostControl
{
    public class HostControlBeRequestedToLockEmojiEvent
    {
        public readonly bool isLock;

        public HostControlBeRequestedToLockEmojiEvent(bool inIsLock)
        {
            this.isLock = inIsLock;
        }
    }
}
