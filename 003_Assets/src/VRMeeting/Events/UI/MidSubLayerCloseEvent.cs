/*
 * No fields, so only the type is delivered.
 */
namespace VRMeeting.Events.UI {

    public class MidSubLayerCloseEvent {

        public MidSubLayerCloseEvent() {
        }
    }
}
