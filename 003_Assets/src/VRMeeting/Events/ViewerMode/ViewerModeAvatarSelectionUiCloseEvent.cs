/*
 * Message with no fields; receivers can act only on its type.
 */
namespace VRMeeting.Events.ViewerMode{
    public class ViewerModeAvatarSelectionUiCloseEvent{
        public ViewerModeAvatarSelectionUiCloseEvent(){
        }
    }
}
