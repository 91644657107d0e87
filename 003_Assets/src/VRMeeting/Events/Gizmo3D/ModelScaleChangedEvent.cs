/*
 * Carries a model GameObject and its scale; the 1.0f initializer is always overwritten by the
 * constructor argument.
 */
using UnityEngine;

namespace VRMeeting.Events.Gizmo3D {

    public class ModelScaleChangedEvent {
        public readonly GameObject model;
        public readonly float scale = 1.0f;

        public ModelScaleChangedEvent(GameObject model, float scale) {
            this.model = model;
            this.scale = scale;
        }
    }
}
