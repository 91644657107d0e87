/*
 * Menu view whose language-change hook is empty. Its helper writes a localized string into a text
 * component and returns early when the language manager or the component is null.
 */
using UnityEngine;
using SmartLocalization;
using TMPro;

namespace VRMeeting.NoneVR.UICanvas
{
    public class SettingStateCanvasView : VRMeeting.Menu.MenuView
    {
        public void ChangeLanguage()
        {

        }

        private void UpdateTextByLocalization(TextMeshProUGUI textPro, string localizationKey)
        {
            if (LanguageManager.Instance == null || textPro == null)
            {
                return;
            }

            textPro.text = LanguageManager.Instance.GetTextValue(localizationKey);
        }
    }
}
