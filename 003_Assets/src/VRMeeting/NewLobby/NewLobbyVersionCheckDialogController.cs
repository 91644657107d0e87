using System;
using UnityEngine;
using VRMeeting.Menu;
using VRMeeting.Events.UI;
using CommonComponent;

namespace VRMeeting.NewLobby
{
    // Dialog telling that a new version is available, with a "don't show again" check box.
    public class NewLobbyVersionCheckDialogController : MenuController
    {
        private NewLobbyCommonDailogView dialogView;
        private Action<bool> confirmBtnClickedEvent;
        private Action cancelBtnClickedEvent;
        private Action linkBtnClickedEvent;
        private bool dontShowAgain = false;

        public void OnEnable()
        {
            // The dialog reacts to the shared confirm/cancel bus events only while enabled. Focus
            // enter/leave are paired by gameObject name.
            EventBus.TriggerEvent(new OverlayMenuFocusEvent(gameObject.name));
            EventBus.StartListeningEvent<CommonConfirmMenuClickedEvent>(OnReceiveCommonConfirmMenuClicked);
            EventBus.StartListeningEvent<CommonCancelMenuClickedEvent>(OnReceiveCommonCancelMenuClicked);
        }

        public void OnDisable()
        {
            EventBus.TriggerEvent(new OverlayMenuLeaveFocusEvent(gameObject.name));
            EventBus.StopListeningEvent<CommonConfirmMenuClickedEvent>(OnReceiveCommonConfirmMenuClicked);
            EventBus.StopListeningEvent<CommonCancelMenuClickedEvent>(OnReceiveCommonCancelMenuClicked);
        }

        // Texts are already localized; a link text is shown under the content and an empty cancel text hides the cancel button.
        // dontShowAgainText is not used.
        public void InitCommonDialog(string titleText, string contentText, string linkText, string confirmBtnText, string cancelBtnText,
            string dontShowAgainText, Action<bool> confirmBtnClickedEvent, Action cancelBtnClickedEvent = null, Action linkBtnClickedEvent = null)
        {
            // Reset on every open so a tick from an earlier showing does not carry over.
            dontShowAgain = false;
            // Callbacks are stored before the view check, so the bus events still fire them even
            // when the view is missing.
            this.confirmBtnClickedEvent = confirmBtnClickedEvent;
            this.cancelBtnClickedEvent = cancelBtnClickedEvent;
            this.linkBtnClickedEvent = linkBtnClickedEvent;

            if (dialogView == null)
            {
                Debug.LogError("[NewLobbyVersionCheckDialogController][InitCommonDialog] No dialog view");
                return;
            }

            dialogView.SetTitleText(titleText);
            // e.g. content "A" and link "B" show as "A" with "B" on the next line.
            dialogView.SetContentText(string.IsNullOrEmpty(linkText) ? contentText : contentText + "\n" + linkText);
            dialogView.SetConfirmBtnText(confirmBtnText);
            dialogView.SetConfirmBtnActive(true);
            bool hasCancel = !string.IsNullOrEmpty(cancelBtnText);
            if (hasCancel)
            {
                dialogView.SetCancelBtnText(cancelBtnText);
            }
            dialogView.SetCancelBtnActive(hasCancel);
        }

        public void SetDontShowAgain(bool value)
        {
            dontShowAgain = value;
        }

        public void OnLinkBtnClicked()
        {
            if (linkBtnClickedEvent != null)
            {
                linkBtnClickedEvent();
            }
        }

        protected override void SetMenuView(MenuView view)
        {
            dialogView = view as NewLobbyCommonDailogView;
        }

        protected override void CreateMenuModel()
        {
            // NothingToDo
        }

        private void OnReceiveCommonConfirmMenuClicked(CommonConfirmMenuClickedEvent nowEvent)
        {
            if (confirmBtnClickedEvent != null)
            {
                // Cleared before the call, so a repeated confirm event fires the callback only
                // once per InitCommonDialog. Cancel below works the same way.
                var callback = confirmBtnClickedEvent;
                confirmBtnClickedEvent = null;
                // Passes the check-box state as it was when confirm was clicked.
                callback(dontShowAgain);
            }
        }

        private void OnReceiveCommonCancelMenuClicked(CommonCancelMenuClickedEvent nowEvent)
        {
            if (cancelBtnClickedEvent != null)
            {
                var callback = cancelBtnClickedEvent;
                cancelBtnClickedEvent = null;
                callback();
            }
        }
    }
}
