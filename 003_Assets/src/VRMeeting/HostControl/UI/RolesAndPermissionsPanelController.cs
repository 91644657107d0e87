/*
 * Builds and drives the host-control panel, which holds a row for the local user, a row for each
 * online user, an optional list of invited users, a set of room-wide lock buttons, confirmation
 * dialogs for per-user actions and a username search. Start wires the dialogs and requests the
 * host list. That response fills the space-owner map and the invited rows, then calls
 * InitialPanel, which creates the self row, works out meIsHost, builds the online rows and sets
 * isInitialized. Most handlers skip their event until isInitialized is set. A lock click writes
 * statusData, refreshes the buttons and raises HostControlUiTriggerLockEvent. A loading overlay
 * stays up while any command in waitRequestList is still pending.
 */
using System.Collections;
using System.Collections.Generic;
using CommonComponent;
using UnityEngine;
using SmartLocalization;
using UnityEngine.Events;
using VRMeeting;
using VRMeeting.Events;
using VRMeeting.Events.HostControl;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Events.Multiplayer.HostControl;
using VRMeeting.Events.RoomDataEvents;
using VRMeeting.Events.UI;
using VRMeeting.Events.UserName;
using VRMeeting.Events.VoiceChat;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Events.Annotation;
using VRMeeting.Events.Draw3D;
using VRMeeting.Events.ModelInteraction;
using VRMeeting.Events.PDS;
using VRMeeting.Events.PDS.UI.ContentWindow;
using VRMeeting.Events.PlacedObjects;
using VRMeeting.Events.SyncMenu;
using VRMeeting.Events.AvatarEvents;
using VRMeeting.Events.AssembleGroup;
using VRMeeting.GroupTeleportSummon;
using VRMeeting.Multiplayer;
using VRMeeting.Session;
using VRMeeting.Users;
using VRMeeting.Altatro;
using VRMeeting.Altatro.VFB.OMC;
using VRMeeting.Data;
using VRMeeting.Altatro.DynamicSession;
using VRMeeting.TimeUtils;
using VRMeeting.PrivateTalk;
using VRMeeting.SyncUiObj;
using VRMeeting.Menu;

namespace VRMeeting.HostControl.UI
{
    /// <summary>
    /// The controller of "Roles And Permissions Panel".
    /// You can find many features that can only be used by hosts.
    /// </summary>
    public class RolesAndPermissionsPanelController : MonoBehaviour
    {
        //
        // CONSTANTS
        //
        private static readonly string TAG = "RolesAndPermissionsPanelController";

        /// <summary>
        /// Localisation keys for the member-list title. UpdateRoomUserNumber uses the session key
        /// while isInDynamicSession is true and the space key otherwise.
        /// </summary>
        private const string SpaceMemberListTitleKey = "STRING_RolesPermission_SpaceUserList_Title";
        private const string SessionMemberListTitleKey = "STRING_RolesPermission_SessionUserList_Title";
        /// <summary>
        /// Localisation key for the invited-list title, looked up again whenever the invited count
        /// is redrawn.
        /// </summary>
        private const string InvitedMemberListTitleKey = "STRING_RolesPermission_InvitedList_Title";
        /// <summary>
        /// Passed in place of a user id in each room-wide HostControlUiTriggerLockEvent. Per-user
        /// locks from OnUserLockBtnClick pass the real user id in that slot.
        /// </summary>
        private const string LockAll = "all";
        //
        // INSPECTOR SETTINGS
        //
        [SerializeField]
        private RolesAndPermissionsPanelView panelView = null;
        /// <summary>
        /// Dialog for one user's individual locks. Start hands it OnUserLockBtnClick, which turns
        /// its toggles into per-user lock events.
        /// </summary>
        [SerializeField]
        private IndividualControlDialogCtrl individualControlDialogCtrl = null;
        /// <summary>
        /// Confirmation dialogs for granting and removing co-owner rights. Their callbacks receive
        /// the target user id and only raise an event.
        /// </summary>
        [SerializeField]
        private CommonDialogCtrl assignCoOwnerDialogCtrl = null;
        [SerializeField]
        private CommonDialogCtrl removeCoOwnerDialogCtrl = null;
        /// <summary>
        /// Shared by the single-user and remove-all flows. Which one runs depends on whether the id
        /// it hands back to OnKickUser is empty.
        /// </summary>
        [SerializeField]
        private KickUserDialogCtrl kickUserDialogCtrl = null;
        /// <summary>
        /// Shown to non-hosts by OnClearObjectBtnClick. The host variant below is shown instead
        /// when meIsHost is true, and both report to OnClearObject.
        /// </summary>
        [SerializeField]
        private CommonDialogCtrl clearSelfObjectDialogCtrl = null;//clean ur room publish window & snap shot
        /// <summary>
        /// Host-side clear dialog. Through OnClearObject, an empty id from it starts the
        /// server-side clear of the whole room.
        /// </summary>
        [SerializeField]
        private ClearObjectDialogCtrl clearObjectDialogCtrl = null;
        /// <summary>
        /// Confirmation for starting a private talk with one user. On confirm it calls
        /// OnPrivateTalk with that user's id.
        /// </summary>
        [SerializeField]
        private DontShowAgainDialogCtrl privateTalkDialogCtrl = null;
        /// <summary>
        /// Instantiated for the self row, for each online user and for each invited user. All three
        /// kinds of row share RolesAndPermissionsUserItemCtrl.
        /// </summary>
        [SerializeField]
        private GameObject userItemPrefab = null;
        /// <summary>
        /// Parent searched once in Start by SetupRoomLockBtns to find the room-wide lock buttons.
        /// </summary>
        [SerializeField]
        private Transform lockBtnRoot = null;
        /// <summary>
        /// Decides which row RectTransforms are inside the scroll viewport. Only rows it reports as
        /// visible are enabled.
        /// </summary>
        [SerializeField]
        private PDSUGUIViewportHelper viewportHelper = null;
        /// <summary>
        /// Receives the owner map and host status at initialisation and is updated on every host
        /// change.
        /// </summary>
        [SerializeField]
        private TranscribeUIController transcribeUIController = null;
        //
        // PRIVATE MEMBERS
        //
        // From Native
        private Dictionary<string, VfbOwnerInfoBasic> spaceOwnerMap = new Dictionary<string, VfbOwnerInfoBasic>();
        /// <summary>
        /// Room-wide lock flags. A non-null payload from the status event replaces it, and room
        /// lock clicks change it locally before the matching event is sent.
        /// </summary>
        private HostControlStatusData statusData = new HostControlStatusData();
        /// <summary>
        /// Maps each lock command to its room-wide button. If two buttons share a command, only the
        /// first one found is kept.
        /// </summary>
        private Dictionary<HostControlCommand, RolesAndPermissionsLockBtnCtrl> lockBtnTable = new Dictionary<HostControlCommand, RolesAndPermissionsLockBtnCtrl>();
        /// <summary>
        /// Rows for users reported online, keyed by profile id. The self row is created separately
        /// in InitialPanel and kept in selfItem.
        /// </summary>
        private Dictionary<string, RolesAndPermissionsUserItemCtrl> userItemTable = new Dictionary<string, RolesAndPermissionsUserItemCtrl>();
        /// <summary>
        /// Per-user lock data from the last HostControlUpdateUiIndUserEvent. It stays null until
        /// the first such event, so each lookup checks for null first.
        /// </summary>
        private Dictionary<string, HostControlIndividualUserData> individualUsersData = null;
        /// <summary>
        /// Commands still waiting for a server reply. While it holds any entry, ShowLoadingObj
        /// refuses to hide the overlay.
        /// </summary>
        private List<HostControlCommand> waitRequestList = new List<HostControlCommand>();
        /// <summary>
        /// Row for the local user. Created in InitialPanel and never placed in userItemTable.
        /// </summary>
        private RolesAndPermissionsUserItemCtrl selfItem;
        /// <summary>
        /// Handle of the pending delayed visibility pass, so that a new request can cancel the old
        /// one.
        /// </summary>
        private Coroutine updateItemVisibleCoroutine = null;
        /// <summary>
        /// Whether the local user may use host controls. First set in InitialPanel, then flipped by
        /// the co-host assign and unassign events.
        /// </summary>
        private bool meIsHost = false;
        /// <summary>
        /// Room capacity taken from the current room data and shown next to the member count.
        /// </summary>
        private int roomCapacityNum = 0;
        /// <summary>
        /// Rows for invited users, keyed by account id. They are shown offline and cannot be
        /// controlled.
        /// </summary>
        private Dictionary<string, RolesAndPermissionsUserItemCtrl> invitedUserItemTable = new Dictionary<string, RolesAndPermissionsUserItemCtrl>();
        /// <summary>
        /// True when the host-list response carried at least one invited user. It decides the list
        /// title and whether the invited list is shown.
        /// </summary>
        private bool isInDynamicSession = false;
        /// <summary>
        /// Set at the end of InitialPanel. Until then, avatar, leave, status and resume events are
        /// skipped.
        /// </summary>
        private bool isInitialized = false;
        /// <summary>
        /// The one row whose extra-actions dialog is open, so that opening another row's dialog can
        /// close it first.
        /// </summary>
        private RolesAndPermissionsUserItemCtrl currentOpenUserItem;
        /// <summary>
        /// True when the host-list response reported at least one role for the local user.
        /// </summary>
        private bool isAllowToAssembleGroup = false;
        /// <summary>
        /// Handle of the endless private-talk polling loop. OnCloseBtnClick stops it.
        /// </summary>
        private Coroutine checkPrivateTalkCoroutine;
        /// <summary>
        /// Copied from the host-list response. A public space, like a container meeting, turns off
        /// the last flag passed to the transcribe controller.
        /// </summary>
        private bool isInPublicSpace;
        
        // Search Function
        [Space]
        [Header("Search Function")]
        [SerializeField]
        private BaseKeyBoardSpawner keyboardSpawner = null;
        
        /// <summary>
        /// Disabled by InitialSearchFunction when the app runs in non-VR mode.
        /// </summary>
        [SerializeField]
        private MultiKeyboardTransHandler multiKeyboardTransHelper = null;
        
        /// <summary>
        /// True from the first accepted search until StopSearch. It changes how the member count is
        /// shown and makes RefreshAllUserItem re-run the filter.
        /// </summary>
        private bool isInSearchMode = false;
        private const string DefaultSearchKey = "STRING_RolesPermission_SearchFieldHint";
        /// <summary>
        /// Keyword of the search currently applied. A new search with the same text is rejected.
        /// </summary>
        private string searchKeyword = string.Empty;
        /// <summary>
        /// Text typed on the non-VR keyboard. OnViewerCanvasEnterKeyPressed reads the field only
        /// when this cache is non-empty.
        /// </summary>
        private string viewerKeyboardCache = string.Empty;
        /// <summary>
        /// Rows that matched the current keyword. In search mode their count replaces the normal
        /// member count.
        /// </summary>
        private List<RolesAndPermissionsUserItemCtrl> searchedUsers = new List<RolesAndPermissionsUserItemCtrl>();
        
        /// <summary>
        /// Subscribes the panel's handlers and registers the pause callback, then announces menu
        /// focus and a telemetry open. OnDisable undoes each step. The host-list listener is added
        /// in Start instead, because that request is made only once.
        /// </summary>
        private void OnEnable()
        {
            Debug.Log($"[{TAG}::OnEnable]");
            EventBus.StartListeningEvent<HostControlRequestUiShowLoadingEvent>(OnHostControlRequestUiShowLoadingEvent);
            EventBus.StartListeningEvent<CreateAvatarEvent>(OnCreateAvatarEvent);
            EventBus.StartListeningEvent<OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);
            EventBus.StartListeningEvent<HostControlUpdateUiRoomScaleBtnStatusEvent>(OnHostControlUpdateUiRoomScaleBtnStatusEvent);
            EventBus.StartListeningEvent<HostControlUpdateUiIndUserEvent>(OnHostControlUpdateIndUserUiEvent);
            EventBus.StartListeningEvent<VRMeetingMultiplayerUserIsHostChangeEvent>(OnVRMeetingMultiplayerUserIsHostChangeEvent);
            EventBus.StartListeningEvent<VRMeetingMultiplayerHostControlBeAssignedCoHostEvent>(OnBeAssignedCoHostEvent);
            EventBus.StartListeningEvent<VRMeetingMultiplayerHostControlBeUnAssignedCoHostEvent>(OnBeUnAssignedCoHostEvent);
            EventBus.StartListeningEvent<PDSHostControlOpenPopupDialogEvent>(OnHostControlOpenPopupDialogEvent);
            EventBus.StartListeningEvent<PDSHostControlClosePopupDialogEvent>(OnHostControlClosePopupDialogEvent);
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChanged);
            EventBus.StartListeningEvent<UpdateUserNameEvent>(OnUpdateUserName);
            EventBus.StartListeningEvent<VRMeetingMultiplayerUpdateUserNameEvent>(OnOtherUserUpdateUserName);
            EventBus.StartListeningEvent<VRMeetingMultiplayerOtherUserPlayerIsGuestChangedEvent>(OnOtherUserUpdateIsGuest);
            EventBus.StartListeningEvent<VRMeetingMultiplayerOtherUserPlayerIsExternalGuestChangedEvent>(OnOtherUserUpdateIsExternalGuest);
            EventBus.StartListeningEvent<VoiceChatLocalPlayerMuteStateChangedEvent>(OnMuteStatusChanged);
            EventBus.StartListeningEvent<VRMeetingMultiplayerOtherPlayerMuteStateChangedEvent>(OnOtherPlayerMuteStatusChanged);
            EventBus.StartListeningEvent<VfbHostControlSessionStartEvent>(OnVfbHostControlSessionStartEvent);
            EventBus.StartListeningEvent<VfbHostControlAllSessionEndEvent>(OnVfbHostControlAllSessionEndEvent);
            
