/*
 * Holds a localization helper that writes the language manager's text for a key into a label, and
 * skips the write when the manager or the label is missing.
 */
using UnityEngine;
using TMPro;
using VRMeeting.Menu;

namespace VRMeeting.NoneVR.UICanvas
{
    public class AvatarSelectionStateCanvasView : MenuView
    {

        public void ChangeLanguage()
        {
        }

        private void UpdateTextByLocalization(TextMeshProUGUI textPro, string localizationKey)
        {
            if (SmartLocalization.LanguageManager.Instance == null || textPro == null)
            {
                return;
            }

            textPro.text = SmartLocalization.LanguageManager.Instance.GetTextValue(localizationKey);
        }
    }
}
