/*
 * Runs the in-room control bar for the non-VR viewer. It passes hover, click and toggle input from
 * the bar's buttons to a view component, to event-bus events and to public callbacks that a host
 * object assigns. While enabled it listens for many panel open and close events. For each one it
 * stores the panel object, attaches it to the view camera (by reparenting at a fixed local offset,
 * or through a FaceTransformPositioner), and reports visibility through a matching Action<bool>.
 * IsAnyPanelVisible and IsIconHovering combine those stored references and hover flags, so callers
 * can tell whether the viewer is busy with the UI. SetMenuView applies the bar's starting state,
 * and the camera comes from SetViewCamera or is fetched lazily through getViewCameraCallback.
 */
using System;
using UnityEngine;
using VRMeeting.PDS.UI.Panel;
using VRMeeting.Events.PDS;
using VRMeeting.Events.PDS.UI.Panel;
using VRMeeting.PDS.UI.ContentWindow;
using VRMeeting.Events.PDS.UI.ContentWindow;
using VRMeeting.UsersProfile;
using VRMeeting.Events.UsersProfile;
using VRMeeting.Events.HostControl;
using VRMeeting.Events.AssembleGroup;
using VRMeeting.Events.Sketchfab;
using SmartLocalization;
using VRMeeting.Events;
using VRMeeting.Events.VoiceChat;
using VRMeeting.Events.Minimap;
using VRMeeting.NoneVR.Tutorial;
using VRMeeting.Users;
using JsonObject = global::JSONObject;
using VRMeeting.Events.RoomAction;
using VRMeeting.Network;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Events.ViewerMode;
using VRMeeting.Emoji;
using VRMeeting.Events.Emoji;
using VRMeeting.Events.LiveCaption;
using VRMeeting.Altatro;
using VRMeeting.ViverseHomeUI.Events;
using VRMeeting.Menu;
using VRMeeting.Avatar.Sketchfab;
using VRMeeting.Altatro.VFB.Events;
using VRMeeting.Helper;
using VRMeeting.NewLobby.Events;
using CommonComponent;
using VRMeeting.PlacedObjects;
using VRMeeting.Events.PlacedObjects;
using VRMeeting.AvatarEditor.LiteLobby;
using VRMeeting.Events.FriendGraph;
using VRMeeting.Events.Caption;
using AvatarSDK;
using VRMeeting.Events.LobbyEvents;
using VRMeeting.Altatro.VFB;
using VRMeeting.Events.SavedContents;
using VRMeeting.Events.Whiteboard;
using VRMeeting.Menu.SavedContents;
using VRMeeting.Events.Log;

namespace VRMeeting.NoneVR.UICanvas
{
    /// <summary>
    /// SetMenuView is the MenuController hook where the bar's starting state is applied; everything
    /// else runs from Unity enable/disable, UI button handlers and event-bus callbacks.
    /// </summary>
    public class ViewerInRoomControlBarController : MenuController
    {
        /// <summary>
        /// Owns the actual buttons, labels and popup panels. Many methods return early when it is
        /// null, but the hover handlers and several refresh helpers call it directly, so it has to
        /// be assigned in the inspector.
        /// </summary>
        [SerializeField] private ViewerInRoomControlBarView controlBarView = null;
        /// <summary>
        /// Root object shown or hidden by SetUiVisible; IsUiVisible reports its activeSelf and
        /// returns false when it is unassigned.
        /// </summary>
        [SerializeField] private GameObject uiRoot = null;
        /// <summary>
        /// Handed to SetupAvatarTexture together with the local user, so the view has an image to
        /// fall back on for the self-profile button.
        /// </summary>
        [SerializeField] private Texture2D defaultAvatarIcon = null;
        /// <summary>
        /// Transform that opened panels are parented to or made to face. It stays null until
        /// SetViewCamera runs or getViewCameraCallback supplies it.
        /// </summary>
        private Camera viewCamera;

        /// <summary>
        /// Invoked by IsViewCameraAvailable only while viewCamera is null. The field is checked
        /// again right after the call, so the callback is useful only if it calls SetViewCamera
        /// synchronously.
        /// </summary>
        public Action getViewCameraCallback;

        /// <summary>
        /// Each flag is set by its HoverEnter handler and cleared by its HoverExit handler;
        /// IsIconHovering ORs them all together.
        /// </summary>
        private bool isSelfProfileButtonHovering = false;
        private bool isInRoomUsersButtonHovering = false;
        private bool isPerspectiveSwitchButtonHovering = false;
        private bool isMapButtonHovering = false;
        private bool isCalendarButtonHovering = false;
        private bool isContentWindowButtonHovering = false;
        private bool isTextChatButtonHovering = false;
        private bool isMuteButtonHovering = false;
        private bool isReactToggleHovering = false;
        private bool isToolsToggleHovering = false;
        private bool isStandSitButtonHovering = false;

        /// <summary>
        /// Hover flags for the items inside the tools popup. SetToolsPanelVisible(false) clears all
        /// six together, so closing the popup cannot leave IsIconHovering stuck at true.
        /// </summary>
        private bool isToolsPanelFileBrowserButtonHovering = false;
        private bool isToolsPanelWebViewButtonHovering = false;
        private bool isToolsPanelRemoteDesktopButtonHovering = false;
        private bool isToolsPanelSharedItemsButtonHovering = false;
        private bool isToolsPanelLiveCaptionButtonHovering = false;
        private bool isToolsPanelSettingButtonHovering = false;

        /// <summary>
        /// Unlike the other flags this has no setter here. It reads the emoji controller's own
        /// hover state and is false when no controller is assigned.
        /// </summary>
        private bool isReactPanelEmojiButtonHovering
        {
            get
            {
                if (reactEmojiController == null)
                {
                    return false;
                }

                return reactEmojiController.IsItemHovering;
            }
        }

        /// <summary>
        /// Set and cleared by the Stand and Sit item hover handlers of the react popup;
        /// IsReactPanelItemHovering reads them.
        /// </summary>
        private bool isReactPanelStandButtonHovering = false;
        private bool isReactPanelSitButtonHovering = false;


        /// <summary>
        /// SetMenuView wires its click, pointer and visibility callbacks to this class, and host
        /// emoji-lock events are forwarded to it.
        /// </summary>
        [SerializeField] private ViewerReactEmojiController reactEmojiController = null;
        /// <summary>
        /// Only its panelVisibleCallback is wired, so this class can record when the tools popup
        /// closes.
        /// </summary>
        [SerializeField] private ViewerInRoomToolsPanelController toolsPanelController = null;
        /// <summary>
        /// Time.time at which the react popup last reported itself hidden. OnReactToggleChange
        /// refuses to reopen it within MIN_REACTPANEL_OPEN_CLOSE_TIME seconds. Example: closed at
        /// 10.00 s, a toggle at 10.20 s is ignored (10.20 &lt; 10.25), and one at 10.30 s opens it.
        /// </summary>
        private float lastReactPanelCloseTime = 0.0f;
        private const float MIN_REACTPANEL_OPEN_CLOSE_TIME = 0.25f;
        /// <summary>
        /// Same debounce pair for the tools popup, read by OnToolsToggleChange with the same 0.25 s
        /// window.
        /// </summary>
        private float lastToolsPanelCloseTime = 0.0f;
        private const float MIN_TOOLSPANEL_OPEN_CLOSE_TIME = 0.25f;

        private bool isQuitButtonHovering = false;
        /// <summary>
        /// Follows the voice-chat start/stop speaking events, so UpdateMuteIcon(false) can restore
        /// the speaking highlight without waiting for the next event.
        /// </summary>
        private bool isSelfSpeaking = false;
        /// <summary>
        /// Written only by the host lock-teleport event and exposed read-only through
        /// IsHostLockTeleport; nothing in this class branches on it.
        /// </summary>
        private bool isHostLockTeleport = false;
        /// <summary>
        /// Fixed to true. These flags feed button interactability in SetMenuView and
        /// ControlSpecificButtonsInteractable, and the column count in
        /// UpdateToolsPanelGridLayoutGroupSize.
        /// </summary>
        private readonly bool isSupportFileBrowser = true;
        private readonly bool isSupportWebView = true;
        private readonly bool isSupportRemoteDesktop = true;
        /// <summary>
        /// Current pose choice. HandleAvatarStandSitPose branches on this field instead of taking a
        /// parameter, so every caller sets it first. It starts true.
        /// </summary>
        private bool isStanding = true;

        /// <summary>
        /// False whenever the CaptionManager singleton is absent. It is re-evaluated on every read,
        /// so availability changes announced by CaptionAvailableStateUpdateEvent are picked up
        /// without caching.
        /// </summary>
        bool isSupportLiveCaption
        {
            get
            {
                return CaptionManager.instance != null && CaptionManager.instance.IsCaptionAvailable();
            }
        }

        /// <summary>
        /// Stricter than isSupportLiveCaption: it also requires an org room and not being inside a
        /// container. Support drives button visibility and this drives interactability, so the
        /// caption button can be visible yet disabled.
        /// </summary>
        private bool IsAllowLiveCaptionFeature
        {
            get
            {
                if (!isSupportLiveCaption)
                {
                    return false;
                }
                bool isInOrgRoom = NoneVRPlayerUtils.IsInOrgRoom();
                return isInOrgRoom && !NoneVRPlayerUtils.IsInContainer();
            }
        }

        /// <summary>
        /// True while the pointer is over any of the six tools popup items; it feeds
        /// IsIconHovering.
        /// </summary>
        private bool IsToolsPanelItemHovering
        {
            get
            {
                return isToolsPanelFileBrowserButtonHovering || isToolsPanelWebViewButtonHovering ||
                       isToolsPanelRemoteDesktopButtonHovering || isToolsPanelSharedItemsButtonHovering ||
                       isToolsPanelLiveCaptionButtonHovering || isToolsPanelSettingButtonHovering;
            }
        }

        /// <summary>
        /// True while the pointer is over the Stand, Sit or any emoji item of the react popup.
        /// </summary>
        private bool IsReactPanelItemHovering
        {
            get
            {
                return isReactPanelStandButtonHovering || isReactPanelSitButtonHovering ||
                       isReactPanelEmojiButtonHovering;
            }
        }

        /// <summary>
        /// Public summary of pointer-over-UI state. It covers every bar button and toggle plus the
        /// items of both popups, so callers can tell the pointer is on the bar rather than the
        /// scene.
        /// </summary>
        public bool IsIconHovering
        {
            get
            {
                return isSelfProfileButtonHovering || isInRoomUsersButtonHovering ||
                       isPerspectiveSwitchButtonHovering || isMapButtonHovering || isCalendarButtonHovering ||
                       isContentWindowButtonHovering || isTextChatButtonHovering || isMuteButtonHovering ||
                       isQuitButtonHovering || isStandSitButtonHovering || isReactToggleHovering ||
                       isToolsToggleHovering || IsToolsPanelItemHovering || IsReactPanelItemHovering;
            }
        }

        /// <summary>
        /// Queried live from the voice chat manager each time. It is read only to decide whether
        /// the speaking highlight appears when speaking starts.
        /// </summary>
        private bool isMute
        {
            get { return VRMeetingVoiceChatManager.instance.IsLocalPlayerMute(); }
        }

        public bool IsHostLockTeleport
        {
            get { return isHostLockTeleport; }
        }

        /// <summary>
        /// Local positions in view-camera space for panels that are reparented under the camera.
        /// The z component is the distance in front of the camera, so 0.7 places the panel 0.7
        /// units ahead on the view axis.
        /// </summary>
        private readonly Vector3 SPAWN_ROLE_PERMISSION_PANEL_OFFSET_RATIO = new Vector3(0, 0, 0.7f);
        private readonly Vector3 SPAWN_ASSEMBLE_GROUP_PANEL_OFFSET_RATIO = new Vector3(0, 0, 0.7f);
        private readonly Vector3 SPAWN_SKETCHFAB_PANEL_OFFSET_RATIO = new Vector3(0, 0, 0.7f);

        private readonly Vector3 SPAWN_SWITCH_BUILDING_PANEL_OFFSET_RATIO = new Vector3(0, 0, 0.7f);

        /// <summary>
        /// The minimap and public-space panels sit a little farther out than the roles and group
        /// panels, at 0.84 units in front of the camera.
        /// </summary>
        private readonly Vector3 SPAWN_MAP_PANEL_OFFSET = new Vector3(0, 0, 0.84f);
        private readonly Vector3 SPAWN_PUBLIC_SPACE_LIST_PANEL_OFFSET = new Vector3(0, 0, 0.84f);

        private readonly Vector3 SPAWN_PUBLIC_SPACE_SINGLE_DETAIL_PANEL_OFFSET = new Vector3(0, 0, 0.84f);

        private readonly Vector3 SPAWN_PUBLIC_SPACE_SHARE_PANEL_OFFSET = new Vector3(0, 0, 0.84f);
        /// <summary>
        /// The agenda sits much farther away and slightly lower than the other panels: 3 units
        /// ahead, 0.2 below and 0.01 to the right of the camera.
        /// </summary>
        private readonly Vector3 SPAWN_AGENDA_PANEL_OFFSET = new Vector3(0.01f, -0.2f, 3f);
        private readonly Vector3 SPAWN_CALENDAR_PANEL_OFFSET = new Vector3(0, 0, 0.84f);
        private readonly Vector3 SPAWN_DASHBOARD_PANEL_OFFSET = new Vector3(0, 0, 0.84f);
        /// <summary>
        /// The bulletin agenda sits 1.4 units ahead of the camera, between the near panels and the
        /// far agenda.
        /// </summary>
        private readonly Vector3 SPAWN_BULLETIN_AGENDA_OFFSET = new Vector3(0, 0, 1.4f);
        private readonly Vector3 SPAWN_CREATE_SESSION_UI_OFFSET = new Vector3(0, 0, 0.84f);
        /// <summary>
        /// These four are scalar distances, not positions. They are multiplied by Vector3.forward
        /// and handed to a FaceTransformPositioner rather than written to localPosition.
        /// </summary>
        private readonly float SPAWN_SELECT_ORG_UI_OFFSET = 0.7f;
        private readonly float SPAWN_SELECT_CONTAINER_UI_OFFSET = 0.7f;
        private readonly float SPAWN_INVITE_PARTICIPANT_UI_OFFSET = 0.84f;
        private readonly float SPAWN_DYNAMIC_SESSION_INFO_UI_OFFSET = 0.84f;
        private readonly Vector3 SPAWN_AVATAR_WEB_PANEL_OFFSET_RATIO = new Vector3(0, 0, 0.7f);
        private readonly Vector3 SPAWN_PLACED_OBJECTS_PANEL_OFFSET_RATIO = new Vector3(0, 0, 0.7f);
        private readonly Vector3 SPAWN_TEXT_CHAT_PANEL_OFFSET_RATIO = new Vector3(0, 0, 0.84f);
        private readonly Vector3 SPAWN_SETTING_PANEL_UI_OFFSET = new Vector3(0, 0, 0.84f);
        private readonly Vector3 SPAWN_UPLOAD_LOG_PANEL_UI_OFFSET = new Vector3(0, 0, 0.84f);
        private readonly Vector3 SPAWN_LIVE_CAPTION_SELECT_LANGUAGE_OFFSET = new Vector3(0, 0, 0.7f);
        /// <summary>
        /// Passed to the whiteboard controller's SetAttachParent together with the camera
        /// transform, so the whiteboard does the attaching itself: 0.2 up and 2.35 ahead.
        /// </summary>
        private readonly Vector3 SPAWN_WHITEBOARD_WINDOW_OFFSET = new Vector3(0, 0.2f, 2.35f);

        public ViewerInRoomControlBarController()
        {
        }

        /// <summary>
        /// Passed to OnInRoomButtonsClick by the bar's click handlers. That method does not read
        /// the value, so every member leads to the same tutorial-dismiss step.
        /// </summary>
        enum InRoomButtonEnum
        {
            SelfProfile,
            Perspective,
            Map,
            Calendar,
            RolesAndPermission,
            TextChat,
            Mic,
            React,
            Tools,
            Leave
        }

        #region MenuController implements

        /// <summary>
        /// Left empty: the bar keeps no model object and reads its state from the managers and the
        /// view when needed.
        /// </summary>
        protected override void CreateMenuModel()
        {
        }

