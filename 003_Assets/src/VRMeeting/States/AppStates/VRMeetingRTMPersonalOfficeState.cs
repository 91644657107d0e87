/*
 * Decides owner or guest role for a personal office and, for a guest, runs the request to enter it
 * over an RTM invite channel. EnterState compares the signed-in account with the room creator,
 * sets the role and requests the wait state in both cases; only the guest path goes on to record
 * the office and subscribe to handler-retrieval requests. On the prepare menu, an invite handler's
 * five callbacks report owner presence, user counts, channel join results and the owner's answer,
 * and they switch the menu's buttons on or off. Pressing request opens a waiting dialog, sends an
 * invite and starts a 30-second timeout, while refusal, timeout and join failure reuse one shared
 * dialog board. ExitState releases the handler, the listener and both spawned objects.
 */
using System;
using System.Collections;
using System.ComponentModel;
using CommonComponent;
using VRMeeting.Events.AppEvents;
using VRMeeting.Events.PersonalOffice;
using VRMeeting.Events.UI;
using VRMeeting.Events.UI.Lobby;
using VRMeeting.Menu;
using VRMeeting.MenuCategoryUI;
using VRMeeting.Multiplayer;
using VRMeeting.NewLobby;
using VRMeeting.NoneVR.UICanvas;
using VRMeeting.Dialog;
using VRMeeting.AgoraRtm;
using SmartLocalization;
using UnityEngine;
using UiGlobal = VRMeeting.NewLobby.UiGlobal;

namespace VRMeeting.States.AppStates
{
    public class VRMeetingRTMPersonalOfficeState : IState
    {
        /// <summary>
        /// Message board instantiated once from the common message board prefab and reused by every
        /// dialog in this state; destroyed on exit or before a resend.
        /// </summary>
        private GameObject dynamicBoardObject;
        /// <summary>
        /// Controller taken from dynamicBoardObject; a non-null value is what the stop, resend and
        /// quit paths check before closing or destroying the board.
        /// </summary>
        private NewLobbyCommonDailogController commonDailogController;
        private GameObject officePreparePrefab;
        private GameObject officePrepareMenu;
        /// <summary>
        /// Set when the prepare menu is built; most callbacks use it without a null check, so they
        /// rely on the menu already existing.
        /// </summary>
        private OfficePrepareMenuController officePrepareMenuController;
        /// <summary>
        /// Invite handler for the current room; null until OnMenuOpened or the retrieval event
        /// creates it, and reset to null on exit.
        /// </summary>
        private SyncRTMUserInviteHandler rtmHandler;
        /// <summary>
        /// Seconds the timeout coroutine waits for an owner answer before it cancels the invite.
        /// </summary>
        private readonly float waitApprovalInterval = 30f;

        /// <summary>
        /// Handle of the running timeout coroutine, kept so a new request can stop the previous
        /// timer first.
        /// </summary>
        private Coroutine timeOutCouroutine;
        /// <summary>
        /// True while an invite awaits an answer; the timeout coroutine loops only while this
        /// holds, so clearing it anywhere ends the timer at its next check.
        /// </summary>
        private bool isRequesting = false;
        /// <summary>
        /// Guards StopListenEvent so it unsubscribes only after StartListenEvent has run.
        /// </summary>
        private bool isEventListening = false;
        /// <summary>
        /// Result of the last CheckReachMaxUsers; the restore paths enable the request button only
        /// while this is false.
        /// </summary>
        private bool isRoomFull = false;

        #region State API

