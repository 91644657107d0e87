/*
 * Message carrying one ViewerWebViewActionEnum value in a writable field.
 */
namespace VRMeeting.Events.ViewerMode{
    public class ViewerModeWebViewActionEvent{
        public ViewerWebViewActionEnum theAction;

        public ViewerModeWebViewActionEvent(ViewerWebViewActionEnum theAction){
            this.theAction = theAction;
        }
    }
}
