/*
 * Shows a release note menu. Callers set the message text and a confirm callback. Enabling raises
 * a menu focus event and applies the view's language, disabling raises the matching leave-focus
 * event, and the confirm button runs the stored callback.
 */
using UnityEngine;
using VRMeeting.Menu;

namespace VRMeeting
{
    namespace Menu
    {
        public class ReleaseNoteController : MenuController
        {
            private ReleaseNoteView releaseNoteView;
            /// <summary>
            /// Holds only the last callback given to SetConfirmedCallback; if none was set,
            /// confirming does nothing.
            /// </summary>
            private System.Action confirmedCallback;

            protected override void SetMenuView(MenuView view)
            {
                releaseNoteView = view as ReleaseNoteView;
            }

            protected override void CreateMenuModel()
            {
            }

            private void OnEnable()
            {
                CommonComponent.EventBus.TriggerEvent(new Events.UI.MenuFocusEvent(gameObject.name));
                releaseNoteView.ChangeLanguage();
            }

            private void OnDisable()
            {
                CommonComponent.EventBus.TriggerEvent(new Events.UI.MenuLeaveFocusEvent(gameObject.name));
            }

            public void OnConfirmedButtonClicked()
            {
                confirmedCallback?.Invoke();
            }

            /// <summary>
            /// Forwards straight to the view, so SetMenuView must already have stored a
            /// ReleaseNoteView.
            /// </summary>
            public void SetReleaseNoteMessage(string message)
            {
                releaseNoteView.SetNoteMessage(message);
            }

            public void SetConfirmedCallback(System.Action confirmedCallback)
            {
                this.confirmedCallback = confirmedCallback;
            }
        }
    }
}
