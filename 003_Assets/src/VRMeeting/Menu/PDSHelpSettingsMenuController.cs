/*
 * Drives the help and settings menu. Its button handlers open help, legal and contact pages, reset
 * saved settings, replay tutorials, send logs and flip developer server or feature switches. The
 * view and model are set through the MenuController hooks SetMenuView and CreateMenuModel, and the
 * handlers then read and write the model and mirror the result on the view. The handlers branch on
 * VRSystem.instance.IsNonVRMode: in viewer mode most pages open in the system browser through
 * Application.OpenURL, and in VR mode they open in one reused in-scene web view dialog placed at
 * WebViewMenuSpawnPostion. isSettingsChanged is cleared in OnEnable, set by most handlers, and
 * read in OnDisable to decide whether to send one settings-changed telemetry event per open/close
 * cycle.
 */
using CommonComponent;
using SmartLocalization;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.AddressBook;
using VRMeeting.Events;
using VRMeeting.Events.Log;
using VRMeeting.Events.PDS;
using VRMeeting.Events.Settings;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Events.UI;
using VRMeeting.Events.ViewerMode;
using VRMeeting.sceneAssetBundle;
using VRMeeting.Telemetry;
using VRMeeting.Tutorial;
using VRMeeting.Tutorial.Event;
using VRMeeting.Altatro.BusinessCommunity;
using VRMeeting.Altatro.Tutorial;

namespace VRMeeting.Menu
{
    public class PDSHelpSettingsMenuController : MenuController
    {
        [SerializeField]
        private Transform WebViewMenuSpawnPostion;
        [SerializeField]
        private GameObject webBrowsePrefab;
        
        private PDSHelpSettingsMenuView helpSettingsMenuView;
        private PDSHelpSettingsMenuModel helpSettingsMenuModel;

        /// <summary>
        /// Cached web view dialog. Closing it only deactivates it (OnWebViewClosed), so later
        /// OpenWebBrowser calls reconfigure this same instance.
        /// </summary>
        private VRMeetingWebViewDialogController webViewDialogController;
        private ThirdPartyLegalInfoMenuController thirdPartyLegalInfoMenuController;
        /// <summary>
        /// Last log upload menu spawned by OnSendLogPressed. It is kept so that a second press can
        /// close the earlier one before making a new one.
        /// </summary>
        private UploadLogMenuController uploadLogMenuController;

        //Guided Tutorial replay button
        [SerializeField]
        private GameObject guidedTutorialRootObj;
        [SerializeField]
        private GameObject viewerGuidedTutorialRootObj;
        [SerializeField]
        private GameObject resetToDefaultRootObj;
        /// <summary>
        /// Cleared on every OnEnable and set by any handler that counts as a settings interaction.
        /// If it is true at OnDisable, exactly one TelemetrySettingsChangedEvent is sent for that
        /// open/close cycle.
        /// </summary>
        private bool isSettingsChanged = false;
        /// <summary>
        /// Zoom passed to the web view for the terms-of-use and service agreement pages.
        /// OpenWebBrowser defaults to 1.0 when no zoom is given.
        /// </summary>
        private float termsOfUseWebViewZoomValue = 1.75f;
        /// <summary>
        /// Zoom for the contact page in the VR web view. Every language branch of
        /// OnContactUsPressed uses it.
        /// </summary>
        private float contactWebViewZoomValue = 1.75f;

        protected override void Awake()
        {
            // helpSettingsMenuView is only assigned in SetMenuView, so these view calls need that
            // assignment to have happened by the end of base.Awake.
            base.Awake();
            helpSettingsMenuView.EnableDeviceGeneralSettings();
            helpSettingsMenuView.DisableSettingsForVB();
        }

        protected void OnDestroy()
        {
        }

        public override void Open(Action openCompleteCallback = null)
        {
            base.Open(openCompleteCallback);
        }

        public override void Close(Action closeCompleteCallback = null)
        {
            base.Close(closeCompleteCallback); 
        }

        protected override void SetMenuView(MenuView view)
        {
            // The `as` cast gives null if the supplied view is not a PDSHelpSettingsMenuView, and
            // every later view call in this class would then fail.
            helpSettingsMenuView = view as PDSHelpSettingsMenuView;
        }

        protected override void CreateMenuModel()
        {
            helpSettingsMenuModel = new PDSHelpSettingsMenuModel();
        }

        protected virtual void OnEnable()
        {
            // Reset per opening, so the telemetry sent in OnDisable reflects only the presses made
            // during this visit.
            isSettingsChanged = false;
            // Paired with StopListeningEvent in OnDisable, so language changes update the text
            // only while the menu is active.
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnLanguageChanged);
            EventBus.TriggerEvent(new MenuFocusEvent(this.gameObject.name));

