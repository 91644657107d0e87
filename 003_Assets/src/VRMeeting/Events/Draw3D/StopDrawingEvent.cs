/*
 * References the stroke GameObject the event concerns, and that reference cannot be reassigned.
 */
using UnityEngine;

namespace VRMeeting.Events.Draw3D {

    public class StopDrawingEvent {
        public readonly GameObject stroke;

        public StopDrawingEvent(GameObject stroke) {
            this.stroke = stroke;
        }
    }
}
