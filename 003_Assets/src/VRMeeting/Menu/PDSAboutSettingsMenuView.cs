/*
 * Updates the About section of the settings menu. ChangeLanguage pulls four localized strings from
 * the LanguageManager singleton and writes each one, wrapped in underline rich-text tags, into its
 * label. EnableDeviceSpecificSettings switches on the objects tied to a given headset type. Both
 * methods only add or replace state: nothing here hides objects or restores earlier labels, so the
 * caller decides when each one runs.
 */
using CommonComponent;
using SmartLocalization;
using TMPro;
using UnityEngine;

namespace VRMeeting.Menu
{
    public class PDSAboutSettingsMenuView : MenuView
    {
        private const string thirdPartyLocalizationKey = "STRING_SettingsMenu_Help_Feedback_ThirdParty";
        private const string privacyPolicyLocalizationKey = "STRING_SettingsMenu_Help_Feedback_PrivacyPolicy";
        private const string termsUseViverseLocalizationKey = "STRING_Btn_TermsOfUse_Viverse";
        private const string regulatoryInfoLocalizationKey = "STRING_Btn_RegulatoryInfo";
        [SerializeField] private TextMeshProUGUI thirdPartyText;
        [SerializeField] private TextMeshProUGUI privacyPolicyText;
        [SerializeField] private TextMeshProUGUI termsUseViverseText;
        [SerializeField] private TextMeshProUGUI regulatoryInfoText;
        [SerializeField] private GameObject[] deviceSpecificSettingsVIVEPro;
        [SerializeField] private GameObject[] deviceSpecificSettingsVIVEPro2;
        [SerializeField] private GameObject[] deviceSpecificSettingsSUE;
        [SerializeField] private GameObject[] deviceSpecificSettingsHUE;
        [SerializeField] private GameObject[] deviceSpecificSettingsEyra;

        /// <summary>
        /// Every label is refreshed the same way. The key is looked up, and if the lookup yields
        /// null or an empty string the label keeps its current text; otherwise the label is set to
        /// the value wrapped in u underline tags, so a value of Privacy Policy is shown underlined.
        /// A label left unassigned in the inspector is skipped, but the lookup is still made for
        /// it.
        /// </summary>
        public void ChangeLanguage()
        {
            var combinedText = LanguageManager.Instance.GetTextValue(thirdPartyLocalizationKey);
            if (thirdPartyText != null)
            {
                thirdPartyText.text = string.IsNullOrEmpty(combinedText) ? thirdPartyText.text : "<u>" + combinedText + "</u>";
            }
            combinedText = LanguageManager.Instance.GetTextValue(privacyPolicyLocalizationKey);
            if (privacyPolicyText != null)
            {
                privacyPolicyText.text = string.IsNullOrEmpty(combinedText)
                    ? privacyPolicyText.text
                    : "<u>" + combinedText + "</u>";
            }
            combinedText = LanguageManager.Instance.GetTextValue(termsUseViverseLocalizationKey);
            if (termsUseViverseText != null)
            {
                termsUseViverseText.text = string.IsNullOrEmpty(combinedText) ? termsUseViverseText.text : "<u>" + combinedText + "</u>";
            }
            combinedText = LanguageManager.Instance.GetTextValue(regulatoryInfoLocalizationKey);
            if (regulatoryInfoText != null)
            {
                regulatoryInfoText.text = string.IsNullOrEmpty(combinedText) ? regulatoryInfoText.text : "<u>" + combinedText + "</u>";
            }
        }

        /// <summary>
        /// Activates every object in the array that matches the headset, with Sunrise and Sunrise15
        /// sharing one array. Objects are only switched on, never off, so a second call for another
        /// headset adds to what is already shown. A null array is skipped, but each element is
        /// dereferenced without a check, so the arrays must not hold empty slots. Eyra, PureMacOS
        /// and any headset without a case change nothing.
        /// </summary>
        public void EnableDeviceSpecificSettings(VRHeadSetDevice headsetDevice)
        {
            switch (headsetDevice)
            {
                case VRHeadSetDevice.VivePro:
                    if (deviceSpecificSettingsVIVEPro != null)
                    {
                        for (int index = 0; index < deviceSpecificSettingsVIVEPro.Length; ++index)
                        {
                            deviceSpecificSettingsVIVEPro[index].SetActive(true);
                        }
                    }

                    break;
                case VRHeadSetDevice.VivePro2:
                    if (deviceSpecificSettingsVIVEPro2 != null)
                    {
                        for (int index = 0; index < deviceSpecificSettingsVIVEPro2.Length; ++index)
                        {
                            deviceSpecificSettingsVIVEPro2[index].SetActive(true);
                        }
                    }

                    break;
                case VRHeadSetDevice.Sunrise:
                case VRHeadSetDevice.Sunrise15:
                    if (deviceSpecificSettingsSUE != null)
                    {
                        for (int index = 0; index < deviceSpecificSettingsSUE.Length; ++index)
                        {
                            deviceSpecificSettingsSUE[index].SetActive(true);
                        }
                    }

                    break;
                case VRHeadSetDevice.Hubble:
                    if (deviceSpecificSettingsHUE != null)
                    {
                        for (int index = 0; index < deviceSpecificSettingsHUE.Length; ++index)
                        {
                            deviceSpecificSettingsHUE[index].SetActive(true);
                        }
                    }

                    break;
                case VRHeadSetDevice.Eyra:
                    break;
                case VRHeadSetDevice.PureMacOS:
                    break;
            }
        }
    }
}
