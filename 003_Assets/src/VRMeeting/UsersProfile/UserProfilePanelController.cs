/*
 * Shows the local user's profile through UserProfilePanelView, builds a preview avatar, and asks
 * over EventBus for the user's organisation buildings, keeping a loading overlay up until the
 * reply arrives. Button handlers open child UI: the edit-name dialog, a web avatar creator and a
 * calibration menu, and the last two are kept in fields so closing can tear them down.
 * isPanelClosing lets a close wait for the web avatar panel to report back before this object is
 * destroyed. isGeneratingAvatar makes the avatar-created and avatar-failed handlers clear the
 * overlay only for a self-avatar rebuild this panel started.
 */
namespace VRMeeting.UsersProfile
{
    using System.Collections.Generic;
    using CommonComponent;
    using Events.AvatarEvents;
    using Events.Common;
    using Events.TelemetryEvents;
    using Events.UI;
    using Events.UserName;
    using Events.UsersProfile;
    using NewLobby.DressingRoom;
    using UI;
    using VRMeeting.UI;
    using UnityEngine;
    using Users;
    using VRAvatar.AvatarData;
    using VRMeeting.Multiplayer;
    using Altatro.Dashboard;
    using Altatro.PublicSpaceDashboard;
    using Altatro.VFB;
    using Altatro.VFB.BuildingManagement;
    using Altatro.VFB.OMC;
    using Data;
    using LoadingUI;
    using Menu.InteractionMenu;
    using SmartLocalization;

    /// <summary>
    /// User profile panel controller.
    /// </summary>
    public class UserProfilePanelController : MonoBehaviour
    {
        [SerializeField]
        private UserProfilePanelView panelView;
        [SerializeField]
        private EditNameDialogController editNameDialogController;
        [SerializeField]
        private GameObject avatarWebDialogPrefab;
        [SerializeField]
        private Transform avatarWebViewSpawnTransform;
        [SerializeField]
        private UserProfileAvatarController avatarController;
        [SerializeField]
        private Transform switchOrgDialogSpawnTransform;
        [SerializeField]
        private Transform calibrationMenuSpawnTransform;
        [SerializeField]
        private GameObject calibrationMenuPrefab;
        /// <summary>
        /// Turned on by GenerateCalibrationMenu, and turned off by Start and by the calibration end
        /// callback.
        /// </summary>
        [SerializeField]
        private PanelHeightAdjustController heightAdjustController;
        [SerializeField]
        private UserStatusDropDownController userStatusController;

        private static readonly string TAG = "UserProfilePanelController";

        /// <summary>
        /// Set by GenerateAvatar and cleared by the next local CreateAvatarEvent or
        /// LoadAvatarFailedEvent; while it is false those events leave the loading overlay alone.
        /// </summary>
        private bool isGeneratingAvatar;
        /// <summary>
        /// Instance of calibrationMenuPrefab while the calibration menu is open, otherwise null;
        /// the menu's end callback and OnCloseBtnClick both destroy it and reset this to null.
        /// </summary>
        private CalibrationController calibrationController;
        /// <summary>
        /// Web avatar creator spawned by OnChangeAvatarBtnClick; while it is non-null,
        /// OnCloseBtnClick defers destroying this panel.
        /// </summary>
        private AvatarWebPanelController avatarWebPanelController;
        /// <summary>
        /// Set once the close button is pressed; OnAvatarCreaterWebViewClose checks it and destroys
        /// this panel instead of returning to the profile view.
        /// </summary>
        private bool isPanelClosing = false;

