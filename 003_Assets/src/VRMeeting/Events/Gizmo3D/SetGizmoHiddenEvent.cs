/*
 * Carries an owner id string, a target GameObject and a hidden flag, all readonly, in the same
 * owner-target-value shape as the other gizmo setting events.
 */
using UnityEngine;

namespace VRMeeting.Events.Gizmo3D {

    public class SetGizmoHiddenEvent {
        public readonly string modelControlOwner;
        public readonly GameObject targetObject;
        public readonly bool hidden;

        public SetGizmoHiddenEvent(string modelControlOwner, GameObject targetObj, bool hidden) {
            this.modelControlOwner = modelControlOwner;
            this.targetObject = targetObj;
            this.hidden = hidden;
        }
    }
}
