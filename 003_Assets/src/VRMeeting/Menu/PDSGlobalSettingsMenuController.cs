/*
 * Drives the tabbed global settings menu. It shows one of seven sub-settings panels at a time,
 * keeps the matching tab button pressed, and places the menu either in front of the user's head or
 * at a fixed transform. OnEnable subscribes to settings, sync-menu, restart and force-close
 * events, writes the version label and version warning, and raises the controller models' render
 * queue. OnDisable reverses the subscriptions, focus, backdrop, tab restriction and render-queue
 * changes. Closing through OnSettingsMenuClosed hands control back to the dashboard and, when a
 * restart is requested or already pending, asks the user to restart. Pressing the Help tab seven
 * times within about three seconds reveals extra rows in the help panel.
 */
using CommonComponent;
using SmartLocalization;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VRMeeting.Dialog;
using VRMeeting.Events.PDS;
using VRMeeting.Events.PDS.UI.Panel;
using VRMeeting.Events.Settings;
using VRMeeting.Events.SyncMenu;
using VRMeeting.Events.TeleportEvents;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Events.UI;
using VRMeeting.Menu.InteractionMenu;
using VRMeeting.NewLobby;
using VRMeeting.NewLobby.Events.UI;
using VRMeeting.NewLobby.SettingsMenu;
using VRMeeting.NewLobby.SettingsMenu.About;
using VRMeeting.NewLobby.SettingsMenu.Audio;
using VRMeeting.NewLobby.SettingsMenu.Device;
using VRMeeting.NewLobby.SettingsMenu.Input;
using VRMeeting.NewLobby.SettingsMenu.Language;
using VRMeeting.NewLobby.SettingsMenu.Privacy;
using VRMeeting.SyncMenu.Tool;
using VRMeeting.Telemetry;
using VRMeeting.Tutorial.Event;
using VRMeeting.Altatro.Dashboard;
using VRMeeting.Altatro.PublicSpaceDashboard;

namespace VRMeeting.Menu
{
    /// <summary>
    /// Casts the generic view to PDSGlobalSettingsMenuView in SetMenuView and creates its own model
    /// in CreateMenuModel. Every view call below depends on that cast giving a non-null view.
    /// </summary>
    public class PDSGlobalSettingsMenuController : MenuController
    {    
        private PDSGlobalSettingsMenuView globalSettingsMenuView;
        private PDSGlobalSettingsMenuModel globalSettingsMenuModel;

        /// <summary>
        /// Panels for the seven tabs. Each tab handler activates exactly one of them and
        /// deactivates the rest without null checks, so all seven must be assigned in the
        /// inspector.
        /// </summary>
        [SerializeField]
        private PDSPrivacySettingsMenuController privacySettingsMenuController;
        [SerializeField]
        private PDSGeneralSettingsMenuController generalSettingsMenuController;
        [SerializeField]
        private PDSInputSettingsMenuController inputSettingsMenuController;
        [SerializeField]
        private PDSLanguageSettingsMenuController languageSettingsMenuController;
        [SerializeField]
        private PDSAudioSettingsMenuController audioSettingsMenuController;
        [SerializeField]
        private PDSHelpSettingsMenuController helpSettingsMenuController;
        [SerializeField]
        private PDSAboutSettingsMenuController aboutSettingsMenuController;

        /// <summary>
        /// Tab buttons, matched one-to-one with the panels above. Awake,
        /// SetOnlyEnableHelpAndAboutButtonsAndDisableNotWorkBtnsBeforeSignIn and ResetTabButtons
        /// skip any button that is unassigned.
        /// </summary>
        [SerializeField]
        private InteractButton privacySettingsButton;
        [SerializeField]
        private InteractButton generalSettingsButton;
        [SerializeField]
        private InteractButton inputSettingsButton;
        [SerializeField]
        private InteractButton languageSettingsButton;
        [SerializeField]
        private InteractButton audioSettingsButton;
        [SerializeField]
        private InteractButton helpSettingsButton;
        [SerializeField]
        private InteractButton aboutSettingsButton;

        /// <summary>
        /// Container for the version label. When it is assigned, OnEnable activates it and writes
        /// the version text.
        /// </summary>
        [SerializeField]
        private GameObject versionRoot;

        /// <summary>
        /// Placement for the in-scene web view. OpenWebBrowser copies only its position; the
        /// rotation comes from this menu.
        /// </summary>
        [SerializeField]
        private Transform WebViewMenuSpawnPostion;
        /// <summary>
        /// Prefab instantiated once by OpenWebBrowser; the resulting instance is cached in
        /// webViewDialogController.
        /// </summary>
        [SerializeField]
        private GameObject webBrowsePrefab;

        /// <summary>
        /// Created lazily on the first OpenWebBrowser call and reused afterwards. OnWebViewClosed
        /// only deactivates it.
        /// </summary>
        private VRMeetingWebViewDialogController webViewDialogController;

        /// <summary>
        /// Maps each controller renderer to its shared material's render queue as it was before
        /// OnEnable raised it. RestoreControllerRenderQueue reads these values back.
        /// </summary>
        private Dictionary<Renderer, int> originControllerRenderQueues = new Dictionary<Renderer, int>();

        /// <summary>
        /// Debug reveal thresholds. The Help tab must be pressed quicklyPressTimes times before
        /// DetectDebugMode's polling window of quicklyPressPeriod seconds runs out.
        /// </summary>
        private int quicklyPressTimes = 7;
        private int quicklyPressPeriod = 3;
        /// <summary>
        /// Tab currently shown as pressed. Awake sets it to the privacy button, and each tab
        /// handler un-presses it before replacing it, so it must be non-null whenever a handler
        /// runs.
        /// </summary>
        private InteractButton currentButton;