        public override void EnterState()
        {
            Debug.Log("VRMeetingRTMPersonalOfficeState::EnterState");
            // The result of IsSignInAccount for the room's creator picks the owner or the guest
            // branch.
            if (SocialManager.instance.IsSignInAccount(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator))
            {
                AppFlowUtils.IsLastOfficeOwner = true;
                VRMeetingDataManager.instance.UsersData.Me.IsRoomOwner = true;
                VRMeetingMultiplayerManager.instance.CurrentRoomUserRole = RoomUserRole.Owner;
                // Only the owner branch copies the room's join limit into MaxCapacity.
                VRMeetingMultiplayerManager.instance.MaxCapacity = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.maxNumberCanJoin;
                // The owner returns here, so the last-office fields below and the event
                // subscription are set only on the guest branch.
                GotoWaitState();
                return;
            }
            else
            {
                AppFlowUtils.IsLastOfficeOwner = false;
                VRMeetingDataManager.instance.UsersData.Me.IsRoomOwner = false;
                VRMeetingMultiplayerManager.instance.CurrentRoomUserRole = RoomUserRole.Guest;
                // The guest branch also requests the wait state, then still falls through to
                // record the office and subscribe.
                GotoWaitState();
            }

            AppFlowUtils.LastOfficeToken = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            AppFlowUtils.LastOfficeOwner = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.ownerName;
            AppFlowUtils.LastOfficeId = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.roomId;
            AppFlowUtils.LastOfficePwd = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.guestCode;

            // Subscribes to handler-retrieval requests; ExitState unsubscribes through
            // StopListenEvent.
            StartListenEvent();
        }

        public override void UpdateState()
        {
        }

        public override void ExitState()
        {
            Debug.Log("VRMeetingRTMPersonalOfficeState::ExitState");

            // The handler and its callbacks are released before the menu and dialog are destroyed
            // below, so no handler callback reaches the destroyed menu afterwards.
            UninitRTMInviteHandler();

            // Clearing the flag ends any running timeout loop at its next check.
            isRequesting = false;

            StopListenEvent();

            if (officePrepareMenu != null)
            {
                UnityEngine.Object.Destroy(officePrepareMenu);
                officePrepareMenu = null;
            }            

            if (dynamicBoardObject != null)
            {
                UnityEngine.Object.Destroy(dynamicBoardObject);
                dynamicBoardObject = null;
            }
        }

        #endregion

        #region Event Register

        private void StartListenEvent()
        {
            isEventListening = true;
            EventBus.StartListeningEvent<RetrieveOfficeRTMGhostHandlerEvent>(OnRetrieveOfficeRTMGhostHandlerEvent);
        }

        private void StopListenEvent()
        {
            if (isEventListening)
            {
                EventBus.StopListeningEvent<RetrieveOfficeRTMGhostHandlerEvent>(OnRetrieveOfficeRTMGhostHandlerEvent);
            }
        }

        #endregion

        #region Create Menus
        private void CreateOfficePrepareMenu()
        {
            VRMeetingUserLoginManager.instance.CloseWaitMenuLogo();

            // The menu is built once and reused; later calls only reopen it, rewire its callbacks
            // and move it.
            if (officePrepareMenu == null)
            {
                officePreparePrefab = VRMeetingPrefabManager.instance.LobbyPrefab.OfficePrefabsCategory.officePreparePrefab;
                officePrepareMenu = GameObject.Instantiate<GameObject>(officePreparePrefab);
                officePrepareMenu.transform.localPosition = UiGlobal.LobbyCommonMenuPos;
                officePrepareMenu.transform.localEulerAngles = UiGlobal.LobbyCommonMenuEulerAngle;
                officePrepareMenuController = officePrepareMenu.GetComponent<OfficePrepareMenuController>();
            }

            // Open receives OnMenuOpened, which initialises the menu and creates the RTM handler.
            officePrepareMenuController.Open(OnMenuOpened);
            officePrepareMenuController.OnCancelButtonClickedCallback = OnCancelButtonClicked;
            officePrepareMenuController.OnRequestButtonClickedCallback = OnRequestButtonClicked;

            // Places the menu 2 units along the head's forward direction, raised to a height of at
            // least 1.3; for example a head at y 1.0 looking down could give y 0.4, which becomes
            // 1.3.
            Vector3 vP = VRSystem.instance.HmdManager.CameraHeadObj.transform.position + 2f * VRSystem.instance.HmdManager.CameraHeadObj.transform.forward;
            if(vP.y < 1.3f)
            {
                vP.y = 1.3f;
            }
            officePrepareMenu.transform.position = vP;
            // LookAt turns the menu's forward axis toward the head; the next line drops pitch and
            // roll and adds 180 degrees of yaw, so the menu stands upright with its forward axis
            // facing away from the viewer.
            officePrepareMenu.transform.LookAt(VRSystem.instance.HmdManager.CameraHeadObj.transform.position);
            officePrepareMenu.transform.localEulerAngles = new Vector3(0, officePrepareMenu.transform.localEulerAngles.y + 180, 0);
        }

