/*
 * Holds no data, so its type alone is the signal it carries.
 */
namespace VRMeeting.Events.Draw3D {

    public class BeRequestedStopDrawingEvent {

        public BeRequestedStopDrawingEvent() {
        }
    }
}
