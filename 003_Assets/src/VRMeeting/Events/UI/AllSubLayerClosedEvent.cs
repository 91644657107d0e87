/*
 * Has no fields, so receivers respond to the type alone.
 */
namespace VRMeeting.Events.UI {

    public class AllSubLayerClosedEvent {

        public AllSubLayerClosedEvent() {
        }
    }
}