        #region MonoBehaviour
        /// <summary>
        /// Each subscription made here is removed in OnDisable, so the handlers are registered only
        /// while the panel is enabled; the focus event names this menu by its GameObject name.
        /// </summary>
        private void OnEnable()
        {
            EventBus.StartListeningEvent<UpdateUserNameEvent>(OnUpdateUserName);
            EventBus.StartListeningEvent<CreateAvatarEvent>(OnAvatarCreateEvent);
            EventBus.StartListeningEvent<LoadAvatarFailedEvent>(OnLoadAvatarFailedEvent);
            EventBus.StartListeningEvent<ShowHideUserProfilePanelEvent>(OnShowHideUserProfilePanel);
            EventBus.StartListeningEvent<ResponseUserOrgInfoDataEvent>(OnResponseUserOrgInfoData);
            EventBus.TriggerEvent(new MenuFocusEvent(gameObject.name));
        }

        /// <summary>
        /// Removes the same five handlers and sends the leave-focus event under the same name used
        /// in OnEnable, so the two focus events pair up.
        /// </summary>
        private void OnDisable()
        {
            EventBus.StopListeningEvent<UpdateUserNameEvent>(OnUpdateUserName);
            EventBus.StopListeningEvent<CreateAvatarEvent>(OnAvatarCreateEvent);
            EventBus.StopListeningEvent<LoadAvatarFailedEvent>(OnLoadAvatarFailedEvent);
            EventBus.StopListeningEvent<ShowHideUserProfilePanelEvent>(OnShowHideUserProfilePanel);
            EventBus.StopListeningEvent<ResponseUserOrgInfoDataEvent>(OnResponseUserOrgInfoData);
            EventBus.TriggerEvent(new MenuLeaveFocusEvent(gameObject.name));
        }

        /// <summary>
        /// Start runs after OnEnable, so the org-info response handler is already registered when
        /// RequestUserOrgInfoDataEvent is raised at the end of this method.
        /// </summary>
        private void Start()
        {
            Debug.Log($"[{TAG}::Start]");
            VRMeetingFrontMenuManager.instance.MoveInFrontOfPlayerWithDelay(transform, 1f);
            panelView.SetMobileCloseBtnActive(false);
            panelView.SetCloseBtnActive(true);

            User currentUser = VRMeetingDataManager.instance.UsersData.Me;
            panelView.SetUserProfilePanelActive(true);
            panelView.SetSwitchBuildBtnActive(false);
            panelView.SetCalibrateBtnActive(!VRSystem.instance.IsNonVRMode);
            isGeneratingAvatar = false;

            // The preview is built from the avatar creator's current data and is separate from the
            // live self avatar that GenerateAvatar rebuilds.
            VRAvatarData avatarData = VRMeetingAvatarCreatorManager.instance.CurrentAvatarData;
            avatarController.GenerateAvatar(avatarData);
            // Height adjustment stays off until a calibration menu is opened.
            heightAdjustController.enabled = false;

            // The overlay stays visible until OnResponseUserOrgInfoData handles the org reply.
            panelView.SetLoadingObjActive(true);

            var vfbUserInfo = currentUser.MyVfbUserInfo;
            // With VFB user info, the panel shows name, email and organisation, and the edit
            // dialog reports save progress through OnSavingUserName. Without it, only the profile
            // name is shown, the other fields read "-", and no save callback is attached.
            if (vfbUserInfo != null)
            {
                // Personal fields pass through GetHideString before they are logged.
                Debug.Log($"[{TAG}::Start] vfbUserInfo name: {SyncStringUtils.GetHideString(vfbUserInfo.name, 3)}, email: {SyncStringUtils.GetHideString(vfbUserInfo.email, 3)}, title: {SyncStringUtils.GetHideString(vfbUserInfo.job_title, 3)}");
                panelView.SetEditNameBtnActive(true);
                panelView.SetUserInfo(vfbUserInfo);
                panelView.SetOrganization(currentUser.Profile.OrgName);
                editNameDialogController.Initialize(vfbUserInfo.name);
                editNameDialogController.SaveUserNameCallback = OnSavingUserName;
            }
            else
            {
                Debug.Log($"[{TAG}::Start] userName: {SyncStringUtils.GetHideString(currentUser.Profile.Name, 3)}");
                panelView.SetEditNameBtnActive(true);
                panelView.SetUserInfo(currentUser);
                editNameDialogController.Initialize(currentUser.Profile.Name);
            }
            EventBus.TriggerEvent(new RequestUserOrgInfoDataEvent());
            // Raised with this instance; the same instance is passed in UserProfilePanelCloseEvent
            // when the panel is destroyed.
            EventBus.TriggerEvent(new UserProfilePanelOpenEvent(this));
        }

