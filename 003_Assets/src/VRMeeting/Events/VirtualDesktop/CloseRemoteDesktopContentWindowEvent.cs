/*
 * Message with no fields, so its type alone is the signal.
 */
namespace VRMeeting.Events.VirtualDesktop{
    public class CloseRemoteDesktopContentWindowEvent{
        public CloseRemoteDesktopContentWindowEvent(){
        }
    }
}
