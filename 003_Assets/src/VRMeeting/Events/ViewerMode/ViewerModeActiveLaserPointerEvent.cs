/*
 * Message carrying whether a laser pointer should be active and for which hand; the hand defaults
 * to Hand.RIGHT when omitted.
 */
using CommonComponent;

namespace VRMeeting.Events.ViewerMode{
    public class ViewerModeActiveLaserPointerEvent{
        public readonly Hand handId;

        /// <summary>
        /// Writable after construction, unlike handId; the constructor always overwrites this
        /// initial true.
        /// </summary>
        public bool isActive = true;

        public ViewerModeActiveLaserPointerEvent(bool isActive, Hand handId = Hand.RIGHT){
            this.isActive = isActive;
            this.handId = handId;
        }
    }
}