        /// <summary>
        /// Gates the Help-tab press counting. Nothing in this class changes it, so counting is
        /// active.
        /// </summary>
        private bool isEnableForceStageSetting = true;
        /// <summary>
        /// Bit set of components that asked for a restart. OnRestartAppRequest ORs bits in and
        /// masks them out.
        /// </summary>
        private int restartAppRequester;
        /// <summary>
        /// Static, so a pending restart survives this menu being destroyed and recreated. Once
        /// OnSettingsMenuClosed sets it, nothing in this class clears it, so every later close
        /// shows the restart dialog again.
        /// </summary>
        private static bool waitForRestartApp = false;
        /// <summary>
        /// 3100 is above Unity's Transparent queue (3000), so the controller materials draw after
        /// ordinary transparent geometry while the menu is open.
        /// </summary>
        private static readonly int ForegroundRenderQueue = 3100;

        public enum SpawnPosType
        {
            FollowUser,
            FixedPos
        }

        /// <summary>
        /// Stored by SetLaunchSettingsMenuMethod and also forwarded to the privacy panel.
        /// </summary>
        private LaunchSettingsMenuMethod launchSettingsMenuMethod;
        /// <summary>
        /// Defaults to FollowUser, so unless SetSpawnPosType is called, the menu opens in front of
        /// the head.
        /// </summary>
        private SpawnPosType nowSpawnPosType = SpawnPosType.FollowUser;
        private Transform nowSpawnPos = null;

        /// <summary>
        /// Help presses counted during the current detection window. Other tabs, OnDisable and the
        /// end of the window reset it to zero.
        /// </summary>
        private int currentQuicklyPressTimes = 0;
        /// <summary>
        /// Handle to the running DetectDebugMode. It is kept so the coroutine can be stopped, and
        /// so a second Help press does not start another one.
        /// </summary>
        private IEnumerator detectDebugModeCoroutine = null;

        private bool isEnableIgnoreCNSetting = false;

        /// <summary>
        /// Forces every tab label's colour to track its button state, then marks the privacy tab as
        /// the pressed starting tab. globalSettingsMenuView is used right after base.Awake and is
        /// assigned only in SetMenuView, so it must be set by then.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            globalSettingsMenuView.EnableDeviceGeneralTabSettings();
            
            if(privacySettingsButton != null)
            {
                privacySettingsButton.ForceTextColorFollowBtnState(true);
            }

            if(generalSettingsButton != null)
            {
                generalSettingsButton.ForceTextColorFollowBtnState(true);
            }

            if(inputSettingsButton != null)
            {
                inputSettingsButton.ForceTextColorFollowBtnState(true);   
            }

            if(languageSettingsButton != null)
            {
                languageSettingsButton.ForceTextColorFollowBtnState(true);   
            }

            if(audioSettingsButton != null)
            {
                audioSettingsButton.ForceTextColorFollowBtnState(true);   
            }

            if(helpSettingsButton != null)
            {
                helpSettingsButton.ForceTextColorFollowBtnState(true);
            }
            
            if(aboutSettingsButton != null)
            {
                aboutSettingsButton.ForceTextColorFollowBtnState(true);  
            }

            currentButton = privacySettingsButton;
            if (currentButton != null)
            {
                currentButton.ForceBtnStateToPressed(true);
            }
            // The ICP licence text is shown only on the China SKU.
            globalSettingsMenuView.EnableChinaICPLicenseText(Version.IsChinaSku);
        }
        
        protected void OnDestroy()
        {   
        }
        
        void Update()
        {
        }
        public override void Open(System.Action openCompleteCallback = null)
        {
            base.Open(openCompleteCallback);
        }
        
        public override void Close(System.Action closeCompleteCallback = null)
        {
            base.Close(closeCompleteCallback);
        }

        protected override void SetMenuView(MenuView view)
        {
            globalSettingsMenuView = view as PDSGlobalSettingsMenuView;
        }

        protected override void CreateMenuModel()
        {
            globalSettingsMenuModel = new PDSGlobalSettingsMenuModel();
        }

        /// <summary>
        /// Records how the menu is placed on the next OnEnable and, when a transform is given,
        /// snaps the menu to it at once. FixedPos turns off the CameraRigTracker so the menu stays
        /// where it was put. FollowUser does not re-enable the tracker here, because OnEnable's
        /// call to AlwaysFollowUser does that.
        /// </summary>
        public void SetSpawnPosType(SpawnPosType nowSpawnPosType, Transform nowSpawnPos = null)
        {
            Debug.Log(string.Format("[PDSGlobalSettingsMenuController][SetSpawnPosType] type:{0}", nowSpawnPosType));
            this.nowSpawnPosType = nowSpawnPosType;
            this.nowSpawnPos = nowSpawnPos;
            if (nowSpawnPos != null)
            {
                this.gameObject.transform.position = nowSpawnPos.position;
                this.gameObject.transform.rotation = nowSpawnPos.rotation;
            }

            if(nowSpawnPosType == SpawnPosType.FixedPos)
            {
                var follower = GetComponent<CameraRigTracker>();
                if(follower != null)
                {
                    follower.enabled = false;
                }
            }
        }

