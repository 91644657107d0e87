/*
 * Carries an int GameObject id, readonly, passed in as inGoId.
 */
namespace VRMeeting.Events.UI {

    public class MenuUiRegisterTouchPadCmdEvent {
        public readonly int GameObjectId;

        public MenuUiRegisterTouchPadCmdEvent(int inGoId) {
            GameObjectId = inGoId;
        }
    }
}
