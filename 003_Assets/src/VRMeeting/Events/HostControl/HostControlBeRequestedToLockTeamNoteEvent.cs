/*
 * Carries one readonly isLock flag, which gives the requested lock state for team notes.
 */
#region

using VRMeeting.Events.GroupTeleport;

#endregion


namespace VRMeeting.Events.HostControl
{
    public class HostControlBeRequestedToLockTeamNoteEvent
    {
        public readonly bool isLock;

        public HostControlBeRequestedToLockTeamNoteEvent(bool inIsLock)
        {
            this.isLock = inIsLock;
        }
    }
}
