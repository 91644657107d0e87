/*
 * Carries an owner id, a target GameObject and a snapToGrid flag, each readonly and taken straight
 * from the constructor.
 */
using UnityEngine;

namespace VRMeeting.Events.Gizmo3D {

    public class SetSnapEnabledEvent {
        public readonly string modelControlOwner;
        public readonly GameObject targetObject;
        public readonly bool snapToGrid;

        public SetSnapEnabledEvent(string modelControlOwner, GameObject targetObject, bool snapToGrid) {
            this.modelControlOwner = modelControlOwner;
            this.targetObject = targetObject;
            this.snapToGrid = snapToGrid;
        }
    }
}
