/*
 * Drives the general settings page of a menu. It writes localized text into the page's labels,
 * shows or hides groups of setting rows by device, mode and feature, and shows each on/off setting
 * by switching between a normal and a pressed button object. Setting values are not stored here,
 * apart from the power-save dropdown's selection. Callers pass in the state to display and read
 * back only the scroll position and the chosen power-save value. ChangeLanguage must run after a
 * language switch, because labels otherwise keep their current text. The power-save value is
 * mapped between powerSaveList entries and dropdown indices, and GenerateTimeText builds option
 * labels from those entries treated as seconds.
 */
using CommonComponent;
using SmartLocalization;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.Menu
{
    public class PDSGeneralSettingsMenuView : MenuView
    {
        /// <summary>
        /// Lookup keys for LanguageManager.Instance.GetTextValue. ChangeLanguage reads most of
        /// them, each into the label with the same stem. ShowUpToDateText also reads
        /// appUpToDateLocalizationKey. newVersionNumberLocalizationKey is read only by
        /// ShowNewVersionNumber, which uses its text as a string.Format pattern.
        /// </summary>
        private const string nameplateCardLocalizationKey = "STRING_SettingsMenu_General_NameCard";
        private const string nameplateCardDetailLocalizationKey = "STRING_SettingsMenu_General_NameCard_Detail";
        private const string controllerHintLocalizationKey = "STRING_SettingsMenu_General_ControllerHint";
        private const string visualQualityLocalizationKey = "STRING_Setting_Label_VisualQuality";
        private const string screenshotResolutionLocalizationKey = "STRING_SettingsMenu_General_ScreenshotResolution";
        private const string screenshotResolutionDetailLocalizationKey = "STRING_SettingsMenu_General_ScreenshotResolution_desc";
        private const string confirmationLocalizationKey = "STRING_SettingsMenu_General_Confirmation_Category";
        private const string participantActivityNotificationLocalizationKey = "STRING_SettingsMenu_General_ParticipantActivity";
        private const string alwaysAskStaySigninLocalizationKey = "STRING_SettingsMenu_General_AlwaysAskStaySignin";
        private const string alwaysAskWhenLeaveMeetingLocalizationKey = "STRING_SettingsMenu_General_AlwaysAskLeaveMeeting";
        private const string alwaysAskWhenQuittingAppLocalizationKey = "STRING_SettingsMenu_General_AlwaysAskSignOut";
        private const string alwaysAskWhenDetectDifferentHeightLocalizationKey = "STRING_SettingsMenu_General_AlwaysAskHeightChange";
        private const string alwaysLocalizationKey = "STRING_SettingsMenu_General_NameCard_AlwaysDisplay";
        private const string dynamicLocalizationKey = "STRING_SettingsMenu_General_NameCard_Dynamic";
        private const string hideLocalizationKey = "STRING_SettingsMenu_General_NameCard_Hide";
        private const string avatarLocalizationKey = "STRING_SettingsMenu_General_Avatar";
        private const string facialTrackingLocalizationKey = "STRING_SettingsMenu_General_FacialTracking";
        private const string facialTrackingDetailLocalizationKey = "STRING_SettingsMenu_General_FacialTracking_Detail";
        private const string alwaysAskUpdateVersionLocalizationKey = "STRING_SettingsMenu_General_AlwaysAskUpdateVersion";
        private const string fakeChairReminderLocalizationKey = "STRING_SettingsMenu_General_FakeChairReminder";
        private const string whiteboardLocalizationKey = "STRING_SettingsMenu_General_Whiteboard";
        private const string alwaysAskWhenClearWhiteboardCanvasLocalizationKey = "STRING_SettingsMenu_General_AlwaysAskWhenClearWhiteboardCanvas";
        private const string alwaysAskWhenDeleteWhiteboardLocalizationKey = "STRING_SettingsMenu_General_AlwaysAskWhenDeleteWhiteboard";
        private const string whiteboardSensitivityLocalizationKey = "STRING_SettingsMenu_General_Whiteboard_Sensitivity";
        private const string handTrackingCategoryLocalizationKey = "STRING_SettingsMenu_General_HandTracking_Category";
        private const string handTrackingLocalizationKey = "STRING_SettingsMenu_General_HandTracking";
        private const string handTrackingDetailLocalizationKey = "STRING_SettingsMenu_General_HandTracking_Detail";
        private const string uiCategoryLocalizationKey = "STRING_SettingsMenu_General_UI_Category";
        private const string environmentLocalizationKey = "STRING_SettingsMenu_General_Environment";
        private const string podLocalizationKey = "STRING_SettingsMenu_General_Pod";
        private const string podDetailLocalizationKey = "STRING_SettingsMenu_General_Pod_Details";
        private const string transitionAnimationLocalizationKey = "STRING_SettingsMenu_General_Transition";
        private const string transitionAnimationDetailLocalizationKey = "STRING_SettingsMenu_General_Transition_Detail";
        private const string autoClosePortalsLocalizationKey = "STRING_SettingsMenu_General_ClosePortal";
        private const string autoClosePortalsDetailLocalizationKey = "STRING_SettingsMenu_General_ClosePortal_Detail";
        private const string autoLockRemoveVisitorsLocalizationKey = "STRING_SettingsMenu_General_LockViverse";
        private const string autoLockRemoveVisitorsDetailLocalizationKey = "STRING_SettingsMenu_General_LockViverse_Detail";
        private const string resumeBackToViverseLocalizationKey = "STRING_SettingsMenu_General_ResumeBack";
        private const string resumeBackToViverseDetailLocalizationKey = "STRING_SettingsMenu_General_ResumeBack_Detail";
        private const string notificationsLocalizationKey = "STRING_SettingsMenu_General_Notification_Category";
        private const string friendRequestReceivedNotificationsLocalizationKey = "STRING_SettingsMenu_General_Notification_ReceiveInvitations";
        private const string friendRequestAcceptedNotificationsLocalizationKey = "STRING_SettingsMenu_General_Notification_AcceptedInvitations";
        private const string newChatMsgNotificationsLocalizationKey = "STRING_SettingsMenu_General_Notification_NewChatMessage";
        /// <summary>
        /// ChangeLanguage reads this key, with the _VFB suffix, for newChatMsgNotificationsText.
        /// </summary>
        private const string newChatMsgNotificationsVFBLocalizationKey = "STRING_SettingsMenu_General_Notification_NewChatMessage_VFB";
        private const string meetingStartedNotificationsLocalizationKey = "STRING_SettingsMenu_General_Notification_MeetingStarted";
        private const string updateCategoryLocalizationKey = "STRING_SettingsMenu_General_Update_Category";
        private const string newVersionAvailableLocalizationKey = "STRING_SettingsMenu_General_Update_New_Version_Available";
        private const string appUpToDateLocalizationKey = "STRING_SettingsMenu_General_Update_Your_App_Is_Up_To_Date";
        /// <summary>
        /// Its localized text is passed to string.Format with the version number as argument 0. Any
        /// {0} slot in the translation therefore receives that number.
        /// </summary>
        private const string newVersionNumberLocalizationKey = "STRING_SettingsMenu_General_Update_New_Version_Number";
        private const string updateButtonLocalizationKey = "STRING_MessageMenu_Btn_VersionCheck_Update";
        private const string askTurnOnLiveCaptionsWhenSwitchSpaceLocalizationKey = "STRING_SettingsMenu_General_AskTurnOnLiveCaptionsSwitchSpace";
        private const string uiAlwaysOnLocalizationKey = "STRING_Viewer_SettingMenu_UIAlwaysOn_Btn";
        private const string powerSaveModeLocalizationKey = "STRING_Viewer_SettingMenu_General_PowerSaveMode";
        private const string powerSaveModeDetailLocalizationKey = "STRING_Viewer_SettingMenu_General_PowerSaveMode_Detail";
        private const string dynamicFrameRateLocalizationKey = "STRING_SettingsMenu_General_DynamicFrameRate";
        private const string dynamicFrameRateDetailLocalizationKey = "STRING_SettingsMenu_General_DynamicFrameRate_Detail";

        //Text for general setting
        [SerializeField] private TextMeshProUGUI nameplateCardText;
        /// <summary>
        /// Any of these labels may be left unassigned. ChangeLanguage checks each one for null
        /// before writing, so a missing label is skipped and the rest of the page is still
        /// localized.
        /// </summary>
        [SerializeField] private TextMeshProUGUI nameplateCardDetailText;
        [SerializeField] private TextMeshProUGUI controllerHintText;
        [SerializeField] private TextMeshProUGUI visualQualityText;
        [SerializeField] private TextMeshProUGUI screenshotResolutionText;
        [SerializeField] private TextMeshProUGUI screenshotResolutionDetailText;
        [SerializeField] private TextMeshProUGUI confirmationsText;
        [SerializeField] private TextMeshProUGUI alwaysAskStaySigninText;
        [SerializeField] private TextMeshProUGUI alwaysAskWhenLeaveMeetingText;
        [SerializeField] private TextMeshProUGUI alwaysAskWhenQuittingAppText;
        [SerializeField] private TextMeshProUGUI avatarText;
        [SerializeField] private TextMeshProUGUI alwaysAskWhenDetectDifferentHeightText;
        [SerializeField] private TextMeshProUGUI facialTrackingText;
        [SerializeField] private TextMeshProUGUI facialTrackingDetailText;
        [SerializeField] private TextMeshProUGUI alwaysAskUpdateVersionText;
        [SerializeField] private TextMeshProUGUI fakeChairReminderText;
        [SerializeField] private TextMeshProUGUI whiteboardText;
        [SerializeField] private TextMeshProUGUI alwaysAskWhenClearWhiteboardCanvasText;
        [SerializeField] private TextMeshProUGUI alwaysAskWhenDeleteWhiteboardText;
        [SerializeField] private TextMeshProUGUI whiteboardSensitivityText;
        [SerializeField] private TextMeshProUGUI handTrackingCategoryText;
        [SerializeField] private TextMeshProUGUI handTrackingText;
        [SerializeField] private TextMeshProUGUI handTrackingDetailText;
        [SerializeField] private TextMeshProUGUI uiCategoryText;
        [SerializeField] private TextMeshProUGUI environmentText;
        [SerializeField] private TextMeshProUGUI podText;
        [SerializeField] private TextMeshProUGUI podDetailText;
        [SerializeField] private TextMeshProUGUI transitionAnimationText;
        [SerializeField] private TextMeshProUGUI transitionAnimationDetailText;
        [SerializeField] private TextMeshProUGUI autoClosePortalsText;
        [SerializeField] private TextMeshProUGUI autoClosePortalsDetailText;
        [SerializeField] private TextMeshProUGUI autoLockRemoveVisitorsText;
        [SerializeField] private TextMeshProUGUI autoLockRemoveVisitorsDetailText;
        [SerializeField] private TextMeshProUGUI resumeBackToViverseText;
        [SerializeField] private TextMeshProUGUI resumeBackToViverseDetailText;
        [SerializeField] private TextMeshProUGUI notificationsText;
        [SerializeField] private TextMeshProUGUI friendRequestReceivedNotificationsText;
        [SerializeField] private TextMeshProUGUI friendRequestAcceptedNotificationsText;
        [SerializeField] private TextMeshProUGUI newChatMsgNotificationsText;
        [SerializeField] private TextMeshProUGUI meetingStartedNotificationsText;
        [SerializeField] private TextMeshProUGUI participantActivityNotificationText;
        [SerializeField] private TextMeshProUGUI updateCategoryText;
        [SerializeField] private TextMeshProUGUI newVersionAvailableText;
        [SerializeField] private TextMeshProUGUI appUpToDateText;
        [SerializeField] private TextMeshProUGUI updateButtonText;
        [SerializeField] private TextMeshProUGUI askTurnOnLiveCaptionsWhenSwitchSpaceText;
        [SerializeField] private TextMeshProUGUI uiAlwaysOnItemLabel;
        [SerializeField] private TextMeshProUGUI powerSaveLabel;
        [SerializeField] private TextMeshProUGUI powerSaveSubLabel;
        /// <summary>
        /// The first four options must line up index for index with powerSaveList. ChangeLanguage
        /// writes options 0 to 3 by index. GetPowerSaveDropDownValue and SetPowerSaveDropDownValue
        /// translate between an option index and the list entry at that same index.
        /// </summary>
        [SerializeField] private TMP_Dropdown powerSaveDropDown;
        [SerializeField] private TextMeshProUGUI dynamicFrameRateText;
        [SerializeField] private TextMeshProUGUI dynamicFrameRateDetailText;
        /// <summary>
        /// Each toggle-style setting has two objects: the normal button and its pressed
        /// counterpart. The Toggle methods activate the pressed one and deactivate the normal one
        /// when the setting is on, and do the reverse when it is off. The nameplate card has three
        /// such pairs, one per visibility mode.
        /// </summary>
        [SerializeField] private GameObject nameplateCardAlwaysDisplayButton;
        [SerializeField] private GameObject nameplateCardAlwaysDisplayPressedButton;
        [SerializeField] private GameObject nameplateCardAutoButton;
        [SerializeField] private GameObject nameplateCardAutoPressedButton;
        [SerializeField] private GameObject nameplateCardAlwaysHideButton;
        [SerializeField] private GameObject nameplateCardAlwaysHidePressedButton;
        [SerializeField] private GameObject alwaysAskStaySigninButton;
        [SerializeField] private GameObject alwaysAskStaySigninButtonPressed;
        [SerializeField] private GameObject alwaysAskWhenLeaveMeetingButton;
        [SerializeField] private GameObject alwaysAskWhenLeaveMeetingButtonPressed;
        [SerializeField] private GameObject alwaysAskWhenQuittingAppButton;
        [SerializeField] private GameObject alwaysAskWhenQuittingAppButtonPressed;
        [SerializeField] private GameObject alwaysAskWhenDetectDifferentHeightButton;
        [SerializeField] private GameObject alwaysAskWhenDetectDifferentHeightButtonPressed;
        [SerializeField] private GameObject facialTrackingButton;
        [SerializeField] private GameObject facialTrackingButtonPressed;
        [SerializeField] private GameObject alwaysAskVersionCheckButton;
        [SerializeField] private GameObject alwaysAskVersionCheckButtonPressed;
        [SerializeField] private GameObject virtualChairSafetyReminderButton;
        [SerializeField] private GameObject virtualChairSafetyReminderButtonPressed;
        [SerializeField] private GameObject alwaysAskWhenClearWhiteboardCanvasButton;
        [SerializeField] private GameObject alwaysAskWhenClearWhiteboardCanvasButtonPressed;
        [SerializeField] private GameObject alwaysAskWhenDeleteWhiteboardButton;
        [SerializeField] private GameObject alwaysAskWhenDeleteWhiteboardButtonPressed;
        [SerializeField] private GameObject handTrackingButton;
        [SerializeField] private GameObject handTrackingButtonPressed;
        [SerializeField] private GameObject podButton;
        [SerializeField] private GameObject podButtonPressed;
        [SerializeField] private GameObject transitionAnimationButton;
        [SerializeField] private GameObject transitionAnimationButtonPressed;
        [SerializeField] private GameObject autoClosePortalsButton;
        [SerializeField] private GameObject autoClosePortalsButtonPressed;
        [SerializeField] private GameObject autoLockRemoveVisitorsButton;
        [SerializeField] private GameObject autoLockRemoveVisitorsButtonPressed;
        /// <summary>
        /// This is the whole auto-lock row, shown or hidden by SetAutoLockRemoveVisitorsShow. It is
        /// separate from the on/off pair above it.
        /// </summary>
        [SerializeField] private GameObject autoLockRemoveVisitorsObj;
        [SerializeField] private GameObject resumebackToViverseButton;
        [SerializeField] private GameObject resumebackToViverseButtonPressed;
        [SerializeField] private GameObject notificationButton;
        [SerializeField] private GameObject notificationPressed;
        /// <summary>
        /// notificationUpperObj is the whole notification group, driven by
        /// SetNotificationGroupShow. notificationRoot follows the master toggle in
        /// ToggleNotification, so its rows show only while notifications are on.
        /// </summary>
        [SerializeField] private GameObject notificationUpperObj;
        [SerializeField] private GameObject notificationRoot;
        [SerializeField] private GameObject friendRequestReceivedNotificationButton;
        [SerializeField] private GameObject friendRequestReceivedNotificationPressed;
        [SerializeField] private GameObject friendRequestAcceptedNotificationButton;
        [SerializeField] private GameObject friendRequestAcceptedNotificationButtonPressed;
        [SerializeField] private GameObject newChatMsgNotificationButton;
        [SerializeField] private GameObject newChatMsgNotificationButtonPressed;
        [SerializeField] private GameObject meetingStartedNotificationButton;
        [SerializeField] private GameObject meetingStartedNotificationButtonPressed;
        [SerializeField] private GameObject participantActivityNotificationButton;
        [SerializeField] private GameObject participantActivityNotificationButtonPressed;
        /// <summary>
        /// EnableUpdateVersionButton reads an InteractButton component from this object.
        /// </summary>
        [SerializeField] private GameObject updateVersionButton;
        [SerializeField] private GameObject askTurnOnLiveCaptionsWhenSwitchSpaceButton;
        [SerializeField] private GameObject askTurnOnLiveCaptionsWhenSwitchSpaceButtonPressed;
        /// <summary>
        /// These are whole rows, shown or hidden by EnableChatNotification and
        /// EnableMeetingStartedNotificationSetting. They are separate from those settings' on/off
        /// pairs.
        /// </summary>
        [SerializeField] private GameObject newChatMsgNotificationObj;
        [SerializeField] private GameObject meetingStartedNotificationSettingObj;
        [SerializeField] private GameObject uiAlwaysOnButton;
        [SerializeField] private GameObject uiAlwaysOnButtonPressed;
        [SerializeField] private GameObject dynamicFrameRateButton;
        [SerializeField] private GameObject dynamicFrameRateButtonPressed;

        /// <summary>
        /// Candidate power-save values, in dropdown order. GenerateTimeText formats the first three
        /// as seconds, so 60, 300 and 600 are shown as 1, 5 and 10 minutes. The last option is
        /// labelled from the Never key instead, and its number is only stored and returned.
        /// Reordering this array reorders which value each option stands for.
        /// </summary>
        private int[] powerSaveList = new int[4] {
            60,
            300,
            600,
            99999
        };

        /// <summary>
        /// EnableDeviceGeneralSettings activates one of these two arrays: the Viewer array in
        /// non-VR mode and the VR array otherwise. Nothing in this class deactivates them again.
        /// </summary>
        [SerializeField] private GameObject[] deviceGeneralSettingsVR;
        [SerializeField] private GameObject[] deviceGeneralSettingsViewer;
        /// <summary>
        /// EnableDeviceSpecificSettings activates only the array matching the headset it is given.
        /// Two enum values share the SUE array.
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
        /// DisableSettingsForVB and DisableSettingsForVVH only deactivate these rows. If an object
        /// also appears in an array that an Enable method activates, the later call wins. Calling
        /// the Disable method after the Enable methods therefore leaves that object hidden.
        /// </summary>
        [SerializeField] private GameObject[] vbDisabledSettings;
        [SerializeField] private GameObject[] vvhDisabledSettings;
        /// <summary>
        /// EnableFriendRelatedSettings shows or hides these rows together.
        /// </summary>
        [SerializeField] private GameObject[] friendRelatedSettings;

        /// <summary>
        /// GetVerticalScrollValue reads scrollBar and ResetScrollBarValue writes it.
        /// GoToScreenshotResolutionSection moves scrollRect directly instead.
        /// </summary>
        [SerializeField] private Scrollbar scrollBar;
        [SerializeField] private ScrollRect scrollRect;

        /// <summary>
        /// Rewrites every label from the language LanguageManager currently returns, and rebuilds
        /// the power-save option labels and caption. It also writes the up-to-date string into
        /// appUpToDateText. A version message shown earlier by ShowNewVersionNumber is therefore
        /// replaced until that method runs again.
        /// </summary>
        public void ChangeLanguage()
        {
            //Localize text
            string languageText = LanguageManager.Instance.GetTextValue(nameplateCardLocalizationKey);
            if (nameplateCardText != null)
            {
                // If the lookup returns null or an empty string, the label keeps what it already
                // shows, so a missing key never blanks it. Every label block in this method except
                // the dropdown block follows this pattern.
                nameplateCardText.text = string.IsNullOrEmpty(languageText) ? nameplateCardText.text : languageText;
            }

            languageText = LanguageManager.Instance.GetTextValue(nameplateCardDetailLocalizationKey);
            if (nameplateCardDetailText != null)
            {
                nameplateCardDetailText.text = string.IsNullOrEmpty(languageText) ? nameplateCardDetailText.text : languageText;
            }

            languageText = LanguageManager.Instance.GetTextValue(controllerHintLocalizationKey);
            if (controllerHintText != null)
            {
                controllerHintText.text = string.IsNullOrEmpty(languageText) ? controllerHintText.text : languageText;
            }

            languageText = LanguageManager.Instance.GetTextValue(visualQualityLocalizationKey);
            if (visualQualityText != null)
            {
                visualQualityText.text = string.IsNullOrEmpty(languageText) ? visualQualityText.text : languageText;
            }

            languageText = LanguageManager.Instance.GetTextValue(screenshotResolutionLocalizationKey);
            if (screenshotResolutionText != null)
            {
                screenshotResolutionText.text = string.IsNullOrEmpty(languageText) ? screenshotResolutionText.text : languageText;
            }

            languageText = LanguageManager.Instance.GetTextValue(screenshotResolutionDetailLocalizationKey);
            if (screenshotResolutionDetailText != null)
            {
                screenshotResolutionDetailText.text = string.IsNullOrEmpty(languageText) ? screenshotResolutionDetailText.text : languageText;
            }

            languageText = LanguageManager.Instance.GetTextValue(confirmationLocalizationKey);
            if (confirmationsText != null)
            {
                confirmationsText.text = string.IsNullOrEmpty(languageText) ? confirmationsText.text : languageText;
            }
            
            languageText = LanguageManager.Instance.GetTextValue(participantActivityNotificationLocalizationKey);
            if (participantActivityNotificationText != null)
            {
                participantActivityNotificationText.text = string.IsNullOrEmpty(languageText) ? participantActivityNotificationText.text : languageText;
            }

            languageText = LanguageManager.Instance.GetTextValue(alwaysAskStaySigninLocalizationKey);
            if (alwaysAskStaySigninText != null)
            {
                alwaysAskStaySigninText.text = string.IsNullOrEmpty(languageText) ? alwaysAskStaySigninText.text : languageText;
            }

            languageText = LanguageManager.Instance.GetTextValue(alwaysAskWhenLeaveMeetingLocalizationKey);
            if (alwaysAskWhenLeaveMeetingText != null)
            {
                alwaysAskWhenLeaveMeetingText.text = string.IsNullOrEmpty(languageText) ? alwaysAskWhenLeaveMeetingText.text : languageText;
            }

            languageText = LanguageManager.Instance.GetTextValue(alwaysAskWhenQuittingAppLocalizationKey);
            if (alwaysAskWhenQuittingAppText != null)
            {
                alwaysAskWhenQuittingAppText.text = string.IsNullOrEmpty(languageText) ? alwaysAskWhenQuittingAppText.text : languageText;
            }

            languageText = LanguageManager.Instance.GetTextValue(avatarLocalizationKey);
            if (avatarText != null)
            {
                avatarText.text = string.IsNullOrEmpty(languageText) ? avatarText.text : languageText;
            }

            languageText = LanguageManager.Instance.GetTextValue(alwaysAskWhenDetectDifferentHeightLocalizationKey);
            if (alwaysAskWhenDetectDifferentHeightText != null)
            {
                alwaysAskWhenDetectDifferentHeightText.text = string.IsNullOrEmpty(languageText) ? alwaysAskWhenDetectDifferentHeightText.text : languageText;
            }

            languageText = LanguageManager.Instance.GetTextValue(facialTrackingLocalizationKey);
            if (facialTrackingText != null)
            {
                facialTrackingText.text = string.IsNullOrEmpty(languageText) ? facialTrackingText.text : languageText;
            }

            languageText = LanguageManager.Instance.GetTextValue(facialTrackingDetailLocalizationKey);
            if (facialTrackingDetailText != null)
            {
                facialTrackingDetailText.text = string.IsNullOrEmpty(languageText) ? facialTrackingDetailText.text : languageText;
            }

            languageText = LanguageManager.Instance.GetTextValue(alwaysAskUpdateVersionLocalizationKey);
            if (alwaysAskUpdateVersionText != null)
            {
                alwaysAskUpdateVersionText.text = string.IsNullOrEmpty(languageText) ? alwaysAskUpdateVersionText.text : languageText;
            }

            languageText = LanguageManager.Instance.GetTextValue(fakeChairReminderLocalizationKey);
            if (fakeChairReminderText != null)
            {
                fakeChairReminderText.text = string.IsNullOrEmpty(languageText) ? fakeChairReminderText.text : languageText;
            }

            languageText = LanguageManager.Instance.GetTextValue(whiteboardLocalizationKey);
            if (whiteboardText != null)
            {
                whiteboardText.text = string.IsNullOrEmpty(languageText) ? whiteboardText.text : languageText;
            }

            languageText = LanguageManager.Instance.GetTextValue(alwaysAskWhenClearWhiteboardCanvasLocalizationKey);
            if (alwaysAskWhenClearWhiteboardCanvasText != null)
            {
                alwaysAskWhenClearWhiteboardCanvasText.text = string.IsNullOrEmpty(languageText) ? alwaysAskWhenClearWhiteboardCanvasText.text : languageText;
            }

            languageText = LanguageManager.Instance.GetTextValue(alwaysAskWhenDeleteWhiteboardLocalizationKey);
            if (alwaysAskWhenDeleteWhiteboardText != null)
            {
                alwaysAskWhenDeleteWhiteboardText.text = string.IsNullOrEmpty(languageText) ? alwaysAskWhenDeleteWhiteboardText.text : languageText;
            }

            languageText = LanguageManager.Instance.GetTextValue(whiteboardSensitivityLocalizationKey);
            if (whiteboardSensitivityText != null)
            {
                whiteboardSensitivityText.text = string.IsNullOrEmpty(languageText) ? whiteboardSensitivityText.text : languageText;
            }

            languageText = LanguageManager.Instance.GetTextValue(handTrackingCategoryLocalizationKey);
            if (handTrackingCategoryText != null)
            {
                handTrackingCategoryText.text = string.IsNullOrEmpty(languageText) ? handTrackingCategoryText.text : languageText;
            }

            languageText = LanguageManager.Instance.GetTextValue(handTrackingLocalizationKey);
            if (handTrackingText != null)
            {
                handTrackingText.text = string.IsNullOrEmpty(languageText) ? handTrackingText.text : languageText;
            }

            languageText = LanguageManager.Instance.GetTextValue(handTrackingDetailLocalizationKey);
            if (handTrackingDetailText != null)
            {
                handTrackingDetailText.text = string.IsNullOrEmpty(languageText) ? handTrackingDetailText.text : languageText;
            }

            languageText = LanguageManager.Instance.GetTextValue(uiCategoryLocalizationKey);
            if (uiCategoryText != null)
            {
                uiCategoryText.text = string.IsNullOrEmpty(languageText) ? uiCategoryText.text : languageText;
            }

            languageText = LanguageManager.Instance.GetTextValue(environmentLocalizationKey);
            if (environmentText != null)
            {
                environmentText.text = string.IsNullOrEmpty(languageText) ? environmentText.text : languageText;
            }

            languageText = LanguageManager.Instance.GetTextValue(podLocalizationKey);
            if (podText != null)
            {
                podText.text = string.IsNullOrEmpty(languageText) ? podText.text : languageText;
            }

            languageText = LanguageManager.Instance.GetTextValue(podDetailLocalizationKey);
            if (podDetailText != null)
            {
                podDetailText.text = string.IsNullOrEmpty(languageText) ? podDetailText.text : languageText;
            }

            languageText = LanguageManager.Instance.GetTextValue(transitionAnimationLocalizationKey);
            if (transitionAnimationText != null)
            {
                transitionAnimationText.text = string.IsNullOrEmpty(languageText) ? transitionAnimationText.text : languageText;
            }

            languageText = LanguageManager.Instance.GetTextValue(transitionAnimationDetailLocalizationKey);
            if (transitionAnimationDetailText != null)
            {
                transitionAnimationDetailText.text = string.IsNullOrEmpty(languageText) ? transitionAnimationDetailText.text : languageText;
            }

            languageText = LanguageManager.Instance.GetTextValue(autoClosePortalsLocalizationKey);
            if (autoClosePortalsText != null)
            {
                autoClosePortalsText.text = string.IsNullOrEmpty(languageText) ? autoClosePortalsText.text : languageText;
            }

            languageText = LanguageManager.Instance.GetTextValue(autoClosePortalsDetailLocalizationKey);
            if (autoClosePortalsDetailText != null)
            {
                autoClosePortalsDetailText.text = string.IsNullOrEmpty(languageText) ? autoClosePortalsDetailText.text : languageText;
            }

            languageText = LanguageManager.Instance.GetTextValue(autoLockRemoveVisitorsLocalizationKey);
            if (autoLockRemoveVisitorsText != null)
            {
                autoLockRemoveVisitorsText.text = string.IsNullOrEmpty(languageText) ? autoLockRemoveVisitorsText.text : languageText;
            }

            languageText = LanguageManager.Instance.GetTextValue(autoLockRemoveVisitorsDetailLocalizationKey);
            if (autoLockRemoveVisitorsDetailText != null)
            {
                autoLockRemoveVisitorsDetailText.text = string.IsNullOrEmpty(languageText) ? autoLockRemoveVisitorsDetailText.text : languageText;
            }

            languageText = LanguageManager.Instance.GetTextValue(resumeBackToViverseLocalizationKey);
            if (resumeBackToViverseText != null)
            {
                resumeBackToViverseText.text = string.IsNullOrEmpty(languageText) ? resumeBackToViverseText.text : languageText;
            }

            languageText = LanguageManager.Instance.GetTextValue(resumeBackToViverseDetailLocalizationKey);
            if (resumeBackToViverseDetailText != null)
            {
                resumeBackToViverseDetailText.text = string.IsNullOrEmpty(languageText) ? resumeBackToViverseDetailText.text : languageText;
            }

            languageText = LanguageManager.Instance.GetTextValue(notificationsLocalizationKey);
            if (notificationsText != null)
            {
                notificationsText.text = string.IsNullOrEmpty(languageText) ? notificationsText.text : languageText;
            }

            languageText = LanguageManager.Instance.GetTextValue(friendRequestReceivedNotificationsLocalizationKey);
            if (friendRequestReceivedNotificationsText != null)
            {
                friendRequestReceivedNotificationsText.text = string.IsNullOrEmpty(languageText) ? friendRequestReceivedNotificationsText.text : languageText;
            }

            languageText = LanguageManager.Instance.GetTextValue(friendRequestAcceptedNotificationsLocalizationKey);
            if (friendRequestAcceptedNotificationsText != null)
            {
                friendRequestAcceptedNotificationsText.text = string.IsNullOrEmpty(languageText) ? friendRequestAcceptedNotificationsText.text : languageText;
            }

            // This label is filled from the _VFB variant of the new-chat-message key.
            languageText = LanguageManager.Instance.GetTextValue(newChatMsgNotificationsVFBLocalizationKey);
            if (newChatMsgNotificationsText != null)
            {
                newChatMsgNotificationsText.text = string.IsNullOrEmpty(languageText) ? newChatMsgNotificationsText.text : languageText;
            }

            languageText = LanguageManager.Instance.GetTextValue(meetingStartedNotificationsLocalizationKey);
            if (meetingStartedNotificationsText != null)
            {
                meetingStartedNotificationsText.text = string.IsNullOrEmpty(languageText) ? meetingStartedNotificationsText.text : languageText;
            }

            languageText = LanguageManager.Instance.GetTextValue(updateCategoryLocalizationKey);
            if (updateCategoryText != null)
            {
                updateCategoryText.text = string.IsNullOrEmpty(languageText) ? updateCategoryText.text : languageText;
            }

            languageText = LanguageManager.Instance.GetTextValue(newVersionAvailableLocalizationKey);
            if (newVersionAvailableText != null)
            {
                newVersionAvailableText.text = string.IsNullOrEmpty(languageText) ? newVersionAvailableText.text : languageText;
            }

            languageText = LanguageManager.Instance.GetTextValue(appUpToDateLocalizationKey);
            if (appUpToDateText != null)
            {
                appUpToDateText.text = string.IsNullOrEmpty(languageText) ? appUpToDateText.text : languageText;
            }

            languageText = LanguageManager.Instance.GetTextValue(updateButtonLocalizationKey);
            if (updateButtonText != null)
            {
                updateButtonText.text = string.IsNullOrEmpty(languageText) ? updateButtonText.text : languageText;
            }

            languageText = LanguageManager.Instance.GetTextValue(askTurnOnLiveCaptionsWhenSwitchSpaceLocalizationKey);
            if (askTurnOnLiveCaptionsWhenSwitchSpaceText != null)
            {
                askTurnOnLiveCaptionsWhenSwitchSpaceText.text = string.IsNullOrEmpty(languageText) ? askTurnOnLiveCaptionsWhenSwitchSpaceText.text : languageText;
            }

            languageText = LanguageManager.Instance.GetTextValue(uiAlwaysOnLocalizationKey);
            if (uiAlwaysOnItemLabel != null)
            {
                uiAlwaysOnItemLabel.text = string.IsNullOrEmpty(languageText) ? uiAlwaysOnItemLabel.text : languageText;
            }

            languageText = LanguageManager.Instance.GetTextValue(powerSaveModeLocalizationKey);
            if (powerSaveLabel != null)
            {
                powerSaveLabel.text = string.IsNullOrEmpty(languageText) ? powerSaveLabel.text : languageText;
            }

            languageText = LanguageManager.Instance.GetTextValue(powerSaveModeDetailLocalizationKey);
            if (powerSaveSubLabel != null)
            {
                powerSaveSubLabel.text = string.IsNullOrEmpty(languageText) ? powerSaveSubLabel.text : languageText;
            }

            // The dropdown must hold at least four options, or these index writes throw. Option
            // labels are rebuilt because their text comes from language keys. Only the first three
            // are time values, and GenerateTimeText turns them into 1, 5 and 10 minute texts.
            if (powerSaveDropDown != null)
            {
                //Update the options'text and set the current option to the previous one
                powerSaveDropDown.options[0].text = GenerateTimeText(powerSaveList[0]);
                powerSaveDropDown.options[1].text = GenerateTimeText(powerSaveList[1]);
                powerSaveDropDown.options[2].text = GenerateTimeText(powerSaveList[2]);
                // The last option is labelled straight from the Never key. Unlike the labels
                // above, it has no empty-string fallback, so whatever the lookup returns is
                // written.
                powerSaveDropDown.options[3].text = LanguageManager.Instance.GetTextValue("STRING_Viewer_SettingMenu_General_PowerSaveMode_Never");

                // The caption is a separate text showing the selected option. Editing the option
                // list does not change it, so it is copied again from options[value] to show the
                // new language without changing the selection.
                powerSaveDropDown.captionText.text = powerSaveDropDown.options[powerSaveDropDown.value].text;
            }
            
            languageText = LanguageManager.Instance.GetTextValue(dynamicFrameRateLocalizationKey);
            if (dynamicFrameRateText != null)
            {
                dynamicFrameRateText.text = string.IsNullOrEmpty(languageText) ? dynamicFrameRateText.text : languageText;
            }

            languageText = LanguageManager.Instance.GetTextValue(dynamicFrameRateDetailLocalizationKey);
            if (dynamicFrameRateDetailText != null)
            {
                dynamicFrameRateDetailText.text = string.IsNullOrEmpty(languageText) ? dynamicFrameRateDetailText.text : languageText;
            }
        }

        /// <summary>
        /// Picks one of two row arrays from VRSystem.instance.IsNonVRMode and activates every
        /// entry. The other array is left untouched, so its rows keep their current state. A null
        /// array is skipped, but each entry of a non-null array is dereferenced and must be
        /// assigned.
        /// </summary>
        public void EnableDeviceGeneralSettings()
        {
            Debug.Log(string.Format("[PDSGeneralSettingsMenuView][EnableDeviceGeneralSettings] IsNonVRMode: {0}",
                VRSystem.instance.IsNonVRMode));

            if (VRSystem.instance.IsNonVRMode)
            {
                if (deviceGeneralSettingsViewer != null)
                {
                    for (int i = 0; i < deviceGeneralSettingsViewer.Length; i++)
                    {
                        deviceGeneralSettingsViewer[i].SetActive(true);
                    }
                }
            }
            else
            {
                if (deviceGeneralSettingsVR != null)
                {
                    for (int i = 0; i < deviceGeneralSettingsVR.Length; i++)
                    {
                        deviceGeneralSettingsVR[i].SetActive(true);
                    }
                }
            }
        }

        /// <summary>
        /// Shows the pressed button when on and the normal button when off. Each object is
        /// null-checked on its own, so an unassigned half of the pair is skipped without affecting
        /// the other. It only reflects the flag the caller passes in and stores nothing.
        /// </summary>
        public void ToggleAlwaysAskStaySignin(bool on)
        {
            if (alwaysAskStaySigninButton != null)
            {
                alwaysAskStaySigninButton.SetActive(!on);
            }

            if (alwaysAskStaySigninButtonPressed != null)
            {
                alwaysAskStaySigninButtonPressed.SetActive(on);
            }
        }

        /// <summary>
        /// Shows the leave-meeting confirmation state with the same pressed/normal swap. It is
        /// display only and the flag is not kept.
        /// </summary>
        public void ToggleAlwaysAskWhenLeaveMeeting(bool on)
        {
            if (alwaysAskWhenLeaveMeetingButton != null)
            {
                alwaysAskWhenLeaveMeetingButton.SetActive(!on);
            }

            if (alwaysAskWhenLeaveMeetingButtonPressed != null)
            {
                alwaysAskWhenLeaveMeetingButtonPressed.SetActive(on);
            }
        }

        /// <summary>
        /// Shows the quit-app confirmation state. When on, the pressed object is active and the
        /// normal one inactive.
        /// </summary>
        public void ToggleAlwaysAskWhenQuittingApp(bool on)
        {
            if (alwaysAskWhenQuittingAppButton != null)
            {
                alwaysAskWhenQuittingAppButton.SetActive(!on);
            }

            if (alwaysAskWhenQuittingAppButtonPressed != null)
            {
                alwaysAskWhenQuittingAppButtonPressed.SetActive(on);
            }
        }

        /// <summary>
        /// Shows the height-change confirmation state. Either object may be unassigned and is then
        /// skipped.
        /// </summary>
        public void ToggleAlwaysAskWhenDetectDifferentHeight(bool on)
        {
            if (alwaysAskWhenDetectDifferentHeightButton != null)
            {
                alwaysAskWhenDetectDifferentHeightButton.SetActive(!on);
            }

            if (alwaysAskWhenDetectDifferentHeightButtonPressed != null)
            {
                alwaysAskWhenDetectDifferentHeightButtonPressed.SetActive(on);
            }
        }

        /// <summary>
        /// Shows the facial tracking state on its button pair. The label and detail text are
        /// written separately by ChangeLanguage.
        /// </summary>
        public void ToggleFacialTracking(bool on)
        {
            if (facialTrackingButton != null)
            {
                facialTrackingButton.SetActive(!on);
            }

            if (facialTrackingButtonPressed != null)
            {
                facialTrackingButtonPressed.SetActive(on);
            }
        }

        /// <summary>
        /// Activates the row array for the given headset. For any headset listed in the switch, it
        /// then starts ResetScrollBarValue so the scrollbar returns to 1.0 once the newly shown
        /// rows are laid out. Rows are only turned on here, never off, so calling it for two
        /// headsets leaves both sets visible.
        /// </summary>
        public void EnableDeviceSpecificSettings(VRHeadSetDevice headsetDevice)
        {
            switch (headsetDevice)
            {
                case VRHeadSetDevice.VivePro:
                    {
                        if (deviceSpecificSettingsVIVEPro != null)
                        {
                            for (int i = 0; i < deviceSpecificSettingsVIVEPro.Length; i++)
                            {
                                deviceSpecificSettingsVIVEPro[i].SetActive(true);
                            }
                        }
                    }
                    break;
                case VRHeadSetDevice.VivePro2:
                    {
                        if (deviceSpecificSettingsVIVEPro2 != null)
                        {
                            for (int i = 0; i < deviceSpecificSettingsVIVEPro2.Length; i++)
                            {
                                deviceSpecificSettingsVIVEPro2[i].SetActive(true);
                            }
                        }
                    }
                    break;
                // Two enum values fall through to this one case and share
                // deviceSpecificSettingsSUE.
                case VRHeadSetDevice.Sunrise:
                case VRHeadSetDevice.Sunrise15:
                    {
                        if (deviceSpecificSettingsSUE != null)
                        {
                            for (int i = 0; i < deviceSpecificSettingsSUE.Length; i++)
                            {
                                deviceSpecificSettingsSUE[i].SetActive(true);
                            }
                        }
                    }
                    break;
                case VRHeadSetDevice.Hubble:
                    {
                        if (deviceSpecificSettingsHUE != null)
                        {
                            for (int i = 0; i < deviceSpecificSettingsHUE.Length; i++)
                            {
                                deviceSpecificSettingsHUE[i].SetActive(true);
                            }
                        }
                    }
                    break;
                case VRHeadSetDevice.Eyra:
                    {
                        if (deviceSpecificSettingsEyra != null)
                        {
                            for (int i = 0; i < deviceSpecificSettingsEyra.Length; i++)
                            {
                                deviceSpecificSettingsEyra[i].SetActive(true);
                            }
                        }
                    }
                    break;
                case VRHeadSetDevice.PurePc:
                    {
                        if (deviceSpecificSettingsPurePc != null)
                        {
                            for (int i = 0; i < deviceSpecificSettingsPurePc.Length; i++)
                            {
                                deviceSpecificSettingsPurePc[i].SetActive(true);
                            }
                        }
                    }
                    break;
                case VRHeadSetDevice.PureAndroid:
                    {
                        if (deviceSpecificSettingsPureAndroid != null)
                        {
                            for (int i = 0; i < deviceSpecificSettingsPureAndroid.Length; i++)
                            {
                                deviceSpecificSettingsPureAndroid[i].SetActive(true);
                            }
                        }
                    }
                    break;
                case VRHeadSetDevice.PureIos:
                    {
                        if (deviceSpecificSettingsPureIos != null)
                        {
                            for (int i = 0; i < deviceSpecificSettingsPureIos.Length; i++)
                            {
                                deviceSpecificSettingsPureIos[i].SetActive(true);
                            }
                        }
                    }
                    break;
                case VRHeadSetDevice.PureMacOS:
                    {
                        if (deviceSpecificSettingsPureMacOS != null)
                        {
                            for (int i = 0; i < deviceSpecificSettingsPureMacOS.Length; i++)
                            {
                                deviceSpecificSettingsPureMacOS[i].SetActive(true);
                            }
                        }
                    }
                    break;
                default:
                    {
                        // Return, not break: an unlisted headset activates nothing and also skips
                        // the scroll reset below.
                        return;
                    }
            }

            // StartCoroutine runs on this component. Unity will not start a coroutine on an
            // inactive GameObject, so the page must be active when this method is called.
            StartCoroutine(ResetScrollBarValue());
        }
        
        /// <summary>
        /// Hides each row in vbDisabledSettings. Nothing in this class shows them again. A null
        /// array is skipped, but each entry must be assigned.
        /// </summary>
        public void DisableSettingsForVB()
        {
            if (vbDisabledSettings != null)
            {
                for (int i = 0; i < vbDisabledSettings.Length; i++)
                {
                    vbDisabledSettings[i].SetActive(false);
                }
            }
        }
        
        /// <summary>
        /// Hides each row in vvhDisabledSettings, with the same one-way behaviour as
        /// DisableSettingsForVB.
        /// </summary>
        public void DisableSettingsForVVH()
        {
            if (vvhDisabledSettings != null)
            {
                for (int i = 0; i < vvhDisabledSettings.Length; i++)
                {
                    vvhDisabledSettings[i].SetActive(false);
                }
            }
        }

        /// <summary>
        /// Unlike the Disable group methods, this one both shows and hides. It sets every entry to
        /// the given flag, so calling it with true undoes an earlier false.
        /// </summary>
        public void EnableFriendRelatedSettings(bool enable)
        {
            if (friendRelatedSettings != null)
            {
                for (int i = 0; i < friendRelatedSettings.Length; i++)
                {
                    friendRelatedSettings[i].SetActive(enable);
                }
            }
        }

        /// <summary>
        /// Shows the version-check confirmation state on its button pair. Each object is
        /// null-checked.
        /// </summary>
        public void ToggleAlwaysAskVersionCheck(bool on)
        {
            if (alwaysAskVersionCheckButton != null)
            {
                alwaysAskVersionCheckButton.SetActive(!on);
            }

            if (alwaysAskVersionCheckButtonPressed != null)
            {
                alwaysAskVersionCheckButtonPressed.SetActive(on);
            }
        }

        /// <summary>
        /// Shows the chair safety reminder state. When on, the pressed object is active and the
        /// normal one inactive.
        /// </summary>
        public void ToogleVirtualChairSafetyReminder(bool on)
        {
            if (virtualChairSafetyReminderButton != null)
            {
                virtualChairSafetyReminderButton.SetActive(!on);
            }

            if (virtualChairSafetyReminderButtonPressed != null)
            {
                virtualChairSafetyReminderButtonPressed.SetActive(on);
            }
        }

        /// <summary>
        /// Shows the clear-canvas confirmation state on its button pair.
        /// </summary>
        public void ToggleAlwaysAskWhenClearWhiteboardCanvas(bool on)
        {
            if (alwaysAskWhenClearWhiteboardCanvasButton != null)
            {
                alwaysAskWhenClearWhiteboardCanvasButton.SetActive(!on);
            }

            if (alwaysAskWhenClearWhiteboardCanvasButtonPressed != null)
            {
                alwaysAskWhenClearWhiteboardCanvasButtonPressed.SetActive(on);
            }
        }

        /// <summary>
        /// Shows the delete-whiteboard confirmation state on its button pair.
        /// </summary>
        public void ToggleAlwaysAskWhenDeleteWhiteboard(bool on)
        {
            if (alwaysAskWhenDeleteWhiteboardButton != null)
            {
                alwaysAskWhenDeleteWhiteboardButton.SetActive(!on);
            }

            if (alwaysAskWhenDeleteWhiteboardButtonPressed != null)
            {
                alwaysAskWhenDeleteWhiteboardButtonPressed.SetActive(on);
            }
        }

        /// <summary>
        /// Shows the hand tracking state on its button pair. It is display only; the caller keeps
        /// the actual flag.
        /// </summary>
        public void ToggleHandTracking(bool on)
        {
            if (handTrackingButton != null)
            {
                handTrackingButton.SetActive(!on);
            }

            if (handTrackingButtonPressed != null)
            {
                handTrackingButtonPressed.SetActive(on);
            }
        }

        /// <summary>
        /// Get the vertical position of the scollbar's handle(0~1)
        /// </summary>
        public float GetVerticalScrollValue()
        {
            // With no scrollbar it reports 1.0, the same value ResetScrollBarValue writes. Callers
            // therefore see a missing scrollbar as a page at its reset position.
            if (scrollBar != null)
            {
                return scrollBar.value;
            }

            return 1.0f;
        }

        /// <summary>
        /// Started only by EnableDeviceSpecificSettings, after it has activated rows in the same
        /// frame.
        /// </summary>
        IEnumerator ResetScrollBarValue()
        {
            // Wait until the layout rebuilds itself.
            yield return new WaitForEndOfFrame();

            // Hack: Change value to change visuals.
            if (scrollBar != null)
            {
                // Assigning Scrollbar.value moves the handle and raises the scrollbar's
                // onValueChanged event. 1.0 matches the fallback in GetVerticalScrollValue.
                scrollBar.value = 1.0f;
            }
        }

        /// <summary>
        /// Moves the ScrollRect content to its top edge, which is verticalNormalizedPosition 1. It
        /// acts at once, without waiting for the end of the frame, and works through scrollRect
        /// rather than scrollBar.
        /// </summary>
        public void GoToScreenshotResolutionSection()
        {
            // Hack: Change value to change visuals.
            if (scrollRect != null)
            {
                scrollRect.verticalNormalizedPosition = 1.0f;
            }
        }

        /// <summary>
        /// Shows or hides the detail label's whole GameObject. ChangeLanguage still writes its text
        /// while it is hidden, so it shows current text when displayed again.
        /// </summary>
        public void DisplayScreenshotResolutionDetailText(bool display)
        {
            if (screenshotResolutionDetailText != null)
            {
                screenshotResolutionDetailText.gameObject.SetActive(display);
            }
        }

        /// <summary>
        /// Shows the pod setting state on its button pair. Each object is null-checked.
        /// </summary>
        public void TogglePod(bool on)
        {
            if (podButton != null)
            {
                podButton.SetActive(!on);
            }

            if (podButtonPressed != null)
            {
                podButtonPressed.SetActive(on);
            }
        }

        /// <summary>
        /// Set the appropriate name plate button to show the selected option information.
        /// </summary>
        /// <param name="nameplateCardSetting">The name plate card setting</param>
        public void ToggleNameplateCard(NameCardController.VisibilityMode nameplateCardSetting)
        {
            // Each mode has its own pair. For one of the three modes, exactly that pair shows
            // pressed and the other two show normal. For example, Automatic activates
            // nameplateCardAutoPressedButton plus the AlwaysDisplay and AlwaysHide normal buttons.
            // A value matching none of the three leaves all three pairs in their normal state.
            SetObjShow(nameplateCardAlwaysDisplayButton, nameplateCardSetting != NameCardController.VisibilityMode.AlwaysShow);
            SetObjShow(nameplateCardAlwaysDisplayPressedButton, nameplateCardSetting == NameCardController.VisibilityMode.AlwaysShow);
            SetObjShow(nameplateCardAutoButton, nameplateCardSetting != NameCardController.VisibilityMode.Automatic);
            SetObjShow(nameplateCardAutoPressedButton, nameplateCardSetting == NameCardController.VisibilityMode.Automatic);
            SetObjShow(nameplateCardAlwaysHideButton, nameplateCardSetting != NameCardController.VisibilityMode.AlwaysHide);
            SetObjShow(nameplateCardAlwaysHidePressedButton, nameplateCardSetting == NameCardController.VisibilityMode.AlwaysHide);
        }

        /// <summary>
        /// A null-safe SetActive: an unassigned object is skipped. ToggleNameplateCard uses it so
        /// each of its six objects is set on its own.
        /// </summary>
        private void SetObjShow(GameObject btnObj, bool isShow)
        {
            if (btnObj == null)
            {
                return;
            }

            btnObj.SetActive(isShow);
        }

        /// <summary>
        /// Delegates to ToggleButtons. From here down, most on/off settings use that helper instead
        /// of repeating the null checks.
        /// </summary>
        public void ToggleTransitionAnimation(bool on)
        {
            ToggleButtons(on, transitionAnimationButton, transitionAnimationButtonPressed);
        }

        /// <summary>
        /// Shows the auto-close-portals state through ToggleButtons.
        /// </summary>
        public void ToggleAutoClosePortals(bool on)
        {
            ToggleButtons(on, autoClosePortalsButton, autoClosePortalsButtonPressed);
        }

        /// <summary>
        /// Shows the auto-lock state on its pair. Whether the whole row is visible is set
        /// separately by SetAutoLockRemoveVisitorsShow.
        /// </summary>
        public void ToggleAutoLockRemoveVisitors(bool on)
        {
            ToggleButtons(on, autoLockRemoveVisitorsButton, autoLockRemoveVisitorsButtonPressed);
        }
        
        /// <summary>
        /// Shows the resume-back state on its button pair through ToggleButtons.
        /// </summary>
        public void ToggleResumeBackToViverse(bool on)
        {
            ToggleButtons(on, resumebackToViverseButton, resumebackToViverseButtonPressed);
        }

        /// <summary>
        /// Besides swapping the master button pair, it shows the notification sub-settings under
        /// notificationRoot only while notifications are on. Turning it off hides those rows,
        /// whatever their own toggle states.
        /// </summary>
        public void ToggleNotification(bool on)
        {
            ToggleButtons(on, notificationButton, notificationPressed);
            notificationRoot.SetActive(on);
        }

        /// <summary>
        /// Shows the friend-request-received notification state. Its row sits under
        /// notificationRoot, so it is visible only while ToggleNotification is on.
        /// </summary>
        public void ToggleFriendRequestReceivedNotification(bool on)
        {
            ToggleButtons(on, friendRequestReceivedNotificationButton, friendRequestReceivedNotificationPressed);
        }

        /// <summary>
        /// Shows the friend-request-accepted notification state on its pair.
        /// </summary>
        public void ToggleFriendRequestAcceptedNotification(bool on)
        {
            ToggleButtons(on, friendRequestAcceptedNotificationButton, friendRequestAcceptedNotificationButtonPressed);
        }

        /// <summary>
        /// Shows the new-chat-message notification state. Whether the row exists on the page is
        /// controlled by EnableChatNotification.
        /// </summary>
        public void ToggleNewChatMsgNotification(bool on)
        {
            ToggleButtons(on, newChatMsgNotificationButton, newChatMsgNotificationButtonPressed);
        }

        /// <summary>
        /// Shows the meeting-started notification state. Row visibility is set separately by
        /// EnableMeetingStartedNotificationSetting.
        /// </summary>
        public void ToggleMeetingStartedNotification(bool on)
        {
            ToggleButtons(on, meetingStartedNotificationButton, meetingStartedNotificationButtonPressed);
        }

        /// <summary>
        /// Shows the participant activity notification state on its pair.
        /// </summary>
        public void ToggleParticipantActivityNotification(bool on)
        {
            ToggleButtons(on, participantActivityNotificationButton, participantActivityNotificationButtonPressed);
        }

        /// <summary>
        /// Shows the UI-always-on state on its pair.
        /// </summary>
        public void ToggleUiAlwaysOn(bool on)
        {
            ToggleButtons(on, uiAlwaysOnButton, uiAlwaysOnButtonPressed);
        }

        /// <summary>
        /// Shows the dynamic frame rate state on its pair.
        /// </summary>
        public void ToggleDynamicFrameRate(bool on)
        {
            ToggleButtons(on, dynamicFrameRateButton, dynamicFrameRateButtonPressed);
        }

        /// <summary>
        /// Shared helper for the on/off pairs. On activates btnPressedObj and deactivates btnObj;
        /// off does the reverse. Either object may be null and is then skipped without affecting
        /// the other.
        /// </summary>
        private void ToggleButtons(bool on, GameObject btnObj, GameObject btnPressedObj)
        {
            if (btnObj != null)
            {
                btnObj.SetActive(!on);
            }

            if (btnPressedObj != null)
            {
                btnPressedObj.SetActive(on);
            }
        }

        /// <summary>
        /// Shows or hides the entire notification group, including the master toggle. This is
        /// independent of notificationRoot, which ToggleNotification drives. It does nothing if the
        /// group object is unassigned.
        /// </summary>
        public void SetNotificationGroupShow(bool isShow)
        {
            if (notificationUpperObj == null)
            {
                return;
            }

            notificationUpperObj.SetActive(isShow);
        }

        /// <summary>
        /// Shows or hides the whole auto-lock row. It does nothing if the row object is unassigned.
        /// </summary>
        public void SetAutoLockRemoveVisitorsShow(bool isShow)
        {
            if (autoLockRemoveVisitorsObj == null)
            {
                return;
            }

            autoLockRemoveVisitorsObj.SetActive(isShow);
        }

        /// <summary>
        /// Maps the selected dropdown index to its powerSaveList entry; for example, index 1 gives
        /// 300. With no dropdown, or an index of 4 or more, it logs an error and returns 0. 0 is
        /// not a list entry, so passing it back to SetPowerSaveDropDownValue selects index 0.
        /// </summary>
        public int GetPowerSaveDropDownValue()
        {
            if (powerSaveDropDown != null && powerSaveDropDown.value < powerSaveList.Length)
            {
                return powerSaveList[powerSaveDropDown.value];
            }

            Debug.LogError("[PDSGeneralSettingsMenuView::GetPowerSaveDropDownValue] Unexpect case.");
            return 0;
        }

        /// <summary>
        /// Selects the option whose list entry equals value exactly. TMP_Dropdown's value setter
        /// refreshes the caption, and it raises onValueChanged when the index actually changes. Any
        /// listener on the dropdown can therefore run from this call.
        /// </summary>
        public void SetPowerSaveDropDownValue(int value)
        {
            if (powerSaveDropDown != null)
            {
                Debug.Log(string.Format("[PDSGeneralSettingsMenuView::GetPowerSaveDropDownValue] {0}", value));
                powerSaveDropDown.value = FindPowerSaveDropDownIndex(value);
            }
        }

        /// <summary>
        /// Linear search for an exact match, where the first match wins. Unmatched values fall back
        /// to 0, so 120 selects the first option (60) rather than the nearest one, while 600 gives
        /// index 2.
        /// </summary>
        private int FindPowerSaveDropDownIndex(int value)
        {
            int result = 0;
            for(int i = 0; i < powerSaveList.Length; ++i)
            {
                if(value == powerSaveList[i])
                {
                    result = i;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Formats a whole number of seconds with localized patterns. Values under 60 use the
        /// seconds pattern and values under 3600 are split into minutes and seconds. ChangeLanguage
        /// passes only 60, 300 and 600, so all three take the minutes branch.
        /// </summary>
        private string GenerateTimeText(int value)
        {
            string result = value.ToString();
            if (value < 60)
            {
                // For example, 30 gives the seconds pattern with 30 as argument 0.
                result = string.Format(LanguageManager.Instance.GetTextValue("STRING_Viewer_SettingMenu_General_PowerSaveMode_sec"), value);
            }
            else if (value < 3600)
            {
                // For example, 60 gives min 1 and sec 0, which selects the minutes-only pattern.
                // 90 gives 1 and 30, which selects the minutes-and-seconds pattern with both
                // arguments.
                int min = value / 60;
                int sec = value % 60;
                if (sec == 0)
                {
                    result = string.Format(LanguageManager.Instance.GetTextValue("STRING_Viewer_SettingMenu_General_PowerSaveMode_min"), min);
                }
                else
                {
                    result = string.Format(LanguageManager.Instance.GetTextValue("STRING_Viewer_SettingMenu_General_PowerSaveMode_min_sec"), min, sec);
                }
            }
            else
            {
                // 3600 or more has no pattern. It logs an error and returns the plain number
                // string set at the start.
                Debug.LogError("[ViewerSettingsGeneralPageView::GenerateTimeText] Unexpect case. " + value);
            }

            return result;
        }

        /// <summary>
        /// Closes the dropdown's open option list through TMP_Dropdown.Hide. The selection and
        /// caption are left as they are.
        /// </summary>
        public void HidePowerSaveModeDropdown()
        {
            if(powerSaveDropDown != null)
            {
                powerSaveDropDown.Hide();
            }
        }

        /// <summary>
        /// Puts the up-to-date message back into appUpToDateText, for example after
        /// ShowNewVersionNumber has replaced it. It uses the same keep-on-empty fallback as
        /// ChangeLanguage.
        /// </summary>
        public void ShowUpToDateText()
        {
            if (appUpToDateText != null)
            {
                string languageText = LanguageManager.Instance.GetTextValue(appUpToDateLocalizationKey);
                appUpToDateText.text = string.IsNullOrEmpty(languageText) ? appUpToDateText.text : languageText;
            }
        }

        /// <summary>
        /// Reuses appUpToDateText, so the label shows either the up-to-date message or the version
        /// message, never both. If the key returns null or empty, the label is left as it was. A
        /// null versionNumber is formatted as an empty slot.
        /// </summary>
        public void ShowNewVersionNumber(string versionNumber)
        {
            if (appUpToDateText != null)
            {
                string newVersionText = LanguageManager.Instance.GetTextValue(newVersionNumberLocalizationKey);
                if (!string.IsNullOrEmpty(newVersionText))
                {
                    newVersionText = string.Format(newVersionText, versionNumber);
                    appUpToDateText.text = newVersionText;
                }
            }
        }

        /// <summary>
        /// Looks up the InteractButton on the object each time it is called. It sets both the
        /// button's enabled state and its collider from the same flag, so the two always match.
        /// </summary>
        public void EnableUpdateVersionButton(bool enable)
        {
            if (updateVersionButton != null)
            {
                InteractButton updateButton = updateVersionButton.gameObject.GetComponent<InteractButton>();
                updateButton.SetBtnEnable(enable);
                updateButton.SetColliderEnable(enable);
            }
        }

        /// <summary>
        /// Shows the live-captions prompt state on its pair. Each object is null-checked on its
        /// own.
        /// </summary>
        public void ToggleAskTurnOnLiveCaptionsWhenSwitchSpace(bool on)
        {
            if(askTurnOnLiveCaptionsWhenSwitchSpaceButton != null)
            {
                askTurnOnLiveCaptionsWhenSwitchSpaceButton.SetActive(!on);
            }

            if(askTurnOnLiveCaptionsWhenSwitchSpaceButtonPressed != null)
            {
                askTurnOnLiveCaptionsWhenSwitchSpaceButtonPressed.SetActive(on);
            }
        }

        /// <summary>
        /// Shows or hides the whole new-chat-message row. It does nothing if the row object is
        /// unassigned, and the row's on/off state is set separately by
        /// ToggleNewChatMsgNotification.
        /// </summary>
        public void EnableChatNotification(bool isShow)
        {
            if(newChatMsgNotificationObj == null)
            {
                return;
            }

            newChatMsgNotificationObj.SetActive(isShow);
        }

        /// <summary>
        /// Shows or hides the whole meeting-started row. It does nothing if the row object is
        /// unassigned, and the row's on/off state is set separately by
        /// ToggleMeetingStartedNotification.
        /// </summary>
        public void EnableMeetingStartedNotificationSetting(bool isShow)
        {
            if(meetingStartedNotificationSettingObj == null)
            {
                return;
            }

            meetingStartedNotificationSettingObj.SetActive(isShow);
        }
    }
}
