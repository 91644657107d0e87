/*
 * Pairs a Hand with an enable flag, both readonly and set together in the only constructor.
 */
using CommonComponent;

namespace VRMeeting.Events.Draw3D {

    public class PDSDraw3DDeviceEnableEvent {
        public readonly Hand hand;
        public readonly bool isEnable;

        public PDSDraw3DDeviceEnableEvent(Hand hand, bool isEnable) {
            this.hand = hand;
            this.isEnable = isEnable;
        }
    }
}