        /// <summary>
        /// Handler of close button click event.
        /// </summary>
        public void OnCloseBtnClick()
        {
            Debug.Log($"[{TAG}::OnCloseBtnClick]");
            // Set first so that, if destruction is deferred to the web avatar panel,
            // OnAvatarCreaterWebViewClose knows to finish closing.
            isPanelClosing = true;
            // The rebound event is sent before any early return below, so it is raised even when
            // destruction is deferred.
            if (Version.IsChinaSku)
            {
                Debug.Log($"[{TAG}::OnCloseBtnClick] for public space dashboard");
                EventBus.TriggerEvent(new ReboundPersonalOfficePanelEvent());
            }
            else
            {
                Debug.Log($"[{TAG}::OnCloseBtnClick] for non public space dashboard");
                EventBus.TriggerEvent(new ReboundDashboardEvent());
            }
            // An open calibration menu is destroyed directly, without its end callback, so no
            // avatar rebuild or height message follows.
            if (calibrationController != null)
            {
                Destroy(calibrationController.gameObject);
                calibrationController = null;
            }
            if (userStatusController.IsOpened())
            {
                userStatusController.Close();
            }
            // With the web avatar creator open, closing is handed to it and this panel is not
            // destroyed here; OnAvatarCreaterWebViewClose destroys it when called while
            // isPanelClosing is set.
            if (avatarWebPanelController != null)
            {
                avatarWebPanelController.OnCloseBtnClick();
                return;
            }
            EventBus.TriggerEvent(new UserProfilePanelCloseEvent(this));
            Destroy(gameObject);
        }

        /// <summary>
        /// Handler of sign out button click event.
        /// </summary>
        public void OnSignOutBtnClick()
        {
            Debug.Log($"[{TAG}::OnSignOutBtnClick]");
        }

        /// <summary>
        /// Handler of edit name button click event.
        /// </summary>
        public void OnEditNameBtnClick()
        {
            Debug.Log($"[{TAG}::OnEditNameBtnClick]");
            if (userStatusController.IsOpened())
            {
                userStatusController.Close();
            }
            editNameDialogController.Open();
        }

        /// <summary>
        /// Handler of switch build button click event.
        /// </summary>
        public void OnSwitchBuildBtnClick()
        {
            Debug.Log($"[{TAG}::OnSwitchBuildBtnClick]");
            if (userStatusController.IsOpened())
            {
                userStatusController.Close();
            }
            // Hides this panel's canvas and background through its own OnShowHideUserProfilePanel
            // listener rather than destroying it, then requests the building switch panel at the
            // spawn transform's pose.
            EventBus.TriggerEvent(new ShowHideUserProfilePanelEvent(false));
            EventBus.TriggerEvent(new OpenOrCloseSwitchBuildingPanelEvent(Altatro.VFB.Events.PUBLIC_SPACE_LIST_MENU_OPEN_FROM_UI.USER_PROFILE,
                switchOrgDialogSpawnTransform.position, switchOrgDialogSpawnTransform.rotation));
        }

