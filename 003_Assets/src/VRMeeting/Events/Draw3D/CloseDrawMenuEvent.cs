/*
 * Holds no fields, so a receiver learns only that it was sent.
 */
namespace VRMeeting.Events.Draw3D {

    public class CloseDrawMenuEvent {

        public CloseDrawMenuEvent() {

        }
    }
}
