/*
 * Message carrying an IRequestToJoinMenuController reference, fixed at construction, the
 * counterpart by name of ViewerModeRetrieveOfficeRequestJoinMenuEvent.
 */
using VRMeeting.Menu.UserRole;

namespace VRMeeting.Events.ViewerMode{
    public class ViewerModeReturnOfficeRequestJoinMenuEvent{
        public readonly IRequestToJoinMenuController menuController;

        public ViewerModeReturnOfficeRequestJoinMenuEvent(IRequestToJoinMenuController menuController){
            this.menuController = menuController;
        }
    }
}