        /// <summary>
        /// Limits the menu to Help and About before sign-in. The other five tabs lose both their
        /// enabled look and their collider, so a pointer cannot hit them. The help panel also hides
        /// its guided-tutorial, viewer guided-tutorial and reset-to-default rows.
        /// </summary>
        public void SetOnlyEnableHelpAndAboutButtonsAndDisableNotWorkBtnsBeforeSignIn()
        {
            if(privacySettingsButton != null)
            {
                privacySettingsButton.SetBtnEnable(false);
                privacySettingsButton.SetColliderEnable(false);
            }

            if(generalSettingsButton != null)
            {
                generalSettingsButton.SetBtnEnable(false);
                generalSettingsButton.SetColliderEnable(false);
            }

            if(inputSettingsButton != null)
            {
                inputSettingsButton.SetBtnEnable(false);
                inputSettingsButton.SetColliderEnable(false); 
            }
            
            if(languageSettingsButton != null)
            {
                languageSettingsButton.SetBtnEnable(false);
                languageSettingsButton.SetColliderEnable(false); 
            }

            if(audioSettingsButton != null)
            {
                audioSettingsButton.SetBtnEnable(false);
                audioSettingsButton.SetColliderEnable(false); 
            }

            if(helpSettingsButton != null)
            {
                helpSettingsButton.SetBtnEnable(true);
                helpSettingsButton.SetColliderEnable(true);

                helpSettingsMenuController.SetEnableGuidedTutorialRootObj(false);
                helpSettingsMenuController.SetEnableViewerGuidedTutorialRootObj(false);
                helpSettingsMenuController.SetEnableResetToDefaultRootObj(false);
            }
            
            if(aboutSettingsButton != null)
            {
                aboutSettingsButton.SetBtnEnable(true);
                aboutSettingsButton.SetColliderEnable(true); 
            }
        }

        /// <summary>
        /// Makes every tab enabled and clickable again. Because OnDisable calls this, the
        /// pre-sign-in restriction lasts only until the menu is hidden.
        /// </summary>
        private void ResetTabButtons()
        {
            if(privacySettingsButton != null)
            {
                privacySettingsButton.SetBtnEnable(true);
                privacySettingsButton.SetColliderEnable(true);
            }

            if(generalSettingsButton != null)
            {
                generalSettingsButton.SetBtnEnable(true);
                generalSettingsButton.SetColliderEnable(true);
            }

            if(inputSettingsButton != null)
            {
                inputSettingsButton.SetBtnEnable(true);
                inputSettingsButton.SetColliderEnable(true); 
            }
            
            if(languageSettingsButton != null)
            {
                languageSettingsButton.SetBtnEnable(true);
                languageSettingsButton.SetColliderEnable(true); 
            }

            if(audioSettingsButton != null)
            {
                audioSettingsButton.SetBtnEnable(true);
                audioSettingsButton.SetColliderEnable(true); 
            }

            if(helpSettingsButton != null)
            {
                helpSettingsButton.SetBtnEnable(true);
                helpSettingsButton.SetColliderEnable(true);
                // The guided-tutorial and reset rows come back only in VR mode; in non-VR mode
                // they keep their current state.
                if(!VRSystem.instance.IsNonVRMode)
                {
                    helpSettingsMenuController.SetEnableGuidedTutorialRootObj(true);
                    helpSettingsMenuController.SetEnableResetToDefaultRootObj(true);
                }
            }
            
            if(aboutSettingsButton != null)
            {
                aboutSettingsButton.SetBtnEnable(true);
                aboutSettingsButton.SetColliderEnable(true); 
            }
        }

        /// <summary>
        /// Runs each time the menu is shown. Each of the four subscriptions here is removed
        /// one-for-one in OnDisable, and the focus and open events pair with the leave and close
        /// events there.
        /// </summary>
        protected virtual void OnEnable()
        {
            // This backdrop is hidden in OnDisable. OpenWebBrowser shows another with the same
            // value, which OnWebViewClosed hides.
            BackdropUiManager.instance.ShowBackdropUi(3079);
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnLanguageChanged);
            EventBus.StartListeningEvent<PDSSyncMenuIsOpenedEvent>(OnSyncMenuOpened);
            EventBus.StartListeningEvent<RestartAppEvent>(OnRestartAppRequest);
            EventBus.StartListeningEvent<PDSForceCloseSettingsMenuEvent>(OnPDSForceCloseSettingsMenu);
            EventBus.TriggerEvent(new MenuFocusEvent(gameObject.name));
            EventBus.TriggerEvent(new OverlayMenuFocusEvent(gameObject.name));
            EventBus.TriggerEvent(new SettingPanelOpenCloseEvent(true));

            // OnLanguageChanged listens only while the menu is enabled, so a language change made
            // while it was hidden is picked up here.
            globalSettingsMenuView.ChangeLanguage();

            if(versionRoot != null)
            {
                versionRoot.SetActive(true);
                string currentVersion = Version.GetFullVersion();
                // When a forced stage server is configured, a red rich-text suffix is appended to
                // the full version string: "(CN Stage)" if the CN flag is set, otherwise "(Global
                // Stage)".
                if (PDSSettingsUtils.ForceStageServerLocationConfig)
                {
                    if (PDSSettingsUtils.ForceStageServerIsCNConfig)
                    {
                        currentVersion += " <color=\"red\">(CN Stage)";
                    }
                    else
                    {
                        currentVersion += " <color=\"red\">(Global Stage)";
                    }
                }

                globalSettingsMenuView.SetVersion(currentVersion);
            }

