/*
 * Carries one flag, isClearAll, which is true unless the constructor is given false.
 */
namespace VRMeeting.Events.Draw3D {

    public class ClearDrawingLineEvent {
        public readonly bool isClearAll;

        public ClearDrawingLineEvent(bool isClearAll = true) {
            this.isClearAll = isClearAll;
        }
    }
}
