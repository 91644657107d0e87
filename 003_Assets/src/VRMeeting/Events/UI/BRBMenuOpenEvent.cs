/*
 * No data, so only the type itself is delivered.
 */
namespace VRMeeting.Events.UI {

    public class BRBMenuOpenEvent {

        public BRBMenuOpenEvent() {
        }
    }
}
