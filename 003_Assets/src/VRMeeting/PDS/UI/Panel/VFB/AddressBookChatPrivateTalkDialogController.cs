/*
 * A confirm/cancel dialog that fills its view from localization keys and hands the user's choice
 * back through caller-supplied callbacks. The view reference is set in SetMenuView, and OnEnable
 * and every setter use it, so it must be in place before the object is enabled. While enabled, the
 * dialog listens for settings changes so its text follows a language switch. Each button handler
 * closes the menu and passes the matching callback inside the action given to Close; the confirm
 * callback also receives the view's toggle state.
 */
using UnityEngine;
using VRMeeting.Menu;

namespace VRMeeting.PDS.UI.Panel.VFB
{
    public class AddressBookChatPrivateTalkDialogController : MenuController
    {
        AddressBookChatPrivateTalkDialogView addressBookChatPrivateTalkDialogView;

        System.Action<bool> confirmButtonClickCallback = null;
        System.Action cancelButtonClickCallback = null;

        protected override void SetMenuView(MenuView view)
        {
            // The `as` cast gives null for a view of another type, and every later call on the
            // view would then throw NullReferenceException.
            addressBookChatPrivateTalkDialogView = view as AddressBookChatPrivateTalkDialogView;
        }

        protected override void CreateMenuModel()
        {
        }

        private void OnEnable()
        {
            // Refreshes text on every enable because the listener is removed in OnDisable, so a
            // language change made while the dialog was hidden is never received.
            addressBookChatPrivateTalkDialogView.ChangeLanguage();
            CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.PDS.PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
        }

        private void OnDisable()
        {
            // Pairs with the StartListeningEvent call in OnEnable, so a hidden dialog gets no
            // events.
            CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.PDS.PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
        }

        void OnLanguageSettingsChanged(VRMeeting.Events.PDS.PDSSettingsChangedEvent theEvent)
        {
            // Settings events for any other item are ignored.
            if (theEvent.settingItemId == SettingsItemId.Language)
            {
                addressBookChatPrivateTalkDialogView.ChangeLanguage();
            }
        }

        public void SetTitle(string titleLKey, string userName)
        {
            // A null userName makes the view show the title text unformatted; otherwise it is
            // inserted into the text's {0} placeholder.
            addressBookChatPrivateTalkDialogView.SetTitle(titleLKey, userName);
        }

        public void SetMessage(string messageKey)
        {
            addressBookChatPrivateTalkDialogView.SetMessage(messageKey);
        }

        public void SetConfirmButtonText(string buttonTextKey)
        {
            addressBookChatPrivateTalkDialogView.SetConfirmButtonText(buttonTextKey);
        }

        public void SetCancelButtonText(string buttonTextKey)
        {
            addressBookChatPrivateTalkDialogView.SetCancelButtonText(buttonTextKey);
        }

        public void SetConfirmButtonClickedCallback(System.Action<bool> callback)
        {
            // Replaces any earlier callback; null is allowed because the handlers invoke with
            // `?.`.
            confirmButtonClickCallback = callback;
        }

        public void SetCancelButtonClickedCallback(System.Action callback)
        {
            cancelButtonClickCallback = callback;
        }

        public void OnConfirmClick()
        {
            // GetToggleValue runs inside the action, so the toggle is read when Close runs that
            // action, not at click time.
            Close(() => {
                confirmButtonClickCallback?.Invoke(addressBookChatPrivateTalkDialogView.GetToggleValue());
            });
        }

        public void OnCancelClick()
        {
            // A null cancel callback leaves the dialog closed with nothing else done.
            Close(() =>
            {
                cancelButtonClickCallback?.Invoke();
            });
        }
    }
}
