/*
 * Forwards fade-in and fade-out requests to its MuteNotificationView and asks the view to refresh
 * its language each time the object is enabled. SetMenuView supplies the view and must run before
 * OnEnable, FadeIn or FadeOut.
 */
using CommonComponent;

namespace VRMeeting.Menu
{
    public class MuteNotificationController : MenuController
    {
        private MuteNotificationView muteNotificationView;
        
        protected override void SetMenuView(MenuView view)
        {
            muteNotificationView = view as MuteNotificationView;
        }

        protected override void CreateMenuModel()
        {
        }

        private void OnEnable()
        {
            muteNotificationView.ChangeLanguage();
        }

        public void FadeIn()
        {
            muteNotificationView.FadeIn();
        }

        public void FadeOut()
        {
            muteNotificationView.FadeOut();
        }
    }
}
