/*
 * Drives the non-VR, in-room canvas: it holds the view camera, mirror render targets, control bar,
 * panels and the hover, zoom, tutorial and teleport state that the class's other partial parts
 * read and write. SetMenuView is the entry point once the view is handed over. It hooks the child
 * panels' callback fields to handler methods on this class, resets every button label and
 * visibility, and then branches on room ownership. Owners get zero zoom and a hidden control bar
 * and are taken out of the dressing room. Other users get the saved or default zoom, a coroutine
 * that retrieves org meeting data, and a visible control bar. The zoom ratio and first-person
 * offset fields set there feed MaxZoomDeltaVector3 and IsAllowRotateCamera.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using CommonComponent;
using VRMeeting.Menu;
using VRMeeting.Menu.HostControl;
using VRMeeting.Menu.SelectOrgUI;
using VRMeeting.ModelZoo;
using VRMeeting.NoneVR.Tutorial;
using VRMeeting.NoneVR.UICanvas.SketchfabModelUi;
using SDKdata = BRARIBEX.UnityPlugin.StatusManager;
using EventManager = BRARIBEX.UnityPlugin.Utility.EventManager;
using Status = BRARIBEX.UnityPlugin.StatusManager.Status;
using BRARIBEX.UnityPlugin.Vive;
using UniRx;
using UnityEngine.EventSystems;
using VRMeeting.ApiManagers;
using VRMeeting.Data;
using VRMeeting.Events.InviteToRoom;
using VRMeeting.Events.VirtualDesktop;
using VRMeeting.Menu.AgendaMenu;
using VRMeeting.Menu.ContentWindow;
using VRMeeting.Menu.InVrControl;
using VRMeeting.ViewerData;
using VRMeeting.NewLobby.AgoraOrgManager;
using VRMeeting.NewLobby.DressingRoom;
using VRMeeting.SharedEffect;
using VRMeeting.Events.ViewerMode;
using VRMeeting.NoneVR.AgoraBaseComponent;
using VRMeeting.Menu.AvatarWebGLMenu;
using VRMeeting.InwordClient;
using VRMeeting.AIService;
using VRMeeting.Menu.ContentWindow.TextChat;
using VRMeeting.Menu.HostControl.Caption;

namespace VRMeeting.NoneVR.UICanvas
{
    public partial class OnlineRoomStateCanvasController : MenuController
    {
        private bool isDestroying = false;

        #region Unity Component
        [SerializeField]
        private GameObject viewCameraPrefab;
        private PostProcessLayer viewCameraPostProcessLayer;
        private GameObject viewCameraObj;
        private Camera viewCamera;
        private float viewCameraCheckTimer;
        /// <summary>
        /// Returns the viewCamera field as it is, so callers get null until another part of the
        /// class assigns it.
        /// </summary>
        public Camera ViewCamera { get { return viewCamera; } }
        [SerializeField]
        private NoneVRAvatarMoveController avatarMoveController;

        #region Window Mirror
        /// <summary>
        /// The three render textures and the three materials that follow come as High, Mid and Low
        /// tiers matched by name. Which tier is chosen is decided outside this part of the class.
        /// </summary>
        [SerializeField]
        private RenderTexture camRT_High;
        [SerializeField]
        private RenderTexture camRT_Mid;
        [SerializeField]
        private RenderTexture camRT_Low;
        [SerializeField]
        private Material image_MatHigh;
        [SerializeField]
        private Material image_MatMid;
        [SerializeField]
        private Material image_MatLow;
        [SerializeField]
        private RawImage rawImage;
        [SerializeField]
        private RectTransform RenderImageTransform;
        #endregion
        [SerializeField]
        private Canvas uiCanvas;
        [SerializeField]
        private CanvasScaler canvasScaler;
        #region Cursor
        [SerializeField]
        private GameObject mirrorCursorPrefab;
        [SerializeField]
        private GameObject contentWindowCursorPrefab;
        #endregion
        #region Sendlog
        [SerializeField]
        private GameObject SendLogUI;
        [SerializeField]
        private SendLogCanvasController sendLogController;
        #endregion
        #endregion

        /// <summary>
        /// Starts in FirstPerson. IsAllowRotateCamera returns false for every other mode.
        /// </summary>
        private CameraMode nowMode = CameraMode.FirstPerson;
        public CameraMode NowMode
        {
            get { return nowMode; }
        }
        private OnlineRoomStateCanvasView onlineRoomCanvasView;
        [SerializeField]
        private ToastNotificationController toastController;
        private MonitorController monitorController;
        private GameObject mainCurveScreenObj;
        private GameObject webViewCurveScreenObj;
        #region Button
        private Coroutine checkSelfSpeakingCoroutine;
        private const float checkSelfSpeakingPeriod = 0.5f;

        private bool isSelfSpeaking = false;
        private Coroutine checkAudioModeCoroutine;
        /// <summary>
        /// Read through the voice chat manager singleton on each access, so it never holds a stale
        /// value. Reading it needs VRMeetingVoiceChatManager.instance to exist.
        /// </summary>
        private bool isMute => VRMeetingVoiceChatManager.instance.IsLocalPlayerMute();
        #endregion
        #region Hover Button
        private bool isSwitchCameraButtonHovering = false;
        private bool isQuitButtonHovering = false;
        private bool isMuteButtonHovering = false;
        private bool isSendLogButtonHovering = false;
        private bool isStandSitButtonHovering = false;
        #endregion
        private bool isActionTutorialButtonHovering = false;
        private bool isContentWindowButtonHovering = false;
        private bool isSettingButtonHovering = false;
        private bool isDressingRoomButtonHovering = false;
        private bool isGroupTeleportButtonHovering = false;
        private bool isContainerButtonHovering = false;
        private bool isAgendaButtonHovering = false;
        private bool isMouseClickDetected = false;
        /// <summary>
        /// A plain get/set pair with no side effects. Any caller can raise or clear the flag.
        /// </summary>
        public bool IsMouseClickDetected { get => isMouseClickDetected; set => isMouseClickDetected = value; }

        [SerializeField]
        private UserProfileScrollViewer userProfileScrollViewer;
        [SerializeField]
        private ViewerInRoomControlBarController inRoomControlBar;
        [SerializeField]
        private ViewerContentWindowPanelController contentWindowPanel;
        [SerializeField]
        private ViewerSettingsPanelController settingsPanel;
        [SerializeField]
        private ViewerUserActionMenuController userActionMenu;
        [SerializeField]
        private Viewer360HintController viewer360HintController;

        private bool _isUiButtonClick;
        /// <summary>
        /// The setter is edge-triggered. ViewerModeInRoomUiClickEvent fires only when the value
        /// goes from false to true, so writing true twice in a row raises one event. The flag must
        /// be set back to false before the next click can raise another.
        /// </summary>
        private bool isUiButtonClick
        {
            get
            {
                return _isUiButtonClick;
            }
            set
            {
                // if button is clicked from false to true -> trigger event
                if (value && !_isUiButtonClick)
                {
                    EventBus.TriggerEvent(new ViewerModeInRoomUiClickEvent());
                }
                _isUiButtonClick = value;
            }
        }

        private bool isHideIcon;
        public bool IsHideIcon => isHideIcon;
        /// <summary>
        /// The period is in seconds, matching the float timers below it.
        /// </summary>
        private const float UI_AUTO_HIDE_PERIOD_GENERAL = 7f;
        private const float UI_AUTO_HIDE_PERIOD_MAX = 99999f;
        private float accumulatedNotMoveTimer;
        private float powerSaveTimer;

        #region MirroScreen Settings
        private MeshCollider displayScreenCollider;
        private GameObject displayScreen;
        private VRAvatar.VRAvatarRenderingFullBodyObject renderFullAvatarBodyController;
        #endregion

        #region More Zoom
        // when user zoom in / out more percent, the camera view will move back \ front. 
        // max offset means 100% zoom in yet => -forward / +forward * maximum magnitude of TPV offset
        // zoom delta ratio means zoom percentage (zoom in, out)
        private float twoTouchesStartDistance;
        /// <summary>
        /// Used as the interpolation factor between zero and firstPersonCameraMaxOffset. With a
        /// ratio of 0.5 and a max offset of (0, 0, -2), the camera offset becomes (0, 0, -1).
        /// Vector3.Lerp clamps the factor to 0..1, so a ratio above 1 behaves like 1.
        /// </summary>
        private float zoomDeltaRatio;
        private float contentViewZoomDeltaRatio;
        public float ZoomDeltaRatio => zoomDeltaRatio;
        /// <summary>
        /// This is only the length of the max offset: an offset of (0, 1, -2) gives about 2.24. The
        /// direction comes from MaxZoomDeltaVector3.
        /// </summary>
        private float MaxDefaultZoomDeltaMagnitude { get { return firstPersonCameraMaxOffset.magnitude; } }

        /// <summary>
        /// Calculate maximum zoom delta based on camera head object direction if accessible.
        /// Otherwise, returning max default zoom delta.
        /// maxZoomDelta = negativeCameraForward * maxDefaultZoomDelta
        /// </summary>
        private Vector3 MaxZoomDeltaVector3
        {
            // Three cases are checked in order: a non-zero cached offset, then the HMD camera
            // head, then the raw max offset. In the cache case only the cache's direction is used
            // and its length is dropped. A cache of (0, 0, -0.3) with a max magnitude of 2 yields
            // (0, 0, -2).
            get
            {
                // if any change of maximum zoom vector
                // calculate max zoom delta using existing zoom out vector
                // that mean there isn't head forward reference
                // so use max offset as default zoom out offset
                if (firstPersonCameraOffsetCache != Vector3.zero)
                {
                    return firstPersonCameraOffsetCache.normalized * MaxDefaultZoomDeltaMagnitude;
                }
                // "first time calculation (because cache variable is default to zero vector)
                // use HMD's CameraHead's forward vector as a reference 
                // (LocalPlayer's facing direction)
                else if (VRSystem.instance.HmdManager != null && VRSystem.instance.HmdManager.CameraHeadObj != null)
                {
                    // The head's forward vector is negated, so the full zoom offset points behind
                    // where the local player faces, scaled to the default magnitude.
                    return -VRSystem.instance.HmdManager.CameraHeadObj.transform.forward * MaxDefaultZoomDeltaMagnitude;
                }
                else
                {
                    // Reached when there is no cache and no HMD head object. The inspector-style
                    // max offset is returned without any rotation applied.
                    return firstPersonCameraMaxOffset;
                }
            }
        }
        #endregion

        private DragableUGUI renderImageDragableHandleCache;
        /// <summary>
        /// The DragableUGUI on rawImage is fetched lazily and cached. Unity's overloaded null check
        /// makes a destroyed component trigger a new lookup. If rawImage has no such component,
        /// GetComponent is called again on every access.
        /// </summary>
        private DragableUGUI renderImageDragableHandle
        {
            get
            {
                return renderImageDragableHandleCache == null
                    ? renderImageDragableHandleCache = rawImage.transform.GetComponent<DragableUGUI>()
                    : renderImageDragableHandleCache;
            }
        }

        [SerializeField]
        private ViewerCameraBackgrounMaker viewCameraBackgroundMaker;

        private bool isContentViewActive = false;

        #region Room State
        private bool isDontShowAgainSharingNotifyTempData = false;
        private bool isDontShowAgainLeaveMeetingTempData = false;
        #endregion

        #region Group Teleport
        private bool isHostLockTeleport = false;
        public bool IsHostLockTeleport => isHostLockTeleport;
        #endregion

        #region auto hide icons - waste GC
        /// <summary>
        /// False whenever inRoomControlBar is unassigned, so callers never need their own null
        /// check.
        /// </summary>
        public bool IsAnyVrPanelVisible => inRoomControlBar != null && inRoomControlBar.IsAnyPanelVisible();
        #endregion

        #region auto rotating camera only allow on IPD
        public bool IsAllowRotateCamera
        {
            get
            {
                // In C#, && binds tighter than ||, so rotation is blocked in two cases. The first
                // is a visible panel while the offset equals VIEW_CAMERA_FAR_AWAY_POSITION. The
                // second is a non-default UiPlatform while a model is being interacted with. With
                // the platform at default, rotation stays allowed even while interacting with a
                // model.
                if (nowMode == CameraMode.FirstPerson)
                {
                    if ((IsAnyVrPanelVisible &&
                         firstPersonCameraCurrentOffset == VIEW_CAMERA_FAR_AWAY_POSITION) ||
                        VRMeeting2DMenuManager.UiPlatform != default && IsInteractingModel)
                    {
                        return false;
                    }
                    return true;
                }

                return false;
            }
        }
        #endregion

        #region Dressing Room
        private DressingRoomController dressingRoomController;
        public bool IsInVBTutorial
        {
            // These three tutorial properties return false when vfbTutorialService is not
            // assigned, instead of throwing.
            get { return vfbTutorialService != null && vfbTutorialService.IsInTutorial(); }
        }
        public bool IsVBTutorialAllowTeleport
        {
            get { return vfbTutorialService != null && vfbTutorialService.IsAllowTeleport(); }
        }
        public bool IsVBTutorialAllowMove
        {
            get { return vfbTutorialService != null && vfbTutorialService.IsAllowMove(); }
        }
        #endregion

        [SerializeField]
        private GameObject actionTutorialUI;
        [SerializeField]
        private ViewerVfbTutorialService vfbTutorialService;

        #region Retrieve Container Locations
        private OnlineRoomStateCanvasController.ViewerRoomInfo tempNextRoomInfo;
        private Coroutine joinRoomWithDownloadCoroutine;
        private ViewerProgressUiController progressUiController;
        private Coroutine delayDisplayUiCoroutine;
        #endregion

        #region VIEWER MODE DYNAMIC CONTAINER
        private OrgMeetingAndTypeModel theDynamicContainerRoomInfo;
        private Coroutine retrieveVBOrgMeetingCoroutine;
        #endregion

        /// <summary>
        /// The camera switch button can be used only when first-person view is supported and not
        /// forced. If either condition fails, the switch stays off.
        /// </summary>
        private bool IsAllowCameraButtonInteractable => isSupportFirstPersonView && !isForceFirstPersonView;

        [SerializeField]
        private HostControlGroupTeleportMenuController groupTeleportController;
        [SerializeField]
        private GameObject viewerPrivateTalkMenuPrefab;
        [SerializeField]
        private Transform privateTalkMenuRoot;

        [SerializeField]
        private GameObject modelAdvanceControlPanelPrefab;
        [SerializeField]
        private Transform modelAdvancePanelSpawnRoot;
        [SerializeField]
        private Transform liveCaptionUiRoot;
        [SerializeField]
        private GameObject requestToJoinMenuPrefab;
        [SerializeField]
        private GameObject inviteToJoinMenuPrefab;
        [SerializeField]
        private Transform requestToJoinMenuRoot;
        [SerializeField]
        private GameObject selfPersonalSpaceUi;

        #region Modify Aim Style
        private const string googlePixelModelName = "Google Pixel";
        private FocusNativeAudioManager focusNativeAudioMgr;
        private bool IsCurrentFocus;
        /// <summary>
        /// True while a model object is referenced. Because of Unity's overloaded ==, a destroyed
        /// object also reads as not interacting.
        /// </summary>
        private bool IsInteractingModel { get => currentInteractingModelObject != null; }
        private GameObject currentInteractingModelObject;
        #endregion

        protected override void SetMenuView(MenuView view)
        {
            // The delayed-display coroutine starts before the view type is checked, so it keeps
            // running even when the cast fails and the method returns early.
            delayDisplayUiCoroutine = StartCoroutine(DelayDisplayUiCoroutine());
            onlineRoomCanvasView = view as OnlineRoomStateCanvasView;
            if (onlineRoomCanvasView == null)
            {
                Debug.LogError("[OnlineRoomStateCanvasController::SetMenuView] View is null.");
                return;
            }

            // focusNativeAudioMgr is filled only on the Android native audio platform. Elsewhere
            // it stays null, and the as cast also yields null if the current manager is of another
            // type.
            if (CommonComponent.NativeAudioManager.instance != null && CommonComponent.NativeAudioManager.instance.NativePlatform == CommonComponent.NativeAudioPlatform.Android)
            {
                focusNativeAudioMgr = CommonComponent.NativeAudioManager.instance.CurrentNativeAudioManager as FocusNativeAudioManager; ;
            }

            // Each plain = assignment replaces any callback already stored on the panel instead of
            // adding to it. Calling SetMenuView again rebinds these fields; it does not stack
            // them.
            contentWindowPanel.selectedItemCallback = OnContentWindowItemChange;
            contentWindowPanel.scaleItemCallback = OnContentWindowScaleChange;
            contentWindowPanel.itemsCountCallback = OnContentWindowItemsCountChange;
            contentWindowPanel.minimizeCallback = OnContentWindowMinimizeCallback;
            contentWindowPanel.shareVirtualDesktopCallback = OnContentWindowShareVirtualDesktopCallback;
            if (settingsPanel != null)
            {
                settingsPanel.uiActiveCallback = OnSettingsPanelActiveCallback;
            }

            if (avatarMoveController != null)
            {
                avatarMoveController.lookRotateCallback = OnAvatarMoveControllerLookRotateCallback;
                avatarMoveController.joyStickPressCallback = OnAvatarMoveControllerJoyStickPressCallback;
            }

            if (userProfileScrollViewer != null)
            {
                // The scroll viewer asks this controller for the casting presenter ids through the
                // callback, and it starts hidden until something turns it on.
                userProfileScrollViewer.castingPresenterIdsCb = OnGetViewerCastingPresenterIds;
                userProfileScrollViewer.userListButtonClickCb = OnUserListButtonClick;
                userProfileScrollViewer.gameObject.SetActive(false);
            }

            if(inRoomControlBar != null)
            {
                // Every button and panel-visibility change on the control bar is routed to a
                // handler in this class. These handlers are how the controller learns that a panel
                // was opened or closed.
                inRoomControlBar.liveCaptionUiVisibleCallback = OnControlBarLiveCaptionUiCallback;
                inRoomControlBar.getViewCameraCallback = OnControlBarGetViewCameraCallback;
                inRoomControlBar.selfProfileCallback = OnControlBarSelfProfileCallback;
                inRoomControlBar.inRoomUsersButtonCallback = OnControlBarInRoomUsersCallback;
                inRoomControlBar.perspectiveSwitchButtonCallback = OnControlBarPerspectiveSwitchCallback;
                inRoomControlBar.calendarButtonCallback = OnControlBarCalendarCallback;
                inRoomControlBar.contentWindowButtonCallback = OnControlBarContentWindowCallback;
                inRoomControlBar.screenSharingButtonCallback = OnControlBarScreenSharingButtonCallback;
                inRoomControlBar.shardItemButtonCallback = OnControlBarSharedItemButtonCallback;
                inRoomControlBar.textChatButtonCallback = OnControlBarTextChatCallback;
                inRoomControlBar.muteButtonCallback = OnControlBarMuteCallback;
                inRoomControlBar.settingButtonCallback = OnControlBarSettingsCallback;
                inRoomControlBar.quitButtonCallback = OnControlBarQuitCallback;

                inRoomControlBar.dashboardObjectVisibleCallback = OnControlBarDashboardPanelVisibleCallback;
                inRoomControlBar.bulletinAgendaObjectVisibleCallback = OnControlBarBulletinAgendaPanelVisibleCallback;
                inRoomControlBar.fileBrowserPanelVisibleCallback = OnControlBarFileBrowserPanelVisibleCallback;
                inRoomControlBar.hostControlPanelVisibleCallback = OnControlBarHostControlPanelVisibleCallback;
                inRoomControlBar.aiChatObjectVisibleCallback = OnAIChatPanelVisibleCallback;
                inRoomControlBar.rolePermissionObjectVisibleCallback = OnControlBarRolePermissionPanelVisibleCallback;
                inRoomControlBar.assembleGroupObjectVisibleCallback = OnControlBarAssembleGroupPanelVisibleCallback;
                inRoomControlBar.sketchfabPanelObjectVisibleCallback = OnControlBarSketchfabPanelVisibleCallback;
                inRoomControlBar.switchBuildingObjectVisibleCallback = OnControlBarSwitchBuildingPanelVisibleCallback;
                inRoomControlBar.mapPanelVisibleCallback = OnControlBarMapPanelVisibleCallbck;
                inRoomControlBar.publicSpaceListPanelVisibleCallback = OnControlBarPublicSpaceListPanelVisibleCallbck;
                inRoomControlBar.publicSpaceSingleDetailPanelVisibleCallback = OnControlBarPublicSpaceSingleDetailPanelVisibleCallbck;
                inRoomControlBar.publicSpaceSharePanelVisibleCallback = OnControlBarPublicSpaceSharePanelVisibleCallbck;
                inRoomControlBar.calendarObjectVisibleCallback = OnControlBarCalendarVisibleCallback;
                inRoomControlBar.createSessionObjectVisibleCallback = OnControlBarCreateSessionUiVisibleCallback;
                inRoomControlBar.selectOrgObjectVisibleCallback = OnControlBarSelectOrgUiVisibleCallback;
                inRoomControlBar.selectContainerObjectVisibleCallback = OnControlBarSelectContainerUiVisibleCallback;
                inRoomControlBar.inviteParticipantObjectVisibleCallback = OnControlBarInviteParticipantUiVisibleCallback;
                inRoomControlBar.dynamicSessionInfoObjectVisibleCallback = OnControlBarDynamicSessionInfoUiVisibleCallback;
                inRoomControlBar.avatarWebObjectVisibleCallback = OnAvatarWebUiVisibleCallback;
                inRoomControlBar.placedObjectsPanelVisibleCallback = OnPlacedObjectsPanelVisibleCallback;
                inRoomControlBar.textChatPanelVisibleCallback = OnTextChatPanelVisibleCallback;
                inRoomControlBar.settingPanelObjectVisibleCallback = OnSettingPanelUiVisibleCallback;
                inRoomControlBar.uploadLogPanelObjectVisibleCallback = OnUploadLogPanelUiVisibleCallback;
                inRoomControlBar.liveCaptionSelectLanguageObjectVisibleCallback = OnLiveCaptionSelectLanguageVisibleCallback;
                inRoomControlBar.whiteboardVisibleCallback = OnWhiteboardVisibleCallback;
                inRoomControlBar.savedContentsPanelVisibleCallback = OnSavedContentsPanelVisibleCallback;
            }

            if (sendLogController != null)
            {
                sendLogController.backCallback = OnSendLogBack;
            }

            if (userActionMenu != null)
            {
                userActionMenu.privateTalkButtonClickCb = OnUserActionPrivateTalkButtonClick;
                userActionMenu.pinButtonClickCb = OnUserActionPinButtonClick;
            }

            if (viewer360HintController != null)
            {
                viewer360HintController.callback = OnLeave360VideoButtonClick;
            }
            // Language text is applied first, and then every button label is hidden. The view
            // therefore starts with icons only, whatever labels it had before.
            onlineRoomCanvasView.ChangeLanguage();
            onlineRoomCanvasView.SetMuteButtonTextVisible(false);
            onlineRoomCanvasView.SetQuitButtonTextVisible(false);
            onlineRoomCanvasView.SetSwitchCameraButtonTextVisible(false);
            onlineRoomCanvasView.SetStandSitButtonTextVisible(false);
            onlineRoomCanvasView.SetSendLogButtonTextVisible(false);
            onlineRoomCanvasView.SetContentWindowButtonTextVisible(false);
            onlineRoomCanvasView.SetSettingsButtonTextVisible(false);
            onlineRoomCanvasView.SetActionTutorialButtonTextVisible(false);
            onlineRoomCanvasView.SetDressingRoomButtonTextVisible(false);
            onlineRoomCanvasView.SetMeetingMinutesDialogVisible(false);
            onlineRoomCanvasView.SetContainerButtonTextVisible(false);
            onlineRoomCanvasView.SetAgendaButtonTextVisible(false);

            // The mute button is reset to its unmuted look without reading isMute. The stand/sit
            // icon is set from the inverse of isStanding.
            onlineRoomCanvasView.SetButtonUnmute();
            UpdateStandSitIcon(!isStanding);
            //刚onjoin 不知道自己是不是ps4控制器
            SetSwitchCameraButtonInteractable(false);
            // Every Bluetooth control, including its warning button and dialog, starts off,
            // non-interactable and hidden.
            onlineRoomCanvasView.SetPowerSaveMaskVisible(false);
            onlineRoomCanvasView.SetBluetoothButtonWorking(false);
            onlineRoomCanvasView.SetBluetoothButtonInteractable(false);
            onlineRoomCanvasView.SetBluetoothButtonVisible(false);
            onlineRoomCanvasView.SetBluetoothWarningButtonVisible(false);
            onlineRoomCanvasView.SetBluetoothWarningDialogVisible(false);
            //刚onjoin 不知道房间类型的时候先都关闭
            onlineRoomCanvasView.SetSwitchCameraButtonVisible(false);
            onlineRoomCanvasView.SetSendLogButtonVisible(false);
            onlineRoomCanvasView.SetActionTutorialButtonVisible(false);
            // The content window button is made interactable here, but it is hidden a few lines
            // below. It only becomes usable once something shows it again.
            onlineRoomCanvasView.SetContentWindowsButtonInteractable(true);

            // Ownership is read once and reused. Power-save mode is supported exactly when the
            // local user is not the owner.
            bool isSelfOwner = IsRoomOwner();
            isSupportPowerSaveMode = !isSelfOwner;
            Debug.Log($"[{nameof(OnlineRoomStateCanvasController)}::{nameof(SetMenuView)}] is support power save mode:{isSupportPowerSaveMode}");
            // These buttons are hidden for both owners and non-owners. Only the control bar
            // visibility below depends on ownership.
            onlineRoomCanvasView.SetQuitButtonVisible(false);
            onlineRoomCanvasView.SetContainerButtonVisible(false);
            onlineRoomCanvasView.SetAgendaButtonVisible(false);
            onlineRoomCanvasView.SetContentWindowsButtonVisible(false);
            onlineRoomCanvasView.SetSettingsButtonVisible(false);
            onlineRoomCanvasView.SetStandSitButtonVisible(false);
            onlineRoomCanvasView.SetMuteButtonVisible(false);

            if (isSelfOwner)
            {
                // For an owner, the offset and its cache are both zero. MaxZoomDeltaVector3 then
                // skips the cache case and takes its direction from the HMD head when one is
                // available.
                zoomDeltaRatio = 0f;
                firstPersonCameraCurrentOffset = Vector3.zero;
                firstPersonCameraOffsetCache = firstPersonCameraCurrentOffset;
            }
            else
            {
                // A negative stored ratio counts as unset and falls back to
                // DEFAULT_ZOOM_DELTA_RATIO. For example, a stored value of -1 gives the default,
                // while 0 is kept and places the camera at zero offset.
                zoomDeltaRatio = NoneVRPlayerUtils.cameraZoomDeltaRatio >= 0 ? NoneVRPlayerUtils.cameraZoomDeltaRatio : DEFAULT_ZOOM_DELTA_RATIO;
                firstPersonCameraCurrentOffset = Vector3.Lerp(Vector3.zero, firstPersonCameraMaxOffset, zoomDeltaRatio);
                // The cache matches the new offset, so MaxZoomDeltaVector3 follows this offset's
                // direction. A ratio of 0 leaves the cache at zero and sends it to the
                // head-forward case.
                firstPersonCameraOffsetCache = firstPersonCameraCurrentOffset;

                // The coroutine handle is kept so the retrieval can be referenced later. The
                // joystick icon is shown only when the move controller exists and supports
                // joystick movement.
                retrieveVBOrgMeetingCoroutine = StartCoroutine(RetrieveVBOrgMeetingRoomDataCoroutine());
                if (avatarMoveController != null && avatarMoveController.IsSupportJoyStickMove)
                {
                    avatarMoveController.SetJoyStickIconVisible(true);
                }
            }

            // Runs after both ownership branches, so the perspective switch button reflects the
            // zoom and offset values just set.
            UpdatePerspectiveSwitchButtonMode();

            // The control bar is shown only to non-owners. Non-VR mode with VR UI interaction
            // support then turns on the move controller's VR UI interaction.
            inRoomControlBar.SetUiVisible(!isSelfOwner);
            if (CommonComponent.VRSystem.instance.IsNonVRMode && NoneVRPlayerUtils.IsSupportInteractVrUi)
            {
                avatarMoveController.SetInteractVrUiContollerActive(true);
            }

            // An owner who joins while in the dressing room is taken out of it as the final setup
            // step.
            if (isSelfOwner && IsInDressingRoom())
            {
                ExitDressingRoom();
            }
        }

        /// <summary>
        /// Left empty, so this controller creates no menu model of its own.
        /// </summary>
        protected override void CreateMenuModel()
        {
        }
    }
}
