/*
 * Carries the id of one line, which is readonly once constructed.
 */
namespace VRMeeting.Events.Draw3D {

    public class MyDeleteCompletedEvent {
        public readonly string lineId;

        public MyDeleteCompletedEvent(string lineId) {
            this.lineId = lineId;
        }
    }
}