        /// <summary>
        /// Handler of change avatar button click event.
        /// </summary>
        public void OnChangeAvatarBtnClick()
        {
            Debug.Log($"[{TAG}::OnChangeAvatarBtnClick]");
            if (userStatusController.IsOpened())
            {
                userStatusController.Close();
            }
            // The profile root stays hidden while the web avatar creator is shown;
            // OnAvatarCreaterWebViewClose makes it visible again.
            panelView.SetUserProfilePanelActive(false);
            // Only one creator is spawned; a second click while one exists just hides the profile
            // root again.
            if (avatarWebPanelController == null)
            {
                // With instantiateInWorldSpace false, the prefab's stored position and rotation
                // are applied relative to the spawn transform.
                GameObject panelGo = Instantiate(avatarWebDialogPrefab, avatarWebViewSpawnTransform, false);
                avatarWebPanelController = panelGo.GetComponent<AvatarWebPanelController>();
                // The creator reports back through OnAvatarCreaterWebViewClose, which also
                // finishes a deferred close.
                avatarWebPanelController.ClosePanelCallback = OnAvatarCreaterWebViewClose;
                avatarWebPanelController.SetAsChildPanel();
            }
        }

        /// <summary>
        /// Handler of zoom in avatar button click event.
        /// </summary>
        public void OnZoomInAvatarBtnClick()
        {
            Debug.Log($"[{TAG}::OnZoomInAvatarBtnClick]");
            avatarController.SetZoomIn(true);
        }

        /// <summary>
        /// Handler of zoom out avatar button click event.
        /// </summary>
        public void OnZoomOutAvatarBtnClick()
        {
            Debug.Log($"[{TAG}::OnZoomOutAvatarBtnClick]");
            avatarController.SetZoomIn(false);
        }

        /// <summary>
        /// Handler of calibration button click event.
        /// </summary>
        public void OnCalibrationBtnClick()
        {
            if (userStatusController.IsOpened())
            {
                userStatusController.Close();
            }
            EventBus.TriggerEvent(new TelemetryClickDressingRoomButtonEvent("Calibrate"));
            // The callback receives whether the calibration menu ended with data to save; false
            // leaves the avatar and the multiplayer state untouched.
            GenerateCalibrationMenu(OnCalibrationEnd: (isSaveData) =>
            {
                // SelfAvatar must exist, because GenerateAvatar reads its root transform before
                // destroying it.
                if (isSaveData && VRMeetingAvatarManager.instance.SelfAvatar != null)
                {
                    // The overlay is cleared by the next local CreateAvatarEvent or
                    // LoadAvatarFailedEvent, because GenerateAvatar sets isGeneratingAvatar.
                    panelView.SetLoadingObjActive(true);
                    EventBus.TriggerEvent(new TelemetryClickDressingRoomButtonEvent("Save standing calibration height"));
                    // Both heights are read from the local user's data and passed to the
                    // multiplayer manager after the rebuild starts.
                    float standPoseHmdHeight = VRMeetingDataManager.instance.UsersData.Me.StandPoseHmdHeight;
                    float sitPoseHmdHeight = VRMeetingDataManager.instance.UsersData.Me.SitPoseHmdHeight;
                    Debug.Log(string.Format("{0}::GenerateCalibrationMenu ReCalibration to height {1}", TAG, standPoseHmdHeight));
                    GenerateAvatar();
                    VRMeetingMultiplayerManager.instance.SendStandingHeightUpdateMessage(standPoseHmdHeight, sitPoseHmdHeight);
                }
            });
        }

        /// <summary>
        /// Callback from the edit-name dialog: shows the loading overlay while the argument is true
        /// and hides it when false.
        /// </summary>
        private void OnSavingUserName(bool isStart)
        {
            panelView.SetLoadingObjActive(isStart);
        }

        /// <summary>
        /// Destroys the web avatar creator and shows the profile root again. If a close was
        /// requested meanwhile, both branches close the panel. Otherwise, new avatar data rebuilds
        /// the preview and null data just hides the loading overlay.
        /// </summary>
        private void OnAvatarCreaterWebViewClose(VRAvatarData avatarData)
        {
            Debug.Log($"[{TAG}::OnAvatarCreaterWebViewClose]");
            if (avatarWebPanelController != null)
            {
                Destroy(avatarWebPanelController.gameObject);
                avatarWebPanelController = null;
            }
            panelView.SetUserProfilePanelActive(true);

            if (avatarData != null)
            {
                if (isPanelClosing)
                {
                    EventBus.TriggerEvent(new UserProfilePanelCloseEvent(this));
                    Destroy(gameObject);
                    return;
                }
                avatarController.GenerateAvatar(avatarData);
            }
            else
            {
                if (isPanelClosing)
                {
                    EventBus.TriggerEvent(new UserProfilePanelCloseEvent(this));
                    Destroy(gameObject);
                    return;
                }
                panelView.SetLoadingObjActive(false);
            }
        }

