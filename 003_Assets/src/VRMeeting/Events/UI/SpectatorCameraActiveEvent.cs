/*
 * Carries one isActive flag, readonly, set by the only constructor.
 */
namespace VRMeeting.Events.UI {
    public class SpectatorCameraActiveEvent {

        public readonly bool isActive;

        public SpectatorCameraActiveEvent(bool isActive) {
            this.isActive = isActive;
        }
    }
}
