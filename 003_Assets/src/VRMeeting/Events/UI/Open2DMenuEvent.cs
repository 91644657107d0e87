/*
 * Empty type, so its arrival is the whole signal.
 */
namespace VRMeeting.Events.UI {

    public class Open2DMenuEvent {

        public Open2DMenuEvent() {
        }
    }
}
