/*
 * Decides where the app goes from the landing step: a deep-linked meeting room, the target of a
 * pending room-to-room move, the personal office, or back out through disconnection or sign-out.
 * EnterState first checks for a multi-device login disconnect and, if one is flagged, only shows a
 * resume-or-sign-out dialog. Otherwise it subscribes to events, creates the landing menu, records
 * first-visit progress, and then either starts the deep-link chain or calls
 * EnterHomeOrMeetingRoom. The deep-link chain runs as callbacks: version polling, room info
 * request, scene asset download, then a join, and each failure falls back to
 * EnterHomeOrMeetingRoom. Moves to other states are requested by raising StateToChangeEvent on the
 * EventBus, and ExitState removes the subscriptions and destroys the menus this state opened.
 */
using CommonComponent;
using VRMeeting.Events.ViewerMode;
using VRMeeting.DebugFunctions;
using VRMeeting.Menu;
using VRMeeting.Multiplayer;
using VRMeeting.NewLobby;
using VRMeeting.NewLobby.Events.UI;
using VRMeeting.Session;
using VRMeeting.AltatroHome.Events;
using VRMeeting.AltatroHome;
using VRMeeting.sceneAssetBundle;
using VRMeeting.Dialog;
using VRMeeting.Teleport;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using System;
using VRMeeting.Events.UI;
using CommonComponent.Multiplayer;
using VRMeeting.Events.AppEvents;

namespace VRMeeting.States.AppStates
{
    public class VRMeetingNewLobbyLandingState : IState
    {
        /// <summary>
        /// Landing menu instance. EnterState creates it only while this field is null, and
        /// DestroyLandingMenu sets it back to null so the next entry builds a fresh one.
        /// </summary>
        NewLobbyLandingController newLobbyLandingController;
        DebugHandMadeAvatarDevice debugHandMadeAvatarDevice;
        /// <summary>
        /// Room ID taken from the parsed launch arguments in EnterState.
        /// WaitVersionCheckForDeepLink and OnWaitingForAssetReady read it later, after their
        /// asynchronous steps complete.
        /// </summary>
        private string deepLinkRoomID = "";
        /// <summary>
        /// Room password chosen in EnterState from the host or guest code. Both this and the room
        /// ID must be non-empty before the deep-link chain starts.
        /// </summary>
        private string deepLinkRoomPW = "";

        public override void EnterState()
        {
            // Closes the wait logo shown before this state. Environment sound is then unmuted,
            // except in the fast-pass flow, where any existing mute is left unchanged.
            Debug.Log("[VRMeetingNewLobbyLandingState][EnterState]");		
            VRMeetingUserLoginManager.instance.CloseWaitMenuLogo();
            if(VRMeetingAudioMixerManager.instance.IsEnvironmentSoundMute() && !ExtendArgumentUtils.BHasFastPassTicket)
            {
                VRMeetingAudioMixerManager.instance.SetEnvironmentSoundMute(false);
            }

            Debug.Log("[VRMeetingNewLobbyLandingState][EnterState] IsMultiLoginDisconnect : " + VRMeetingErrorHandlingManager.instance.IsMultiLoginDisconnect.ToString());

            // A multi-login disconnect takes over the whole entry: no event subscriptions, no
            // landing menu, no progress save and no deep-link check happen on this path.
            if(VRMeetingErrorHandlingManager.instance.IsMultiLoginDisconnect)
            {
                // Reset IsMultiLoginDisconnect after showing the message/ Not to go back to this backup in future Account Login State

                // If active device = vfb, 
                // Proceed vfb handling, show message visible of vfb -> in vfb resume on click, logout on click
                VfbMultiDeviceLoginHandling();
            }
            else
            {
                // Trigger event to listen stack event
                EventBus.StartListeningEvent<ViewerModeAvatarSelectionUiOpenEvent>(OnViewerModeAvatarSelectionUiOpenEvent);
                // These subscriptions apply only in non-VR mode, and ExitState removes them with
                // the same check.
                StartListenViewerModeEvent();

                // No landing menu is built when heading straight to the personal office. The null
                // check prevents a second copy if this state is entered again before ExitState
                // runs.
                if (VRMeetingAppFlowSupportingData.IsDirectlyPersonalOffice == false && newLobbyLandingController == null)
                {
                    GameObject tempNewLobbyLandingObj = GameObject.Instantiate(VRMeetingPrefabManager.instance.NewLobbyMenuPrefabsCategory.landingPrefab);
                    // The menu is placed at the shared lobby menu position and angles, so it
                    // appears where the other lobby menus do.
                    tempNewLobbyLandingObj.transform.localPosition = UiGlobal.LobbyCommonMenuPos;
                    tempNewLobbyLandingObj.transform.localEulerAngles = UiGlobal.LobbyCommonMenuEulerAngle;
                    newLobbyLandingController = tempNewLobbyLandingObj.GetComponent<NewLobbyLandingController>();
                }

                // [SCRUM 1451] First time to go to the landing & personal space
                var progressLobbyLoginPage = VRMeetingDataManager.instance.PersonalSavedData.CurrentData.progress.progressLobbyLoginPage;
                // The old value is read before the flag is overwritten, so the server save below
                // runs only on the first visit. Example: false is read, the flag becomes true, and
                // the data is saved. On later visits true is read and nothing is saved.
                VRMeetingDataManager.instance.PersonalSavedData.CurrentData.progress.progressLobbyLoginPage = true;
                if (!progressLobbyLoginPage)
                {
                    VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
                }

                // [SCRUM 2184] Add a flag to check whether the state has been visited before
                VRMeetingAppFlowSupportingData.SetStateVisited(VRMeetingStateEnum.NewLobbyLandingState);

                // Only launches that carried parsed room info try the deep-link path. All other
                // launches go straight to EnterHomeOrMeetingRoom.
                if (ExtendArgumentUtils.BParseRoomInfo)
                {
                    Debug.Log("[VRMeetingNewLobbyLandingState][EnterState]: Check Deep Link");
                    deepLinkRoomID = ExtendArgumentUtils.LoginRoom.RoomId;

                    // The host code wins only when it is non-empty and the user's paid type is
                    // Enterprise. Otherwise a non-empty guest code is used. Example: host "h",
                    // guest "g", non-Enterprise user gives the password "g". If neither code
                    // applies, the password field keeps its previous value.
                    if (!string.IsNullOrEmpty(ExtendArgumentUtils.LoginRoom.HostCode) && VRMeetingDataManager.instance.UsersData.Me.UserPaidType == ESyncPaidType.Enterprise)
                    {
                        deepLinkRoomPW = ExtendArgumentUtils.LoginRoom.HostCode;
                    }
                    else if (!string.IsNullOrEmpty(ExtendArgumentUtils.LoginRoom.GuestCode))
                    {
                        deepLinkRoomPW = ExtendArgumentUtils.LoginRoom.GuestCode;
                    }

                    if (!string.IsNullOrEmpty(deepLinkRoomID) && !string.IsNullOrEmpty(deepLinkRoomPW))
                    {
                        Debug.Log("[VRMeetingNewLobbyLandingState][EnterState]: Got Deep Link Info, wait for Version Check");
                        // The room info request is held back until the version check completes, so
                        // a client whose major version is invalid never joins through the link.
                        StartCoroutine(WaitVersionCheckForDeepLink());
                    }
                    else
                    {
                        Debug.Log("[VRMeetingNewLobbyLandingState][EnterState]: Deep Link Info Error, go to home or meeting room");
                        EnterHomeOrMeetingRoom();
                    }
                }
                else
                {
                    Debug.Log("[VRMeetingNewLobbyLandingState][EnterState]: No Deep Link Info, go to home or meeting room");
                    EnterHomeOrMeetingRoom();
                }
            }
        }

