/*
 * Message carrying a ViewerModeUiOrientation; the constructor replaces the Unknown initializer,
 * and the field stays writable.
 */
namespace VRMeeting.Events.ViewerMode{
    public class ViewerModeUiOrientationChangeEvent{
        public ViewerModeUiOrientation uiOrientation = ViewerModeUiOrientation.Unknown;

        public ViewerModeUiOrientationChangeEvent(ViewerModeUiOrientation uiOrientation){
            this.uiOrientation = uiOrientation;
        }
    }
}
