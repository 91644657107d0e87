/*
 * Drives the language and live-caption settings menu by holding serialized references to labels,
 * checkbox images, buttons, scroll controls and arrays of grouped objects, and exposing methods
 * that callers use to relabel, show, hide or toggle them. ChangeLanguage looks up each label's
 * string in LanguageManager by a fixed key and keeps the current text whenever the lookup gives
 * nothing. The group methods turn whole arrays of objects on or off according to VR mode, headset
 * type or a flag passed in. Several controls are drawn as pairs of objects, such as
 * checked/unchecked images, toggle on/off buttons, and button/dropdown, and the setters keep each
 * pair opposite. The only state is the serialized fields and the languageButtons list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Menu.InteractionMenu;
using SmartLocalization;
using CommonComponent;

namespace VRMeeting.Menu
{
    /// <summary>
    /// A MenuView that only changes what is shown; callers decide the values and pass them in.
    /// </summary>
    public class PDSLanguageSettingsMenuView : MenuView
    {
        /// <summary>
        /// LanguageManager keys read by ChangeLanguage, each paired with the label field of similar
        /// name below.
        /// </summary>
        const string appLanguageLocalizationKey = "STRING_SettingsMenu_Language_AppLanguage";
        const string uiLanguageLocalizationKey = "STRING_SettingsMenu_Language_UILanguage";
        const string speechToTextLanguageLocalizationKey = "STRING_SettingsMenu_Language_SpeechToTextLanguage";
        const string speechToTextDetailLanguageLocalizationKey = "STRING_SettingsMenu_Language_SpeechToTextLanguage_Detail";
        const string keyboardLanguageLocalizationKey = "STRING_SettingsMenu_Language_KeyboardLanguage";
        const string captionTitleLocalizationKey = "STRING_SettingsMenu_Language_Caption_Title";
        const string liveCaptionsLocalizationKey = "STRING_SettingsMenu_Language_LiveCaptions";
        const string liveCaptionsDetailLocalizationKey = "STRING_SettingsMenu_Language_LiveCaptions_Detail";
        const string captionModeLocalizationKey = "STRING_SettingsMenu_Language_Caption_Mode";
        const string captionFontSizeLocalizationKey = "STRING_SettingsMenu_Language_Caption_FontSize";
        const string captionFontSizeDemoTextLocalizationKey = "STRING_SettingsMenu_Language_CaptionFontSize_DemoText";
        const string captionTranslationLocalizationKey = "STRING_SettingsMenu_Language_CaptionLanguage";
        const string captionTranslationDetailLocalizationKey = "STRING_SettingsMenu_Language_CaptionLanguage_Detail";
        const string captionCardPositionLocalizationKey = "STRING_SettingsMenu_Language_Caption_Card_Position";
        const string captionCardPositionEditLocalizationKey = "STRING_SettingsMenu_Language_Caption_Card_Position_Edit";
        /// <summary>
        /// Read into speakingLanguageText, which is shown or hidden as a group through
        /// liveCaptionsSpeakingLanguageRoot.
        /// </summary>
        const string speakingLanguageLocalizationKey = "STRING_SettingsMenu_Language_Caption_SpeakingLanguage";
        //the tmp for app language
        [SerializeField] private TextMeshProUGUI appLanguageText;
        //the tmp for ui language
        [SerializeField] private TextMeshProUGUI uiLanguageText;
        //the tmp for speech to text language
        [SerializeField] private TextMeshProUGUI speechToTextLanguageText;
        //the tmp for the detail part of speech to text language
        [SerializeField] private TextMeshProUGUI speechToTextDetailLanguageText;
        /// <summary>
        /// Localized by ChangeLanguage like the labels above, through
        /// keyboardLanguageLocalizationKey.
        /// </summary>
        [SerializeField] private TextMeshProUGUI keyboardLanguageText;
        /// <summary>
        /// Each keyboard option is drawn by two objects, an unchecked and a checked image;
        /// SetKeyboardLanguageZhuyinChecked and SetKeyboardLanguagePinyinChecked show exactly one
        /// of each pair when both are assigned.
        /// </summary>
        [SerializeField] private GameObject ZhuyinCheckboxUnchecked;
        [SerializeField] private GameObject ZhuyinCheckboxChecked;
        [SerializeField] private GameObject PinyinCheckboxUnchecked;
        [SerializeField] private GameObject PinyinCheckboxChecked;
        /// <summary>
        /// Set only through SetLaunguageButtonText with text from the caller; ChangeLanguage never
        /// touches it.
        /// </summary>
        [SerializeField] private TextMeshProUGUI languageButtonText;
        /// <summary>
        /// The button and the dropdown are shown as alternatives by
        /// DisplayDeviceLanguageSettingButton.
        /// </summary>
        [SerializeField] private GameObject uiLanguageButton;
        [SerializeField] private GameObject uiLanguageDropdown;
        [SerializeField] private TextMeshProUGUI captionTitleText;
        [SerializeField] private TextMeshProUGUI liveCaptionsText;
        [SerializeField] private TextMeshProUGUI liveCaptionsDetailText;
        [SerializeField] private TextMeshProUGUI captionModeText;
        [SerializeField] private TextMeshProUGUI captionFontSizeText;
        [SerializeField] private TextMeshProUGUI captionFontSizeDemoText;
        [SerializeField] private TextMeshProUGUI captionTranslationText;
        [SerializeField] private TextMeshProUGUI captionTranslationDetailText;
        [SerializeField] private TextMeshProUGUI captionCardPositionText;
        [SerializeField] private TextMeshProUGUI captionCardPositionEditText;
        [SerializeField] private TextMeshProUGUI speakingLanguageText;
        /// <summary>
        /// Roots that hide whole caption areas at once: ShowCaptionSection, ShowLiveCaptionsOptions
        /// and ShowSpeakingLanguageOption each drive one of them.
        /// </summary>
        [SerializeField] private GameObject captionRoot;
        [SerializeField] private GameObject liveCaptionsRoot;
        /// <summary>
        /// The off and on objects form one toggle, and ToggleLiveCaptions shows one of them. The
        /// InteractButton on the off object and the one on the edit-position object are the ones
        /// EnableLiveCaptionsButton enables or disables.
        /// </summary>
        [SerializeField] private GameObject liveCaptionsToggleOffButton;
        [SerializeField] private GameObject liveCaptionsToggleOnButton;
        [SerializeField] private GameObject liveCaptionsEditPositionButton;
        [SerializeField] private GameObject liveCaptionsSpeakingLanguageRoot;

        // device specific settings
        [SerializeField] private GameObject[] deviceGeneralSettingsVR;
        /// <summary>
        /// Mode groups used by EnableDeviceGeneralSettings; only one of the two is activated per
        /// call, and neither is ever deactivated here.
        /// </summary>
        [SerializeField] private GameObject[] deviceGeneralSettingsViewer;
        /// <summary>
        /// Per-headset groups activated by EnableDeviceSpecificSettings; the SUE array serves both
        /// Sunrise models.
        /// </summary>
        [SerializeField] private GameObject[] deviceSpecificSettingsVIVEPro;
        [SerializeField] private GameObject[] deviceSpecificSettingsVIVEPro2;
        [SerializeField] private GameObject[] deviceSpecificSettingsSUE;
        [SerializeField] private GameObject[] deviceSpecificSettingsHUE;
        [SerializeField] private GameObject[] deviceSpecificSettingsEyra;
        [SerializeField] private GameObject[] deviceSpecificSettingsPurePc;
        [SerializeField] private GameObject[] deviceSpecificSettingsPureAndroid;
        [SerializeField] private GameObject[] deviceSpecificSettingsPureIos;
        [SerializeField] private GameObject[] deviceSpecificSettingsPureMacOS;
        /// <summary>
        /// These two groups are only ever deactivated, by DisableSettingsForVB and
        /// DisableSettingsForVVH respectively.
        /// </summary>
        [SerializeField] private GameObject[] vbDisabledSettings;
        [SerializeField] private GameObject[] vvhDisabledSettings;
        /// <summary>
        /// Switched both on and off by EnableFriendRelatedSettings.
        /// </summary>
        [SerializeField] private GameObject[] friendRelatedSettings;
        /// <summary>
        /// scrollBar is reset by the ResetScrollBarValue coroutine, and scrollRect is moved by
        /// GoToLiveCaptionSection.
        /// </summary>
        [SerializeField] private Scrollbar scrollBar;
        [SerializeField] private ScrollRect scrollRect;


        /// <summary>
        /// Serializable so the list can be filled in the inspector, with one entry pairing a
        /// language code with the button that selects it.
        /// </summary>
        [Serializable]
        public struct LanguageButton
        {
            public string languageCode;
            public InteractTextButton languageButton;
        }

        /// <summary>
        /// Initialized so that the foreach in SetLanguageSelected runs over an empty list, not
        /// null, when nothing is assigned.
        /// </summary>
        public List<LanguageButton> languageButtons= new List<LanguageButton>();

        /// <summary>
        /// Relabels every localized label for the current language. For each key it fetches the
        /// string first and then writes it only if the label is assigned. A null or empty result
        /// keeps the label's existing text, so a label with no translation keeps its last or
        /// inspector text rather than going blank. Call after the active language changes.
        /// </summary>
        public void ChangeLanguage()
        {
            // app language
            var languageString = LanguageManager.Instance.GetTextValue(appLanguageLocalizationKey);
            if (null != appLanguageText)
            {
                // Example: if the lookup returns "" the label keeps its text; if it returns a
                // non-empty string, that string replaces the text.
                appLanguageText.text = (string.IsNullOrEmpty(languageString)) ? appLanguageText.text : languageString;
            }

            // ui language
            languageString = LanguageManager.Instance.GetTextValue(uiLanguageLocalizationKey);
            if (null != uiLanguageText)
            {
                uiLanguageText.text = (string.IsNullOrEmpty(languageString)) ? uiLanguageText.text : languageString;
            }

            // speech to text language
            languageString = LanguageManager.Instance.GetTextValue(speechToTextLanguageLocalizationKey);
            if (null != speechToTextLanguageText)
            {
                speechToTextLanguageText.text = (string.IsNullOrEmpty(languageString)) ? speechToTextLanguageText.text : languageString;
            }

            // speech to text detail language
            languageString = LanguageManager.Instance.GetTextValue(speechToTextDetailLanguageLocalizationKey);
            if (null != speechToTextDetailLanguageText)
            {
                speechToTextDetailLanguageText.text = (string.IsNullOrEmpty(languageString)) ? speechToTextDetailLanguageText.text : languageString;
            }

            // keyboard language
            languageString = LanguageManager.Instance.GetTextValue(keyboardLanguageLocalizationKey);
            if (null != keyboardLanguageText)
            {
                keyboardLanguageText.text = (string.IsNullOrEmpty(languageString)) ? keyboardLanguageText.text : languageString;
            }

            // The caption labels below use the same fetch-then-keep-on-empty rule as the settings
            // labels above.
            languageString = LanguageManager.Instance.GetTextValue(captionTitleLocalizationKey);
            if (null != captionTitleText)
            {
                captionTitleText.text = (string.IsNullOrEmpty(languageString)) ? captionTitleText.text : languageString;
            }

            languageString = LanguageManager.Instance.GetTextValue(liveCaptionsLocalizationKey);
            if (null != liveCaptionsText)
            {
                liveCaptionsText.text = (string.IsNullOrEmpty(languageString)) ? liveCaptionsText.text : languageString;
            }

            // Speaking-language label is refreshed here even while its root is hidden, so it is
            // already correct when ShowSpeakingLanguageOption(true) reveals it.
            languageString = LanguageManager.Instance.GetTextValue(speakingLanguageLocalizationKey);
            if (null != speakingLanguageText)
            {
                speakingLanguageText.text = (string.IsNullOrEmpty(languageString)) ? speakingLanguageText.text : languageString;
            }

            languageString = LanguageManager.Instance.GetTextValue(liveCaptionsDetailLocalizationKey);
            if (null != liveCaptionsDetailText)
            {
                liveCaptionsDetailText.text = (string.IsNullOrEmpty(languageString)) ? liveCaptionsDetailText.text : languageString;
            }

            languageString = LanguageManager.Instance.GetTextValue(captionModeLocalizationKey);
            if (null != captionModeText)
            {
                captionModeText.text = (string.IsNullOrEmpty(languageString)) ? captionModeText.text : languageString;
            }

            languageString = LanguageManager.Instance.GetTextValue(captionFontSizeLocalizationKey);
            if (null != captionFontSizeText)
            {
                captionFontSizeText.text = (string.IsNullOrEmpty(languageString)) ? captionFontSizeText.text : languageString;
            }

            languageString = LanguageManager.Instance.GetTextValue(captionFontSizeDemoTextLocalizationKey);
            if (null != captionFontSizeDemoText)
            {
                captionFontSizeDemoText.text = (string.IsNullOrEmpty(languageString)) ? captionFontSizeDemoText.text : languageString;
            }

            languageString = LanguageManager.Instance.GetTextValue(captionTranslationLocalizationKey);
            if (null != captionTranslationText)
            {
                captionTranslationText.text = (string.IsNullOrEmpty(languageString)) ? captionTranslationText.text : languageString;
            }

            languageString = LanguageManager.Instance.GetTextValue(captionTranslationDetailLocalizationKey);
            if (null != captionTranslationDetailText)
            {
                captionTranslationDetailText.text = (string.IsNullOrEmpty(languageString)) ? captionTranslationDetailText.text : languageString;
            }

            languageString = LanguageManager.Instance.GetTextValue(captionCardPositionLocalizationKey);
            if (null != captionCardPositionText)
            {
                captionCardPositionText.text = (string.IsNullOrEmpty(languageString)) ? captionCardPositionText.text : languageString;
            }

            languageString = LanguageManager.Instance.GetTextValue(captionCardPositionEditLocalizationKey);
            if (null != captionCardPositionEditText)
            {
                captionCardPositionEditText.text = (string.IsNullOrEmpty(languageString)) ? captionCardPositionEditText.text : languageString;
            }
        }

        /// <summary>
        /// Activates either the viewer group or the VR group depending on
        /// VRSystem.instance.IsNonVRMode, and logs that flag first. It never hides the other group,
        /// so it depends on that group already being inactive. Calling it again after the mode
        /// flips would leave both groups visible.
        /// </summary>
        public void EnableDeviceGeneralSettings()
        {
            Debug.Log(string.Format("[PDSLanguageSettingsMenuView][EnableDeviceGeneralSettings] IsNonVRMode: {0}", CommonComponent.VRSystem.instance.IsNonVRMode));
            // True selects the viewer (non-VR) settings and false selects the VR-only ones.
            if (CommonComponent.VRSystem.instance.IsNonVRMode)
            {
                // activate non-vr mode settings
                if(null != deviceGeneralSettingsViewer)
                {
                    for (int i = 0; i < deviceGeneralSettingsViewer.Length; i++)
                    {
                        deviceGeneralSettingsViewer[i].SetActive(true);
                    }
                }
            }
            else
            {
                // activate vr-only settings
                if (null != deviceGeneralSettingsVR)
                {
                    for (int i = 0; i < deviceGeneralSettingsVR.Length; i++)
                    {
                        deviceGeneralSettingsVR[i].SetActive(true);
                    }
                }
            }
        }

        /// <summary>
        /// Activates the one settings group that matches the headset passed in and leaves every
        /// other group as it was. Calling it for two different headsets leaves both groups active,
        /// because nothing here turns a group off.
        /// </summary>
        public void EnableDeviceSpecificSettings(VRHeadSetDevice headsetDevice)
        {
            switch (headsetDevice)
            {
                case VRHeadSetDevice.VivePro:
                    if (null != deviceSpecificSettingsVIVEPro)
                    {
                        for (int i = 0; i < deviceSpecificSettingsVIVEPro.Length; i++)
                        {
                            deviceSpecificSettingsVIVEPro[i].SetActive(true);
                        }
                    }
                    break;
                case VRHeadSetDevice.VivePro2:
                    if (null != deviceSpecificSettingsVIVEPro2)
                    {
                        for (int i = 0; i < deviceSpecificSettingsVIVEPro2.Length; i++)
                        {
                            deviceSpecificSettingsVIVEPro2[i].SetActive(true);
                        }
                    }
                    break;
                // Both Sunrise values fall through to the same SUE group.
                case VRHeadSetDevice.Sunrise:
                case VRHeadSetDevice.Sunrise15:
                    if (null != deviceSpecificSettingsSUE)
                    {
                        for (int i = 0; i < deviceSpecificSettingsSUE.Length; i++)
                        {
                            deviceSpecificSettingsSUE[i].SetActive(true);
                        }
                    }
                    break;
                case VRHeadSetDevice.Hubble:
                    if (null != deviceSpecificSettingsHUE)
                    {
                        for (int i = 0; i < deviceSpecificSettingsHUE.Length; i++)
                        {
                            deviceSpecificSettingsHUE[i].SetActive(true);
                        }
                    }
                    break;
                case VRHeadSetDevice.Eyra:
                    if (null != deviceSpecificSettingsEyra)
                    {
                        for (int i = 0; i < deviceSpecificSettingsEyra.Length; i++)
                        {
                            deviceSpecificSettingsEyra[i].SetActive(true);
                        }
                    }
                    break;
                case VRHeadSetDevice.PurePc:
                    if (null != deviceSpecificSettingsPurePc)
                    {
                        for (int i = 0; i < deviceSpecificSettingsPurePc.Length; i++)
                        {
                            deviceSpecificSettingsPurePc[i].SetActive(true);
                        }
                    }
                    break;
                case VRHeadSetDevice.PureAndroid:
                    if (null != deviceSpecificSettingsPureAndroid)
                    {
                        for (int i = 0; i < deviceSpecificSettingsPureAndroid.Length; i++)
                        {
                            deviceSpecificSettingsPureAndroid[i].SetActive(true);
                        }
                    }
                    break;
                case VRHeadSetDevice.PureIos:
                    if (null != deviceSpecificSettingsPureIos)
                    {
                        for (int i = 0; i < deviceSpecificSettingsPureIos.Length; i++)
                        {
                            deviceSpecificSettingsPureIos[i].SetActive(true);
                        }
                    }
                    break;
                case VRHeadSetDevice.PureMacOS:
                    if (null != deviceSpecificSettingsPureMacOS)
                    {
                        for (int i = 0; i < deviceSpecificSettingsPureMacOS.Length; i++)
                        {
                            deviceSpecificSettingsPureMacOS[i].SetActive(true);
                        }
                    }
                    break;
                // These headsets, and any value not listed, have no extra settings, so nothing is
                // activated for them.
                case VRHeadSetDevice.Horus:
                case VRHeadSetDevice.Focus:
                case VRHeadSetDevice.Oculus:
                case VRHeadSetDevice.Index:
                case VRHeadSetDevice.OculusQuest:
                default:
                    break;
            }
        }

        /// <summary>
        /// Hides every object in vbDisabledSettings. Nothing in this class shows them again, so
        /// they stay hidden until other code reactivates them.
        /// </summary>
        public void DisableSettingsForVB()
        {
            if (null != vbDisabledSettings)
            {
                for (int i = 0; i < vbDisabledSettings.Length; i++)
                {
                    vbDisabledSettings[i].SetActive(false);
                }
            }
        }

        /// <summary>
        /// Same as DisableSettingsForVB, but for the vvhDisabledSettings group.
        /// </summary>
        public void DisableSettingsForVVH()
        {
            if (null != vvhDisabledSettings)
            {
                for (int i = 0; i < vvhDisabledSettings.Length; i++)
                {
                    vvhDisabledSettings[i].SetActive(false);
                }
            }
        }

        /// <summary>
        /// Sets every friend-related object to the same active state, so the group can be both
        /// shown and hidden through this one call.
        /// </summary>
        public void EnableFriendRelatedSettings(bool enable)
        {
            if (null != friendRelatedSettings)
            {
                for (int i = 0; i < friendRelatedSettings.Length; i++)
                {
                    friendRelatedSettings[i].SetActive(enable);
                }
            }
        }

        /// <summary>
        /// Marks the button whose code equals langCode as pressed and forces every other button
        /// unpressed, so at most one looks selected. The comparison is exact and case-sensitive
        /// string equality. If no code matches, all buttons end up unpressed, and if two entries
        /// share a code, both show pressed.
        /// </summary>
        public void SetLanguageSelected(string langCode)
        {
            foreach(LanguageButton button in languageButtons)
            {
                if(button.languageCode == langCode)
                {
                    button.languageButton.ForceBtnStateToPressed(true);
                }
                else
                {
                    button.languageButton.ForceBtnStateToPressed(false);
                }
            }
        }

        /// <summary>
        /// Shows the checked image and hides the unchecked one when isChecked is true, and the
        /// reverse when it is false. Each half is null-checked on its own.
        /// </summary>
        public void SetKeyboardLanguageZhuyinChecked(bool isChecked)
        {
            if (null != ZhuyinCheckboxUnchecked)
            {
                ZhuyinCheckboxUnchecked.SetActive(!isChecked);
            }
            if (null != ZhuyinCheckboxChecked)
            {
                ZhuyinCheckboxChecked.SetActive(isChecked);
            }
        }

        /// <summary>
        /// Same pairing as the Zhuyin checkbox, applied to the Pinyin images.
        /// </summary>
        public void SetKeyboardLanguagePinyinChecked(bool isChecked)
        {
            if (null != PinyinCheckboxUnchecked)
            {
                PinyinCheckboxUnchecked.SetActive(!isChecked);
            }
            if (null != PinyinCheckboxChecked)
            {
                PinyinCheckboxChecked.SetActive(isChecked);
            }
        }


        /// <summary>
        /// True shows the device language button and hides the dropdown, and false does the
        /// opposite, so the two are never shown together when both are assigned.
        /// </summary>
        public void DisplayDeviceLanguageSettingButton(bool display)
        {
            if (null != uiLanguageButton) uiLanguageButton.SetActive(display);
            if (null != uiLanguageDropdown) uiLanguageDropdown.SetActive(!display);
        }

        /// <summary>
        /// Writes the given text as is, with no localization lookup, so the caller must pass text
        /// that is already localized.
        /// </summary>
        public void SetLaunguageButtonText(string langText)
        {
            if(null!= languageButtonText)
            {
                languageButtonText.text = langText;
            }
        }

        /// <summary>
        /// Shows the on object and hides the off object when on is true, and the reverse when it is
        /// false. It only changes visibility, not whether the buttons can be pressed.
        /// </summary>
        public void ToggleLiveCaptions(bool on)
        {
            if(null != liveCaptionsToggleOffButton)
                liveCaptionsToggleOffButton.SetActive(!on);
            if(null != liveCaptionsToggleOnButton)
                liveCaptionsToggleOnButton.SetActive(on);
        }

        /// <summary>
        /// Sets the live-caption toggle and the edit-position button as usable or not. When enable
        /// is true, the off button's interaction and collider are switched on and the toggle then
        /// shows the state given by on. When enable is false, on is ignored. Example: enable=false
        /// and on=true shows the off object with its button and collider disabled.
        /// </summary>
        public void EnableLiveCaptionsButton(bool enable, bool on)
        {
            if (enable)
            {
                if (null != liveCaptionsToggleOffButton)
                {
                    // Only the off object's InteractButton is changed; the on object's button
                    // keeps whatever state it had.
                    InteractButton button = liveCaptionsToggleOffButton.GetComponent<InteractButton>();
                    if(null!= button)
                    {
                        button.SetBtnEnable(true);
                        button.SetColliderEnable(true);
                    }
                }
                // Run after the button is re-enabled, so the visible state matches on once the
                // control is usable again.
                ToggleLiveCaptions(on);
            }
            else
            {
                // Forces the off state to be shown before it is disabled, so a disabled toggle
                // never appears to be on.
                ToggleLiveCaptions(false);

                if (null != liveCaptionsToggleOffButton)
                {
                    InteractButton button = liveCaptionsToggleOffButton.GetComponent<InteractButton>();
                    if (null != button)
                    {
                        button.SetBtnEnable(false);
                        button.SetColliderEnable(false);
                    }
                }
            }
            // The edit-position button follows enable in both branches, both for its interaction
            // and for its collider.
            if(null != liveCaptionsEditPositionButton)
            {
                InteractButton button = liveCaptionsEditPositionButton.GetComponent<InteractButton>();
                if (null != button)
                {
                    button.SetBtnEnable(enable);
                    button.SetColliderEnable(enable);
                }
            }
        }

        /// <summary>
        /// Shows or hides the whole caption section under captionRoot.
        /// </summary>
        public void ShowCaptionSection(bool show)
        {
            if(null != captionRoot)
            {
                captionRoot.SetActive(show);
            }
        }

        /// <summary>
        /// Shows or hides the live-caption options under liveCaptionsRoot, independently of the
        /// outer caption section.
        /// </summary>
        public void ShowLiveCaptionsOptions(bool show)
        {
            if(null != liveCaptionsRoot)
            {
                liveCaptionsRoot.SetActive(show);
            }
        }

        /// <summary>
        /// Shows or hides only the speaking-language row inside the live-caption options.
        /// </summary>
        public void ShowSpeakingLanguageOption(bool show)
        {
            if(null != liveCaptionsSpeakingLanguageRoot)
            {
                liveCaptionsSpeakingLanguageRoot.SetActive(show);
            }
        }

        /// <summary>
        /// Waits until the end of the current frame before setting the scrollbar value to 1, so the
        /// value is applied after that frame's updates rather than in the middle of them.
        /// </summary>
        IEnumerator ResetScrollBarValue()
        {
            yield return new WaitForEndOfFrame();
            if(null != scrollBar)
            {
                scrollBar.value = 1f;
            }
        }

        /// <summary>
        /// Setting verticalNormalizedPosition to 0 scrolls the ScrollRect to the bottom end of its
        /// content in one step, with no animation.
        /// </summary>
        public void GoToLiveCaptionSection()
        {
            if(null != scrollRect)
            {
                scrollRect.verticalNormalizedPosition = 0;
            }
        }

        /// <summary>
        /// Applies the given size and weight to the demo text only, letting the user preview a
        /// caption style. It has no effect if the demo text is unassigned.
        /// </summary>
        public void SetLiveCaptionsFontSizeDemoTextStyle(float fontSize, FontWeight weight)
        {
            if (null != captionFontSizeDemoText)
            {
                captionFontSizeDemoText.fontSize = fontSize;
                captionFontSizeDemoText.fontWeight = weight;
            }
        }
    }
}
