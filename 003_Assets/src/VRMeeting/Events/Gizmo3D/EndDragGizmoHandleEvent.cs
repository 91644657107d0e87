/*
 * Carries the Hand whose gizmo drag the event reports, in a readonly field.
 */
using CommonComponent;

namespace VRMeeting.Events.Gizmo3D {

    public class EndDragGizmoHandleEvent {
        public readonly Hand handId;

        public EndDragGizmoHandleEvent(Hand handId) {
            this.handId = handId;
        }
    }
}
