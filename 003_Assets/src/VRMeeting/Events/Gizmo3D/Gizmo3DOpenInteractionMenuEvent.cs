/*
 * Holds no data, so only the type is meaningful to receivers.
 */
namespace VRMeeting.Events.Gizmo3D {

    public class Gizmo3DOpenInteractionMenuEvent {

        public Gizmo3DOpenInteractionMenuEvent() {
        }
    }
}