        private void OnMenuOpened()
        {
            officePrepareMenuController.Init();
            Debug.Log("[VRMeetingOfficePrepareState][OnMenuOpened]: Start join RTM channel");
            // The null check keeps a single handler even if the menu reopens or the retrieval
            // event already created one.
            if (rtmHandler == null)
            {
                InitRTMInviteHandler();
            }
        }

        #endregion

        #region User Actions Handling
        private void OnRequestButtonClicked()
        {
            // Both guards return without touching the buttons: no request while the owner is
            // offline or once CurUsers has reached MaxUsers, e.g. 4 of 4.
            if (rtmHandler.OwnerStatus == OwnerStatus.Offline)
            {
                Debug.Log($"[VRMeetingOfficePrepareState][OnRequestButtonClicked] OwnerStatus is offline return");
                return;
            }
            if (rtmHandler.CurUsers >= rtmHandler.MaxUsers)
            {
                Debug.Log($"[VRMeetingOfficePrepareState][OnRequestButtonClicked] CurUsers is large or equal to MaxUsers return {rtmHandler.CurUsers}, {rtmHandler.MaxUsers}");
                return;
            }
            Debug.Log("Current user is owener? " + SocialManager.instance.IsSignInAccount(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator).ToString());

            // Both buttons are disabled and the menu dimmed to half opacity until an answer, the
            // timeout or a stop restores them.
            officePrepareMenuController.SetRequestButtonEnabled(false);

            Debug.LogFormat("[VRMeetingOfficePrepareState][OnRequestButtonClicked]: Request to join room, create DB.");
            officePrepareMenuController.SetCancelButtonEnabled(false);
            officePrepareMenuController.SetCanvasGroupAlpha(0.5f);

            // This sets isRequesting to true, which has to happen before the coroutine starts
            // because its loop condition is checked as soon as it begins; started with the flag
            // false it would end at once.
            CreateRequestToJoinDB();

            // Stopping any earlier timer leaves only one 30-second countdown per request.
            if (timeOutCouroutine != null)
            {
                StopCoroutine(timeOutCouroutine);
            }
            timeOutCouroutine = StartCoroutine(RequestTimeoutCouroutine());
        }

        private void OnCancelButtonClicked()
        {
            Debug.Log("VRMeetingRTMPersonalOfficeState::OnCancelButtonClicked");
            // LeaveRoom tells the server and clears session data before the lobby landing state is
            // requested.
            LeaveRoom();
            GotoNewLobbyLandingState();
        }

        private void OnNoResponseDBConfirmClicked()
        {
            // Destroying the board and dropping both references makes CreateRequestToJoinDB build
            // a fresh board for the resend instead of reusing the no-response one.
            if (commonDailogController != null)
            {
                UnityEngine.Object.Destroy(dynamicBoardObject);
                dynamicBoardObject = null;
                commonDailogController = null;
            }
            // Resends through the same path as a button press, so the offline and capacity guards
            // apply again.
            OnRequestButtonClicked();
        }

        private void OnNoResponseDBCancelClicked()
        {
            if (commonDailogController != null)
            {
                commonDailogController.Close();
            }
            if (officePrepareMenuController != null)
            {
                // Request stays disabled when the last capacity check found the room full.
                officePrepareMenuController.SetRequestButtonEnabled(!isRoomFull);
                officePrepareMenuController.SetCancelButtonEnabled(true);
                officePrepareMenuController.SetCanvasGroupAlpha(1f);
            }
        }

        private void LeaveRoom()
        {
            // The server call must come before ClearSessionData because it reads the room token
            // from the session data being cleared.
            InformStorageServerLeaveRoom();
            VRMeetingDataManager.instance.SessionData.ClearSessionData();
            VRMeetingAppFlowSupportingData.IsDirectlyPersonalOffice = true;
            ManagerComponent<VRMeetingRoomToRoomManager>.Instance.IsRoomToRoom = false;
        }

        private void InformStorageServerLeaveRoom()
        {
            var helper = new VrMeetingWebServiceHelper();
            var data = new Session.LeaveContentRoomData();
            data.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            // The leave request carries the room token and the app's full version string.
            data.version = Version.GetFullVersion();
            helper.LeaveFileRoomRequest(data);
        }
        #endregion      

