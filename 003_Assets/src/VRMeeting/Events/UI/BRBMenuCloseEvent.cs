/*
 * A fieldless type, so its type is the whole signal.
 */
namespace VRMeeting.Events.UI {

    public class BRBMenuCloseEvent {

        public BRBMenuCloseEvent() {
        }
    }
}
