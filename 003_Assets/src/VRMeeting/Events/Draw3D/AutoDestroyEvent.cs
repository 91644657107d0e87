/*
 * Carries one line id, in a public field that stays writable after construction.
 */
namespace VRMeeting.Events.Draw3D {

    public class AutoDestroyEvent {

        public string lineId;

        public AutoDestroyEvent(string lineId) {
            this.lineId = lineId;
        }
    }
}
