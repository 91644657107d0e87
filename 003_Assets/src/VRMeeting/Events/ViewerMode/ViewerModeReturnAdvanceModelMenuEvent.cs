/*
 * Message carrying an IModelContextMenuController reference, the answer by name to
 * ViewerModeRetrieveAdvanceModelMenuEvent, which has no fields.
 */
using VRMeeting.Menu.ContextMenu;

namespace VRMeeting.Events.ViewerMode{
    public class ViewerModeReturnAdvanceModelMenuEvent{
        public readonly IModelContextMenuController menuController;

        public ViewerModeReturnAdvanceModelMenuEvent(IModelContextMenuController menuController){
            this.menuController = menuController;
        }
    }
}
