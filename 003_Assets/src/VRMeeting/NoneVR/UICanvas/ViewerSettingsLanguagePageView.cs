using SmartLocalization;
using TMPro;
using UnityEngine;

namespace VRMeeting.NoneVR.UICanvas
{
    // Language page of the viewer settings: one item a language, the selected one marked.
    public class ViewerSettingsLanguagePageView : VRMeeting.Menu.MenuView
    {
        [SerializeField] private TextMeshProUGUI appLanguageTitle;
        [SerializeField] private GameObject[] languageSelectedMarks = new GameObject[0];

        /// <summary>
        /// Stays -1 until OnSelectLanguage first runs.
        /// </summary>
        public int SelectedIndex { get; private set; } = -1;

        public void OnLanguageChange()
        {
            if (appLanguageTitle != null)
            {
                appLanguageTitle.SetText(LanguageManager.Instance.GetTextValue("STRING_SettingsMenu_Language_AppLanguage"));
            }
        }

        public void OnSelectLanguage(int index)
        {
            SelectedIndex = index;
            // Only the mark at index is shown; an index outside the array hides every mark but is
            // still stored.
            for (int i = 0; i < languageSelectedMarks.Length; i++)
            {
                if (languageSelectedMarks[i] != null)
                {
                    languageSelectedMarks[i].SetActive(i == index);
                }
            }
        }
    }
}
