/*
 * Carries the model-control owner id, a target GameObject and a scale; the only constructor
 * replaces the 1.0f default with its argument.
 */
using UnityEngine;

namespace VRMeeting.Events.Gizmo3D {

    public class ScaleModelEvent {
        public readonly string modelControlOwner;
        public readonly GameObject targetObject;
        public readonly float scale = 1.0f;

        public ScaleModelEvent(string modelControlOwner, GameObject targetObj, float scale) {
            this.modelControlOwner = modelControlOwner;
            this.targetObject = targetObj;
            this.scale = scale;
        }
    }
}
