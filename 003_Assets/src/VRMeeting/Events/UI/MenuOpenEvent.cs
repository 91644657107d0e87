/*
 * Empty type, so sending it is the full message.
 */
namespace VRMeeting.Events.UI {

    public class MenuOpenEvent {

        public MenuOpenEvent() {
        }
    }
}
