/*
 * Wraps a single string of line data in a readonly field and does not parse it.
 */
namespace VRMeeting.Events.Draw3D {

    public class DrawingLineDataEvent {
        public readonly string lineData;

        public DrawingLineDataEvent(string lineData) {
            this.lineData = lineData;
        }
    }
}
