/*
 * Carries one readonly Hand value from its constructor.
 */
using CommonComponent;

namespace VRMeeting.Events.Gizmo3D {

    public class HandCloseGizmoEvent {
        public readonly Hand handId;

        public HandCloseGizmoEvent(Hand handId) {
            this.handId = handId;
        }
    }
}
