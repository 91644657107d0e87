using SmartLocalization;
using TMPro;
using UnityEngine;

namespace VRMeeting.NoneVR.UICanvas
{
    // The viewer login page: the room id and password fields, their buttons, and the title items of the mobile layout.
    public class WaitLoginStateCanvasView : VRMeeting.Menu.MenuView
    {
        [SerializeField] private TMP_InputField[] inputFields = new TMP_InputField[0];
        [SerializeField] private GameObject[] inputFieldSelectedMarks = new GameObject[0];
        [SerializeField] private GameObject[] buttonHoverMarks = new GameObject[0];
        [SerializeField] private TextMeshProUGUI[] localizedTexts = new TextMeshProUGUI[0];
        [SerializeField] private string[] localizedTextKeys = new string[0];

        [Header("Mobile")]
        [SerializeField] private GameObject mobileJoinButton;
        [SerializeField] private GameObject mobileSwitchModeButton;
        [SerializeField] private GameObject mobileTitleItemsRoot;
        [SerializeField] private TextMeshProUGUI mobileTitleItemModeText;

        /// <summary>
        /// Kept so that ChangeLanguage can translate the mode text again after a language switch.
        /// Empty means no key has been set.
        /// </summary>
        private string mobileTitleItemModeKey = string.Empty;

        public void ChangeLanguage()
        {
            // Without a language manager, every label keeps its current text.
            if (LanguageManager.Instance == null)
            {
                return;
            }
            // Texts and keys are paired by index, and extra entries on the longer array are
            // ignored.
            for (int i = 0; i < localizedTexts.Length && i < localizedTextKeys.Length; i++)
            {
                if (localizedTexts[i] != null && !string.IsNullOrEmpty(localizedTextKeys[i]))
                {
                    localizedTexts[i].text = LanguageManager.Instance.GetTextValue(localizedTextKeys[i]);
                }
            }
            if (mobileTitleItemModeText != null && !string.IsNullOrEmpty(mobileTitleItemModeKey))
            {
                mobileTitleItemModeText.text = LanguageManager.Instance.GetTextValue(mobileTitleItemModeKey);
            }
        }

        /// <summary>
        /// Returns true if any login field has keyboard focus. Null entries count as unfocused.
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

        public void OnSelectInputField(int index)
        {
            SetActiveAt(inputFieldSelectedMarks, index, true);
        }

        public void OnDeSelectInputField(int index)
        {
            SetActiveAt(inputFieldSelectedMarks, index, false);
        }

        public void OnButtonHover(int index)
        {
            SetActiveAt(buttonHoverMarks, index, true);
        }

        public void OnButtonExit(int index)
        {
            SetActiveAt(buttonHoverMarks, index, false);
        }

        /// <summary>
        /// Hides every selection and hover mark, whichever index was shown last.
        /// </summary>
        public void ResetInputFieldUi()
        {
            foreach (GameObject mark in inputFieldSelectedMarks)
            {
                SetGameObjectActive(mark, false);
            }
            foreach (GameObject mark in buttonHoverMarks)
            {
                SetGameObjectActive(mark, false);
            }
        }

        public void SetMobileJoinButtonVisible(bool value)
        {
            SetGameObjectActive(mobileJoinButton, value);
        }

        public void SetMobileSwitchModeButtonVisible(bool value)
        {
            SetGameObjectActive(mobileSwitchModeButton, value);
        }

        public void SetMobileTitleItemsRootVisible(bool value)
        {
            SetGameObjectActive(mobileTitleItemsRoot, value);
        }

        public void SetMobileTitleItemModeText(string textKey)
        {
            // A null key is stored as empty, which ChangeLanguage then skips. The text here is
            // still set from the key at once, even for an empty key.
            mobileTitleItemModeKey = textKey ?? string.Empty;
            if (mobileTitleItemModeText != null && LanguageManager.Instance != null)
            {
                mobileTitleItemModeText.text = LanguageManager.Instance.GetTextValue(mobileTitleItemModeKey);
            }
        }

        private void SetActiveAt(GameObject[] objects, int index, bool value)
        {
            // A negative or out-of-range index is ignored, so a miswired event does nothing
            // instead of throwing.
            if (objects != null && index >= 0 && index < objects.Length)
            {
                SetGameObjectActive(objects[index], value);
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
