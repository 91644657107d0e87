using SmartLocalization;
using TMPro;
using UnityEngine;

namespace VRMeeting.NoneVR.UICanvas
{
    // Help page of the viewer settings.
    public class ViewerSettingsHelpPageView : VRMeeting.Menu.MenuView
    {
        [SerializeField] private TextMeshProUGUI helpTitle;

        /// <summary>
        /// Rereads the title text for the current language; does nothing when no title is wired.
        /// </summary>
        public void OnLanguageChange()
        {
            if (helpTitle != null)
            {
                helpTitle.SetText(LanguageManager.Instance.GetTextValue("STRING_SettingsMenu_Tab_HelpFeedback"));
            }
        }
    }
}