            // The lifecycle manager may not exist. When it does, the pause callback lets the panel
            // resync after the app resumes.
            if (null != VRMeetingAppLifeCycleManager.instance)
            {
                VRMeetingAppLifeCycleManager.instance.RegisterApplicationPauseCallback(
                    VRMeetingAppLifeCyclePriority.HostControlMenuController,
                    OnApplicationPauseCallback);
            }
            EventBus.TriggerEvent(new MenuFocusEvent(gameObject.name));
            EventBus.TriggerEvent(new HostControlTelemetryOpenUiEvent());
        }
        
        /// <summary>
        /// Mirror of OnEnable. It also announces loss of menu focus and a telemetry close.
        /// </summary>
        private void OnDisable()
        {
            Debug.Log($"[{TAG}::OnDisable]");
            EventBus.StopListeningEvent<HostControlRequestUiShowLoadingEvent>(OnHostControlRequestUiShowLoadingEvent);
            EventBus.StopListeningEvent<CreateAvatarEvent>(OnCreateAvatarEvent);
            EventBus.StopListeningEvent<OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);
            EventBus.StopListeningEvent<HostControlUpdateUiRoomScaleBtnStatusEvent>(OnHostControlUpdateUiRoomScaleBtnStatusEvent);
            EventBus.StopListeningEvent<HostControlUpdateUiIndUserEvent>(OnHostControlUpdateIndUserUiEvent);
            EventBus.StopListeningEvent<VRMeetingMultiplayerUserIsHostChangeEvent>(OnVRMeetingMultiplayerUserIsHostChangeEvent);
            EventBus.StopListeningEvent<VRMeetingMultiplayerHostControlBeAssignedCoHostEvent>(OnBeAssignedCoHostEvent);
            EventBus.StopListeningEvent<VRMeetingMultiplayerHostControlBeUnAssignedCoHostEvent>(OnBeUnAssignedCoHostEvent);
            EventBus.StopListeningEvent<PDSHostControlOpenPopupDialogEvent>(OnHostControlOpenPopupDialogEvent);
            EventBus.StopListeningEvent<PDSHostControlClosePopupDialogEvent>(OnHostControlClosePopupDialogEvent);
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChanged);
            EventBus.StopListeningEvent<UpdateUserNameEvent>(OnUpdateUserName);
            EventBus.StopListeningEvent<VRMeetingMultiplayerUpdateUserNameEvent>(OnOtherUserUpdateUserName);
            EventBus.StopListeningEvent<VRMeetingMultiplayerOtherUserPlayerIsGuestChangedEvent>(OnOtherUserUpdateIsGuest);
            EventBus.StopListeningEvent<VRMeetingMultiplayerOtherUserPlayerIsExternalGuestChangedEvent>
                (OnOtherUserUpdateIsExternalGuest);
            EventBus.StopListeningEvent<VoiceChatLocalPlayerMuteStateChangedEvent>(OnMuteStatusChanged);
            EventBus.StopListeningEvent<VRMeetingMultiplayerOtherPlayerMuteStateChangedEvent>(OnOtherPlayerMuteStatusChanged);
            // Also removes the host-list listener added in Start, which covers a panel disabled
            // before that reply arrives. The handler removes itself too, so removing it twice does
            // no harm.
            EventBus.StopListeningEvent<VfbHostControlResponseHostListEvent>(OnHostControlResponseHostList);
            EventBus.StopListeningEvent<VfbHostControlSessionStartEvent>(OnVfbHostControlSessionStartEvent);
            EventBus.StopListeningEvent<VfbHostControlAllSessionEndEvent>(OnVfbHostControlAllSessionEndEvent);
            
            if (null != VRMeetingAppLifeCycleManager.instance)
            {
                VRMeetingAppLifeCycleManager.instance.UnregisterApplicationPauseCallback(
                    VRMeetingAppLifeCyclePriority.HostControlMenuController,
                    OnApplicationPauseCallback);
            }
            EventBus.TriggerEvent(new MenuLeaveFocusEvent(gameObject.name));
            EventBus.TriggerEvent(new HostControlTelemetryCloseUiEvent());
        }

        /// <summary>
        /// Startup order matters. The lock-button table must be filled before InitialPanel walks
        /// it, and the dialogs must have callbacks before any row can open them. After that the
        /// host list is requested, and the loading overlay stays up until the first status update.
        /// </summary>
        private void Start()
        {
            Debug.Log($"[{TAG}::Start]");
            panelView.SetMobileCloseBtnActive(false);
            panelView.SetCloseBtnActive(true);

            SetupRoomLockBtns();

            individualControlDialogCtrl.Initialize(OnUserLockBtnClick);
            assignCoOwnerDialogCtrl.Initialize(OnAssignCoOwner);
            removeCoOwnerDialogCtrl.Initialize(OnRemoveCoOwner);
            kickUserDialogCtrl.Initialize(OnKickUser);
            clearSelfObjectDialogCtrl.Initialize(OnClearObject);
            clearObjectDialogCtrl.Initialize(OnClearObject);
            privateTalkDialogCtrl.Initialize(OnPrivateTalk);

            InitialSearchFunction();
            
            // Subscribing before the request is raised means a reply dispatched during
            // TriggerEvent is still received.
            EventBus.StartListeningEvent<VfbHostControlResponseHostListEvent>(OnHostControlResponseHostList);
            EventBus.TriggerEvent(new VfbHostControlRequestHostListEvent());

            // The overlay is hidden by OnHostControlUpdateUiRoomScaleBtnStatusEvent, which can
            // only run after InitialPanel has requested status data.
            ShowLoadingObj(true);
        }

        /// <summary>
        /// Clear users' published window & camera snap
        /// </summary>
        public void OnClearObjectBtnClick()
        {
            // Both dialogs are given the local user. Only the chosen dialog differs: hosts get the
            // clear dialog and everyone else the self-clear dialog.
            Debug.Log($"[{TAG}::OnClearObjectBtnClick]");
            User selfUser = VRMeetingDataManager.instance.UsersData.Me;
            if (meIsHost)
            {
                clearObjectDialogCtrl.Open();
                clearObjectDialogCtrl.SetUser(selfUser);
            }
            else
            {
                clearSelfObjectDialogCtrl.Open();
                clearSelfObjectDialogCtrl.SetUser(selfUser);
            }
        }

        /// <summary>
        /// Kick all GUEST users
        /// </summary>
        public void OnRemoveAllBtnClick()
        {
            // The user is cleared before opening. OnKickUser treats a null or empty id as the
            // remove-all-guests case, so this button never targets one person.
            Debug.Log($"[{TAG}::OnRemoveAllBtnClick]");
            kickUserDialogCtrl.SetUser(null);
            kickUserDialogCtrl.Open("HostRemoveAllUsersDialog");
        }

        /// <summary>
        /// Close panel and destroy gameobject
        /// </summary>
        public void OnCloseBtnClick()
        {
            // Stops both coroutines before destroying the object, then raises the panel-closed
            // events. The assemble, separate, placed-object and session start or end paths all
            // close the panel through this method.
            Debug.Log($"[{TAG}::OnCloseBtnClick]");
            if (updateItemVisibleCoroutine != null)
            {
                StopCoroutine(updateItemVisibleCoroutine);
                updateItemVisibleCoroutine = null;
            }

            if (checkPrivateTalkCoroutine != null)
            {
                StopCoroutine(checkPrivateTalkCoroutine);
                checkPrivateTalkCoroutine = null;
            }
            
            EventBus.TriggerEvent(new RolesAndPermissionPanelClosedEvent(this));
            EventBus.TriggerEvent(new PDSClosePanelEvent(PDSClosePanelEvent.PanelType.HostControlPanel));
            Destroy(gameObject);
        }

        /// <summary>
        /// Values outside the normalised 0 to 1 range are ignored. For example, 1.05 returns
        /// without scheduling a visibility pass, while 0.4 schedules one.
        /// </summary>
        public void OnContactListScrollValueChanged(float value)
        {
            if (value > 1 || value < 0)
            {
                return;
            }
            UpdateUserItemVisible();
        }
        
        /// <summary>
        /// Show extension menu
        /// </summary>
        public void OnOptionMenuClick()
        {
            // Acts as a toggle. A second click only hides the menu, and each opening first
            // re-checks whether the separate-group entry is allowed.
            if (panelView.IsOptionMenuActive)
            {
                panelView.SetOptionMenuRootActive(false);
                return;
            }
            panelView.EnableSeparateGroupIfAllowed();
            panelView.SetOptionMenuRootActive(true);
        }

        /// <summary>
        /// Open assemble group panel
        /// </summary>
        public void OnAssembleGroupBtnClick()
        {
            // The panel is closed before the assemble-group panel is asked to open, so the two are
            // never shown at the same time.
            OnCloseBtnClick();
            EventBus.TriggerEvent<OpenOrCloseAssembleGroupPanelEvent>(new OpenOrCloseAssembleGroupPanelEvent());
        }

        /// <summary>
        /// Separate group
        /// </summary>
        public void OnSeparateGroupBtnClick()
        {
            // Closes this panel, then calls SeparateGroup on GroupTeleportSummonDevice.
            OnCloseBtnClick();
            GroupTeleportSummonDevice.SeparateGroup();
        }

        /// <summary>
        /// Opened placed object list panel.
        /// </summary>
        public void OnPlacedObjectBtnClick()
        {
            // The panel is destroyed before the list panel is requested. The role flags and this
            // object's transform are read afterwards, because Destroy takes effect only at the end
            // of the frame.
            Debug.Log($"[{TAG}::OnPlacedObjectBtnClick]");
            OnCloseBtnClick();
            // Prepare parameters
            var meUser = VRMeetingDataManager.instance.UsersData.Me;
            var meIsSpaceOwner = IsSpaceOwner(meUser);
            // A guest never counts as co-owner here, even if IsHost is true.
            var meIsCoOwner = !meUser.IsGuest && meUser.IsHost; // In code base, Host == Co-owner
            Debug.Log($"[{TAG}::OnPlacedObjectBtnClick] meIsSpaceOwner: {meIsSpaceOwner}  meIsCoOwner: {meIsCoOwner}");
            // Despite the names, these hold the panel's world position and rotation, and both are
            // passed unchanged into the event.
            var curSortingLayer = gameObject.transform.position;
            var curSortingOrder = gameObject.transform.rotation;
            // Send event
            EventBus.TriggerEvent(new CreatePlacedObjectsListPanelEvent(meIsSpaceOwner, meIsCoOwner, curSortingLayer, curSortingOrder));
        }

        //
        // EVENT LISTENERS
        //

        private void OnHostControlRequestUiShowLoadingEvent(HostControlRequestUiShowLoadingEvent inEvent)
        {
            // The None command carries no pending request and is ignored. Show adds the command at
            // most once. Hide removes it and drops the overlay only when nothing is pending. For
            // example, with LockUseMic and LockTeleport pending, hiding LockUseMic leaves one
            // entry and the overlay stays up.
            if (inEvent.command == HostControlCommand.None)
            {
                return;
            }
            
            if (inEvent.show)
            {
                if (!waitRequestList.Contains(inEvent.command))
                {
                    waitRequestList.Add(inEvent.command);
                }
                ShowLoadingObj(true);
            }
            else
            {
                if (waitRequestList.Contains(inEvent.command))
                {
                    waitRequestList.Remove(inEvent.command);
                }
                
                if (waitRequestList.Count <= 0)
                {
                    ShowLoadingObj(false);
                }
            }
        }
        
        /// <summary>
        /// Remote avatars only. The local avatar is ignored, and nothing happens before
        /// initialisation.
        /// </summary>
        private void OnCreateAvatarEvent(CreateAvatarEvent inEvent)
        {
            if (inEvent.isLocal)
            {
                return;
            }

            if (!isInitialized)
            {
                Debug.LogWarning($"[{TAG}::OnCreateAvatarEvent] Not initialzed and skip event!");
                return;
            }
            var userId = inEvent.avatarController.UserId;
            Debug.Log($"[{TAG}::OnCreateAvatarEvent] User id : {userId}");
            // Rebuilds the whole list instead of adding one row, which also refreshes counts,
            // order and search matches. Fresh per-user lock data is then requested for the
            // newcomer.
            RefreshAllUserItem();
            EventBus.TriggerEvent(new HostControlRetrieveIndUserDataEvent());
        }
        
        /// <summary>
        /// Any dialog or open row menu tied to the departing user is closed before the refresh
        /// removes that user's row.
        /// </summary>
        private void OnOtherPlayerLeftRoom(OtherPlayerLeftRoomEvent inEvent)
        {
            if (!isInitialized)
            {
                Debug.LogWarning($"[{TAG}::OnOtherPlayerLeftRoom] Not initialzed and skip event!");
                return;
            }
            
            Debug.Log($"[{TAG}::OnOtherPlayerLeftRoom] User id : {inEvent.user.Profile.Id}");
            if (individualControlDialogCtrl.IsOpened 
                && individualControlDialogCtrl.CurrentUserId == inEvent.user.Profile.Id)
            {
                individualControlDialogCtrl.Close();
            }

            if (currentOpenUserItem != null && currentOpenUserItem.CurrentUserId == inEvent.user.Profile.Id)
            {
                currentOpenUserItem.CloseMoreCtrlDialog();
                currentOpenUserItem = null;
            }

            if (privateTalkDialogCtrl.IsOpened 
                && privateTalkDialogCtrl.CurrentUserId == inEvent.user.Profile.Id)
            {
                privateTalkDialogCtrl.Close();
            }

            // RefreshAllUserItem finds the leaving user missing from the online list and destroys
            // the row.
            RefreshAllUserItem();
        }
        
        /// <summary>
        /// Applies the server's room-wide lock state to all ten buttons, then asks for per-user
        /// data, which arrives through OnHostControlUpdateIndUserUiEvent.
        /// </summary>
        private void OnHostControlUpdateUiRoomScaleBtnStatusEvent(HostControlUpdateUiRoomScaleBtnStatusEvent inEvent)
        {
            Debug.Log($"[{TAG}::OnHostControlUpdateUiRoomScaleBtnStatusEvent] inEvent.statusData : {inEvent.statusData}");

            if (!isInitialized)
            {
                Debug.LogWarning($"[{TAG}::OnHostControlUpdateUiRoomScaleBtnStatusEvent] Not initialzed and skip event!");
                return;
            }
            
            // A null payload keeps the previous statusData, so the buttons are redrawn from the
            // last known state.
            if (inEvent.statusData != null)
            {
                statusData = inEvent.statusData;
            }
            
            UpdateRoomLockBtnStatus(HostControlCommand.LockDrawing, statusData.IsRoom3dDrawingLock);
            UpdateRoomLockBtnStatus(HostControlCommand.LockLaser, statusData.IsRoomLaserPenLock);
            UpdateRoomLockBtnStatus(HostControlCommand.LockTeamNote, statusData.IsRoomTeamNoteLock);
            UpdateRoomLockBtnStatus(HostControlCommand.LockCamera, statusData.IsRoomSnapshotLock);
            UpdateRoomLockBtnStatus(HostControlCommand.LockEmoji, statusData.IsRoomEmojiLock);
            UpdateRoomLockBtnStatus(HostControlCommand.LockUseMic, statusData.IsRoomMute);
            UpdateRoomLockBtnStatus(HostControlCommand.LockTeleport, statusData.IsRoomTeleportLock);
            UpdateRoomLockBtnStatus(HostControlCommand.LockShare, statusData.IsRoomShareLock);
            UpdateRoomLockBtnStatus(HostControlCommand.LockToSeat, statusData.IsRoomForceSeat);
            UpdateRoomLockBtnStatus(HostControlCommand.LockAll, statusData.IsRoomLockAll);
            
            EventBus.TriggerEvent(new HostControlRetrieveIndUserDataEvent());
            
            // ShowLoadingObj keeps the overlay up if commands are still pending in
            // waitRequestList.
            ShowLoadingObj(false);
        }

        /// <summary>
        /// Replaces the per-user lock map and redraws every row from it. A row with no entry, or a
        /// null map, gets the null lock state.
        /// </summary>
        private void OnHostControlUpdateIndUserUiEvent(HostControlUpdateUiIndUserEvent inEvent)
        {
            Debug.Log($"[{TAG}::OnHostControlUpdateIndUserUiEvent]");
            individualUsersData = inEvent.individualUsersData;
            foreach (KeyValuePair<string, RolesAndPermissionsUserItemCtrl> pair in userItemTable)
            {
                string id = pair.Key;
                RolesAndPermissionsUserItemCtrl item = pair.Value;
                if (individualUsersData != null && individualUsersData.ContainsKey(id))
                {
                    HostControlIndividualUserData data = individualUsersData[id];
                    item.SetLockState(data);
                }
                else
                {
                    item.SetLockState(null);
                }
            }
            // The self row is handled separately because it is not in userItemTable.
            string meId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            if (individualUsersData != null && individualUsersData.ContainsKey(meId))
            {
                HostControlIndividualUserData data = individualUsersData[meId];
                // In non-VR mode, the drawing pen, laser pen, snapshot and annotation locks are
                // shown as off for the local user, whatever the server reported.
                if (VRSystem.instance.IsNonVRMode)
                {
                    data.IsLockDrawingPen = false;
                    data.IsLockLaserPen = false;
                    data.IsLockSnapshot = false;
                    data.IsLockAnnotation = false;
                }
                selfItem.SetLockState(data);
            }
            else
            {
                selfItem.SetLockState(null);
            }
        }
        
        /// <summary>
        /// Only a language change matters here. The two list titles are localised strings, so they
        /// are fetched again.
        /// </summary>
        private void OnPDSSettingsChanged(PDSSettingsChangedEvent theEvent)
        {
            if (theEvent.settingItemId == SettingsItemId.Language)
            {
                UpdateRoomUserNumber();
                UpdateInvitedUserNumber();
            }
        }

        /// <summary>
        /// The local user's own rename, which goes straight to the self row.
        /// </summary>
        private void OnUpdateUserName(UpdateUserNameEvent inEvent)
        {
            Debug.Log($"[{TAG}::OnUpdateUserName] userName: {inEvent.userName}");
            selfItem.UpdateName(inEvent.userName);
        }
        
        /// <summary>
        /// A rename from another user. After the row is updated, the list is re-sorted with the
        /// rows' own CompareTo. An unknown sender is only logged.
        /// </summary>
        private void OnOtherUserUpdateUserName(VRMeetingMultiplayerUpdateUserNameEvent inEvent)
        {
            Debug.Log($"[{TAG}::OnOtherUserUpdateUserName] playerId: {inEvent.senderPlayerId}" +
                      $" userName: {inEvent.userName}");
            string senderId = inEvent.senderPlayerId;
            if (userItemTable.ContainsKey(senderId))
            {
                userItemTable[senderId].UpdateName(inEvent.userName);
                UpdateUserListOrder();
            }
            else
            {
                Debug.LogError($"[{TAG}::OnOtherUserUpdateUserName] User item not found! userId : {senderId}");
            }
        }

        /// <summary>
        /// Handles the one reply to the host-list request. It copies the owner map, builds an
        /// invited row for each invited user other than the local one, decides each of them's guest
        /// and external-guest flags, then stores the session flags and calls InitialPanel.
        /// </summary>
        private void OnHostControlResponseHostList(VfbHostControlResponseHostListEvent inEvent)
        {
            Debug.Log($"[{TAG}::OnHostControlResponseHostList]");
            // The listener is removed first, so a second reply cannot add invited rows twice or
            // run InitialPanel again.
            EventBus.StopListeningEvent<VfbHostControlResponseHostListEvent>(OnHostControlResponseHostList);
            SetVfbHostList(inEvent.vfbHostTable);
            
            //Try to get org info from altatro-for-business
            string orgId = string.Empty;
            // The org id comes from business meeting data for this room's token. Without that data
            // it stays empty, and no guest can match an org.
            string token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            var meetingData = ManagerComponent<VRMeetingViverseForBusinessManager>.Instance
                .GetOrgMeetingData(token);
            if (meetingData != null)
            {
                orgId = meetingData.orgId;
            }
            
            var meId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            // Invited users are shown whether or not they are online. The local user is skipped.
            foreach (var userInfo in inEvent.inviteUserList)
            {
                if (meId == userInfo.acc_id)
                {
                    continue;
                }
                
                // An online user's existing User object is reused. An offline invitee gets a
                // placeholder built from only the account id and name.
                var user = VRMeetingDataManager.instance.UsersData.GetOnlineUser(userInfo.acc_id);
                if (user == null)
                {
                    var profile = new UserProfile() { Id = userInfo.acc_id, Name = userInfo.name };
                    user = new User(profile, null);
                }
                
                // Anyone not found in the building member list is a guest.
                var isGuest = true;
                foreach (var member in inEvent.buildingMemberList)
                {
                    if (member.acc_id == userInfo.acc_id)
                    {
                        isGuest = false;
                        break;
                    }
                }
                user.IsGuest = isGuest;
                
                // Check if user is external guest
                var isExternalGuest = false;
                // Only guests with an org list are checked, and only when an org id is known.
                if (isGuest && userInfo.org != null && !string.IsNullOrEmpty(orgId))
                {
                    foreach (var orgInfo in userInfo.org)
                    {
                        if (orgInfo.org_id == orgId)
                        {
                            isExternalGuest = true;
                            break;
                        }
                    }
                }
                // The local isExternalGuest is true when the guest belongs to the meeting's org,
                // and the stored flag is its inverse for guests. For example, a guest whose org
                // list contains orgId ends up with IsExternalGuest false, a guest with no org list
                // ends up true, and a building member ends up false.
                user.IsExternalGuest = isGuest && !isExternalGuest;
                
                CreateInvitedUserItem(user);
            }

            UpdateInvitedListOrder();
            
            // These three flags are set before InitialPanel, which reads isInDynamicSession and
            // isInPublicSpace.
            isInDynamicSession = inEvent.inviteUserList.Count > 0;
            isAllowToAssembleGroup = inEvent.selfRoleList.Count > 0;
            isInPublicSpace = inEvent.isInPublicSpace;
            
            InitialPanel();
        }
        
        /// <summary>
        /// Another user's host flag changed. The transcribe controller is always told, but the row
        /// is updated and re-sorted only if it exists.
        /// </summary>
        private void OnVRMeetingMultiplayerUserIsHostChangeEvent(VRMeetingMultiplayerUserIsHostChangeEvent inEvent)
        {
            Debug.Log($"[{TAG}::OnVRMeetingMultiplayerUserIsHostChangeEvent] senderPlayerId : {inEvent.senderPlayerId}, isHost : {inEvent.isHost}");
            transcribeUIController.SetOthersIsHost(inEvent.senderPlayerId, inEvent.isHost);
            
            if (userItemTable.ContainsKey(inEvent.senderPlayerId))
            {
                userItemTable[inEvent.senderPlayerId].SetCoOwner(inEvent.isHost);
                UpdateUserListOrder();
            }
            else
            {
                Debug.LogError($"[{TAG}::OnVRMeetingMultiplayerUserIsHostChangeEvent] User item not found! userId : {inEvent.senderPlayerId}");
            }
        }
        
        /// <summary>
        /// The local user became co-host. The remove-all button, the room lock buttons and every
        /// row's controls become usable.
        /// </summary>
        private void OnBeAssignedCoHostEvent(VRMeetingMultiplayerHostControlBeAssignedCoHostEvent inEvent)
        {
            Debug.Log($"[{TAG}::OnBeAssignedCoHostEvent] senderPlayerId : {inEvent.senderPlayerId}");
            selfItem.SetCoOwner(true);
            meIsHost = true;
            panelView.SetRemoveAllBtnActive(meIsHost);
            UpdateRoomLockBtn();
            UpdateAllUserItemCtrl();
            transcribeUIController.SetIsHost(true);
        }
        
        /// <summary>
        /// The reverse of the co-host grant. Host-only controls are switched off again for the
        /// local user.
        /// </summary>
        private void OnBeUnAssignedCoHostEvent(VRMeetingMultiplayerHostControlBeUnAssignedCoHostEvent inEvent)
        {
            Debug.Log($"[{TAG}::OnBeUnAssignedCoHostEvent] senderPlayerId : {inEvent.senderPlayerId}");
            selfItem.SetCoOwner(false);
            meIsHost = false;
            panelView.SetRemoveAllBtnActive(meIsHost);
            UpdateRoomLockBtn();
            UpdateAllUserItemCtrl();
            transcribeUIController.SetIsHost(false);
        }

        /// <summary>
        /// The panel's close button is hidden while a host-control popup is open and restored when
        /// it closes.
        /// </summary>
        private void OnHostControlOpenPopupDialogEvent(PDSHostControlOpenPopupDialogEvent inEvent)
        {
            Debug.Log($"[{TAG}::OnHostControlOpenPopupDialogEvent]");
            panelView.SetCloseBtnActive(false);
        }

        private void OnHostControlClosePopupDialogEvent(PDSHostControlClosePopupDialogEvent inEvent)
        {
            Debug.Log($"[{TAG}::OnHostControlClosePopupDialogEvent]");
            panelView.SetCloseBtnActive(true);
        }
        
        /// <summary>
        /// Guest status affects the row's display and ordering, so the list is re-sorted after each
        /// change.
        /// </summary>
        private void OnOtherUserUpdateIsGuest(VRMeetingMultiplayerOtherUserPlayerIsGuestChangedEvent inEvent)
        {
            Debug.Log($"[{TAG}::OnOtherUserUpdateIsGuest] senderPlayerId : {inEvent.senderPlayerId}, isGuest : {inEvent.isGuest}");
            string senderId = inEvent.senderPlayerId;
            if (userItemTable.ContainsKey(senderId))
            {
                userItemTable[senderId].SetIsGuest(inEvent.isGuest);
                UpdateUserListOrder();
            }
            else
            {
                Debug.LogError($"[{TAG}::OnOtherUserUpdateIsGuest] User item not found! userId : {inEvent.senderPlayerId}");
            }
        }
        
        private void OnOtherUserUpdateIsExternalGuest(VRMeetingMultiplayerOtherUserPlayerIsExternalGuestChangedEvent inEvent)
        {
            Debug.Log($"[{TAG}::OnOtherUserUpdateIsExternalGuest] " +
                      $"senderPlayerId : {inEvent.senderPlayerId}, isExternalGuest : {inEvent.isExternalGuest}");
            string senderId = inEvent.senderPlayerId;
            if (userItemTable.ContainsKey(senderId))
            {
                userItemTable[senderId].SetIsExternalGuest(inEvent.isExternalGuest);
                UpdateUserListOrder();
            }
            else
            {
                Debug.LogError($"[{TAG}::OnOtherUserUpdateIsExternalGuest] " +
                               $"User item not found! userId : {inEvent.senderPlayerId}");
            }
        }
        
        /// <summary>
        /// The self row may not exist yet, so it is checked for null before the mute icon is
        /// updated.
        /// </summary>
        private void OnMuteStatusChanged(VoiceChatLocalPlayerMuteStateChangedEvent inEvent)
        {
            Debug.Log($"[{TAG}::OnMuteStatusChanged] mute : {inEvent.isMute}");
            if (selfItem != null)
            {
                selfItem.SetIsMute(inEvent.isMute);
            }
        }
        
        /// <summary>
        /// Unlike the name and guest handlers, a mute change does not re-sort the list.
        /// </summary>
        private void OnOtherPlayerMuteStatusChanged(VRMeetingMultiplayerOtherPlayerMuteStateChangedEvent inEvent)
        {
            Debug.Log($"[{TAG}::OnOtherPlayerMuteStatusChanged] user : {inEvent.senderPlayerId}, mute : {inEvent.isMute}");
            string senderId = inEvent.senderPlayerId;
            if (userItemTable.ContainsKey(senderId))
            {
                userItemTable[senderId].SetIsMute(inEvent.isMute);
            }
            else
            {
                Debug.LogError($"[{TAG}::OnOtherPlayerMuteStatusChanged] User item not found! userId : {inEvent.senderPlayerId}");
            }
        }

        /// <summary>
        /// Starting a session, or ending all sessions, closes the panel outright.
        /// </summary>
        private void OnVfbHostControlSessionStartEvent(VfbHostControlSessionStartEvent inEvent)
        {
            Debug.Log($"[{TAG}::OnVfbHostControlSessionStartEvent]");
            OnCloseBtnClick();
        }

        private void OnVfbHostControlAllSessionEndEvent(VfbHostControlAllSessionEndEvent inEvent)
        {
            Debug.Log($"[{TAG}::OnVfbHostControlAllSessionEndEvent]");
            OnCloseBtnClick();
        }

        //
        // PRIVATE METHODS
        //
        
        private void OnRoomLockBtnClick(HostControlCommand command, bool isEnable)
        {
            Debug.Log($"[{TAG}::OnRoomLockBtnClick] command: {command} isEnable: {isEnable}");
            // Each case writes the flag into statusData before calling its handler, and the
            // handler reads the value back from statusData. Reversing that order would send the
            // old state. Commands without a case are ignored.
            switch (command)
            {
                case HostControlCommand.LockAll:
                    statusData.SetRoomLockAll(isEnable); // It's not a simple variable setter
                    OnLockRoomAllButtonClick(isEnable);
                    break;
                case HostControlCommand.LockLaser:
                    statusData.IsRoomLaserPenLock = isEnable;
                    OnLockRoomLaserButtonClick();
                    break;
                case HostControlCommand.LockTeamNote:
                    statusData.IsRoomTeamNoteLock = isEnable;
                    OnLockRoomTeamNoteButtonClick();
                    break;
                case HostControlCommand.LockDrawing:
                    statusData.IsRoom3dDrawingLock = isEnable;
                    OnLockRoom3dDrawingButtonClick();
                    break;
                case HostControlCommand.LockCamera:
                    statusData.IsRoomSnapshotLock = isEnable;
                    OnLockRoomSnapshotButtonClick();
                    break;
                case HostControlCommand.LockEmoji:
                    statusData.IsRoomEmojiLock = isEnable;
                    OnLockRoomEmojiButtonClick();
                    break;
                case HostControlCommand.LockUseMic:
                    statusData.IsRoomMute = isEnable;
                    OnMuteAllUsersButtonClick();
                    break;
                case HostControlCommand.LockTeleport:
                    statusData.IsRoomTeleportLock = isEnable;
                    OnLockAllUsersTeleportButtonClick();
                    break;
                case HostControlCommand.LockShare:
                    statusData.IsRoomShareLock = isEnable;
                    OnLockAllUsersShareButtonClick();
                    break;
                case HostControlCommand.LockToSeat:
                    statusData.IsRoomForceSeat = isEnable;
                    OnLockAllUsersToSeatButtonClick();
                    break;
            }


        }
        
        // [Issue, Workaround] To pass VR certification(VRModeCheck-00012)
        // Close more-ctrl dialog when another more-ctrl dialog is opened, 'cause player presses more-ctrl dialog
        // one by one from top to bottom in VR auto test, player have to move touch pointer a little to close 
        // more-ctrl dialog before opening another one, otherwise auto test will not passed.
        private void OnOpenMoreCtrlDialog(User user, bool isOpen)
        {
            // Keeps at most one extra-actions dialog open. Opening a different row's dialog closes
            // the previous one first. A close request closes whichever row is tracked, whatever
            // the user passed in.
            var userId = user.Profile.Id;
            if (!userItemTable.ContainsKey(userId))
            {
                Debug.LogError($"[{TAG}::OnOpenMoreCtrlDialog] User item not found! " +
                               $"userId: {userId} isOpen: {isOpen}");
                return;
            }
            Debug.Log($"[{TAG}::OnOpenMoreCtrlDialog] userId: {userId} isOpen: {isOpen}");
            
            if (isOpen)
            {
                if (currentOpenUserItem != null && currentOpenUserItem.CurrentUserId != userId)
                {
                    currentOpenUserItem.CloseMoreCtrlDialog();
                }
                currentOpenUserItem = userItemTable[userId];
            }
            else
            {
                // A close with nothing tracked is only logged, since no dialog is known to be
                // open.
                if (currentOpenUserItem != null)
                {
                    currentOpenUserItem.CloseMoreCtrlDialog();
                    currentOpenUserItem = null;
                }
                else
                {
                    Debug.LogError($"[{TAG}::OnOpenMoreCtrlDialog] User item not opened! " +
                                   $"userId: {userId} isOpen: {isOpen}");
                }
            }
        }
        
        /// <summary>
        /// A user with no per-user entry yet is shown a default data object. The room-wide
        /// statusData goes along so the dialog can show both levels.
        /// </summary>
        private void OnOpenUserLockCtrlDialog(User user)
        {
            Debug.Log($"[{TAG}::OnOpenUserLockCtrlDialog] userId: {user.Profile.Id}");
            string userId = user.Profile.Id;
            HostControlIndividualUserData data;
            if (individualUsersData != null && individualUsersData.ContainsKey(userId))
            {
                data = individualUsersData[userId];
            }
            else
            {
                data = new HostControlIndividualUserData();
            }
            individualControlDialogCtrl.Open();
            individualControlDialogCtrl.SetUser(user, IsSpaceOwner(user));
            individualControlDialogCtrl.SetUserData(statusData, data);
        }

        /// <summary>
        /// Opening the dialog only sets it up for this user. The assign request is raised later, in
        /// OnAssignCoOwner.
        /// </summary>
        private void OnOpenAssignCoOwnerDialog(User user)
        {
            Debug.Log($"[{TAG}::OnOpenAssignCoOwnerDialog] userId: {user.Profile.Id}");
            assignCoOwnerDialogCtrl.Open();
            assignCoOwnerDialogCtrl.SetUser(user);
        }
        
        private void OnOpenRemoveCoOwnerDialog(User user)
        {
            Debug.Log($"[{TAG}::OnOpenRemoveCoOwnerDialog] userId: {user.Profile.Id}");
            removeCoOwnerDialogCtrl.Open();
            removeCoOwnerDialogCtrl.SetUser(user);
        }
        
        /// <summary>
        /// The same kick dialog as remove-all, opened with a single-user layout and a concrete user
        /// set first.
        /// </summary>
        private void OnOpenKickUserDialog(User user)
        {
            Debug.Log($"[{TAG}::OnOpenKickUserDialog] userId: {user.Profile.Id}");
            kickUserDialogCtrl.SetUser(user);
            kickUserDialogCtrl.Open("HostRemoveSingleUserDialog");
        }

        /// <summary>
        /// Starting the private talk is left to OnPrivateTalk after the user confirms.
        /// </summary>
        private void OnOpenPrivateTalkDialog(User user)
        {
            Debug.Log($"[{TAG}::OnOpenPrivateTalkDialog] userId: {user.Profile.Id}");
            privateTalkDialogCtrl.SetUser(user);
            privateTalkDialogCtrl.Open("HostStartPrivateTalkDialog");
        }
        
        /// <summary>
        /// Raises the assign request for one user. The row changes later through the host-change
        /// events.
        /// </summary>
        private void OnAssignCoOwner(string userId)
        {
            Debug.Log($"[{TAG}::OnAssignCoOwner] userId: {userId}");
            EventBus.TriggerEvent(new HostControlUiTriggerAssignCoHostSingleUserEvent(userId));
        }

        private void OnRemoveCoOwner(string userId)
        {
            Debug.Log($"[{TAG}::OnRemoveCoOwner] userId: {userId}");
            EventBus.TriggerEvent(new HostControlUiTriggerUnAssignCoHostSingleUserEvent(userId));
        }

        /// <summary>
        /// A null or empty id means remove all guests, and only that path sends telemetry. Any
        /// other id removes that one user.
        /// </summary>
        private void OnKickUser(string userId)
        {
            if (string.IsNullOrEmpty(userId))
            {
                Debug.Log($"[{TAG}::OnKickUser] Kick all users");
                EventBus.TriggerEvent(new TelemetryHostControlEvent("Remove all", ""));   //the 2nd param is optional
                EventBus.TriggerEvent(new HostControlUiTriggerKickAllGuestsEvent());
            }
            else
            {
                Debug.Log($"[{TAG}::OnKickUser] Kick userId: {userId}");
                EventBus.TriggerEvent(new HostControlUiTriggerKickSingleGuestEvent(userId));
            }
        }

        /// <summary>
        /// Clear users' objects. Only used by host.
        /// </summary>
        private void OnClearObject(string userId)
        {
            // An empty id makes a web request that clears the whole room. A non-empty id clears
            // only the local user's own annotations, published windows, shared models and drawings
            // through local events.
            if (string.IsNullOrEmpty(userId))
            {//Since host is the only one that can clear room contents, this call back is for host
                Debug.Log($"[{TAG}::OnClearObject] Clear all objects");
                ShowLoadingObj(true);
                EventBus.TriggerEvent(new TelemetryHostControlEvent("Clean room", "")); // The 2nd argument is optional.
                // The request uses the current room id and token. Completion or failure both hide
                // the overlay shown just above.
                var tempService = new VrMeetingWebServiceHelper();
                var tempClearAllData = new RetrieveContentRoomData();
                tempClearAllData.roomId = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.roomId;
                tempClearAllData.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
                tempService.ClearContentRoomDataRequest(tempClearAllData,
                    OnClearContentRequestComplete,
                    OnClearContentRequestError);
            }
            else
            {//Only clear a user's contents, this callback is for any user
                Debug.Log($"[{TAG}::OnClearObject] Clear user object. userId: {userId}");
                EventBus.TriggerEvent(new ClearAllSelfAnnotationsEvent());
                EventBus.TriggerEvent(new PDSClearSelfPublishedWindowsEvent()); // Clear self published windows, its annotations with it will be cleared.
                EventBus.TriggerEvent(new ClearSelfSharedModelsEvent(false)); // Clear models published self, their annotations will be cleared together.
                EventBus.TriggerEvent(new ClearDrawingLineEvent(false)); // Clear self drawing lines.
            }
        }

        private void OnPrivateTalk(string userId)
        {
            Debug.Log($"[{TAG}::OnPrivateTalk] userId: {userId}");
            EventBus.TriggerEvent(new PrivateTalkMenuEvent(userId, true));
        }

        /// <summary>
        /// After a clear-all succeeds on the server, the change is broadcast to other clients when
        /// connected and otherwise applied locally only.
        /// </summary>
        private void OnClearContentRequestComplete(RequestRoomDataEvent inData)
        {
            Debug.Log($"[{TAG}::OnClearContentRequestComplete]");
            if (VRMeetingMultiplayerManager.instance)
            {
                if (VRMeetingMultiplayerManager.instance.IsConnected())
                {
                    Debug.Log($"[{TAG}::OnClearContentRequestComplete] IsConnected");
                    VRMeetingMultiplayerManager.instance.SendClearAllMessage();
                }
                else
                {
                    Debug.Log($"[{TAG}::OnClearContentRequestComplete] Not IsConnected");
                    VRMeetingMultiplayerManager.instance.LocalClearAllMessage();
                }
            }

            EventBus.TriggerEvent(new ClearRoomCompleteEvent(null));
            ShowLoadingObj(false);
        }

        /// <summary>
        /// The failure is passed on as an event, and the overlay is hidden so the panel does not
        /// stay blocked.
        /// </summary>
        private void OnClearContentRequestError(string inError)
        {
            Debug.LogError($"[{TAG}::OnClearContentRequestError]Error when call \"clear all\" request, msg: {inError}");
            EventBus.TriggerEvent(new ClearRoomRequestErrorEvent(null));
            ShowLoadingObj(false);
        }

        /// <summary>
        /// Turns one per-user lock toggle into events. Teleport and seat locks are coupled:
        /// unlocking teleport also unlocks seat, and locking seat also locks teleport first.
        /// AssignCoHost raises nothing.
        /// </summary>
        private void OnUserLockBtnClick(string userId, HostControlCommand command, bool setLock)
        {
            Debug.Log($"[{TAG}::OnUserLockBtnClick] id: {userId} command: {command} setLock: {setLock}");
            switch (command)
            {
                case HostControlCommand.AssignCoHost:
                    Debug.LogError($"[{TAG}::OnUserLockBtnClick] It should not happen to receive command AssignCoHost!");
                    // issue: can not call OnOpenAssignCoOwnerDialog due to following internal proc needs User object
                    break;
                case HostControlCommand.LockAll:
                    EventBus.TriggerEvent(new HostControlUiTriggerLockEvent(command, userId, setLock));
                    break;
                case HostControlCommand.LockUseMic:
                    EventBus.TriggerEvent(new HostControlUiTriggerLockEvent(command, userId, setLock));
                    break;
                case HostControlCommand.LockTeleport:
                    EventBus.TriggerEvent(new HostControlUiTriggerLockEvent(command, userId, setLock));
                    // Being locked to a seat implies teleport is locked, so teleport cannot be
                    // re-enabled while the seat lock stays on.
                    if(!setLock)
                    {
                        EventBus.TriggerEvent(new HostControlUiTriggerLockEvent(HostControlCommand.LockToSeat,userId, false));
                    }
                    break;
                case HostControlCommand.LockShare:
                    EventBus.TriggerEvent(new HostControlUiTriggerLockEvent(command, userId, setLock));
                    break;
                case HostControlCommand.LockToSeat:
                    // The teleport lock is sent before the seat lock, so the pair never reaches a
                    // seated-but-teleporting state.
                    if (setLock)
                    {
                        EventBus.TriggerEvent(new HostControlUiTriggerLockEvent(HostControlCommand.LockTeleport, userId, true));
                    }
                    EventBus.TriggerEvent(new HostControlUiTriggerLockEvent(command, userId, setLock));
                    break;
                case HostControlCommand.LockCamera:
                    EventBus.TriggerEvent(new HostControlUiTriggerLockEvent(command, userId, setLock));
                    break;
                case HostControlCommand.LockDrawing:
                    EventBus.TriggerEvent(new HostControlUiTriggerLockEvent(command, userId, setLock));
                    break;
                case HostControlCommand.LockEmoji:
                    EventBus.TriggerEvent(new HostControlUiTriggerLockEvent(command, userId, setLock));
                    break;
                case HostControlCommand.LockLaser:
                    EventBus.TriggerEvent(new HostControlUiTriggerLockEvent(command, userId, setLock));
                    break;
                case HostControlCommand.LockTeamNote:
                    EventBus.TriggerEvent(new HostControlUiTriggerLockEvent(command, userId, setLock));
                    break;
            }
        }

        /// <summary>
        /// Skipped before initialisation. On resume, rows, per-user data, room status and data on
        /// users who joined are all requested again, and the loading overlay stays up until the
        /// status update hides it.
        /// </summary>
        private void OnApplicationPauseCallback(bool inPause)
        {
            if (!isInitialized)
            {
                Debug.LogWarning($"[{TAG}::OnApplicationPauseCallback] Not initialzed and skip event!");
                return;
            }
            
            Debug.Log($"[{TAG}::OnApplicationPauseCallback] inPause : {inPause}");
            if (!inPause)
            {
                RefreshAllUserItem();
                EventBus.TriggerEvent(new HostControlRetrieveIndUserDataEvent());
                EventBus.TriggerEvent(new HostControlUiRequestStatusDataEvent());
                ShowLoadingObj(true);
                EventBus.TriggerEvent(new HostControlUiRequestNewJoinRoomUserDataEvent());
            }
        }

        /// <summary>
        /// Sets all ten room buttons to the same state locally, then sends one LockAll event rather
        /// than one event per command. Telemetry is sent only when locking.
        /// </summary>
        private void OnLockRoomAllButtonClick(bool isLockAll)
        {
            Debug.Log($"[{TAG}::OnLockRoomAllButtonClick] isLockAll : {isLockAll}");
            UpdateRoomLockBtnStatus(HostControlCommand.LockAll, isLockAll);
            UpdateRoomLockBtnStatus(HostControlCommand.LockDrawing, isLockAll);
            UpdateRoomLockBtnStatus(HostControlCommand.LockLaser, isLockAll);
            UpdateRoomLockBtnStatus(HostControlCommand.LockTeamNote, isLockAll);
            UpdateRoomLockBtnStatus(HostControlCommand.LockCamera, isLockAll);
            UpdateRoomLockBtnStatus(HostControlCommand.LockEmoji, isLockAll);
            UpdateRoomLockBtnStatus(HostControlCommand.LockUseMic, isLockAll);
            UpdateRoomLockBtnStatus(HostControlCommand.LockTeleport, isLockAll);
            UpdateRoomLockBtnStatus(HostControlCommand.LockToSeat, isLockAll);
            UpdateRoomLockBtnStatus(HostControlCommand.LockShare, isLockAll);
            // The single LockAll event carries the room target and the new state.
            EventBus.TriggerEvent(
                new HostControlUiTriggerLockEvent(HostControlCommand.LockAll, LockAll, isLockAll)
                );
            
            if (isLockAll)
            {
                SendHostControlLockTelemetryEvent(HostControlCommand.LockAll);
            }
            Debug.Log($"[{TAG}::OnLockRoomAllButtonClick][Leave]");
        }

        /// <summary>
        /// Shares its pattern with the next five handlers. It reads the flag written by
        /// OnRoomLockBtnClick, redraws the lock-all button from statusData.IsRoomLockAll and then
        /// its own button, sends one room event, and sends telemetry only on lock.
        /// </summary>
        private void OnLockRoomLaserButtonClick()
        {
            Debug.Log($"[{TAG}::OnLockRoomLaserButtonClick]");
            var isLock = statusData.IsRoomLaserPenLock;
            UpdateRoomLockBtnStatus(HostControlCommand.LockAll, statusData.IsRoomLockAll);
            UpdateRoomLockBtnStatus(HostControlCommand.LockLaser, isLock);
            EventBus.TriggerEvent(
                new HostControlUiTriggerLockEvent(HostControlCommand.LockLaser, LockAll, isLock)
            );

            if (isLock)
            {
                SendHostControlLockTelemetryEvent(HostControlCommand.LockLaser);
            }
        }

        /// <summary>
        /// The same flow for team notes. Because the lock-all button is redrawn from statusData,
        /// unlocking any one command can turn it off.
        /// </summary>
        private void OnLockRoomTeamNoteButtonClick()
        {
            Debug.Log($"[{TAG}::OnLockRoomTeamNoteButtonClick]");
            var isLock = statusData.IsRoomTeamNoteLock;
            UpdateRoomLockBtnStatus(HostControlCommand.LockAll, statusData.IsRoomLockAll);
            UpdateRoomLockBtnStatus(HostControlCommand.LockTeamNote, isLock);
            EventBus.TriggerEvent(
                new HostControlUiTriggerLockEvent(HostControlCommand.LockTeamNote, LockAll, isLock)
            );
            
            if (isLock)
            {
                SendHostControlLockTelemetryEvent(HostControlCommand.LockTeamNote);
            }
        }

        /// <summary>
        /// The same flow for 3D drawing. Note that its telemetry label is "Lock pen".
        /// </summary>
        private void OnLockRoom3dDrawingButtonClick()
        {
            Debug.Log($"[{TAG}::OnLockRoom3dDrawingButtonClick]");
            var isLock = statusData.IsRoom3dDrawingLock;
            UpdateRoomLockBtnStatus(HostControlCommand.LockAll, statusData.IsRoomLockAll);
            UpdateRoomLockBtnStatus(HostControlCommand.LockDrawing, isLock);
            EventBus.TriggerEvent(
                new HostControlUiTriggerLockEvent(HostControlCommand.LockDrawing, LockAll, isLock)
            );
            
            if (isLock)
            {
                SendHostControlLockTelemetryEvent(HostControlCommand.LockDrawing);
            }
        }

        /// <summary>
        /// The snapshot flag maps to the LockCamera command and button.
        /// </summary>
        private void OnLockRoomSnapshotButtonClick()
        {
            Debug.Log($"[{TAG}::OnLockRoomSnapshotButtonClick]");
            var isLock = statusData.IsRoomSnapshotLock;
            UpdateRoomLockBtnStatus(HostControlCommand.LockAll, statusData.IsRoomLockAll);
            UpdateRoomLockBtnStatus(HostControlCommand.LockCamera, isLock);
            EventBus.TriggerEvent(
                new HostControlUiTriggerLockEvent(HostControlCommand.LockCamera, LockAll, isLock)
            );
            
            if (isLock)
            {
                SendHostControlLockTelemetryEvent(HostControlCommand.LockCamera);
            }
        }

        /// <summary>
        /// The same flow for emoji.
        /// </summary>
        private void OnLockRoomEmojiButtonClick()
        {
            Debug.Log($"[{TAG}::OnLockRoomEmojiButtonClick]");
            var isLock = statusData.IsRoomEmojiLock;
            UpdateRoomLockBtnStatus(HostControlCommand.LockAll, statusData.IsRoomLockAll);
            UpdateRoomLockBtnStatus(HostControlCommand.LockEmoji, isLock);
            EventBus.TriggerEvent(
                new HostControlUiTriggerLockEvent(HostControlCommand.LockEmoji, LockAll, isLock)
            );

            if (isLock)
            {
                SendHostControlLockTelemetryEvent(HostControlCommand.LockEmoji);
            }
        }
        
        /// <summary>
        /// The room mute flag maps to the LockUseMic command, which is reported as "Mute room" in
        /// telemetry.
        /// </summary>
        private void OnMuteAllUsersButtonClick()
        {
            Debug.Log($"[{TAG}::OnMuteAllUsersButtonClick]");
            var isLock = statusData.IsRoomMute;
            UpdateRoomLockBtnStatus(HostControlCommand.LockAll, statusData.IsRoomLockAll);
            UpdateRoomLockBtnStatus(HostControlCommand.LockUseMic, isLock);
            EventBus.TriggerEvent(
                new HostControlUiTriggerLockEvent(HostControlCommand.LockUseMic, LockAll, isLock)
            );
            
            if (isLock)
            {
                SendHostControlLockTelemetryEvent(HostControlCommand.LockUseMic);
            }
        }

        /// <summary>
        /// Unlocking teleport also clears the seat lock, because a seated user implies teleport is
        /// locked. The lock-all button is redrawn only after both flags settle. For example, with
        /// both on, unlocking teleport sends a teleport-off event and then a seat-off event.
        /// </summary>
        private void OnLockAllUsersTeleportButtonClick()
        {
            Debug.Log($"[{TAG}::OnLockAllUsersTeleportButtonClick]");
            var isLock = statusData.IsRoomTeleportLock;
            UpdateRoomLockBtnStatus(HostControlCommand.LockTeleport, isLock);
            // Only the unlock path changes the seat flag. Locking teleport leaves the seat lock as
            // it was.
            if (!isLock)
            {
                statusData.IsRoomForceSeat = false;
                UpdateRoomLockBtnStatus(HostControlCommand.LockToSeat, statusData.IsRoomForceSeat);
            }
            UpdateRoomLockBtnStatus(HostControlCommand.LockAll, statusData.IsRoomLockAll);
            
            EventBus.TriggerEvent(new HostControlUiTriggerLockEvent(HostControlCommand.LockTeleport, LockAll, isLock));
            
            // The matching seat event is sent after the teleport event, and only when unlocking.
            if (!isLock)
            {
                EventBus.TriggerEvent(new HostControlUiTriggerLockEvent(HostControlCommand.LockToSeat, LockAll,
                    statusData.IsRoomForceSeat));
            }
            
            if (isLock)
            {
                SendHostControlLockTelemetryEvent(HostControlCommand.LockTeleport);
            }
        }
        
        private void OnLockAllUsersShareButtonClick()
        {
            Debug.Log($"[{TAG}::OnLockAllUsersShareButtonClick]");
            var isLock = statusData.IsRoomShareLock;
            UpdateRoomLockBtnStatus(HostControlCommand.LockAll, statusData.IsRoomLockAll);
            UpdateRoomLockBtnStatus(HostControlCommand.LockShare, isLock);
            EventBus.TriggerEvent(
                new HostControlUiTriggerLockEvent(HostControlCommand.LockShare, LockAll, isLock)
            );
            
            if (isLock)
            {
                SendHostControlLockTelemetryEvent(HostControlCommand.LockShare);
            }
        }
        
        /// <summary>
        /// The reverse coupling. Locking seat forces teleport on, and the teleport event is sent
        /// before the seat event. Unlocking seat leaves teleport locked.
        /// </summary>
        private void OnLockAllUsersToSeatButtonClick()
        {
            Debug.Log($"[{TAG}::OnLockAllUsersToSeatButtonClick]");
            var isLock = statusData.IsRoomForceSeat;
            UpdateRoomLockBtnStatus(HostControlCommand.LockToSeat, isLock);
            if (isLock)
            {
                statusData.IsRoomTeleportLock = true;
                UpdateRoomLockBtnStatus(HostControlCommand.LockTeleport, statusData.IsRoomTeleportLock);
            }
            UpdateRoomLockBtnStatus(HostControlCommand.LockAll, statusData.IsRoomLockAll);
            // The lock-all button is redrawn only after the teleport flag may have changed.
            if (isLock)
            {
                EventBus.TriggerEvent(new HostControlUiTriggerLockEvent(HostControlCommand.LockTeleport, LockAll, statusData.IsRoomTeleportLock));
            }
            EventBus.TriggerEvent(new HostControlUiTriggerLockEvent(HostControlCommand.LockToSeat, LockAll, isLock));

            if (isLock)
            {
                SendHostControlLockTelemetryEvent(HostControlCommand.LockToSeat);
            }
        }
        
        private void InitialPanel()
        {
            
            //Determine whether in my home space, and "creator" can only be signin account, since the creator maybe pin account.
            var isPersonalOffice = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice;
            var creatorAccountId = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator;

            var isInMyHome = isPersonalOffice && SocialManager.instance.IsSignInAccount(creatorAccountId);
            var user = VRMeetingDataManager.instance.UsersData.Me;
            var isGuest = user.IsGuest;

            // A listed space owner is always a host. Otherwise the user must be a non-guest with
            // IsHost set, so a guest flagged as host is not treated as host.
            meIsHost = IsSpaceOwner(user) || (!isGuest && user.IsHost);
            Debug.Log($"[{TAG}::InitialHostControlPanel] meIsHost: {meIsHost} meIsGuest: {isGuest} " +
                      $"isPersonalOffice: {isPersonalOffice} isInMyHome: {isInMyHome}");

            // The capacity is stored so that later count updates can show it next to the member
            // count.
            roomCapacityNum = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.maxNumberCanJoin;
            Debug.Log($"[{TAG}::InitialHostControlPanel] maxNumberCanJoin: {roomCapacityNum}");
            // The self row is added first. UpdateUserListOrder later places all other rows just
            // after its sibling index.
            GameObject userItemObj = Instantiate(userItemPrefab);
            selfItem = userItemObj.GetComponent<RolesAndPermissionsUserItemCtrl>();
            selfItem.SetupData(user, true, IsSpaceOwner(user));
            panelView.AddUserItemObj(userItemObj);

            panelView.SetRemoveAllBtnActive(meIsHost);

            string token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            var orgData = ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.GetOrgMeetingData(token);
            if (orgData != null)
            {
                panelView.SetSpaceName(orgData.name);
            }

            // For invited user
            panelView.SetInvitedUserListRootActive(isInDynamicSession);

            // Transcription gets true as its last argument only when the meeting is neither a
            // container meeting nor a public space. Missing org data counts as not a container.
            var isContainer = orgData != null && orgData.orgMeetingType ==
                              ManagerComponent<VRMeetingViverseForBusinessManager>.Instance
                                  .ORG_MEETING_CONTAINER;
            transcribeUIController.Initialize(spaceOwnerMap, meIsHost, !isContainer && !isInPublicSpace);
            InitAssembleTeleportButtonRoot();

            // In a personal office the room lock buttons are hidden and get no listeners.
            // Elsewhere, each is wired to OnRoomLockBtnClick and made controllable only for hosts.
            if (isPersonalOffice)
            {
                foreach (KeyValuePair<HostControlCommand, RolesAndPermissionsLockBtnCtrl> pair in lockBtnTable)
                {
                    pair.Value.gameObject.SetActive(false);
                }
            }
            else
            {
                foreach (KeyValuePair<HostControlCommand, RolesAndPermissionsLockBtnCtrl> pair in lockBtnTable)
                {
                    RolesAndPermissionsLockBtnCtrl item = pair.Value;
                    item.AddEventListener(OnRoomLockBtnClick);
                    item.IsControlable = meIsHost;
                }
            }
            // Runs after meIsHost is known, because each row takes its controllable state from it.
            RefreshAllUserItem();
            checkPrivateTalkCoroutine = StartCoroutine(CoroutineCheckPrivateTalkState());
            // The flag is set before status data is requested, so the status handler, which checks
            // it, does not drop the reply.
            isInitialized = true;
            EventBus.TriggerEvent(new HostControlUiRequestStatusDataEvent());
        }

        /// <summary>
        /// Decides whether the option-menu button is shown, based on meeting type. Without business
        /// meeting data it is hidden. Container meetings check room ownership. Persistent meetings
        /// ask for space info. Dynamic meetings check for a live session and then building
        /// ownership.
        /// </summary>
        private void InitAssembleTeleportButtonRoot()
        {
            //Check if is space owner to see db.meeting menu and initial.
            string token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            OrgMeetingAndTypeModel meetingData =  ManagerComponent<VRMeetingViverseForBusinessManager>.Instance
                .GetOrgMeetingData(token);
            if (meetingData == null)
            {
                panelView.SetOptionMenuBtnRootActive(false);
                return;
            }

            // Container meetings need no request, so the room-owner check is applied at once.
            if (meetingData.orgMeetingType == ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.ORG_MEETING_CONTAINER)
            {
                //Check room owner
                bool isSelfCurrentRoomOwner = ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsSelfCurrentRoomOwner();
                
                Debug.Log($"[RolesAndPermissionsPanelController][InitAssembleTeleportButtonRoot][Container] " +
                          $"isSelfCurrentRoomOwner: {isSelfCurrentRoomOwner}");  
                panelView.SetOptionMenuBtnRootActive(isSelfCurrentRoomOwner);
            }
            else if(meetingData.orgMeetingType == ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.ORG_MEETING_PERSISTENT)
            {
                //Get VFB space info.
                ManagerComponent<VRMeetingVFBOMCManager>.Instance.GetSpaceInfo(token, (inSpaceInfo) =>
                {
                    // Persistent branch, running asynchronously. The button follows is_owner from
                    // the space info, and a missing payload or an error hides it.
                    Debug.Log($"[RolesAndPermissionsPanelController][InitAssembleTeleportButtonRoot][Persistent] GetSpaceInfo complete");
                    if (inSpaceInfo != null && inSpaceInfo.space != null)
                    {
                        bool isBuildingOrSpaceOwner = inSpaceInfo.space.is_owner;
                        Debug.Log($"[RolesAndPermissionsPanelController][InitAssembleTeleportButtonRoot][Persistent] " +
                                  $"isBuildingOrSpaceOwner: {isBuildingOrSpaceOwner}");
                        panelView.SetOptionMenuBtnRootActive(isBuildingOrSpaceOwner);
                    }
                    else
                    {
                        Debug.Log($"[RolesAndPermissionsPanelController][InitAssembleTeleportButtonRoot][Persistent] " +
                                  $"SpaceInfo is null or indicates not a space.");
                        panelView.SetOptionMenuBtnRootActive(false);
                    }
                }, (inErr) =>
                {
                    Debug.LogError($"[RolesAndPermissionsPanelController][InitAssembleTeleportButtonRoot][Persistent] " +
                                   $"GetSpaceInfo failed, err : {inErr.Msg}");
                    panelView.SetOptionMenuBtnRootActive(false);
                }, true);
            }
            else if (meetingData.orgMeetingType == ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.ORG_MEETING_DYNAMIC)
            {
                // Dynamic branch. It fetches the sessions around now, and the button is shown only
                // if the local user created one that is running now. With no live session it falls
                // back to building ownership.
                var tempRetrieveInput = new RetrieveDynamicSessionTimePreiodInputModel();
                // The query spans ten minutes centred on now. Only a session that contains the
                // current timestamp counts.
                var currentTime = System.DateTime.Now.AddMinutes(-5);
                var endTime = System.DateTime.Now.AddMinutes(5);
                tempRetrieveInput.startTimestamp = TimeUtility.DateTimeToTimestamp(currentTime);
                tempRetrieveInput.endTimestamp = TimeUtility.DateTimeToTimestamp(endTime);
                tempRetrieveInput.token = token;
                DynamicSessionData ongoingDynamicSessionData = null; 
                VrMeetingWebServiceHelperForVfbDynamicSession service = new VrMeetingWebServiceHelperForVfbDynamicSession();
                service.RetrieveDynamicSessionTimePeriodRequest(tempRetrieveInput, (dataMsg) =>
                {
                    long currentTimestamp = TimeUtility.GetCurTimeStamp();
                    Debug.Log($"[RolesAndPermissionsPanelController][InitAssembleTeleportButtonRoot][Dynamic][GetDynamicSession-Succeed] " +
                              $"currentTimestamp: {currentTimestamp}");
                    var dataArray = JsonUtility.FromJson<DynamicSessionDataArray>(dataMsg);
                    // This local variable shadows the field of the same name, so the field set
                    // from the host list is left unchanged.
                    var isInDynamicSession = false;
                    foreach (var sessionData in dataArray.sessions)
                    {
                        long sessionStart = sessionData.sessionStartTime;
                        long sessionEnd = sessionData.sessionEndTime;
                        
                        Debug.Log($"[RolesAndPermissionsPanelController][InitAssembleTeleportButtonRoot][Dynamic][GetDynamicSession-Succeed] " +
                                  $"A session: {sessionStart} - {sessionEnd}");

                        // A removed session is skipped. Start is inclusive and end is exclusive,
                        // so a session ending exactly now does not count. If several match, the
                        // last one in the array is used.
                        if (!sessionData.removed && currentTimestamp >= sessionStart && currentTimestamp < sessionEnd)
                        {
                            Debug.Log($"[RolesAndPermissionsPanelController][InitAssembleTeleportButtonRoot][Dynamic][GetDynamicSession-Succeed] " +
                                      $"Session time overlap with now. The dynamic room is in use.");
                            isInDynamicSession = true;
                            ongoingDynamicSessionData = sessionData;
                        }
                    }
                    if (isInDynamicSession)
                    {
                        Debug.Log($"[RolesAndPermissionsPanelController][InitAssembleTeleportButtonRoot][Dynamic][GetDynamicSession-Succeed] " +
                                  $"Now in a dynamic session.");
                        if (ongoingDynamicSessionData.creatorAccountId == VRMeetingDataManager.instance.UsersData.Me.Profile.Id)
                        {
                            Debug.Log($"[RolesAndPermissionsPanelController][InitAssembleTeleportButtonRoot][Dynamic][GetDynamicSession-Succeed] " +
                                      $"I'm the creator (session owner).");
                            panelView.SetOptionMenuBtnRootActive(true);
                        }
                        else
                        {
                            Debug.Log($"[RolesAndPermissionsPanelController][InitAssembleTeleportButtonRoot][Dynamic][GetDynamicSession-Succeed] " +
                                      $"I'm not the creator (session owner).");
                            panelView.SetOptionMenuBtnRootActive(false);
                        }
                    }
                    else
                    {
                        Debug.Log($"[RolesAndPermissionsPanelController][InitAssembleTeleportButtonRoot][Dynamic][GetDynamicSession-Succeed] " +
                                  $"Now is not in a dynamic session.");
                        // The fallback asks for the building the dynamic room belongs to, and the
                        // button follows that building's is_owner.
                        ManagerComponent<VRMeetingVFBOMCManager>.Instance.GetBuildingInfo(meetingData.belongToContainer, (inBuildingInfo) =>
                        {
                            Debug.Log($"[RolesAndPermissionsPanelController][InitAssembleTeleportButtonRoot][Dynamic][GetBuildingInfo-Succeed] " +
                                      $"GetBuildingInfo complete");
                            if (inBuildingInfo != null && inBuildingInfo.building_info != null)
                            {
                                bool isBuildingOrSpaceOwner = inBuildingInfo.building_info.is_owner;
                                Debug.Log($"[RolesAndPermissionsPanelController][InitAssembleTeleportButtonRoot][Dynamic][GetBuildingInfo-Succeed] " +
                                          $"isBuildingOrSpaceOwner: {isBuildingOrSpaceOwner}");
                                panelView.SetOptionMenuBtnRootActive(isBuildingOrSpaceOwner);
                            }
                            else
                            {
                                Debug.Log($"[RolesAndPermissionsPanelController][InitAssembleTeleportButtonRoot][Dynamic][GetBuildingInfo-Succeed] " +
                                          $"BuildingInfo is null.");
                                panelView.SetOptionMenuBtnRootActive(false);
                            }
                        }, (inErr) =>
                        {
                            Debug.LogError($"[RolesAndPermissionsPanelController][InitAssembleTeleportButtonRoot][Dynamic][GetBuildingInfo-Failed] " +
                                           $"GetBuildingInfo failed, err : {inErr.Msg}");
                            panelView.SetOptionMenuBtnRootActive(false);
                        }, true);
                    }
                    
                }, (errorMsg) =>
                {
                    // When the session query fails, only an error is logged, and the button is
                    // left as it was.
                    Debug.LogError($"[RolesAndPermissionsPanelController][InitAssembleTeleportButtonRoot][GetDynamicSession-Failed] " +
                                   $"Error message: {errorMsg}");
                });
            }
        }

        /// <summary>
        /// Showing always goes ahead. Hiding is refused while any command is pending, and the
        /// pending list is logged instead. For example, with LockShare pending, a hide request
        /// leaves the overlay up.
        /// </summary>
        private void ShowLoadingObj(bool isShow)
        {
            Debug.Log($"[{TAG}::ShowLoadingObj] isShow: {isShow}");

            if (waitRequestList.Count > 0 && !isShow)
            {
                string waitCstr = string.Empty;
                foreach (var i in waitRequestList)
                {
                    waitCstr += i + ",";
                }

                Debug.LogError($"[{TAG}::ShowLoadingObj] Waiting for response from server: {waitCstr}");
                return;
            }
            panelView.SetLoadingObjActive(isShow);
        }

        /// <summary>
        /// Collects the lock buttons under lockBtnRoot, keyed by the command each one declares.
        /// GetComponentsInChildren without includeInactive returns only active buttons, so a button
        /// inactive at Start is never registered.
        /// </summary>
        private void SetupRoomLockBtns()
        {
            RolesAndPermissionsLockBtnCtrl[] lockBtns = lockBtnRoot.GetComponentsInChildren<RolesAndPermissionsLockBtnCtrl>();
            foreach (RolesAndPermissionsLockBtnCtrl lockBtn in lockBtns)
            {
                HostControlCommand cmd = lockBtn.LockCommand;
                if (!lockBtnTable.ContainsKey(cmd))
                {
                    lockBtnTable.Add(cmd, lockBtn);
                }
                else
                {
                    Debug.LogError($"[{TAG}::SetupRoomLockBtns] " +
                                   $"Duplicate lock button command: {cmd} lockBtn: {lockBtn.name}");
                }
            }
        }

        /// <summary>
        /// The lock-all button is shown or hidden by host status. Every other button stays visible
        /// and only becomes controllable or not.
        /// </summary>
        private void UpdateRoomLockBtn()
        {
            foreach (KeyValuePair<HostControlCommand, RolesAndPermissionsLockBtnCtrl> pair in lockBtnTable)
            {
                RolesAndPermissionsLockBtnCtrl lockBtn = pair.Value;
                if (lockBtn.LockCommand == HostControlCommand.LockAll)
                {
                    lockBtn.gameObject.SetActive(meIsHost);
                }
                else
                {
                    lockBtn.IsControlable = meIsHost;
                }
            }
        }

        /// <summary>
        /// Syncs the rows with the current online users in two passes. It creates rows for unknown
        /// ids, then removes rows whose id is no longer online. After that it re-sorts, re-runs any
        /// active search, updates both counts and schedules a visibility pass.
        /// </summary>
        private void RefreshAllUserItem()
        {
            User[] allOnlineUsers = VRMeetingDataManager.instance.UsersData.AllOnlineUsers;
            int userCount = allOnlineUsers.Length;
            Debug.Log($"[{TAG}::RefreshAllUserItem] Number of Online users : {userCount}");
            // Create user item by users data just found
            for (int i = 0; i < userCount; i++)
            {
                User user = allOnlineUsers[i];
                if (user != null)
                {
                    string userId = user.Profile.Id;
                    Debug.Log($"[{TAG}::RefreshAllUserItem] Try to create user id : {userId}");
                    
                    // Ids already shown keep their existing row, so rebuilding never duplicates a
                    // row.
                    if (!userItemTable.ContainsKey(userId))
                    {
                        CreateUserItem(user);
                    }
                    else
                    {
                        Debug.Log($"[{TAG}::RefreshAllUserItem] user id : {userId} already existed in UI, no need to create it again");
                    }
                }
                else
                {
                    Debug.LogError($"[{TAG}::RefreshAllUserItem] the user data is null, i : {i}");
                }
            }

            // Remove offline user item which doesn't listed in allOnlineUsers array 
            int foundCount = 0;
            // Ids to remove are collected first and removed after the loop, because a Dictionary
            // cannot be changed while it is enumerated. For example, rows {a,b,c} with online
            // users {a,c} remove only b.
            var removeUserIdList = new List<string>();
            foreach (KeyValuePair<string, RolesAndPermissionsUserItemCtrl> pair in userItemTable)
            {
                bool isFound = false;
                foreach (var user in allOnlineUsers)
                {
                    if (user.Profile.Id == pair.Key)
                    {
                        foundCount++;
                        isFound = true;
                        break;
                    }
                }
                if (!isFound)
                {
                    Debug.LogWarning($"[{TAG}::RefreshAllUserItem] User id : {pair.Key} is not online, but it's in UI, try to remove it");
                    removeUserIdList.Add(pair.Key);
                }
            }
            Debug.Log($"[{TAG}::RefreshAllUserItem] Remove offline user count: {removeUserIdList.Count}");
            foreach (var userId in removeUserIdList)
            {
                RemoveUserItem(userId);
            }

            // Order matters here: sorting and the search filter run before the counts, and the
            // count in search mode depends on the filtered list.
            UpdateUserListOrder();
            UpdateSearchUserList();
            UpdateRoomUserNumber();
            UpdateInvitedUserNumber();
            UpdateUserItemVisible();
        }

        private void CreateUserItem(User user)
        {
            GameObject userItemObj = Instantiate(userItemPrefab);
            RolesAndPermissionsUserItemCtrl userItemCtrl = userItemObj.GetComponent<RolesAndPermissionsUserItemCtrl>();
            userItemCtrl.SetupData(user, false, IsSpaceOwner(user));
            // Each row's buttons open this panel's dialogs through these callbacks, so the row
            // itself raises no host-control events.
            userItemCtrl.OnOpenDialogAction = OnOpenUserLockCtrlDialog;
            userItemCtrl.OnAssignCoOwnerAction = OnOpenAssignCoOwnerDialog;
            userItemCtrl.OnRemoveCoOwnerAction = OnOpenRemoveCoOwnerDialog;
            userItemCtrl.OnKickUserAction = OnOpenKickUserDialog;
            userItemCtrl.OnMoreCtrlAction = OnOpenMoreCtrlDialog;
            userItemCtrl.OnPrivateTalkAction = OnOpenPrivateTalkDialog;
            string userId = user.Profile.Id;
            // A row created before any per-user data arrives starts with the null lock state. It
            // is updated when the next per-user event arrives.
            if (individualUsersData != null && individualUsersData.ContainsKey(userId))
            {
                HostControlIndividualUserData individualData = individualUsersData[userId];
                userItemCtrl.SetLockState(individualData);
            }
            else
            {
                userItemCtrl.SetLockState(null);
            }
            userItemCtrl.SetControlable(meIsHost);
            // The key is checked again here, so a direct call for an id already shown still adds
            // an object to the panel but does not replace the tracked row.
            if (!userItemTable.ContainsKey(userId))
            {
                userItemTable.Add(userId, userItemCtrl);
            }
            panelView.AddUserItemObj(userItemObj);
        }

        /// <summary>
        /// Invited rows are never controllable and are shown offline from the start. Dictionary.Add
        /// throws if the same account id appears twice in the invite list.
        /// </summary>
        private void CreateInvitedUserItem(User user)
        {
            GameObject userItemObj = Instantiate(userItemPrefab);
            RolesAndPermissionsUserItemCtrl userItemCtrl = userItemObj.GetComponent<RolesAndPermissionsUserItemCtrl>();
            userItemCtrl.SetupData(user, false, IsSpaceOwner(user));
            userItemCtrl.SetLockState(null);
            userItemCtrl.SetControlable(false);
            userItemCtrl.SetIsOffline(true);
            invitedUserItemTable.Add(user.Profile.Id, userItemCtrl);
            panelView.AddInvitedUserItemObj(userItemObj);
        }

        /// <summary>
        /// Removes and destroys a row by id. An unknown id is only logged.
        /// </summary>
        private void RemoveUserItem(string userId)
        {
            if (userItemTable.ContainsKey(userId))
            {
                Component t = userItemTable[userId];
                t.gameObject.transform.SetParent(null); // Detach from parent to avoid blank space
                // Destroy runs at the end of the frame. Detaching first, as noted above, takes the
                // row out of the layout at once.
                Destroy(t.gameObject);
                userItemTable.Remove(userId);
            }
            else
            {
                Debug.LogError($"[{TAG}::RemoveUserItem] Didn't find id : {userId}");
            }
        }

        /// <summary>
        /// Applies meIsHost to every online row. The self row is not included.
        /// </summary>
        private void UpdateAllUserItemCtrl()
        {
            foreach (KeyValuePair<string, RolesAndPermissionsUserItemCtrl> pair in userItemTable)
            {
                pair.Value.SetControlable(meIsHost);
            }
        }

        /// <summary>
        /// Sorts the other users' rows with their own CompareTo and places them right after the
        /// self row. For example, if the self row is sibling 0 and three rows sort as c, a, b, they
        /// become siblings 1, 2 and 3 in that order.
        /// </summary>
        private void UpdateUserListOrder()
        {
            List<RolesAndPermissionsUserItemCtrl> userList = new List<RolesAndPermissionsUserItemCtrl>();
            userList.AddRange(userItemTable.Values);
            // The self row is a separate instance from every table entry, so removing it leaves
            // the list as the table values.
            userList.Remove(selfItem);

            // Sort user items
            userList.Sort((RolesAndPermissionsUserItemCtrl x, RolesAndPermissionsUserItemCtrl y) =>
            {
                return x.CompareTo(y);
            });

            int index = selfItem.gameObject.transform.GetSiblingIndex() + 1;
            int count = userList.Count;
            for (int i = 0; i < count; i++)
            {
                var item = userList[i];
                var order = i + index;
                item.transform.SetSiblingIndex(order);
            }
        }

        /// <summary>
        /// Invited rows are sorted the same way. Sibling slots start at 1, so index 0 of their
        /// container keeps whatever child it already had.
        /// </summary>
        private void UpdateInvitedListOrder()
        {
            List<RolesAndPermissionsUserItemCtrl> userList = new List<RolesAndPermissionsUserItemCtrl>();
            userList.AddRange(invitedUserItemTable.Values);

            // Sort user items
            userList.Sort((RolesAndPermissionsUserItemCtrl x, RolesAndPermissionsUserItemCtrl y) =>
            {
                return x.CompareTo(y);
            });

            int index = 1;
            int count = userList.Count;
            for (int i = 0; i < count; i++)
            {
                var item = userList[i];
                var order = i + index;
                item.transform.SetSiblingIndex(order);
            }
        }

        /// <summary>
        /// Debounces visibility work. Each call cancels the pending pass and starts a new one, so a
        /// burst of scroll events leads to a single pass 0.2 seconds after the last one.
        /// </summary>
        private void UpdateUserItemVisible()
        {
            if (updateItemVisibleCoroutine != null) {
                StopCoroutine(updateItemVisibleCoroutine);
                updateItemVisibleCoroutine = null;
            }
            updateItemVisibleCoroutine = StartCoroutine(DelayUpdateUserItemVisible());
        }

        /// <summary>
        /// To reduce the number of calculations, use a delay to cluster calls.
        /// </summary>
        private IEnumerator DelayUpdateUserItemVisible()
        {
            // After the delay, every row, the self row and each active invited row is enabled only
            // if the viewport helper reports its rect visible. Rows without a RectTransform are
            // skipped.
            yield return new WaitForSeconds(0.2f);
            foreach (KeyValuePair<string, RolesAndPermissionsUserItemCtrl> pair in userItemTable)
            {
                var userItem = pair.Value;
                RectTransform rect = userItem.gameObject.GetComponent<RectTransform>();
                if (rect == null)
                {
                    continue;
                }
                bool isVisible = viewportHelper.IsItemVisible(rect);
                userItem.SetEnable(isVisible);
            }

            // The self row is checked separately because it is not in userItemTable.
            if (selfItem != null)
            {
                RectTransform rect = selfItem.gameObject.GetComponent<RectTransform>();
                bool isVisible = viewportHelper.IsItemVisible(rect);
                selfItem.SetEnable(isVisible);
            }

            // Invited rows hidden because their user is online are skipped, so they keep their
            // current enabled state.
            foreach (KeyValuePair<string, RolesAndPermissionsUserItemCtrl> pair in invitedUserItemTable)
            {
                var userItem = pair.Value;
                if (userItem.gameObject.activeSelf == false)
                {
                    continue;
                }
                RectTransform rect = userItem.gameObject.GetComponent<RectTransform>();
                if (rect == null)
                {
                    continue;
                }
                bool isVisible = viewportHelper.IsItemVisible(rect);
                userItem.SetEnable(isVisible);
            }
        }
        
        /// <summary>
        /// A command with no registered button is logged and ignored. In a personal office the
        /// buttons exist but are hidden, so updates still reach them.
        /// </summary>
        private void UpdateRoomLockBtnStatus(HostControlCommand command, bool isLocked)
        {
            if (lockBtnTable.ContainsKey(command))
            {
                RolesAndPermissionsLockBtnCtrl lockBtn = lockBtnTable[command];
                lockBtn.SetLocked(isLocked);
            }
            else
            {
                Debug.LogError($"[{TAG}::UpdateRoomLockBtnStatus] Lock button not found! command: {command}");
            }
        }

        /// <summary>
        /// Maps each lock command to its telemetry label. Any other command is logged and sends
        /// nothing. Callers invoke this only when a lock is turned on.
        /// </summary>
        private void SendHostControlLockTelemetryEvent(HostControlCommand hostControlCommand)
        {
            var value = string.Empty;
            switch (hostControlCommand)
            {
                case HostControlCommand.LockAll:
                    value = "Lock all";
                    break;
                case HostControlCommand.LockCamera:
                    value = "Lock camera";
                    break;
                case HostControlCommand.LockDrawing:
                    value = "Lock pen";
                    break;
                case HostControlCommand.LockEmoji:
                    value = "Lock emoji";
                    break;
                case HostControlCommand.LockLaser:
                    value = "Lock laser pointer";
                    break;
                case HostControlCommand.LockShare:
                    value = "Disable share";
                    break;
                case HostControlCommand.LockTeamNote:
                    value = "Lock team note";
                    break;
                case HostControlCommand.LockTeleport:
                    value = "Disable teleport";
                    break;
                case HostControlCommand.LockToSeat:
                    value = "Lock to seat";
                    break;
                case HostControlCommand.LockUseMic:
                    value = "Mute room";
                    break;
                default:
                    Debug.LogError($"[{TAG}::SendHostControlLockTelemetryEvent] " +
                                   $"UnSupport lock command: {hostControlCommand}");
                    return;
            }
            EventBus.TriggerEvent(new TelemetryHostControlEvent(value, "")); // The 2nd argument is optional.
        }
        
        /// <summary>
        /// Search mode shows the number of matches without capacity. Otherwise it shows the online
        /// rows plus one for the self row, out of capacity; for example, four online rows in a room
        /// of ten shows 5 of 10.
        /// </summary>
        private void UpdateRoomUserNumber()
        {
            string titleKey = isInDynamicSession ? SessionMemberListTitleKey : SpaceMemberListTitleKey;
            string title = LanguageManager.Instance.GetTextValue(titleKey);
            int number;
            
            if (isInSearchMode)
            {
                number = searchedUsers.Count;
                panelView.SetRoomUserNumber(title, number);
            }
            else
            {
                number = (userItemTable == null) ? 1 : (userItemTable.Count + 1);
                panelView.SetRoomUserNumber(title, number, roomCapacityNum);
            }
        }

        /// <summary>
        /// Does nothing outside a dynamic session. An invited user who is also online has the
        /// invited row hidden and is not counted. For example, six invited users, two of whom are
        /// online, show 4.
        /// </summary>
        private void UpdateInvitedUserNumber()
        {
            if (!isInDynamicSession)
            {
                return;
            }

            var number = invitedUserItemTable.Count;
            
            foreach (KeyValuePair<string, RolesAndPermissionsUserItemCtrl> pair in invitedUserItemTable)
            {
                var userItem = pair.Value;
                if (userItemTable.ContainsKey(pair.Key))
                {
                    userItem.SetActive(false);
                    number--;
                }
                else
                {
                    userItem.SetActive(true);
                }
            }
            
            string title = LanguageManager.Instance.GetTextValue(InvitedMemberListTitleKey);
            panelView.SetInvitedUserNumber(title, number);
        }

        /// <summary>
        /// Polls every 0.2 seconds for as long as the coroutine runs, refreshing whether each
        /// online user can be offered a private talk. OnCloseBtnClick stops it.
        /// </summary>
        private IEnumerator CoroutineCheckPrivateTalkState()
        {
            while (true)
            {
                yield return new WaitForSeconds(0.2f);
                foreach (KeyValuePair<string, RolesAndPermissionsUserItemCtrl> pair in userItemTable)
                {
                    bool available = VRMeetingPrivateTalkManager.IsUserAvailablePrivateTalk(pair.Key);
                    pair.Value.SetAllowPrivateTalk(available); 
                }
            }
        }

        /// <summary>
        /// Copies the host table into spaceOwnerMap after clearing it. The source is a Dictionary,
        /// so its keys are unique and Add cannot collide.
        /// </summary>
        private void SetVfbHostList(Dictionary<string, VfbOwnerInfoBasic> vfbHostTable)
        {
            spaceOwnerMap.Clear();
            foreach(KeyValuePair<string, VfbOwnerInfoBasic> entry in vfbHostTable)
            {
                spaceOwnerMap.Add(entry.Key, entry.Value);
            }
        }
        
        /// <summary>
        /// With an empty map nobody is a space owner, so before the host list arrives every user
        /// returns false.
        /// </summary>
        private bool IsSpaceOwner(User user)
        {
            if (spaceOwnerMap == null || spaceOwnerMap.Count <= 0)
            {
                return false;
            }

            return spaceOwnerMap.ContainsKey(user.Profile.Id);
        }

        /// <summary>
        /// Turns off the keyboard helper in non-VR mode and puts the localised hint into the search
        /// field.
        /// </summary>
        private void InitialSearchFunction()
        {
            if (multiKeyboardTransHelper != null && VRSystem.instance != null)
            {
                if (VRSystem.instance.IsNonVRMode)
                {
                    multiKeyboardTransHelper.enabled = false;
                }
            }

            string defaultTextKey = DefaultSearchKey;
            string defaultText = SmartLocalization.LanguageManager.Instance.GetTextValue(defaultTextKey);
            panelView.SetSearchFieldText(defaultText);
        }
        
        /// <summary>
        /// Shows only rows whose user id appears in the given list, and hides the rest. SetActive
        /// is called only when the state actually changes.
        /// </summary>
        private void SetPartialUserVisible(List<RolesAndPermissionsUserItemCtrl> visibleUserList)
        {
            if (selfItem != null)
            {
                var foundInList = false;
                foreach (var item in visibleUserList)
                {
                    if (item.CurrentUserId == selfItem.CurrentUserId)
                    {
                        foundInList = true;
                        break;
                    }
                }

                // The self row takes part in the filter like any other row.
                if (selfItem.gameObject.activeSelf != foundInList)
                {
                    selfItem.gameObject.SetActive(foundInList);
                }
            }

            foreach (KeyValuePair<string, RolesAndPermissionsUserItemCtrl> pair in userItemTable)
            {
                var userItem = pair.Value;
                var foundInList = false;
                foreach (var item in visibleUserList)
                {
                    if (item.CurrentUserId == userItem.CurrentUserId)
                    {
                        foundInList = true;
                        break;
                    }
                }

                if (userItem.gameObject.activeSelf != foundInList)
                {
                    userItem.gameObject.SetActive(foundInList);
                }
            }
        }

        /// <summary>
        /// Shows or hides every row at once, including the self row. Invited rows are left alone,
        /// since their list root is handled separately.
        /// </summary>
        private void SetAllUserVisible(bool isVisible)
        {
            if (selfItem != null && selfItem.gameObject.activeSelf != isVisible)
            {
                selfItem.gameObject.SetActive(isVisible);
            }

            foreach (KeyValuePair<string, RolesAndPermissionsUserItemCtrl> pair in userItemTable)
            {
                var userItem = pair.Value;
                if (userItem.gameObject.activeSelf != isVisible)
                {
                    userItem.gameObject.SetActive(isVisible);
                }
            }
        }
        
        /// <summary>
        /// Marks search mode and stores the keyword, then matches every rendered row, self
        /// included, by case-insensitive substring of the username. For example, "an" matches a
        /// name containing "An" or "an". No match hides all rows and shows the no-result notice.
        /// </summary>
        private void DoSearch(string keyword)
        {
            // The keyword is logged through SyncStringUtils.GetHideString rather than as plain
            // text.
            Debug.Log($"[{TAG}::DoSearch] Key: {SyncStringUtils.GetHideString(keyword, 3)}.");
            isInSearchMode = true;
            searchedUsers.Clear();
            searchKeyword = keyword;
            
            // Search Org member
            Debug.Log($"[{TAG}::DoSearch] Search org member.");
            var allRenderedUsers = new List<RolesAndPermissionsUserItemCtrl>();
            foreach (KeyValuePair<string, RolesAndPermissionsUserItemCtrl> pair in userItemTable)
            {
                allRenderedUsers.Add(pair.Value);
            }

            allRenderedUsers.Add(selfItem);

            // Rows with an empty username never match, whatever the keyword is.
            List<RolesAndPermissionsUserItemCtrl> orgList = allRenderedUsers.FindAll(x =>
            {
                var result = !string.IsNullOrEmpty(x.Username)
                             && x.Username.IndexOf(searchKeyword, System.StringComparison.OrdinalIgnoreCase) >= 0;
                return result;
            });

            // Show search result
            if (orgList != null && orgList.Count > 0)
            {
                Debug.Log($"[{TAG}::DoSearch] Matched: {orgList.Count}.");
                searchedUsers.AddRange(orgList);
                panelView.SetNoSearchResultObjActive(false);
                SetPartialUserVisible(searchedUsers);
            }
            else
            {
                Debug.Log($"[{TAG}::DoSearch] No result.");
                panelView.SetNoSearchResultObjActive(true);
                SetAllUserVisible(false);
            }
            
            // Remove-all and the invited list are hidden while a search is applied, and StopSearch
            // restores both.
            panelView.SetRemoveAllBtnActive(false);
            panelView.SetInvitedUserListRootActive(false);
        }

        /// <summary>
        /// Clears the search state and cached keyboard text, shows every row again, and restores
        /// the remove-all button and invited list from meIsHost and isInDynamicSession.
        /// </summary>
        private void StopSearch()
        {
            isInSearchMode = false;
            searchKeyword = "";
            viewerKeyboardCache = "";
            SetAllUserVisible(true);
            panelView.SetRemoveAllBtnActive(meIsHost);
            panelView.SetInvitedUserListRootActive(isInDynamicSession);
        }
        
        /// <summary>
        /// Re-applies the stored keyword after the rows change, so users who joined or left are
        /// filtered too. Outside search mode it does nothing.
        /// </summary>
        private void UpdateSearchUserList()
        {
            if (!isInSearchMode)
            {
                return;
            }
            Debug.Log($"[{TAG}::UpdateSearchUserList] Key: {SyncStringUtils.GetHideString(searchKeyword, 3)}.");
            searchedUsers.Clear();
            var allRenderedUsers = new List<RolesAndPermissionsUserItemCtrl>();
            foreach (KeyValuePair<string, RolesAndPermissionsUserItemCtrl> pair in userItemTable)
            {
                allRenderedUsers.Add(pair.Value);
            }
            allRenderedUsers.Add(selfItem);

            List<RolesAndPermissionsUserItemCtrl> orgList = allRenderedUsers.FindAll(x =>
            {
                var result = !string.IsNullOrEmpty(x.Username)
                             && x.Username.IndexOf(searchKeyword, System.StringComparison.OrdinalIgnoreCase) >= 0;
                return result;
            });

            if (orgList != null && orgList.Count > 0)
            {
                Debug.Log($"[{TAG}::UpdateSearchUserList] Matched: {orgList.Count}.");
                searchedUsers.AddRange(orgList);
                panelView.SetNoSearchResultObjActive(false);
                SetPartialUserVisible(searchedUsers);
            }
            else
            {
                Debug.Log($"[{TAG}::UpdateSearchUserList] No result.");
                panelView.SetNoSearchResultObjActive(true);
                SetAllUserVisible(false);
            }
        }
        
        /// <summary>
        ///     Catch the action that the unity input is clicked, call the 3D keyboard
        /// </summary>
        public void OnSearchTextFieldPress()
        {
            Debug.Log($"[{TAG}::OnSearchTextFieldPress]");
            // Opens or reopens the in-room keyboard. In non-VR mode the search field is registered
            // with the keyboard manager, along with enter, text-change and close callbacks, and
            // the cached text is restored. In VR mode the keyboard is seeded with the current
            // keyword and the key callback is set.
            if (keyboardSpawner != null)
            {
                ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetPrivate(false);
                keyboardSpawner.CreateOrReOpenInRoomKeyboard(null, CurrentKeyboardPlace.Room);

                if (VRSystem.instance.IsNonVRMode)
                {
                    // (non-VR) handle keyboard into viewer canvas
                    if (keyboardSpawner.IsCurrentKeyboardUsed())
                    {
                        ManagerComponent<MultiLanguageKeyboardManager>.Instance.RegisterInputField(panelView.GetSearchField());
                        ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetKeyboardLanguage(KeyboardLanguageType.TARGET_INPUTFIELD);
                        ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetKeyPressedCallback(OnViewerCanvasEnterKeyPressed );
                        ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetInputStringChangedCallback(OnViewerKeyboardInputChange);
                        keyboardSpawner.AddOnCloseBtnClickedCallback(OnViewerCanvasKeyboardClose);
                        ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetText(viewerKeyboardCache);
                    }
                }
                else
                {
                    // (Vr mode) handle keyboard into 3d keyboard
                    if (keyboardSpawner.IsCurrentKeyboardUsed())
                    {
                        ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetText(searchKeyword);// Update text cache.
                        ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetKeyPressedCallback(OnKeyPress);
                    }
                }
            }
        }
        
        /// <summary>
        ///  Catch the action that the keyboard button is pressed. (Apply on the standalone mode)
        /// </summary>
        public void OnSearchButtonPress()
        {
            // Reads the keyword from the search field in non-VR mode or from the keyboard manager
            // in VR, and closes the keyboard either way. An empty keyword, or one equal to the
            // applied search, stops here.
            Debug.Log($"[{TAG}::OnSearchButtonPress]");
            if (keyboardSpawner == null)
            {
                Debug.LogError($"[{TAG}::OnSearchButtonPress] Unexpected case.");
                return;
            }
            
            string keyword = "";
            if(VRSystem.instance.IsNonVRMode)
            {
                keyword = panelView.GetSearchFieldText();
            }
            else
            {
                keyword = ManagerComponent<MultiLanguageKeyboardManager>.Instance.GetText();
            }
            keyboardSpawner.CloseInRoomKeyboard();

            // The keyboard is already closed at this point, so an empty search leaves the panel
            // unchanged.
            if (string.IsNullOrEmpty(keyword))
            {
                Debug.LogError($"[{TAG}::OnSearchButtonPress] Empty search keyword.");
                return;
            }

            if (searchKeyword == keyword)
            {
                Debug.LogError($"[{TAG}::OnSearchButtonPress] Same keyword.");
                return;
            }

            // The field shows the accepted keyword before the search runs. The count is then
            // redrawn in search mode, and the buttons swap to stop-search.
            panelView.SetSearchFieldText(keyword);
            DoSearch(keyword);
            UpdateRoomUserNumber();
            panelView.SetSearchBtnActive(false);
            panelView.SetStopSearchBtnActive(true);
        }

        /// <summary>
        ///  Catch the action that the stop search button is pressed.
        /// </summary>
        public void OnStopSearchButtonPress()
        {
            // Closes the keyboard, puts the hint back, leaves search mode, and redraws the count,
            // visibility and buttons.
            Debug.Log($"[{TAG}::OnStopSearchButtonPress]");
            if (keyboardSpawner != null)
            {
                keyboardSpawner.CloseInRoomKeyboard();
            }

            // Reset default key text.
            string defaultTextKey = DefaultSearchKey;
            string defaultText = SmartLocalization.LanguageManager.Instance.GetTextValue(defaultTextKey);
            panelView.SetSearchFieldText(defaultText);
            StopSearch();
            
            UpdateRoomUserNumber();
            UpdateUserItemVisible();
            panelView.SetSearchBtnActive(true);
            panelView.SetStopSearchBtnActive(false);
            panelView.SetNoSearchResultObjActive(false);
        }

        private void OnKeyPress(MultiLanguageKeyboardBaseController.KeyType type, string text)
        {
            // A ClickEvent is raised for every key, before the key type is checked.
            EventBus.TriggerEvent(new ClickEvent());

            // Only OUTPUT and ENTER start a search. Other keys just change the text.
            if (type == MultiLanguageKeyboardBaseController.KeyType.OUTPUT || 
                type == MultiLanguageKeyboardBaseController.KeyType.ENTER)
            {//When enter key is pressed(or output key is pressed in 3d keyboard mode), start search and close the 3dkeyboard.
                OnSearchButtonPress();
            }
        }
        
        /// <summary>
        /// Non-VR enter path. The keyword comes from the field only if something was typed, so the
        /// hint text in an untouched field is never searched. The same empty and repeated-keyword
        /// checks apply as in OnSearchButtonPress.
        /// </summary>
        private void OnViewerCanvasEnterKeyPressed(MultiLanguageKeyboardBaseController.KeyType keyType, string enterString)
        {
            if (keyType == MultiLanguageKeyboardBaseController.KeyType.ENTER)
            {
                keyboardSpawner.CloseInRoomKeyboard();

                var keyword = viewerKeyboardCache.Length > 0 ? panelView.GetSearchFieldText() : "";

                if (string.IsNullOrEmpty(keyword))
                {
                    Debug.LogError($"[{TAG}::OnViewerCanvasEnterKeyPressed] Empty keyword.");
                    return;
                }

                if (searchKeyword == keyword)
                {
                    Debug.LogError($"[{TAG}::OnViewerCanvasEnterKeyPressed] Same keyword.");
                    return;
                }
                
                DoSearch(keyword);
                UpdateRoomUserNumber();
                panelView.SetSearchBtnActive(false);
                panelView.SetStopSearchBtnActive(true);
            }
        }

        /// <summary>
        /// Mirrors each change of the non-VR keyboard into both the cache and the visible field.
        /// </summary>
        private void OnViewerKeyboardInputChange(string inStr)
        {
            viewerKeyboardCache = inStr;
            panelView.SetSearchFieldText(inStr);
        }
        
        /// <summary>
        /// Unregisters itself, then puts the hint back only when nothing was typed and no search is
        /// applied, so an applied keyword stays visible.
        /// </summary>
        private void OnViewerCanvasKeyboardClose()
        {
            Debug.Log($"[{TAG}::OnKeyboardClose]");
            if (keyboardSpawner != null)
            {
                keyboardSpawner.RemoveOnCloseBtnClickedCallback(OnViewerCanvasKeyboardClose);
            }

            if (viewerKeyboardCache.Length == 0 && searchKeyword.Length == 0)
            {
                string defaultTextKey = DefaultSearchKey;
                string defaultText = SmartLocalization.LanguageManager.Instance.GetTextValue(defaultTextKey);
                panelView.SetSearchFieldText(defaultText);
            }
        }
    }
}