        /// <summary>
        /// Polls every half second. It requests room info once the major version is valid. If a
        /// version has been received but the major version is still invalid, it abandons the deep
        /// link and routes through EnterHomeOrMeetingRoom. While no version has arrived, it keeps
        /// waiting.
        /// </summary>
        System.Collections.IEnumerator WaitVersionCheckForDeepLink()
        {
            while (!VRMeetingVersionControlManager.instance.IsMajorVersionValid)
            {
                if (VRMeetingVersionControlManager.instance.IsGotVersion)
                {
                    Debug.Log("[VRMeetingNewLobbyLandingState][WaitVersionCheckForDeepLink]: Don't go deep link because major version is invalid");
                    EnterHomeOrMeetingRoom();
                    yield break;
                }
                yield return new WaitForSeconds(0.5f);
            }
            Debug.Log("[VRMeetingNewLobbyLandingState][WaitVersionCheckForDeepLink]: Request deep link room info");
            // The response arrives in RequestDeepLinkRoomInfoCallback, which continues the chain
            // with the asset download.
            ManagerComponent<VRMeetingJoinRoomManager>.Instance.RequestFileRoomInfo(deepLinkRoomID, deepLinkRoomPW, RequestDeepLinkRoomInfoCallback);    
        }

        /// <summary>
        /// A null room data counts as failure and routes through EnterHomeOrMeetingRoom, with msg
        /// logged. On success the room's custom scene key drives the asset download and the wait,
        /// and the join is deferred to OnWaitingForAssetReady.
        /// </summary>
        void RequestDeepLinkRoomInfoCallback(FileRoomData fileRoomData, string msg)
        {
            if (fileRoomData == null)
            {
                Debug.LogError("[VRMeetingNewLobbyLandingState][RequestDeepLinkRoomInfoCallback]: Error: Request Deep Link Room Info Error. Msg:" + msg);
                EnterHomeOrMeetingRoom();
                return;
            }
            Debug.Log("[VRMeetingNewLobbyLandingState][RequestDeepLinkRoomInfoCallback]: Scene Key: " + fileRoomData.customScene);
            // Starts the download first. The wait below then reports through
            // OnWaitingForAssetReady whether the scene assets are ready.
            VRMeetingScenesAssetBundleManager.Instance.CheckToDownloadSceneAsset(fileRoomData.customScene);
            VRMeetingScenesAssetBundleManager.Instance.WaitingForAssetReady(fileRoomData.customScene, OnWaitingForAssetReady);
        }

