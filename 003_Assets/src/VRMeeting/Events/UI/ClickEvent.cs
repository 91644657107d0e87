/*
 * A marker with no fields and an empty constructor.
 */
namespace VRMeeting.Events.UI {

    public class ClickEvent {

        public ClickEvent() {
        }
    }
}
