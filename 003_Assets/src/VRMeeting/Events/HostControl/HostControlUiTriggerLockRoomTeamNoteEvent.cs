/*
 * Carries one readonly isLock flag that the UI sets for room-wide team notes.
 */
namespace VRMeeting.Events.HostControl
{
    public class HostControlUiTriggerLockRoomTeamNoteEvent
    {
        public readonly bool isLock;

        public HostControlUiTriggerLockRoomTeamNoteEvent(bool inIsLock)
        {
            this.isLock = inIsLock;
        }
    }
}
