/*
 * Drives the display side of a privacy settings menu: it fills its labels with localized strings
 * and shows the on or off look of each setting by swapping pairs of GameObjects. Code outside this
 * class holds the actual setting values and calls the Toggle, Set and Enable methods to mirror
 * them; nothing here stores a setting or reads one back. ChangeLanguage pulls text from the
 * SmartLocalization LanguageManager singleton. ChangeLanguage and EnableDeviceGeneralSettings both
 * read the VR mode flag from CommonComponent.VRSystem.instance at call time. Sections are shown or
 * hidden per device type and for friend features through serialized GameObject arrays, and the
 * scroll view can be jumped to a fixed position.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using SmartLocalization;

namespace VRMeeting.Menu
{
    /// <summary>
    /// A MenuView that keeps no fields of its own beyond Inspector references. Each public method
    /// sets text, active state or button interactability directly from its arguments and the
    /// current scene state.
    /// </summary>
    public class PDSPrivacySettingsMenuView : MenuView
    {
        /// <summary>
        /// Localization keys looked up in ChangeLanguage. Each string is passed to GetTextValue
        /// unchanged, so it must match the language file's entry character for character, spaces
        /// included.
        /// </summary>
        private const string joinMeetingRoomByMutedLocalizationKey = "STRING_MessageMenu_Title";
        private const string doNotDisturbLocalizationKey = "STRING_SettingsMenu_Privacy_DoNotDisturb";
        private const string allowPrivateTalkLocalizationKey = "STRING_SettingsMenu_Privacy_AllowPrivateTalk";
        private const string allowDirectMessageLocalizationKey = "STRING_MessageMenu_Title";
        private const string locationLocalizationKey = "STRING_SettingsMenu_Privacy_Location";
        private const string neverLocalizationKey = "STRING_SettingsMenu_Privacy_Location_Never";
        private const string allowLocalizationKey = "STRING_SettingsMenu_Privacy_Location_Allow";
        private const string agoraProxyLocalizationKey = "STRING_SettingsMenu_Privacy_EnableAgoraProxy";
        private const string agoraProxyDetailLocalizationKey = "STRING_SettingsMenu_Privacy_EnableAgoraProxy_Details";
        private const string allowPermissionControlL10nKey = "STRING_SettingsMenu_Privacy_ContentPermissionSharing";
        private const string allowPermissionControlDetailsL10nKey = "STRING_SettingsMenu_Privacy_ContentPermissionSharing_Details";
        private const string safeZoneKey = "STRING_SettingsMenu_Privacy_SafeZone";
        private const string safeZoneDetailKey = "STRING_SettingsMenu_Privacy_SafeZone _Detail";
        private const string safeZoneDetailViewerKey = "STRING_Viewer_SettingsMenu_Privacy_SafeZone_Detail";
        private const string safeZoneSizeBoundaryKey = "STRING_SettingsMenu_Privacy_SafeZone _Title_BoumdarySize";
        private const string safeZoneSizeBoundarySmallKey = "STRING_SettingsMenu_Privacy_SafeZone _Title_small";
        private const string safeZoneSizeBoundaryLargeKey = "STRING_SettingsMenu_Privacy_SafeZone _Title_Large";
        private const string safeZoneSizePersonalKey = "STRING_SettingsMenu_Privacy_SafeZone _Personal";
        private const string safeZoneSizePersonalDetailKey = "STRING_SettingsMenu_Privacy_SafeZone _Personal_Detail";
        private const string safeZoneSizeSocialKey = "STRING_SettingsMenu_Privacy_SafeZone _Social";
        private const string safeZoneSizeSocialDetailKey = "STRING_SettingsMenu_Privacy_SafeZone _Social_Detail";
        private const string safeZoneMuteKey = "STRING_SettingsMenu_Privacy_SafeZone _Mute";
        private const string safeZoneMuteDetailKey = "STRING_SettingsMenu_Privacy_SafeZone _Mute_Detail";
        private const string safeZoneNameplateCardKey = "STRING_SettingsMenu_Privacy_SafeZone _HideNameplateCard";
        private const string safeZoneNameplateCardDetailKey = "STRING_SettingsMenu_Privacy_SafeZone _HideNameplateCard_Detail";
        private const string encryptWhileSharingKey = "STRING_SettingsMenu_Privacy_Encrypt";
        private const string encryptWhileSharingDetailKey = "STRING_SettingsMenu_Privacy_Encrypt_Detail";
        private const string accountKey = "STRING_SettingsMenu_Privacy_Account_Title";
        private const string globalSearchKey = "STRING_SettingsMenu_Privacy_Public_Search";
        private const string globalSearchDetailKey = "STRING_SettingsMenu_Privacy_Public_Search_Detail";
        private const string showOnlineStatusKey = "STRING_SettingsMenu_Privacy_Show_My_Online_Status";
        private const string showVRLocationKey = "STRING_SettingsMenu_Privacy_Show_My_VR_Location";
        private const string allowFriendSeeMyFriendLocationKey = "STRING_SettingsMenu_Privacy_Allow_Friends_See_MyFriendsList";
        private const string applicationUsageTrackingKey = "STRING_SettingsMenu_Privacy_Application_Usage_Tracking";
        private const string applicationUsageTrackingDetailKey = "STRING_SettingsMenu_Privacy_Application_Usage_Tracking_Detail";

        /// <summary>
        /// Labels refreshed by ChangeLanguage. Each one is optional, because every assignment there
        /// is guarded by a null check.
        /// </summary>
        [SerializeField] private TextMeshProUGUI doNotDisturbText;
        [SerializeField] private TextMeshProUGUI allowPrivateTalkText;
        [SerializeField] private TextMeshProUGUI locationText;
        [SerializeField] private TextMeshProUGUI neverText;
        [SerializeField] private TextMeshProUGUI allowText;
        [SerializeField] private TextMeshProUGUI agoraProxyText;
        [SerializeField] private TextMeshProUGUI agoraProxyDetailText;
        [SerializeField] private TextMeshProUGUI allowPermissionControlText;
        [SerializeField] private TextMeshProUGUI allowPermissionControlDetailsText;
        [SerializeField] private TextMeshProUGUI safeZoneText;
        [SerializeField] private TextMeshProUGUI safeZoneDetailText;
        [SerializeField] private TextMeshProUGUI safeZoneSizeBoundaryText;
        [SerializeField] private TextMeshProUGUI safeZoneSizePersonalText;
        [SerializeField] private TextMeshProUGUI safeZoneSizePersonalDetailText;
        [SerializeField] private TextMeshProUGUI safeZoneSizeSocialText;
        [SerializeField] private TextMeshProUGUI safeZoneSizeSocialDetailText;
        [SerializeField] private TextMeshProUGUI safeZoneMuteText;
        [SerializeField] private TextMeshProUGUI safeZoneMuteDetailText;
        [SerializeField] private TextMeshProUGUI safeZoneNameplateCardText;
        [SerializeField] private TextMeshProUGUI safeZoneNameplateCardDetailText;
        [SerializeField] private TextMeshProUGUI encryptWhileSharingText;
        [SerializeField] private TextMeshProUGUI encryptWhileSharingDetailText;
        [SerializeField] private TextMeshProUGUI accountText;
        [SerializeField] private TextMeshProUGUI globalSearchText;
        [SerializeField] private TextMeshProUGUI globalSearchDetailText;
        [SerializeField] private TextMeshProUGUI showOnlineStatusText;
        [SerializeField] private TextMeshProUGUI showVRLocationText;
        [SerializeField] private TextMeshProUGUI allowFriendSeeMyFriendText;
        [SerializeField] private TextMeshProUGUI applicationUsageTrackingText;
        [SerializeField] private TextMeshProUGUI applicationUsageTrackingDetailText;

        /// <summary>
        /// Each setting is drawn by a pair: the plain object shows when the setting is off and the
        /// Pressed object shows when it is on. The Toggle and Set methods keep exactly one object
        /// of each pair active, as long as both are assigned.
        /// </summary>
        [SerializeField] private GameObject doNotDisturbButton;
        [SerializeField] private GameObject doNotDisturbButtonPressed;
        [SerializeField] private GameObject allowPrivateTalkButton;
        [SerializeField] private GameObject allowPrivateTalkButtonPressed;
        [SerializeField] private GameObject locationNeverButton;
        [SerializeField] private GameObject locationNeverButtonPressed;
        [SerializeField] private GameObject locationAllowButton;
        [SerializeField] private GameObject locationAllowButtonPressed;
        /// <summary>
        /// A third pair that follows the location choice. SetLocationAllow shows its Pressed object
        /// and SetLocationNever shows its plain one, alongside the Allow and Never pairs.
        /// </summary>
        [SerializeField] private GameObject locationButton;
        [SerializeField] private GameObject locationButtonPressed;
        [SerializeField] private GameObject agoraProxyButton;
        [SerializeField] private GameObject agoraProxyButtonPressed;
        /// <summary>
        /// Uses the same off/on pairing as the other buttons but is named by state instead of plain
        /// and Pressed: the Off object shows while the setting is off.
        /// </summary>
        [SerializeField] private GameObject allowPermissionControlToggleOffButton;
        [SerializeField] private GameObject allowPermissionControlToggleOnButton;
        [SerializeField] private GameObject safeZoneButton;
        [SerializeField] private GameObject safeZoneButtonPressed;
        [SerializeField] private GameObject safeZoneSizePersonalButton;
        [SerializeField] private GameObject safeZoneSizePersonalButtonPressed;
        [SerializeField] private GameObject safeZoneSizeSocialButton;
        [SerializeField] private GameObject safeZoneSizeSocialButtonPressed;
        [SerializeField] private GameObject safeZoneMuteButton;
        [SerializeField] private GameObject safeZoneMuteButtonPressed;
        [SerializeField] private GameObject safeZoneNameplateCardButton;
        [SerializeField] private GameObject safeZoneNameplateCardButtonPressed;
        [SerializeField] private GameObject encryptWhileSharingButton;
        [SerializeField] private GameObject encryptWhileSharingButtonPressed;
        [SerializeField] private GameObject globalSearchButton;
        [SerializeField] private GameObject globalSearchButtonPressed;
        [SerializeField] private GameObject showOnlineStatusButton;
        [SerializeField] private GameObject showOnlineStatusButtonPressed;
        [SerializeField] private GameObject showVRLocationButton;
        [SerializeField] private GameObject showVRLocationButtonPressed;
        [SerializeField] private GameObject allowFriendSeeMyFriendButton;
        [SerializeField] private GameObject allowFriendSeeMyFriendButtonPressed;
        [SerializeField] private GameObject applicationUsageTrackingButton;
        [SerializeField] private GameObject applicationUsageTrackingButtonPressed;

        /// <summary>
        /// The scroll view moved by GoToSafeZoneSection. It may be left unassigned.
        /// </summary>
        [SerializeField] private ScrollRect scrollRect;
        /// <summary>
        /// Objects switched on by EnableDeviceGeneralSettings: the VR list in VR mode and the
        /// Viewer list in non-VR mode. Each element must be non-null, since the loops call
        /// SetActive on every entry without a check.
        /// </summary>
        [SerializeField] private GameObject[] deviceGeneralSettingsVR;
        [SerializeField] private GameObject[] deviceGeneralSettingsViewer;
        /// <summary>
        /// Objects hidden by DisableSettingsForVB and DisableSettingsForVVH respectively. Neither
        /// method turns them back on.
        /// </summary>
        [SerializeField] private GameObject[] vbDisabledSettings;
        [SerializeField] private GameObject[] vvhDisabledSettings;
        /// <summary>
        /// Objects shown or hidden together by EnableFriendRelatedSettings.
        /// </summary>
        [SerializeField] private GameObject[] friendRelatedSettings;

        /// <summary>
        /// Refreshes every label from the current LanguageManager language. Each block looks up one
        /// key, then writes the result only if the label exists and the lookup is non-empty.
        /// Otherwise the label keeps whatever text it already had, such as the prefab default or
        /// the previous language's wording. Nothing here subscribes to language changes, so the
        /// text updates only when this method is called.
        /// </summary>
        public void ChangeLanguage()
        {
            // Reused for every lookup. Each block assigns it before reading it, so no value
            // carries over from one label to the next.
            string currentLangauge;

            currentLangauge = LanguageManager.Instance.GetTextValue(doNotDisturbLocalizationKey);
            if (doNotDisturbText != null)
            {
                // Example: if the lookup returns an empty string, the ternary assigns the label's
                // own text back to it. A missing translation therefore leaves the earlier wording
                // on screen instead of blanking the label.
                doNotDisturbText.text = string.IsNullOrEmpty(currentLangauge) ? doNotDisturbText.text : currentLangauge ;
            }

            currentLangauge = LanguageManager.Instance.GetTextValue(allowPrivateTalkLocalizationKey);
            if (allowPrivateTalkText != null)
            {
                allowPrivateTalkText.text = string.IsNullOrEmpty(currentLangauge) ? allowPrivateTalkText.text : currentLangauge;
            }

            currentLangauge = LanguageManager.Instance.GetTextValue(locationLocalizationKey);
            if (locationText != null)
            {
                locationText.text = string.IsNullOrEmpty(currentLangauge) ? locationText.text : currentLangauge;
            }

            currentLangauge = LanguageManager.Instance.GetTextValue(neverLocalizationKey);
            if (neverText != null)
            {
                neverText.text = string.IsNullOrEmpty(currentLangauge) ? neverText.text : currentLangauge;
            }

            currentLangauge = LanguageManager.Instance.GetTextValue(allowLocalizationKey);
            if (allowText != null)
            {
                allowText.text = string.IsNullOrEmpty(currentLangauge) ? allowText.text : currentLangauge;
            }

            currentLangauge = LanguageManager.Instance.GetTextValue(agoraProxyLocalizationKey);
            if (agoraProxyText != null)
            {
                agoraProxyText.text = string.IsNullOrEmpty(currentLangauge) ? agoraProxyText.text : currentLangauge;
            }

            currentLangauge = LanguageManager.Instance.GetTextValue(agoraProxyDetailLocalizationKey);
            if (agoraProxyDetailText != null)
            {
                agoraProxyDetailText.text = string.IsNullOrEmpty(currentLangauge) ? agoraProxyDetailText.text : currentLangauge;
            }

            // From here on the checks are written as null != label. They behave the same as the
            // label != null checks above.
            currentLangauge = LanguageManager.Instance.GetTextValue(allowPermissionControlL10nKey);
            if (null != allowPermissionControlText)
            {
                allowPermissionControlText.text = string.IsNullOrEmpty(currentLangauge) ? allowPermissionControlText.text : currentLangauge;
            }

            currentLangauge = LanguageManager.Instance.GetTextValue(allowPermissionControlDetailsL10nKey);
            if (null != allowPermissionControlDetailsText)
            {
                allowPermissionControlDetailsText.text = string.IsNullOrEmpty(currentLangauge) ? allowPermissionControlDetailsText.text : currentLangauge;
            }

            currentLangauge = LanguageManager.Instance.GetTextValue(safeZoneKey);
            if (null != safeZoneText)
            {
                safeZoneText.text = string.IsNullOrEmpty(currentLangauge) ? safeZoneText.text : currentLangauge;
            }

            // The personal size label takes its text from the small boundary key, while its detail
            // label below uses the personal detail key.
            currentLangauge = LanguageManager.Instance.GetTextValue(safeZoneSizeBoundarySmallKey);
            if (null != safeZoneSizePersonalText)
            {
                safeZoneSizePersonalText.text = string.IsNullOrEmpty(currentLangauge) ? safeZoneSizePersonalText.text : currentLangauge;
            }

            currentLangauge = LanguageManager.Instance.GetTextValue(safeZoneSizePersonalDetailKey);
            if (null != safeZoneSizePersonalDetailText)
            {
                safeZoneSizePersonalDetailText.text = string.IsNullOrEmpty(currentLangauge) ? safeZoneSizePersonalDetailText.text : currentLangauge;
            }

            // Likewise, the social size label takes its text from the large boundary key, while
            // its detail label uses the social detail key.
            currentLangauge = LanguageManager.Instance.GetTextValue(safeZoneSizeBoundaryLargeKey);
            if (null != safeZoneSizeSocialText)
            {
                safeZoneSizeSocialText.text = string.IsNullOrEmpty(currentLangauge) ? safeZoneSizeSocialText.text : currentLangauge;
            }

            currentLangauge = LanguageManager.Instance.GetTextValue(safeZoneSizeSocialDetailKey);
            if (null != safeZoneSizeSocialDetailText)
            {
                safeZoneSizeSocialDetailText.text = string.IsNullOrEmpty(currentLangauge) ? safeZoneSizeSocialDetailText.text : currentLangauge;
            }

            currentLangauge = LanguageManager.Instance.GetTextValue(safeZoneMuteKey);
            if (null != safeZoneMuteText)
            {
                safeZoneMuteText.text = string.IsNullOrEmpty(currentLangauge) ? safeZoneMuteText.text : currentLangauge;
            }

            currentLangauge = LanguageManager.Instance.GetTextValue(safeZoneMuteDetailKey);
            if (null != safeZoneMuteDetailText)
            {
                safeZoneMuteDetailText.text = string.IsNullOrEmpty(currentLangauge) ? safeZoneMuteDetailText.text : currentLangauge;
            }

            currentLangauge = LanguageManager.Instance.GetTextValue(safeZoneNameplateCardKey);
            if (null != safeZoneNameplateCardText)
            {
                safeZoneNameplateCardText.text = string.IsNullOrEmpty(currentLangauge) ? safeZoneNameplateCardText.text : currentLangauge;
            }

            currentLangauge = LanguageManager.Instance.GetTextValue(safeZoneNameplateCardDetailKey);
            if (null != safeZoneNameplateCardDetailText)
            {
                safeZoneNameplateCardDetailText.text = string.IsNullOrEmpty(currentLangauge) ? safeZoneNameplateCardDetailText.text : currentLangauge;
            }

            // The safe zone detail text depends on the device: non-VR mode reads the viewer key
            // and VR mode reads the standard key. Because the flag is read each time, calling
            // ChangeLanguage again after the mode changes picks up the matching text.
            if (CommonComponent.VRSystem.instance.IsNonVRMode)
            {
                currentLangauge = LanguageManager.Instance.GetTextValue(safeZoneDetailViewerKey);
            }
            else
            {
                currentLangauge = LanguageManager.Instance.GetTextValue(safeZoneDetailKey);
            }

            // Placed after the branch, so one null check and one empty-text fallback serve both
            // keys.
            if (null != safeZoneDetailText)
            {
                safeZoneDetailText.text = string.IsNullOrEmpty(currentLangauge) ? safeZoneDetailText.text : currentLangauge;
            }

            currentLangauge = LanguageManager.Instance.GetTextValue(safeZoneSizeBoundaryKey);
            if (null != safeZoneSizeBoundaryText)
            {
                safeZoneSizeBoundaryText.text = string.IsNullOrEmpty(currentLangauge) ? safeZoneSizeBoundaryText.text : currentLangauge;
            }

            currentLangauge = LanguageManager.Instance.GetTextValue(encryptWhileSharingKey);
            if (null != encryptWhileSharingText)
            {
                encryptWhileSharingText.text = string.IsNullOrEmpty(currentLangauge) ? encryptWhileSharingText.text : currentLangauge;
            }

            currentLangauge = LanguageManager.Instance.GetTextValue(encryptWhileSharingDetailKey);
            if (null != encryptWhileSharingDetailText)
            {
                encryptWhileSharingDetailText.text = string.IsNullOrEmpty(currentLangauge) ? encryptWhileSharingDetailText.text : currentLangauge;
            }

            currentLangauge = LanguageManager.Instance.GetTextValue(accountKey);
            if (null != accountText)
            {
                accountText.text = string.IsNullOrEmpty(currentLangauge) ? accountText.text : currentLangauge;
            }

            currentLangauge = LanguageManager.Instance.GetTextValue(globalSearchKey);
            if (null != globalSearchText)
            {
                globalSearchText.text = string.IsNullOrEmpty(currentLangauge) ? globalSearchText.text : currentLangauge;
            }

            currentLangauge = LanguageManager.Instance.GetTextValue(globalSearchDetailKey);
            if (null != globalSearchDetailText)
            {
                globalSearchDetailText.text = string.IsNullOrEmpty(currentLangauge) ? globalSearchDetailText.text : currentLangauge;
            }

            currentLangauge = LanguageManager.Instance.GetTextValue(showOnlineStatusKey);
            if (null != showOnlineStatusText)
            {
                showOnlineStatusText.text = string.IsNullOrEmpty(currentLangauge) ? showOnlineStatusText.text : currentLangauge;
            }

            currentLangauge = LanguageManager.Instance.GetTextValue(showVRLocationKey);
            if (null != showVRLocationText)
            {
                showVRLocationText.text = string.IsNullOrEmpty(currentLangauge) ? showVRLocationText.text : currentLangauge;
            }

            currentLangauge = LanguageManager.Instance.GetTextValue(allowFriendSeeMyFriendLocationKey);
            if (null != allowFriendSeeMyFriendText)
            {
                allowFriendSeeMyFriendText.text = string.IsNullOrEmpty(currentLangauge) ? allowFriendSeeMyFriendText.text : currentLangauge;
            }

            currentLangauge = LanguageManager.Instance.GetTextValue(applicationUsageTrackingKey);
            if (null != applicationUsageTrackingText)
            {
                applicationUsageTrackingText.text = string.IsNullOrEmpty(currentLangauge) ? applicationUsageTrackingText.text : currentLangauge;
            }

            currentLangauge = LanguageManager.Instance.GetTextValue(applicationUsageTrackingDetailKey);
            if (null != applicationUsageTrackingDetailText)
            {
                applicationUsageTrackingDetailText.text = string.IsNullOrEmpty(currentLangauge) ? applicationUsageTrackingDetailText.text : currentLangauge;
            }
        }

        /// <summary>
        /// Activates the device-specific settings for the current mode. It only turns objects on;
        /// the list for the other mode is left as it is and is not hidden here.
        /// </summary>
        public void EnableDeviceGeneralSettings()
        {
            // Logs the mode flag before acting, so the log shows which list was chosen on each
            // call.
            Debug.Log(string.Format("[PDSPrivacySettingsMenuView][EnableDeviceGeneralSettings] IsNonVRMode: {0}",
                CommonComponent.VRSystem.instance.IsNonVRMode));

            // Example: when IsNonVRMode is true, every element of deviceGeneralSettingsViewer is
            // activated and deviceGeneralSettingsVR is skipped. When it is false, the reverse
            // happens.
            if (CommonComponent.VRSystem.instance.IsNonVRMode)
            {
                // A null array skips the loop entirely, but a null element inside the array would
                // throw when SetActive is called on it.
                if (deviceGeneralSettingsViewer != null)
                {
                    for (int index = 0; index < deviceGeneralSettingsViewer.Length; index++)
                    {
                        deviceGeneralSettingsViewer[index].SetActive(true);
                    }
                }
            }
            else
            {                
                if (deviceGeneralSettingsVR != null)
                {
                    for (int index = 0; index < deviceGeneralSettingsVR.Length; index++)
                    {
                        deviceGeneralSettingsVR[index].SetActive(true);
                    }
                }
            }
        }

        /// <summary>
        /// Hides every object in vbDisabledSettings. No method in this class shows them again, so
        /// they stay hidden until something else reactivates them.
        /// </summary>
        public void DisableSettingsForVB()
        {
            if (vbDisabledSettings != null)
            {
                for (int index = 0; index < vbDisabledSettings.Length; index++)
                {
                    vbDisabledSettings[index].SetActive(false);
                }
            }
        }

        /// <summary>
        /// Works like DisableSettingsForVB but on the vvhDisabledSettings list. The two lists are
        /// independent, and calling both methods hides every object in either list.
        /// </summary>
        public void DisableSettingsForVVH()
        {
            if (vvhDisabledSettings != null)
            {
                for (int index = 0; index < vvhDisabledSettings.Length; index++)
                {
                    vvhDisabledSettings[index].SetActive(false);
                }
            }
        }

        /// <summary>
        /// Sets every friend-related object to the given state. Unlike the Disable methods, this
        /// one can also restore them: true shows them and false hides them.
        /// </summary>
        public void EnableFriendRelatedSettings(bool enable)
        {
            if (friendRelatedSettings != null)
            {
                for (int index = 0; index < friendRelatedSettings.Length; index++)
                {
                    friendRelatedSettings[index].SetActive(enable);
                }
            }
        }

        /// <summary>
        /// Shows the plain button when the setting is off and the pressed one when it is on. For
        /// example, on = true deactivates doNotDisturbButton and activates
        /// doNotDisturbButtonPressed. This method records no value; it changes only what is shown.
        /// </summary>
        public void ToggleDoNotDisturb(bool on)
        {
            if (doNotDisturbButton != null)
                doNotDisturbButton.SetActive(!on);
            if (doNotDisturbButtonPressed != null)
                doNotDisturbButtonPressed.SetActive(on);
        }

        /// <summary>
        /// Performs the same paired swap as ToggleDoNotDisturb, for the private talk setting.
        /// </summary>
        public void ToggleAllowPrivateTalk(bool on)
        {
            if (allowPrivateTalkButton != null)
                allowPrivateTalkButton.SetActive(!on);
            if (allowPrivateTalkButtonPressed != null)
                allowPrivateTalkButtonPressed.SetActive(on);
        }

        /// <summary>
        /// Selects Allow among the location pairs: the Allow pair shows pressed, the Never pair
        /// shows plain, and the separate location pair shows pressed. SetLocationNever sets all six
        /// objects to the opposite state, so with every object assigned, exactly one of Allow and
        /// Never looks selected after either call.
        /// </summary>
        public void SetLocationAllow()
        {
            if (locationAllowButton != null)
                locationAllowButton.SetActive(false);
            if (locationAllowButtonPressed != null)
                locationAllowButtonPressed.SetActive(true);

            if (locationNeverButton != null)
                locationNeverButton.SetActive(true);
            if (locationNeverButtonPressed != null)
                locationNeverButtonPressed.SetActive(false);

            if (locationButton != null)
                locationButton.SetActive(false);
            if (locationButtonPressed != null)
                locationButtonPressed.SetActive(true);
        }

        /// <summary>
        /// Mirrors SetLocationAllow: Never shows pressed, Allow shows plain, and the location pair
        /// returns to its plain object.
        /// </summary>
        public void SetLocationNever()
        {
            if (locationAllowButton != null)
                locationAllowButton.SetActive(true);
            if (locationAllowButtonPressed != null)
                locationAllowButtonPressed.SetActive(false);

            if (locationNeverButton != null)
                locationNeverButton.SetActive(false);
            if (locationNeverButtonPressed != null)
                locationNeverButtonPressed.SetActive(true);

            if (locationButton != null)
                locationButton.SetActive(true);
            if (locationButtonPressed != null)
                locationButtonPressed.SetActive(false);
        }

        /// <summary>
        /// Performs the paired swap for the proxy setting, using the same rule that on shows the
        /// pressed object.
        /// </summary>
        public void ToggleAgoraProxy(bool on)
        {
            if (agoraProxyButton != null)
                agoraProxyButton.SetActive(!on);
            if (agoraProxyButtonPressed != null)
                agoraProxyButtonPressed.SetActive(on);
        }

        /// <summary>
        /// Here on activates the On object and off activates the Off object. This matches the
        /// pressed rule of the other toggles under different names.
        /// </summary>
        public void ToggleAllowPermissionControl(bool on)
        {
            if (null != allowPermissionControlToggleOffButton)
            {
                allowPermissionControlToggleOffButton.SetActive(!on);
            }
            if (null != allowPermissionControlToggleOnButton)
            {
                allowPermissionControlToggleOnButton.SetActive(on);
            }
        }

        /// <summary>
        /// Sets whether the safe zone toggle can be used, whereas ToggleSafeZone sets whether it
        /// looks on. Both references are read without a null check, so both must be assigned before
        /// this method is called.
        /// </summary>
        public void EnableSafeZone(bool enable)
        {
            // Only the object currently active in the hierarchy is updated, so the hidden one
            // keeps its previous interactable state. If ToggleSafeZone later swaps the pair, the
            // newly shown object may carry a different state. Call this method again after a swap
            // when both objects must agree.
            if (safeZoneButton.activeInHierarchy)
            {
                // The InteractButton component is optional; an object without one is skipped.
                var interactButton = safeZoneButton.GetComponent<VRMeeting.Menu.InteractionMenu.InteractButton>();

                if(interactButton != null)
                {
                    interactButton.SetBtnEnable(enable);
                }
            }
            if (safeZoneButtonPressed.activeInHierarchy)
            {
                var interactButton = safeZoneButtonPressed.GetComponent<VRMeeting.Menu.InteractionMenu.InteractButton>();
                if (interactButton != null)
                {
                    interactButton.SetBtnEnable(enable);
                }
            }
        }

        /// <summary>
        /// Swaps the safe zone pair, then enables or disables the size, mute and nameplate
        /// sub-setting buttons to match. Example: on = false shows safeZoneButton, hides
        /// safeZoneButtonPressed, and calls SetBtnEnable(false) on whichever of the eight
        /// sub-setting objects are currently active. The sub-setting fields are read without null
        /// checks, so they must be assigned.
        /// </summary>
        public void ToggleSafeZone(bool on)
        {
            if (safeZoneButton != null)
                safeZoneButton.SetActive(!on);
            if (safeZoneButtonPressed != null)
                safeZoneButtonPressed.SetActive(on);
            // As in EnableSafeZone, only active objects are updated. An object that is hidden now,
            // such as the plain personal button while personal is selected, keeps its old
            // interactable state. It shows that old state once SetSafeZoneSizeSocial activates it,
            // so calling ToggleSafeZone again after a size change brings both objects into line.
            if (safeZoneSizePersonalButtonPressed.activeInHierarchy)
            {
                var interactButton = safeZoneSizePersonalButtonPressed.GetComponent<VRMeeting.Menu.InteractionMenu.InteractButton>();
                if (interactButton != null)
                {
                    interactButton.SetBtnEnable(on);
                }
            }
            if (safeZoneSizePersonalButton.activeInHierarchy)
            {
                var interactButton = safeZoneSizePersonalButton.GetComponent<VRMeeting.Menu.InteractionMenu.InteractButton>();

                if (interactButton != null)
                {
                    interactButton.SetBtnEnable(on);
                }
            }
            if (safeZoneSizeSocialButtonPressed.activeInHierarchy)
            {
                var interactButton = safeZoneSizeSocialButtonPressed.GetComponent<VRMeeting.Menu.InteractionMenu.InteractButton>();
                if (interactButton != null)
                {
                    interactButton.SetBtnEnable(on);
                }
            }
            if (safeZoneSizeSocialButton.activeInHierarchy)
            {
                var interactButton = safeZoneSizeSocialButton.GetComponent<VRMeeting.Menu.InteractionMenu.InteractButton>();

                if (interactButton != null)
                {
                    interactButton.SetBtnEnable(on);
                }
            }
            // The mute and nameplate pairs follow the same active-only rule as the size buttons
            // above.
            if (safeZoneMuteButton.activeInHierarchy)
            {
                var interactButton = safeZoneMuteButton.GetComponent<VRMeeting.Menu.InteractionMenu.InteractButton>();

                if (interactButton != null)
                {
                    interactButton.SetBtnEnable(on);
                }
            }
            if (safeZoneMuteButtonPressed.activeInHierarchy)
            {
                var interactButton = safeZoneMuteButtonPressed.GetComponent<VRMeeting.Menu.InteractionMenu.InteractButton>();
                if (interactButton != null)
                {
                    interactButton.SetBtnEnable(on);
                }
            }
            if (safeZoneNameplateCardButton.activeInHierarchy)
            {
                var interactButton = safeZoneNameplateCardButton.GetComponent<VRMeeting.Menu.InteractionMenu.InteractButton>();

                if (interactButton != null)
                {
                    interactButton.SetBtnEnable(on);
                }
            }
            if (safeZoneNameplateCardButtonPressed.activeInHierarchy)
            {
                var interactButton = safeZoneNameplateCardButtonPressed.GetComponent<VRMeeting.Menu.InteractionMenu.InteractButton>();
                if (interactButton != null)
                {
                    interactButton.SetBtnEnable(on);
                }
            }
        }

        /// <summary>
        /// Selects the personal size: the personal pair shows pressed and the social pair shows
        /// plain. SetSafeZoneSizeSocial does the reverse, so with all four objects assigned,
        /// exactly one size looks selected. Interactability is not changed here.
        /// </summary>
        public void SetSafeZoneSizePersonal()
        {
            if (safeZoneSizePersonalButton != null)
                safeZoneSizePersonalButton.SetActive(false);
            if (safeZoneSizePersonalButtonPressed != null)
                safeZoneSizePersonalButtonPressed.SetActive(true);

            if (safeZoneSizeSocialButton != null)
                safeZoneSizeSocialButton.SetActive(true);
            if (safeZoneSizeSocialButtonPressed != null)
                safeZoneSizeSocialButtonPressed.SetActive(false);
        }

        /// <summary>
        /// Selects the social size by flipping all four objects set by SetSafeZoneSizePersonal.
        /// </summary>
        public void SetSafeZoneSizeSocial()
        {
            if (safeZoneSizePersonalButton != null)
                safeZoneSizePersonalButton.SetActive(true);
            if (safeZoneSizePersonalButtonPressed != null)
                safeZoneSizePersonalButtonPressed.SetActive(false);

            if (safeZoneSizeSocialButton != null)
                safeZoneSizeSocialButton.SetActive(false);
            if (safeZoneSizeSocialButtonPressed != null)
                safeZoneSizeSocialButtonPressed.SetActive(true);
        }

        /// <summary>
        /// Performs the paired swap for the safe zone mute setting. Unlike ToggleSafeZone, it
        /// changes only this pair's visibility and not any button's interactability.
        /// </summary>
        public void ToggleSafeZoneMute(bool on)
        {
            if (safeZoneMuteButton != null)
                safeZoneMuteButton.SetActive(!on);
            if (safeZoneMuteButtonPressed != null)
                safeZoneMuteButtonPressed.SetActive(on);
        }

        /// <summary>
        /// Performs the paired swap for the safe zone nameplate card setting.
        /// </summary>
        public void ToggleSafeZoneNameplateCard(bool on)
        {
            if (safeZoneNameplateCardButton != null)
                safeZoneNameplateCardButton.SetActive(!on);
            if (safeZoneNameplateCardButtonPressed != null)
                safeZoneNameplateCardButtonPressed.SetActive(on);
        }

        /// <summary>
        /// Jumps the scroll view to a fixed position instead of measuring where the safe zone
        /// section sits.
        /// </summary>
        public void GoToSafeZoneSection()
        {
            if (scrollRect != null)
            {
                // In a Unity ScrollRect, a vertical normalized position of 0 is the bottom and 1
                // is the top, so 0.2 places the view one fifth of the way up. If the content above
                // or below changes size, the view lands somewhere else.
                scrollRect.verticalNormalizedPosition = 0.2f;
            }
        }

        /// <summary>
        /// Performs the paired swap for the encrypt while sharing setting.
        /// </summary>
        public void ToggleEncryptWhileSharing(bool on)
        {
            if (encryptWhileSharingButton != null)
                encryptWhileSharingButton.SetActive(!on);
            if (encryptWhileSharingButtonPressed != null)
                encryptWhileSharingButtonPressed.SetActive(on);
        }

        /// <summary>
        /// Sets whether global search looks on; EnableGlobalSearch separately sets whether it can
        /// be pressed.
        /// </summary>
        public void ToggleGlobalSearch(bool on)
        {
            if (globalSearchButton != null)
                globalSearchButton.SetActive(!on);
            if (globalSearchButtonPressed != null)
                globalSearchButtonPressed.SetActive(on);
        }

        /// <summary>
        /// Follows the same active-only rule as EnableSafeZone: only the visible object of the pair
        /// gets the new interactable state, both fields must be assigned, and a missing
        /// InteractButton is skipped. Call it after ToggleGlobalSearch when both objects must share
        /// the same state.
        /// </summary>
        public void EnableGlobalSearch(bool enable)
        {         
            if (globalSearchButton.activeInHierarchy)
            {
                var interactButton = globalSearchButton.GetComponent<VRMeeting.Menu.InteractionMenu.InteractButton>();

                if(interactButton != null)
                {
                    interactButton.SetBtnEnable(enable);
                }
            }
            if (globalSearchButtonPressed.activeInHierarchy)
            {
                var interactButton = globalSearchButtonPressed.GetComponent<VRMeeting.Menu.InteractionMenu.InteractButton>();

                if (interactButton != null)
                {
                    interactButton.SetBtnEnable(enable);
                }
            }
        }

        /// <summary>
        /// Performs the paired swap for showing online status.
        /// </summary>
        public void ToggleShowOnlineStatus(bool on)
        {
            if (showOnlineStatusButton != null)
                showOnlineStatusButton.SetActive(!on);
            if (showOnlineStatusButtonPressed != null)
                showOnlineStatusButtonPressed.SetActive(on);
        }

        /// <summary>
        /// Performs the paired swap for showing VR location.
        /// </summary>
        public void ToggleShowVRLocation(bool on)
        {
            if (showVRLocationButton != null)
                showVRLocationButton.SetActive(!on);
            if (showVRLocationButtonPressed != null)
                showVRLocationButtonPressed.SetActive(on);
        }

        /// <summary>
        /// Performs the paired swap for letting friends see the friend list. It changes only this
        /// pair; the visibility of the friendRelatedSettings list is set by
        /// EnableFriendRelatedSettings.
        /// </summary>
        public void ToggleAllowFriendSeeMyFriend(bool on)
        {
            if (allowFriendSeeMyFriendButton != null)
                allowFriendSeeMyFriendButton.SetActive(!on);
            if (allowFriendSeeMyFriendButtonPressed != null)
                allowFriendSeeMyFriendButtonPressed.SetActive(on);
        }

        /// <summary>
        /// Performs the paired swap for application usage tracking, following the same rule as the
        /// other toggles: on shows the Pressed object and off shows the plain one.
        /// </summary>
        public void ToggleApplicationUsageTracking(bool on)
        {
            if (applicationUsageTrackingButton != null)
                applicationUsageTrackingButton.SetActive(!on);
            if (applicationUsageTrackingButtonPressed != null)
                applicationUsageTrackingButtonPressed.SetActive(on);
        }
    }
}