        void OnWaitingForAssetReady(bool bResult)
        {
            if (bResult) 
            {
                Debug.Log("[VRMeetingNewLobbyLandingState]:[OnWaitingForAssetReady]: Success");

                // With no search key, or for a recurrent room, the join uses the room ID and
                // password alone. Otherwise the search key is passed as the token to
                // JoinFileRoomByToken. Both joins report to DeepLinkToMeetingRoomCallback.
                if (string.IsNullOrEmpty(ExtendArgumentUtils.LoginRoom.SearchKey) || ExtendArgumentUtils.LoginRoom.IsRecurrent)
                {
                    Debug.Log("[VRMeetingNewLobbyLandingState][OnWaitingForAssetReady]: Deep Link: JoinFileRoom: RoomID: " + deepLinkRoomID);                
                    ManagerComponent<VRMeetingJoinRoomManager>.Instance.JoinFileRoom(deepLinkRoomID, deepLinkRoomPW, DeepLinkToMeetingRoomCallback);	
                }
                else
                {
                    Debug.Log("[VRMeetingNewLobbyLandingState][OnWaitingForAssetReady]: Deep Link: JoinFileRoomByToken: RoomID: " + deepLinkRoomID);                
                    ManagerComponent<VRMeetingJoinRoomManager>.Instance.JoinFileRoomByToken(deepLinkRoomID, deepLinkRoomPW, ExtendArgumentUtils.LoginRoom.SearchKey, DeepLinkToMeetingRoomCallback);	
                }
            }
            else
            {
                Debug.LogError("[VRMeetingNewLobbyLandingState]:[OnWaitingForAssetReady]: Fail");
                EnterHomeOrMeetingRoom();
            }
        }

        void DeepLinkToMeetingRoomCallback(JoinRoomResultType resType, string resMsg)
        {
            // The cached launch room info is cleared before the result is checked, so it is
            // discarded on both success and failure.
            ExtendArgumentUtils.ClearRoomInfoCache();
            if(resType != JoinRoomResultType.Success)
            {
                Debug.Log("[VRMeetingNewLobbyLandingState]:[DeepLinkToMeetingRoomCallback] Fail, go back to home");
                // Clear and re-search the personal space env objects
                VRMeetingPersonalSpaceEnvObjManager.Instance.ClearPersonalSpaceEnvObjs();
                VRMeetingPersonalSpaceEnvObjManager.Instance.FindPersonalSpaceEnvObjs();
                
                ManagerComponent<VRMeetingJoinRoomManager>.Instance.DirectlyJoinPersonalOffice(DirectlyJoinPersonalOfficeCallback);
                // The meetings of the user's organisations are requested alongside the office
                // join. Each path here that calls DirectlyJoinPersonalOffice also makes this call.
                ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.RetrieveAllMeetingsOfSelfBelongedOrgs();
            }
            else
            {
                // deep link join normal room success, go to wait state directly.
                Debug.Log("[VRMeetingNewLobbyLandingState]:[DeepLinkToMeetingRoomCallback] Success, go to WaitState");
                EventBus.TriggerEvent(new StateToChangeEvent(VRMeetingStateEnum.WaitState));
            }
        }

        // Trigger an event that will notify that the app is ready to change to the waitState state.
        void EnterHomeOrMeetingRoom()
        {
            // Branches are checked in priority order: a pending room-to-room move first, then an
            // error return to the lobby, then a direct personal office entry. When none of these
            // flags is set, this method does nothing.
            if(ManagerComponent<VRMeetingRoomToRoomManager>.Instance.IsRoomToRoom == true)
            {
                Debug.Log("[VRMeetingNewLobbyLandingState][EnterHomeOrMeetingRoom]: Room to Room");
                // During a room-to-room move this flag picks the target. If it is set, the move
                // goes to another user's personal office through JoinFileRoomToGetInfo. If it is
                // clear, the move goes to a normal room by token.
                if(VRMeetingAppFlowSupportingData.IsDirectlyPersonalOffice == true) // back to personal office 
                {
                    Debug.Log("[VRMeetingNewLobbyLandingState][EnterHomeOrMeetingRoom] To other user's personal office");
                    ManagerComponent<VRMeetingJoinRoomManager>.Instance.JoinFileRoomToGetInfo(ManagerComponent<VRMeetingRoomToRoomManager>.Instance.Token, 
                                                                                              ManagerComponent<VRMeetingRoomToRoomManager>.Instance.Password, 
                                                                                              OnJoinFileRoomToGetInfoComplete, OnJoinFileRoomToGetInfoError);
                }
                else // back from one room to other
                {
                    Debug.Log("[VRMeetingNewLobbyLandingState][EnterHomeOrMeetingRoom] To normal room");
                    ManagerComponent<VRMeetingJoinRoomManager>.Instance.JoinFileRoomByToken(ManagerComponent<VRMeetingRoomToRoomManager>.Instance.RoomId, 
                                                                                            ManagerComponent<VRMeetingRoomToRoomManager>.Instance.Password, 
                                                                                            ManagerComponent<VRMeetingRoomToRoomManager>.Instance.Token, 
                                                                                            JoinFileRoomByTokenComplete);
                }
            }
            else if(VRMeetingAppFlowSupportingData.IsErrorBackToLobby) 
            {
                Debug.Log("[VRMeetingNewLobbyLandingState][EnterHomeOrMeetingRoom] : Back to lobby by Error");
                // The menu object is looked up by its instance name, destroyed, and then
                // instantiated again from the prefab below, so only one copy exists afterwards.
                GameObject syncMenuObj = GameObject.Find("SyncMenuNewDemo(Clone)");
                if(syncMenuObj != null)
                {
                    UnityEngine.Object.Destroy(syncMenuObj);
                }
                
                // Creates a teleporter only if the scene has none. This happens before the error
                // flag is cleared.
                EnableTeleportIfNeed();

                // The error flag is cleared before anything else is spawned, so a later entry into
                // this state does not take this branch again.
                VRMeetingAppFlowSupportingData.IsErrorBackToLobby = false;
                GameObject.Instantiate(VRMeetingPrefabManager.instance.DevicePrefabsCategory.syncMenuDevicePrefab);
                ManagerComponent<VRMeetingRoomToRoomManager>.Instance.IsWebRequestErrorBackingHome = false;
                GoToAccountLoginPage();
            }
            else if(VRMeetingAppFlowSupportingData.IsDirectlyPersonalOffice) // go home and clear does, the equipment is not remained.
            {
                Debug.Log("[VRMeetingNewLobbyLandingState][EnterHomeOrMeetingRoom]: Directly go home");
                // Clear and re-search the personal space env objects
                VRMeetingPersonalSpaceEnvObjManager.Instance.ClearPersonalSpaceEnvObjs();
                VRMeetingPersonalSpaceEnvObjManager.Instance.FindPersonalSpaceEnvObjs();

                ManagerComponent<VRMeetingJoinRoomManager>.Instance.DirectlyJoinPersonalOffice(DirectlyJoinPersonalOfficeCallback);
                ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.RetrieveAllMeetingsOfSelfBelongedOrgs();
            }
        }

