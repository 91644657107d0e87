/*
 * Holds an owner id, a target GameObject and a worldSpace flag; the constructor names the target
 * parameter targetObj but stores it in targetObject.
 */
using UnityEngine;

namespace VRMeeting.Events.Gizmo3D {

    public class SetWorldSpaceModeEvent {
        public readonly string modelControlOwner;
        public readonly GameObject targetObject;
        public readonly bool worldSpace;

        public SetWorldSpaceModeEvent(string modelControlOwner, GameObject targetObj, bool worldSpace) {
            this.modelControlOwner = modelControlOwner;
            this.targetObject = targetObj;
            this.worldSpace = worldSpace;
        }
    }
}
