/*
 * Passes the account selection menu's actions on to two callbacks set by the owner: one for
 * logging in with the current account and one for another account. While enabled, it listens on
 * the EventBus for an external login event that fires the same callback as the current-account
 * button, and it announces menu focus; disabling it undoes both. On enable it also refreshes the
 * view's text. When ExtendArgumentUtils.BHasFastPassTicket is set, it starts the current-account
 * login without a click.
 */
using CommonComponent;
using System;
using UnityEngine;
using VRMeeting.Events;
using VRMeeting.Events.UI;
using UerLoginEvent = VRMeeting.Events.UerLoginEvent;

namespace VRMeeting.Menu
{
    public class SelectAccountMenuController : MenuController
    {
        private SelectAccountMenuView selectAccountMenuView;
        /// <summary>
        /// When left null, the matching clicks and the external login event do nothing, because of
        /// the null-conditional invoke.
        /// </summary>
        public Action TellemexLoginCallback { get; set; } = null;
        public Action AnotherAccountLoginCallback { get; set; } = null;

        protected override void SetMenuView(MenuView view)
        {
            this.selectAccountMenuView = view as SelectAccountMenuView;
        }

        protected override void CreateMenuModel()
        {
        }

        private void OnEnable()
        {
            this.selectAccountMenuView.OnLanguageChange();
            EventBus.StartListeningEvent<UerLoginEvent.UserExternalTellemexLoginEvent>(this.OnExternalTellemexLoginClicked);
            EventBus.TriggerEvent(new MenuFocusEvent(this.gameObject.name));
            // Because this runs in OnEnable, it happens each time the menu is enabled while the
            // flag holds, and it has effect only if TellemexLoginCallback was already set.
            if (ExtendArgumentUtils.BHasFastPassTicket)
            {
                this.OnTellemexLoginClicked();
            }
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<UerLoginEvent.UserExternalTellemexLoginEvent>(this.OnExternalTellemexLoginClicked);
            EventBus.TriggerEvent(new MenuLeaveFocusEvent(this.gameObject.name));
        }

        public void SetUserName(string userName)
        {
            Debug.Log("[SelectAccountMenuController::SetUserName] name:" + userName);
            this.selectAccountMenuView.SetUserName(userName);
        }

        public void OnApplicationQuitButtonClicked()
        {
            // On the one headset type checked here, the quit button launches a launcher scene
            // through an Android intent instead of quitting the application.
            if (VRSystem.instance.CurrentHeadSetDevice == VRHeadSetDevice.Eyra)
            {
                AndroidIntentUtils.LaunchLauncherScene("DeepLink.Library");
            }
            else
            {
                Application.Quit();
            }
        }

        public void OnTellemexLoginClicked()
        {
            this.TellemexLoginCallback?.Invoke();
        }

        public void OnUseAnotherAccountClicked()
        {
            this.AnotherAccountLoginCallback?.Invoke();
        }

        /// <summary>
        /// The external event takes the same path as the on-screen current-account button.
        /// </summary>
        private void OnExternalTellemexLoginClicked(UerLoginEvent.UserExternalTellemexLoginEvent theEvent)
        {
            this.TellemexLoginCallback?.Invoke();
        }


    }
}
