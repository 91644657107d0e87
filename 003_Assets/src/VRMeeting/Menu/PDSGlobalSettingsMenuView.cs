/*
 * Fills a settings menu's title and tab labels from localized strings and shows a version label.
 * It also switches optional buttons and groups of settings objects on or off. Its state is the set
 * of serialized references assigned in the inspector, and a reference field left unassigned makes
 * the matching step a no-op. Labels only change when ChangeLanguage is called, so a caller must
 * call it again after each language switch. EnableDeviceGeneralTabSettings reads
 * VRSystem.instance.IsNonVRMode to choose between the VR group and the viewer group.
 */
using TMPro;
using UnityEngine;
using SmartLocalization;
using CommonComponent;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.Menu
{
    /// <summary>
    /// Menu view holding references to the settings menu's labels and toggleable objects; it
    /// exposes setters only and keeps no other state.
    /// </summary>
    public class PDSGlobalSettingsMenuView : MenuView
    {
        #region Variables

        // Localization key
        private const string titleGlobalSettingsLocalizationKey = "STRING_SettingsMenu_Title";
        /// <summary>
        /// Keys looked up in LanguageManager by ChangeLanguage, one for each tab label below.
        /// </summary>
        private const string tabPrivacySettingsLocalizationKey = "STRING_SettingsMenu_Tab_Privacy";
        private const string tabInputSettingsLocalizationKey = "STRING_SettingsMenu_Tab_Inputs";
        private const string tabGeneralSettingsLocalizationKey = "STRING_SettingsMenu_Tab_General";
        private const string tabLanguageSettingsLocalizationKey = "STRING_SettingsMenu_Tab_Language";
        private const string tabAudioSettingsLocalizationKey = "STRING_SettingsMenu_Tab_Audio";
        private const string tabHelpSettingsLocalizationKey = "STRING_SettingsMenu_Tab_HelpFeedback";
        private const string tabAboutSettingsLocalizationKey = "STRING_SettingsMenu_Tab_About";
        private const string deviceSettingsLocalizationKey = "STRING_SettingsMenu_Btn_DeviceSettings";

        // Tabs
        [SerializeField]
        private TextMeshProUGUI titleGlobalSettingsText = null;
        [SerializeField]
        private TextMeshProUGUI tabPrivacySettingsText = null;
        [SerializeField]
        private TextMeshProUGUI tabInputSettingsText = null;
        [SerializeField]
        private TextMeshProUGUI tabGeneralSettingsText = null;
        [SerializeField]
        private TextMeshProUGUI tabLanguageSettingsText = null;
        [SerializeField]
        private TextMeshProUGUI tabAudioSettingsText = null;
        [SerializeField]
        private TextMeshProUGUI tabHelpSettingsText = null;
        [SerializeField]
        private TextMeshProUGUI tabAboutSettingsText = null;
        [SerializeField]
        private TextMeshProUGUI deviceSettingsText = null;

        /// <summary>
        /// Whole button object, switched on or off as a unit; its label is deviceSettingsText.
        /// </summary>
        [SerializeField]
        private GameObject deviceSettingsButton = null;

        // Version
        [SerializeField]
        private TextMeshProUGUI versionText = null;

        [SerializeField]
        private GameObject versionWarningButton = null;

        [SerializeField]
        private Transform versionCheckDialogSpawnPosition = null;

        [SerializeField]
        private GameObject closeButton = null;

        [SerializeField]
        private GameObject mobileCloseButton = null;

        [SerializeField]
        private GameObject chinaICPLicenseTextObject = null;

        [SerializeField]
        private TextMeshProUGUI chinaICPLicenseText = null;

        /// <summary>
        /// Objects activated by EnableDeviceGeneralTabSettings when not in non-VR mode.
        /// </summary>
        [SerializeField]
        private GameObject[] deviceGeneralTabSettingsVR = null;

        /// <summary>
        /// Objects activated by EnableDeviceGeneralTabSettings in non-VR mode.
        /// </summary>
        [SerializeField]
        private GameObject[] deviceGeneralTabSettingsViewer = null;

        /// <summary>
        /// Objects deactivated by DisableTabSettingsForMobileViewer.
        /// </summary>
        [SerializeField]
        private GameObject[] disableTabSettingsViewerMobile = null;

        #endregion

        #region Public Functions

        /// <summary>
        /// Each key is looked up even when its label field is unassigned. A label is replaced only
        /// when the lookup returns a non-empty string. Otherwise the text already on the label
        /// stays, such as the inspector default or the last language's value.
        /// </summary>
        public void ChangeLanguage()
        {
            string temp = LanguageManager.Instance.GetTextValue(titleGlobalSettingsLocalizationKey);
            if (titleGlobalSettingsText != null)
            {
                // An empty or null lookup result keeps the current text, so a missing translation
                // never blanks the title.
                titleGlobalSettingsText.text = !string.IsNullOrEmpty(temp) ? temp : titleGlobalSettingsText.text;
            }

            temp = LanguageManager.Instance.GetTextValue(tabPrivacySettingsLocalizationKey);
            if (tabPrivacySettingsText != null)
            {
                tabPrivacySettingsText.text = !string.IsNullOrEmpty(temp) ? temp : tabPrivacySettingsText.text;
            }

            temp = LanguageManager.Instance.GetTextValue(tabInputSettingsLocalizationKey);
            if (tabInputSettingsText != null)
            {
                tabInputSettingsText.text = !string.IsNullOrEmpty(temp) ? temp : tabInputSettingsText.text;
            }

            temp = LanguageManager.Instance.GetTextValue(tabGeneralSettingsLocalizationKey);
            if (tabGeneralSettingsText != null)
            {
                tabGeneralSettingsText.text = !string.IsNullOrEmpty(temp) ? temp : tabGeneralSettingsText.text;
            }

            temp = LanguageManager.Instance.GetTextValue(tabLanguageSettingsLocalizationKey);
            if (tabLanguageSettingsText != null)
            {
                tabLanguageSettingsText.text = !string.IsNullOrEmpty(temp) ? temp : tabLanguageSettingsText.text;
            }

            temp = LanguageManager.Instance.GetTextValue(tabAudioSettingsLocalizationKey);
            if (tabAudioSettingsText != null)
            {
                tabAudioSettingsText.text = !string.IsNullOrEmpty(temp) ? temp : tabAudioSettingsText.text;
            }

            temp = LanguageManager.Instance.GetTextValue(tabHelpSettingsLocalizationKey);
            if (tabHelpSettingsText != null)
            {
                tabHelpSettingsText.text = !string.IsNullOrEmpty(temp) ? temp : tabHelpSettingsText.text;
            }

            temp = LanguageManager.Instance.GetTextValue(tabAboutSettingsLocalizationKey);
            if (tabAboutSettingsText != null)
            {
                tabAboutSettingsText.text = !string.IsNullOrEmpty(temp) ? temp : tabAboutSettingsText.text;
            }

            temp = LanguageManager.Instance.GetTextValue(deviceSettingsLocalizationKey);
            if (deviceSettingsText != null)
            {
                deviceSettingsText.text = !string.IsNullOrEmpty(temp) ? temp : deviceSettingsText.text;
            }

            // Written on every call with the same fixed underlined string, whatever the current
            // language.
            if (chinaICPLicenseText != null)
            {
                chinaICPLicenseText.text = "<u>京ICP备00000000号-0A</u>";
            }
        }

        /// <summary>
        /// Builds the label as the localized prefix, a space, then versionNumber. With
        /// versionNumber "1.2" the label becomes prefix + " 1.2". Unlike ChangeLanguage there is no
        /// fallback, so an empty prefix leaves a label that starts with a space.
        /// </summary>
        public void SetVersion(string versionNumber)
        {
            if (versionText != null)
            {
                versionText.text = LanguageManager.Instance.GetTextValue("STRING_Viewer_SettingMenu_Version") + " " + versionNumber;
            }
        }

        /// <summary>
        /// Shows or hides the warning button object; whether it can be pressed is set separately by
        /// SetVersionWarningButtonInteractable.
        /// </summary>
        public void DisplayVersionWarningButton(bool display)
        {
            if (versionWarningButton != null)
            {
                versionWarningButton.SetActive(display);
            }
        }

        /// <summary>
        /// Sets the InteractButton's enabled state and its collider state to the same value, so
        /// both flags change together. If the object has no InteractButton component, nothing
        /// changes.
        /// </summary>
        public void SetVersionWarningButtonInteractable(bool value)
        {
            if (versionWarningButton != null)
            {
                InteractButton btn = versionWarningButton.GetComponent<InteractButton>();
                if (btn != null)
                {
                    btn.SetBtnEnable(value);
                    btn.SetColliderEnable(value);
                }
            }
        }

        /// <summary>
        /// Returns the assigned transform or null. Through Unity's overloaded null check, a
        /// destroyed transform also yields null here.
        /// </summary>
        public Transform GetVersionCheckDialogSpawnPosition()
        {
            if (versionCheckDialogSpawnPosition != null)
            {
                return versionCheckDialogSpawnPosition;
            }
            return null;
        }

        public void DisplayDeviceSettingsButton(bool display)
        {
            if (deviceSettingsButton != null)
            {
                deviceSettingsButton.SetActive(display);
            }
        }

        /// <summary>
        /// Only activates objects and never deactivates the other group. A later change of mode
        /// leaves the first group active, and calling this again is harmless.
        /// </summary>
        public void EnableDeviceGeneralTabSettings()
        {
            // Logs the mode before branching, so the log shows which group was chosen.
            Debug.Log(string.Format("[PDSGlobalSettingsMenuView][EnableDeviceGeneralTabSettings] IsNonVRMode: {0}", VRSystem.instance.IsNonVRMode));
            if (VRSystem.instance.IsNonVRMode)
            {
                if (deviceGeneralTabSettingsViewer != null)
                {
                    for (int i = 0; i < deviceGeneralTabSettingsViewer.Length; i++)
                    {
                        deviceGeneralTabSettingsViewer[i].SetActive(true);
                    }
                }
            }
            else
            {
                if (deviceGeneralTabSettingsVR != null)
                {
                    for (int i = 0; i < deviceGeneralTabSettingsVR.Length; i++)
                    {
                        deviceGeneralTabSettingsVR[i].SetActive(true);
                    }
                }
            }
        }

        /// <summary>
        /// Only deactivates; no method in this view reactivates these objects.
        /// </summary>
        public void DisableTabSettingsForMobileViewer()
        {
            if (disableTabSettingsViewerMobile != null)
            {
                for (int i = 0; i < disableTabSettingsViewerMobile.Length; i++)
                {
                    disableTabSettingsViewerMobile[i].SetActive(false);
                }
            }
        }

        /// <summary>
        /// Toggles the standard close button. It is independent of the mobile close button, and
        /// nothing here keeps the two exclusive.
        /// </summary>
        public void EnableCloseButton(bool enable)
        {
            if (closeButton != null)
            {
                closeButton.SetActive(enable);
            }
        }

        /// <summary>
        /// Toggles the mobile close button, on its own and separately from the standard close
        /// button.
        /// </summary>
        public void EnableMobileCloseButton(bool enable)
        {
            if (mobileCloseButton != null)
            {
                mobileCloseButton.SetActive(enable);
            }
        }

        /// <summary>
        /// Toggles the container object; the label text inside it is set by ChangeLanguage.
        /// </summary>
        public void EnableChinaICPLicenseText(bool enable)
        {
            if (chinaICPLicenseTextObject != null)
            {
                chinaICPLicenseTextObject.SetActive(enable);
            }
        }

        #endregion
    }
}