        /// <summary>
        /// On failure the route depends on IsBackToOfflineHome: either straight to the online room
        /// state or through GoToAccountLoginPage. On success it announces the personal office join,
        /// enables room user roles and moves to the personal office state. In every case it then
        /// clears IsWebRequestErrorBackingHome.
        /// </summary>
        void DirectlyJoinPersonalOfficeCallback(JoinRoomResultType resType, string resMsg)
        {
            if(resType != JoinRoomResultType.Success)
            {
                Debug.LogError("[VRMeetingNewLobbyLandingState][DirectlyJoinPersonalOfficeCallback] Fail : " + resType.ToString());
                if (VRMeetingAppFlowSupportingData.IsBackToOfflineHome)
                {
                    Debug.LogError("[VRMeetingNewLobbyLandingState][DirectlyJoinPersonalOfficeCallback] Need to back to offline home, directly go to online room state");	
                    // Offline meeting handling would skip all following procedures when it's set to true after finish the offline meeting.
                    // So we directly go to online room state to prevent any state accident.
                    EventBus.TriggerEvent(new StateToChangeEvent(VRMeetingStateEnum.OnlineRoomState));
                }
                else
                {
                    // If join failed; back to login page
                    GoToAccountLoginPage();
                }
            }
            else
            {
                Debug.Log("[VRMeetingNewLobbyLandingState][DirectlyJoinPersonalOfficeCallback] Success");
                EventBus.TriggerEvent(new JoinPersonalOfficeEvent());

                // Room user roles are enabled for the personal office. OnStartMeetingCallback
                // disables them for a normal meeting room.
                VRMeetingMultiplayerManager.instance.EnableRoomUserRole = true;
                GotoRTMPersonalOfficeState();
            }

            ManagerComponent<VRMeetingRoomToRoomManager>.Instance.IsWebRequestErrorBackingHome = false;
        }

        /// <summary>
        /// Reverses EnterState: resets the last forced-leave reason, removes the subscriptions, and
        /// destroys the landing and settings menus. The viewer-mode unsubscribes use the same
        /// non-VR check as the subscribes.
        /// </summary>
        public override void ExitState()
        {
            VRMeetingMultiplayerManager.instance.LastForceLeaveRoomReason = ForceLeaveRoomReason.None;

            // Trigger event to stop listening stack event
            EventBus.StopListeningEvent<ViewerModeAvatarSelectionUiOpenEvent>(OnViewerModeAvatarSelectionUiOpenEvent);
            StopListenViewerModeEvent();
            DestroyLandingMenu();
            DestroySettingsMenu();
        }

        public override void UpdateState() { }

        void CreateDebugHandMadeAvatarDevice()
        {
            GameObject theHandMadeAvatarDebugDevice = new GameObject("HandMadeAvatarDebugDevice");
            debugHandMadeAvatarDevice = theHandMadeAvatarDebugDevice.AddComponent<DebugHandMadeAvatarDevice>();
        }

        void DestroyDebugHandMadeAvatarDevice()
        {
            if (debugHandMadeAvatarDevice != null)
            {
                GameObject.Destroy(debugHandMadeAvatarDevice.gameObject);
            }
        }

        /// <summary>
        /// Runs when the start-meeting button is pressed. During a room-to-room move, it first
        /// rebuilds meeting room data from the move's room ID and password and copies its token
        /// into the current file room data. It then routes by whether that file room is a personal
        /// office.
        /// </summary>
        void OnStartMeetingCallback()
        {

            // set user's mic state (defined in lobby)
            Debug.Log("[VRMeetingNewLobbyLandingState]: Set mic mute as " + VRMeetingVoiceChatManager.instance.IsLocalPlayerMute());

            if (ManagerComponent<VRMeetingRoomToRoomManager>.Instance.IsRoomToRoom == true)
            {
                // Only the room-to-room case creates new session data here. Otherwise the existing
                // CurrentFileRoomData is read as-is and must already be set.
                VRMeetingDataManager.instance.SessionData.CreateMeetingRoomData(ManagerComponent<VRMeetingRoomToRoomManager>.Instance.RoomId, ManagerComponent<VRMeetingRoomToRoomManager>.Instance.Password, MultiplayerServer.OfficialServer);
                VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token = ManagerComponent<VRMeetingRoomToRoomManager>.Instance.Token;
            }

            if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice == true)
            {
                VRMeetingMultiplayerManager.instance.EnableRoomUserRole = true;
                GotoRTMPersonalOfficeState();
            }
            else
            {
                VRMeetingMultiplayerManager.instance.EnableRoomUserRole = false;

                GotoWaitState();
            }
        }

