using SmartLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace VRMeeting.NoneVR.UICanvas
{
    // The viewer sign-in page: the account fields, the account underline (red on an error), the logos and the version.
    public class LoginCanvasView : VRMeeting.Menu.MenuView
    {
        /// <summary>
        /// inputFields and inputFieldSelectedMarks share indices, so mark i belongs to field i.
        /// </summary>
        [SerializeField] private TMP_InputField[] inputFields = new TMP_InputField[0];
        [SerializeField] private GameObject[] inputFieldSelectedMarks = new GameObject[0];
        [SerializeField] private TextMeshProUGUI[] localizedTexts = new TextMeshProUGUI[0];
        /// <summary>
        /// Paired by index with localizedTexts. Entries past the shorter array are ignored, and
        /// null texts and empty keys are skipped.
        /// </summary>
        [SerializeField] private string[] localizedTextKeys = new string[0];
        [SerializeField] private Image accountUnderline;
        [SerializeField] private Color accountUnderlineNormalColor = Color.white;
        [SerializeField] private Color accountUnderlineErrorColor = Color.red;
        [SerializeField] private GameObject viveSyncLogo;
        [SerializeField] private GameObject viverseLogo;
        [SerializeField] private TextMeshProUGUI versionText;

        public void ChangeLanguage()
        {
            if (LanguageManager.Instance == null)
            {
                return;
            }
            for (int i = 0; i < localizedTexts.Length && i < localizedTextKeys.Length; i++)
            {
                if (localizedTexts[i] != null && !string.IsNullOrEmpty(localizedTextKeys[i]))
                {
                    localizedTexts[i].text = LanguageManager.Instance.GetTextValue(localizedTextKeys[i]);
                }
            }
        }

        /// <summary>
        /// Returns false when there are no fields or none of them has focus.
        /// </summary>
        public bool IsInputFieldFocus()
        {
            foreach (TMP_InputField field in inputFields)
            {
                if (field != null && field.isFocused)
                {
                    return true;
                }
            }
            return false;
        }

        // The selected field is marked; its placeholder gets the given font size (0 keeps it).
        public void OnSelectInputField(int index, int placeholderFontSize = 0)
        {
            SetSelected(index, true, placeholderFontSize);
        }

        public void OnDeSelectInputField(int index, int placeholderFontSize = 0)
        {
            SetSelected(index, false, placeholderFontSize);
        }

        public void SetAccountUnderlineColor(bool isErrorColor)
        {
            if (accountUnderline != null)
            {
                accountUnderline.color = isErrorColor ? accountUnderlineErrorColor : accountUnderlineNormalColor;
            }
        }

        public void SetViveSyncLogoVisible(bool value)
        {
            SetGameObjectActive(viveSyncLogo, value);
        }

        public void SetViverseLogoVisible(bool value)
        {
            SetGameObjectActive(viverseLogo, value);
        }

        public void SetVersionText(string version)
        {
            if (versionText != null)
            {
                versionText.text = version;
            }
        }

        /// <summary>
        /// The mark and the font size are checked separately. An index that is valid for only one
        /// of the two arrays still updates that one.
        /// </summary>
        private void SetSelected(int index, bool isSelected, int placeholderFontSize)
        {
            if (index >= 0 && index < inputFieldSelectedMarks.Length)
            {
                SetGameObjectActive(inputFieldSelectedMarks[index], isSelected);
            }
            // A size of 0 or less leaves the placeholder font untouched.
            if (placeholderFontSize > 0 && index >= 0 && index < inputFields.Length && inputFields[index] != null)
            {
                // The font size changes only when the placeholder is a TMP_Text. Other graphic
                // types are skipped.
                TMP_Text placeholder = inputFields[index].placeholder as TMP_Text;
                if (placeholder != null)
                {
                    placeholder.fontSize = placeholderFontSize;
                }
            }
        }

        private void SetGameObjectActive(GameObject obj, bool value)
        {
            // SetActive is called only when the state actually changes.
            if (obj != null && obj.activeSelf != value)
            {
                obj.SetActive(value);
            }
        }
    }
}
