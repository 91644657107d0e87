/*
 * Shows a bulletin board message with a caller-supplied title and body and a localized confirm
 * button. On a language change the button label is refreshed first and then, only for the ru-RU
 * culture, the button's rect is resized to fit its new text.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Menu;


namespace VRMeeting.NoneVR.UICanvas
{
    public class BulletinBoardCavnasView : MenuView
    {
        [SerializeField]
        private TextMeshProUGUI titleText;
        [SerializeField]
        private TextMeshProUGUI infoText;
        [SerializeField]
        private TextMeshProUGUI confirmBtnText;
        [SerializeField] 
        private RectTransform confirmButtonRect;

        public void OnLanguageChange()
        {
            // The text must be set before the layout update, because the ru-RU resize measures the
            // confirm label's current text.
            SetText(confirmBtnText, SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Viewer_MessageMenu_Btn_Confirm"));
            UpdateLayoutBySpecialLanguage();
        }

        public void SetTitle(string value)
        {
            SetText(titleText, value);
        }

        public void SetInfo(string value)
        {
            SetText(infoText, value);
        }

        private void UpdateLayoutBySpecialLanguage()
        {
            if (SmartLocalization.LanguageManager.Instance == null)
            {
                return;
            }
            var currentlyLoadedCulture = SmartLocalization.LanguageManager.Instance.CurrentlyLoadedCulture;


            if (confirmBtnText != null
                && confirmButtonRect != null
                && currentlyLoadedCulture.languageCode == "ru-RU")
            {
                UGuiTextUtil.UpdateRectToFitText(confirmButtonRect, confirmBtnText, 40f);
            }
        }

        /// <summary>
        /// Skips unassigned labels, so SetTitle and SetInfo do nothing for a missing label instead
        /// of throwing.
        /// </summary>
        private void SetText(TextMeshProUGUI textPro, string value)
        {
            if (textPro != null)
            {
                textPro.SetText(value);
            }
        }
    }
}
