/*
 * Carries an int GameObject id that is readonly after construction.
 */
namespace VRMeeting.Events.UI {

    public class MenuUiUnRegisterTouchPadCmdEvent {
        public readonly int GameObjectId;

        public MenuUiUnRegisterTouchPadCmdEvent(int inGoId) {
            GameObjectId = inGoId;
        }
    }
}
