/*
 * Empty marker type, so its type is the only information.
 */
namespace VRMeeting.Events.UI {

    public class ConfirmationEvent {

        public ConfirmationEvent() {
        }
    }
}
