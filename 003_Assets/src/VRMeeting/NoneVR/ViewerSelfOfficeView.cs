/*
 * Sets the screen title from the localization table when the language changes, skipping the text
 * if it is unassigned.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Menu;

namespace VRMeeting.NoneVR {
    public class ViewerSelfOfficeView : MenuView {
        [SerializeField]
        private TextMeshProUGUI titleText;

        public void OnLanguageChange() { 
            SetText(titleText, SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Tutorial_SurvivalGuide_PersonalOffice_Intro_Title"));
        }

        private void SetText(TextMeshProUGUI textPro, string value) {
            if (null != textPro) textPro.SetText(value);
        }
    }
}
