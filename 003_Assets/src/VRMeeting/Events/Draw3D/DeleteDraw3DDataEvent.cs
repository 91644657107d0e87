/*
 * Carries one line id, fixed at construction because the field is readonly.
 */
namespace VRMeeting.Events.Draw3D {

    public class DeleteDraw3DDataEvent {
        public readonly string lineId;

        public DeleteDraw3DDataEvent(string lineId) {
            this.lineId = lineId;
        }
    }
}
