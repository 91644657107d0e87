/*
 * Carries one readonly isLock flag, which gives the requested lock state for 3D drawing.
 */
#region

using VRMeeting.Events.GroupTeleport;

#endregion


namespace VRMeeting.Events.HostControl
{
    public class HostControlBeRequestedToLock3dDrawingEvent
    {
        public readonly bool isLock;

        public HostControlBeRequestedToLock3dDrawingEvent(bool inIsLock)
        {
            this.isLock = inIsLock;
        }
    }
}
