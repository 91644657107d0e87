/*
 * A confirm/cancel dialog that takes final display strings instead of localization keys, passes
 * them straight to its view, and can hide the cancel button. It subscribes to no events. A button
 * press closes the menu and runs the matching callback inside the action given to Close, so every
 * setter must be called before the user can press a button.
 */
using UnityEngine;
using VRMeeting.Menu;

namespace VRMeeting.PDS.UI.Panel.VFB
{
    public class AddressBookCommonDialogController : MenuController
    {
        AddressBookCommonDialogView addressBookCommonDialogView;

        System.Action confirmButtonClickCallback = null;
        System.Action cancelButtonClickCallback = null;

        protected override void SetMenuView(MenuView view)
        {
            // A view of another type leaves this field null, and every forwarding method below
            // would then throw.
            addressBookCommonDialogView = view as AddressBookCommonDialogView;
        }

        protected override void CreateMenuModel()
        {
        }

        private void OnEnable()
        {
            // Calls the view's ChangeLanguage each time the dialog is enabled.
            addressBookCommonDialogView.ChangeLanguage();
        }

        private void OnDisable()
        {
            // nothing to do for now.
        }
        
        public void SetTitle(
           string title)
        {
            addressBookCommonDialogView.SetTitle(title);
        }

        public void SetMessage(
            string message)
        {
            addressBookCommonDialogView.SetMessage(message);
        }

        public void SetConfirmButtonText(
            string buttonText)
        {
            addressBookCommonDialogView.SetConfirmButtonText(buttonText);
        }

        public void SetCancelButtonText(
            string buttonText)
        {
            addressBookCommonDialogView.SetCancelButtonText(buttonText);
        }

        public void EnableCancelButton(
            bool enable)
        {
            // Passing false hides the cancel button, leaving confirm as the visible way to close
            // the dialog.
            addressBookCommonDialogView.EnableCancelButton(enable);
        }

        public void SetConfirmButtonClickedCallback(System.Action callback)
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
            // The callback is placed in the action given to Close, not invoked directly at click
            // time.
            Close(() => {
                confirmButtonClickCallback?.Invoke();
            });
        }

        public void OnCancelClick()
        {
            Close(() => {
                cancelButtonClickCallback?.Invoke();
            });
        }
    }
}
