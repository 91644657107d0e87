/*
 * Message carrying whether the version-check canvas is visible, fixed at construction.
 */
namespace VRMeeting.Events.ViewerMode{
    public class ViewerModeVersionCheckCanvasUiVisibleEvent{
        public readonly bool isVisible;

        public ViewerModeVersionCheckCanvasUiVisibleEvent(bool isVisible){
            this.isVisible = isVisible;
        }
    }
}
