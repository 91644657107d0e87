/*
 * Shows a confirmation dialog before switching to an item, unless the user has turned it off for
 * the same dialog id. SetInfo must run before Open: Open formats the localized texts with the
 * stored display name, and confirming hands the stored item id to the callback from Initialize.
 * When a don't-show-again entry exists, Open confirms at once without showing anything. Otherwise
 * it resets the switch and shows the dialog.
 */
using CommonComponent;
using SmartLocalization;
using System;
using UnityEngine;
using VRMeeting.Dialog;

namespace VRMeeting.UsersProfile.UI
{
    /// <summary>
    /// Control SwitchBuildingDialog UI.
    /// </summary>
    public class SwitchBuildingDialogCtrl : MonoBehaviour
    {
        [SerializeField] private SwitchBuildingDialogView view;
        [SerializeField] private string titleKey;
        [SerializeField] private string contentKey;
        /// <summary>
        /// This key is optional; when it is empty, Open leaves the sub-content text untouched.
        /// </summary>
        [SerializeField] private string subContentKey;
        [SerializeField] private SwitchButtonCtrl switchButtonCtrl;

        private static readonly string TAG = nameof(SwitchBuildingDialogCtrl);
        private Action<string> onConfirmAction;

        private string displayName;
        private string itemId;
        /// <summary>
        /// The key under which the don't-show-again choice is read and saved.
        /// </summary>
        private string dialogId;

        public void Initialize(Action<string> onConfirm)
        {
            onConfirmAction = onConfirm;
            view.SetDialogActive(false);
        }

        public void SetInfo(string displayName, string itemId)
        {
            this.displayName = displayName;
            this.itemId = itemId;
        }

        public void Open(string dialogId)
        {
            this.dialogId = dialogId;

            string strTitle = SetupString(titleKey);
            view.SetTitle(strTitle);

            string strContent = SetupString(contentKey);
            view.SetContent(strContent);

            if (!string.IsNullOrEmpty(subContentKey))
            {
                string strSubContent = SetupString(subContentKey);
                view.SetSubContent(strSubContent);
            }

            SetupDontShowAgain();
        }

        private string SetupString(string localizationKey)
        {
            string strText = LanguageManager.Instance.GetTextValue(localizationKey);
            if (strText == null)
            {
                strText = contentKey;
            }

            // The localized text is used as a format string, so a {0} placeholder receives
            // displayName; for example, "Switch to {0}?" with displayName Lobby gives "Switch to
            // Lobby?".
            return string.Format(strText, displayName);
        }

        private void SetupDontShowAgain()
        {
            // Only whether an entry exists matters here; the out value is not read.
            if (VRMeetingDialogManager.instance.GetDontShowAgain(dialogId, out string value))
            {
                Debug.Log($"[{TAG}::Open] GetDontShowAgain itemId: {itemId.GetHideString()} dialogId: {dialogId}");
                onConfirmAction?.Invoke(itemId);
                Close();
            }
            else
            {
                // Every shown dialog starts with the switch on, which Confirm treats as "keep
                // showing".
                switchButtonCtrl.SetDefaultValue(true);
                view.SetDialogActive(true);
            }
        }

        private void Close()
        {
            view.SetDialogActive(false);
        }

        public void OnConfirmBtnClick()
        {
            // If the switch is off when Confirm is pressed, the choice is recorded, so later Opens
            // with this dialogId skip the dialog.
            if (!switchButtonCtrl.IsSwitchToEnable)
            {
                Debug.Log($"[{TAG}::OnConfirmBtnClick] Save DontShowAgain itemId: {itemId.GetHideString()} dialogId: {dialogId}");
                VRMeetingDialogManager.instance.SaveDontShowAgain(dialogId, true, "DialogOptionOk", null);
            }

            onConfirmAction?.Invoke(itemId);

            Close();
        }

        public void OnCancelBtnClick()
        {
            // Cancel closes the dialog without invoking the callback.
            Close();
        }
    }
}
