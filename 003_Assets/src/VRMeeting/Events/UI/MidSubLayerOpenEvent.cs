/*
 * A fieldless marker, so receivers react to its type.
 */
namespace VRMeeting.Events.UI {

    public class MidSubLayerOpenEvent {

        public MidSubLayerOpenEvent() {
        }
    }
}
