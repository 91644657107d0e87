/*
 * Pairs a Hand with an isPalmFlip flag, so one type covers both the true and the false state for
 * either hand.
 */
using CommonComponent;

namespace VRMeeting.Events.HandTracking {

    public class HandTrackingPalmFlipEvent {
        public readonly Hand handId;
        public readonly bool isPalmFlip;

        public HandTrackingPalmFlipEvent(Hand handId, bool isPalmFlip) {
            this.handId = handId;
            this.isPalmFlip = isPalmFlip;
        }
    }
}
