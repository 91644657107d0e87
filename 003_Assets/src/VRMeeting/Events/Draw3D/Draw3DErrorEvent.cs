/*
 * Carries an error log string that is set once in the constructor and is readonly.
 */
namespace VRMeeting.Events.Draw3D {

    public class Draw3DErrorEvent {

        public readonly string errorLog;

        public Draw3DErrorEvent(string errorLog) {
            this.errorLog = errorLog;
        }
    }
}