        /// <summary>
        /// On success the pending move's flag, token, password and room ID are all emptied, so the
        /// move is not attempted again. On failure, IsDirectlyPersonalOffice is set and the move
        /// flag is cleared, so the disconnection state leads back to the personal office.
        /// </summary>
        private void JoinFileRoomByTokenComplete(JoinRoomResultType inResult, string inStr)
        {
            Debug.Log("[VRMeetingNewLobbyLandingState][JoinFileRoomByTokenComplete] inResult : " + inResult.ToString());

            if (inResult == JoinRoomResultType.Success)
            {
                ManagerComponent<VRMeetingRoomToRoomManager>.Instance.IsRoomToRoom = false;
                ManagerComponent<VRMeetingRoomToRoomManager>.Instance.Token = "";
                ManagerComponent<VRMeetingRoomToRoomManager>.Instance.Password = "";
                ManagerComponent<VRMeetingRoomToRoomManager>.Instance.RoomId = "";
            }
            else
            {
                Debug.LogError("[VRMeetingNewLobbyLandingState][JoinFileRoomByTokenComplete] inResult : " + inResult.ToString() + ", err : " + inStr);
                VRMeetingAppFlowSupportingData.IsDirectlyPersonalOffice = true;
                ManagerComponent<VRMeetingRoomToRoomManager>.Instance.IsRoomToRoom = false;

                EventBus.TriggerEvent(new StateToChangeEvent(VRMeetingStateEnum.RoomDisconnectionState));
            }
        }