            // Reapplies language, hint state and tutorial button states each time the menu opens,
            // because they may have changed elsewhere while it was hidden.
            helpSettingsMenuView.ChangeLanguage();
            helpSettingsMenuView.ToggleControllerHint(helpSettingsMenuModel.ControllerHint);
            helpSettingsMenuView.SetGuidedTutorialButtonActive(GetSurvivalGuideTutorialPassedByCase());
            helpSettingsMenuView.SetFirstTimeTutorialcardButtonActive(PDSSettingsUtils.IfAnyFirstTimeTutorialCardDisabled());

            // Tutorial row visibility is only touched for a logged-in user. Otherwise the rows
            // keep whatever active state they already had.
            if (SocialManager.instance.HasLoggedUser())
            {
                if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.SessionData != null && VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null)
                {
                    Debug.Log(string.Format("[PDSHelpSettingsMenuController][OnEnable] Hide tutorial button if current is personal space: {0}", VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice));

                    // Viewer mode and VR mode use different tutorial rows. The row is hidden when
                    // the current file room is a personal office and shown otherwise.
                    if (VRSystem.instance.IsNonVRMode) SetEnableViewerGuidedTutorialRootObj(!VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice);
                    else SetEnableGuidedTutorialRootObj(!VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice);
                }
                else
                {
                    Debug.Log("[PDSHelpSettingsMenuController][OnEnable] Hide tutorial button due to no CurrentFileRoomData");
                    // Without full session and file room data, the tutorial row is hidden rather
                    // than left in an unknown state.
                    if (VRSystem.instance.IsNonVRMode) SetEnableViewerGuidedTutorialRootObj(false);
                    else SetEnableGuidedTutorialRootObj(false);
                }
            }

            // The stage server and BETA rows are only switched on here, when the matching option
            // is already on. Nothing in this method hides them.
            if (helpSettingsMenuModel.UseStageServer)
            {
                Debug.Log("[PDSHelpSettingsMenuController][OnEnable] Show force stage server setting.");
                SetEnableUseStageServerRootObj(true);
            }

            if(helpSettingsMenuModel.UseBETAFeature)
            {
                Debug.Log("[PDSHelpSettingsMenuController][OnEnable] Show force BETA feature setting.");
                SetEnableUseBETAFeatureRootObj(true);
            }

