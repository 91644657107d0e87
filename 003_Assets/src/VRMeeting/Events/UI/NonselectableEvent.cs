/*
 * Holds no data, so the type alone is meaningful.
 */
namespace VRMeeting.Events.UI {

    public class NonselectableEvent {

        public NonselectableEvent() {
        }
    }
}
