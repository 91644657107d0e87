/*
 * Carries which Hand the event concerns, stored readonly exactly as the constructor receives it.
 */
using CommonComponent;

namespace VRMeeting.Events.Draw3D {

    public class DrawingPenDisableEvent {
        public readonly Hand handId;

        public DrawingPenDisableEvent(Hand handId) {
            this.handId = handId;
        }
    }
}