        #region RTM Events
        /// <summary>
        /// Branches on the property name string, so the names "OwnerStatus", "CurUsers" and
        /// "MaxUsers" must match what the handler raises; any other name is only logged.
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs evt)
        {
            Debug.Log("VRMeetingRTMPersonalOfficeState::OnPropertyChanged " + evt.PropertyName);
            
            if (rtmHandler == null)
            {
                Debug.LogError("VRMeetingRTMPersonalOfficeState::OnOwnerStatusChanged rtmHandlerObj is null");
                return;
            }

            if (evt.PropertyName == "OwnerStatus")
            {                
                officePrepareMenuController.SetOwnerStatus(rtmHandler.OwnerStatus);

                if (rtmHandler.OwnerStatus == OwnerStatus.Online)
                {
                    // Enabling first and then running CheckReachMaxUsers means a full room ends
                    // with the button disabled again and the room-full text shown.
                    officePrepareMenuController.SetRequestButtonEnabled(true);
                    CheckReachMaxUsers();
                }

                else if (rtmHandler.OwnerStatus == OwnerStatus.Offline)
                {
                    // Going offline closes any waiting dialog and cancels a pending invite;
                    // StopWaitOwnerApproval may re-enable the request button, so it is disabled
                    // again right after.
                    StopWaitOwnerApproval();
                    officePrepareMenuController.SetRequestButtonEnabled(false);
                }
            }
            else if (evt.PropertyName == "CurUsers" || evt.PropertyName == "MaxUsers")
            {
                Debug.Log($"VRMeetingRTMPersonalOfficeState::OnPropertyChanged {rtmHandler.CurUsers}");
                // A count change re-evaluates fullness, which can also re-enable the request
                // button once a seat frees up.
                CheckReachMaxUsers();
            }
        }

        /// <summary>
        /// Counts as full when CurUsers is at or above MaxUsers, e.g. 4 of 4 or 5 of 4 but not 3 of
        /// 4; full stops any pending request, disables requests and shows the localized room-full
        /// text, otherwise the text is cleared and requests are re-enabled unless the owner is
        /// offline.
        /// </summary>
        private void CheckReachMaxUsers() {
            if (rtmHandler.CurUsers >= rtmHandler.MaxUsers)
            {
                Debug.Log("VRMeetingRTMPersonalOfficeState::CheckReachMaxUsers stop invite -- reach maxUsers");
                StopWaitOwnerApproval();
                officePrepareMenuController.SetRequestButtonEnabled(false);
                string roomIsFull = LanguageManager.Instance.GetTextValue("STRING_ErrorHandling_PersonalOffice_RoomisFull");
                officePrepareMenuController.SetErrorText(roomIsFull);
                isRoomFull = true;
            }
            else
            {
                if (rtmHandler.OwnerStatus != OwnerStatus.Offline)
                {
                    // The offline check keeps a freed seat from re-enabling requests while the
                    // owner is away.
                    officePrepareMenuController.SetRequestButtonEnabled(true);
                }
                officePrepareMenuController.SetErrorText("");
                isRoomFull = false;
            }
        }

        private void OnJoinChannelSuccess(object sender, EventArgs args)
        {
            Debug.Log("VRMeetingRTMPersonalOfficeState::OnJoinChannelSuccess");
            // The request button stays off here; it is switched on later by an OwnerStatus change
            // to Online or a capacity check.
            officePrepareMenuController.SetRequestButtonEnabled(false);
            officePrepareMenuController.SetCancelButtonEnabled(true);
            officePrepareMenuController.SetCanvasGroupAlpha(1f);
            officePrepareMenuController.SetLoadingIconActive(false);
            officePrepareMenuController.SetOwnerStatus(rtmHandler.OwnerStatus);
        }

        private void OnJoinChannelFail(object sender, EventArgs args)
        {
            Debug.Log("VRMeetingRTMPersonalOfficeState::OnJoinChannelFail");
            officePrepareMenuController.SetLoadingIconActive(false);
            // The failure dialog's OK runs OnCancelButtonClicked, so a failed join leaves the room
            // and returns to the lobby landing state.
            CreateJoinChannelFailDB();
        }