        /// <summary>
        /// The view parameter is not read; all setup goes through controlBarView. Order matters a
        /// little: child-controller callbacks are wired before the popups are closed, so the tools
        /// popup's visibility callback can already record a close time.
        /// </summary>
        protected override void SetMenuView(MenuView view)
        {
            // Quit is made non-interactable for the owner of a personal office, as IsRoomOwner
            // defines ownership.
            bool isRoomOwner = IsRoomOwner();
            bool isInSelfContainer = NoneVRPlayerUtils.IsInSelfContainer();

            // Routes emoji clicks and the react popup's visibility changes back into this class;
            // without a controller the emoji hover flag simply stays false.
            if (reactEmojiController != null)
            {
                reactEmojiController.emojiClickCallback = OnReactEmojiButtonClick;
                reactEmojiController.emojiPointerDownUpCallback = OnReactEmojiButtonPointerDownUp;
                reactEmojiController.panelVisibleCallback = OnReactPanelVisibleCallback;
            }

            if (toolsPanelController != null)
            {
                toolsPanelController.panelVisibleCallback = OnToolsPanelVisibleCallback;
            }

            // All hover labels start hidden; the HoverEnter handlers show them and the HoverExit
            // handlers hide them again.
            controlBarView.SetSelfProfileButtonTextVisible(false);

            controlBarView.SetInRoomUsersButtonTextVisible(false);

            controlBarView.SetPerspectiveSwitchButtonTextVisible(false);

            controlBarView.SetMapButtonVisible(true);

            controlBarView.SetCalendarButtonTextVisible(false);

            controlBarView.SetContentWindowButtonTextVisible(false);

            // The text chat button exists only where AddressBookUtils reports business community
            // support.
            controlBarView.SetTextChatButtonVisible(AddressBookUtils.IsSupportBusinessCommunity);
            controlBarView.SetTextChatButtonTextVisible(false);
            controlBarView.SetMuteButtonTextVisible(false);

            // These states match the enabling branch of ControlSpecificButtonsInteractable, so
            // disabling the bar and enabling it again returns to this same starting layout.
            controlBarView.SetFileBrowserButtonInteractable(isSupportFileBrowser);
            controlBarView.SetWebViewButtonInteractable(isSupportWebView);
            controlBarView.SetSharedItemsButtonInteractable(true);
            controlBarView.SetLiveCaptionButtonInteractable(IsAllowLiveCaptionFeature);

            // Visibility follows raw caption support, while interactability (set just above) also
            // needs an org room outside a container.
            controlBarView.SetLiveCaptionButtonVisible(isSupportLiveCaption);

            // On the headset UI platform the shared-items and remote-desktop buttons are shown
            // explicitly; other platforms keep whatever visibility the view starts with.
            if (VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.Headset)
            {
                controlBarView.SetSharedItemsButtonVisible(true);
                controlBarView.SetRemoteDesktopButtonVisible(true);
            }

            // Must run after the support flags are settled, because the column count is derived
            // from them.
            UpdateToolsPanelGridLayoutGroupSize();

            // Both popups start closed. Their toggles are reset without notification, so the reset
            // does not raise the toggle's change handler and start the open/close logic.
            controlBarView.SetReactPanelVisible(false);
            controlBarView.SetReactToggleValueWithoutNotify(false);

            // Goes through SetToolsPanelVisible rather than the view directly, so the tools item
            // hover flags and the caption highlight are reset too.
            SetToolsPanelVisible(false);
            controlBarView.SetToolsToggleValueWithoutNotify(false);

            controlBarView.SetButtonUnmute();

            controlBarView.SetQuitButtonTextVisible(false);
            controlBarView.SetQuitButtonVisible(true);
            controlBarView.SetQuitButtonInteractable(!isRoomOwner);

            UpdateSelfProfileTexture();

            UpdateInRoomUsersInfo();

            // Passes !isStanding. While standing (true) this calls UpdateStandSitIcon(false),
            // which disables Stand and enables Sit, so only the pose not currently held can be
            // chosen.
            UpdateStandSitIcon(!isStanding);

            UpdateTranscribeIconVisible();

            UpdateTextChatStatusIconVisible();
            // The dialog is instantiated early and hidden. If the prefab is missing the error is
            // logged, and OnTextChatButtonClick later falls back to opening the address book
            // directly.
            tutorialDialog = GenertateTutorialDialog();
            if (tutorialDialog != null)
            {
                tutorialDialog.SetUiVisible(false);
            }
            else
            {
                Debug.LogError("[ViewerInRoomControlBarController::SetMenuView] Can't find target tutorial dialog controller.");
            }
        }
        #endregion

        #region Unity's events

