/*
 * A marker type with nothing in it but a constructor.
 */
namespace VRMeeting.Events.UI {

    public class MenuCloseEvent {

        public MenuCloseEvent() {

        }
    }
}
