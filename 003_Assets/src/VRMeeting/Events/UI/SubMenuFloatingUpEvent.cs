/*
 * A marker with no data, so receivers act on the type.
 */
namespace VRMeeting.Events.UI {

    public class SubMenuFloatingUpEvent {

        public SubMenuFloatingUpEvent() {
        }
    }
}
