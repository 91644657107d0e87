/*
 * Message carrying a request instance id and the ViewerProgressUiController for it; the id stays
 * writable, while the controller is readonly.
 */
using VRMeeting.NoneVR.UICanvas;

namespace VRMeeting.Events.ViewerMode{
    public class ViewerModeReturnProgressUiEvent{
        public int requestInstanceId;

        public readonly ViewerProgressUiController uiController;

        public ViewerModeReturnProgressUiEvent(int requestId, ViewerProgressUiController uiController){
            this.requestInstanceId = requestId;
            this.uiController = uiController;
        }
    }
}