            // The warning button is shown only when the version lookup has finished and reports
            // the installed version as not valid; in every other case it is hidden. On macOS it is
            // clickable only once the update disk image is ready, and a missing update manager
            // counts as not ready.
            if (VRMeetingVersionControlManager.instance.IsGotVersion)
            {
                if (!VRMeetingVersionControlManager.instance.IsViverseHomeVersionVaild)
                {
                    globalSettingsMenuView.DisplayVersionWarningButton(true);

                    if (Application.platform == RuntimePlatform.OSXEditor ||
                        Application.platform == RuntimePlatform.OSXPlayer)
                    {
                        bool isGetDmg = VRMeetingMacUpdateManager.instance != null
                            ? VRMeetingMacUpdateManager.instance.IsTargetDmgReady
                            : false;

                        globalSettingsMenuView.SetVersionWarningButtonInteractable(isGetDmg);
                    }
                }
                else
                {
                    globalSettingsMenuView.DisplayVersionWarningButton(false);
                }
            }
            else
            {
                globalSettingsMenuView.DisplayVersionWarningButton(false);
            }

            Debug.Log(string.Format("[PDSGlobalSettingsMenuController][OnEnable] nowSpawnPosType {0}", nowSpawnPosType));
            // With FixedPos, nowSpawnPos is read without a null check, so SetSpawnPosType must
            // have been given a transform.
            if (nowSpawnPosType == SpawnPosType.FixedPos)
            {
                transform.position = nowSpawnPos.position;
                transform.rotation = nowSpawnPos.rotation;
            }
            else
            {
                // Otherwise the target is the head position plus MenuUtil's front offset.
                // AlwaysFollowUser then re-enables the tracker and turns the menu toward the HMD.
                var playerFrontRelativePosition = MenuUtil.GetPlayerFrontRelativePosition(1.0f);
                var currentHeadPos = VRSystem.instance.HmdManager.CameraHeadObj.transform.position;
                AlwaysFollowUser(true, currentHeadPos + playerFrontRelativePosition);
            }
            
            // Deselects any tool held in either hand before the settings menu takes over.
            CloseTool();

            if (VRSystem.instance.CurrentHeadSetDevice == VRHeadSetDevice.Eyra)
            {
                // Eyra not support to open device setting
                globalSettingsMenuView.DisplayDeviceSettingsButton(false);
            }
            else
            {
                globalSettingsMenuView.DisplayDeviceSettingsButton(false);
            }

