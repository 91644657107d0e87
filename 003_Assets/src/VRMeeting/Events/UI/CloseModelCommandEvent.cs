/*
 * Carries an immediatelyRequest flag that defaults to false when the constructor gets no argument.
 */
namespace VRMeeting.Events.UI {
    public class CloseModelCommandEvent {
        public readonly bool immediatelyRequest;

        public CloseModelCommandEvent(bool immediatelyRequest = false) {
            this.immediatelyRequest = immediatelyRequest;
        }
    }
}
