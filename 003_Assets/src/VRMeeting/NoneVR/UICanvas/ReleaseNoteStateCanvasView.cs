/*
 * Fills a release-note panel. SetReleaseNote loads the note text through ReleaseNoteUtils and
 * shows it, and OnLanguageChange relocalizes the confirm button and then refits it for Russian.
 */
using UnityEngine;
using TMPro;
using SmartLocalization;

namespace VRMeeting.NoneVR.UICanvas
{
    public class ReleaseNoteStateCanvasView : VRMeeting.Menu.MenuView
    {
        [SerializeField] private TextMeshProUGUI titleText;
        [SerializeField] private TextMeshProUGUI versionText;
        [SerializeField] private TextMeshProUGUI releaseNoteText;
        [SerializeField] private TextMeshProUGUI confirmBtnText;
        [SerializeField] private RectTransform confirmButtonRect;

        public void OnLanguageChange()
        {
            confirmBtnText.text = LanguageManager.Instance.GetTextValue("STRING_Viewer_MessageMenu_Btn_Confirm");

            // Runs after the label text is set, so the fit uses the new string.
            UpdateLayoutBySpecialLanguage();
        }

        public void SetReleaseNote()
        {
            var releaseNoteString = string.Empty;
            ReleaseNoteUtils.LoadNoteFile(out releaseNoteString, true);
            releaseNoteText.text = releaseNoteString;
        }

        private void UpdateLayoutBySpecialLanguage()
        {
            if (LanguageManager.Instance == null)
            {
                return;
            }
            var currentLanguage = LanguageManager.Instance.CurrentlyLoadedCulture;
            // Only the ru-RU culture triggers the refit, and only when both the label and the
            // button rect are assigned; other languages keep the rect's authored size.
            var shouldSpecialOffsetX = confirmBtnText != null && confirmButtonRect != null && currentLanguage.languageCode == "ru-RU";
            if (shouldSpecialOffsetX)
            {
                UGuiTextUtil.UpdateRectToFitText(confirmButtonRect, confirmBtnText, 40f);
            }
        }
    }
}
