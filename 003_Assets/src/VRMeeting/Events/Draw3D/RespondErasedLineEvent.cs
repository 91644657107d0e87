/*
 * Carries a string named for several line ids, which this class does not parse.
 */
namespace VRMeeting.Events.Draw3D {

    public class RespondErasedLineEvent {
        public readonly string lineIds;

        public RespondErasedLineEvent(string lineIds) {
            this.lineIds = lineIds;
        }
    }
}
