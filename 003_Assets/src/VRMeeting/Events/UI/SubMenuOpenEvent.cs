/*
 * Holds nothing, so the type carries the message.
 */
namespace VRMeeting.Events.UI {

    public class SubMenuOpenEvent {

        public SubMenuOpenEvent() {

        }
    }
}
