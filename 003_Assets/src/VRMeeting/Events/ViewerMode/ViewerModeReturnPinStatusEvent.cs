/*
 * Message carrying a user's pin state and whether the pin button can be pressed; the constructor
 * always replaces the initializers (empty id, not pinned, interactable).
 */
namespace VRMeeting.Events.ViewerMode{
    public class ViewerModeReturnPinStatusEvent{
        public readonly string userId = "";

        public readonly bool isPinned = false;

        public readonly bool isPinButtonInteractable = true;

        public ViewerModeReturnPinStatusEvent(string userId, bool isPinned, bool isPinButtonInteractable){
            this.userId = userId;
            this.isPinned = isPinned;
            this.isPinButtonInteractable = isPinButtonInteractable;
        }
    }
}