        /// <summary>
        /// When the status becomes BeRightBack, spawns the BRB menu prefab and then closes this
        /// panel through the normal close path, including the dashboard rebound event.
        /// </summary>
        private void OnStatusChanged(UserStatus status)
        {
            if (status == UserStatus.BeRightBack)
            {
                GameObject obj = Instantiate(VRMeetingPrefabManager.instance.InMeetingPrefab.MenuPrefabsCategory.brbMenuPrefab);
                OnCloseBtnClick();
            }
        }

        private void OnUpdateUserName(UpdateUserNameEvent inEvent)
        {
            panelView.SetUserName(inEvent.userName);
        }

        private void OnAvatarCreateEvent(CreateAvatarEvent inEvent)
        {
            Debug.Log(string.Format("{0}::OnAvatarCreateEvent isLocal: {1}", TAG, inEvent.isLocal));
            // Avatars of remote users also raise this event, and only the local one matters here.
            if (!inEvent.isLocal)
            {
                return;
            }
            // The flag limits clearing to a rebuild started by GenerateAvatar. For example, a
            // local CreateAvatarEvent while the org request is still pending leaves the overlay
            // up.
            if (isGeneratingAvatar)
            {
                isGeneratingAvatar = false;
                panelView.SetLoadingObjActive(false);
            }
        }

        private void OnLoadAvatarFailedEvent(LoadAvatarFailedEvent inEvent)
        {
            Debug.Log(string.Format("{0}::OnLoadAvatarFailedEvent isLocal: {1}", TAG, inEvent.isLocal));
            if (!inEvent.isLocal)
            {
                return;
            }
            // A failed rebuild clears the overlay the same way a successful one does.
            if (isGeneratingAvatar)
            {
                isGeneratingAvatar = false;
                panelView.SetLoadingObjActive(false);
            }
        }

        /// <summary>
        /// Toggles only the canvas and background, so this component and its subscriptions stay
        /// active and a later event can show the panel again.
        /// </summary>
        private void OnShowHideUserProfilePanel(ShowHideUserProfilePanelEvent inEvent)
        {
            panelView.SetUiCanvasActive(inEvent.isVisible);
            panelView.SetBackgroundObjActive(inEvent.isVisible);
        }

        private void OnResponseUserOrgInfoData(ResponseUserOrgInfoDataEvent inEvent)
        {
            Debug.Log($"{TAG}::OnResponseUserOrgInfoData");
            // Unsubscribes itself, so only the first response after Start updates the panel.
            EventBus.StopListeningEvent<ResponseUserOrgInfoDataEvent>(OnResponseUserOrgInfoData);
            // The overlay is cleared even when the data turns out to be empty.
            panelView.SetLoadingObjActive(false);
            UpdateOrgMeetingInfo(inEvent.orgBuildings, inEvent.ownedBuildingList);
        }

