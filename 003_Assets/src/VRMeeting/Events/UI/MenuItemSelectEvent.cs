/*
 * Holds no fields, so its type is the whole signal.
 */
namespace VRMeeting.Events.UI {

    public class MenuItemSelectEvent {

        public MenuItemSelectEvent() {
        }
    }
}
