/*
 * Carries the stroke GameObject by reference in a readonly field.
 */
using UnityEngine;

namespace VRMeeting.Events.Draw3D {

    public class StartDrawingEvent {
        public readonly GameObject stroke;

        public StartDrawingEvent(GameObject stroke) {
            this.stroke = stroke;
        }
    }
}