        private void UpdateOrgMeetingInfo(OrgMeetingAndTypeModels orgBuildings, List<string> ownedBuildingList)
        {
            // With no meetings, the labels keep the "-" or empty text set earlier, and the switch
            // building button stays hidden as set in Start.
            if (orgBuildings == null || orgBuildings.meetings.Length == 0)
            {
                Debug.LogError($"[{TAG}::UpdateOrgMeetingInfo] OrgMeeting is null or empty");
                return;
            }
            var vfbUserInfo = VRMeetingDataManager.instance.UsersData.Me.MyVfbUserInfo;
            string ownedBuildingNames = string.Empty;
            string editableBuildingNames = string.Empty;
            // A meeting goes to the owner list when its roomToken is in ownedBuildingList,
            // otherwise to the member list, and names are joined with ", ". Example: A(t1), B(t2),
            // C(t3) with owned [t1, t3] gives owner "A, C" and member "B".
            foreach (var meeting in orgBuildings.meetings)
            {
                if (ownedBuildingList.Contains(meeting.roomToken))
                {
                    ownedBuildingNames = string.IsNullOrEmpty(ownedBuildingNames)
                        ? meeting.name
                        : $"{ownedBuildingNames}, {meeting.name}";
                }
                else
                {
                    editableBuildingNames = string.IsNullOrEmpty(editableBuildingNames)
                        ? meeting.name
                        : $"{editableBuildingNames}, {meeting.name}";
                }
            }

            // An empty list leaves its label unchanged rather than blanking it.
            if (!string.IsNullOrEmpty(ownedBuildingNames))
            {
                panelView.SetOwnerBuilding(ownedBuildingNames);
            }
            if (!string.IsNullOrEmpty(editableBuildingNames))
            {
                panelView.SetMemberBuilding(editableBuildingNames);
            }
            Debug.Log($"[{TAG}::UpdateOrgMeetingInfo] OrgMeeting length: {orgBuildings.meetings.Length}");
            // The switch building button appears only after at least one meeting has been
            // received.
            panelView.SetSwitchBuildBtnActive(true);
        }

        #endregion

        /// <summary>
        /// Rebuilds the live self avatar in place; the caller must make sure SelfAvatar is
        /// non-null.
        /// </summary>
        private void GenerateAvatar()
        {
            isGeneratingAvatar = true;
            // The pose is captured before DestroySelfAvatar, so the new avatar is created where
            // the old one stood.
            Vector3 currentPos = VRMeetingAvatarManager.instance.SelfAvatar.root.transform.position;
            Quaternion currentRot = VRMeetingAvatarManager.instance.SelfAvatar.root.transform.rotation;
            VRMeetingAvatarManager.instance.DestroySelfAvatar();
            // Uses the dominant-hand controller: the right one's tracking type if the right hand
            // is dominant, otherwise the left one's. The value is true when that controller tracks
            // 3DoF.
            bool isHandDevice3Dof = VRSystem.instance.RightControllerManager.isDominantHand ?
                VRSystem.instance.RightControllerManager.TrackingType() == ControllerTrackingType.Tracking3Dof :
                VRSystem.instance.LeftControllerManager.TrackingType() == ControllerTrackingType.Tracking3Dof;
            VRMeetingAvatarManager.instance.CreateSelfAvatar(0, currentPos, currentRot, false, false, isHandDevice3Dof);
        }

        /// <summary>
        /// Spawns the calibration menu under its spawn transform and wraps the caller's callback,
        /// so the menu is torn down and height adjustment switched off before the callback runs.
        /// </summary>
        private void GenerateCalibrationMenu(System.Action<bool> OnCalibrationEnd)
        {
            Debug.Log(TAG + "::GenerateCalibrationMenu");
            heightAdjustController.enabled = true;

            GameObject calibrationGO = Instantiate(calibrationMenuPrefab, calibrationMenuSpawnTransform);
            calibrationController = calibrationGO.GetComponent<CalibrationController>();
            calibrationController.OnCalibrationEndCallback = (isSaveData) =>
            {
                Debug.Log(TAG + "::GenerateCalibrationMenu OnCalibrationEndCallback");
                heightAdjustController.enabled = false;
                if (calibrationController != null)
                {
                    Destroy(calibrationController.gameObject);
                    calibrationController = null;
                }
                // Passes the menu's save flag on; the handler in OnCalibrationBtnClick decides
                // whether to rebuild the avatar.
                OnCalibrationEnd.Invoke(isSaveData);
            };
        }
    }
}
