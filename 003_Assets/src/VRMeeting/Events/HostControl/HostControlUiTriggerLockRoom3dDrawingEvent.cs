/*
 * Carries one readonly isLock flag that the UI sets for room-wide 3D drawing.
 */
namespace VRMeeting.Events.HostControl
{
    public class HostControlUiTriggerLockRoom3dDrawingEvent
    {
        public readonly bool isLock;

        public HostControlUiTriggerLockRoom3dDrawingEvent(bool inIsLock)
        {
            this.isLock = inIsLock;
        }
    }
}
