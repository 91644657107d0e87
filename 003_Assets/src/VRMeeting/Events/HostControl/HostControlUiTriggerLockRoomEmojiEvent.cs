/*
 * Carries one readonly isLock flag that the UI sets for room-wide emoji.
 */
namespace VRMeeting.Events.HostControl
{
    public class HostControlUiTriggerLockRoomEmojiEvent
    {
        public readonly bool isLock;

        public HostControlUiTriggerLockRoomEmojiEvent(bool inIsLock)
        {
            this.isLock = inIsLock;
        }
    }
}
