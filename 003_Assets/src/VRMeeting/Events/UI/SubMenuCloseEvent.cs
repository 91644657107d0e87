/*
 * Empty type, so only its type is delivered.
 */
namespace VRMeeting.Events.UI {

    public class SubMenuCloseEvent {

        public SubMenuCloseEvent() {

        }
    }
}