        private void OnOwnerAccepted(object sender, string content)
        {
            Debug.Log("VRMeetingRTMPersonalOfficeState::OnOwnerAccepted " + content);
            if (rtmHandler == null)
            {
                Debug.LogError("VRMeetingRTMPersonalOfficeState::OnOwnerAccepted rtmHandlerObj is null");
                return;
            }
            // The invite content is only logged; acceptance closes the waiting dialog if one
            // exists and requests the wait state.
            commonDailogController?.Close();
            GotoWaitState();
        }

        private void OnOwnerCanceled(object sender, DenyResponse reason)
        {
            Debug.Log($"VRMeetingRTMPersonalOfficeState::OnOwnerCanceled {reason}");
            if (rtmHandler == null)
            {
                Debug.LogError("VRMeetingRTMPersonalOfficeState::OnOwnerCanceled rtmHandlerObj is null");
                return;
            }

            // Clearing the flag ends the timeout loop at its next check, so the answer is not
            // followed by a no-response dialog.
            isRequesting = false;
            
            officePrepareMenuController.SetRequestButtonEnabled(false);
            officePrepareMenuController.SetCancelButtonEnabled(false);
            officePrepareMenuController.SetCanvasGroupAlpha(0.5f);

            // Only a Refused answer opens the denied dialog, whose OK restores the buttons; for
            // other reasons no dialog is opened here.
            if (reason == DenyResponse.Refused)
            {
                CreateRequestDeniedDB();
            }
        }
        #endregion

        #region Helper
        /// <summary>
        /// Returns the localized text for key, or defaultText when the lookup yields null or an
        /// empty string, so a missing key shows the TBD fallback.
        /// </summary>
        string UpdateText(string key, string defaultText)
        {
            string result = LanguageManager.Instance.GetTextValue(key);
            if (String.IsNullOrEmpty(result))
            {
                return defaultText;
            }
            return result;
        }

        /// <summary>
        /// Shared stop path for the waiting dialog's Stop button, the owner going offline and the
        /// room filling up: it closes the dialog, restores the menu, clears isRequesting and
        /// cancels the invite.
        /// </summary>
        private void StopWaitOwnerApproval()
        {
            if (commonDailogController != null)
            {
                commonDailogController.Close();
            }
            if (officePrepareMenuController != null)
            {
                officePrepareMenuController.SetRequestButtonEnabled(!isRoomFull);
                officePrepareMenuController.SetCancelButtonEnabled(true);
                officePrepareMenuController.SetCanvasGroupAlpha(1f);
            }
            isRequesting = false;
            rtmHandler.CancelInvite();
        }

        private void OnDeniedConfirmClicked()
        {
            commonDailogController.Close();
            officePrepareMenuController.SetRequestButtonEnabled(!isRoomFull);
            officePrepareMenuController.SetCancelButtonEnabled(true);
            officePrepareMenuController.SetCanvasGroupAlpha(1f);
            // Capacity is rechecked after restoring because counts may have changed while the
            // dialog was up; this can disable the request button again and reset the error text.
            CheckReachMaxUsers();
        }

        private void InitRTMInviteHandler()
        {
            Debug.Log("VRMeetingRTMPersonalOfficeState::InitRTMInviteHandler");
            if (SyncRTMUserManager.instance != null)
            {
                // The five callbacks are registered before the handler is created for the current
                // meeting room id; without a SyncRTMUserManager instance rtmHandler stays null.
                SyncRTMUserManager.instance.RegisterInviteCallback(OnPropertyChanged, OnJoinChannelSuccess, OnJoinChannelFail, OnOwnerAccepted, OnOwnerCanceled);
                rtmHandler = SyncRTMUserManager.instance.InitInviteHandler(VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.RoomId);
            }
        }

