using UnityEngine;
using VRMeeting.Menu;

namespace VRMeeting.PDS.UI.Panel.VFB
{
    /// <summary>
    /// Dialog with a title, a message, one toggle and confirm/cancel buttons. Callers pass
    /// localization keys, and the view turns them into text.
    /// </summary>
    public class AddressBookUpdateSessionDialogController : MenuController
    {
        AddressBookUpdateSessionDialogView addressBookUpdateSessionDialogView;

        System.Action<bool> confirmButtonClickCallback = null;
        System.Action cancelButtonClickCallback = null;

        protected override void SetMenuView(MenuView view)
        {
            addressBookUpdateSessionDialogView = view as AddressBookUpdateSessionDialogView;
        }

        protected override void CreateMenuModel()
        {
        }

        /// <summary>
        /// Text is re-resolved on enable because a language change while disabled is missed: the
        /// event is only listened to between OnEnable and OnDisable.
        /// </summary>
        private void OnEnable()
        {
            if (addressBookUpdateSessionDialogView != null)
            {
                addressBookUpdateSessionDialogView.ChangeLanguage();
            }
            CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.PDS.PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
        }

        private void OnDisable()
        {
            CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.PDS.PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
        }

        void OnLanguageSettingsChanged(VRMeeting.Events.PDS.PDSSettingsChangedEvent theEvent)
        {
            if (theEvent.settingItemId == SettingsItemId.Language && addressBookUpdateSessionDialogView != null)
            {
                addressBookUpdateSessionDialogView.ChangeLanguage();
            }
        }

        public void SetTitle(string titleKey)
        {
            addressBookUpdateSessionDialogView.SetTitle(titleKey);
        }

        public void SetMessage(string messageKey)
        {
            addressBookUpdateSessionDialogView.SetMessage(messageKey);
        }

        public void SetToggle(string toggleKey)
        {
            addressBookUpdateSessionDialogView.SetToggle(toggleKey);
        }

        public void SetConfirmButtonText(string buttonTextKey)
        {
            addressBookUpdateSessionDialogView.SetConfirmButtonText(buttonTextKey);
        }

        public void SetCancelButtonText(string buttonTextKey)
        {
            addressBookUpdateSessionDialogView.SetCancelButtonText(buttonTextKey);
        }

        public void SetConfirmButtonClickedCallback(System.Action<bool> callback)
        {
            confirmButtonClickCallback = callback;
        }

        public void SetCancelButtonClickedCallback(System.Action callback)
        {
            cancelButtonClickCallback = callback;
        }

        public void OnConfirmClick()
        {
            // The toggle is read before Close so the callback gets its state at the moment of the
            // click. Without a view the value is false.
            bool toggleValue = addressBookUpdateSessionDialogView != null && addressBookUpdateSessionDialogView.GetToggleValue();
            Close(() =>
            {
                // Callbacks run only from Close's completion action. With no callback set, the
                // dialog just closes.
                confirmButtonClickCallback?.Invoke(toggleValue);
            });
        }

        public void OnCancelClick()
        {
            Close(() =>
            {
                cancelButtonClickCallback?.Invoke();
            });
        }
    }
}