        /// <summary>
        /// Maps landing buttons to actions. These events arrive only in non-VR mode, because that
        /// is the only mode that subscribes. The settings and audio buttons open the settings menu
        /// at different pages without leaving this state, and the room login and cancel-loading
        /// buttons are ignored here.
        /// </summary>
        void OnBtnClickedEvent(NewLobbyBtnClickedEvent theEvent)
        {
            switch (theEvent.btnType)
            {
                case NewLobbyLandingBtnType.AvatarCreatorBtn:
                    GotoNewLobbyForceUpdateAvatarState();
                    break;
                case NewLobbyLandingBtnType.RecalibrateBtn:
                    GotoRedoCalibrationState();
                    break;
                case NewLobbyLandingBtnType.SettingBtn:
                    PDSSettingsMenuHelper.OpenSettingsMenu(PDSSettingsMenuHelper.SettingsPage.PreviousOpened, LaunchSettingsMenuMethod.Manually, PDSGlobalSettingsMenuController.SpawnPosType.FollowUser, null, false);
                    break;
                case NewLobbyLandingBtnType.SignOutBtn:
                    SignOutBtnClicked();
                    break;
                case NewLobbyLandingBtnType.StartMeetingBtn:
                    OnStartMeetingCallback();
                    break;
                case NewLobbyLandingBtnType.AudioSettingBtn:
                    PDSSettingsMenuHelper.OpenSettingsMenu(PDSSettingsMenuHelper.SettingsPage.Audio, LaunchSettingsMenuMethod.Manually, PDSGlobalSettingsMenuController.SpawnPosType.FollowUser, null, false);
                    break;
                case NewLobbyLandingBtnType.EditHeightBtn:
					GoToHeightInformationState();
				break;
                case NewLobbyLandingBtnType.RoomLoginBtn:
                case NewLobbyLandingBtnType.CancelRoomLoadingBtn:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Plays the menu selection event, then installs DoAppllicationQuit as the confirmed logout
        /// callback before opening the logout menu, so confirming the logout calls it.
        /// </summary>
        void SignOutBtnClicked()
        {
            EventBus.TriggerEvent(new MenuItemSelectEvent());

            VRMeetingUserLoginManager.instance.ConfirmedLogoutCallback = DoAppllicationQuit;
            VRMeetingUserLoginManager.instance.OpenLogoutMenu();
        }

        /// <summary>
        /// Clears the confirmed logout callback first so it cannot fire again. In the fast-pass
        /// flow it stops the application. Otherwise it goes to the SSO check state.
        /// </summary>
        public void DoAppllicationQuit()
        {
            VRMeetingUserLoginManager.instance.ConfirmedLogoutCallback = null;

            if (ExtendArgumentUtils.BHasFastPassTicket)
            {
                VRMeetingErrorHandlingManager.instance.StopApplication();
            }
            else
            {
                GotoCheckSSOState();
            }
        }

        /// <summary>
        /// The object is deactivated before Destroy because Unity destroys objects only at the end
        /// of the frame. Deactivating hides it at once. Nulling the field lets EnterState create a
        /// new menu next time.
        /// </summary>
        void DestroyLandingMenu()
        {
            if (newLobbyLandingController != null)
            {
                newLobbyLandingController.gameObject.SetActive(false);
                GameObject.Destroy(newLobbyLandingController.gameObject);
                newLobbyLandingController = null;
            }
        }

        void DestroySettingsMenu()
        {
            PDSSettingsMenuHelper.CloseSettingsMenu();
        }

        /// <summary>
        /// FindObjectOfType searches the loaded scene, so a teleporter prefab is instantiated only
        /// when none exists yet. This avoids two teleporters after an error return.
        /// </summary>
        void EnableTeleportIfNeed()
        {
            Teleporter teleporter = UnityEngine.Object.FindObjectOfType<Teleporter>();
            if (teleporter == null)
            {
                GameObject.Instantiate(VRMeetingPrefabManager.instance.CommonPrefab.MovingToolPrefabsCategory.teleporterPrefab);
            }
        }

        /// <summary>
        /// Opening the viewer-mode avatar selection moves to the forced avatar update state. This
        /// subscription is made in EnterState whether or not the app is in VR mode.
        /// </summary>
        void OnViewerModeAvatarSelectionUiOpenEvent(ViewerModeAvatarSelectionUiOpenEvent theEvent)
        {
            GotoNewLobbyForceUpdateAvatarState();
        }

        /// <summary>
        /// Joins the personal office using the same callback as the other office joins. The
        /// isSelfSpace flag is only logged and does not change which office is joined.
        /// </summary>
        void OnViewerModeJoinPersonalSpaceEvent(ViewerModeJoinPersonalSpaceEvent theEvent)
        {
            Debug.Log(string.Format("[VRMeetingNewLobbyLandingState][OnViewerModeJoinPersonalSpaceEvent] isSelfSpace:{0}", theEvent.isSelfSpace));
            ManagerComponent<VRMeetingJoinRoomManager>.Instance.DirectlyJoinPersonalOffice(DirectlyJoinPersonalOfficeCallback);
            ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.RetrieveAllMeetingsOfSelfBelongedOrgs();
        }

        void GotoWaitState()
        {
            EventBus.TriggerEvent(new StateToChangeEvent(VRMeetingStateEnum.WaitState));
        }

        void GotoRTMPersonalOfficeState()
        {
            Debug.Log("[VRMeetingNewLobbyLandingState] GotoRTMPersonalOfficeState");
            EventBus.TriggerEvent(new StateToChangeEvent(VRMeetingStateEnum.RTMPersonalOfficeState));
        }

        void GotoCheckSSOState()
        {
            EventBus.TriggerEvent(new StateToChangeEvent(VRMeetingStateEnum.CheckSSOState));
        }

        void GotoNewLobbyCheckAvatarAvailableState()
        {
            EventBus.TriggerEvent(new StateToChangeEvent(VRMeetingStateEnum.NewLobbyCheckAvatarAvailableState));
        }

        void GotoNewLobbyAvatarSelectionState()
        {
            EventBus.TriggerEvent(new StateToChangeEvent(VRMeetingStateEnum.NewLobbyAvatarSelectionState));
        }

        void GotoRedoCalibrationState()
        {
            EventBus.TriggerEvent(new StateToChangeEvent(VRMeetingStateEnum.RedoCalibrationState));
        }

        void GotoWaitLoginState()
        {
            EventBus.TriggerEvent(new StateToChangeEvent(VRMeetingStateEnum.WaitLoginState));
        }

        void GotoNewLobbyForceUpdateAvatarState()
        {
            EventBus.TriggerEvent(new StateToChangeEvent(VRMeetingStateEnum.NewLobbyForceUpdateAvatarState));
        }

        void GoToHeightInformationState()
        {
            EventBus.TriggerEvent(new StateToChangeEvent(VRMeetingStateEnum.HeightInformationState));
        }

        /// <summary>
        /// Completes a room-to-room move into another user's personal office. Meeting room data is
        /// created from the returned room ID and password only when none exists yet, the file room
        /// data is then stored, and the app moves to the personal office state.
        /// </summary>
        private void OnJoinFileRoomToGetInfoComplete(FileRoomData inData)
        {
            Debug.Log("[VRMeetingNewLobbyLandingState][OnJoinFileRoomToGetInfoComplete][Enter]");
            if (VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData == null)
                VRMeetingDataManager.instance.SessionData.CreateMeetingRoomData(inData.roomId, inData.password, MultiplayerServer.OfficialServer); // File room use gcp only
            VRMeetingDataManager.instance.SessionData.SetFileRoomData(inData);
            VRMeetingMultiplayerManager.instance.EnableRoomUserRole = true;
            GotoRTMPersonalOfficeState();
            Debug.Log("[VRMeetingNewLobbyLandingState][OnJoinFileRoomToGetInfoComplete][Leave]");
        }

        /// <summary>
        /// Abandons the room-to-room move. It sets the direct personal office flag, empties every
        /// move field, clears the session data, and reloads the lobby scene instead of going
        /// through disconnection.
        /// </summary>
        private void OnJoinFileRoomToGetInfoError(string inErr)
        {
            Debug.LogError("[VRMeetingNewLobbyLandingState][OnJoinFileRoomToGetInfoError] Err: " + inErr);
            VRMeetingAppFlowSupportingData.IsDirectlyPersonalOffice = true;

            ManagerComponent<VRMeetingRoomToRoomManager>.Instance.IsRoomToRoom = false;
            ManagerComponent<VRMeetingRoomToRoomManager>.Instance.RoomId = "";
            ManagerComponent<VRMeetingRoomToRoomManager>.Instance.Password = "";
            ManagerComponent<VRMeetingRoomToRoomManager>.Instance.Token = "";

            VRMeetingDataManager.instance.SessionData.ClearSessionData();
            Debug.LogError("[VRMeetingNewLobbyLandingState][OnJoinFileRoomToGetInfoError] Got file room info failed, back to lobby");
            EventBus.TriggerEvent(new StateToChangeEvent(VRMeetingStateEnum.ReloadLobbySceneState));
        }

        /// <summary>
        /// These two subscriptions exist only in non-VR mode. StopListenViewerModeEvent uses the
        /// identical check, so each subscribe has a matching unsubscribe.
        /// </summary>
        void StartListenViewerModeEvent()
        {
            if (VRSystem.instance.IsNonVRMode == false)
                return;

            EventBus.StartListeningEvent<NewLobbyBtnClickedEvent>(OnBtnClickedEvent);
            EventBus.StartListeningEvent<ViewerModeJoinPersonalSpaceEvent>(OnViewerModeJoinPersonalSpaceEvent);
        }

        void StopListenViewerModeEvent()
        {
            if (VRSystem.instance.IsNonVRMode == false)
                return;

            EventBus.StopListeningEvent<NewLobbyBtnClickedEvent>(OnBtnClickedEvent);
            EventBus.StopListeningEvent<ViewerModeJoinPersonalSpaceEvent>(OnViewerModeJoinPersonalSpaceEvent);
        }

        /// <summary>
        /// Closes all dialogs first. If the network check has failed, it only shows the network
        /// error and stays in this state. Otherwise it marks the sign-out, then either stops the
        /// application in the fast-pass flow or destroys the user's avatar and goes to the
        /// disconnection state with the personal office flag set.
        /// </summary>
        void GoToAccountLoginPage()
        {
            Debug.Log("[VRMeetingNewLobbyLandingState][GoToAccountLoginPage]");
            Debug.Log("[VRMeetingNewLobbyLandingState][GoToAccountLoginPage] destroy all dialogue");
            VRMeetingDialogManager.instance.CloseAllDialog();

            if (VRMeetingNetworkCheckingManager.instance.IsCheckedFailed())
            {
                Debug.Log("[VRMeetingNewLobbyLandingState][GoToAccountLoginPage][IsInitNetworkError]");
                VRMeetingNetworkCheckingManager.instance.OpenNetworkErrorMessage("Connect external network failed");
            }
            else
            {
                Debug.Log("[VRMeetingNewLobbyLandingState][GoToAccountLoginPage][Enter]");
                VRMeetingUserLoginManager.instance.SignOutFromSelfPersonalOffice = true;

                // In the fast pass flow, return to account login state is not allowed. Just closed the application.
                if (ExtendArgumentUtils.BHasFastPassTicket)
                {
                    VRMeetingErrorHandlingManager.instance.StopApplication();
                }
                else
                {
                    VRMeetingAppFlowSupportingData.IsDirectlyPersonalOffice = true;
                    ManagerComponent<VRMeetingRoomToRoomManager>.Instance.IsRoomToRoom = false;
                    VRMeetingAvatarManager.instance.DestroySelfAvatar();
                    EventBus.TriggerEvent(new StateToChangeEvent(VRMeetingStateEnum.RoomDisconnectionState));
                }
                Debug.Log("[VRMeetingNewLobbyLandingState][GoToAccountLoginPage][Leave]");
            }
        }

        /// <summary>
        /// The auto-join flag and the multi-login flag are cleared before the dialog opens, and the
        /// screen fades in from its texture. Confirming the dialog resumes activity on this device,
        /// and cancelling signs out.
        /// </summary>
        void VfbMultiDeviceLoginHandling()
        {
            Debug.Log("[VRMeetingNewLobbyLandingState][VfbMultiDeviceLoginHandling][Enter]");
            // Clear flag for and resume vfb activity 
            ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.UserAutoJoinedSelectedContainer = false;
            VRMeetingErrorHandlingManager.instance.IsMultiLoginDisconnect = false;
            FadeFromTextureToScreen();

            // The text arguments are localisation keys for the title, description and the two
            // button labels. The two callbacks handle confirm and cancel in that order.
            VRMeetingDialogManager.instance.OpenDialog("MultipleDeviceLoginDialog", VRMeetingDialogManager.DialogPriority.Error,
                                                        VRMeetingDialogManager.DialogType.AltatroConfirmCancel, "STRING_Business_Menu_Title_ActOtherDevice",
                                                        "STRING_Business_Menu_Desc_ActOtherDevice", "STRING_Business_Menu_ResumeAct_Btn",
                                                        "STRING_BtnHint_SignOut",
                                                        OnWebRequestMultipleDeviceLoginVfbResumeActivity,
                                                        OnWebRequestMultipleDeviceLoginVfbSignOut);
            Debug.Log("[VRMeetingNewLobbyLandingState][VfbMultiDeviceLoginHandling][Leave]");
        }

        /// <summary>
        /// Registers this device in place of the one already registered. The registered device list
        /// is fetched first. If it has entries, only the first one is deleted before registering.
        /// If the list is empty, or the result is not a List of RegisterDeviceData, registration
        /// happens directly. Both paths end in OnRegisterCurrentDeviceComplete.
        /// </summary>
        void OnWebRequestMultipleDeviceLoginVfbResumeActivity()
        {
            // check registered device list, if the device has already been registered by other user,
            // we should unregister on first then register the device of current user
            Debug.Log("[VRMeetingNewLobbyLandingState][OnWebRequestMultipleDeviceLoginVfbResumeActivity] Resume activity, register device id, then back to vfb personal office");
            VRMeetingUserLoginManager.instance.GetRegisterDevicesWithCb((int)DeviceRegisteredCategory.VIVE, (inObj) => {
                List<RegisterDeviceData> images = inObj as List<RegisterDeviceData>;
                if (images != null && images.Count > 0)
                {
                    Debug.Log("[VRMeetingNewLobbyLandingState][OnWebRequestMultipleDeviceLoginVfbResumeActivity] Got registered devices, count : " + images.Count.ToString()
                        + ", try to un-reg device");
                    // Registration of the current device starts only from inside the delete
                    // callback, so it always follows the deletion.
                    SocialManager.instance.DeleteDeviceAsync(images[0].SN, (inResult) => {
                        Debug.Log("[VRMeetingNewLobbyLandingState][OnWebRequestMultipleDeviceLoginVfbResumeActivity] Un-reg device");
                        VRMeetingUserLoginManager.instance.RegisterCurrentDeviceWithCb((int)DeviceRegisteredCategory.VIVE, OnRegisterCurrentDeviceComplete);
                        return;
                    });
                }
                else
                {
                    Debug.Log("[VRMeetingNewLobbyLandingState][OnWebRequestMultipleDeviceLoginVfbResumeActivity] No registered devices");
                    VRMeetingUserLoginManager.instance.RegisterCurrentDeviceWithCb((int)DeviceRegisteredCategory.VIVE, OnRegisterCurrentDeviceComplete);
                }
            });
        }

        /// <summary>
        /// Signs out after the multi-device dialog. In the fast-pass flow it only stops the
        /// application. Otherwise it goes to the disconnection state with the personal office flag
        /// set, then drops the user's stored info and the loaded meetings data.
        /// </summary>
        void OnWebRequestMultipleDeviceLoginVfbSignOut()
        {
            Debug.Log("[VRMeetingNewLobbyLandingState][OnWebRequestMultipleDeviceLoginVfbSignOut][Enter]");
            VRMeetingUserLoginManager.instance.SignOutFromSelfPersonalOffice = true;

            // In the fast pass flow, return to account login state is not allowed. Just closed the application.
            if (ExtendArgumentUtils.BHasFastPassTicket)
            {
                Debug.Log("[VRMeetingNewLobbyLandingState][OnWebRequestMultipleDeviceLoginVfbSignOut] BHasFastPassTicket");
                VRMeetingErrorHandlingManager.instance.StopApplication();
            }
            else
            {
                VRMeetingAppFlowSupportingData.IsDirectlyPersonalOffice = true;

                // Sound trigger only when clicking the button
                EventBus.TriggerEvent(new MenuItemSelectEvent());
                EventBus.TriggerEvent(new StateToChangeEvent(VRMeetingStateEnum.RoomDisconnectionState));
                VRMeetingDataManager.instance.UsersData.Me.MyVfbUserInfo = null;
                ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.ClearMeetingsData();
            }
            Debug.Log("[VRMeetingNewLobbyLandingState][OnWebRequestMultipleDeviceLoginVfbSignOut][Leave]");
        }


        /// <summary>
        /// The result object must be a boxed int, because the cast unboxes it. Only SuccessUpdateDB
        /// marks the current device as registered. Whatever the result, the sign-out flag and the
        /// move flag are reset, and the app goes to disconnection with the personal office flag
        /// set.
        /// </summary>
        void OnRegisterCurrentDeviceComplete(object inObj)
        {
            int tempResult = (int)inObj;
            Debug.Log("[VRMeetingNewLobbyLandingState][OnRegisterCurrentDeviceWithComplete] tempResult : " + tempResult.ToString());
            if (tempResult == (int)RegisteredDeviceUploadState.SuccessUpdateDB)
            {
                Debug.Log("[VRMeetingNewLobbyLandingState][OnRegisterCurrentDeviceWithComplete]: Set registered current device temporarily");
                VRMeetingAppFlowSupportingData.IsRegisterCurrentDevice = true;
            }
            else
            {
                Debug.LogError("[VRMeetingNewLobbyLandingState][OnRegisterCurrentDeviceWithComplete] tempResult : " + tempResult.ToString() + ", register device id failed, back to personal office");
            }

            VRMeetingUserLoginManager.instance.SignOutFromSelfPersonalOffice = false;
            ManagerComponent<VRMeetingRoomToRoomManager>.Instance.IsRoomToRoom = false;
            VRMeetingAppFlowSupportingData.IsDirectlyPersonalOffice = true;

            EventBus.TriggerEvent(new StateToChangeEvent(VRMeetingStateEnum.RoomDisconnectionState));
        }

        /// <summary>
        /// Passes this state to the screen fader so it can run the fade from the screen texture.
        /// </summary>
        void FadeFromTextureToScreen()
        {
            VRMeetingScreenFaderManager.instance.FadeFromTextureToScreen(this);
        }
    }
}
