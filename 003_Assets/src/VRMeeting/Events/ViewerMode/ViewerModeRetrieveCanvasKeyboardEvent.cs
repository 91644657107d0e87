/*
 * Message carrying one senderInfo string, set once at construction.
 */
namespace VRMeeting.Events.ViewerMode{
    public class ViewerModeRetrieveCanvasKeyboardEvent{
        public readonly string senderInfo;

        public ViewerModeRetrieveCanvasKeyboardEvent(string senderInfo){
            this.senderInfo = senderInfo;
        }
    }
}
