/*
 * Drives a log-upload dialog with three panels: before sending, sending and after sending. Each
 * Display method activates one panel and deactivates the other two. The before-send panel shows
 * time, name tag and place values, can hide those detail rows, and can have its message replaced
 * by an error line. ChangeLanguage relocalizes the static text of all three panels at once, hidden
 * ones included. The two Is...Displaying properties read each root's own active flag, so they
 * don't account for an inactive parent.
 */
using UnityEngine;
using TMPro;
using SmartLocalization;
using UnityEngine.UI;

namespace VRMeeting.NoneVR.UICanvas
{
    public class SendLogCanvasView : VRMeeting.Menu.MenuView
    {
        [SerializeField] private TextMeshProUGUI titleText = default;
        [SerializeField] private TextMeshProUGUI errorMsgText = default;

        [SerializeField] private GameObject beforeSentRootObj = default;
        [SerializeField] private TextMeshProUGUI beforeSentMsgText = default;
        [SerializeField] private GameObject beforeSentMsgRoot = default;
        [SerializeField] private TextMeshProUGUI timeLabelText = default;
        [SerializeField] private TextMeshProUGUI nameTagLabelText = default;
        [SerializeField] private TextMeshProUGUI placeLabelText = default;
        [SerializeField] private TextMeshProUGUI timeText = default;
        [SerializeField] private TextMeshProUGUI nameTagText = default;
        [SerializeField] private TextMeshProUGUI placeText = default;
        [SerializeField] private TextMeshProUGUI sendButtonText = default;
        [SerializeField] private TextMeshProUGUI cancelButtonText = default;

        [SerializeField] private GameObject afterSentRootObj = default;
        [SerializeField] private TextMeshProUGUI afterSentMsgText = default;
        [SerializeField] private TextMeshProUGUI uploadCompleteTitleText = default;
        [SerializeField] private TextMeshProUGUI detailDescriptionText = default;
        [SerializeField] private TextMeshProUGUI doneButtonText = default;

        [SerializeField] private GameObject sendingObj = default;
        [SerializeField] private TextMeshProUGUI sendingTitleText = default;
        [SerializeField] private TextMeshProUGUI sendingMsgText = default;
        [SerializeField] private TextMeshProUGUI cancelSendButtonText = default;

        public bool IsBeforeSendMenuDisplaying => beforeSentRootObj.activeSelf;
        public bool IsSendingMenuDisplaying => sendingObj.activeSelf;

        public void ChangeLanguage()
        {
            titleText.text = LanguageManager.Instance.GetTextValue("STRING_Viewer_MessageMenu_UploadLog_Title");
            beforeSentMsgText.text = LanguageManager.Instance.GetTextValue("STRING_Viewer_MessageMenu_UploadLog_Msg");
            timeLabelText.text = LanguageManager.Instance.GetTextValue("STRING_UploadLogMenu_TimeLabel");
            nameTagLabelText.text = LanguageManager.Instance.GetTextValue("STRING_UploadLogMenu_NameTagLabel");
            placeLabelText.text = LanguageManager.Instance.GetTextValue("STRING_UploadLogMenu_PlaceLabel");
            sendButtonText.text = LanguageManager.Instance.GetTextValue("STRING_MessageMenu_Btn_Send");
            cancelButtonText.text = LanguageManager.Instance.GetTextValue("STRING_Viewer_MessageMenu_UploadLog_Btn_Cancel");

            uploadCompleteTitleText.text = LanguageManager.Instance.GetTextValue("STRING_Viewer_MessageMenu_UploadLogComplete_Title");
            detailDescriptionText.text = LanguageManager.Instance.GetTextValue("STRING_Viewer_MessageMenu_UploadLogComplete_Msg");
            doneButtonText.text = LanguageManager.Instance.GetTextValue("STRING_Viewer_MessageMenu_UploadLogComplete_Btn_Done");

            sendingTitleText.text = LanguageManager.Instance.GetTextValue("STRING_UploadLogMenu_Sending_Title");
            sendingMsgText.text = LanguageManager.Instance.GetTextValue("STRING_UploadLogMenu_UploadingMsg");
            cancelSendButtonText.text = LanguageManager.Instance.GetTextValue("STRING_MessageMenu_Btn_Cancel");
        }

