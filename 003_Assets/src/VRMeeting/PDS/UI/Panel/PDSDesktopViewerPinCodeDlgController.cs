/*
 * Runs a PIN code dialog for the desktop viewer. On enable it opens an in-room keyboard one frame
 * later and starts listening for panel-close events; on disable it closes the keyboard and stops
 * listening. Text committed from the keyboard is shown in the input label and checked by
 * CheckIsInputValid, which sets isPinCodeValid and toggles the error message and border colour.
 * The access button passes the entered text to the callback set through
 * SetOnAccessBtnClickCallback only while that flag is true. ShowPinCodeErrorMsg lets the caller
 * show the incorrect-code message directly.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static VRMeeting.Events.UI.FileOpUiEvents;
using VRMeeting.Menu;
using VRMeeting.Events.SyncMenu;

namespace VRMeeting.PDS.UI.Panel
{
    public class PDSDesktopViewerPinCodeDlgController : MonoBehaviour
    {
        /// <summary>
        /// Receives the entered PIN text from OnAccessBtnClick. While it is null, an access click
        /// only logs.
        /// </summary>
        System.Action<string> pinCodeVaildCallback = null;

        [SerializeField] private GameObject errorPinCodeMsgObj;
        [SerializeField] private TextMeshProUGUI pinCodeErrorText;
        [SerializeField] private TextMeshProUGUI pinCodeInputText;

        [SerializeField] private Image inputBorder;

        [SerializeField] private VerticalLayoutGroup contentLayout;

        [SerializeField] private BaseKeyBoardSpawner keyboardSpawner;
        
        /// <summary>
        /// Result of the last CheckIsInputValid run, which gates OnAccessBtnClick. It is cleared at
        /// the start of each check, so a failed check blocks access until a later check passes.
        /// </summary>
        bool isPinCodeValid = false;

        private void OnEnable()
        {
            // The keyboard is opened from a coroutine rather than directly here; see
            // AutoOpenKeyboard.
            StartCoroutine(AutoOpenKeyboard());

            CommonComponent.EventBus.StartListeningEvent<PDSClosePanelEvent>(OnClosePanel);
        }

        private void OnDisable()
        {
            keyboardSpawner.CloseInRoomKeyboard();

            CommonComponent.EventBus.StopListeningEvent<PDSClosePanelEvent>(OnClosePanel);
        }

        /// <summary>
        /// Only a close request for the desktop viewer closes the keyboard; close events for other
        /// panel types are ignored.
        /// </summary>
        void OnClosePanel(PDSClosePanelEvent theEvent) {
            if (theEvent.panelType == PDSClosePanelEvent.PanelType.DesktopViewer)
            {
                Debug.Log("[PDSDesktopViewerPinCodeDlgController::OnClosePanel] Close desktop viewer");
                keyboardSpawner.CloseInRoomKeyboard();
            }
        }

        IEnumerator AutoOpenKeyboard()
        {
            Debug.Log($"[PDSDesktopViewerPinCodeDlgController][AutoOpenKeyboard]");
            // Waits one frame so OnPinCodeInputClick runs after OnEnable has returned instead of
            // inside the enable call.
            yield return null;
            OnPinCodeInputClick();
        }

        public void SetOnAccessBtnClickCallback(System.Action<string> successCallback)
        {
            Debug.Log($"[PDSDesktopViewerPinCodeDlgController][SetOnAccessBtnClickCallback]");
            // A later call replaces the earlier callback; only one is held.
            pinCodeVaildCallback = successCallback;
        }

        public void ShowPinCodeErrorMsg()
        {
            Debug.Log($"[PDSDesktopViewerPinCodeDlgController][ShowPinCodeErrorMsg]");
            SetPinCodeErrTextByKey("STRING_ContentWindow_ErrorMessage_Incorrect_Code");
            ShowHideErrorMsg(true);
        }

        public void OnPinCodeInputClick()
        {
            Debug.Log($"[PDSDesktopViewerPinCodeDlgController][OnPinCodeInputClick]");
            // Creates or reopens the keyboard only when it is not already enabled, so clicking the
            // input again while typing does not recreate it.
            if (!keyboardSpawner.IsKeyboardEnabled())
            {
                CreatOrOpenKeyboard();
            }
            // This runs after CreatOrOpenKeyboard, so the empty text set there is replaced here by
            // a single space, and any error message is hidden as a new entry starts.
            SetInputText(" ");
            ShowHideErrorMsg(false);
        }

        /// <summary>
        /// Shows or hides the error message and swaps the input border between two colours, using
        /// the second one while the error is shown. The layout is marked for rebuild because
        /// showing or hiding the message changes the content height.
        /// </summary>
        void ShowHideErrorMsg(bool isShow)
        {
            string toHex = "#00B4E1";
            if (isShow)
            {
                toHex = "#E84F61";
            }
            if (ColorUtility.TryParseHtmlString(toHex, out var color))
            {
                inputBorder.color = color;
            }

            errorPinCodeMsgObj.SetActive(isShow);
            LayoutRebuilder.MarkLayoutForRebuild(contentLayout.GetComponent<RectTransform>());
        }

        void CreatOrOpenKeyboard()
        {
            Debug.Log($"[PDSDesktopViewerPinCodeDlgController][CreatOrOpenKeyboard]");

            // Resets MultiKeyboardTransHandler before opening the keyboard with OnKeyPress as its
            // key handler.
            MultiKeyboardTransHandler.Reset();
            keyboardSpawner.CreateOrReOpenInRoomKeyboard(this.OnKeyPress, CurrentKeyboardPlace.Lobby);
            // OnKeyboardClose unregisters itself when the close button is clicked, which removes
            // the registration this open added.
            keyboardSpawner.AddOnCloseBtnClickedCallback(OnKeyboardClose);
            MultiLanguageKeyboardManager keyboardManager = CommonComponent.ManagerComponent<MultiLanguageKeyboardManager>.Instance;
            // If the keyboard manager is missing, the keyboard stays open, but the language and
            // privacy settings and the text reset below are skipped.
            if (keyboardManager == null)
            {
                Debug.Log($"[PDSDesktopViewerPinCodeDlgController][CreatOrOpenKeyboard] MultiLanguageKeyboardManager.Instance NULL, return");
                return;
            }

            // Sets an English layout in private mode, with the private text hidden and the input
            // field visible.
            keyboardManager.SetKeyboardLanguage(KeyboardLanguageType.ENG);
            keyboardManager.SetPrivate(true);
            keyboardManager.SetPrivateTextVisible(false);
            keyboardManager.SetInputTextFieldVisible(true);

            SetInputText(string.Empty);
        }

        void OnKeyPress(MultiLanguageKeyboardBaseController.KeyType type, string text)
        {
            // Only Enter, Search and OUTPUT act: they commit the whole text, validate it and close
            // the keyboard. Every other key type is ignored here.
            switch (type)
            {
                case MultiLanguageKeyboardBaseController.KeyType.Enter:
                case MultiLanguageKeyboardBaseController.KeyType.Search:
                case MultiLanguageKeyboardBaseController.KeyType.OUTPUT:
                    SetInputText(text);
                    CheckIsInputValid(text);
                    keyboardSpawner.CloseInRoomKeyboard();
                    break;
            }
        }

        public void OnAccessBtnClick()
        {
            // The entered text is passed through SyncStringUtils.GetHideString with 3 before it is
            // logged.
            Debug.Log($"[PDSDesktopViewerPinCodeDlgController][OnAccessBtnClick] {isPinCodeValid} {SyncStringUtils.GetHideString(pinCodeInputText.text, 3)}");

            if (!isPinCodeValid)
            {
                return;
            }
            
            // The text passed on is the label text, which holds the last committed keyboard text.
            pinCodeVaildCallback?.Invoke(pinCodeInputText.text);
        }

        /// <summary>
        /// Accepts a PIN only when it is exactly 4 characters long and contains at least one ASCII
        /// digit and at least one ASCII letter; other characters are not rejected. For example,
        /// "ab12" passes, "1234" fails the letter test and "abc" fails the length test. Every
        /// failure shows the same incorrect-code message.
        /// </summary>
        void CheckIsInputValid(string nowPinCode)
        {
            Debug.Log("[PDSDesktopViewerPinCodeDlgController][CheckIsInputValid]");
            isPinCodeValid = false;
            if (nowPinCode.Length != 4)
            {
                Debug.Log("[PDSDesktopViewerPinCodeDlgController][CheckIsInputValid] Length != 4");
                SetPinCodeErrTextByKey("STRING_ContentWindow_ErrorMessage_Incorrect_Code");
                ShowHideErrorMsg(true);
                return;
            }

            Regex hasDigit = new Regex(@"[0-9]");
            var hasDigitMatches = hasDigit.Matches(nowPinCode);
            Debug.Log($"[PDSDesktopViewerPinCodeDlgController][CheckIsInputValid] hasDigitMatches {hasDigitMatches.Count}");
            if (hasDigitMatches.Count == 0)
            {
                Debug.Log("[PDSDesktopViewerPinCodeDlgController][CheckIsInputValid] no digit");
                SetPinCodeErrTextByKey("STRING_ContentWindow_ErrorMessage_Incorrect_Code");
                ShowHideErrorMsg(true);
                return;
            }

            Regex hasChar = new Regex(@"[a-zA-Z]");
            var hasCharMatches = hasChar.Matches(nowPinCode);
            Debug.Log($"[PDSDesktopViewerPinCodeDlgController][CheckIsInputValid] hasCharMatches {hasCharMatches.Count}");
            if (hasCharMatches.Count == 0)
            {
                Debug.Log("[PDSDesktopViewerPinCodeDlgController][CheckIsInputValid] no a-z,A-Z");
                SetPinCodeErrTextByKey("STRING_ContentWindow_ErrorMessage_Incorrect_Code");
                ShowHideErrorMsg(true);
                return;
            }

            isPinCodeValid = true;
            ShowHideErrorMsg(false);
        }

        private void OnKeyboardClose()
        {
            keyboardSpawner.RemoveOnCloseBtnClickedCallback(OnKeyboardClose);
        }

        /// <summary>
        /// Disables the label, sets its text, forces an immediate mesh rebuild and re-enables it,
        /// so the new text is drawn right away.
        /// </summary>
        private void SetInputText(string text)
        {
            pinCodeInputText.enabled = false;
            pinCodeInputText.text = text;
            pinCodeInputText.ForceMeshUpdate(true);
            pinCodeInputText.enabled = true;
        }
        
        private void SetPinCodeErrTextByKey(string key)
        {
            pinCodeErrorText.enabled = false;
            var errText = SmartLocalization.LanguageManager.Instance.GetTextValue(key);
            // Falls back to showing the key itself when the localization lookup returns null or
            // empty.
            pinCodeErrorText.text = string.IsNullOrEmpty(errText) ? key : errText;
            pinCodeErrorText.ForceMeshUpdate(true);
            pinCodeErrorText.enabled = true;
        }
    }
}
