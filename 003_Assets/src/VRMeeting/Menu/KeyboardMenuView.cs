using TMPro;
using UnityEngine;

namespace VRMeeting.Menu
{
    /// <summary>
    /// View of the keyboard menu: the typed text (masked in private mode), the cursor, the letter case,
    /// the alphabet and mark key pages and the enter key.
    /// </summary>
    public class KeyboardMenuView : MenuView
    {
        /// <summary>
        /// Private mode shows one of these for each stored character.
        /// </summary>
        private const char PrivateChar = '*';

        [SerializeField] private TMP_Text currentText = null;
        [SerializeField] private RectTransform cursor = null;
        [SerializeField] private GameObject lowerCaseKeysRoot = null;
        [SerializeField] private GameObject upperCaseKeysRoot = null;
        [SerializeField] private GameObject alphabetKeysRoot = null;
        [SerializeField] private GameObject markKeysRoot = null;
        [SerializeField] private GameObject enterKeyObj = null;
        [SerializeField] private GameObject enterKeyDisabledObj = null;
        [SerializeField] private GameObject protectedModeObj = null;

        private string text = string.Empty;
        private uint cursorPosition = 0;
        /// <summary>
        /// A value of 0 or less means no length limit.
        /// </summary>
        private int maxTextLen = 0;
        private bool isPrivate = false;
        private bool isProtectedMode = false;

        public void SetMaxTextLen(int len)
        {
            maxTextLen = len;
        }

        public void SetCurrentText(string inText)
        {
            text = inText ?? string.Empty;
            if (maxTextLen > 0 && text.Length > maxTextLen)
            {
                // Over-long text is cut to the limit: with a limit of 5, "abcdefg" becomes
                // "abcde".
                text = text.Substring(0, maxTextLen);
            }
            if (currentText != null)
            {
                // Only the display is masked; the real text stays in the text field.
                currentText.text = isPrivate ? new string(PrivateChar, text.Length) : text;
            }
        }

        public void SetCurrentTextVisible(bool visible)
        {
            if (currentText != null)
            {
                currentText.gameObject.SetActive(visible);
            }
        }

        public void SetCursorPosition(uint position)
        {
            // Clamped to the text length: position 10 with 4 characters becomes 4.
            cursorPosition = (uint)Mathf.Min((int)position, text.Length);
            if (cursor != null)
            {
                cursor.gameObject.SetActive(!isProtectedMode);
                if (currentText != null)
                {
                    // Forces a mesh update so textInfo reflects text set earlier in this frame.
                    currentText.ForceMeshUpdate();
                    TMP_TextInfo info = currentText.textInfo;
                    // With no rendered characters the cursor keeps its last x position.
                    if (info.characterCount > 0)
                    {
                        // At 0 the cursor sits at the first glyph's origin; otherwise it sits at
                        // the previous glyph's advance. For example, position 3 uses character 2's
                        // xAdvance.
                        int index = Mathf.Min((int)cursorPosition, info.characterCount);
                        float x = index == 0 ? info.characterInfo[0].origin : info.characterInfo[index - 1].xAdvance;
                        Vector3 world = currentText.transform.TransformPoint(new Vector3(x, 0f, 0f));
                        Vector3 local = cursor.parent != null ? cursor.parent.InverseTransformPoint(world) : world;
                        // Only x moves; y and z keep their current values.
                        cursor.localPosition = new Vector3(local.x, cursor.localPosition.y, cursor.localPosition.z);
                    }
                }
            }
        }

        public void SwitchToLowerCase()
        {
            SetActive(lowerCaseKeysRoot, true);
            SetActive(upperCaseKeysRoot, false);
        }

        public void SwitchToUpperCase()
        {
            SetActive(lowerCaseKeysRoot, false);
            SetActive(upperCaseKeysRoot, true);
        }

        public void SwitchToMarkMenu()
        {
            SetActive(alphabetKeysRoot, false);
            SetActive(markKeysRoot, true);
        }

        public void SwitchToAlphabetMenu()
        {
            SetActive(alphabetKeysRoot, true);
            SetActive(markKeysRoot, false);
        }

        public void SetEnterKeyEnabled()
        {
            SetActive(enterKeyObj, true);
            SetActive(enterKeyDisabledObj, false);
        }

        public void SetEnterKeyDisabled()
        {
            SetActive(enterKeyObj, false);
            SetActive(enterKeyDisabledObj, true);
        }

        public void SetPrivate(bool value)
        {
            isPrivate = value;
            // Re-applies the stored text so the display switches between masked and plain at once.
            SetCurrentText(text);
        }

        // In protected mode the typed text can't be edited in place: the cursor is hidden.
        public void SetIsProtectedMode(bool value)
        {
            isProtectedMode = value;
            SetActive(protectedModeObj, value);
            // Re-applies the cursor position so the cursor's visibility follows the new mode.
            SetCursorPosition(cursorPosition);
        }

        private static void SetActive(GameObject target, bool active)
        {
            if (target != null)
            {
                target.SetActive(active);
            }
        }
    }
}
