using TMPro;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;
using VRMeeting.Menu;

namespace VRMeeting.NoneVR.UICanvas
{
    /// <summary>
    /// Language picker view. The headset uses per-language hover and selected marks, while phone
    /// and PC use a drop-down.
    /// </summary>
    public class LanguageSelectionStateCanvasView : MenuView
    {
        [SerializeField]
        private TextMeshProUGUI titleTextUGUI = null;

        // Headset: one item a language, with a hover and a selected mark.
        [SerializeField]
        private GameObject[] languageHoverMarks = new GameObject[0];
        [SerializeField]
        private GameObject[] languageSelectedMarks = new GameObject[0];

        // Phone and PC: a drop-down list.
        [SerializeField]
        private TMP_Dropdown languageDropdown = null;

        /// <summary>
        /// Holds the choice for the mark layout. When a drop-down is assigned, GetSelectItem reads
        /// the drop-down instead.
        /// </summary>
        private int selectedIndex = 0;

        public string LanguageSelectionTitleKey { get; set; } = "";

        public void OnLanguageChange()
        {
            // An empty title key leaves the title text unchanged.
            if (titleTextUGUI != null && !string.IsNullOrEmpty(LanguageSelectionTitleKey))
            {
                titleTextUGUI.text = LanguageManager.Instance.GetTextValue(LanguageSelectionTitleKey);
            }
        }

        public void OnUserHover(int languageIndex)
        {
            SetMarkActive(languageHoverMarks, languageIndex, true);
        }

        public void OnUserExit(int languageIndex)
        {
            SetMarkActive(languageHoverMarks, languageIndex, false);
        }

        public void OnSelectLanguage(int languageIndex)
        {
            selectedIndex = languageIndex;
            // At most one selected mark stays on. An index outside the range turns all of them
            // off, but it is still stored.
            for (int i = 0; i < languageSelectedMarks.Length; i++)
            {
                SetMarkActive(languageSelectedMarks, i, i == languageIndex);
            }
        }

        public void SetDropDownValue(int value)
        {
            selectedIndex = value;
            if (languageDropdown != null)
            {
                // This sets the value without firing the drop-down's change callbacks, so a
                // programmatic set does not look like a user choice.
                languageDropdown.SetValueWithoutNotify(value);
            }
        }

        public int GetSelectItem()
        {
            if (languageDropdown != null)
            {
                return languageDropdown.value;
            }
            return selectedIndex;
        }

        private void SetMarkActive(GameObject[] marks, int index, bool value)
        {
            // Out-of-range indices and missing marks are ignored rather than throwing.
            if (marks == null || index < 0 || index >= marks.Length || marks[index] == null)
            {
                return;
            }
            if (marks[index].activeSelf != value)
            {
                marks[index].SetActive(value);
            }
        }
    }
}
