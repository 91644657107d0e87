/*
 * No fields, so the type itself is meaningful.
 */
namespace VRMeeting.Events.UI {

    public class SubMenuFloatingDownEvent {

        public SubMenuFloatingDownEvent() {
        }
    }
}
