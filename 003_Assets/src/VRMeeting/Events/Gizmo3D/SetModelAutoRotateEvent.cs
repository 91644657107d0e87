/*
 * Pairs an owner id and a target GameObject with an autoRotate flag; all three are readonly and
 * set in the constructor.
 */
using UnityEngine;

namespace VRMeeting.Events.Gizmo3D {

    public class SetModelAutoRotateEvent {
        public readonly string modelControlOwner;
        public readonly GameObject targetObject;
        public readonly bool autoRotate;

        public SetModelAutoRotateEvent(string modelControlOwner, GameObject targetObj, bool autoRotate) {
            this.modelControlOwner = modelControlOwner;
            this.targetObject = targetObj;
            this.autoRotate = autoRotate;
        }
    }
}