        private void UninitRTMInviteHandler()
        {
            Debug.Log("VRMeetingRTMPersonalOfficeState::UninitRTMInviteHandler");
            if (SyncRTMUserManager.instance != null && rtmHandler != null)
            {
                // The same five delegates are unregistered, then the handler is released and
                // cleared so a later OnMenuOpened or retrieval event builds a new one.
                SyncRTMUserManager.instance.UnRegisterInviteCallback(OnPropertyChanged, OnJoinChannelSuccess, OnJoinChannelFail, OnOwnerAccepted, OnOwnerCanceled);
                SyncRTMUserManager.instance.UnInitInviteHandler(rtmHandler);
                rtmHandler = null;
            }
        }
        /// <summary>
        /// Answers a request for this state's handler by creating it if needed and sending it back
        /// in ReturnOfficeRTMGhostHandlerEvent; the reply carries null if SyncRTMUserManager has no
        /// instance.
        /// </summary>
        private void OnRetrieveOfficeRTMGhostHandlerEvent(RetrieveOfficeRTMGhostHandlerEvent theEvent)
        {
            Debug.Log("VRMeetingRTMPersonalOfficeState::OnRetrieveOfficeRTMGhostHandlerEvent");
            if (rtmHandler == null)
            {
                InitRTMInviteHandler();
            }
            EventBus.TriggerEvent<ReturnOfficeRTMGhostHandlerEvent>(
                new ReturnOfficeRTMGhostHandlerEvent(rtmHandler)
            );
        }
        #endregion

        /// <summary>
        /// State changes go through the event bus as a StateToChangeEvent holding the enum value
        /// cast to int.
        /// </summary>
        private void GotoNewLobbyLandingState()
        {
            EventBus.TriggerEvent<StateToChangeEvent>(
                new StateToChangeEvent((int)VRMeetingStateEnum.NewLobbyLandingState)
            );
        }

        private void GotoWaitState()
        {
            EventBus.TriggerEvent<StateToChangeEvent>(
                new StateToChangeEvent((int)VRMeetingStateEnum.WaitState)
            );
        }

        /// <summary>
        /// Stop sending invites to the office owner after 30s.
        /// </summary>
        IEnumerator RequestTimeoutCouroutine()
        {
            // Time.deltaTime is added once per frame; at about 60 frames per second the 30-second
            // limit is reached after roughly 1800 frames.
            float timer = 0;
            while (isRequesting)
            {
                yield return null;
                timer += Time.deltaTime;

                if (timer >= waitApprovalInterval)
                {
                    if (commonDailogController != null)
                    {
                        commonDailogController.Close();
                    }
                    // On timeout the flag is cleared and the invite cancelled before the
                    // no-response dialog opens, which offers resend or quit.
                    isRequesting = false;
                    rtmHandler.CancelInvite();
                    CreatRequestTimeoutDB();
                    break;
                }
            }
        }

        /// <summary>
        /// Create dialog for requesting to Join.
        /// </summary>
        private void CreateRequestToJoinDB()
        {
            // The board is created once and reused by every dialog in this state; position,
            // rotation and the scale of 5 are applied only on creation.
            if (dynamicBoardObject == null)
            {
                dynamicBoardObject = UnityEngine.Object.Instantiate(VRMeetingPrefabManager.instance.InitPrefab.DynamicBoardCategory.commonMsgBoard);
                dynamicBoardObject.transform.localPosition = UiGlobal.LobbyCommonMenuPos;
                dynamicBoardObject.transform.localEulerAngles = UiGlobal.LobbyCommonMenuEulerAngle;
                dynamicBoardObject.transform.localScale = UnityEngine.Vector3.one * 5;
            }
            if (commonDailogController == null)
            {
                commonDailogController = dynamicBoardObject.GetComponent<NewLobbyCommonDailogController>();
            }
            
            // The open callback fills the dialog from localization keys with TBD fallbacks and
            // wires its single Stop button to StopWaitOwnerApproval.
            commonDailogController.Open(() => {
                commonDailogController.InitCommonDialog(
                   "STRING_MessageMenu_Title_PersonalOffice_WaitApprove",
                   "TBD_Title",
                   "STRING_MessageMenu_Message_PersonalOffice_WaitApprove",
                   "TBD_Message",
                   "STRING_MessageMenu_Btn_Stop",
                   "TBD_Btn",
                   "", "",
                   StopWaitOwnerApproval);
            });
            
            commonDailogController.isNotifiedViewer = true;
            // The same texts are also sent in OpenCommonMessageMenuEvent, with isNotifiedViewer
            // set just before.
            EventBus.TriggerEvent<OpenCommonMessageMenuEvent>(
                new OpenCommonMessageMenuEvent(
                commonDailogController,
                UpdateText("STRING_MessageMenu_Title_PersonalOffice_WaitApprove", "TBD_Title"),
                UpdateText("STRING_MessageMenu_Message_PersonalOffice_WaitApprove", "TBD_Message"),
                "STRING_MessageMenu_Message_PersonalOffice_WaitApprove",
                CommonMessageDlgCanvasController.DlgType.OnlyConfirm,
                CommonMessageDlgCanvasController.DlgGoal.None,
                VRMeetingDialogManager.DialogType.Confirm,
                "STRING_MessageMenu_Btn_Stop",
                "STRING_Viewer_MessageMenu_UploadLog_Btn_Cancel"
                )
            );
            // The invite is sent only while the handler reports a connection; the payload joins
            // client id, profile name, profile id, avatar index and avatar id with commas, e.g.
            // "c1,Name,42,3,a7".
            if (rtmHandler.IsConnected())
            {
                string ownerMsg = SyncRTMManager.instance.GetClientId();
                ownerMsg += ("," + VRMeetingDataManager.instance.UsersData.Me.Profile.Name);
                ownerMsg += ("," + VRMeetingDataManager.instance.UsersData.Me.Profile.Id);
                ownerMsg += ("," + VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarIndex.ToString());
                ownerMsg += ("," + VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarId);
                rtmHandler.InvitePeer(ownerMsg);
            }
            // The flag is set even when no invite went out, so the timeout still runs and ends in
            // the no-response dialog.
            isRequesting = true;
        }