        /// <summary>
        /// Toggles the three labels and their three values together; unassigned ones are skipped by
        /// the null-checked helper.
        /// </summary>
        public void SetDetailInfoVisible(bool value)
        {
            SetGameObjectActive(timeLabelText, value);
            SetGameObjectActive(nameTagLabelText, value);
            SetGameObjectActive(placeLabelText, value);

            SetGameObjectActive(timeText, value);
            SetGameObjectActive(nameTagText, value);
            SetGameObjectActive(placeText, value);
        }

        /// <summary>
        /// Reads lineCount from the before-send message's TextMeshPro textInfo and returns it as a
        /// float.
        /// </summary>
        public float GetUploadLogMsgLine()
        {
            return beforeSentMsgText.textInfo.lineCount;
        }

        /// <summary>
        /// Compares against activeSelf first, so repeated calls with the same value do nothing.
        /// </summary>
        public void SetSendLogDescriptionVisible(bool value)
        {
            if (beforeSentMsgRoot != null && beforeSentMsgRoot.activeSelf != value)
            {
                beforeSentMsgRoot.SetActive(value);
            }
        }

        /// <summary>
        /// The parameter shadows the errorMsgText field, hence the this. qualifiers. Outside PC
        /// mode the error's GameObject is shown and the before-send message's is hidden, so the two
        /// swap places. In PC mode only the component's enabled flag changes and the message stays
        /// visible. The text is set in both modes.
        /// </summary>
        public void ShowErrorMsg(string errorMsgText)
        {
            if (!NoneVRPlayerUtils.IsPcMode())
            {
                this.errorMsgText.gameObject.SetActive(true);
                this.beforeSentMsgText.gameObject.SetActive(false);
            }

            this.errorMsgText.enabled = true;
            this.errorMsgText.text = errorMsgText;
        }

        /// <summary>
        /// Reverses ShowErrorMsg: outside PC mode the message object returns and the error object
        /// is deactivated. In every mode the error component is disabled, and its text is left as
        /// it was.
        /// </summary>
        public void HideErrorMsg()
        {
            if (!NoneVRPlayerUtils.IsPcMode())
            {
                errorMsgText.gameObject.SetActive(false);
                this.beforeSentMsgText.gameObject.SetActive(true);
            }

            errorMsgText.enabled = false;
        }

        /// <summary>
        /// Switches to the before-send panel and fills its three value fields, shown exactly as
        /// given with no formatting.
        /// </summary>
        public void DisplayBeforeSent(string timeText, string nameTagText, string placeText)
        {
            beforeSentRootObj.SetActive(true);
            sendingObj.SetActive(false);
            afterSentRootObj.SetActive(false);

            this.timeText.text = timeText;
            this.nameTagText.text = nameTagText;
            this.placeText.text = placeText;
        }

        /// <summary>
        /// Shows the after-sent panel and writes the given integer as its message text; for
        /// example, 42 becomes "42".
        /// </summary>
        public void DisplayAfterSent(int ticketNumber)
        {
            beforeSentRootObj.SetActive(false);
            sendingObj.SetActive(false);
            afterSentRootObj.SetActive(true);

            afterSentMsgText.text = ticketNumber.ToString();
        }

        /// <summary>
        /// Only swaps panels; the sending panel's texts come from ChangeLanguage.
        /// </summary>
        public void DisplaySendingLogUi()
        {
            beforeSentRootObj.SetActive(false);
            afterSentRootObj.SetActive(false);
            sendingObj.SetActive(true);
        }

        /// <summary>
        /// Acts on the text component's GameObject and skips it when the component is null or the
        /// object is already in the requested state.
        /// </summary>
        private void SetGameObjectActive(TextMeshProUGUI theText, bool value)
        {
            if (theText != null && theText.gameObject.activeSelf != value)
            {
                theText.gameObject.SetActive(value);
            }
        }
    }
}
