/*
 * Drives the viewer settings panel: five tab buttons, each paired with a page, plus localized tab
 * and title labels, a version label, a version warning button and a shared confirm/cancel dialog.
 * SetTargetTabVisible decides which tabs exist at all, while SetTargetPage picks the one page
 * shown and marks its tab as the selected one. The dialog setters take localization keys and look
 * up the display text themselves, and OnLanguageChange refreshes the fixed labels. All helpers
 * skip unassigned fields.
 */
using SmartLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace VRMeeting.NoneVR.UICanvas
{
    public class ViewerSettingsPanelView : VRMeeting.Menu.MenuView
    {
        /// <summary>
        /// Pages and tab buttons are matched by ViewerSettingCategory: Privacy, General, Language,
        /// Audio and Help each map to one page and one button.
        /// </summary>
        [SerializeField] private GameObject privacyPage;
        [SerializeField] private GameObject generalPage;
        [SerializeField] private GameObject languagePage;
        [SerializeField] private GameObject audioPage;
        [SerializeField] private GameObject helpPage;
        [SerializeField] private Button privacyTabButton;
        [SerializeField] private Button generalTabButton;
        [SerializeField] private Button languageTabButton;
        [SerializeField] private Button audioTabButton;
        [SerializeField] private Button helpTabButton;
        [SerializeField] private TextMeshProUGUI settingsPanelTitle;
        [SerializeField] private TextMeshProUGUI privacyPageText;
        [SerializeField] private TextMeshProUGUI generalPageText;
        [SerializeField] private TextMeshProUGUI languagePageText;
        [SerializeField] private TextMeshProUGUI audioPageText;
        [SerializeField] private TextMeshProUGUI helpPageText;

        /// <summary>
        /// Shared dialog whose texts are filled in through the SetCommonDialog methods below.
        /// </summary>
        [SerializeField] private GameObject commonDialogObject;
        [SerializeField] private TextMeshProUGUI commonDialogTitle;
        [SerializeField] private TextMeshProUGUI commonDialogMessage;
        [SerializeField] private TextMeshProUGUI commonConfirmButtonText;
        [SerializeField] private TextMeshProUGUI commonCancelButtonText;
        [SerializeField] private TextMeshProUGUI versionInfoText;
        [SerializeField] private GameObject versionWarningButton;

        /// <summary>
        /// Only the panel's fixed labels are refreshed here; the common dialog texts are looked up
        /// when their setters run and are not updated on a language change.
        /// </summary>
        public void OnLanguageChange()
        {
            SetText(settingsPanelTitle, LanguageManager.Instance.GetTextValue("STRING_SettingsMenu_Title_GlobalSettings"));
            SetText(privacyPageText, LanguageManager.Instance.GetTextValue("STRING_SettingsMenu_Tab_Privacy"));
            SetText(generalPageText, LanguageManager.Instance.GetTextValue("STRING_SettingsMenu_Tab_General"));
            SetText(languagePageText, LanguageManager.Instance.GetTextValue("STRING_SettingsMenu_Tab_Language"));
            SetText(audioPageText, LanguageManager.Instance.GetTextValue("STRING_SettingsMenu_Tab_Audio"));
            SetText(helpPageText, LanguageManager.Instance.GetTextValue("STRING_SettingsMenu_Tab_HelpFeedback"));
            // The version label is the localized prefix, a space, then Version.GetFullVersion().
            var versionString = LanguageManager.Instance.GetTextValue("STRING_Viewer_SettingMenu_Version") + " " + Version.GetFullVersion();
            SetText(versionInfoText, versionString);
        }

        /// <summary>
        /// Shows or hides a whole tab button; a category without a case changes nothing. This does
        /// not change which page is open, so hiding the current tab leaves its page visible.
        /// </summary>
        public void SetTargetTabVisible(ViewerSettingCategory category, bool value)
        {
            switch (category)
            {
                case ViewerSettingCategory.Privacy:
                    SetButtonActive(privacyTabButton, value);
                    break;
                case ViewerSettingCategory.General:
                    SetButtonActive(generalTabButton, value);
                    break;
                case ViewerSettingCategory.Language:
                    SetButtonActive(languageTabButton, value);
                    break;
                case ViewerSettingCategory.Audio:
                    SetButtonActive(audioTabButton, value);
                    break;
                case ViewerSettingCategory.Help:
                    SetButtonActive(helpTabButton, value);
                    break;
            }
        }

        /// <summary>
        /// Activates only the chosen category's page and makes every tab clickable except the
        /// chosen one, so the open tab cannot be pressed again. A category with no matching case
        /// hides every page and leaves all five tabs clickable.
        /// </summary>
        public void SetTargetPage(ViewerSettingCategory category)
        {
            SetGameObjectActive(privacyPage, category == ViewerSettingCategory.Privacy);
            SetGameObjectActive(generalPage, category == ViewerSettingCategory.General);
            SetGameObjectActive(languagePage, category == ViewerSettingCategory.Language);
            SetGameObjectActive(audioPage, category == ViewerSettingCategory.Audio);
            SetGameObjectActive(helpPage, category == ViewerSettingCategory.Help);

            SetButtonInteractable(privacyTabButton, category != ViewerSettingCategory.Privacy);
            SetButtonInteractable(generalTabButton, category != ViewerSettingCategory.General);
            SetButtonInteractable(languageTabButton, category != ViewerSettingCategory.Language);
            SetButtonInteractable(audioTabButton, category != ViewerSettingCategory.Audio);
            SetButtonInteractable(helpTabButton, category != ViewerSettingCategory.Help);
        }

        private void SetButtonInteractable(Button targetButton, bool value)
        {
            if (targetButton != null)
            {
                targetButton.interactable = value;
            }
        }

        /// <summary>
        /// The argument is a localization key, not display text; the same holds for the message and
        /// button setters below.
        /// </summary>
        public void SetCommonDialogTitleText(string value)
        {
            SetText(commonDialogTitle, LanguageManager.Instance.GetTextValue(value));
        }

        public void SetCommonDialogMessageText(string value)
        {
            SetText(commonDialogMessage, LanguageManager.Instance.GetTextValue(value));
        }

        public void SetCommonDialogConfirmButtonText(string value)
        {
            SetText(commonConfirmButtonText, LanguageManager.Instance.GetTextValue(value));
        }

        public void SetCommonDialogCancelButtonText(string value)
        {
            SetText(commonCancelButtonText, LanguageManager.Instance.GetTextValue(value));
        }

        public void SetCommonDialogVisible(bool value)
        {
            SetGameObjectActive(commonDialogObject, value);
        }

        /// <summary>
        /// Returns false when the dialog is unassigned instead of failing.
        /// </summary>
        public bool IsCommonDialogVisible()
        {
            return commonDialogObject != null && commonDialogObject.activeSelf;
        }

        public void SetVersionButtonVisible(bool value)
        {
            SetGameObjectActive(versionWarningButton, value);
        }

        private void SetText(TextMeshProUGUI textPro, string value)
        {
            if (textPro != null)
            {
                textPro.SetText(value);
            }
        }

        /// <summary>
        /// Calls SetActive only when the state differs; null objects are ignored.
        /// </summary>
        private void SetGameObjectActive(GameObject obj, bool value)
        {
            if (obj != null)
            {
                if (obj.activeSelf != value)
                {
                    obj.SetActive(value);
                }
            }
        }

        /// <summary>
        /// Activates or deactivates the button's whole GameObject, unlike SetButtonInteractable,
        /// which keeps the button visible and only blocks clicks.
        /// </summary>
        private void SetButtonActive(Button obj, bool value)
        {
            if (obj != null)
            {
                if (obj.gameObject.activeSelf != value)
                {
                    obj.gameObject.SetActive(value);
                }
            }
        }
    }
}