        /// <summary>
        /// Texts are re-localized before subscribing, so a language change made while disabled is
        /// reflected. Every StartListening here has a matching StopListening in OnDisable; a new
        /// handler must be added to both lists, or it will be subscribed twice or left dangling.
        /// </summary>
        private void OnEnable()
        {
            OnLanguageChange();
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
            EventBus.StartListeningEvent<PlayerJoinedRoomEvent>(OnPlayerJoinedRoom);
            EventBus.StartListeningEvent<PlayerReJoinedRoomEvent>(OnPlayerReJoinedRoom);
            EventBus.StartListeningEvent<PDSPanelOpenedEvent>(OnPDSPanelOpenedEvent);
            EventBus.StartListeningEvent<PDSPanelClosedEvent>(OnPDSPanelClosedEvent);
            EventBus.StartListeningEvent<UserProfilePanelOpenEvent>(OnUserProfilePanelOpenEvent);
            EventBus.StartListeningEvent<UserProfilePanelCloseEvent>(OnUserProfilePanelCloseEvent);
            EventBus.StartListeningEvent<AIChatPanelOpenEvent>(OnAIChatPanelOpenEvent);
            EventBus.StartListeningEvent<AIChatPanelCloseEvent>(OnAIChatPanelCloseEvent);
            EventBus.StartListeningEvent<RolesAndPermissionPanelOpenedEvent>(OnRolesAndPermissionPanelOpenedEvent);
            EventBus.StartListeningEvent<RolesAndPermissionPanelClosedEvent>(OnRolesAndPermissionPanelClosedEvent);
            EventBus.StartListeningEvent<AssembleGroupPanelOpenedEvent>(OnAssembleGroupPanelOpenedEvent);
            EventBus.StartListeningEvent<AssembleGroupPanelClosedEvent>(OnAssembleGroupPanelClosedEvent);
            EventBus.StartListeningEvent<SketchfabPanelOpenedEvent>(OnSketchfabPanelOpenedEvent);
            EventBus.StartListeningEvent<SketchfabPanelClosedEvent>(OnSketchfabPanelClosedEvent);
            EventBus.StartListeningEvent<SwitchBuildingPanelOpenEvent>(OnSwitchBuildingPanelOpenEvent);
            EventBus.StartListeningEvent<SwitchBuildingPanelCloseEvent>(OnSwitchBuildingPanelCloseEvent);
            EventBus.StartListeningEvent<ActivateAvatarChangedEvent>(OnActivateAvatarChanged);
            EventBus.StartListeningEvent<MinimapPanelVisibleEvent>(OnMinimapPanelVisibleEvent);
            EventBus.StartListeningEvent<VfbPublicSpaceListUiVisibleEvent>(OnVfbPublicSpaceListUiVisibleEvent);
            EventBus.StartListeningEvent<VfbPublicSpaceSingleDetailUiVisibleEvent>(OnVfbPublicSpaceSingleDetailUiVisibleEvent);
            EventBus.StartListeningEvent<VfbSharePublicSpaceUiVisibleEvent>(OnVfbSharePublicSpaceUiVisibleEvent);
            EventBus.StartListeningEvent<AgendaOpenedEvent>(OnAgendaOpenedEvent);
            EventBus.StartListeningEvent<AgendaClosedEvent>(OnAgendaClosedEvent);
            EventBus.StartListeningEvent<VfbDashboardUiVisibleEvent>(OnVfbDashboardUiVisibleEvent);
            EventBus.StartListeningEvent<VfbCalendarVisibleEvent>(OnVfbCalendarVisibleEvent);
            EventBus.StartListeningEvent<VfbBulletinAgendaUiVisibleEvent>(OnVfbBulletinAgendaUiVisibleEvent);
            EventBus.StartListeningEvent<VfbCreateSessionUiOpenedEvent>(OnVfbCreateSessionUiOpenedEvent);
            EventBus.StartListeningEvent<VfbCreateSessionUiClosedEvent>(OnVfbCreateSessionUiClosedEvent);
            EventBus.StartListeningEvent<VfbSelectContainerUiVisibleEvent>(OnVfbSelectContainerUiVisibleEvent);
            EventBus.StartListeningEvent<VfbSelectOrgUiVisibleEvent>(OnVfbSelectOrgUiVisibleEvent);
            EventBus.StartListeningEvent<VfbInviteParticipantUiVisibleEvent>(OnVfbInviteParticipantUiVisibleEvent);
            EventBus.StartListeningEvent<VfbDynamicSessionInfoUiVisibleEvent>(OnVfbDynamicSessionInfoUiVisibleEvent);
            EventBus.StartListeningEvent<PDSSettingsPanelVisibleEvent>(OnPDSSettingsPanelVisibleEvent);
            EventBus.StartListeningEvent<UploadLogMenuVisibleEvent>(OnUploadLogMenuVisibleEvent);
            EventBus.StartListeningEvent<LiveCaptionSelectLanguageOpenedEvent>(OnLiveCaptionSelectLanguageOpenedEvent);
            EventBus.StartListeningEvent<LiveCaptionSelectLanguageClosedEvent>(OnLiveCaptionSelectLanguageClosedEvent);
            EventBus.StartListeningEvent<OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoom);
            EventBus.StartListeningEvent<OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);
            EventBus.StartListeningEvent<VoiceChatLocalPlayerStartedSpeakingEvent>(OnVoiceChatLocalPlayerStartedSpeakingEvent);
            EventBus.StartListeningEvent<VoiceChatLocalPlayerStoppedSpeakingEvent>(OnVoiceChatLocalPlayerStoppedSpeakingEvent);
            EventBus.StartListeningEvent<VRMeeting.Events.HostControl.HostControlBeRequestedToLockTeleportEvent>(OnHostControlBeRequestedToLockTeleportEvent);
            EventBus.StartListeningEvent<ViewerModeHandleLockToSeatEvent>(OnViewerModeHandleLockToSeatEvent);
            EventBus.StartListeningEvent<VRMeeting.Events.HostControl.HostControlBeRequestedToLockEmojiEvent>(OnHostControlBeRequestedToLockEmojiEvent);
            EventBus.StartListeningEvent<VfbHandleGuestToContainerEvent>(OnVfbHandleGuestToContainerEvent);
            EventBus.StartListeningEvent<LiveCaptionUiOpenedEvent>(OnLiveCaptionUiOpenedEvent);
            EventBus.StartListeningEvent<LiveCaptionUiClosedEvent>(OnLiveCaptionUiClosedEvent);
            EventBus.StartListeningEvent<AvatarWebPanelOpenEvent>(OnAvatarWebPanelOpenEvent);
            EventBus.StartListeningEvent<AvatarWebPanelCloseEvent>(OnAvatarWebPanelCloseEvent);
            EventBus.StartListeningEvent<PlacedObjectsListPanelCreatedEvent>(OnPlacedObjectsListPanelCreatedEvent);
            EventBus.StartListeningEvent<PlacedObjectsListPanelDestroyedEvent>(OnPlacedObjectsListPanelDestroyedEvent);
            EventBus.StartListeningEvent<CaptionMeetingStateUpdateEvent>(OnCaptionMeetingStateUpdateEvent);
            EventBus.StartListeningEvent<CaptionAvailableStateUpdateEvent>(OnCaptionAvailableStateUpdateEvent);
            EventBus.StartListeningEvent<FriendGraphAddressBookOpened>(OnFriendGraphAddressBookOpened);
            EventBus.StartListeningEvent<FriendGraphAddressBookClosed>(OnFriendGraphAddressBookClosed);
            EventBus.StartListeningEvent<WhiteboardEditModeEnableEvent>(OnWhiteboardEditModeEnableEvent);
            EventBus.StartListeningEvent<InformViewerOpenSavedContentsPanelEvent>(OnInformViewerOpenSavedContentsPanelEvent);
            EventBus.StartListeningEvent<InformViewerCloseSavedContentsPanelEvent>(OnInformViewerCloseSavedContentsPanelEvent);
        }

        /// <summary>
        /// Stored panel references are not cleared here. Because Unity's == treats destroyed
        /// objects as null, IsAnyPanelVisible still skips panels that were destroyed while this
        /// component was disabled.
        /// </summary>
        private void OnDisable()
        {
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
            EventBus.StopListeningEvent<PlayerJoinedRoomEvent>(OnPlayerJoinedRoom);
            EventBus.StopListeningEvent<PlayerReJoinedRoomEvent>(OnPlayerReJoinedRoom);
            EventBus.StopListeningEvent<PDSPanelOpenedEvent>(OnPDSPanelOpenedEvent);
            EventBus.StopListeningEvent<PDSPanelClosedEvent>(OnPDSPanelClosedEvent);
            EventBus.StopListeningEvent<UserProfilePanelOpenEvent>(OnUserProfilePanelOpenEvent);
            EventBus.StopListeningEvent<UserProfilePanelCloseEvent>(OnUserProfilePanelCloseEvent);
            EventBus.StopListeningEvent<AIChatPanelOpenEvent>(OnAIChatPanelOpenEvent);
            EventBus.StopListeningEvent<AIChatPanelCloseEvent>(OnAIChatPanelCloseEvent);
            EventBus.StopListeningEvent<RolesAndPermissionPanelOpenedEvent>(OnRolesAndPermissionPanelOpenedEvent);
            EventBus.StopListeningEvent<RolesAndPermissionPanelClosedEvent>(OnRolesAndPermissionPanelClosedEvent);
            EventBus.StopListeningEvent<AssembleGroupPanelOpenedEvent>(OnAssembleGroupPanelOpenedEvent);
            EventBus.StopListeningEvent<AssembleGroupPanelClosedEvent>(OnAssembleGroupPanelClosedEvent);
            EventBus.StopListeningEvent<SketchfabPanelOpenedEvent>(OnSketchfabPanelOpenedEvent);
            EventBus.StopListeningEvent<SketchfabPanelClosedEvent>(OnSketchfabPanelClosedEvent);
            EventBus.StopListeningEvent<SwitchBuildingPanelOpenEvent>(OnSwitchBuildingPanelOpenEvent);
            EventBus.StopListeningEvent<SwitchBuildingPanelCloseEvent>(OnSwitchBuildingPanelCloseEvent);
            EventBus.StopListeningEvent<ActivateAvatarChangedEvent>(OnActivateAvatarChanged);
            EventBus.StopListeningEvent<MinimapPanelVisibleEvent>(OnMinimapPanelVisibleEvent);
            EventBus.StopListeningEvent<VfbPublicSpaceListUiVisibleEvent>(OnVfbPublicSpaceListUiVisibleEvent);
            EventBus.StopListeningEvent<VfbPublicSpaceSingleDetailUiVisibleEvent>(OnVfbPublicSpaceSingleDetailUiVisibleEvent);
            EventBus.StopListeningEvent<VfbSharePublicSpaceUiVisibleEvent>(OnVfbSharePublicSpaceUiVisibleEvent);
            EventBus.StopListeningEvent<AgendaOpenedEvent>(OnAgendaOpenedEvent);
            EventBus.StopListeningEvent<AgendaClosedEvent>(OnAgendaClosedEvent);
            EventBus.StopListeningEvent<VfbDashboardUiVisibleEvent>(OnVfbDashboardUiVisibleEvent);
            EventBus.StopListeningEvent<VfbCalendarVisibleEvent>(OnVfbCalendarVisibleEvent);
            EventBus.StopListeningEvent<VfbBulletinAgendaUiVisibleEvent>(OnVfbBulletinAgendaUiVisibleEvent);
            EventBus.StopListeningEvent<VfbCreateSessionUiOpenedEvent>(OnVfbCreateSessionUiOpenedEvent);
            EventBus.StopListeningEvent<VfbCreateSessionUiClosedEvent>(OnVfbCreateSessionUiClosedEvent);
            EventBus.StopListeningEvent<VfbSelectContainerUiVisibleEvent>(OnVfbSelectContainerUiVisibleEvent);
            EventBus.StopListeningEvent<VfbSelectOrgUiVisibleEvent>(OnVfbSelectOrgUiVisibleEvent);
            EventBus.StopListeningEvent<VfbInviteParticipantUiVisibleEvent>(OnVfbInviteParticipantUiVisibleEvent);
            EventBus.StopListeningEvent<VfbDynamicSessionInfoUiVisibleEvent>(OnVfbDynamicSessionInfoUiVisibleEvent);
            EventBus.StopListeningEvent<PDSSettingsPanelVisibleEvent>(OnPDSSettingsPanelVisibleEvent);
            EventBus.StopListeningEvent<UploadLogMenuVisibleEvent>(OnUploadLogMenuVisibleEvent);
            EventBus.StopListeningEvent<LiveCaptionSelectLanguageOpenedEvent>(OnLiveCaptionSelectLanguageOpenedEvent);
            EventBus.StopListeningEvent<LiveCaptionSelectLanguageClosedEvent>(OnLiveCaptionSelectLanguageClosedEvent);
            EventBus.StopListeningEvent<OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoom);
            EventBus.StopListeningEvent<OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);
            EventBus.StopListeningEvent<VoiceChatLocalPlayerStartedSpeakingEvent>(OnVoiceChatLocalPlayerStartedSpeakingEvent);
            EventBus.StopListeningEvent<VoiceChatLocalPlayerStoppedSpeakingEvent>(OnVoiceChatLocalPlayerStoppedSpeakingEvent);
            EventBus.StopListeningEvent<VRMeeting.Events.HostControl.HostControlBeRequestedToLockTeleportEvent>(OnHostControlBeRequestedToLockTeleportEvent);
            EventBus.StopListeningEvent<ViewerModeHandleLockToSeatEvent>(OnViewerModeHandleLockToSeatEvent);
            EventBus.StopListeningEvent<VRMeeting.Events.HostControl.HostControlBeRequestedToLockEmojiEvent>(OnHostControlBeRequestedToLockEmojiEvent);
            EventBus.StopListeningEvent<VfbHandleGuestToContainerEvent>(OnVfbHandleGuestToContainerEvent);
            EventBus.StopListeningEvent<LiveCaptionUiOpenedEvent>(OnLiveCaptionUiOpenedEvent);
            EventBus.StopListeningEvent<LiveCaptionUiClosedEvent>(OnLiveCaptionUiClosedEvent);
            EventBus.StopListeningEvent<AvatarWebPanelOpenEvent>(OnAvatarWebPanelOpenEvent);
            EventBus.StopListeningEvent<AvatarWebPanelCloseEvent>(OnAvatarWebPanelCloseEvent);
            EventBus.StopListeningEvent<PlacedObjectsListPanelCreatedEvent>(OnPlacedObjectsListPanelCreatedEvent);
            EventBus.StopListeningEvent<PlacedObjectsListPanelDestroyedEvent>(OnPlacedObjectsListPanelDestroyedEvent);
            EventBus.StopListeningEvent<CaptionMeetingStateUpdateEvent>(OnCaptionMeetingStateUpdateEvent);
            EventBus.StopListeningEvent<CaptionAvailableStateUpdateEvent>(OnCaptionAvailableStateUpdateEvent);
            EventBus.StopListeningEvent<FriendGraphAddressBookOpened>(OnFriendGraphAddressBookOpened);
            EventBus.StopListeningEvent<FriendGraphAddressBookClosed>(OnFriendGraphAddressBookClosed);
            EventBus.StopListeningEvent<WhiteboardEditModeEnableEvent>(OnWhiteboardEditModeEnableEvent);
            EventBus.StopListeningEvent<InformViewerOpenSavedContentsPanelEvent>(OnInformViewerOpenSavedContentsPanelEvent);
            EventBus.StopListeningEvent<InformViewerCloseSavedContentsPanelEvent>(OnInformViewerCloseSavedContentsPanelEvent);
        }
        #endregion

        #region Own public methods
        /// <summary>
        /// Changes the root's active state only when it differs, through SetGameObjectActive; an
        /// unassigned root is ignored.
        /// </summary>
        public void SetUiVisible(bool value)
        {
            SetGameObjectActive(uiRoot, value);
        }

        /// <summary>
        /// Uses activeSelf, so a root whose parent is inactive still counts as visible here.
        /// </summary>
        private bool IsUiVisible()
        {
            if (uiRoot != null)
            {
                return uiRoot.activeSelf;
            }
            return false;
        }

        /// <summary>
        /// Panels already attached keep their current parent; only panels opened after this call
        /// use the new camera.
        /// </summary>
        public void SetViewCamera(Camera cam)
        {
            Debug.Log("[ViewerInRoomControlBarController::SetViewCamera]");
            viewCamera = cam;
        }

        /// <summary>
        /// Fetches the camera lazily through getViewCameraCallback. It returns false if the
        /// callback is unset or does not supply a camera. Every open handler then aborts without
        /// storing its panel, so that panel is neither positioned nor counted by IsAnyPanelVisible.
        /// </summary>
        private bool IsViewCameraAvailable()
        {
            if (viewCamera == null)
            {
                getViewCameraCallback?.Invoke();
            }
            if (viewCamera != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Mute, quit, remote desktop and content window are not touched here. When enabling, the
        /// support-dependent buttons take their state from the flags and from
        /// IsAllowLiveCaptionFeature as evaluated at call time, not from whatever state they had
        /// before disabling.
        /// </summary>
        public void ControlSpecificButtonsInteractable(bool isInteractable)
        {
            if (!isInteractable)
            {
                SetSelfProfileButtonInteractable(false);
                SetInRoomUsersButtonInteractable(false);
                SetPerspectiveSwitchButtonInteractable(false);
                SetMapButtonInteractable(false);
                SetCalendarButtonInteractable(false);
                SetTextChatButtonInteractable(false);
                SetReactToggleInteractable(false);
                SetToolsToggleInteractable(false);

                SetFileBrowserButtonInteractable(false);
                SetWebViewButtonInteractable(false);
                SetSharedItemButtonInteractable(false);
                SetLiveCaptionButtonInteractable(false);
            }
            else
            {
                SetSelfProfileButtonInteractable(true);
                SetInRoomUsersButtonInteractable(true);
                SetPerspectiveSwitchButtonInteractable(true);
                SetMapButtonInteractable(true);
                SetCalendarButtonInteractable(true);
                SetTextChatButtonInteractable(true);
                SetReactToggleInteractable(true);
                SetToolsToggleInteractable(true);

                SetFileBrowserButtonInteractable(isSupportFileBrowser);
                SetWebViewButtonInteractable(isSupportWebView);
                SetSharedItemButtonInteractable(true);
                SetLiveCaptionButtonInteractable(IsAllowLiveCaptionFeature);
            }
        }

        /// <summary>
        /// Closes both popups before hiding the icons, so they are not left open when ShowIcon
        /// brings the bar back. The tools popup goes through SetToolsPanelVisible to reset its
        /// hover flags; the react popup's Stand/Sit hover flags are left as they are.
        /// </summary>
        public void HideIcon()
        {
            if (controlBarView != null)
            {
                SetToolsPanelVisible(false);
                controlBarView.SetReactPanelVisible(false);
                controlBarView.HideIcon();
            }

            if (tutorialDialog != null)
            {
                tutorialDialog.SetUiVisible(false);
            }
        }

        /// <summary>
        /// Restores only the icons; popups closed by HideIcon stay closed.
        /// </summary>
        public void ShowIcon()
        {
            if (controlBarView != null)
            {
                controlBarView.ShowIcon();
            }
        }

        /// <summary>
        /// ORs activeSelf across every panel reference tracked by the open/close handlers. A panel
        /// counts only when its open event arrived while a camera was available and no close event
        /// has followed.
        /// </summary>
        public bool IsAnyPanelVisible()
        {
            return (
            (fileBrowserPanel != null && fileBrowserPanel.gameObject.activeSelf) ||
            (hostControlPanel != null && hostControlPanel.gameObject.activeSelf) ||
            (aiChatObject != null && aiChatObject.activeSelf) ||
            (rolePermissionObject != null && rolePermissionObject.activeSelf) ||
            (assembleGroupObject != null && assembleGroupObject.activeSelf) ||
            (sketchfabPanelObject != null && sketchfabPanelObject.activeSelf) ||
            (switchBuildingObject != null && switchBuildingObject.activeSelf) ||
            (selfProfilePanel != null && selfProfilePanel.gameObject.activeSelf) ||
            (mapPanelObject != null && mapPanelObject.gameObject.activeSelf) ||
            (publicSpaceListPanelObject != null && publicSpaceListPanelObject.gameObject.activeSelf) ||
            (publicSpaceSingleDetailPanelObject != null && publicSpaceSingleDetailPanelObject.gameObject.activeSelf) ||
            (publicSpaceSharePanelObject != null && publicSpaceSharePanelObject.gameObject.activeSelf) ||
            (dashboardObject != null && dashboardObject.activeSelf) ||
            (calendarObject != null && calendarObject.activeSelf) ||
            (createSessionObject != null && createSessionObject.activeSelf) ||
            (selectOrgObject != null && selectOrgObject.activeSelf) ||
            (selectContainerObject != null && selectContainerObject.activeSelf) ||
            (inviteParticipantObject != null && inviteParticipantObject.activeSelf) ||
            (dynamicSessionInfoObject != null && dynamicSessionInfoObject.activeSelf) ||
            (avatarWebObject != null && avatarWebObject.activeSelf) ||
            (placedObjectsPanel != null && placedObjectsPanel.activeSelf) ||
            (textChatPanel != null && textChatPanel.activeSelf) ||
            (bulletinAgendaObject != null && bulletinAgendaObject.activeSelf) ||
            (settingPanelObject != null && settingPanelObject.activeSelf) ||
            (uploadLogPanelObject != null && uploadLogPanelObject.activeSelf) ||
            (liveCaptionSelectLanguageObject != null && liveCaptionSelectLanguageObject.activeSelf) ||
            (whiteboardObject != null && whiteboardObject.activeSelf) ||
            (savedContentsUiController != null && savedContentsUiController.gameObject.activeSelf)
            );
        }

        /// <summary>
        /// True only when the current room is a personal office whose creator account is the
        /// signed-in account. It returns false when either manager or the current room data is
        /// missing.
        /// </summary>
        private bool IsRoomOwner()
        {
            if (VRMeetingDataManager.instance == null || CommonComponent.SocialManager.instance == null || VRMeetingDataManager.instance.SessionData.CurrentFileRoomData == null)
            {
                return false;
            }
            string creatorAccountId = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator;
            bool isPersonalOffice = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice;
            bool isRoomOwner = isPersonalOffice && CommonComponent.SocialManager.instance.IsSignInAccount(creatorAccountId);
            return isRoomOwner;
        }

        /// <summary>
        /// The caller decides what the flag means. true shows the unmute sprite and hides the
        /// speaking highlight; false shows the mute sprite and shows the highlight only if
        /// isSelfSpeaking is currently set.
        /// </summary>
        public void UpdateMuteIcon(bool value)
        {
            if (value)
            {
                controlBarView.SetButtonUnmute();
                controlBarView.SetSelfSpeakingBackgroundVisible(false);
            }
            else
            {
                controlBarView.SetButtonMute();
                controlBarView.SetSelfSpeakingBackgroundVisible(isSelfSpeaking);
            }
        }

        public void SetMuteButtonInteractable(bool value)
        {
            if (controlBarView != null)
            {
                controlBarView.SetMuteButtonInteractable(value);
            }
        }
        #endregion

        #region In-room buttons
        /// <summary>
        /// First step shared by the bar's own click handlers: a visible tutorial dialog is hidden.
        /// The tools popup items do not call it, so they leave the dialog as it is.
        /// </summary>
        private void OnInRoomButtonsClick(InRoomButtonEnum btnEnum)
        {
            if (tutorialDialog != null && tutorialDialog.IsUiVisible)
            {
                tutorialDialog.SetUiVisible(false);
            }
        }

        /// <summary>
        /// This class only requests the toggle. It learns the result through
        /// UserProfilePanelOpenEvent and UserProfilePanelCloseEvent, which attach the panel to the
        /// camera.
        /// </summary>
        public void OnSelfProfileButtonClick()
        {
            Debug.Log("[ViewerInRoomControlBarController::OnSelfProfileButtonClick]");
            OnInRoomButtonsClick(InRoomButtonEnum.SelfProfile);
            EventBus.TriggerEvent(new OpenOrCloseUserProfilePanelEvent());
        }

        public void OnSelfProfileButtonHoverEnter()
        {
            isSelfProfileButtonHovering = true;
            controlBarView.SetSelfProfileButtonTextVisible(true);
        }

        public void OnSelfProfileButtonHoverExit()
        {
            isSelfProfileButtonHovering = false;
            controlBarView.SetSelfProfileButtonTextVisible(false);
        }

        public void SetSelfProfileButtonInteractable(bool value)
        {
            if (controlBarView == null)
            {
                return;
            }
            controlBarView.SetSelfProfileButtonInteractable(value);
        }

        /// <summary>
        /// Invoked before the roles-and-permission open event is raised, so the host can react
        /// first.
        /// </summary>
        public Action inRoomUsersButtonCallback;

        public void OnInRoomUsersButtonClick()
        {
            Debug.Log("[ViewerInRoomControlBarController::OnInRoomUsersButtonClick]");
            // The users-count button opens the roles and permission panel and passes the matching
            // enum member.
            OnInRoomButtonsClick(InRoomButtonEnum.RolesAndPermission);
            inRoomUsersButtonCallback?.Invoke();
            EventBus.TriggerEvent(new OpenRolesAndPermissionPanelEvent());
        }

        public void OnInRoomUsersButtonHoverEnter()
        {
            isInRoomUsersButtonHovering = true;
            controlBarView.SetInRoomUsersButtonTextVisible(true);
        }

        public void OnInRoomUsersButtonHoverExit()
        {
            isInRoomUsersButtonHovering = false;
            controlBarView.SetInRoomUsersButtonTextVisible(false);
        }

        public void SetInRoomUsersButtonInteractable(bool value)
        {
            if (controlBarView == null)
            {
                return;
            }
            controlBarView.SetInRoomUsersButtonInteractable(value);
        }

        public Action perspectiveSwitchButtonCallback;

        /// <summary>
        /// Perspective switching is entirely up to the host callback; no event is raised here.
        /// </summary>
        public void OnPerspectiveSwitchButtonClick()
        {
            Debug.Log("[ViewerInRoomControlBarController::OnPerspectiveSwitchButtonClick]");
            OnInRoomButtonsClick(InRoomButtonEnum.Perspective);
            perspectiveSwitchButtonCallback?.Invoke();
        }

        /// <summary>
        /// The hover label is shown only for an interactable button. Exit always clears, so a
        /// button disabled mid-hover still ends up with its label hidden.
        /// </summary>
        public void OnPerspectiveSwitchButtonHoverEnter()
        {
            if (!controlBarView.IsPerspectiveSwitchButtonInteractable())
            {
                // does not allow hover if is not interactable
                return;
            }
            isPerspectiveSwitchButtonHovering = true;
            controlBarView.SetPerspectiveSwitchButtonTextVisible(true);
        }

        public void OnPerspectiveSwitchButtonHoverExit()
        {
            isPerspectiveSwitchButtonHovering = false;
            controlBarView.SetPerspectiveSwitchButtonTextVisible(false);
        }

        /// <summary>
        /// The host calls this with the current camera mode so the button shows the matching
        /// sprite.
        /// </summary>
        public void SetPerspectiveSwitchButtonMode(bool isFirstPerson)
        {
            if (controlBarView == null)
            {
                return;
            }
            controlBarView.SetPerspectiveSwitchButtonMode(isFirstPerson);
        }

        public void SetPerspectiveSwitchButtonInteractable(bool value)
        {
            if (controlBarView == null)
            {
                return;
            }
            controlBarView.SetPerspectiveSwitchButtonInteractable(value);
        }

        /// <summary>
        /// Toggles on mapPanelObject: a tracked live minimap is closed, otherwise one is opened.
        /// The reference is set only by a visible MinimapPanelVisibleEvent handled while a camera
        /// was available.
        /// </summary>
        public void OnMapButtonClick()
        {
            Debug.Log("[ViewerInRoomControlBarController::OnMapButtonClick]");
            OnInRoomButtonsClick(InRoomButtonEnum.Map);

            if (mapPanelObject == null)
            {
                EventBus.TriggerEvent(new OpenMinimapEvent(false));
            }
            else
            {
                EventBus.TriggerEvent(new CloseMinimapEvent());
            }
        }

        /// <summary>
        /// The map button has no hover label; only the flag for IsIconHovering changes.
        /// </summary>
        public void OnMapButtonHoverEnter()
        {
            isMapButtonHovering = true;
        }

        public void OnMapButtonHoverExit()
        {
            isMapButtonHovering = false;
        }

        public void SetMapButtonInteractable(bool value)
        {
            if (controlBarView == null)
            {
                return;
            }
            controlBarView.SetMapButtonInteractable(value);
        }

        public void SetMapButtonVisible(bool value)
        {
            if (controlBarView == null)
            {
                return;
            }
            controlBarView.SetMapButtonVisible(value);
        }


        public Action calendarButtonCallback;

        /// <summary>
        /// Always raises ShowOrHideAgendaEvent(true). The agenda that opens is then reparented by
        /// OnAgendaOpenedEvent.
        /// </summary>
        public void OnCalendarButtonClick()
        {
            Debug.Log("[ViewerInRoomControlBarController::OnCalendarButtonClick]");
            OnInRoomButtonsClick(InRoomButtonEnum.Calendar);
            EventBus.TriggerEvent(new ShowOrHideAgendaEvent(true));
        }

        public void OnCalendarButtonHoverEnter()
        {
            isCalendarButtonHovering = true;
            controlBarView.SetCalendarButtonTextVisible(true);
        }

        public void OnCalendarButtonHoverExit()
        {
            isCalendarButtonHovering = false;
            controlBarView.SetCalendarButtonTextVisible(false);
        }

        public void SetCalendarButtonInteractable(bool value)
        {
            if (controlBarView == null)
            {
                return;
            }
            controlBarView.SetCalendarButtonInteractable(value);
        }

        public Action contentWindowButtonCallback;
        /// <summary>
        /// Unlike the other bar buttons this does not call OnInRoomButtonsClick, so a visible
        /// tutorial dialog stays up.
        /// </summary>
        public void OnContentWindowButtonClick()
        {
            Debug.Log("[ViewerInRoomControlBarController::OnContentWindowButtonClick]");
            contentWindowButtonCallback?.Invoke();
        }

        public void OnContentWindowButtonHoverEnter()
        {
            isContentWindowButtonHovering = true;
            controlBarView.SetContentWindowButtonTextVisible(true);
        }

        public void OnContentWindowButtonHoverExit()
        {
            isContentWindowButtonHovering = false;
            controlBarView.SetContentWindowButtonTextVisible(false);
        }


        public Action textChatButtonCallback;

        /// <summary>
        /// Parent the tutorial dialog is moved under when it is shown for text chat, placing it at
        /// the text chat button.
        /// </summary>
        [SerializeField]
        private Transform textChatTutorialSpawnRoot;

        [SerializeField]
        private GameObject tutorialDialogPrefab;
        /// <summary>
        /// Created in SetMenuView or lazily on the first text chat click. It is shared, and hidden
        /// by every bar click and by HideIcon.
        /// </summary>
        private VRMeeting.NoneVR.Tutorial.ViewerVfbTutorialPanelGeneralController tutorialDialog;

        [SerializeField]
        private GameObject addressBookPanelPrefab;
        /// <summary>
        /// Created from the prefab on first use and reused afterwards by reactivating it.
        /// </summary>
        private GameObject addressBookPanel;

        /// <summary>
        /// Once the tutorial-passed setting is stored, a click opens the address book directly.
        /// Otherwise the first click shows the tutorial under the text chat button and stores the
        /// flag at once. The address book then opens only from the dialog's confirm/cancel
        /// callback.
        /// </summary>
        public void OnTextChatButtonClick()
        {
            Debug.Log("[ViewerInRoomControlBarController::OnTextChatButtonClick]");
            // Runs first and hides a visible dialog, so the visibility check below sees a hidden
            // dialog and configures it afresh.
            OnInRoomButtonsClick(InRoomButtonEnum.TextChat);
            textChatButtonCallback?.Invoke();

            if (PDSSettingsUtils.GetVFBTextChatTutorialPassed())
            {
                CreateOrReOpenAddressBookPanel();
                return;
            }

            if (tutorialDialog == null)
            {
                tutorialDialog = GenertateTutorialDialog();
            }
            if (tutorialDialog != null)
            {
                if (!tutorialDialog.IsUiVisible)
                {
                    tutorialDialog.SetParentTransform(textChatTutorialSpawnRoot);
                    tutorialDialog.SetContentTitle(LanguageManager.Instance.GetTextValue("STRING_Viewer_Tutorial_Title_TextChat"));
                    tutorialDialog.SetContentMessage(LanguageManager.Instance.GetTextValue("STRING_Viewer_Tutorial_Message_TextChat"));
                    tutorialDialog.SetConfirmButtonText("STRING_MessageMenu_Btn_OK");
                    tutorialDialog.SetPanelItemVisible(true, false, false, false);
                    // The arrow is anchored at the bottom centre, matching a dialog that sits
                    // above the bar button.
                    tutorialDialog.SetBackgroundImageArrow(ViewerPanelArrowAnchor.Down_Center);
                    // Confirm and cancel share one callback: hide the dialog, then open or reopen
                    // the address book.
                    tutorialDialog.SetConfirmCancelCallback(() =>
                    {
                        Debug.Log("[ViewerInRoomControlBarController::OnTutorialDialogConfirmCallback]");
                        if (tutorialDialog != null)
                        {
                            tutorialDialog.SetUiVisible(false);
                        }
                        CreateOrReOpenAddressBookPanel();
                    });
                    tutorialDialog.SetUiVisible(true);
                    // Stored as soon as the tutorial is shown, not on confirm. If the dialog is
                    // dismissed through another bar button, the tutorial will not appear again and
                    // the address book is not opened that time.
                    PDSSettingsUtils.SetVFBTextChatTutorialPassed(true);
                }
            }
            else
            {
                // Without a dialog there is no tutorial step, and the click behaves like the
                // passed-tutorial path.
                Debug.Log("[ViewerInRoomControlBarController::OnTextChatButtonClick] Can't generate dialog, open address book directly.");
                CreateOrReOpenAddressBookPanel();
            }
        }
        /// <summary>
        /// The first call instantiates the prefab with no parent and activates it. Later calls only
        /// reactivate a hidden panel and leave a visible one alone. A panel destroyed elsewhere
        /// compares equal to null, so the next call creates a fresh one.
        /// </summary>
        private void CreateOrReOpenAddressBookPanel()
        {
            Debug.Log("[ViewerInRoomControlBarController::CreateOrReOpenAddressBookPanel]");
            if (addressBookPanel == null)
            {
                addressBookPanel = GameObject.Instantiate(addressBookPanelPrefab);
                addressBookPanel.SetActive(true);
                return;
            }

            if (!addressBookPanel.activeSelf)
            {
                addressBookPanel.SetActive(true);
            }
        }

        public void OnTextChatButtonHoverEnter()
        {
            isTextChatButtonHovering = true;
            controlBarView.SetTextChatButtonTextVisible(true);
        }

        public void OnTextChatButtonHoverExit()
        {
            isTextChatButtonHovering = false;
            controlBarView.SetTextChatButtonTextVisible(false);
        }

        public void SetTextChatButtonInteractable(bool value)
        {
            if (controlBarView == null)
            {
                return;
            }
            controlBarView.SetTextChatButtonInteractable(value);
        }

        /// <summary>
        /// Each private panel reference below is paired with a public Action&lt;bool&gt;. The open
        /// or visible event sets the reference and reports true; the close or hidden event clears
        /// it and reports false.
        /// </summary>
        private GameObject settingPanelObject = null;
        public Action<bool> settingPanelObjectVisibleCallback;

        private GameObject uploadLogPanelObject = null;
        public Action<bool> uploadLogPanelObjectVisibleCallback;

        private GameObject liveCaptionSelectLanguageObject = null;
        public Action<bool> liveCaptionSelectLanguageObjectVisibleCallback;

        /// <summary>
        /// The live caption window is not attached to the camera. The reference is used to choose
        /// create versus destroy in OnLiveCaptionButtonClick and for the button highlight in
        /// SetToolsPanelVisible; its callback also passes the object, or null on close.
        /// </summary>
        private GameObject liveCaptionUiObject = null;
        public Action<GameObject, bool> liveCaptionUiVisibleCallback;


        /// <summary>
        /// This class does not toggle the microphone itself. The host does, and then reports the
        /// state back through UpdateMuteIcon.
        /// </summary>
        public Action muteButtonCallback;

        public void OnMuteButtonClick()
        {
            Debug.Log("[ViewerInRoomControlBarController::OnMuteButtonClick]");
            OnInRoomButtonsClick(InRoomButtonEnum.Mic);
            muteButtonCallback?.Invoke();
        }

        public void OnMuteButtonHoverEnter()
        {
            isMuteButtonHovering = true;
            controlBarView.SetMuteButtonTextVisible(true);
        }

        public void OnMuteButtonHoverExit()
        {
            isMuteButtonHovering = false;
            controlBarView.SetMuteButtonTextVisible(false);
        }

        /// <summary>
        /// isStanding is set before the call because HandleAvatarStandSitPose branches on the
        /// field. controlByUi is true, so no seat event is raised.
        /// </summary>
        public void OnReactStandButtonClick()
        {
            if (controlBarView == null)
            {
                return;
            }
            Debug.Log("[ViewerInRoomControlBarController::OnReactStandButtonClick]");
            isStanding = true;
            HandleAvatarStandSitPose(true);
        }

        /// <summary>
        /// Mirrors the Stand handler: the field switches to sitting and the pose is applied without
        /// any seat event.
        /// </summary>
        public void OnReactSitButtonClick()
        {
            if (controlBarView == null)
            {
                return;
            }
            Debug.Log("[ViewerInRoomControlBarController::OnReactSitButtonClick]");
            isStanding = false;
            HandleAvatarStandSitPose(true);
        }

        /// <summary>
        /// The react popup items only maintain their hover flags; IsReactPanelItemHovering reads
        /// them.
        /// </summary>
        public void OnReactStandButtonHoverEnter()
        {
            isReactPanelStandButtonHovering = true;
        }

        public void OnReactStandButtonHoverExit()
        {
            isReactPanelStandButtonHovering = false;
        }

        public void OnReactSitButtonHoverEnter()
        {
            isReactPanelSitButtonHovering = true;
        }

        public void OnReactSitButtonHoverExit()
        {
            isReactPanelSitButtonHovering = false;
        }

        /// <summary>
        /// Applies isStanding to the height adjuster, the avatar pose, the force-idle flag and the
        /// Stand/Sit buttons. It expects VRMeetingAvatarManager.instance with HMDHeightAdjuster and
        /// SelfAvatar to be present. Seat events are raised only when controlByUi is false and
        /// isSpecificSeat is true. Example: a lock-to-seat event with seatIndex 3 sets isStanding
        /// false, takes the sit branch and raises ViewerModeAvatarSitEvent(3).
        /// </summary>
        private void HandleAvatarStandSitPose(bool controlByUi = false, bool isSpecificSeat = false, int seatIndex = -1)
        {
            if (isStanding)
            {
                VRMeetingAvatarManager.instance.HMDHeightAdjuster.DisableAlwaysSitMode();
                VRMeetingAvatarManager.instance.SelfAvatar.avatarController.PoseMode = VRAvatar.AvatarPoseMode.Stand;
                // The force-idle flag is set to true in both branches.
                NoneVRPlayerUtils.isSelfAvatarForceIdle = true;
                UpdateStandSitIcon(false);

                if (!controlByUi && isSpecificSeat)
                {
                    EventBus.TriggerEvent(new ViewerModeAvatarStandEvent());
                }
            }
            else
            {
                VRMeetingAvatarManager.instance.HMDHeightAdjuster.EnableAlwaysSitMode();
                VRMeetingAvatarManager.instance.SelfAvatar.avatarController.PoseMode = VRAvatar.AvatarPoseMode.Sit;
                NoneVRPlayerUtils.isSelfAvatarForceIdle = true;
                UpdateStandSitIcon(true);

                if (!controlByUi && isSpecificSeat)
                {
                    EventBus.TriggerEvent(new ViewerModeAvatarSitEvent(seatIndex));
                }
            }
        }

        /// <summary>
        /// true means the avatar is sitting: Stand becomes interactable and Sit does not. false
        /// does the opposite. Both lock icons are hidden either way, which undoes the lock display
        /// set by OnViewerModeHandleLockToSeatEvent.
        /// </summary>
        private void UpdateStandSitIcon(bool isStand)
        {
            if (isStand)
            {
                controlBarView.SetReactStandButtonInteractable(true);
                controlBarView.SetReactSitButtonInteractable(false);
            }
            else
            {
                controlBarView.SetReactStandButtonInteractable(false);
                controlBarView.SetReactSitButtonInteractable(true);
            }

            controlBarView.SetReactStandButtonLockIconVisible(false);
            controlBarView.SetReactSitButtonLockIconVisible(false);
        }

        /// <summary>
        /// Each emoji click spawns a one-shot self emoji of the chosen type through the event bus.
        /// </summary>
        private void OnReactEmojiButtonClick(VRMeeting.Emoji.EmojiType theEnum)
        {
            Debug.Log(string.Format("[ViewerInRoomControlBarController::OnReactEmojiButtonClick] type:{0}", theEnum));
            EventBus.TriggerEvent(new SpawnSelfEmojiAtLocationOneShotEvent(0, theEnum));
        }

        /// <summary>
        /// Wired in SetMenuView as the emoji controller's press/release callback, but press and
        /// release are ignored.
        /// </summary>
        private void OnReactEmojiButtonPointerDownUp(VRMeeting.Emoji.EmojiType theEnum, bool isDown)
        {
        }

        /// <summary>
        /// Only the hidden transition is recorded; it is the start of the reopen debounce window.
        /// </summary>
        private void OnReactPanelVisibleCallback(bool visible)
        {
            Debug.Log(string.Format("[ViewerInRoomControlBarController::OnReactPanelVisibleCallback] visible:{0}", visible));
            if (visible == false)
            {
                lastReactPanelCloseTime = Time.time;
            }
        }

        /// <summary>
        /// Opening closes the tools popup first, so at most one of the two popups is open. A toggle
        /// arriving within 0.25 s of the react popup reporting itself hidden is dropped, so a close
        /// and an immediate reopen from the same interaction do not both happen.
        /// </summary>
        public void OnReactToggleChange()
        {
            if (controlBarView == null)
            {
                return;
            }
            OnInRoomButtonsClick(InRoomButtonEnum.React);
            // Decides from the view's actual popup state, not from the toggle's value, so the two
            // cannot drift apart through repeated clicks.
            if (controlBarView.IsReactPanelVisible())
            {
                controlBarView.SetReactPanelVisible(false);
            }
            else
            {
                if (Time.time < lastReactPanelCloseTime + MIN_REACTPANEL_OPEN_CLOSE_TIME)
                {
                    Debug.Log("[ViewerInRoomControlBarController::OnReactToggleChange] Open close time too close, ignore this action.");
                    return;
                }
                SetToolsPanelVisible(false);
                controlBarView.SetReactPanelVisible(true);
            }
        }

        public void OnReactToggleHoverEnter()
        {
            isReactToggleHovering = true;
        }

        public void OnReactToggleHoverExit()
        {
            isReactToggleHovering = false;
        }

        public void SetReactToggleInteractable(bool value)
        {
            if (controlBarView == null)
            {
                return;
            }
            controlBarView.SetReactToggleInteractable(value);
        }

        /// <summary>
        /// Records the close time used by OnToolsToggleChange's debounce, the same way as the react
        /// popup.
        /// </summary>
        private void OnToolsPanelVisibleCallback(bool visible)
        {
            Debug.Log(string.Format("[ViewerInRoomControlBarController::OnToolsPanelVisibleCallback] visible:{0}", visible));
            if (visible == false)
            {
                lastToolsPanelCloseTime = Time.time;
            }
        }

        /// <summary>
        /// Same open/close and 0.25 s debounce rules as the react toggle. Before opening, caption
        /// interactability is re-evaluated, because org-room and container state may have changed
        /// since SetMenuView, and the react popup is closed.
        /// </summary>
        public void OnToolsToggleChange()
        {
            if (controlBarView == null)
            {
                return;
            }
            OnInRoomButtonsClick(InRoomButtonEnum.Tools);
            if (controlBarView.IsToolsPanelVisible())
            {
                SetToolsPanelVisible(false);
            }
            else
            {
                if (Time.time < lastToolsPanelCloseTime + MIN_TOOLSPANEL_OPEN_CLOSE_TIME)
                {
                    Debug.Log("[ViewerInRoomControlBarController::OnToolsToggleChange] Open close time too close, ignore this action.");
                    return;
                }
                controlBarView.SetLiveCaptionButtonInteractable(IsAllowLiveCaptionFeature);
                controlBarView.SetReactPanelVisible(false);
                SetToolsPanelVisible(true);
            }
        }

        public void OnToolsToggleHoverEnter()
        {
            isToolsToggleHovering = true;
        }

        public void OnToolsToggleHoverExit()
        {
            isToolsToggleHovering = false;
        }

        public void SetToolsToggleInteractable(bool value)
        {
            if (controlBarView == null)
            {
                return;
            }
            controlBarView.SetToolsToggleInteractable(value);
        }

        public Action settingButtonCallback;
        /// <summary>
        /// Every tools item closes the tools popup before acting. These items do not call
        /// OnInRoomButtonsClick, so a visible tutorial dialog is left as it is.
        /// </summary>
        public void OnSettingButtonClick()
        {
            Debug.Log("[ViewerInRoomControlBarController::OnSettingButtonClick]");
            SetToolsPanelVisible(false);
            settingButtonCallback?.Invoke();
        }

        public void OnSettingButtonHoverEnter()
        {
            isToolsPanelSettingButtonHovering = true;
        }

        public void OnSettingButtonHoverExit()
        {
            isToolsPanelSettingButtonHovering = false;
        }

        /// <summary>
        /// The browser is requested 0.6 units in front of the HMD head. When its
        /// PDSPanelOpenedEvent arrives, OnPDSPanelOpenedEvent adds a positioner that keeps it in
        /// front of the view camera.
        /// </summary>
        public void OnFileBrowserButtonClick()
        {
            Debug.Log("[ViewerInRoomControlBarController::OnFileBrowserButtonClick]");

            SetToolsPanelVisible(false);

            GetTargetPanelPosAndQuaterion(out Vector3 pos, out Quaternion rotation);

            EventBus.TriggerEvent(new PDSOpenFileBrowserPanelEvent(Hand.RIGHT, null, pos, rotation.eulerAngles));
        }

        public void OnFileBrowserButtonHoverEnter()
        {
            isToolsPanelFileBrowserButtonHovering = true;
        }

        public void OnFileBrowserButtonHoverExit()
        {
            isToolsPanelFileBrowserButtonHovering = false;
        }

        public void SetFileBrowserButtonInteractable(bool value)
        {
            if (controlBarView == null)
            {
                return;
            }
            controlBarView.SetFileBrowserButtonInteractable(value);
        }

        /// <summary>
        /// The window is requested at the head-relative pose. Once creation completes, the callback
        /// reads the head pose again and moves the window there, so head movement during creation
        /// is compensated.
        /// </summary>
        public void OnWebViewButtonClick()
        {
            Debug.Log("[ViewerInRoomControlBarController::OnWebViewButtonClick]");

            SetToolsPanelVisible(false);

            Vector3 tempPos = Vector3.zero;
            Quaternion tempRotation = Quaternion.identity;

            GetTargetPanelPosAndQuaterion(out tempPos, out tempRotation);

            EventBus.TriggerEvent(new PDSCreateWebPageWindowAtFixedPointEvent(Hand.RIGHT, null, tempPos, tempRotation,
                (PDSContentWindowWebPageMenuController createdwebPageControler) =>
                {
                    Debug.Log("[ViewerInRoomControlBarController::OnWebViewButtonClick] Create web view complete.");
                    // The lambda reuses the captured locals tempPos and tempRotation as output
                    // slots for the fresh pose.
                    GetTargetPanelPosAndQuaterion(out tempPos, out tempRotation);
                    createdwebPageControler.transform.position = tempPos;
                    createdwebPageControler.transform.rotation = tempRotation;
                })
            );
        }

        public void OnWebViewButtonHoverEnter()
        {
            isToolsPanelWebViewButtonHovering = true;
        }

        public void OnWebViewButtonHoverExit()
        {
            isToolsPanelWebViewButtonHovering = false;
        }

        public void SetWebViewButtonInteractable(bool value)
        {
            if (controlBarView == null)
            {
                return;
            }
            controlBarView.SetWebViewButtonInteractable(value);
        }

        /// <summary>
        /// Raised by the remote desktop item; the actual sharing flow belongs to the host.
        /// </summary>
        public Action screenSharingButtonCallback;

        public void OnRemoteDesktopButtonClick()
        {
            Debug.Log("[ViewerInRoomControlBarController::OnRemoteDesktopButtonClick]");

            SetToolsPanelVisible(false);

            screenSharingButtonCallback?.Invoke();
        }

        public void OnRemoteDesktopButtonHoverEnter()
        {
            isToolsPanelRemoteDesktopButtonHovering = true;
        }

        public void OnRemoteDesktopButtonHoverExit()
        {
            isToolsPanelRemoteDesktopButtonHovering = false;
        }

        /// <summary>
        /// Raised by the shared-items item after the tools popup closes.
        /// </summary>
        public Action shardItemButtonCallback;

        public void OnSharedItemButtonClick()
        {
            Debug.Log("[ViewerInRoomControlBarController::OnSharedItemButtonClick]");

            SetToolsPanelVisible(false);

            shardItemButtonCallback?.Invoke();
        }

        public void OnSharedItemButtonHoverEnter()
        {
            isToolsPanelSharedItemsButtonHovering = true;
        }

        public void OnSharedItemButtonHoverExit()
        {
            isToolsPanelSharedItemsButtonHovering = false;
        }

        public void SetSharedItemButtonInteractable(bool value)
        {
            if (controlBarView == null)
            {
                return;
            }
            controlBarView.SetSharedItemsButtonInteractable(value);
        }

        /// <summary>
        /// Toggles on the caption window's current state: an active window is destroyed, otherwise
        /// one is created. The tools popup is closed first, and that step refreshes the caption
        /// highlight from the state before the toggle takes effect.
        /// </summary>
        public void OnLiveCaptionButtonClick()
        {
            Debug.Log("[ViewerInRoomControlBarController::OnLiveCaptionButtonClick]");

            SetToolsPanelVisible(false);

            if (liveCaptionUiObject != null && liveCaptionUiObject.activeSelf)
            {
                EventBus.TriggerEvent(new DestroyLiveCaptionEvent());
            }
            else
            {
                EventBus.TriggerEvent(new CreateLiveCaptionEvent(Hand.RIGHT));
            }
        }

        public void OnLiveCaptionButtonHoverEnter()
        {
            isToolsPanelLiveCaptionButtonHovering = true;
        }

        public void OnLiveCaptionButtonHoverExit()
        {
            isToolsPanelLiveCaptionButtonHovering = false;
        }

        public void SetLiveCaptionButtonInteractable(bool value)
        {
            if (controlBarView == null)
            {
                return;
            }
            controlBarView.SetLiveCaptionButtonInteractable(value);
        }

        public Action quitButtonCallback;

        /// <summary>
        /// Inside the user's own container, leaving is replaced by the switch-building panel;
        /// anywhere else the host's quit callback decides what leaving means.
        /// </summary>
        public void OnQuitButtonClick()
        {
            Debug.Log("[ViewerInRoomControlBarController::OnQuitButtonClick]");
            OnInRoomButtonsClick(InRoomButtonEnum.Leave);
            if (NoneVRPlayerUtils.IsInSelfContainer())
            {
                Debug.Log("[ViewerInRoomControlBarController::OnQuitButtonClick] In self container, open switch building UI.");
                EventBus.TriggerEvent(new OpenOrCloseSwitchBuildingPanelEvent());
            }
            else
            {
                quitButtonCallback?.Invoke();
            }
        }

        public void OnQuitButtonHoverEnter()
        {
            isQuitButtonHovering = true;
            controlBarView.SetQuitButtonTextVisible(true);
        }

        public void OnQuitButtonHoverExit()
        {
            isQuitButtonHovering = false;
            controlBarView.SetQuitButtonTextVisible(false);
        }
        #endregion

        #region Event handlers
        /// <summary>
        /// Only two settings matter here: Language re-localizes the bar, and the text chat tutorial
        /// flag refreshes the unread dot. Other setting ids are ignored.
        /// </summary>
        private void OnPDSSettingsChangedEvent(PDSSettingsChangedEvent theEvent)
        {
            if (controlBarView == null)
            {
                return;
            }

            if (theEvent.settingItemId == SettingsItemId.Language)
            {
                controlBarView.OnLanguageChange();
            }
            else if (theEvent.settingItemId == SettingsItemId.VFBTextChatTutorialPassed)
            {
                UpdateTextChatStatusIconVisible();
            }
        }

        /// <summary>
        /// Joining and rejoining both recount the users shown on the users button.
        /// </summary>
        private void OnPlayerJoinedRoom(PlayerJoinedRoomEvent theEvent)
        {
            Debug.Log("[ViewerInRoomControlBarController::OnPlayerJoinedRoom]");
            UpdateInRoomUsersInfo();
        }

        private void OnPlayerReJoinedRoom(PlayerReJoinedRoomEvent theEvent)
        {
            Debug.Log("[ViewerInRoomControlBarController::OnPlayerReJoinedRoom]");
            UpdateInRoomUsersInfo();
        }

        /// <summary>
        /// Distance for the FaceTransformPositioner of the file browser. The panel is tracked as
        /// its base controller, so IsAnyPanelVisible checks its gameObject.
        /// </summary>
        private const float SPAWN_FILEBROWSER_PANEL_OFFSET_RATIO = 0.6f;
        private PDSPanelBaseController fileBrowserPanel = null;
        public Action<bool> fileBrowserPanelVisibleCallback;

        /// <summary>
        /// Host control panel counterpart of the file browser entry above, at the same 0.6
        /// distance.
        /// </summary>
        private const float SPAWN_HOSTCONTROL_PANEL_OFFSET_RATIO = 0.6f;
        private PDSPanelBaseController hostControlPanel = null;
        public Action<bool> hostControlPanelVisibleCallback;

        /// <summary>
        /// Only file browser and host control panels are handled. They are recognised by exact
        /// runtime type, so subclasses do not match, and other PDS panels are ignored. A positioner
        /// already on the panel is reused, so reopening does not stack components.
        /// </summary>
        private void OnPDSPanelOpenedEvent(PDSPanelOpenedEvent theEvent)
        {
            if (theEvent == null || theEvent.panelController == null)
            {
                Debug.LogError("[ViewerInRoomControlBarController::OnPDSPanelOpenedEvent] Unexpected case.");
                return;
            }

            if (!IsViewCameraAvailable())
            {
                Debug.LogError("[ViewerInRoomControlBarController::OnPDSPanelOpenedEvent] Unexpected case, can't find view camera");
                return;
            }

            if (IsFileBrowserPanel(theEvent.panelController))
            {
                Debug.Log("[ViewerInRoomControlBarController::OnPDSPanelOpenedEvent] File browser panel opened, attach script to follow head.");
                fileBrowserPanel = theEvent.panelController;
                FaceTransformPositioner positioner = theEvent.panelController.gameObject.GetComponent<FaceTransformPositioner>();
                if (positioner == null)
                {
                    positioner = theEvent.panelController.gameObject.AddComponent<FaceTransformPositioner>();
                }

                // The positioner keeps the panel 0.6 units along the camera's forward axis, with
                // back-facing switched on, following the view camera transform.
                positioner.SetOffset(Vector3.forward * SPAWN_FILEBROWSER_PANEL_OFFSET_RATIO);
                positioner.SetBackFace(true);
                positioner.SetTargetTransform(viewCamera.transform);

                fileBrowserPanelVisibleCallback?.Invoke(true);
            }
            else if (IsHostControlPanel(theEvent.panelController))
            {
                Debug.Log("[ViewerInRoomControlBarController::OnPDSPanelOpenedEvent] Host control panel opened, attach script to follow head.");
                hostControlPanel = theEvent.panelController;
                FaceTransformPositioner positioner = theEvent.panelController.gameObject.GetComponent<FaceTransformPositioner>();
                if (positioner == null)
                {
                    positioner = theEvent.panelController.gameObject.AddComponent<FaceTransformPositioner>();
                }

                positioner.SetOffset(Vector3.forward * SPAWN_HOSTCONTROL_PANEL_OFFSET_RATIO);
                positioner.SetBackFace(true);
                positioner.SetTargetTransform(viewCamera.transform);

                hostControlPanelVisibleCallback?.Invoke(true);
            }
        }

        /// <summary>
        /// Closing needs no camera. The matching reference is cleared and the host is told the
        /// panel is hidden.
        /// </summary>
        private void OnPDSPanelClosedEvent(PDSPanelClosedEvent theEvent)
        {
            if (theEvent == null || theEvent.panelController == null)
            {
                Debug.LogError("[ViewerInRoomControlBarController::OnPDSPanelOpenedEvent] Unexpected case.");
                return;
            }

            if (IsFileBrowserPanel(theEvent.panelController))
            {
                fileBrowserPanel = null;
                fileBrowserPanelVisibleCallback?.Invoke(false);
            }
            else if (IsHostControlPanel(theEvent.panelController))
            {
                hostControlPanel = null;
                hostControlPanelVisibleCallback?.Invoke(false);
            }
        }

        /// <summary>
        /// Same positioner pattern as the PDS panels, at SPAWN_SELFPROFILE_PANEL_OFFSET_RATIO
        /// (0.84) in front of the camera. The reference is kept as the profile controller.
        /// </summary>
        private void OnUserProfilePanelOpenEvent(UserProfilePanelOpenEvent theEvent)
        {
            if (theEvent == null || theEvent.panelController == null)
            {
                Debug.LogError("[ViewerInRoomControlBarController::OnUserProfilePanelOpenEvent] Unexpected case.");
                return;
            }

            if (!IsViewCameraAvailable())
            {
                Debug.LogError("[ViewerInRoomControlBarController::OnUserProfilePanelOpenEvent] Unexpected case, can't find view camera");
                return;
            }

            Debug.Log("[ViewerInRoomControlBarController::OnUserProfilePanelOpenEvent] User profile panel opened, attach script to follow head.");
            selfProfilePanel = theEvent.panelController;
            FaceTransformPositioner positioner = selfProfilePanel.gameObject.GetComponent<FaceTransformPositioner>();
            if (positioner == null)
            {
                positioner = selfProfilePanel.gameObject.AddComponent<FaceTransformPositioner>();
            }

            positioner.SetOffset(Vector3.forward * SPAWN_SELFPROFILE_PANEL_OFFSET_RATIO);
            positioner.SetBackFace(true);
            positioner.SetTargetTransform(viewCamera.transform);

            selfProfileCallback?.Invoke(true);

        }

        /// <summary>
        /// Clears the reference so IsAnyPanelVisible stops counting the profile panel.
        /// </summary>
        private void OnUserProfilePanelCloseEvent(UserProfilePanelCloseEvent theEvent)
        {
            if (theEvent == null || theEvent.panelController == null)
            {
                Debug.LogError("[ViewerInRoomControlBarController::OnUserProfilePanelCloseEvent] Unexpected case.");
                return;
            }

            selfProfilePanel = null;
            selfProfileCallback?.Invoke(false);
        }

        private GameObject aiChatObject = null;
        public Action<bool> aiChatObjectVisibleCallback;

        /// <summary>
        /// Reparented under the camera with unit local scale and zero local rotation at the
        /// roles-panel offset (0, 0, 0.7). Being a child of the camera, it follows every head
        /// movement exactly.
        /// </summary>
        private void OnAIChatPanelOpenEvent(AIChatPanelOpenEvent theEvent)
        {
            if (theEvent == null || theEvent.go == null)
            {
                Debug.LogError("[ViewerInRoomControlBarController::OnAIChatPanelOpenEvent] Unexpected case.");
                return;
            }

            if (!IsViewCameraAvailable())
            {
                Debug.LogError("[ViewerInRoomControlBarController::OnAIChatPanelOpenEvent] Unexpected case, can't find view camera");
                return;
            }

            Debug.Log("[ViewerInRoomControlBarController::OnAIChatPanelOpenEvent] Role permission UI opened, attach script to follow head.");
            aiChatObject = theEvent.go;

            aiChatObject.transform.SetParent(viewCamera.transform);
            aiChatObject.transform.localScale = Vector3.one;
            aiChatObject.transform.localEulerAngles = Vector3.zero;
            aiChatObject.transform.localPosition = SPAWN_ROLE_PERMISSION_PANEL_OFFSET_RATIO;

            aiChatObjectVisibleCallback?.Invoke(true);
        }

        /// <summary>
        /// Only the event itself is checked. The reference is cleared even if the event carries no
        /// object.
        /// </summary>
        private void OnAIChatPanelCloseEvent(AIChatPanelCloseEvent theEvent)
        {
            if (theEvent == null)
            {
                Debug.LogError("[ViewerInRoomControlBarController::AIChatPanelCloseEvent] Unexpected case.");
                return;
            }

            aiChatObject = null;

            aiChatObjectVisibleCallback?.Invoke(false);
        }

        private GameObject rolePermissionObject = null;
        public Action<bool> rolePermissionObjectVisibleCallback;

        /// <summary>
        /// Camera-child pattern: the panel's object is reparented under the view camera, scaled to
        /// 1, unrotated and placed 0.7 units ahead.
        /// </summary>
        private void OnRolesAndPermissionPanelOpenedEvent(RolesAndPermissionPanelOpenedEvent theEvent)
        {
            if (theEvent == null || theEvent.panelController == null)
            {
                Debug.LogError("[ViewerInRoomControlBarController::OnRolesAndPermissionPanelOpenedEvent] Unexpected case.");
                return;
            }

            if (!IsViewCameraAvailable())
            {
                Debug.LogError("[ViewerInRoomControlBarController::OnRolesAndPermissionPanelOpenedEvent] Unexpected case, can't find view camera");
                return;
            }

            Debug.Log("[ViewerInRoomControlBarController::OnRolesAndPermissionPanelOpenedEvent] Role permission UI opened, attach script to follow head.");
            rolePermissionObject = theEvent.panelController.gameObject;

            rolePermissionObject.transform.SetParent(viewCamera.transform);
            rolePermissionObject.transform.localScale = Vector3.one;
            rolePermissionObject.transform.localEulerAngles = Vector3.zero;
            rolePermissionObject.transform.localPosition = SPAWN_ROLE_PERMISSION_PANEL_OFFSET_RATIO;

            rolePermissionObjectVisibleCallback?.Invoke(true);
        }

        /// <summary>
        /// Clearing the reference drops this panel from IsAnyPanelVisible before the host is
        /// notified.
        /// </summary>
        private void OnRolesAndPermissionPanelClosedEvent(RolesAndPermissionPanelClosedEvent theEvent)
        {
            if (theEvent == null || theEvent.panelController == null)
            {
                Debug.LogError("[ViewerInRoomControlBarController::OnRolesAndPermissionPanelClosedEvent] Unexpected case.");
                return;
            }

            rolePermissionObject = null;

            rolePermissionObjectVisibleCallback?.Invoke(false);
        }

        private GameObject assembleGroupObject = null;
        public Action<bool> assembleGroupObjectVisibleCallback;

        /// <summary>
        /// Same camera-child pattern as the roles panel, using the assemble-group offset (0, 0,
        /// 0.7).
        /// </summary>
        private void OnAssembleGroupPanelOpenedEvent(AssembleGroupPanelOpenedEvent theEvent)
        {
            if (theEvent == null || theEvent.panelController == null)
            {
                Debug.LogError("[ViewerInRoomControlBarController::OnAssembleGroupPanelOpenedEvent] Unexpected case.");
                return;
            }

            if (!IsViewCameraAvailable())
            {
                Debug.LogError("[ViewerInRoomControlBarController::OnAssembleGroupPanelOpenedEvent] Unexpected case, can't find view camera");
                return;
            }

            Debug.Log("[ViewerInRoomControlBarController::OnAssembleGroupPanelOpenedEvent] Assemble group UI opened, attach script to follow head.");
            assembleGroupObject = theEvent.panelController.gameObject;

            assembleGroupObject.transform.SetParent(viewCamera.transform);
            assembleGroupObject.transform.localScale = Vector3.one;
            assembleGroupObject.transform.localEulerAngles = Vector3.zero;
            assembleGroupObject.transform.localPosition = SPAWN_ASSEMBLE_GROUP_PANEL_OFFSET_RATIO;

            assembleGroupObjectVisibleCallback?.Invoke(true);
        }

        /// <summary>
        /// The close event must carry its panel controller, or the reference stays set.
        /// </summary>
        private void OnAssembleGroupPanelClosedEvent(AssembleGroupPanelClosedEvent theEvent)
        {
            if (theEvent == null || theEvent.panelController == null)
            {
                Debug.LogError("[ViewerInRoomControlBarController::OnAssembleGroupPanelClosedEvent] Unexpected case.");
                return;
            }

            assembleGroupObject = null;

            assembleGroupObjectVisibleCallback?.Invoke(false);
        }

        private GameObject sketchfabPanelObject = null;
        public Action<bool> sketchfabPanelObjectVisibleCallback;

        /// <summary>
        /// Same camera-child pattern, placed with the assemble-group offset (0, 0, 0.7).
        /// </summary>
        private void OnSketchfabPanelOpenedEvent(SketchfabPanelOpenedEvent theEvent)
        {
            if (theEvent == null || theEvent.panelController == null)
            {
                Debug.LogError("[ViewerInRoomControlBarController::OnSketchfabPanelOpenedEvent] Unexpected case.");
                return;
            }

            if (!IsViewCameraAvailable())
            {
                Debug.LogError("[ViewerInRoomControlBarController::OnSketchfabPanelOpenedEvent] Unexpected case, can't find view camera");
                return;
            }

            Debug.Log("[ViewerInRoomControlBarController::OnSketchfabPanelOpenedEvent] Sketchfab panel UI opened, attach script to follow head.");
            sketchfabPanelObject = theEvent.panelController.gameObject;

            sketchfabPanelObject.transform.SetParent(viewCamera.transform);
            sketchfabPanelObject.transform.localScale = Vector3.one;
            sketchfabPanelObject.transform.localEulerAngles = Vector3.zero;
            sketchfabPanelObject.transform.localPosition = SPAWN_ASSEMBLE_GROUP_PANEL_OFFSET_RATIO;

            sketchfabPanelObjectVisibleCallback?.Invoke(true);
        }

        /// <summary>
        /// Clears the reference and reports hidden; no camera is needed for closing.
        /// </summary>
        private void OnSketchfabPanelClosedEvent(SketchfabPanelClosedEvent theEvent)
        {
            if (theEvent == null || theEvent.panelController == null)
            {
                Debug.LogError("[ViewerInRoomControlBarController::OnSketchfabPanelClosedEvent] Unexpected case.");
                return;
            }

            sketchfabPanelObject = null;

            sketchfabPanelObjectVisibleCallback?.Invoke(false);
        }

        private GameObject switchBuildingObject = null;
        public Action<bool> switchBuildingObjectVisibleCallback;

        /// <summary>
        /// Same camera-child pattern at the switch-building offset (0, 0, 0.7). This is the panel
        /// the quit button opens while inside the user's own container.
        /// </summary>
        private void OnSwitchBuildingPanelOpenEvent(SwitchBuildingPanelOpenEvent theEvent)
        {
            if (theEvent == null || theEvent.panelController == null)
            {
                Debug.LogError("[ViewerInRoomControlBarController::OnSwitchBuildingPanelOpenEvent] Unexpected case.");
                return;
            }

            if (!IsViewCameraAvailable())
            {
                Debug.LogError("[ViewerInRoomControlBarController::OnSwitchBuildingPanelOpenEvent] Unexpected case, can't find view camera");
                return;
            }

            Debug.Log("[ViewerInRoomControlBarController::OnSwitchBuildingPanelOpenEvent] Switch building UI opened, attach script to follow head.");
            switchBuildingObject = theEvent.panelController.gameObject;

            switchBuildingObject.transform.SetParent(viewCamera.transform);
            switchBuildingObject.transform.localScale = Vector3.one;
            switchBuildingObject.transform.localEulerAngles = Vector3.zero;
            switchBuildingObject.transform.localPosition = SPAWN_SWITCH_BUILDING_PANEL_OFFSET_RATIO;

            switchBuildingObjectVisibleCallback?.Invoke(true);
        }

        /// <summary>
        /// Clears the reference and reports hidden.
        /// </summary>
        private void OnSwitchBuildingPanelCloseEvent(SwitchBuildingPanelCloseEvent theEvent)
        {
            if (theEvent == null || theEvent.panelController == null)
            {
                Debug.LogError("[ViewerInRoomControlBarController::OnSwitchBuildingPanelCloseEvent] Unexpected case.");
                return;
            }

            switchBuildingObject = null;

            switchBuildingObjectVisibleCallback?.Invoke(false);
        }

        /// <summary>
        /// Distance used for the self-profile panel's positioner in OnUserProfilePanelOpenEvent.
        /// </summary>
        private const float SPAWN_SELFPROFILE_PANEL_OFFSET_RATIO = 0.84f;
        private UserProfilePanelController selfProfilePanel = null;

        public Action<bool> selfProfileCallback;

        /// <summary>
        /// Both OnMapButtonClick and IsAnyPanelVisible read this; it is non-null only between a
        /// visible and a hidden MinimapPanelVisibleEvent.
        /// </summary>
        private GameObject mapPanelObject = null;

        public Action<bool> mapPanelVisibleCallback;

        private GameObject publicSpaceListPanelObject = null;

        public Action<bool> publicSpaceListPanelVisibleCallback;

        private GameObject publicSpaceSingleDetailPanelObject = null;

        public Action<bool> publicSpaceSingleDetailPanelVisibleCallback;

        private GameObject publicSpaceSharePanelObject = null;
        public Action<bool> publicSpaceSharePanelVisibleCallback;

        /// <summary>
        /// A new active avatar refreshes the self-profile picture on the bar.
        /// </summary>
        private void OnActivateAvatarChanged(ActivateAvatarChangedEvent theEvent)
        {
            UpdateSelfProfileTexture();
        }

        /// <summary>
        /// One event carries both states. Both the visible and hidden branches require a non-null
        /// object and an available camera, so a hidden event failing those checks leaves the
        /// reference set. Local scale is not reset here: SetParent keeps the world scale by
        /// adjusting the local one.
        /// </summary>
        private void OnMinimapPanelVisibleEvent(MinimapPanelVisibleEvent theEvent)
        {
            if (theEvent == null || theEvent.uiObject == null)
            {
                Debug.LogError("[ViewerInRoomControlBarController::OnMinimapPanelVisibleEvent] Unexpected case.");
                return;
            }

            if (!IsViewCameraAvailable())
            {
                Debug.LogError("[ViewerInRoomControlBarController::OnMinimapPanelVisibleEvent] Unexpected case, can't find view camera");
                return;
            }

            Debug.Log(string.Format("[ViewerInRoomControlBarController::OnMinimapPanelVisibleEvent] is visible:{0}", theEvent.isVisible));

            if (theEvent.isVisible)
            {
                Debug.Log("[ViewerInRoomControlBarController::OnMinimapPanelVisibleEvent] Minimap panel UI opened, attach script to follow head.");
                mapPanelObject = theEvent.uiObject;

                mapPanelObject.transform.SetParent(viewCamera.transform);
                mapPanelObject.transform.localEulerAngles = Vector3.zero;
                mapPanelObject.transform.localPosition = SPAWN_MAP_PANEL_OFFSET;
                mapPanelVisibleCallback?.Invoke(true);
            }
            else
            {
                mapPanelObject = null;

                mapPanelVisibleCallback?.Invoke(false);
            }
        }

        /// <summary>
        /// Follows the minimap pattern: a visible event parents the list under the camera at 0.84
        /// ahead, and a hidden event clears the reference.
        /// </summary>
        private void OnVfbPublicSpaceListUiVisibleEvent(VfbPublicSpaceListUiVisibleEvent theEvent)
        {
            if (theEvent == null || theEvent.uiObject == null)
            {
                Debug.LogError("[ViewerInRoomControlBarController::OnVfbPublicSpaceListUiVisibleEvent] Unexpected case.");
                return;
            }

            if (!IsViewCameraAvailable())
            {
                Debug.LogError("[ViewerInRoomControlBarController::OnVfbPublicSpaceListUiVisibleEvent] Unexpected case, can't find view camera");
                return;
            }

            Debug.Log(string.Format("[ViewerInRoomControlBarController::OnVfbPublicSpaceListUiVisibleEvent] is visible:{0}", theEvent.isVisible));

            if (theEvent.isVisible)
            {
                Debug.Log("[ViewerInRoomControlBarController::OnVfbPublicSpaceListUiVisibleEvent] Publis space UI opened, attach script to follow head.");
                publicSpaceListPanelObject = theEvent.uiObject;

                publicSpaceListPanelObject.transform.SetParent(viewCamera.transform);
                publicSpaceListPanelObject.transform.localEulerAngles = Vector3.zero;
                publicSpaceListPanelObject.transform.localPosition = SPAWN_PUBLIC_SPACE_LIST_PANEL_OFFSET;
                publicSpaceListPanelVisibleCallback?.Invoke(true);
            }
            else
            {
                publicSpaceListPanelObject = null;

                publicSpaceListPanelVisibleCallback?.Invoke(false);
            }
        }

        /// <summary>
        /// Same pattern for the single-detail view, also 0.84 ahead of the camera.
        /// </summary>
        private void OnVfbPublicSpaceSingleDetailUiVisibleEvent(VfbPublicSpaceSingleDetailUiVisibleEvent theEvent)
        {
            if (theEvent == null || theEvent.uiObject == null)
            {
                Debug.LogError("[ViewerInRoomControlBarController::OnVfbPublicSpaceSingleDetailUiVisibleEvent] Unexpected case.");
                return;
            }

            if (!IsViewCameraAvailable())
            {
                Debug.LogError("[ViewerInRoomControlBarController::OnVfbPublicSpaceSingleDetailUiVisibleEvent] Unexpected case, can't find view camera");
                return;
            }

            Debug.Log(string.Format("[ViewerInRoomControlBarController::OnVfbPublicSpaceSingleDetailUiVisibleEvent] is visible:{0}", theEvent.isVisible));

            if (theEvent.isVisible)
            {
                Debug.Log("[ViewerInRoomControlBarController::OnVfbPublicSpaceSingleDetailUiVisibleEvent] Publis space UI opened, attach script to follow head.");
                publicSpaceSingleDetailPanelObject = theEvent.uiObject;

                publicSpaceSingleDetailPanelObject.transform.SetParent(viewCamera.transform);
                publicSpaceSingleDetailPanelObject.transform.localEulerAngles = Vector3.zero;
                publicSpaceSingleDetailPanelObject.transform.localPosition = SPAWN_PUBLIC_SPACE_SINGLE_DETAIL_PANEL_OFFSET;
                publicSpaceSingleDetailPanelVisibleCallback?.Invoke(true);
            }
            else
            {
                publicSpaceSingleDetailPanelObject = null;

                publicSpaceSingleDetailPanelVisibleCallback?.Invoke(false);
            }
        }

        /// <summary>
        /// Same pattern for the share view, also 0.84 ahead of the camera.
        /// </summary>
        private void OnVfbSharePublicSpaceUiVisibleEvent(VfbSharePublicSpaceUiVisibleEvent theEvent)
        {
            if (theEvent == null || theEvent.uiObject == null)
            {
                Debug.LogError("[ViewerInRoomControlBarController::OnVfbSharePublicSpaceUiVisibleEvent] Unexpected case.");
                return;
            }

            if (!IsViewCameraAvailable())
            {
                Debug.LogError("[ViewerInRoomControlBarController::OnVfbSharePublicSpaceUiVisibleEvent] Unexpected case, can't find view camera");
                return;
            }

            Debug.Log(string.Format("[ViewerInRoomControlBarController::OnVfbSharePublicSpaceUiVisibleEvent] is visible:{0}", theEvent.isVisible));

            if (theEvent.isVisible)
            {
                Debug.Log("[ViewerInRoomControlBarController::OnVfbSharePublicSpaceUiVisibleEvent] Publis space UI opened, attach script to follow head.");
                publicSpaceSharePanelObject = theEvent.uiObject;

                publicSpaceSharePanelObject.transform.SetParent(viewCamera.transform);
                publicSpaceSharePanelObject.transform.localEulerAngles = Vector3.zero;
                publicSpaceSharePanelObject.transform.localPosition = SPAWN_PUBLIC_SPACE_SHARE_PANEL_OFFSET;
                publicSpaceSharePanelVisibleCallback?.Invoke(true);
            }
            else
            {
                publicSpaceSharePanelObject = null;

                publicSpaceSharePanelVisibleCallback?.Invoke(false);
            }
        }

        /// <summary>
        /// Written by both the agenda events and the calendar visibility event, and reported
        /// through one callback. Whichever reported last is tracked, and a close from either clears
        /// it.
        /// </summary>
        private GameObject calendarObject = null;
        public Action<bool> calendarObjectVisibleCallback;

        /// <summary>
        /// Parented under the camera with unit scale at the far agenda offset: 3 units ahead and
        /// 0.2 down.
        /// </summary>
        private void OnAgendaOpenedEvent(AgendaOpenedEvent theEvent)
        {
            if (theEvent == null || theEvent.agendaObj == null)
            {
                Debug.LogError("[ViewerInRoomControlBarController::OnAgendaOpenedEvent] Unexpected case.");
                return;
            }

            if (!IsViewCameraAvailable())
            {
                Debug.LogError("[ViewerInRoomControlBarController::OnAgendaOpenedEvent] Unexpected case, can't find view camera");
                return;
            }

            Debug.Log("[ViewerInRoomControlBarController::OnAgendaOpenedEvent] Calendar opened, attach script to follow head.");
            calendarObject = theEvent.agendaObj;

            calendarObject.transform.SetParent(viewCamera.transform);
            calendarObject.transform.localScale = Vector3.one;
            calendarObject.transform.localEulerAngles = Vector3.zero;
            calendarObject.transform.localPosition = SPAWN_AGENDA_PANEL_OFFSET;

            calendarObjectVisibleCallback?.Invoke(true);
        }

        /// <summary>
        /// Clears the shared calendar reference, even if it currently holds the calendar panel
        /// rather than the agenda.
        /// </summary>
        private void OnAgendaClosedEvent(AgendaClosedEvent theEvent)
        {
            if (theEvent == null || theEvent.agendaObj == null)
            {
                Debug.LogError("[ViewerInRoomControlBarController::OnAgendaClosedEvent] Unexpected case.");
                return;
            }

            calendarObject = null;
            calendarObjectVisibleCallback?.Invoke(false);
        }

        private GameObject dashboardObject = null;

        public Action<bool> dashboardObjectVisibleCallback;

        /// <summary>
        /// Visible/hidden pattern: the dashboard is parented 0.84 ahead of the camera without a
        /// local scale reset.
        /// </summary>
        private void OnVfbDashboardUiVisibleEvent(VfbDashboardUiVisibleEvent theEvent)
        {
            if (theEvent == null || theEvent.uiObject == null)
            {
                Debug.LogError("[ViewerInRoomControlBarController::OnVfbDashboardUiVisibleEvent] Unexpected case.");
                return;
            }

            if (!IsViewCameraAvailable())
            {
                Debug.LogError("[ViewerInRoomControlBarController::OnVfbDashboardUiVisibleEvent] Unexpected case, can't find view camera");
                return;
            }

            Debug.Log(string.Format("[ViewerInRoomControlBarController::OnVfbDashboardUiVisibleEvent] is visible:{0}", theEvent.isVisible));

            if (theEvent.isVisible)
            {
                Debug.Log("[ViewerInRoomControlBarController::OnVfbDashboardUiVisibleEvent] Dashboard panel opened, update transform by viewer.");
                dashboardObject = theEvent.uiObject;

                dashboardObject.transform.SetParent(viewCamera.transform);
                dashboardObject.transform.localEulerAngles = Vector3.zero;
                dashboardObject.transform.localPosition = SPAWN_DASHBOARD_PANEL_OFFSET;

                dashboardObjectVisibleCallback?.Invoke(true);
            }
            else
            {
                dashboardObject = null;

                dashboardObjectVisibleCallback?.Invoke(false);
            }
        }

        /// <summary>
        /// Shares calendarObject with the agenda handlers, but places the panel 0.84 ahead instead
        /// of the agenda's far offset.
        /// </summary>
        private void OnVfbCalendarVisibleEvent(VfbCalendarVisibleEvent theEvent)
        {
            if (theEvent == null || theEvent.uiObject == null)
            {
                Debug.LogError("[ViewerInRoomControlBarController::OnVfbCalendarVisibleEvent] Unexpected case.");
                return;
            }

            if (!IsViewCameraAvailable())
            {
                Debug.LogError("[ViewerInRoomControlBarController::OnVfbCalendarVisibleEvent] Unexpected case, can't find view camera");
                return;
            }

            Debug.Log(string.Format("[ViewerInRoomControlBarController::OnVfbCalendarVisibleEvent] is visible:{0}", theEvent.isVisible));

            if (theEvent.isVisible)
            {
                Debug.Log("[ViewerInRoomControlBarController::OnVfbCalendarVisibleEvent] Calendar panel opened, update transform by viewer.");
                calendarObject = theEvent.uiObject;

                calendarObject.transform.SetParent(viewCamera.transform);
                calendarObject.transform.localEulerAngles = Vector3.zero;
                calendarObject.transform.localPosition = SPAWN_CALENDAR_PANEL_OFFSET;

                calendarObjectVisibleCallback?.Invoke(true);
            }
            else
            {
                calendarObject = null;

                calendarObjectVisibleCallback?.Invoke(false);
            }
        }

        private GameObject bulletinAgendaObject = null;

        public Action<bool> bulletinAgendaObjectVisibleCallback;

        /// <summary>
        /// Visible/hidden pattern: the bulletin agenda is parented 1.4 units ahead of the camera.
        /// </summary>
        private void OnVfbBulletinAgendaUiVisibleEvent(VfbBulletinAgendaUiVisibleEvent theEvent)
        {
            if (theEvent == null || theEvent.uiObject == null)
            {
                Debug.LogError("[ViewerInRoomControlBarController::OnVfbBulletinAgendaUiVisibleEvent] Unexpected case.");
                return;
            }

            if (!IsViewCameraAvailable())
            {
                Debug.LogError("[ViewerInRoomControlBarController::OnVfbBulletinAgendaUiVisibleEvent] Unexpected case, can't find view camera");
                return;
            }

            Debug.Log(string.Format("[ViewerInRoomControlBarController::OnVfbBulletinAgendaUiVisibleEvent] is visible:{0}", theEvent.isVisible));

            if (theEvent.isVisible)
            {
                Debug.Log("[ViewerInRoomControlBarController::OnVfbBulletinAgendaUiVisibleEvent] Bulletin agenda panel opened, update transform by viewer.");
                bulletinAgendaObject = theEvent.uiObject;

                bulletinAgendaObject.transform.SetParent(viewCamera.transform);
                bulletinAgendaObject.transform.localEulerAngles = Vector3.zero;
                bulletinAgendaObject.transform.localPosition = SPAWN_BULLETIN_AGENDA_OFFSET;

                bulletinAgendaObjectVisibleCallback?.Invoke(true);
            }
            else
            {
                bulletinAgendaObject = null;

                bulletinAgendaObjectVisibleCallback?.Invoke(false);
            }
        }

        private GameObject createSessionObject = null;

        public Action<bool> createSessionObjectVisibleCallback;

        /// <summary>
        /// Separate opened and closed events. Opening parents the UI 0.84 ahead of the camera,
        /// keeping world scale.
        /// </summary>
        private void OnVfbCreateSessionUiOpenedEvent(VfbCreateSessionUiOpenedEvent theEvent)
        {
            if (theEvent == null || theEvent.uiObject == null)
            {
                Debug.LogError("[ViewerInRoomControlBarController::OnVfbCreateSessionUiOpenedEvent] Unexpected case.");
                return;
            }

            if (!IsViewCameraAvailable())
            {
                Debug.LogError("[ViewerInRoomControlBarController::OnVfbCreateSessionUiOpenedEvent] Unexpected case, can't find view camera");
                return;
            }

            Debug.Log("[ViewerInRoomControlBarController::OnVfbCreateSessionUiOpenedEvent] Create session UI opened, attach script to follow head.");
            createSessionObject = theEvent.uiObject;

            createSessionObject.transform.SetParent(viewCamera.transform);
            createSessionObject.transform.localEulerAngles = Vector3.zero;
            createSessionObject.transform.localPosition = SPAWN_CREATE_SESSION_UI_OFFSET;

            createSessionObjectVisibleCallback?.Invoke(true);
        }

        /// <summary>
        /// The closed event must carry its object, or the reference is not cleared.
        /// </summary>
        private void OnVfbCreateSessionUiClosedEvent(VfbCreateSessionUiClosedEvent theEvent)
        {
            if (theEvent == null || theEvent.uiObject == null)
            {
                Debug.LogError("[ViewerInRoomControlBarController::OnVfbCreateSessionUiClosedEvent] Unexpected case.");
                return;
            }

            createSessionObject = null;

            createSessionObjectVisibleCallback?.Invoke(false);
        }

        private GameObject selectOrgObject = null;

        public Action<bool> selectOrgObjectVisibleCallback;

        /// <summary>
        /// Uses a FaceTransformPositioner at 0.7 along forward instead of reparenting, so the UI
        /// stays in its own hierarchy while following the camera.
        /// </summary>
        private void OnVfbSelectOrgUiVisibleEvent(VfbSelectOrgUiVisibleEvent theEvent)
        {
            if (theEvent == null || theEvent.uiObject == null)
            {
                Debug.LogError("[ViewerInRoomControlBarController::OnVfbSelectOrgUiVisibleEvent] Unexpected case.");
                return;
            }

            if (!IsViewCameraAvailable())
            {
                Debug.LogError("[ViewerInRoomControlBarController::OnVfbSelectOrgUiVisibleEvent] Unexpected case, can't find view camera");
                return;
            }

            Debug.Log(string.Format("[ViewerInRoomControlBarController::OnVfbSelectOrgUiVisibleEvent] is visible:{0}", theEvent.isVisible));

            if (theEvent.isVisible)
            {
                Debug.Log("[ViewerInRoomControlBarController::OnVfbSelectOrgUiVisibleEvent] Select Org UI opened, attach script to follow head.");
                selectOrgObject = theEvent.uiObject;

                FaceTransformPositioner positioner = selectOrgObject.GetComponent<FaceTransformPositioner>();
                if (positioner == null)
                {
                    positioner = selectOrgObject.AddComponent<FaceTransformPositioner>();
                }

                positioner.SetOffset(Vector3.forward * SPAWN_SELECT_ORG_UI_OFFSET);
                positioner.SetBackFace(true);
                positioner.SetTargetTransform(viewCamera.transform);

                selectOrgObjectVisibleCallback?.Invoke(true);
            }
            else
            {
                selectOrgObject = null;

                selectOrgObjectVisibleCallback?.Invoke(false);
            }
        }

        private GameObject selectContainerObject = null;

        public Action<bool> selectContainerObjectVisibleCallback;

        /// <summary>
        /// Positioner pattern, like the org selector, at 0.7 ahead of the camera.
        /// </summary>
        private void OnVfbSelectContainerUiVisibleEvent(VfbSelectContainerUiVisibleEvent theEvent)
        {
            if (theEvent == null || theEvent.uiObject == null)
            {
                Debug.LogError("[ViewerInRoomControlBarController::OnVfbSelectContainerUiVisibleEvent] Unexpected case.");
                return;
            }

            if (!IsViewCameraAvailable())
            {
                Debug.LogError("[ViewerInRoomControlBarController::OnVfbSelectContainerUiVisibleEvent] Unexpected case, can't find view camera");
                return;
            }

            Debug.Log(string.Format("[ViewerInRoomControlBarController::OnVfbSelectContainerUiVisibleEvent] is visible:{0}", theEvent.isVisible));

            if (theEvent.isVisible)
            {
                Debug.Log("[ViewerInRoomControlBarController::OnVfbSelectContainerUiVisibleEvent] Select container UI opened, attach script to follow head.");
                selectContainerObject = theEvent.uiObject;

                FaceTransformPositioner positioner = selectContainerObject.GetComponent<FaceTransformPositioner>();
                if (positioner == null)
                {
                    positioner = selectContainerObject.AddComponent<FaceTransformPositioner>();
                }

                positioner.SetOffset(Vector3.forward * SPAWN_SELECT_CONTAINER_UI_OFFSET);
                positioner.SetBackFace(true);
                positioner.SetTargetTransform(viewCamera.transform);

                selectContainerObjectVisibleCallback?.Invoke(true);
            }
            else
            {
                selectContainerObject = null;

                selectContainerObjectVisibleCallback?.Invoke(false);
            }
        }

        private GameObject inviteParticipantObject = null;

        public Action<bool> inviteParticipantObjectVisibleCallback;

        /// <summary>
        /// Positioner pattern at 0.84 ahead of the camera.
        /// </summary>
        private void OnVfbInviteParticipantUiVisibleEvent(VfbInviteParticipantUiVisibleEvent theEvent)
        {
            if (theEvent == null || theEvent.uiObject == null)
            {
                Debug.LogError("[ViewerInRoomControlBarController::OnVfbInviteParticipantUiVisibleEvent] Unexpected case.");
                return;
            }

            if (!IsViewCameraAvailable())
            {
                Debug.LogError("[ViewerInRoomControlBarController::OnVfbInviteParticipantUiVisibleEvent] Unexpected case, can't find view camera");
                return;
            }

            Debug.Log(string.Format("[ViewerInRoomControlBarController::OnVfbInviteParticipantUiVisibleEvent] is visible:{0}", theEvent.isVisible));

            if (theEvent.isVisible)
            {
                Debug.Log("[ViewerInRoomControlBarController::OnVfbInviteParticipantUiVisibleEvent] Invite participant UI opened, attach script to follow head.");
                inviteParticipantObject = theEvent.uiObject;

                FaceTransformPositioner positioner = inviteParticipantObject.GetComponent<FaceTransformPositioner>();
                if (positioner == null)
                {
                    positioner = inviteParticipantObject.AddComponent<FaceTransformPositioner>();
                }

                positioner.SetOffset(Vector3.forward * SPAWN_INVITE_PARTICIPANT_UI_OFFSET);
                positioner.SetBackFace(true);
                positioner.SetTargetTransform(viewCamera.transform);

                inviteParticipantObjectVisibleCallback?.Invoke(true);
            }
            else
            {
                inviteParticipantObject = null;

                inviteParticipantObjectVisibleCallback?.Invoke(false);
            }
        }

        private GameObject dynamicSessionInfoObject = null;

        public Action<bool> dynamicSessionInfoObjectVisibleCallback;

        /// <summary>
        /// Positioner pattern at 0.84 ahead of the camera.
        /// </summary>
        private void OnVfbDynamicSessionInfoUiVisibleEvent(VfbDynamicSessionInfoUiVisibleEvent theEvent)
        {
            if (theEvent == null || theEvent.uiObject == null)
            {
                Debug.LogError("[ViewerInRoomControlBarController::OnVfbDynamicSessionInfoUiVisibleEvent] Unexpected case.");
                return;
            }

            if (!IsViewCameraAvailable())
            {
                Debug.LogError("[ViewerInRoomControlBarController::OnVfbDynamicSessionInfoUiVisibleEvent] Unexpected case, can't find view camera");
                return;
            }

            Debug.Log(string.Format("[ViewerInRoomControlBarController::OnVfbDynamicSessionInfoUiVisibleEvent] is visible:{0}", theEvent.isVisible));

            if (theEvent.isVisible)
            {
                Debug.Log("[ViewerInRoomControlBarController::OnVfbDynamicSessionInfoUiVisibleEvent] Dynamic session info UI opened, attach script to follow head.");
                dynamicSessionInfoObject = theEvent.uiObject;

                FaceTransformPositioner positioner = dynamicSessionInfoObject.GetComponent<FaceTransformPositioner>();
                if (positioner == null)
                {
                    positioner = dynamicSessionInfoObject.AddComponent<FaceTransformPositioner>();
                }

                positioner.SetOffset(Vector3.forward * SPAWN_DYNAMIC_SESSION_INFO_UI_OFFSET);
                positioner.SetBackFace(true);
                positioner.SetTargetTransform(viewCamera.transform);

                dynamicSessionInfoObjectVisibleCallback?.Invoke(true);
            }
            else
            {
                dynamicSessionInfoObject = null;

                dynamicSessionInfoObjectVisibleCallback?.Invoke(false);
            }
        }

        /// <summary>
        /// Visible/hidden pattern: the settings panel is parented 0.84 ahead of the camera.
        /// </summary>
        private void OnPDSSettingsPanelVisibleEvent(PDSSettingsPanelVisibleEvent theEvent)
        {
            if (theEvent == null || theEvent.uiObject == null)
            {
                Debug.LogError("[ViewerInRoomControlBarController::OnPDSSettingsPanelVisibleEvent] Unexpected case.");
                return;
            }

            if (!IsViewCameraAvailable())
            {
                Debug.LogError("[ViewerInRoomControlBarController::OnPDSSettingsPanelVisibleEvent] Unexpected case, can't find view camera");
                return;
            }

            Debug.Log(string.Format("[ViewerInRoomControlBarController::OnPDSSettingsPanelVisibleEvent] is visible:{0}", theEvent.isVisible));

            if (theEvent.isVisible)
            {
                Debug.Log("[ViewerInRoomControlBarController::OnPDSSettingsPanelVisibleEvent] Settings panel opened, update transform by viewer.");
                settingPanelObject = theEvent.uiObject;

                settingPanelObject.transform.SetParent(viewCamera.transform);
                settingPanelObject.transform.localEulerAngles = Vector3.zero;
                settingPanelObject.transform.localPosition = SPAWN_SETTING_PANEL_UI_OFFSET;

                settingPanelObjectVisibleCallback?.Invoke(true);
            }
            else
            {
                settingPanelObject = null;

                settingPanelObjectVisibleCallback?.Invoke(false);
            }
        }

        /// <summary>
        /// Parented 0.84 ahead of the camera. The menu's own camera-rig tracking is then switched
        /// off, leaving its placement to the camera parent set here.
        /// </summary>
        private void OnUploadLogMenuVisibleEvent(UploadLogMenuVisibleEvent theEvent)
        {
            if (theEvent == null || theEvent.uiObject == null)
            {
                Debug.LogError("[ViewerInRoomControlBarController::OnUploadLogMenuVisibleEvent] Unexpected case.");
                return;
            }

            if (!IsViewCameraAvailable())
            {
                Debug.LogError("[ViewerInRoomControlBarController::OnUploadLogMenuVisibleEvent] Unexpected case, can't find view camera");
                return;
            }

            Debug.Log(string.Format("[ViewerInRoomControlBarController::OnUploadLogMenuVisibleEvent] is visible:{0}", theEvent.isVisible));

            if (theEvent.isVisible)
            {
                Debug.Log("[ViewerInRoomControlBarController::OnUploadLogMenuVisibleEvent] Upload log panel opened, update transform by viewer.");
                uploadLogPanelObject = theEvent.uiObject;

                uploadLogPanelObject.transform.SetParent(viewCamera.transform);
                uploadLogPanelObject.transform.localEulerAngles = Vector3.zero;
                uploadLogPanelObject.transform.localPosition = SPAWN_UPLOAD_LOG_PANEL_UI_OFFSET;

                UploadLogMenuController uploadLogMenuController = uploadLogPanelObject.GetComponent<UploadLogMenuController>();
                if (uploadLogMenuController != null)
                {
                    uploadLogMenuController.TrackCameraRig(false);
                }

                uploadLogPanelObjectVisibleCallback?.Invoke(true);
            }
            else
            {
                uploadLogPanelObject = null;

                uploadLogPanelObjectVisibleCallback?.Invoke(false);
            }
        }

        /// <summary>
        /// Camera-child pattern with unit scale, 0.7 ahead. The visibility callback is invoked
        /// directly, without the ?. used elsewhere, so the host has to assign it.
        /// </summary>
        private void OnLiveCaptionSelectLanguageOpenedEvent(LiveCaptionSelectLanguageOpenedEvent theEvent)
        {
            if (theEvent == null || theEvent.uiObject == null)
            {
                Debug.LogError("[ViewerInRoomControlBarController::OnLiveCaptionSelectLanguageOpenedEvent] Unexpected case.");
                return;
            }

            if (!IsViewCameraAvailable())
            {
                Debug.LogError("[ViewerInRoomControlBarController::OnLiveCaptionSelectLanguageOpenedEvent] Unexpected case, can't find view camera");
                return;
            }

            Debug.Log("[ViewerInRoomControlBarController::OnLiveCaptionSelectLanguageOpenedEvent] Select Language UI opened, attach script to follow head.");
            liveCaptionSelectLanguageObject = theEvent.uiObject;

            liveCaptionSelectLanguageObject.transform.SetParent(viewCamera.transform);
            liveCaptionSelectLanguageObject.transform.localScale = Vector3.one;
            liveCaptionSelectLanguageObject.transform.localEulerAngles = Vector3.zero;
            liveCaptionSelectLanguageObject.transform.localPosition = SPAWN_LIVE_CAPTION_SELECT_LANGUAGE_OFFSET;

            liveCaptionSelectLanguageObjectVisibleCallback(true);
        }

        /// <summary>
        /// Only the event is checked. The reference is cleared and hidden is reported through the
        /// same directly invoked callback.
        /// </summary>
        private void OnLiveCaptionSelectLanguageClosedEvent(LiveCaptionSelectLanguageClosedEvent theEvent)
        {
            if (theEvent == null)
            {
                Debug.LogError("[ViewerInRoomControlBarController::OnLiveCaptionSelectLanguageClosedEvent] Unexpected case.");
                return;
            }

            liveCaptionSelectLanguageObject = null;

            liveCaptionSelectLanguageObjectVisibleCallback(false);
        }

        /// <summary>
        /// Another player joining or leaving only changes the count shown on the users button.
        /// </summary>
        private void OnOtherPlayerJoinedRoom(OtherPlayerJoinedRoomEvent eventArg)
        {
            UpdateInRoomUsersInfo();
        }

        private void OnOtherPlayerLeftRoom(OtherPlayerLeftRoomEvent eventArg)
        {
            UpdateInRoomUsersInfo();
        }

        /// <summary>
        /// The speaking highlight is shown only while unmuted. The flag is kept either way, so
        /// UpdateMuteIcon(false) can show the highlight if speaking continues.
        /// </summary>
        private void OnVoiceChatLocalPlayerStartedSpeakingEvent(VoiceChatLocalPlayerStartedSpeakingEvent theEvent)
        {
            isSelfSpeaking = true;
            if (!isMute)
            {
                controlBarView.SetSelfSpeakingBackgroundVisible(true);
            }
        }

        /// <summary>
        /// Stopping always hides the highlight, whatever the mute state.
        /// </summary>
        private void OnVoiceChatLocalPlayerStoppedSpeakingEvent(VoiceChatLocalPlayerStoppedSpeakingEvent theEvent)
        {
            isSelfSpeaking = false;
            controlBarView.SetSelfSpeakingBackgroundVisible(false);
        }

        private void OnHostControlBeRequestedToLockTeleportEvent(HostControlBeRequestedToLockTeleportEvent inEvent)
        {
            Debug.Log("[ViewerInRoomControlBarController::OnHostControlBeRequestedToLockTeleportEvent] lock : " + inEvent.isLock.ToString());
            isHostLockTeleport = inEvent.isLock;
        }

        /// <summary>
        /// Locking forces the sitting pose, raising a seat event when a specific seat is given.
        /// Both pose buttons are then disabled with lock icons shown, overriding the states
        /// HandleAvatarStandSitPose has just set. Unlocking keeps the current pose and only
        /// restores button states from isStanding, which also hides the lock icons.
        /// </summary>
        private void OnViewerModeHandleLockToSeatEvent(ViewerModeHandleLockToSeatEvent inEvent)
        {
            Debug.Log("[ViewerInRoomControlBarController::OnViewerModeHandleLockToSeatEvent] isLock : " + inEvent.isLock.ToString());
            if (null == VRMeetingAvatarManager.instance || VRMeetingAvatarManager.instance.HMDHeightAdjuster == null || VRMeetingAvatarManager.instance.SelfAvatar == null)
            {
                Debug.LogError("[ViewerInRoomControlBarController::OnViewerModeHandleLockToSeatEvent] Avatar is null. Do nothing.");
                return;
            }
            if (inEvent.isLock)
            {
                isStanding = false;
                HandleAvatarStandSitPose(false, inEvent.isSpecificSeat, inEvent.seatIndex);

                controlBarView.SetReactSitButtonInteractable(false);
                controlBarView.SetReactStandButtonInteractable(false);
                controlBarView.SetReactStandButtonLockIconVisible(true);
                controlBarView.SetReactSitButtonLockIconVisible(true);
            }
            else
            {
                UpdateStandSitIcon(!isStanding);

            }
        }

        /// <summary>
        /// Emoji locking is delegated to the emoji controller; nothing is locked when none is
        /// assigned.
        /// </summary>
        private void OnHostControlBeRequestedToLockEmojiEvent(HostControlBeRequestedToLockEmojiEvent inEvent)
        {
            Debug.Log("[ViewerInRoomControlBarController::OnHostControlBeRequestedToLockEmojiEvent] lock : " + inEvent.isLock.ToString());
            if (reactEmojiController != null)
            {
                reactEmojiController.OnHostControlBeRequestedToLockEmojiEvent(inEvent.isLock);
            }
        }

        /// <summary>
        /// Only logged; the guest-to-container event changes nothing on the bar.
        /// </summary>
        private void OnVfbHandleGuestToContainerEvent(VfbHandleGuestToContainerEvent theEvent)
        {
            Debug.Log("[ViewerInRoomControlBarController::OnVfbHandleGuestToContainerEvent] Receive user is guest event");
        }

        /// <summary>
        /// The caption window is only recorded, not attached to the camera. The host receives the
        /// object together with true.
        /// </summary>
        private void OnLiveCaptionUiOpenedEvent(LiveCaptionUiOpenedEvent theEvent)
        {
            Debug.Log("[ViewerInRoomControlBarController::OnLiveCaptionUiOpenedEvent]");

            liveCaptionUiObject = theEvent.liveCaptionUiObject;
            liveCaptionUiVisibleCallback?.Invoke(liveCaptionUiObject, true);
        }

        /// <summary>
        /// The reference is cleared first, so the host receives null together with false.
        /// </summary>
        private void OnLiveCaptionUiClosedEvent(LiveCaptionUiClosedEvent theEvent)
        {
            Debug.Log("[ViewerInRoomControlBarController::OnLiveCaptionUiClosedEvent]");
            liveCaptionUiObject = null;
            liveCaptionUiVisibleCallback?.Invoke(liveCaptionUiObject, false);
        }

        /// <summary>
        /// Camera-child pattern with unit scale at the avatar-web offset (0, 0, 0.7).
        /// </summary>
        private void OnAvatarWebPanelOpenEvent(AvatarWebPanelOpenEvent theEvent)
        {
            if (theEvent == null || theEvent.panelController == null)
            {
                Debug.LogError("[ViewerInRoomControlBarController::OnAvatarWebPanelOpenEvent] Unexpected case.");
                return;
            }

            if (!IsViewCameraAvailable())
            {
                Debug.LogError("[ViewerInRoomControlBarController::OnAvatarWebPanelOpenEvent] Unexpected case, can't find view camera");
                return;
            }

            Debug.Log("[ViewerInRoomControlBarController::OnAvatarWebPanelOpenEvent] Avatar web UI opened, attach script to follow head.");
            avatarWebObject = theEvent.panelController.gameObject;

            avatarWebObject.transform.SetParent(viewCamera.transform);
            avatarWebObject.transform.localScale = Vector3.one;
            avatarWebObject.transform.localEulerAngles = Vector3.zero;
            avatarWebObject.transform.localPosition = SPAWN_AVATAR_WEB_PANEL_OFFSET_RATIO;

            avatarWebObjectVisibleCallback?.Invoke(true);
        }

        /// <summary>
        /// The close event must carry its panel controller, or the reference stays set.
        /// </summary>
        private void OnAvatarWebPanelCloseEvent(AvatarWebPanelCloseEvent theEvent)
        {
            if (theEvent == null || theEvent.panelController == null)
            {
                Debug.LogError("[ViewerInRoomControlBarController::OnAvatarWebPanelCloseEvent] Unexpected case.");
                return;
            }

            avatarWebObject = null;
            avatarWebObjectVisibleCallback?.Invoke(false);
        }

        GameObject avatarWebObject;

        public Action<bool> avatarWebObjectVisibleCallback;

        /// <summary>
        /// Camera-child pattern with unit scale at the placed-objects offset (0, 0, 0.7).
        /// </summary>
        private void OnPlacedObjectsListPanelCreatedEvent(PlacedObjectsListPanelCreatedEvent theEvent)
        {
            if (theEvent == null || theEvent.panelObject == null)
            {
                Debug.LogError("[ViewerInRoomControlBarController::OnPlacedObjectsListPanelCreatedEvent] Unexpected case.");
                return;
            }

            if (!IsViewCameraAvailable())
            {
                Debug.LogError("[ViewerInRoomControlBarController::OnPlacedObjectsListPanelCreatedEvent] Unexpected case, can't find view camera");
                return;
            }

            Debug.Log("[ViewerInRoomControlBarController::OnPlacedObjectsListPanelCreatedEvent] Placed objects panel opened");
            placedObjectsPanel = theEvent.panelObject;

            placedObjectsPanel.transform.SetParent(viewCamera.transform);
            placedObjectsPanel.transform.localScale = Vector3.one;
            placedObjectsPanel.transform.localEulerAngles = Vector3.zero;
            placedObjectsPanel.transform.localPosition = SPAWN_PLACED_OBJECTS_PANEL_OFFSET_RATIO;

            placedObjectsPanelVisibleCallback?.Invoke(true);
        }

        /// <summary>
        /// Only the event is checked; the reference is cleared and hidden is reported.
        /// </summary>
        private void OnPlacedObjectsListPanelDestroyedEvent(PlacedObjectsListPanelDestroyedEvent theEvent)
        {
            if (theEvent == null)
            {
                Debug.LogError("[ViewerInRoomControlBarController::OnPlacedObjectsListPanelDestroyedEvent] Unexpected case.");
                return;
            }

            placedObjectsPanel = null;

            placedObjectsPanelVisibleCallback?.Invoke(false);
        }

        private GameObject placedObjectsPanel;

        public Action<bool> placedObjectsPanelVisibleCallback;

        /// <summary>
        /// The transcribe icon follows CaptionManager.IsMeeting whenever the meeting state changes.
        /// </summary>
        private void OnCaptionMeetingStateUpdateEvent(CaptionMeetingStateUpdateEvent theEvent)
        {
            Debug.Log("[ViewerInRoomControlBarController::OnCaptionMeetingStateUpdateEvent]");
            UpdateTranscribeIconVisible();
        }

        /// <summary>
        /// Visibility is updated first. Interactability is touched only while captions are
        /// supported, and the tools grid is re-sized because its column count includes the caption
        /// button.
        /// </summary>
        private void OnCaptionAvailableStateUpdateEvent(CaptionAvailableStateUpdateEvent theEvent)
        {
            Debug.Log("[ViewerInRoomControlBarController::OnCaptionMeetingStateUpdateEvent]");

            controlBarView.SetLiveCaptionButtonVisible(isSupportLiveCaption);
            if (isSupportLiveCaption)
            {
                controlBarView.SetLiveCaptionButtonInteractable(IsAllowLiveCaptionFeature);
            }

            UpdateToolsPanelGridLayoutGroupSize();
        }

        /// <summary>
        /// The address book UI is tracked as the text chat panel and parented under the camera with
        /// unit scale, 0.84 ahead.
        /// </summary>
        private void OnFriendGraphAddressBookOpened(FriendGraphAddressBookOpened theEvent)
        {
            if (theEvent == null || theEvent.uiObject == null)
            {
                Debug.LogError("[ViewerInRoomControlBarController::OnFriendGraphAddressBookOpened] Unexpected case.");
                return;
            }

            if (!IsViewCameraAvailable())
            {
                Debug.LogError("[ViewerInRoomControlBarController::OnFriendGraphAddressBookOpened] Unexpected case, can't find view camera");
                return;
            }

            Debug.Log("[ViewerInRoomControlBarController::OnFriendGraphAddressBookOpened] Placed objects panel opened");
            textChatPanel = theEvent.uiObject;

            textChatPanel.transform.SetParent(viewCamera.transform);
            textChatPanel.transform.localScale = Vector3.one;
            textChatPanel.transform.localEulerAngles = Vector3.zero;
            textChatPanel.transform.localPosition = SPAWN_TEXT_CHAT_PANEL_OFFSET_RATIO;

            textChatPanelVisibleCallback?.Invoke(true);
        }

        /// <summary>
        /// Only the event is checked; the text chat reference is cleared and hidden is reported.
        /// </summary>
        private void OnFriendGraphAddressBookClosed(FriendGraphAddressBookClosed theEvent)
        {
            if (theEvent == null)
            {
                Debug.LogError("[ViewerInRoomControlBarController::OnFriendGraphAddressBookClosed] Unexpected case.");
                return;
            }

            textChatPanel = null;

            textChatPanelVisibleCallback?.Invoke(false);
        }

        private GameObject textChatPanel;

        public Action<bool> textChatPanelVisibleCallback;

        private GameObject whiteboardObject;

        /// <summary>
        /// The whiteboard controller attaches itself via SetAttachParent. Disabling passes a null
        /// parent and a zero offset. Both branches need an available camera, so a disable event
        /// without one leaves the whiteboard attached and still tracked.
        /// </summary>
        private void OnWhiteboardEditModeEnableEvent(WhiteboardEditModeEnableEvent theEvent)
        {
            if (theEvent == null || theEvent.whiteboardController == null)
            {
                Debug.LogError("[ViewerInRoomControlBarController::OnWhiteboardEditModeEnableEvent] Unexpected case.");
                return;
            }

            if (!IsViewCameraAvailable())
            {
                Debug.LogError("[ViewerInRoomControlBarController::OnWhiteboardEditModeEnableEvent] Unexpected case, can't find view camera");
                return;
            }

            Debug.Log(string.Format("[ViewerInRoomControlBarController::OnWhiteboardEditModeEnableEvent] isEnable:{0}", theEvent.isEnable));

            if (theEvent.isEnable)
            {
                Debug.Log("[ViewerInRoomControlBarController::OnWhiteboardEditModeEnableEvent] Whiteboard window opened, attach script to follow head.");
                whiteboardObject = theEvent.whiteboardController.gameObject;

                theEvent.whiteboardController.SetAttachParent(viewCamera.transform, SPAWN_WHITEBOARD_WINDOW_OFFSET);

                whiteboardVisibleCallback?.Invoke(true);
            }
            else
            {
                whiteboardObject = null;

                theEvent.whiteboardController.SetAttachParent(null, Vector3.zero);

                whiteboardVisibleCallback?.Invoke(false);
            }
        }

        public Action<bool> whiteboardVisibleCallback;
        #endregion

        private SavedContentsUiController savedContentsUiController = null;
        public Action<bool> savedContentsPanelVisibleCallback;

        /// <summary>
        /// Closes the tools popup, shrinks the panel to a uniform 0.001 scale and adds or reuses a
        /// positioner 0.6 ahead of the camera. The panel is tracked through its
        /// SavedContentsUiController; if that component is missing, the panel is not counted by
        /// IsAnyPanelVisible.
        /// </summary>
        private void OnInformViewerOpenSavedContentsPanelEvent(InformViewerOpenSavedContentsPanelEvent inEvent)
        {
            Debug.Log("[ViewerInRoomControlBarController::OnInformViewerOpenSavedContentsPanelEvent][Enter]");
            if (null == inEvent || null == inEvent.savedContentsPanel)
            {
                Debug.LogError("[ViewerInRoomControlBarController::OnInformViewerOpenSavedContentsPanelEvent] Input event is null.");
                return;
            }

            if (!IsViewCameraAvailable())
            {
                Debug.LogError("[ViewerInRoomControlBarController::OnInformViewerOpenSavedContentsPanelEvent] Unexpected case, can't find view camera");
                return;
            }

            SetToolsPanelVisible(false);
            inEvent.savedContentsPanel.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
            savedContentsUiController = inEvent.savedContentsPanel.GetComponent<SavedContentsUiController>();
            FaceTransformPositioner positioner = inEvent.savedContentsPanel.gameObject.GetComponent<FaceTransformPositioner>();
            if (positioner == null)
            {
                positioner = inEvent.savedContentsPanel.gameObject.AddComponent<FaceTransformPositioner>();
            }

            positioner.SetOffset(Vector3.forward * 0.6f);
            positioner.SetBackFace(true);
            positioner.SetTargetTransform(viewCamera.transform);

            savedContentsPanelVisibleCallback?.Invoke(true);

        }


        /// <summary>
        /// Only the event is checked; the controller reference is cleared and hidden is reported.
        /// </summary>
        private void OnInformViewerCloseSavedContentsPanelEvent(InformViewerCloseSavedContentsPanelEvent inEvent)
        {
            if (null == inEvent)
            {
                Debug.LogError("[ViewerInRoomControlBarController::OnInformViewerCloseSavedContentsPanelEvent] Input event is null.");
                return;
            }

            savedContentsUiController = null;
            savedContentsPanelVisibleCallback?.Invoke(false);

        }

        #region Own private functions
        /// <summary>
        /// The local user and the fallback icon are handed to the view, which chooses the picture.
        /// It does nothing while the data manager or its users data is missing.
        /// </summary>
        private void UpdateSelfProfileTexture()
        {
            Debug.Log("[ViewerInRoomControlBarController::UpdateSelfProfileTexture]");
            if (VRMeetingDataManager.instance == null || VRMeetingDataManager.instance.UsersData == null)
            {
                Debug.Log("[ViewerInRoomControlBarController::UpdateSelfProfileTexture] Unexpected case.");
                return;
            }
            User selfUser = VRMeetingDataManager.instance.UsersData.Me;

            controlBarView.SetupAvatarTexture(selfUser, defaultAvatarIcon);
        }

        /// <summary>
        /// Count is the online-user array length plus one for the local user. Example: 4 entries
        /// give 5, and a null array gives 1. Nothing is updated while data or view is missing.
        /// </summary>
        private void UpdateInRoomUsersInfo()
        {
            if (VRMeetingDataManager.instance == null || VRMeetingDataManager.instance.UsersData == null || controlBarView == null)
            {
                return;
            }

            int totalInRoomUserCount = 1;
            if (VRMeetingDataManager.instance.UsersData.AllOnlineUsers != null)
            {
                totalInRoomUserCount = VRMeetingDataManager.instance.UsersData.AllOnlineUsers.Length + 1;
            }

            controlBarView.SetInRoomUsersCountText(totalInRoomUserCount);
        }

        /// <summary>
        /// Does nothing without the view or the CaptionManager singleton; otherwise the icon
        /// follows IsMeeting.
        /// </summary>
        private void UpdateTranscribeIconVisible()
        {
            if (controlBarView == null || CaptionManager.instance == null)
            {
                return;
            }
            bool isMeeting = CaptionManager.instance.IsMeeting();
            controlBarView.SetTranscribeIconVisible(isMeeting);
        }

        /// <summary>
        /// The unread dot stays visible until the text chat tutorial has been marked passed.
        /// </summary>
        private void UpdateTextChatStatusIconVisible()
        {
            bool isUnReadDotVisible = !PDSSettingsUtils.GetVFBTextChatTutorialPassed();

            controlBarView.SetTextChatStatusIconVisible(isUnReadDotVisible);
        }

        /// <summary>
        /// Uses the HMD head object, not viewCamera. The position is 0.6 units along head forward;
        /// for example, a head at (0, 1.6, 0) facing +z gives (0, 1.6, 0.6). LookRotation with only
        /// a forward vector uses world up, so head roll is dropped.
        /// </summary>
        private void GetTargetPanelPosAndQuaterion(out Vector3 pos, out Quaternion rotation)
        {
            Transform headTransform = VRSystem.instance.HmdManager.CameraHeadObj.transform;

            pos = headTransform.position + (headTransform.forward * 0.6f);
            rotation = Quaternion.LookRotation(headTransform.forward);
        }

        /// <summary>
        /// Exact type comparison, so a subclass of the file browser controller is not treated as a
        /// file browser.
        /// </summary>
        private bool IsFileBrowserPanel(PDSPanelBaseController basePanel)
        {
            return (basePanel.GetType() == typeof(PDSPanelFileBrowserController));
        }

        /// <summary>
        /// Exact type comparison, like IsFileBrowserPanel.
        /// </summary>
        private bool IsHostControlPanel(PDSPanelBaseController basePanel)
        {
            return (basePanel.GetType() == typeof(PDSPanelHostControlController));
        }

        /// <summary>
        /// Every open or close also refreshes the caption button highlight from the caption
        /// window's active state. Nothing happens at all without the view.
        /// </summary>
        private void SetToolsPanelVisible(bool isVisible)
        {
            if (controlBarView != null)
            {
                controlBarView.SetLiveCaptionButtonHightlight(liveCaptionUiObject != null ? liveCaptionUiObject.activeSelf : false);
                controlBarView.SetToolsPanelVisible(isVisible);

                if (isVisible == false)
                {
                    // make sure do not switch UI sprite while not hovering
                    isToolsPanelFileBrowserButtonHovering = false;
                    isToolsPanelWebViewButtonHovering = false;
                    isToolsPanelRemoteDesktopButtonHovering = false;
                    isToolsPanelSettingButtonHovering = false;

                    isToolsPanelSharedItemsButtonHovering = false;
                    isToolsPanelLiveCaptionButtonHovering = false;
                }
            }
        }

        /// <summary>
        /// Column count starts at 2 and adds one per supported tool. With the three fixed flags
        /// true it is 5 while captions are supported and 4 otherwise.
        /// </summary>
        private void UpdateToolsPanelGridLayoutGroupSize()
        {
            int webButtonConstraintCount = 2;
            webButtonConstraintCount += isSupportFileBrowser ? 1 : 0;
            webButtonConstraintCount += isSupportWebView ? 1 : 0;
            webButtonConstraintCount += isSupportRemoteDesktop ? 1 : 0;
            webButtonConstraintCount += isSupportLiveCaption ? 1 : 0;
            controlBarView.SetToolsPanelGridLayoutGroupConstraintCount(webButtonConstraintCount);
        }

        /// <summary>
        /// The dialog is instantiated under this object's transform. It returns null when no prefab
        /// is assigned or the instance lacks the tutorial component.
        /// </summary>
        private ViewerVfbTutorialPanelGeneralController GenertateTutorialDialog()
        {
            if (tutorialDialogPrefab == null)
            {
                return null;
            }
            VRMeeting.NoneVR.Tutorial.ViewerVfbTutorialPanelGeneralController tempTutorialDialog = null;
            GameObject go = GameObject.Instantiate(tutorialDialogPrefab, transform);
            if (go != null)
            {
                tempTutorialDialog = go.GetComponent<ViewerVfbTutorialPanelGeneralController>();
            }
            return tempTutorialDialog;
        }

        /// <summary>
        /// Public so the host can force re-localization. It is also run from OnEnable and, for
        /// language setting changes, via the settings handler.
        /// </summary>
        public void OnLanguageChange()
        {
            if (controlBarView != null)
            {
                controlBarView.OnLanguageChange();
            }
            else
            {
                Debug.LogWarning("[ViewerInRoomControlBarController::OnLanguageChange] Can't find view.");
            }
        }

        /// <summary>
        /// Ignores a null object and skips SetActive when the state already matches.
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
        #endregion
    }
}
