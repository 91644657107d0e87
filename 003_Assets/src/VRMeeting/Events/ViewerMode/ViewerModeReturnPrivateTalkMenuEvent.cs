/*
 * Message carrying an IPrivateTalkMenuController reference, fixed at construction, the counterpart
 * by name of ViewerModeRetrievePrivateTalkMenuEvent.
 */
using VRMeeting.Menu.PrivateTalk;

namespace VRMeeting.Events.ViewerMode{
    public class ViewerModeReturnPrivateTalkMenuEvent{
        public readonly IPrivateTalkMenuController menuController;

        public ViewerModeReturnPrivateTalkMenuEvent(IPrivateTalkMenuController menuController){
            this.menuController = menuController;
        }
    }
}