            // Brings the controller models to the foreground queue; RestoreControllerRenderQueue
            // in OnDisable reverses this.
            StoreAndUpdateControllerRenderQueue();
        }

        /// <summary>
        /// Stops any Help-tab detection first, so a half-counted sequence does not carry into the
        /// next opening. It then lifts the pre-sign-in restriction, restores the render queues,
        /// hides the backdrop and drops the four subscriptions, so a hidden menu reacts to none of
        /// those events.
        /// </summary>
        protected virtual void OnDisable()
        {
            currentQuicklyPressTimes = 0;
            if(detectDebugModeCoroutine != null)
            {
                StopCoroutine(detectDebugModeCoroutine);
                detectDebugModeCoroutine = null;
            }
            ResetTabButtons();
            RestoreControllerRenderQueue();
            BackdropUiManager.instance.HideBackdropUi();
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnLanguageChanged);
            EventBus.StopListeningEvent<PDSSyncMenuIsOpenedEvent>(OnSyncMenuOpened);
            EventBus.StopListeningEvent<RestartAppEvent>(OnRestartAppRequest);
            EventBus.StopListeningEvent<PDSForceCloseSettingsMenuEvent>(OnPDSForceCloseSettingsMenu);
            EventBus.TriggerEvent(new MenuLeaveFocusEvent(gameObject.name));
            EventBus.TriggerEvent(new OverlayMenuLeaveFocusEvent(gameObject.name));
            EventBus.TriggerEvent(new SettingPanelOpenCloseEvent(false));
            // Unlike OnEnable, which sends no matching visible event, this also announces the
            // panel as not visible.
            EventBus.TriggerEvent(new PDSSettingsPanelVisibleEvent(this.gameObject, false));
        }

        /// <summary>
        /// Calls SelectOnTool with a default InputInfo on whichever tool menu is recorded as
        /// selected for each hand. A hand with none recorded is skipped.
        /// </summary>
        private void CloseTool()
        {
            var leftSelectedToolMenu = PDSIToolButtonMenuController.leftSelectedToolMenuController;
            if (leftSelectedToolMenu != null)
            {
                leftSelectedToolMenu.SelectOnTool(Hand.LEFT, new InputInfo());
            }
            var rightSelectedToolMenu = PDSIToolButtonMenuController.rightSelectedToolMenuController;
            if (rightSelectedToolMenu != null)
            {
                rightSelectedToolMenu.SelectOnTool(Hand.RIGHT, new InputInfo());
            }
        }

        /// <summary>
        /// Only language changes matter here. The view is relocalised and the version text is
        /// rebuilt with the same stage-suffix rule as OnEnable, so keep the two in step.
        /// </summary>
        private void OnLanguageChanged(PDSSettingsChangedEvent theEvent)
        {
            if(theEvent.settingItemId == SettingsItemId.Language)
            {
                globalSettingsMenuView.ChangeLanguage();
                string currentVersion = Version.GetFullVersion();
                if (PDSSettingsUtils.ForceStageServerLocationConfig)
                {
                    if (PDSSettingsUtils.ForceStageServerIsCNConfig)
                    {
                        currentVersion += " <color=\"red\">(CN Stage)";
                    }
                    else
                    {
                        currentVersion += " <color=\"red\">(Global Stage)";
                    }
                }
                globalSettingsMenuView.SetVersion(currentVersion);
            }
        }

        /// <summary>
        /// Opening the sync menu closes settings through the normal path, which includes the
        /// dashboard hand-back and the restart prompt.
        /// </summary>
        private void OnSyncMenuOpened(PDSSyncMenuIsOpenedEvent theEvent)
        {
            OnCloseButtonPressed();
        }

        /// <summary>
        /// Does nothing when there is no CameraRigTracker. Otherwise it sets whether the tracker
        /// follows, moves it to worldPos, then turns the menu to face the HMD with world up.
        /// </summary>
        public void AlwaysFollowUser(bool isFollow, Vector3 worldPos)
        {   
            // always follow camera rig when open
            var follower = GetComponent<CameraRigTracker>();
            if(follower != null)
            {
                follower.enabled = isFollow;
                follower.SetWorldPosition(worldPos);

                MenuUtil.FaceHmd(transform, Vector3.up);
            }
        }

        /// <summary>
        /// Shows only the privacy panel and moves the pressed look from the previous tab to this
        /// one. It also cancels any Help-tab press run, so a press on another tab breaks a sequence
        /// of seven. The general, input, language and audio handlers follow the same pattern.
        /// </summary>
        public void OnPrivacySettingPressed()
        {
            privacySettingsMenuController.gameObject.SetActive(true);
            generalSettingsMenuController.gameObject.SetActive(false);
            inputSettingsMenuController.gameObject.SetActive(false);
            languageSettingsMenuController.gameObject.SetActive(false);
            audioSettingsMenuController.gameObject.SetActive(false);
            helpSettingsMenuController.gameObject.SetActive(false);
            aboutSettingsMenuController.gameObject.SetActive(false);
            currentButton.ForceBtnStateToPressed(false);
            privacySettingsButton.ForceBtnStateToPressed(true);
            currentButton = privacySettingsButton;
            currentQuicklyPressTimes = 0;
            if(detectDebugModeCoroutine != null)
            {
                StopCoroutine(detectDebugModeCoroutine);
                detectDebugModeCoroutine = null;
            }
        }

        public void OnGeneralSettingPressed()
        {
            privacySettingsMenuController.gameObject.SetActive(false);
            generalSettingsMenuController.gameObject.SetActive(true);
            inputSettingsMenuController.gameObject.SetActive(false);
            languageSettingsMenuController.gameObject.SetActive(false);
            audioSettingsMenuController.gameObject.SetActive(false);
            helpSettingsMenuController.gameObject.SetActive(false);
            aboutSettingsMenuController.gameObject.SetActive(false);
            currentButton.ForceBtnStateToPressed(false);
            generalSettingsButton.ForceBtnStateToPressed(true);
            currentButton = generalSettingsButton;
            currentQuicklyPressTimes = 0;
            if(detectDebugModeCoroutine != null)
            {
                StopCoroutine(detectDebugModeCoroutine);
                detectDebugModeCoroutine = null;
            }
        }

        public void OnInputSettingPressed()
        {
            privacySettingsMenuController.gameObject.SetActive(false);
            generalSettingsMenuController.gameObject.SetActive(false);
            inputSettingsMenuController.gameObject.SetActive(true);
            languageSettingsMenuController.gameObject.SetActive(false);
            audioSettingsMenuController.gameObject.SetActive(false);
            helpSettingsMenuController.gameObject.SetActive(false);
            aboutSettingsMenuController.gameObject.SetActive(false);
            currentButton.ForceBtnStateToPressed(false);
            inputSettingsButton.ForceBtnStateToPressed(true);
            currentButton = inputSettingsButton;
            currentQuicklyPressTimes = 0;
            if(detectDebugModeCoroutine != null)
            {
                StopCoroutine(detectDebugModeCoroutine);
                detectDebugModeCoroutine = null;
            }
        }

        public void OnLanguageSettingPressed()
        {
            privacySettingsMenuController.gameObject.SetActive(false);
            generalSettingsMenuController.gameObject.SetActive(false);
            inputSettingsMenuController.gameObject.SetActive(false);
            languageSettingsMenuController.gameObject.SetActive(true);
            audioSettingsMenuController.gameObject.SetActive(false);
            helpSettingsMenuController.gameObject.SetActive(false);
            aboutSettingsMenuController.gameObject.SetActive(false);
            currentButton.ForceBtnStateToPressed(false);
            languageSettingsButton.ForceBtnStateToPressed(true);
            currentButton = languageSettingsButton;
            currentQuicklyPressTimes = 0;
            if(detectDebugModeCoroutine != null)
            {
                StopCoroutine(detectDebugModeCoroutine);
                detectDebugModeCoroutine = null;
            }
        }
        
        public void OnAudioSettingPressed()
        {
             privacySettingsMenuController.gameObject.SetActive(false);
            generalSettingsMenuController.gameObject.SetActive(false);
            inputSettingsMenuController.gameObject.SetActive(false);
            languageSettingsMenuController.gameObject.SetActive(false);
            audioSettingsMenuController.gameObject.SetActive(true);
            helpSettingsMenuController.gameObject.SetActive(false);
            aboutSettingsMenuController.gameObject.SetActive(false);
            currentButton.ForceBtnStateToPressed(false);
            audioSettingsButton.ForceBtnStateToPressed(true);
            currentButton = audioSettingsButton;
            currentQuicklyPressTimes = 0;
            if(detectDebugModeCoroutine != null)
            {
                StopCoroutine(detectDebugModeCoroutine);
                detectDebugModeCoroutine = null;
            }
        }

        /// <summary>
        /// Shows the help panel and refreshes its tutorial toggle. Unlike the other tabs, it keeps
        /// the press counter: each press adds one, and the first press of a run starts
        /// DetectDebugMode to watch the count.
        /// </summary>
        public void OnHelpSettingPressed()
        {
            privacySettingsMenuController.gameObject.SetActive(false);
            generalSettingsMenuController.gameObject.SetActive(false);
            inputSettingsMenuController.gameObject.SetActive(false);
            languageSettingsMenuController.gameObject.SetActive(false);
            audioSettingsMenuController.gameObject.SetActive(false);
            helpSettingsMenuController.gameObject.SetActive(true);
            aboutSettingsMenuController.gameObject.SetActive(false);
            currentButton.ForceBtnStateToPressed(false);
            helpSettingsButton.ForceBtnStateToPressed(true);
            helpSettingsMenuController.UpdateTutorialToggle();
            currentButton = helpSettingsButton;
            if(isEnableForceStageSetting)
            {
                currentQuicklyPressTimes++;
                if(detectDebugModeCoroutine == null)
                {
                    detectDebugModeCoroutine = DetectDebugMode();
                    StartCoroutine(detectDebugModeCoroutine);
                }
            }
        }

        /// <summary>
        /// Polls every 0.2 s while passTime is at most quicklyPressPeriod (3), giving about sixteen
        /// polls, a little over three seconds from the first Help press. If the count has reached 7
        /// at any poll, the stage-server, beta-feature and UGC-id rows are enabled, and nothing
        /// here hides them again. For example, seven presses within two seconds reveal the rows at
        /// the next poll. Six presses followed by a pause let the window expire and zero the count.
        /// </summary>
        private IEnumerator DetectDebugMode()
        {
            float passTime = 0;
            do
            {
                yield return new WaitForSeconds(0.2f);
                passTime += 0.2f;

                if(currentQuicklyPressTimes >= quicklyPressTimes)
                {
                    helpSettingsMenuController.SetEnableUseStageServerRootObj(true);
                    helpSettingsMenuController.SetEnableUseBETAFeatureRootObj(true);
                    helpSettingsMenuController.SetEnableChangeUgcIdSceneRootObj(true);
                }
            }
            while(passTime <= quicklyPressPeriod);
            // Clearing the handle lets the next Help press start a fresh window.
            currentQuicklyPressTimes = 0;
            detectDebugModeCoroutine = null;
        }

        /// <summary>
        /// About leaves the press counter and any running detection coroutine untouched.
        /// </summary>
        public void OnAboutSettingPressed()
        {
            privacySettingsMenuController.gameObject.SetActive(false);
            generalSettingsMenuController.gameObject.SetActive(false);
            inputSettingsMenuController.gameObject.SetActive(false);
            languageSettingsMenuController.gameObject.SetActive(false);
            audioSettingsMenuController.gameObject.SetActive(false);
            helpSettingsMenuController.gameObject.SetActive(false);
            aboutSettingsMenuController.gameObject.SetActive(true);
            currentButton.ForceBtnStateToPressed(false);
            aboutSettingsButton.ForceBtnStateToPressed(true);
            currentButton = aboutSettingsButton;
        }
        
        /// <summary>
        /// Each deep-link helper switches to the owning tab first, so that tab's panel is active
        /// before it is asked to jump to the section.
        /// </summary>
        public void GoToSafeZoneSection()
        {
            Debug.Log("[PDSGlobalSettingsMenuController][GoToSafeZoneSection] Go to safe zone section directly.");
            OnPrivacySettingPressed();
            privacySettingsMenuController.GoToSafeZoneSection();
        }

        public void GoToScreenshotResolutionSection()
        {
            Debug.Log("[PDSGlobalSettingsMenuController][GoToScreenshotResolutionSection] Go to screenshot resolution section directly.");
            OnGeneralSettingPressed();
            generalSettingsMenuController.GoToScreenshotResolutionSection();
        }
        
        public void GoToLiveCaptionSection()
        {
            Debug.Log("[PDSGlobalSettingsMenuController][GoToLiveCaptionSection] Go to live caption section directly.");
            OnLanguageSettingPressed();
            languageSettingsMenuController.GoToLiveCaptionSection();
        }

        /// <summary>
        /// Passes OnSettingsMenuClosed as the completion callback, so the dashboard hand-back and
        /// restart check run after the close finishes.
        /// </summary>
        public void OnCloseButtonPressed()
        {
            Close(OnSettingsMenuClosed);
        }

        /// <summary>
        /// Confirming the restart dialog stops the application through the error-handling manager.
        /// </summary>
        private void OnResetDialogConfirmed()
        {
            VRMeetingErrorHandlingManager.instance.StopApplication();
        }
        
        /// <summary>
        /// Choosing Later shows a one-button info dialog. waitForRestartApp stays set, so the
        /// restart prompt returns on the next close.
        /// </summary>
        private void OnResetDialogCanceled()
        {
            VRMeetingDialogManager.instance.OpenDialog(
                "ResetLaterSettingsDialog",
                VRMeetingDialogManager.DialogPriority.Info,
                VRMeetingDialogManager.DialogType.ViverseConfirm,
                "STRING_MessageMenu_Title_ApplySettings_LaterInfo",
                "STRING_MessageMenu_Message_ApplySettings_LaterInfo",
                "STRING_MessageMenu_Btn_Confirm");
        }
        
        /// <summary>
        /// Runs once the close finishes. It sends close telemetry and announces the panel closed.
        /// It then hands back to the personal office panel on the China SKU, or rebinds the
        /// dashboard elsewhere.
        /// </summary>
        private void OnSettingsMenuClosed()
        {
            EventBus.TriggerEvent(new TelemetryFunnelPageEvent(VRMeetingTelemetryDefinition.Funnel.VR_Page_Menu_Close));

            EventBus.TriggerEvent(new PDSCloseSettingsPanelEvent());

            if (Version.IsChinaSku)
            {
                Debug.Log("[PDSGlobalSettingsMenuController][OnSettingsMenuClosed] for public space dashboard");
                EventBus.TriggerEvent(new ReDisplayPersonalOfficePanelFromSettingEvent());
            }
            else
            {
                Debug.Log("[PDSGlobalSettingsMenuController][OnSettingsMenuClosed] for non public space dashboard");
                EventBus.TriggerEvent(new ReboundDashboardEvent());
            }
            
            // The prompt appears if any requester bit is still set, or if a restart is pending
            // from an earlier close. Setting the static flag keeps the restart pending even if
            // every bit is cleared later.
            if (restartAppRequester > 0 || waitForRestartApp)
            {
                waitForRestartApp = true;
                VRMeetingDialogManager.instance.OpenDialog(
                    "ResetSettingsDialog",
                    VRMeetingDialogManager.DialogPriority.Info,
                    VRMeetingDialogManager.DialogType.ViverseConfirmCancel,
                    "STRING_MessageMenu_Title_ApplySettings",
                    "STRING_MessageMenu_Message_ApplySettings",
                    "STRING_MessageMenu_Btn_Confirm",
                    "STRING_MessageMenu_Button_Later",
                    OnResetDialogConfirmed,
                    OnResetDialogCanceled);
            }
        }

        private void OnStartTeleporting(StartTeleportingEvent theEvent)
        {
            OnCloseButtonPressed();
        }

        /// <summary>
        /// Requesters are bit flags. For example, requests with 1 and 4 give 5; cancelling 1 gives
        /// 5 &amp; ~1 = 4, so the prompt still appears. The value returns to 0 only when every
        /// requester has cancelled.
        /// </summary>
        private void OnRestartAppRequest(RestartAppEvent theEvent)
        {
            if (theEvent.restart)
            {
                restartAppRequester |= theEvent.requester;
            }
            else
            {
                restartAppRequester &= ~theEvent.requester;
            }
        }
        
        /// <summary>
        /// Opens system settings through an Android launcher deep link.
        /// </summary>
        public void OnDeviceSettingsButtonPressed()
        {
            Debug.Log("[PDSGlobalSettingsMenuController][OnDeviceSettingsButtonPressed] Go to device settings.");
            AndroidIntentUtils.LaunchLauncherScene("DeepLink.Settings");
        }

        public void OnVersionWarningButtonPressed()
        {
            OpenVersionValidationMenu();
        }

        public void OnPDSForceCloseSettingsMenu(PDSForceCloseSettingsMenuEvent theEvent)
        {
            ForceCloseSettingsMenu(theEvent.restartAppIfNeed);
        }
        
        /// <summary>
        /// With restartAppIfNeed, the close goes through OnSettingsMenuClosed. Without it, only the
        /// telemetry and close-panel events are sent, so the dashboard hand-back and the restart
        /// prompt are skipped.
        /// </summary>
        public void ForceCloseSettingsMenu(bool restartAppIfNeed)
        {
            if (restartAppIfNeed)
            {
                Close(OnSettingsMenuClosed);
            }
            else
            {
                Close();
                EventBus.TriggerEvent(new TelemetryFunnelPageEvent(VRMeetingTelemetryDefinition.Funnel.VR_Page_Menu_Close));
                EventBus.TriggerEvent(new PDSCloseSettingsPanelEvent());
            }
        }

        /// <summary>
        /// Stores the launch method and passes it on to the privacy panel when one is assigned.
        /// </summary>
        public void SetLaunchSettingsMenuMethod(LaunchSettingsMenuMethod method)
        {
            launchSettingsMenuMethod = method;
            if (privacySettingsMenuController != null)
            {
                privacySettingsMenuController.SetLaunchSettingsMenuMethod(method);
            }
        }
        
        /// <summary>
        /// Lets the version control manager run its minor-version dialog, then closes this menu
        /// without a completion callback.
        /// </summary>
        private void OpenVersionValidationMenu()
        {
            VRMeetingVersionControlManager.instance.CheckMinorVersionDialog();
            
            Close();
        }

        /// <summary>
        /// Asks the version-check overlay to close for all targets.
        /// </summary>
        private void OnConfirmBtnClicked(bool dontShowAgain)
        {
            CommonComponent.EventBus.TriggerEvent(new NewLobbyVersionCheckEvent(VersionCheckOverlayDisplayType.ServerVersion, VersionCheckOverlayDisplayMethod.Close, VersionCheckOverlayTarget.All));
        }

        /// <summary>
        /// In non-VR mode, the ICP page opens in the system browser. In VR, it opens in the
        /// in-scene web view on a black background.
        /// </summary>
        public void OnChinaICPLicensePressed()
        {
            if (VRSystem.instance.IsNonVRMode)
            {
                Application.OpenURL(UrlUtils.ChinaICPUrl);
            }
            else
            {
                OpenWebBrowser(UrlUtils.ChinaICPUrl, Color.black);
            }
        }

        /// <summary>
        /// Returns the localised text for key, or defaultText when the lookup gives null or an
        /// empty string.
        /// </summary>
        private string UpdateText(string key, string defaultText)
        {
            string text = LanguageManager.Instance.GetTextValue(key);
            if (string.IsNullOrEmpty(text))
            {
                return defaultText;
            }

            return text;
        }

        /// <summary>
        /// Clears the map left from the previous opening, records the original queues of both
        /// controllers before changing any of them, then sets both to ForegroundRenderQueue.
        /// Recording both sides first matters because renderQueue lives on the shared material: if
        /// left and right share a material, updating one side first would record 3100 as the other
        /// side's original.
        /// </summary>
        private void StoreAndUpdateControllerRenderQueue()
        {
            originControllerRenderQueues.Clear();
            Renderer[] leftControllerRenderers = null;
            if (VRSystem.instance.LeftControllerManager.ControllerObj != null)
            {
                leftControllerRenderers =
                    VRSystem.instance.LeftControllerManager.ControllerObj.GetComponentsInChildren<Renderer>(true);

                StoreOriginalRenderQueue(leftControllerRenderers, originControllerRenderQueues);
            }

            if (VRSystem.instance.RightControllerManager.ControllerObj != null)
            {
                var rightControllerRenderers =
                    VRSystem.instance.RightControllerManager.ControllerObj.GetComponentsInChildren<Renderer>(true);
                StoreOriginalRenderQueue(rightControllerRenderers, originControllerRenderQueues);
                UpdateRenderQueue(rightControllerRenderers, ForegroundRenderQueue);
            }

            if (leftControllerRenderers != null)
            {
                UpdateRenderQueue(leftControllerRenderers, ForegroundRenderQueue);
            }
        }

        /// <summary>
        /// Puts back each recorded queue on renderers currently under the controllers. Renderers
        /// missing from the map, such as ones added after opening, keep their current value.
        /// </summary>
        private void RestoreControllerRenderQueue()
        {
            if (VRSystem.instance.LeftControllerManager.ControllerObj != null)
            {
                var leftControllerRenderers =
                    VRSystem.instance.LeftControllerManager.ControllerObj.GetComponentsInChildren<Renderer>(true);
                RestoreRenderQueue(leftControllerRenderers, originControllerRenderQueues);
            }

            if (VRSystem.instance.RightControllerManager.ControllerObj != null)
            {
                var rightControllerRenderers =
                    VRSystem.instance.RightControllerManager.ControllerObj.GetComponentsInChildren<Renderer>(true);
                RestoreRenderQueue(rightControllerRenderers, originControllerRenderQueues);
            }
        }

        /// <summary>
        /// Writes to sharedMaterial, so every renderer using that material changes, not only the
        /// controller ones. Renderers without a material are skipped.
        /// </summary>
        private void UpdateRenderQueue(Renderer[] renderers, int targetRenderQueue)
        {
            for (int i = 0; i < renderers.Length; i++)
            {
                if (renderers[i].sharedMaterial != null)
                {
                    renderers[i].sharedMaterial.renderQueue = targetRenderQueue;
                }
            }
        }

        /// <summary>
        /// Renderers without a material are not recorded, which matches the skip in
        /// UpdateRenderQueue and RestoreRenderQueue.
        /// </summary>
        private void StoreOriginalRenderQueue(Renderer[] renderers, Dictionary<Renderer, int> renderQueues)
        {
            for (int i = 0; i < renderers.Length; i++)
            {
                if (renderers[i].sharedMaterial != null)
                {
                    renderQueues.Add(renderers[i], renderers[i].sharedMaterial.renderQueue);
                }
            }
        }

        private void RestoreRenderQueue(Renderer[] renderers, Dictionary<Renderer, int> renderQueues)
        {
            for (int i = 0; i < renderers.Length; i++)
            {
                if (renderQueues.ContainsKey(renderers[i]) && renderers[i].sharedMaterial != null)
                {
                    renderers[i].sharedMaterial.renderQueue = renderQueues[renderers[i]];
                }
            }
        }

        /// <summary>
        /// Reuses the cached web view when there is one; otherwise it instantiates the prefab once
        /// and subscribes OnWebViewClosed. Either way, the view gets a 1300 by 1025 size, the URL,
        /// zoom, background and keyboard-button setting, is placed at WebViewMenuSpawnPostion with
        /// this menu's rotation, and is shown over a backdrop.
        /// </summary>
        private void OpenWebBrowser(string url, Color backgroundColor, float zoomValue = 1.0f,
            bool isShowKeyboardBtn = false)
        {
            if (webViewDialogController != null)
            {
                webViewDialogController.SetIsShowKeyboardBtn(isShowKeyboardBtn);
                webViewDialogController.SetUrl(url);
                webViewDialogController.SetWebViewSize(new Vector2Int(1300, 1025));
                webViewDialogController.ZoomTo(zoomValue);
                webViewDialogController.SetBackgroundColor(backgroundColor);
                webViewDialogController.gameObject.SetActive(true);
            }
            else
            {
                if (webBrowsePrefab != null)
                {
                    webViewDialogController = UnityEngine.Object.Instantiate(webBrowsePrefab)
                        .GetComponent<VRMeetingWebViewDialogController>();
                    webViewDialogController.CloseCompleteCallback += OnWebViewClosed;
                    webViewDialogController.SetWebViewSize(new Vector2Int(1300, 1025));
                    webViewDialogController.SetIsShowKeyboardBtn(isShowKeyboardBtn);
                    webViewDialogController.SetUrl(url);
                    webViewDialogController.ZoomTo(zoomValue);
                    webViewDialogController.SetBackgroundColor(backgroundColor);

                    // Toggling the new instance off and then on makes its OnEnable run after the
                    // settings above are applied.
                    webViewDialogController.gameObject.SetActive(false);
                    webViewDialogController.gameObject.SetActive(true);
                }
            }

            webViewDialogController.transform.position = WebViewMenuSpawnPostion.transform.position;
            webViewDialogController.transform.rotation = this.gameObject.transform.rotation;

            BackdropUiManager.instance.ShowBackdropUi(3079);
        }

        /// <summary>
        /// Hides the backdrop shown by OpenWebBrowser and deactivates the view, keeping the
        /// instance for reuse.
        /// </summary>
        private void OnWebViewClosed()
        {
            BackdropUiManager.instance.HideBackdropUi();
            webViewDialogController.gameObject.SetActive(false);
        }
    }
}
