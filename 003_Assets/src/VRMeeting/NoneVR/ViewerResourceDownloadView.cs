/*
 * Displays resource download progress as a percentage label and a scrollbar fill, plus a separate
 * error dialog. The dialog's confirm and cancel buttons are each shown only when a label is given
 * for them. Text and visibility changes go through null-checked helpers, so unassigned fields are
 * skipped.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Menu;

namespace VRMeeting.NoneVR {
    public class ViewerResourceDownloadView : MenuView {
        [SerializeField]
        private GameObject resDonwloadPanel;
        [SerializeField]
        private TextMeshProUGUI resDownloadDescription;
        [SerializeField]
        private TextMeshProUGUI resDownloadProgressText;
        [SerializeField]
        private Scrollbar progressScrollBar;

        [SerializeField]
        private GameObject errorMenuRoot;
        [SerializeField]
        private TextMeshProUGUI errorTitleText;
        [SerializeField]
        private TextMeshProUGUI errorContentText;
        [SerializeField]
        private TextMeshProUGUI errorConfirmButtonText;
        [SerializeField]
        private TextMeshProUGUI errorCancelButtonText;
        [SerializeField]
        private GameObject errorConfirmButtonObject;
        [SerializeField]
        private GameObject errorCancelButtonObject;

        public void OnLanguageChange() {
            SetText(resDownloadDescription, SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_DownloadAssets_Progress"));
        }

        public void SetResourceDownloadPanelActive(bool value) {
            SetGameObjectActive(resDonwloadPanel, value);
        }

        /// <summary>
        /// The ratio is capped at 1 before use. For example, 0.456 shows "46 %" (F0 rounds 45.6)
        /// with bar size 0.456, and 1.3 shows "100 %" with size 1. The scrollbar is not
        /// null-checked, unlike the text.
        /// </summary>
        public void SetResrouceDownloadProgress(float ratio) {
            float pivot = Mathf.Min(1.0f, ratio);
            SetText(resDownloadProgressText, (pivot * 100.0f).ToString("F0") + " %");
            progressScrollBar.size = pivot;
        }

        public void SetErrorMenuVisible(bool value) {
            SetGameObjectActive(errorMenuRoot, value);
        }

        /// <summary>
        /// The title and content are always written. A null or empty confirmText or cancelText
        /// hides that button and leaves its old label in place. For example, ("Error", "Failed",
        /// "Retry", null) shows only the confirm button, labelled "Retry".
        /// </summary>
        public void SetErrorMessage(string title, string content, string confirmText, string cancelText) {
            SetText(errorTitleText, title);
            SetText(errorContentText, content);
            if (!string.IsNullOrEmpty(confirmText)) {
                SetGameObjectActive(errorConfirmButtonObject, true);
                SetText(errorConfirmButtonText, confirmText);
            } else {
                SetGameObjectActive(errorConfirmButtonObject, false);
            }
            if (!string.IsNullOrEmpty(cancelText)) {
                SetGameObjectActive(errorCancelButtonObject, true);
                SetText(errorCancelButtonText, cancelText);
            } else {
                SetGameObjectActive(errorCancelButtonObject, false);
            }
        }

        private void SetText(TextMeshProUGUI textPro, string value) {
            if (null != textPro) textPro.SetText(value);
        }

        private void SetGameObjectActive(GameObject obj, bool value) {
            // SetActive runs only when the state differs, and a null object is ignored.
            if (null != obj && value != obj.activeSelf) obj.SetActive(value);
        }
    }
}
