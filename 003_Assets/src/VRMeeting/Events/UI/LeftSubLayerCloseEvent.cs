/*
 * Has no fields, so the type carries the meaning.
 */
namespace VRMeeting.Events.UI {

    public class LeftSubLayerCloseEvent {

        public LeftSubLayerCloseEvent() {
        }
    }
}
