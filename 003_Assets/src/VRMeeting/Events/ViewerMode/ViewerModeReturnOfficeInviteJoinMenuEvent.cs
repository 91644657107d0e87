/*
 * Message carrying an IInviteToJoinMenuController reference, fixed at construction, the
 * counterpart by name of ViewerModeRetrieveOfficeInviteJoinMenuEvent.
 */
using VRMeeting.Menu.UserRole;

namespace VRMeeting.Events.ViewerMode{
    public class ViewerModeReturnOfficeInviteJoinMenuEvent{
        public readonly IInviteToJoinMenuController menuController;

        public ViewerModeReturnOfficeInviteJoinMenuEvent(IInviteToJoinMenuController menuController){
            this.menuController = menuController;
        }
    }
}
