using TMPro;
using UnityEngine;

namespace VRMeeting.Menu
{
    /// <summary>
    /// The look of one language keyboard: the typed text (or its masked form), the cursor, the key caps and the state of the special keys.
    /// </summary>
    public class MultiLanguageKeyboardBaseView : MenuView
    {
        /// <summary>
        /// In private mode, one of these replaces each visible character.
        /// </summary>
        private const char PrivateChar = '*';

        [SerializeField] protected TMP_Text currentText = null;
        [SerializeField] protected TMP_Text privateText = null;
        [SerializeField] protected GameObject inputTextFieldRoot = null;
        [SerializeField] protected GameObject cursorObj = null;
        [SerializeField] protected GameObject enterKeyObj = null;
        [SerializeField] protected GameObject enterKeyPressedObj = null;
        [SerializeField] protected GameObject whiteSpaceBtnObj = null;
        [SerializeField] protected GameObject leftArrowBtnObj = null;
        [SerializeField] protected GameObject rightArrowBtnObj = null;
        [SerializeField] protected GameObject selectTextBarObj = null;
        [SerializeField] protected GameObject lowerCaseKeysRoot = null;
        [SerializeField] protected GameObject upperCaseKeysRoot = null;

        private string text = string.Empty;
        private uint cursorPosition = 0;
        private int maxTextLen = 0;
        private bool isPrivate = false;
        private bool isShowPrivateText = false;
        private bool isShowInputTextField = true;
        private bool isCurrentTextVisible = true;
        private bool isEnterKeyEnabled = true;
        private bool isWhiteSpaceBtnEnabled = true;
        private bool isUpperCase = false;

        public string CurrentText
        {
            get { return text; }
        }

        public bool IsUpperCase
        {
            get { return isUpperCase; }
        }

        /// <summary>
        /// null is kept as an empty string. In private mode without show-text, the label gets one
        /// '*' per character left after tags are stripped. Example: "&lt;b&gt;ab&lt;/b&gt;" shows
        /// "**".
        /// </summary>
        public void SetCurrentText(string inText)
        {
            text = inText ?? string.Empty;
            if (null != currentText)
            {
                currentText.text = isPrivate && !isShowPrivateText ? new string(PrivateChar, StripRichText(text).Length) : text;
            }
            // Keeps the clear-text label in step with the masked one.
            UpdatePrivateTextVisible(text);
        }

        public void SetCurrentTextVisible(bool visible)
        {
            isCurrentTextVisible = visible;
            if (null != currentText)
            {
                currentText.gameObject.SetActive(visible);
            }
        }

        /// <summary>
        /// Only stored. Nothing here moves cursorObj.
        /// </summary>
        public void SetCursorPosition(uint position)
        {
            cursorPosition = position;
        }

        public uint GetCursorPosition()
        {
            return cursorPosition;
        }

        /// <summary>
        /// Only stored. Nothing here trims the text.
        /// </summary>
        public void SetMaxTextLen(int len)
        {
            maxTextLen = len;
        }

        public int GetMaxTextLen()
        {
            return maxTextLen;
        }

        /// <summary>
        /// Re-renders at once, so the new masking applies to the current text.
        /// </summary>
        public void SetPrivate(bool value)
        {
            isPrivate = value;
            SetCurrentText(text);
        }

        public bool IsPrivate()
        {
            return isPrivate;
        }

        public void SetIsShowPrivateText(bool value)
        {
            // Re-renders at once, so the label switches between masked and clear text immediately.
            isShowPrivateText = value;
            SetCurrentText(text);
        }

        public bool IsShowPrivateText()
        {
            return isShowPrivateText;
        }

        // In private mode the clear text is shown beside the masked one only when asked for.
        public void UpdatePrivateTextVisible(string inText)
        {
            if (null == privateText)
            {
                return;
            }
            // Shown only with private mode on, show-text requested and non-empty text.
            bool visible = isPrivate && isShowPrivateText && !string.IsNullOrEmpty(inText);
            privateText.gameObject.SetActive(visible);
            if (visible)
            {
                privateText.text = inText;
            }
        }

        public void SetIsShowInputTextField(bool value)
        {
            isShowInputTextField = value;
            if (null != inputTextFieldRoot)
            {
                inputTextFieldRoot.SetActive(value);
            }
        }

        public bool IsShowInputTextField()
        {
            return isShowInputTextField;
        }

        /// <summary>
        /// The field counts as hidden when either flag is off. The controller then passes editing
        /// keys on instead of changing the text.
        /// </summary>
        public bool GetInputTextFieldVisible()
        {
            return isShowInputTextField && isCurrentTextVisible;
        }

        public void SetEnterKeyEnabled(bool enabled)
        {
            isEnterKeyEnabled = enabled;
            if (null != enterKeyObj)
            {
                enterKeyObj.SetActive(enabled);
            }
        }

        public bool GetEnterKeyEnabled()
        {
            return isEnterKeyEnabled;
        }

        public void SetKeyboardEnterPressed(bool pressed)
        {
            if (null != enterKeyPressedObj)
            {
                enterKeyPressedObj.SetActive(pressed);
            }
        }

        public void SetWhiteSpaceBtnEnabled(bool enabled)
        {
            isWhiteSpaceBtnEnabled = enabled;
            if (null != whiteSpaceBtnObj)
            {
                whiteSpaceBtnObj.SetActive(enabled);
            }
        }

        public bool IsWhiteSpaceBtnEnabled()
        {
            return isWhiteSpaceBtnEnabled;
        }

        public void SetLeftRightArrowEnabled(bool enabled)
        {
            if (null != leftArrowBtnObj)
            {
                leftArrowBtnObj.SetActive(enabled);
            }
            if (null != rightArrowBtnObj)
            {
                rightArrowBtnObj.SetActive(enabled);
            }
        }

        public void ShowSelectTextBar()
        {
            if (null != selectTextBarObj)
            {
                selectTextBarObj.SetActive(true);
            }
        }

        public void HideSelectTextBar()
        {
            if (null != selectTextBarObj)
            {
                selectTextBarObj.SetActive(false);
            }
        }

        public void SwitchToUpperCase()
        {
            SetUpperCase(true);
        }

        public void SwitchToLowerCase()
        {
            SetUpperCase(false);
        }

        /// <summary>
        /// Exactly one of the two key sets is active.
        /// </summary>
        private void SetUpperCase(bool upper)
        {
            isUpperCase = upper;
            if (null != upperCaseKeysRoot)
            {
                upperCaseKeysRoot.SetActive(upper);
            }
            if (null != lowerCaseKeysRoot)
            {
                lowerCaseKeysRoot.SetActive(!upper);
            }
        }

        /// <summary>
        /// Removes everything from a '&lt;' to the next '&gt;'. Example: "a&lt;b&gt;c" becomes
        /// "ac", while a lone '&lt;' with no '&gt;' is kept.
        /// </summary>
        private static string StripRichText(string inText)
        {
            return System.Text.RegularExpressions.Regex.Replace(inText, "<[^>]*>", string.Empty);
        }
    }
}
