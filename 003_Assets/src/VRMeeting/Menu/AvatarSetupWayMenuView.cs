using SmartLocalization;
using TMPro;
using UnityEngine;

namespace VRMeeting.Menu
{
    /// <summary>
    /// Avatar setup way menu view: choose an avatar from the presets or create one with the app.
    /// </summary>
    public class AvatarSetupWayMenuView : MenuView
    {
        [SerializeField] private TextMeshProUGUI titleText = null;
        [SerializeField] private TextMeshProUGUI presetAvatarText = null;
        [SerializeField] private TextMeshProUGUI customAvatarText = null;

        /// <summary>
        /// Each text is set on its own; a missing reference skips only that one.
        /// </summary>
        public void ChangeLanguage()
        {
            if (titleText != null)
                titleText.text = LanguageManager.Instance.GetTextValue("STRING_AvatarSetupWay_Title");
            if (presetAvatarText != null)
                presetAvatarText.text = LanguageManager.Instance.GetTextValue("STRING_AvatarSetupWay_PresetAvatar");
            if (customAvatarText != null)
                customAvatarText.text = LanguageManager.Instance.GetTextValue("STRING_AvatarSetupWay_CustomAvatar");
        }
    }
}
