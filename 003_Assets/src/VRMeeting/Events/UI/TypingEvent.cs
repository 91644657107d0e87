/*
 * No data, so only its type reaches receivers.
 */
namespace VRMeeting.Events.UI {

    public class TypingEvent {

        public TypingEvent() {
        }
    }
}
