/*
 * Carries the Hand that starts a gizmo drag, in a readonly field.
 */
using CommonComponent;

namespace VRMeeting.Events.Gizmo3D {

    public class StartDragGizmoHandleEvent {
        public readonly Hand handId;

        public StartDragGizmoHandleEvent(Hand handId) {
            this.handId = handId;
        }
    }
}
