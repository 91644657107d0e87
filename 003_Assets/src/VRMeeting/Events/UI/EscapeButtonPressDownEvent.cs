/*
 * Empty marker, so only its type reaches receivers.
 */
namespace VRMeeting.Events.UI {

    public class EscapeButtonPressDownEvent {

        public EscapeButtonPressDownEvent() {
        }
    }
}
