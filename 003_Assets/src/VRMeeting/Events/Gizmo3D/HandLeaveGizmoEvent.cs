/*
 * Carries a single Hand, readonly after the constructor sets it.
 */
using CommonComponent;

namespace VRMeeting.Events.Gizmo3D {

    public class HandLeaveGizmoEvent {
        public readonly Hand handId;

        public HandLeaveGizmoEvent(Hand handId) {
            this.handId = handId;
        }
    }
}
