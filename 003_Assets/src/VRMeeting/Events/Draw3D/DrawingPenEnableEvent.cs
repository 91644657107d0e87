/*
 * Carries one readonly Hand value, taken unchanged from the constructor argument.
 */
using CommonComponent;

namespace VRMeeting.Events.Draw3D {

    public class DrawingPenEnableEvent {
        public readonly Hand handId;

        public DrawingPenEnableEvent(Hand handId) {
            this.handId = handId;
        }
    }
}
