/*
 * Carries one immediatelyRequest flag, false unless the caller passes true to the constructor.
 */
namespace VRMeeting.Events.UI {
    public class ClosedScreenCommandEvent {
        public readonly bool immediatelyRequest;

        public ClosedScreenCommandEvent(bool immediatelyRequest = false) {
            this.immediatelyRequest = immediatelyRequest;
        }
    }
}
