/*
 * No fields, so the type itself carries the message.
 */
namespace VRMeeting.Events.UI {
    public class OpenTabletEvent {

        public OpenTabletEvent() {
        }
    }
}
