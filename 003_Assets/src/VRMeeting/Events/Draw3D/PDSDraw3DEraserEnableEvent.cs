/*
 * Carries one readonly isEnable flag, set by its only constructor.
 */
namespace VRMeeting.Events.Draw3D {

    public class PDSDraw3DEraserEnableEvent {
        public readonly bool isEnable;

        public PDSDraw3DEraserEnableEvent(bool isEnable) {
            this.isEnable = isEnable;
        }
    }
}