            EventBus.TriggerEvent(new TelemetryFunnelPageEvent(VRMeetingTelemetryDefinition.Funnel.VR_Page_Menu_Settings_Help_Feedback));
        }

        protected virtual void OnDisable()
        {
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnLanguageChanged);
            EventBus.TriggerEvent(new MenuLeaveFocusEvent(this.gameObject.name));

            // The flag is set by the button handlers, so simply opening and closing the menu sends
            // no settings telemetry.
            if(isSettingsChanged)
            {
                EventBus.TriggerEvent(new TelemetrySettingsChangedEvent("Help and Feedback"));
            }
        }

        private void OnLanguageChanged(PDSSettingsChangedEvent theEvent)
        {
            // Only language changes refresh the view. Other PDSSettingsChangedEvent items are
            // ignored here.
            if (theEvent.settingItemId == SettingsItemId.Language)
                helpSettingsMenuView.ChangeLanguage();
        }

        /// <summary>
        /// Coroutine that forces UI layout to settle. It waits until the end of the frame, so that
        /// content set during the frame is in place before the rebuild.
        /// </summary>
        private IEnumerator RefreshUI()
        {
            yield return new WaitForEndOfFrame();

            //強制刷新 ContentSizeFitter
            var layoutGroups = transform.GetComponentsInChildren<LayoutGroup>(true);
            if (layoutGroups != null)
            {
                foreach (var layout in layoutGroups)
                {
                    // Each group is rebuilt immediately, so content size fitters report correct
                    // sizes without waiting for the next layout pass.
                    LayoutRebuilder.ForceRebuildLayoutImmediate(layout.GetComponent<RectTransform>());
                }
            }

            // The root group is rebuilt last, so that it measures children that have already been
            // rebuilt.
            var rootLayoutGroup = transform.GetComponent<LayoutGroup>();
            if (rootLayoutGroup != null)
            {
                LayoutRebuilder.ForceRebuildLayoutImmediate(rootLayoutGroup.GetComponent<RectTransform>());
            }
        }

        /// <summary>
        /// Subscribed once, when the dialog is first created in OpenWebBrowser. It removes the
        /// backdrop shown on open and deactivates the dialog instead of destroying it, so it can be
        /// reused.
        /// </summary>
        private void OnWebViewClosed()
        {
            BackdropUiManager.instance.HideBackdropUi();
            webViewDialogController.gameObject.SetActive(false);
        }

        public void OnFaqPressed()
        {
            Debug.Log("[PDSHelpSettingsMenuController][OnFaqPressed]");

            isSettingsChanged = true;
            // Viewer mode hands the page to the system browser through OnViewerFaqClick. VR mode
            // shows it in the in-scene web view at a zoom of 1.75.
            if(VRSystem.instance.IsNonVRMode)
            {
                OnViewerFaqClick();
            }
            else
            {
                Color webViewColor;
                ColorUtility.TryParseHtmlString("#1b1c28", out webViewColor);
                OpenWebBrowser(helpSettingsMenuModel.GetFaqUrl(), webViewColor, 1.75f);
            }            
        }

        public void OnUserGuidePressed()
        {
            Debug.Log("[PDSHelpSettingsMenuController][OnUserGuidePressed]");
            
            isSettingsChanged = true;
            // Same split as the FAQ button, except that the VR web view uses OpenWebBrowser's
            // default zoom of 1.0.
            if (VRSystem.instance.IsNonVRMode)
            {
                OnViewerUserGuideClick();
            }
            else
            {
                Color webViewColor;
                ColorUtility.TryParseHtmlString("#1b1c28", out webViewColor);
                OpenWebBrowser(helpSettingsMenuModel.GetUserGuideUrl(), webViewColor);
            }
        }

        public void OnReleaseNotePressed()
        {
            Debug.Log("[PDSHelpSettingsMenuController][OnReleaseNotePressed]");
            
            // This handler has no viewer-mode branch, so the release notes always open in the
            // in-scene web view.
            isSettingsChanged = true;
            Color webViewColor;
            ColorUtility.TryParseHtmlString("#1b1c28", out webViewColor);
            OpenWebBrowser(helpSettingsMenuModel.GetReleaseNoteUrl(), webViewColor);
        }

        public void OnControllerHintPressed()
        {
            Debug.Log("[PDSHelpSettingsMenuController][OnControllerHintPressed]");

            isSettingsChanged = true;
            // The model value is flipped first and the view then mirrors it, which keeps the
            // toggle graphic in step with the stored value.
            helpSettingsMenuModel.ControllerHint = !helpSettingsMenuModel.ControllerHint;
            helpSettingsMenuView.ToggleControllerHint(helpSettingsMenuModel.ControllerHint);
        }

        /// <summary>
        /// Public entry point for re-reading the tutorial passed flags from the model and
        /// refreshing the button, outside of OnEnable.
        /// </summary>
        public void UpdateTutorialToggle()
        {
            helpSettingsMenuView.SetGuidedTutorialButtonActive(GetSurvivalGuideTutorialPassedByCase());
        }

        public void OnGuidedTutorialPressed()
        {
            Debug.Log("[PDSHelpSettingsMenuController][OnGuidedTutorialPressed]");

            // The flag is set before the guard, so a press during a running survival guide still
            // counts for telemetry even though nothing else happens.
            isSettingsChanged = true;
            if (TutorialFundation.IsSurvivalGuideStart) return;

            // Clearing both passed flags makes GetSurvivalGuideTutorialPassedByCase return false,
            // and the button is refreshed from that before the tutorial restart is broadcast.
            SetSurvivalGuideTutorialPassedByCase(false);
            helpSettingsMenuView.SetGuidedTutorialButtonActive(GetSurvivalGuideTutorialPassedByCase());
            EventBus.TriggerEvent(new ResetToStartTutorialEvent());
        }

        public void OnEnableFirstTimeTutorialCardPressed()
        {
            Debug.Log("[PDSHelpSettingsMenuController][OnEnableFirstTimeTutorialCardPressed]");

            isSettingsChanged = true;
            // Clears the saved memory wall state and resets the first-time tutorial cards. The
            // button is then set inactive straight away, instead of re-reading
            // PDSSettingsUtils.IfAnyFirstTimeTutorialCardDisabled.
            PDSSettingsUtils.SaveIsMemoryWallEncounterNoFile(false, false);
            PDSSettingsUtils.ResetFirstTimeTutorialCard(true);
            helpSettingsMenuView.SetFirstTimeTutorialcardButtonActive(false);
        }

        public void OnSendLogPressed()
        {
            Debug.Log(string.Format("[PDSHelpSettingsMenuController::OnSendLogPressed] Viewer mode: {0}", VRSystem.instance.IsNonVRMode));

            isSettingsChanged = true;
            // Only one log upload menu is kept: a previous one is closed through its close button
            // handler before the new one is instantiated.
            if (uploadLogMenuController != null)
            {
                uploadLogMenuController.OnCloseButtonClicked();
            }
            GameObject uploadLogMenuObj = GameObject.Instantiate<GameObject>(VRMeetingPrefabManager.instance.CommonPrefab.MenuPrefabsCategory.uploadLogMenuPrefab);
            if (uploadLogMenuObj != null)
            {
                uploadLogMenuController = uploadLogMenuObj.GetComponent<UploadLogMenuController>();
                if (uploadLogMenuController != null)
                {
                    // The new menu gets a back-reference to this controller. It is then scaled to
                    // 0.55, moved 0.9 in front of the player, turned to face the headset, and its
                    // final world position is recorded for camera-rig tracking.
                    uploadLogMenuController.SetHelpSettingsMenuController(this);
                    uploadLogMenuController.gameObject.transform.localScale = new Vector3(0.55f, 0.55f, 0.55f);
                    MenuUtil.MoveInFrontOfPlayer(uploadLogMenuController.gameObject.transform, 0.9f);
                    MenuUtil.FaceHmd(uploadLogMenuController.transform, Vector3.up);
                    uploadLogMenuController.SetTrackCameraRigWorldPosition(uploadLogMenuController.gameObject.transform.position);
                    EventBus.TriggerEvent(new UploadLogMenuVisibleEvent(uploadLogMenuObj, true));
                }
                else
                {
                    Debug.LogError("[PDSHelpSettingsMenuController][OnSendLogPressed] Can not find uploadLogMenuController");
                    // With no UploadLogMenuController on the new object, the method returns before
                    // the force-close event, so the settings menu stays open.
                    return;
                }
            }
            // The settings menu is force-closed after the upload menu is shown, so the two windows
            // do not stay open together.
            EventBus.TriggerEvent(new PDSForceCloseSettingsMenuEvent());
        }
        
        public void OnQuestionnairePressed()
        {
        }

        public void OnThirdPartyPressed()
        {
            Debug.Log("[PDSHelpSettingsMenuController][OnThirdPartyPressed]");

            isSettingsChanged = true;
            // Viewer mode opens the third-party notice URL externally. VR mode loads the model's
            // license URL in the web view, on a black background at zoom 1.0.
            if(VRSystem.instance.IsNonVRMode)
            {
                Application.OpenURL(UrlUtils.ThirdPartyInfoUrl);
            }
            else
            {
                OpenWebBrowser(helpSettingsMenuModel.GetThirdPartyLicenseUrl(), Color.black);
            }
        }

        public void OnPrivacyPolicyPressed()
        {
            Debug.Log("[PDSHelpSettingsMenuController][OnPrivacyPolicyPressed]");

            isSettingsChanged = true;
            if (VRSystem.instance.IsNonVRMode)
            {
                // Precedence: IsChinaSku wins over language. Otherwise "zh-CN" and "zh-TW" pick
                // their own pages, and every other language falls back to the EN page. For
                // example, a non-China SKU set to "ja-JP" gets PrivacyEN.
                string privacyUrl = UrlUtils.PrivacyEN;
                if (Version.IsChinaSku)
                {
                    privacyUrl = UrlUtils.PrivacyCHSVFB;
                }
                else if (PDSSettingsUtils.GetLanguage() == "zh-CN")
                {
                    privacyUrl = UrlUtils.PrivacyCHS;
                }
                else if (PDSSettingsUtils.GetLanguage() == "zh-TW")
                {
                    privacyUrl = UrlUtils.PrivacyCHT;
                }
                Application.OpenURL(privacyUrl);
            }
            else
            {
                EventBus.TriggerEvent(new MenuItemSelectEvent());
                // VR mode goes through the legal info manager instead of the web view. The window
                // is placed at the spawn anchor with this menu's rotation and a scale of (0.65,
                // 0.65, 1), and OnPrivacyPolicyClosed is its close callback.
                VRMeetingLegalInfoManager.instance.OpenLegalInfo(VRMeetingLegalInfoManager.LegalInfoType.Privacy_Policy, WebViewMenuSpawnPostion.transform.position, this.gameObject.transform.rotation, new Vector3(0.65f, 0.65f, 1.0f), OnPrivacyPolicyClosed);
                // This backdrop is removed by OnPrivacyPolicyClosed, which is passed to the
                // manager above.
                BackdropUiManager.instance.ShowBackdropUi(3079);
            }
        }

        /// <summary>
        /// Close callback for the VR privacy policy window. It undoes the ShowBackdropUi call made
        /// in OnPrivacyPolicyPressed.
        /// </summary>
        public void OnPrivacyPolicyClosed()
        {
            BackdropUiManager.instance.HideBackdropUi();
        }

        public void OnViverseTermsOfUsePressed()
        {
            Debug.Log("[PDSHelpSettingsMenuController][OnViverseTermsOfUsePressed]");

            isSettingsChanged = true;
            // Only "zh-TW" gets its own terms page. All other languages, "zh-CN" included, use the
            // EN URL.
            string viveVrTouUrl = UrlUtils.ViveVRTermsOfUseEN;
            if (PDSSettingsUtils.GetLanguage() == "zh-TW")
            {
                viveVrTouUrl = UrlUtils.ViveVRTermsOfUseCHT;
            }

            if (VRSystem.instance.IsNonVRMode)
            {
                Application.OpenURL(viveVrTouUrl);
            }
            else
            {
                Color webViewColor;
                ColorUtility.TryParseHtmlString("#262626", out webViewColor);
                // The same URL chosen above is used in both modes. In VR it is shown at
                // termsOfUseWebViewZoomValue.
                OpenWebBrowser(viveVrTouUrl, webViewColor, termsOfUseWebViewZoomValue);
            }
        }

        public void OnEulaPressed()
        {
            Debug.Log("[PDSHelpSettingsMenuController][OnEulaPressed]");

            isSettingsChanged = true;
            EventBus.TriggerEvent(new MenuItemSelectEvent());
            // This handler does not check the mode. The EULA opens at this menu's own position
            // rather than the spawn anchor, at half scale, with no backdrop and no close callback.
            VRMeetingLegalInfoManager.instance.OpenLegalInfo(VRMeetingLegalInfoManager.LegalInfoType.EULA, 
                this.gameObject.transform.position, 
                this.gameObject.transform.rotation, 
                new Vector3(0.5f, 0.5f, 0.5f));
        }
        
        public void OnServiceAgreementPressed()
        {
            Debug.Log("[PDSHelpSettingsMenuController][OnServiceAgreementPressed]");

            isSettingsChanged = true;
            // No viewer-mode branch here either. The page is picked by language ("zh-TW", then
            // "zh-CN", else the default) and always shown in the web view on a white background.
            if (PDSSettingsUtils.GetLanguage() == "zh-TW")
            {
                OpenWebBrowser(helpSettingsMenuModel.GetServiceAgreementUrlZH(), Color.white, termsOfUseWebViewZoomValue);
            }
            else if (PDSSettingsUtils.GetLanguage() == "zh-CN")
            {
                OpenWebBrowser(helpSettingsMenuModel.GetServiceAgreementUrlZHCN(), Color.white, termsOfUseWebViewZoomValue);
            }
            else
            {
                OpenWebBrowser(helpSettingsMenuModel.GetServiceAgreementUrl(), Color.white, termsOfUseWebViewZoomValue);
            }
        }

        public void OnResetPressed()
        {
            Debug.Log("[PDSHelpSettingsMenuController][OnResetPressed]");

            isSettingsChanged = true;

            // After PDSSettingsUtils.Reset, the values that live outside the settings store are
            // re-applied from the reset data: visual quality, the viewer-mode frame rate, and
            // environment sound volume and mute, which are also written back to PlayerPrefs.
            PDSSettingsUtils.Reset(true);
            QualityUtils.SetVisualQuality(PDSSettingsUtils.GetVisualQuality());
            // The target frame rate follows visual quality only in viewer mode. VR mode skips this
            // call.
            if(VRSystem.instance.IsNonVRMode) NoneVRPlayerUtils.SetTargetFrameRateForViewerMode(PDSSettingsUtils.GetVisualQuality());
            VRMeetingAudioMixerManager.instance.SetEnvironmentSoundVolumeAndSavePlayerPrefs(VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.environmentSoundVolume);
            VRMeetingAudioMixerManager.instance.SetEnvironmentSoundMuteAndSavePlayerPrefs(VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.environmentSoundMute);

            // Reset other features related to friend graph
            if (AddressBookUtils.IsSupportFriendGraph)
            {
                // Address book privacy and notification switches are all turned back on. This only
                // happens when friend graph support is on, and business community notifications
                // get the same treatment under their own check.
                Debug.LogError("[PDSHelpSettingsMenuController][OnResetPressed] Reset friend/community related settings.");
                VRMeetingAddressBookDataManager.instance.AmISearchable = true;
                VRMeetingAddressBookDataManager.instance.ShowLocationSetting = true;
                VRMeetingAddressBookDataManager.instance.ShowOnlineStatusSetting = true;
                VRMeetingAddressBookDataManager.instance.AllowFriendSeeMyFriend = true;
                VRMeetingAddressBookDataManager.instance.MessageNotificationSetting = true;
            }
            if(AddressBookUtils.IsSupportBusinessCommunity)
            {
                VRMeetingVFBCommunityManager.instance.MessageNotificationSetting = true;
            }
            
            // The language is re-read after the reset and applied. The broadcast event also
            // reaches this menu's own OnLanguageChanged while it is enabled, which relabels the
            // view.
            LanguageManager.Instance.ChangeLanguage(PDSSettingsUtils.GetLanguage());
            EventBus.TriggerEvent(new PDSSettingsChangedEvent(SettingsItemId.Language, PDSSettingsUtils.GetLanguage()));
        }

        /// <summary>
        /// Shows url in the single in-scene web view at a fixed size of 1300x1025, with the given
        /// zoom, background and keyboard button setting. The dialog is placed at the spawn anchor
        /// with the menu's rotation, and the backdrop is shown on every call.
        /// </summary>
        private void OpenWebBrowser(string url, Color backgroundColor, float zoomValue = 1.0f, bool isShowKeyboardBtn = false)
        {
            // Reuse path. The existing dialog is reconfigured and reactivated. Its close callback
            // was already subscribed when it was created, so it is not added again.
            if (webViewDialogController != null)
            {
                webViewDialogController.SetIsShowKeyboardBtn(isShowKeyboardBtn);
                webViewDialogController.SetUrl(url);
                webViewDialogController.SetWebViewSize(new Vector2Int(1300, 1025));
                webViewDialogController.ZoomTo(zoomValue);
                webViewDialogController.SetBackgroundColor(backgroundColor);
                webViewDialogController.gameObject.SetActive(true);
            }
            else if(webBrowsePrefab != null)
            {
                webViewDialogController = Instantiate(webBrowsePrefab).GetComponent<VRMeetingWebViewDialogController>();
                // The close callback is added only here, once per created dialog, so
                // OnWebViewClosed runs once per close.
                webViewDialogController.CloseCompleteCallback += OnWebViewClosed;
                webViewDialogController.SetWebViewSize(new Vector2Int(1300, 1025));
                webViewDialogController.SetIsShowKeyboardBtn(isShowKeyboardBtn);
                webViewDialogController.SetUrl(url);
                webViewDialogController.ZoomTo(zoomValue);
                webViewDialogController.SetBackgroundColor(backgroundColor);
                // If the prefab is saved active, its OnEnable already ran during Instantiate. The
                // off/on toggle runs it again now that URL, size, zoom and colour are set.
                webViewDialogController.gameObject.SetActive(false);
                webViewDialogController.gameObject.SetActive(true);
            }
            // Placement is applied on both paths, so a reused dialog jumps to the current anchor
            // position and menu rotation.
            webViewDialogController.transform.position = WebViewMenuSpawnPostion.transform.position;
            webViewDialogController.transform.rotation = this.gameObject.transform.rotation;
            BackdropUiManager.instance.ShowBackdropUi(3079);
        }

        private bool IsInRoom()
        {
            // True only when the data manager, session, and current meeting room all exist and the
            // room id is non-empty.
            if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.SessionData != null && VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData != null && !string.IsNullOrEmpty(VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.RoomId)) return true;
            return false;
        }

        private bool GetSurvivalGuideTutorialPassedByCase()
        {
            bool bPassed = false;
            // Passed if either variant of the survival guide is done. For example, controller
            // tutorial false and hand tracking tutorial true gives true.
            bPassed = helpSettingsMenuModel.SurvivalGuideTutorialPassed || helpSettingsMenuModel.SurvivalGuideHandTrackingTutorialPassed;

            Debug.Log("[PDSHelpSettingsMenuController][GetSurvivalGuideTutorialPassedByCase] " + bPassed);

            return bPassed;
        }

        private void SetSurvivalGuideTutorialPassedByCase(bool passed)
        {
            Debug.Log("[PDSHelpSettingsMenuController][SetSurvivalGuideTutorialPassedByCase] " + passed);
            // Both flags get the same value, so GetSurvivalGuideTutorialPassedByCase afterwards
            // returns exactly `passed`.
            helpSettingsMenuModel.SurvivalGuideTutorialPassed = passed;
            helpSettingsMenuModel.SurvivalGuideHandTrackingTutorialPassed = passed;
        }

        ////////
        /// Contact Us
        public void OnContactUsPressed()
        {
            Debug.Log("[PDSHelpSettingsMenuController][OnContactUsPressed]");

            isSettingsChanged = true;
            if (VRSystem.instance.IsNonVRMode)
            {
                // IsChinaSku overrides the language choice and returns early with the CHS page.
                // Otherwise "zh-TW", "zh-CN" and "ja-JP" pick their own pages, and everything else
                // gets EN.
                if (Version.IsChinaSku)
                {
                    Application.OpenURL(helpSettingsMenuModel.GetContactUsUrlCHS());
                    return;
                }
                
                if (PDSSettingsUtils.GetLanguage() == "zh-TW")
                {
                    Application.OpenURL(helpSettingsMenuModel.GetContactUsUrlCHT());
                }
                else if(PDSSettingsUtils.GetLanguage() == "zh-CN")
                {
                    Application.OpenURL(helpSettingsMenuModel.GetContactUsUrlCHS());
                }
                else if (PDSSettingsUtils.GetLanguage() == "ja-JP")
                {
                    Application.OpenURL(helpSettingsMenuModel.GetContactUsUrlJP());
                }
                else
                {
                    Application.OpenURL(helpSettingsMenuModel.GetContactUsUrlEN());
                }
            }
            else
            {
                Color webViewColor;
                ColorUtility.TryParseHtmlString("#121216", out webViewColor);
                
                if (Version.IsChinaSku)
                {
                    // VR mode uses the same precedence as viewer mode. It is the only caller that
                    // asks OpenWebBrowser to show the keyboard button, since it passes true in
                    // every branch.
                    OpenWebBrowser(helpSettingsMenuModel.GetContactUsUrlCHS(), webViewColor, contactWebViewZoomValue, true);
                    return;
                }
                
                if (PDSSettingsUtils.GetLanguage() == "zh-TW")
                {
                    OpenWebBrowser(helpSettingsMenuModel.GetContactUsUrlCHT(), webViewColor, contactWebViewZoomValue, true);
                }
                else if (PDSSettingsUtils.GetLanguage() == "zh-CN")
                {
                    OpenWebBrowser(helpSettingsMenuModel.GetContactUsUrlCHS(), webViewColor, contactWebViewZoomValue, true);
                }
                else if (PDSSettingsUtils.GetLanguage() == "ja-JP")
                {
                    OpenWebBrowser(helpSettingsMenuModel.GetContactUsUrlJP(), webViewColor, contactWebViewZoomValue, true);
                }
                else
                {
                    OpenWebBrowser(helpSettingsMenuModel.GetContactUsUrlEN(), webViewColor, contactWebViewZoomValue, true);
                }
            }
        }

        ////////
        /// Tutorial

        public void SetEnableGuidedTutorialRootObj(bool isEnable)
        {
            // Unlike the viewer row, this calls SetActive directly, with no null or same-state
            // check.
            guidedTutorialRootObj.SetActive(isEnable);
        }

        public void SetEnableResetToDefaultRootObj(bool isEnable)
        {
            resetToDefaultRootObj.SetActive(isEnable);
        }

        ////////
        /// Use Global Server

        public void SetEnableUseGlobalServerRootObj(bool isEnable)
        {
            Debug.Log(string.Format("[PDSHelpSettingsMenuController][SetEnableUseGlobalServerRootObj] Enable setting: {0}", isEnable));
            // Shows or hides the global server row, then syncs its toggle to the model's current
            // value.
            helpSettingsMenuView.EnableUseGlobalServerSetting(isEnable);
            helpSettingsMenuView.ToggleUseGlobalServer(helpSettingsMenuModel.UseGlobalServer);
        }

        public void OnUseGlobalServerPressed()
        {
            // Flips the model value and the toggle, then quits the application straight away.
            // isSettingsChanged is not set, so no settings telemetry is sent for this.
            helpSettingsMenuModel.UseGlobalServer = !helpSettingsMenuModel.UseGlobalServer;
            helpSettingsMenuView.ToggleUseGlobalServer(helpSettingsMenuModel.UseGlobalServer);
            Debug.Log(string.Format("[PDSHelpSettingsMenuController][OnUseGlobalServerPressed] Use global server:{0}", helpSettingsMenuModel.UseGlobalServer));
            Application.Quit();
        }

        ////////
        /// Use Stage Server

        public void SetEnableUseStageServerRootObj(bool isEnable)
        {
            Debug.Log(string.Format("[PDSHelpSettingsMenuController][SetEnableUseStageServerRootObj] Enable setting: {0}", isEnable));
            // Shows or hides the stage server row and syncs its toggle from the model. OnEnable
            // calls it with true only when UseStageServer is already on.
            helpSettingsMenuView.EnableUseStageServerSetting(isEnable);
            helpSettingsMenuView.ToggleUseStageServer(helpSettingsMenuModel.UseStageServer);
        }

        public void OnUseStageServerPressed()
        {
            // willUseStageCN is true only when turning stage on under IsChinaSku. Turning stage
            // off always passes false for the CN flag.
            bool willForceStage = !helpSettingsMenuModel.UseStageServer;
            bool willUseStageCN = false;
            if(willForceStage && Version.IsChinaSku)
            {
                Debug.Log("[PDSHelpSettingsMenuController][OnUseStageServerPressed] China sku. So set CN stage.");
                willUseStageCN = true;
            }
            helpSettingsMenuModel.SetForceStageServer(willForceStage, willUseStageCN);
            helpSettingsMenuView.ToggleUseStageServer(willForceStage);

            Debug.Log(string.Format("[PDSHelpSettingsMenuController][OnUseStageServerPressed] Use stage server:{0}, is CN: {1}", willForceStage, willUseStageCN));

            // Quits after the change, so a running session never switches servers while it is
            // live.
            Application.Quit();
        }

        ////////
        /// Use BETA Feature

        public void SetEnableUseBETAFeatureRootObj(bool isEnable)
        {
            Debug.Log(string.Format("[PDSHelpSettingsMenuController][SetEnableUseBETAFeatureRootObj] Enable setting: {0}", isEnable));
            // Shows or hides the BETA row and syncs its toggle from the model's current value.
            helpSettingsMenuView.EnableUseBETAFeatureSetting(isEnable);
            helpSettingsMenuView.ToggleUseBETAFeature(helpSettingsMenuModel.UseBETAFeature);
        }

        public void OnUseBETAFeaturePressed()
        {
            // Same flip-and-quit pattern as the stage server switch, without a SKU check.
            bool isUseBETAFeature = !helpSettingsMenuModel.UseBETAFeature;
            helpSettingsMenuModel.SetForceBETAFeature(isUseBETAFeature);
            helpSettingsMenuView.ToggleUseBETAFeature(isUseBETAFeature);

            Debug.Log(string.Format("[PDSHelpSettingsMenuController][OnUseBETAFeaturePressed] Use BETA Feature:{0}", isUseBETAFeature));

            Application.Quit();
        }

        ////////
        /// Change Ugc Scene

        public void SetEnableChangeUgcIdSceneRootObj(bool isEnable)
        {
            // Shows or hides the row for jumping to a UGC scene by id.
            helpSettingsMenuView.EnableChangeUgcSceneSetting(isEnable);
        }

        public void OnChangeUgcSceneInput()
        {
            Debug.Log("[PDSHelpSettingsMenuController][OnChangeUgcSceneInput]");
            // Opens the view's keyboard for typing an id. The typed value is read later by
            // OnChangeUgcScene.
            helpSettingsMenuView.CreateKeyBoard();
        }

        public void OnChangeUgcScene()
        {
            // The id is taken from the view's input as it stands, with no check, and broadcast in
            // a TestChangeMyUgcIdSceneEvent.
            string ugcId = helpSettingsMenuView.GetChangeSceneUgcId();
            Debug.Log("[PDSHelpSettingsMenuController][OnChangeUgcScene] ugcId:" + ugcId);
            EventBus.TriggerEvent(new TestChangeMyUgcIdSceneEvent(ugcId));
        }

        ////////
        /// Viewer mode Tutorial

        public void SetEnableViewerGuidedTutorialRootObj(bool isEnable)
        {
            // Goes through SetGameObjectActive, so a missing viewer row object is skipped without
            // error.
            SetGameObjectActive(viewerGuidedTutorialRootObj, isEnable);
        }

        ////////
        /// Viewer Mode

        public void OnTutorialClick()
        {
            Debug.Log("[PDSHelpSettingsMenuController::OnTutorialClick]");

            isSettingsChanged = true;
            // Asks viewer mode to open its tutorial, then force-closes the settings menu so the
            // tutorial is not hidden behind it.
            EventBus.TriggerEvent(new ViewerModeOpenTutorialEvent());
            EventBus.TriggerEvent(new PDSForceCloseSettingsMenuEvent());
        }

        /// <summary>
        /// Also reached from OnFaqPressed in viewer mode. Setting the flag again there has no extra
        /// effect.
        /// </summary>
        public void OnViewerFaqClick()
        {
            Debug.Log("[PDSHelpSettingsMenuController::OnViewerFaqClick]");

            isSettingsChanged = true;
            Application.OpenURL(UrlUtils.ViveSyncFAQUrl);
        }

        public void OnViewerUserGuideClick()
        {
            Debug.Log("[PDSHelpSettingsMenuController::OnViewerUserGuideClick]");

            isSettingsChanged = true;
            Application.OpenURL(UrlUtils.ViveSyncUserGuideUrl);
        }

        public void OnViewerContactSupportClick()
        {
            Debug.Log("[PDSHelpSettingsMenuController::OnViewerContactSupportClick]");

            isSettingsChanged = true;
            string toAddress = "support@vendor.example";
            // The mailto scheme hands the address to the system's default mail client.
            Application.OpenURL("mailto:" + toAddress);
        }

        private void SetGameObjectActive(GameObject obj, bool value)
        {
            // Skips a null object. SetActive is called only when the state actually changes, so an
            // object already in the wanted state is left alone.
            if (obj != null && obj.activeSelf != value)
            {
                obj.SetActive(value);
            }
        }
    }
}
