/*
 * Carries one readonly isLock flag that the UI sets for the room-wide laser.
 */
namespace VRMeeting.Events.HostControl
{
    public class HostControlUiTriggerLockRoomLaserEvent
    {
        public readonly bool isLock;

        public HostControlUiTriggerLockRoomLaserEvent(bool inIsLock)
        {
            this.isLock = inIsLock;
        }
    }
}
