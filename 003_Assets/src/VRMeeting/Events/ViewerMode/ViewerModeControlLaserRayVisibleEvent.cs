/*
 * Message carrying whether the laser ray is visible; the field stays writable after construction.
 */
namespace VRMeeting.Events.ViewerMode{
    public class ViewerModeControlLaserRayVisibleEvent{
        public bool isVisible = true;

        public ViewerModeControlLaserRayVisibleEvent(bool isVisible){
            this.isVisible = isVisible;
        }
    }
}