        /// <summary>
        /// Create dialog for request denied.
        /// </summary>
        private void CreateRequestDeniedDB()
        {
            if (dynamicBoardObject == null)
            {
                dynamicBoardObject = UnityEngine.Object.Instantiate(VRMeetingPrefabManager.instance.InitPrefab.DynamicBoardCategory.commonMsgBoard);
                dynamicBoardObject.transform.localPosition = UiGlobal.LobbyCommonMenuPos;
                dynamicBoardObject.transform.localEulerAngles = UiGlobal.LobbyCommonMenuEulerAngle;
                dynamicBoardObject.transform.localScale = UnityEngine.Vector3.one * 5;
            }
            if (commonDailogController == null)
            {
                commonDailogController = dynamicBoardObject.GetComponent<NewLobbyCommonDailogController>();
            }
            
            // Same board and event pattern as the request dialog; its single OK button runs
            // OnDeniedConfirmClicked.
            commonDailogController.Open(() => {
                commonDailogController.InitCommonDialog(
                    "STRING_MessageMenu_Title_PersonalOffice_RejectRequest",
                    "TBD_Title",
                    "STRING_MessageMenu_Message_PersonalOffice_RejectRequest",
                    "TBD_Content",
                    "STRING_MessageMenu_Btn_OK",
                    "TBD_Btn",
                    "", "",
                    OnDeniedConfirmClicked);
            });
            
            commonDailogController.isNotifiedViewer = true;
            EventBus.TriggerEvent<OpenCommonMessageMenuEvent>(
                new OpenCommonMessageMenuEvent(
                commonDailogController,
                UpdateText("STRING_MessageMenu_Title_PersonalOffice_RejectRequest", "TBD_Title"),
                UpdateText("STRING_MessageMenu_Message_PersonalOffice_RejectRequest", "TBD_Content"),
                "STRING_MessageMenu_Message_PersonalOffice_RejectRequest",
                CommonMessageDlgCanvasController.DlgType.OnlyConfirm,
                CommonMessageDlgCanvasController.DlgGoal.None,
                VRMeetingDialogManager.DialogType.Confirm,
                "STRING_MessageMenu_Btn_OK",
                "STRING_Viewer_MessageMenu_UploadLog_Btn_Cancel")
                );
        }

