/*
 * Drives a help-and-settings menu panel. It fills TextMeshPro labels with strings from
 * SmartLocalization's LanguageManager, shows groups of setting rows chosen by whether the app runs
 * in VR or non-VR mode, and swaps paired normal/pressed objects to show toggle states. It also
 * collects a UGC scene id through the shared MultiLanguageKeyboardManager. CreateKeyBoard opens
 * the keyboard with a key callback chosen by mode. That callback writes into the changeSceneUgcId
 * label, which acts as the only input buffer, and GetChangeSceneUgcId reads it back. The keyboard
 * is keyed by this GameObject's instance ID, so opening and closing refer to the same keyboard
 * instance.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

namespace VRMeeting.Menu
{
    /// <summary>
    /// Every serialized reference below is set in the Inspector. Most methods null-check their
    /// targets, so a prefab variant can leave unused labels or rows empty.
    /// </summary>
    public class PDSHelpSettingsMenuView : MenuView
    {
        // help
        const string howToLocalizationKey = "STRING_SettingsMenu_Help_HowTo";
        // FAQ
        const string faqLocalizationKey = "STRING_SettingsMenu_Help_HowTo_FAQ";
        // User guide
        const string userGuideLocalizationKey = "STRING_SettingsMenu_Help_HowTo_UserGuide";

        // feedback
        const string feedbackLocalizationKey = "STRING_SettingsMenu_Help_Feedback";

        // Report a problem
        const string reportAProblemLocalizationKey = "STRING_SettingsMenu_Help_Feedback_ReportAProblem";
        // Report a problem details
        const string reportAProblemDetailsLocalizationKey = "STRING_SettingsMenu_Help_Feedback_ReportAProblem_Detail";
        // Support email
        const string supportEmailLocalizationKey = "STRING_SettingsMenu_Help_Feedback_SupportEmail";
        // Suggest a feature
        const string suggestAFeatureLocalizationKey = "STRING_MessageMenu_Title";
        // Questionnaire
        const string questionnaireLocalizationKey = "STRING_MessageMenu_Title";

        // Third-party notice
        const string thirdPartyLocalizationKey = "STRING_SettingsMenu_Help_Feedback_ThirdParty";
        // Privacy notice and policy
        const string privacyPolicyLocalizationKey = "STRING_SettingsMenu_Help_Feedback_PrivacyPolicy";
        // Service agreement
        const string serviceAgreementLocalizationKey = "STRING_SettingsMenu_Help_Feedback_ServiceAgreement";
        // End user license agreement
        const string eulaLocalizationKey = "STRING_MessageMenu_Title";

        // Reset
        const string resetLocalizationKey = "STRING_SettingsMenu_Help_Feedback_Button_Reset";

        // tutorials and guides
        const string tutorialsAndGuidesLocalizationKey = "STRING_SettingsMenu_Help_TutorialsAndGuides";

        // show controller hint
        const string controllerHintLocalizationKey = "STRING_SettingsMenu_General_ControllerHint";
        // show controller hint detail
        const string controllerHintDetailLocalizationKey = "STRING_SettingsMenu_General_ControllerHint_Detail";

        // guided tutorial
        const string guidedTutorialLocalizationKey = "STRING_SettingsMenu_Help_TutorialsAndGuides_GuidedTutorial_Vfb";
        // guided tutorial detail
        const string guidedTutorialDetailLocalizationKey = "STRING_SettingsMenu_Help_TutorialsAndGuides_GuidedTutorial_Detail_Vfb";
        // guided tutorial button
        const string guidedTutorialStartLocalizationKey = "STRING_MessageMenu_Btn_StartTutorial";
        // show instruction cards
        const string firstTimeTutorialCardsLocalizationKey = "STRING_SettingsMenu_Help_TutorialsAndGuides_InstructionCards";
        // show instruction cards detail
        const string firstTimeTutorialCardsDetailLocalizationKey = "STRING_SettingsMenu_Help_TutorialsAndGuides_InstructionCards_Details";
        // reset cards button
        const string EnableFirstTimeTutorialCardsLocalizationKey = "STRING_SettingsMenu_Help_Feedback_Button_Reset";

        // Send log button 
        const string sendLogButtonLocalizationKey = "STRING_SettingsMenu_Help_Feedback_Button_SendLog";
        // reset settings to default
        const string resetSettingsToDefaultLocalizationKey = "STRING_SettingsMenu_Help_ResetSettings";
        // Terms of use
        const string termsUseViverseLocalizationKey = "STRING_Btn_TermsOfUse_ViverseBusiness";
        // feedback form
        const string feedbackFormLocalizationKey = "STRING_Btn_FeedbackForm";
        // support
        const string supportLocalizationKey = "STRING_SettingsMenu_Help_Support";


        //serialized fields
        [SerializeField] private TMPro.TextMeshProUGUI howToText;
        /// <summary>
        /// Like the other link-style labels (user guide, support email, third party, privacy
        /// policy, service agreement, terms of use, feedback form), this label gets its localized
        /// text wrapped in an underline tag by ChangeLanguage.
        /// </summary>
        [SerializeField] private TMPro.TextMeshProUGUI faqText;
        [SerializeField] private TMPro.TextMeshProUGUI userGuideText;
        [SerializeField] private TMPro.TextMeshProUGUI feedbackText;
        [SerializeField] private TMPro.TextMeshProUGUI reportAProblemText;
        [SerializeField] private TMPro.TextMeshProUGUI reportAProblemDetailsText;
        [SerializeField] private TMPro.TextMeshProUGUI supportEmailText;
        [SerializeField] private TMPro.TextMeshProUGUI suggestAFeatureText;
        [SerializeField] private TMPro.TextMeshProUGUI thirdPartyText;
        [SerializeField] private TMPro.TextMeshProUGUI privacyPolicyText;
        [SerializeField] private TMPro.TextMeshProUGUI eulaText;
        [SerializeField] private TMPro.TextMeshProUGUI serviceAgreementText;

        /// <summary>
        /// Filled from the same lookup as instructionCardResetText, so both labels show the same
        /// reset string.
        /// </summary>
        [SerializeField] private TMPro.TextMeshProUGUI resetText;

        /// <summary>
        /// FormerlySerializedAs lets scenes and prefabs that saved this reference under the name
        /// "resetCards" still load it into this field.
        /// </summary>
        [FormerlySerializedAs("resetCards")] [SerializeField]
        private TMPro.TextMeshProUGUI instructionCardResetText;
        /// <summary>
        /// Despite its name, this label is filled from the start-tutorial key, not from the reset
        /// key.
        /// </summary>
        [SerializeField] private TMPro.TextMeshProUGUI guidedTutorialResetText;

        [SerializeField] private TMPro.TextMeshProUGUI tutorialsAndGuidesText;
        [SerializeField] private TMPro.TextMeshProUGUI controllerHintText;
        [SerializeField] private TMPro.TextMeshProUGUI controllerHintDetailText;
        [SerializeField] private TMPro.TextMeshProUGUI guidedTutorialText;
        [SerializeField] private TMPro.TextMeshProUGUI guidedTutorialDetailText;
        [SerializeField] private TMPro.TextMeshProUGUI firstTimeTutorialcardText;
        [SerializeField] private TMPro.TextMeshProUGUI firstTimeTutorialcardDetailText;
        /// <summary>
        /// Filled from EnableFirstTimeTutorialCardsLocalizationKey, whose value equals
        /// resetLocalizationKey, so it shows the same string as resetText.
        /// </summary>
        [SerializeField] private TMPro.TextMeshProUGUI ebableFirstTimeTutorialcardText;
        [SerializeField] private TMPro.TextMeshProUGUI sendLogButtonText;
        [SerializeField] private TMPro.TextMeshProUGUI resetSettingsToDefaultText;
        [SerializeField] private TMPro.TextMeshProUGUI termsOfUseText;
        [SerializeField] private TMPro.TextMeshProUGUI feedbackFormText;
        [SerializeField] private TMPro.TextMeshProUGUI supportText;

        /// <summary>
        /// Normal/pressed pair. ToggleControllerHint keeps exactly one of the two active when both
        /// are assigned.
        /// </summary>
        [SerializeField] private GameObject controllerHintButton = default;
        [SerializeField] private GameObject controllerHintButtonPressed = default;


        /// <summary>
        /// Normal/pressed pair for the guided tutorial, swapped by ToggleGuidedTutorial the same
        /// way as the controller hint pair.
        /// </summary>
        [SerializeField] private GameObject guidedTutorialButton = default;
        [SerializeField] private GameObject guidedTutorialButtonPressed = default;

        /// <summary>
        /// Clickable button whose enabled and hover state SetFirstTimeTutorialcardButtonActive
        /// manages. Unlike the GameObject pairs, it is used without a null check.
        /// </summary>
        [SerializeField]
        private VRMeeting.Menu.InteractionMenu.InteractButton firstTimeTutorialcardButton;

        /// <summary>
        /// Clickable guided tutorial button driven by SetGuidedTutorialButtonActive, also used
        /// without a null check.
        /// </summary>
        [SerializeField]
        private VRMeeting.Menu.InteractionMenu.InteractButton guidedTutorialInteractButton;


        /// <summary>
        /// The Root object shows or hides the whole row (EnableUseGlobalServerSetting), while the
        /// Button/Pressed pair only shows the on/off state (ToggleUseGlobalServer). The two are set
        /// independently.
        /// </summary>
        [SerializeField] private GameObject useGlobalServerRoot = default;
        [SerializeField] private GameObject useGlobalServerButton = default;
        [SerializeField] private GameObject useGlobalServerButtonPressed = default;

        /// <summary>
        /// Same root-plus-pair layout as the global server row, driven by
        /// EnableUseStageServerSetting and ToggleUseStageServer.
        /// </summary>
        [SerializeField] private GameObject useStageServerRoot = default;
        [SerializeField] private GameObject useStageServerButton = default;
        [SerializeField] private GameObject useStageServerButtonPressed = default;

        /// <summary>
        /// Same root-plus-pair layout again, driven by EnableUseBETAFeatureSetting and
        /// ToggleUseBETAFeature.
        /// </summary>
        [SerializeField] private GameObject useBETAFeatureRoot = default;
        [SerializeField] private GameObject useBETAFeatureButton = default;
        [SerializeField] private GameObject useBETAFeatureButtonPressed = default;


        /// <summary>
        /// Keys for a second set of labels. Several hold the same strings as keys above (the guided
        /// tutorial title, detail and start button, the support email and the feedback form), so
        /// these labels show the same text as their counterparts.
        /// </summary>
        const string helpAndGuidanceLabelLocalizationKey = "STRING_Viewer_SettingsMenu_Help_TutorialsAndGuides";
        const string instructionLabelLocalizationKey = "STRING_SettingsMenu_Help_TutorialsAndGuides_GuidedTutorial_Vfb";
        const string instructionSubLabelLocalizationKey = "STRING_SettingsMenu_Help_TutorialsAndGuides_GuidedTutorial_Detail_Vfb";
        const string instructionButtonTextLocalizationKey = "STRING_MessageMenu_Btn_StartTutorial";
        const string supportMailTextLocalizationKey = "STRING_SettingsMenu_Help_Feedback_SupportEmail";
        const string supportMailButtonTextLocalizationKey = "STRING_Btn_FeedbackForm";

        /// <summary>
        /// Filled at the end of ChangeLanguage from the keys just above, with the same
        /// keep-old-text-on-empty rule and no underline.
        /// </summary>
        [SerializeField] private TMPro.TextMeshProUGUI helpAndGuidanceLabel;
        [SerializeField] private TMPro.TextMeshProUGUI overlayInstructionLabel;
        [SerializeField] private TMPro.TextMeshProUGUI overlayInstructionSubLabel;
        [SerializeField] private TMPro.TextMeshProUGUI overlayInstructionButtonText;
        [SerializeField] private TMPro.TextMeshProUGUI supportMailText;
        [SerializeField] private TMPro.TextMeshProUGUI supportMailButtonText;


        /// <summary>
        /// EnableDeviceGeneralSettings activates one of these two arrays depending on the VR mode.
        /// It never deactivates either one.
        /// </summary>
        [SerializeField] private GameObject[] deviceGeneralSettingsVR;
        [SerializeField] private GameObject[] deviceGeneralSettingsViewer;

        /// <summary>
        /// Objects switched off by DisableSettingsForVB.
        /// </summary>
        [SerializeField] private GameObject[] vbDisabledSettings; // VB


        /// <summary>
        /// Row for changing the scene by UGC id, shown or hidden by EnableChangeUgcSceneSetting.
        /// </summary>
        [SerializeField] private GameObject changeUgcIdSceneRoot;
        /// <summary>
        /// Only its transform is used. Its position and its pitch and yaw decide where the keyboard
        /// appears.
        /// </summary>
        [SerializeField] private BaseKeyBoardSpawner keyboardSpawner;
        /// <summary>
        /// Serves as the input buffer for the keyboard callbacks and is the value
        /// GetChangeSceneUgcId returns.
        /// </summary>
        [SerializeField] private TMPro.TextMeshProUGUI changeSceneUgcId;


        /// <summary>
        /// Each block looks up one key and writes it to one label. A missing label is skipped, and
        /// a null or empty lookup leaves the label's current text in place (for example, its prefab
        /// default). The underline tags are built from the fresh lookup, not from the existing
        /// text, so calling this again after a language switch does not nest tags.
        /// </summary>
        public void ChangeLanguage()
        {
            // Each lookup reuses the single local "text" variable. The label write must happen
            // before the next lookup overwrites it.
            string text = SmartLocalization.LanguageManager.Instance.GetTextValue(tutorialsAndGuidesLocalizationKey);
            if (tutorialsAndGuidesText != null)
                tutorialsAndGuidesText.text = (string.IsNullOrEmpty(text) ? tutorialsAndGuidesText.text : text);

            text = SmartLocalization.LanguageManager.Instance.GetTextValue(controllerHintLocalizationKey);
            if (controllerHintText != null)
                controllerHintText.text = (string.IsNullOrEmpty(text) ? controllerHintText.text : text);

            text = SmartLocalization.LanguageManager.Instance.GetTextValue(controllerHintDetailLocalizationKey);
            if (controllerHintDetailText != null)
                controllerHintDetailText.text = (string.IsNullOrEmpty(text) ? controllerHintDetailText.text : text);

            text = SmartLocalization.LanguageManager.Instance.GetTextValue(guidedTutorialLocalizationKey);
            if (guidedTutorialText != null)
                guidedTutorialText.text = (string.IsNullOrEmpty(text) ? guidedTutorialText.text : text);

            text = SmartLocalization.LanguageManager.Instance.GetTextValue(guidedTutorialDetailLocalizationKey);
            if (guidedTutorialDetailText != null)
                guidedTutorialDetailText.text = (string.IsNullOrEmpty(text) ? guidedTutorialDetailText.text : text);

            text = SmartLocalization.LanguageManager.Instance.GetTextValue(firstTimeTutorialCardsLocalizationKey);
            if (firstTimeTutorialcardText != null)
                firstTimeTutorialcardText.text = (string.IsNullOrEmpty(text) ? firstTimeTutorialcardText.text : text);

            text = SmartLocalization.LanguageManager.Instance.GetTextValue(firstTimeTutorialCardsDetailLocalizationKey);
            if (firstTimeTutorialcardDetailText != null)
                firstTimeTutorialcardDetailText.text = (string.IsNullOrEmpty(text) ? firstTimeTutorialcardDetailText.text : text);

            text = SmartLocalization.LanguageManager.Instance.GetTextValue(EnableFirstTimeTutorialCardsLocalizationKey);
            if (ebableFirstTimeTutorialcardText != null)
                ebableFirstTimeTutorialcardText.text = (string.IsNullOrEmpty(text) ? ebableFirstTimeTutorialcardText.text : text);

            text = SmartLocalization.LanguageManager.Instance.GetTextValue(howToLocalizationKey);
            if (howToText != null)
                howToText.text = (string.IsNullOrEmpty(text) ? howToText.text : text);

            // Underlined entries wrap the looked-up text in TMP rich text: a lookup of "FAQ"
            // becomes "<u>FAQ</u>", while an empty lookup keeps whatever is shown.
            text = SmartLocalization.LanguageManager.Instance.GetTextValue(faqLocalizationKey);
            if (faqText != null)
                faqText.text = (string.IsNullOrEmpty(text) ? faqText.text : "<u>" + text + "</u>");

            text = SmartLocalization.LanguageManager.Instance.GetTextValue(userGuideLocalizationKey);
            if (userGuideText != null)
                userGuideText.text = (string.IsNullOrEmpty(text) ? userGuideText.text : "<u>" + text + "</u>");

            text = SmartLocalization.LanguageManager.Instance.GetTextValue(feedbackLocalizationKey);
            if (feedbackText != null)
                feedbackText.text = (string.IsNullOrEmpty(text) ? feedbackText.text : text);

            text = SmartLocalization.LanguageManager.Instance.GetTextValue(reportAProblemLocalizationKey);
            if (reportAProblemText != null)
                reportAProblemText.text = (string.IsNullOrEmpty(text) ? reportAProblemText.text : text);

            text = SmartLocalization.LanguageManager.Instance.GetTextValue(reportAProblemDetailsLocalizationKey);
            if (reportAProblemDetailsText != null)
                reportAProblemDetailsText.text = (string.IsNullOrEmpty(text) ? reportAProblemDetailsText.text : text);

            text = SmartLocalization.LanguageManager.Instance.GetTextValue(supportEmailLocalizationKey);
            if (supportEmailText != null)
                supportEmailText.text = (string.IsNullOrEmpty(text) ? supportEmailText.text : "<u>" + text + "</u>");

            text = SmartLocalization.LanguageManager.Instance.GetTextValue(suggestAFeatureLocalizationKey);
            if (suggestAFeatureText != null)
                suggestAFeatureText.text = (string.IsNullOrEmpty(text) ? suggestAFeatureText.text : text);

            text = SmartLocalization.LanguageManager.Instance.GetTextValue(thirdPartyLocalizationKey);
            if (thirdPartyText != null)
                thirdPartyText.text = (string.IsNullOrEmpty(text) ? thirdPartyText.text : "<u>" + text + "</u>");

            text = SmartLocalization.LanguageManager.Instance.GetTextValue(privacyPolicyLocalizationKey);
            if (privacyPolicyText != null)
                privacyPolicyText.text = (string.IsNullOrEmpty(text) ? privacyPolicyText.text : "<u>" + text + "</u>");

            text = SmartLocalization.LanguageManager.Instance.GetTextValue(serviceAgreementLocalizationKey);
            if (serviceAgreementText != null)
                serviceAgreementText.text = (string.IsNullOrEmpty(text) ? serviceAgreementText.text : "<u>" + text + "</u>");

            // One lookup feeds two labels. The second write below relies on "text" still holding
            // the reset string.
            text = SmartLocalization.LanguageManager.Instance.GetTextValue(resetLocalizationKey);
            if (resetText != null)
                resetText.text = (string.IsNullOrEmpty(text) ? resetText.text : text);
            if (instructionCardResetText != null)
                instructionCardResetText.text = (string.IsNullOrEmpty(text) ? instructionCardResetText.text : text);

            // The start-tutorial string goes to guidedTutorialResetText, which labels the guided
            // tutorial button.
            text = SmartLocalization.LanguageManager.Instance.GetTextValue(guidedTutorialStartLocalizationKey);
            if (guidedTutorialResetText != null)
                guidedTutorialResetText.text = (string.IsNullOrEmpty(text) ? guidedTutorialResetText.text : text);

            text = SmartLocalization.LanguageManager.Instance.GetTextValue(sendLogButtonLocalizationKey);
            if (sendLogButtonText != null)
                sendLogButtonText.text = (string.IsNullOrEmpty(text) ? sendLogButtonText.text : text);

            text = SmartLocalization.LanguageManager.Instance.GetTextValue(resetSettingsToDefaultLocalizationKey);
            if (resetSettingsToDefaultText != null)
                resetSettingsToDefaultText.text = (string.IsNullOrEmpty(text) ? resetSettingsToDefaultText.text : text);

            text = SmartLocalization.LanguageManager.Instance.GetTextValue(termsUseViverseLocalizationKey);
            if (termsOfUseText != null)
                termsOfUseText.text = (string.IsNullOrEmpty(text) ? termsOfUseText.text : "<u>" + text + "</u>");

            // From here on the second key set fills its own labels. Labels sharing a key with an
            // earlier one receive the same string again.
            text = SmartLocalization.LanguageManager.Instance.GetTextValue(helpAndGuidanceLabelLocalizationKey);
            if (helpAndGuidanceLabel != null)
                helpAndGuidanceLabel.text = (string.IsNullOrEmpty(text) ? helpAndGuidanceLabel.text : text);

            text = SmartLocalization.LanguageManager.Instance.GetTextValue(instructionLabelLocalizationKey);
            if (overlayInstructionLabel != null)
                overlayInstructionLabel.text = (string.IsNullOrEmpty(text) ? overlayInstructionLabel.text : text);

            text = SmartLocalization.LanguageManager.Instance.GetTextValue(instructionSubLabelLocalizationKey);
            if (overlayInstructionSubLabel != null)
                overlayInstructionSubLabel.text = (string.IsNullOrEmpty(text) ? overlayInstructionSubLabel.text : text);

            text = SmartLocalization.LanguageManager.Instance.GetTextValue(instructionButtonTextLocalizationKey);
            if (overlayInstructionButtonText != null)
                overlayInstructionButtonText.text = (string.IsNullOrEmpty(text) ? overlayInstructionButtonText.text : text);

            // Not underlined, unlike supportEmailText, although both read the same key.
            text = SmartLocalization.LanguageManager.Instance.GetTextValue(supportMailTextLocalizationKey);
            if (supportMailText != null)
                supportMailText.text = (string.IsNullOrEmpty(text) ? supportMailText.text : text);

            text = SmartLocalization.LanguageManager.Instance.GetTextValue(supportMailButtonTextLocalizationKey);
            if (supportMailButtonText != null)
                supportMailButtonText.text = (string.IsNullOrEmpty(text) ? supportMailButtonText.text : text);

            // Same key as supportMailButtonText just above, but this label is underlined.
            text = SmartLocalization.LanguageManager.Instance.GetTextValue(feedbackFormLocalizationKey);
            if (feedbackFormText != null)
                feedbackFormText.text = (string.IsNullOrEmpty(text) ? feedbackFormText.text : "<u>" + text + "</u>");

            text = SmartLocalization.LanguageManager.Instance.GetTextValue(supportLocalizationKey);
            if (supportText != null)
                supportText.text = (string.IsNullOrEmpty(text) ? supportText.text : text);


        }

        /// <summary>
        /// Additive only. Non-VR mode activates the viewer list and returns early, so the VR list
        /// is left untouched. VR mode activates only the VR list. Objects already active in either
        /// list stay active.
        /// </summary>
        public void EnableDeviceGeneralSettings()
        {
            // Logs which branch will be taken, to trace why a given list of settings appeared.
            Debug.Log($"[PDSHelpSettingsMenuView][EnableDeviceGeneralSettings] IsNonVRMode: {CommonComponent.VRSystem.instance.IsNonVRMode}");
            // The mode is read at call time, so calling again after a mode change activates the
            // other list without hiding the first one.
            if (CommonComponent.VRSystem.instance.IsNonVRMode)
            {
                if (deviceGeneralSettingsViewer != null)
                    for (int i = 0; i < deviceGeneralSettingsViewer.Length; i++)
                    {
                        deviceGeneralSettingsViewer[i].SetActive(true);
                    }
                return;
            }

            if (deviceGeneralSettingsVR != null)
                for (int i = 0; i < deviceGeneralSettingsVR.Length; i++)
                {
                    deviceGeneralSettingsVR[i].SetActive(true);
                }
        }

        /// <summary>
        /// Only deactivates. Nothing in this class turns these objects back on.
        /// </summary>
        public void DisableSettingsForVB()
        {
            if (vbDisabledSettings != null)
                for (int i = 0; i < vbDisabledSettings.Length; i++)
                {
                    vbDisabledSettings[i].SetActive(false);
                }
        }

        public void CheckedQuestionnaire(bool check)
        {

        }

        /// <summary>
        /// The argument is the toggle state: true shows the pressed object and hides the normal
        /// one, false does the reverse. Each half is null-checked on its own, so one missing object
        /// does not stop the other from updating.
        /// </summary>
        public void ToggleControllerHint(bool on)
        {
            if (controllerHintButton != null)
                controllerHintButton.SetActive(!on);
            if (controllerHintButtonPressed != null)
                controllerHintButtonPressed.SetActive(on);
        }
        /// <summary>
        /// Same show-one-hide-the-other rule as ToggleControllerHint, applied to the guided
        /// tutorial pair.
        /// </summary>
        public void ToggleGuidedTutorial(bool on)
        {
            if (guidedTutorialButton != null)
                guidedTutorialButton.SetActive(!on);
            if (guidedTutorialButtonPressed != null)
                guidedTutorialButtonPressed.SetActive(on);
        }

        /// <summary>
        /// The two calls always receive opposite values, but their order is mirrored. Enabling
        /// first calls DisableBtnStateToHover(false) and then SetBtnEnable(true), while disabling
        /// first calls SetBtnEnable(false) and then DisableBtnStateToHover(true).
        /// </summary>
        public void SetGuidedTutorialButtonActive(bool isEnable)
        {
            if (isEnable)
            {
                guidedTutorialInteractButton.DisableBtnStateToHover(!isEnable);
                guidedTutorialInteractButton.SetBtnEnable(isEnable);
            }
            else
            {
                guidedTutorialInteractButton.SetBtnEnable(isEnable);
                guidedTutorialInteractButton.DisableBtnStateToHover(!isEnable);
            }
        }

        /// <summary>
        /// Same mirrored call order as SetGuidedTutorialButtonActive, applied to the instruction
        /// card button.
        /// </summary>
        public void SetFirstTimeTutorialcardButtonActive(bool isEnable)
        {
            if (isEnable)
            {
                firstTimeTutorialcardButton.DisableBtnStateToHover(!isEnable);
                firstTimeTutorialcardButton.SetBtnEnable(isEnable);
            }
            else
            {
                firstTimeTutorialcardButton.SetBtnEnable(isEnable);
                firstTimeTutorialcardButton.DisableBtnStateToHover(!isEnable);
            }
        }
        /// <summary>
        /// Only shows or hides the row. The on/off look inside it is set separately by
        /// ToggleUseGlobalServer.
        /// </summary>
        public void EnableUseGlobalServerSetting(bool isEnable)
        {
            if (useGlobalServerRoot != null)
                useGlobalServerRoot.SetActive(isEnable);
        }
        /// <summary>
        /// true shows the pressed object and hides the normal one. Each object is null-checked
        /// separately.
        /// </summary>
        public void ToggleUseGlobalServer(bool on)
        {
            if (useGlobalServerButton != null)
                useGlobalServerButton.SetActive(!on);
            if (useGlobalServerButtonPressed != null)
                useGlobalServerButtonPressed.SetActive(on);
        }

        /// <summary>
        /// Row visibility only. The on/off look is set separately by ToggleUseStageServer.
        /// </summary>
        public void EnableUseStageServerSetting(bool isEnable)
        {
            if (useStageServerRoot != null)
                useStageServerRoot.SetActive(isEnable);
        }
        /// <summary>
        /// Same pair swap as ToggleUseGlobalServer, applied to the stage server row.
        /// </summary>
        public void ToggleUseStageServer(bool on)
        {
            if (useStageServerButton != null)
                useStageServerButton.SetActive(!on);
            if (useStageServerButtonPressed != null)
                useStageServerButtonPressed.SetActive(on);
        }

        /// <summary>
        /// Row visibility only. The on/off look is set separately by ToggleUseBETAFeature.
        /// </summary>
        public void EnableUseBETAFeatureSetting(bool isEnable)
        {
            if (useBETAFeatureRoot != null)
                useBETAFeatureRoot.SetActive(isEnable);
        }
        /// <summary>
        /// Same pair swap as the server toggles, applied to the BETA feature row.
        /// </summary>
        public void ToggleUseBETAFeature(bool on)
        {
            if (useBETAFeatureButton != null)
                useBETAFeatureButton.SetActive(!on);
            if (useBETAFeatureButtonPressed != null)
                useBETAFeatureButtonPressed.SetActive(on);
        }

        /// <summary>
        /// Shows or hides the row holding the UGC scene id label and its keyboard trigger.
        /// </summary>
        public void EnableChangeUgcSceneSetting(bool isEnable)
        {
            if (changeUgcIdSceneRoot != null)
                changeUgcIdSceneRoot.SetActive(isEnable);
        }

        /// <summary>
        /// Returns whatever the keyboard callbacks last left in the label. In non-VR mode that can
        /// include text typed during earlier sessions, because nothing here clears the label before
        /// a new one.
        /// </summary>
        public string GetChangeSceneUgcId()
        {
            return changeSceneUgcId.text;
        }

        /// <summary>
        /// Non-VR mode uses a per-key callback that edits the label character by character. VR mode
        /// uses a callback that replaces the label with the whole entered string and also closes
        /// the settings menu. In both modes the keyboard's own text is cleared after it opens, but
        /// the label keeps its value.
        /// </summary>
        public void CreateKeyBoard()
        {
            if (CommonComponent.VRSystem.instance.IsNonVRMode)
            {
                // Example: with the label showing "12", typing "3" in this mode gives "123", since
                // the non-VR callback appends each output.
                OpenKeyboard(OnEnterChangeSceneUgcIdVMCallback);
            }
            else
            {
                OpenKeyboard(OnEnterChangeSceneUgcIdVRCallback);
                // Only VR mode closes the settings menu here. The keyboard then stays open by
                // itself until ENTER or OUTPUT closes it.
                PDSSettingsMenuHelper.CloseSettingsMenu(false);
            }
            // Runs after OpenKeyboard, so a reopened keyboard does not start with leftover text.
            CommonComponent.ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetText(string.Empty);
        }

        /// <summary>
        /// Both branches create or reopen the keyboard under this GameObject's instance ID, using
        /// the spawner's position and a roll-free rotation (pitch and yaw copied, z set to 0). The
        /// non-VR branch passes no key or dirty callbacks at creation and sets the key callback
        /// afterward. The VR branch passes both callbacks directly and then locks several keyboard
        /// options.
        /// </summary>
        private void OpenKeyboard(Action<MultiLanguageKeyboardBaseController.KeyType, string> pressedCallback)
        {
            // Uniform scale factor for the keyboard object, so every axis is scaled by 0.0005.
            var scale = 0.0005f;
            if (CommonComponent.VRSystem.instance.IsNonVRMode)
            {
                // The trailing null arguments leave the key-pressed and input-dirty hooks unset at
                // creation. The pressed callback is attached just below, and OnInputDirty is not
                // used in this mode.
                CommonComponent.ManagerComponent<MultiLanguageKeyboardManager>.Instance.CreateOrReOpenKeyboard(
                    gameObject.GetInstanceID(),
                    keyboardSpawner.transform.position,
                    Vector3.one * scale,
                    new Vector3(keyboardSpawner.transform.eulerAngles.x, keyboardSpawner.transform.eulerAngles.y, 0),
                    CurrentKeyboardPlace.Lobby,
                    true,
                    CloseKeyboard,
                    null,
                    null,
                    null,
                    null,
                    false);

                // Viewer-canvas layout with the IME turned off, after which the method returns so
                // none of the VR-only settings below apply.
                CommonComponent.ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetKeyboardLanguage(KeyboardLanguageType.VIEWER_CANVAS);
                CommonComponent.ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetKeyPressedCallback(pressedCallback);
                CommonComponent.ManagerComponent<MultiLanguageKeyboardManager>.Instance.ActiveIME(false);
                return;
            }

            // This VR call passes pressedCallback and OnInputDirty directly. The instance ID must
            // match the one used by CloseKeyboard for closing to reach this keyboard.
            CommonComponent.ManagerComponent<MultiLanguageKeyboardManager>.Instance.CreateOrReOpenKeyboard(
                gameObject.GetInstanceID(),
                keyboardSpawner.transform.position,
                Vector3.one * scale,
                new Vector3(keyboardSpawner.transform.eulerAngles.x, keyboardSpawner.transform.eulerAngles.y, 0),
                CurrentKeyboardPlace.Lobby,
                true,
                CloseKeyboard,
                pressedCallback,
                OnInputDirty);

            // set keyboard language
            CommonComponent.ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetKeyboardLanguage(KeyboardLanguageType.ENG);

            // setWhitespace button
            CommonComponent.ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetWhiteSpaceButtonEnabled(false);

            // reset private button
            CommonComponent.ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetPrivate(false);
            // Disables language switching and the settings button on the keyboard, keeping the
            // English layout set above. The key callback is then set once more, matching the
            // non-VR path's final step.
            CommonComponent.ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetLanguageChangeEnable(false);
            CommonComponent.ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetSettingBtnEnabled(false);
            CommonComponent.ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetKeyPressedCallback(pressedCallback);
        }

        /// <summary>
        /// Closes by the same instance ID used when opening. This method is also the close callback
        /// passed to the keyboard when it is created.
        /// </summary>
        private void CloseKeyboard()
        {
            CommonComponent.ManagerComponent<MultiLanguageKeyboardManager>.Instance.CloseKeyboard(gameObject.GetInstanceID());
        }
        /// <summary>
        /// Forwards the keyboard's dirty flag to the enter-key state. It is only registered in VR
        /// mode.
        /// </summary>
        private void OnInputDirty(bool isDirty)
        {
            CommonComponent.ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetEnterKeyPressed(isDirty);
        }

        /// <summary>
        /// Every key raises a UI click event, even the ones ignored below. Only OUTPUT and ENTER go
        /// on to close the keyboard and replace the label with the entered string, with newlines
        /// removed. For example, "ab\nc" is stored as "abc".
        /// </summary>
        private void OnEnterChangeSceneUgcIdVRCallback(MultiLanguageKeyboardBaseController.KeyType type, string enterString)
        {
            CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.UI.ClickEvent());
            if (MultiLanguageKeyboardBaseController.KeyType.OUTPUT != type && MultiLanguageKeyboardBaseController.KeyType.ENTER != type)
            {
                return;
            }
            // The keyboard closes before the label is written, so the text is stored even though
            // the keyboard is gone.
            CloseKeyboard();
            string str = enterString.Replace("\n", "");
            changeSceneUgcId.text = str;
        }

        /// <summary>
        /// Edits the label one key at a time. OUTPUT appends its text with newlines stripped, ENTER
        /// only closes the keyboard, and BACKSPACE drops the last character. Other key types are
        /// ignored. No click event is raised here, unlike in the VR callback.
        /// </summary>
        private void OnEnterChangeSceneUgcIdVMCallback(MultiLanguageKeyboardBaseController.KeyType keyType, string enterString)
        {
            switch (keyType)
            {
                case MultiLanguageKeyboardBaseController.KeyType.OUTPUT:
                    // Newlines are stripped so an output containing "\n" cannot add a line break
                    // to the id. For example, "7\n" appends just "7".
                    enterString = enterString.Replace("\n", "");
                    changeSceneUgcId.text += enterString;
                    break;
                // ENTER leaves the label as it is. The id already holds everything typed so far.
                case MultiLanguageKeyboardBaseController.KeyType.ENTER:
                    CloseKeyboard();
                    break;
                // On an empty label this does nothing. With "123", the label becomes "12".
                case MultiLanguageKeyboardBaseController.KeyType.BACKSPACE:
                    if (changeSceneUgcId.text.Length > 0)
                        changeSceneUgcId.text = changeSceneUgcId.text.Remove(changeSceneUgcId.text.Length - 1, 1);
                    break;
            }
        }

    }
}
