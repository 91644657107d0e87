/*
 * Message carrying the integer monitorId of the content window to close.
 */
namespace VRMeeting.Events.VirtualDesktop{
    public class CloseVirtualDesktopContentWindowEvent{
        public readonly int monitorId;

        public CloseVirtualDesktopContentWindowEvent(int monitorId){
            this.monitorId = monitorId;
        }
    }
}
