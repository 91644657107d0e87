/*
 * Message carrying whether the rotation icon is visible, fixed at construction.
 */
namespace VRMeeting.Events.ViewerMode{
    public class ViewerModeRotationIconVisibleEvent{
        public readonly bool isVisible;

        public ViewerModeRotationIconVisibleEvent(bool isVisible){
            this.isVisible = isVisible;
        }
    }
}