        /// <summary>
        /// Create dialog for join fail.
        /// </summary>
        private void CreateJoinChannelFailDB()
        {
            if (dynamicBoardObject == null)
            {
                dynamicBoardObject = UnityEngine.Object.Instantiate(VRMeetingPrefabManager.instance.InitPrefab.DynamicBoardCategory.commonMsgBoard);
                dynamicBoardObject.transform.localPosition = UiGlobal.LobbyCommonMenuPos;
                dynamicBoardObject.transform.localEulerAngles = UiGlobal.LobbyCommonMenuEulerAngle;
                dynamicBoardObject.transform.localScale = UnityEngine.Vector3.one * 5;
            }
            if (commonDailogController == null)
            {
                commonDailogController = dynamicBoardObject.GetComponent<NewLobbyCommonDailogController>();
            }
            
            commonDailogController.Open(()=> {
                // The message is given as the literal fallback "Join Channel Failed"; OK runs
                // OnCancelButtonClicked, which leaves the room.
                commonDailogController.InitCommonDialog(
                "STRING_MessageMenu_Title_PersonalOffice_EnterFail",
                "TBD_Title",
                "",
                "Join Channel Failed",
                "STRING_MessageMenu_Btn_OK",
                "TBD_Btn",
                "", "",
                OnCancelButtonClicked);
            });
            
            commonDailogController.isNotifiedViewer = true;
            EventBus.TriggerEvent<OpenCommonMessageMenuEvent>(
                new OpenCommonMessageMenuEvent(
                commonDailogController,
                UpdateText("STRING_MessageMenu_Title_PersonalOffice_EnterFail", "TBD_Title"),
                UpdateText("", "Join Channel Failed"),
                "",
                CommonMessageDlgCanvasController.DlgType.OnlyConfirm,
                CommonMessageDlgCanvasController.DlgGoal.None,
                VRMeetingDialogManager.DialogType.Confirm,
                "STRING_MessageMenu_Btn_OK",
                "STRING_Viewer_MessageMenu_UploadLog_Btn_Cancel")
                );
        }

        /// <summary>
        /// Create dialog for request timeout.
        /// </summary>
        private void CreatRequestTimeoutDB()
        {
            if (dynamicBoardObject == null)
            {
                dynamicBoardObject = UnityEngine.Object.Instantiate(VRMeetingPrefabManager.instance.InitPrefab.DynamicBoardCategory.commonMsgBoard);
                dynamicBoardObject.transform.localPosition = UiGlobal.LobbyCommonMenuPos;
                dynamicBoardObject.transform.localEulerAngles = UiGlobal.LobbyCommonMenuEulerAngle;
                dynamicBoardObject.transform.localScale = UnityEngine.Vector3.one * 5;
            }
            if (commonDailogController == null)
            {
                commonDailogController = dynamicBoardObject.GetComponent<NewLobbyCommonDailogController>();
            }
            
            commonDailogController.Open(()=> {
                // Two-button dialog: Send Again runs OnNoResponseDBConfirmClicked, which destroys
                // this board and resends, while Quit runs OnNoResponseDBCancelClicked, which only
                // restores the menu.
                commonDailogController.InitCommonDialog(
                    "STRING_MessageMenu_Title_PersonalOffice_NoResponse",
                    "TBD_Title",
                    "STRING_MessageMenu_Message_PersonalOffice_NoResponse",
                    "TBD_Content",
                    "STRING_MessageMenu_Btn_SendAgain",
                    "TBD_Btn",
                    "STRING_MessageMenu_Button_Quit",
                    "TBD_Btn",
                    OnNoResponseDBConfirmClicked,
                    OnNoResponseDBCancelClicked);
            });
            
            commonDailogController.isNotifiedViewer = true;
            // The event uses the ConfirmCancel types to match the dialog's two buttons.
            EventBus.TriggerEvent<OpenCommonMessageMenuEvent>(
                new OpenCommonMessageMenuEvent(
                commonDailogController,
                UpdateText("STRING_MessageMenu_Title_PersonalOffice_NoResponse", "TBD_Title"),
                UpdateText("STRING_MessageMenu_Message_PersonalOffice_NoResponse", "TBD_Content"),
                "STRING_MessageMenu_Message_PersonalOffice_NoResponse",
                CommonMessageDlgCanvasController.DlgType.ConfirmCancel,
                CommonMessageDlgCanvasController.DlgGoal.None,
                VRMeetingDialogManager.DialogType.ConfirmCancel,
                "STRING_MessageMenu_Btn_SendAgain",
                "STRING_MessageMenu_Button_Quit")
                );
        }
    }
}
