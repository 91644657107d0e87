/*
 * No data, so receivers act on the type alone.
 */
namespace VRMeeting.Events.UI {

    public class LeftSubLayerOpenEvent {

        public LeftSubLayerOpenEvent() {
        }
    }
}
