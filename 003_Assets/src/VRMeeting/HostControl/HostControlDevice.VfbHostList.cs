/*
 * Shows transcription notices and the transcription toast, listens for host-list and session
 * events, draws a debug panel, and gathers who owns the current space along with the local user's
 * roles and guest status. StartListeningVfbEvent subscribes the handlers and starts
 * RetrieveVfbHostListCoroutine. That coroutine waits briefly for meeting data, asks
 * VfbDataRequestHelper for owners, invitees and members, and works out the guest flags. The
 * request callbacks fill vfbHostTable, inviteUserList and buildingMemberList and then call
 * UpdateRequest. The shared isRetrievingData flag gates both publishing and session-start
 * handling. StopListeningVfbEvent must mirror the subscriptions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CommonComponent;
using SmartLocalization;
using UnityEngine;
using VRMeeting.AssembleGroup.UI;
using VRMeeting.Dialog;
using VRMeeting.Events;
using VRMeeting.Events.AssembleGroup;
using VRMeeting.Altatro.PublicMeetingRoom;
using VRMeeting.HostControl.UI;
using VRMeeting.Altatro.VFB.Events;
using VRMeeting.Altatro.VFB.OMC;
using VRMeeting.Notification;
using VRMeeting.TimeUtils;
using VRMeeting.Users;
using VRMeeting.Altatro;
using VRMeeting.Data;
using VRMeeting.UI;
using VRMeeting.Multiplayer;
using VRMeeting.Menu;
using VRMeeting.NoneVR.UICanvas;
using VRMeeting.Events.HostControl;
using VRMeeting.Altatro.VFB;
using VRMeeting.Events.Caption;
using VRMeeting.Events.Multiplayer.HostControl;

namespace VRMeeting.HostControl
{
    public partial class HostControlDevice : MonoBehaviour
    {
        /// <summary>
        /// Syncs with a caption meeting that may already be running. It reacts only when
        /// transcription is on, so from here there is never a "stopped" notice or toast teardown.
        /// </summary>
        private void CheckTranscribeState()
        {
            Debug.Log($"[{TAG}::CheckTranscribeState]");
            bool isTranscribing = CaptionManager.instance.IsMeeting();
            if (isTranscribing)
            {
                ShowTranscribeNotification(isTranscribing);
                UpdateTranscribeToast(isTranscribing, false);
            }
        }

        /// <summary>
        /// Chooses one of four notices. If transcription is on, the starter gets a self notice, and
        /// others see either the starter's name (single language) or their own speaking language
        /// with a Change button. If transcription is off, only users who pass IsVfbHost get the
        /// stopped notice, and everyone else gets nothing.
        /// </summary>
        private void ShowTranscribeNotification(bool isTranscribing)
        {
            Debug.Log($"[{TAG}::ShowTranscribeNotification] isTranscribing: {isTranscribing}");
            User me = VRMeetingDataManager.instance.UsersData.Me;
            string key, langKey, langValue, user;
            if (isTranscribing)
            {
                // The starter is recognised by comparing the caption starter id with the local
                // profile id.
                if (CaptionManager.instance.GetStartTranscribeUserId() == me.Profile.Id)
                {
                    key = "STRING_Transcribe_Notify_Self_Started";
                    string notify = LanguageManager.Instance.GetTextValue(key);
                    EventBus.TriggerEvent(new CreateOmniCommonNotificationEvent(
                        OmniCommonNotificationView.NotificationIcon.None, notify));
                }
                else
                {
                    if (CaptionManager.instance.IsMeetingSingleLanguage())
                    {
                        key = "STRING_Transcribe_Notify_Others_Started";
                        string title = LanguageManager.Instance.GetTextValue(key);
                        user = CaptionManager.instance.GetStartTranscribeUserName();
                        // The starter's name fills placeholder {0} of the localized title. A title
                        // without a placeholder shows no name.
                        string noti = string.Format(title, user);
                        EventBus.TriggerEvent(new CreateOmniCommonNotificationEvent(
                         OmniCommonNotificationView.NotificationIcon.None,noti));
                    }
                    else
                    {
                        langKey = "STRING_Transcribe_Notify_Others_Started_With_Lang";
                        string title = LanguageManager.Instance.GetTextValue(langKey);

                        // Display current speaking language
                        string speakingLanguageCode = PDSSettingsUtils.GetSpeakingLanguage();

                        // The language name is wrapped in bold rich-text tags and then fills the
                        // title's first placeholder, so the notice names the language the local
                        // user is speaking in.
                        string speakingLanguage = "<b>" + TranscribeLangHelper.GetTextFromLangCode(speakingLanguageCode) + "</b>";
                        string noti = string.Format(title, speakingLanguage);

                        string actionKey = "STRING_MessageMenu_Btn_Change";
                        string action = LanguageManager.Instance.GetTextValue(actionKey);

                        long notiTimestamp = TimeUtility.GetCurTimeStamp() + 10;
                        // The button callback opens the Language page of the settings menu, and
                        // the second Action is an empty no-op. In non-VR mode the menu is placed
                        // at a fixed position relative to the 2D canvas view camera. If that
                        // canvas controller or its camera is missing, nothing opens. In VR the
                        // menu follows the user.
                        EventBus.TriggerEvent(new CreateOmniCommonButtonNotificationEvent(noti, action,
                            new Action<object>(
                                (object inData) => {
                                    if (VRSystem.instance.IsNonVRMode)
                                    {
                                        OnlineRoomStateCanvasController controller = VRMeeting2DMenuManager.instance.GetComponentInChildren<OnlineRoomStateCanvasController>();
                                        if (controller != null && controller.ViewCamera != null)
                                        {
                                            Camera mainCamera = controller.ViewCamera;
                                            PDSSettingsMenuHelper.OpenSettingsMenu(PDSSettingsMenuHelper.SettingsPage.Language, LaunchSettingsMenuMethod.Manually, PDSGlobalSettingsMenuController.SpawnPosType.FixedPos, mainCamera.transform, false);
                                            return;
                                        }
                                    }
                                    else
                                    {
                                        PDSSettingsMenuHelper.OpenSettingsMenu(PDSSettingsMenuHelper.SettingsPage.Language, LaunchSettingsMenuMethod.Manually, PDSGlobalSettingsMenuController.SpawnPosType.FollowUser);
                                    }
                                }),
                            new Action(() => { }), null, notiTimestamp, false, false));
                    }
                }
            }
            else
            {
                // IsVfbHost also counts space owners held in vfbHostTable, so an owner sees the
                // stopped notice even without the multiplayer host flag.
                if (IsVfbHost(me))
                {
                    key = "STRING_Transcribe_Notify_Stopped";
                    string notify = LanguageManager.Instance.GetTextValue(key);
                    EventBus.TriggerEvent(new CreateOmniCommonNotificationEvent(
                        OmniCommonNotificationView.NotificationIcon.Email, notify));
                }
            }
        }

        /// <summary>
        /// Keeps at most one toast instance in VR; in non-VR it returns before doing anything. On
        /// start it refuses to create a second toast while the reference is set. On stop, a room
        /// leave destroys the toast and clears the reference, while any other stop only calls
        /// StopTranscribe. The reference therefore stays set until a leave-room stop.
        /// </summary>
        private void UpdateTranscribeToast(bool isTranscribing, bool isLeavingRoom)
        {
            if (VRSystem.instance.IsNonVRMode)
            {
                // Don't show Nonvr transcribe toast since there's no module selector at dektop.
                return;
            }
            Debug.Log($"[{TAG}::UpdateTranscribeToast] isTranscribing: {isTranscribing}");
            if (isTranscribing)
            {
                if (transcribeToastController != null)
                {
                    // Logged and returned so a second toast object is not instantiated alongside
                    // the first.
                    Debug.LogError($"[{TAG}::UpdateTranscribeToast] TranscribeToastController already exist!");
                    return;
                }
                // Create and spawn tracribe toast
                GameObject transcribeToastObject = Instantiate(transcribeToastPrefab);
                transcribeToastController = transcribeToastObject.GetComponent<TranscribeToastController>();
            }
            else
            {
                if (transcribeToastController != null)
                {
                    if (isLeavingRoom)
                    {
                        // Destroy is deferred by Unity to the end of the frame, but the reference
                        // is cleared now so the next start creates a fresh toast.
                        Destroy(transcribeToastController.gameObject);
                        transcribeToastController = null;
                    }
                    else
                    {
                        transcribeToastController.StopTranscribe();
                    }
                }
                else
                {
                    Debug.LogError($"[{TAG}::UpdateTranscribeToast] TranscribeToastController not found!");
                }
            }
        }

        /// <summary>
        /// Unlike CheckTranscribeState, this handles both turning on and turning off. The
        /// leave-room flag of the event decides whether the toast is destroyed or only told to
        /// stop. The notice is still shown when leaving.
        /// </summary>
        private void OnTranscribeStateUpdateEvent(CaptionMeetingStateUpdateEvent inEvent)
        {
            Debug.Log($"[{TAG}::OnTranscribeStateUpdateEvent] triggeredByJoinRoom: {inEvent.triggeredByJoinRoom} " +
                $"triggeredByLeaveRoom: {inEvent.triggeredByLeaveRoom}");
            bool isTransCribing = CaptionManager.instance.IsMeeting();
            ShowTranscribeNotification(isTransCribing);
            UpdateTranscribeToast(isTransCribing, inEvent.triggeredByLeaveRoom);
        }

        /// <summary>
        /// Subscribes five handlers, and StopListeningVfbEvent removes the same five, so the two
        /// must be called in pairs. The guest callback passed to the coroutine runs only when the
        /// coroutine reaches its end. It is skipped on the early exits for a personal office,
        /// missing session data or missing meeting data.
        /// </summary>
        private void StartListeningVfbEvent()
        {
            EventBus.StartListeningEvent<VfbHostControlRequestHostListEvent>(OnVfbHostControlRequestHostListEvent);
            EventBus.StartListeningEvent<OpenRolesAndPermissionPanelEvent>(OnOpenOrCloseRolesAndPermissionPanelEvent);
            EventBus.StartListeningEvent<OpenOrCloseAssembleGroupPanelEvent>(OnOpenOrCloseAssembleGroupPanelEvent);

            EventBus.StartListeningEvent<VfbHostControlSessionStartEvent>(OnVfbHostControlSessionStartEvent);
            EventBus.StartListeningEvent<VfbHostControlAllSessionEndEvent>(OnVfbHostControlAllSessionEndEvent);

            StartCoroutine(RetrieveVfbHostListCoroutine(() =>
            {
                // IsGuest is assigned inside RetrieveVfbHostListCoroutine just before this
                // callback runs, so the check sees the freshly computed value.
                if (VRMeetingDataManager.instance.UsersData.Me.IsGuest)
                {
                    Debug.Log("[HostControlDevice][OnEnable] User is guest, send a web request to OMC to record");
                    ManagerComponent<VRMeetingVFBOMCManager>.Instance.SetGuestEnterSpace(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token,
                        (string inStr) =>
                        {
                              Debug.Log("[HostControlDevice][OnEnable] SetGuestEnterSpace complete : " + inStr);
                        },
                        (ErrorResponse inErr) =>
                        {
                              Debug.LogError("[HostControlDevice][OnEnable] SetGuestEnterSpace err : " + inErr.Msg);
                        });
                }
            }));
        }

        /// <summary>
        /// Removes exactly the handlers added in StartListeningVfbEvent. It does not stop a
        /// retrieval coroutine that is still running.
        /// </summary>
        private void StopListeningVfbEvent()
        {
            EventBus.StopListeningEvent<VfbHostControlRequestHostListEvent>(OnVfbHostControlRequestHostListEvent);
            EventBus.StopListeningEvent<OpenRolesAndPermissionPanelEvent>(OnOpenOrCloseRolesAndPermissionPanelEvent);
            EventBus.StopListeningEvent<OpenOrCloseAssembleGroupPanelEvent>(OnOpenOrCloseAssembleGroupPanelEvent);

            EventBus.StopListeningEvent<VfbHostControlSessionStartEvent>(OnVfbHostControlSessionStartEvent);
            EventBus.StopListeningEvent<VfbHostControlAllSessionEndEvent>(OnVfbHostControlAllSessionEndEvent);
        }

        /// <summary>
        /// Debug IMGUI body, drawn on every GUI pass. LockFunction clears guiTag. The panel buttons
        /// raise the same events the handlers below receive, so they toggle the panels through the
        /// normal path.
        /// </summary>
        private void OnSpaceManagementGUIUpdate()
        {
            if (GUILayout.Button("LockFunction"))
            {
                guiTag = string.Empty;
            }

            // SpaceMangement
            GUILayout.Label("===========SpaceManagement==============");
            if (GUILayout.Button("Roles&PermissionPanel"))
            {
                EventBus.TriggerEvent(new OpenRolesAndPermissionPanelEvent());
            }
            if (GUILayout.Button("AssembleGroupPanel"))
            {
                EventBus.TriggerEvent(new OpenOrCloseAssembleGroupPanelEvent());
            }
            GUILayout.Label("==================================");

            // Dialog Flag 
            ShowDialogId("HostRemoveAllUsersDialog", "RemoveAllUsers");
            ShowDialogId("HostRemoveSingleUserDialog", "RemoveSingleUser");
            ShowDialogId("HostStartPrivateTalkDialog", "StartPrivateTalk");
            ShowDialogId("StartTranscribeDialog", "StartTranscribe");

            ResetPlayerPref("MeetingMinutesIntro");
            ResetPlayerPref("SketchfabAgeConfirm");
        }

        /// <summary>
        /// Draws exactly one button reflecting the stored flag for the dialog id, and clicking it
        /// flips that flag. Either way "DialogOptionOk" is saved as the selected option.
        /// </summary>
        private void ShowDialogId(string dialogId, string title)
        {
            bool dontShowAgain = VRMeetingDialogManager.instance.GetDontShowAgain(dialogId, out string selectedOption);
            if (dontShowAgain && GUILayout.Button("Uncheck dont-show-again " + title))
            {
                VRMeetingDialogManager.instance.SaveDontShowAgain(dialogId, false, "DialogOptionOk");
            }
            else if (!dontShowAgain && GUILayout.Button("Checked dont-show-again " + title))
            {
                VRMeetingDialogManager.instance.SaveDontShowAgain(dialogId, true, "DialogOptionOk");
            }
        }

        /// <summary>
        /// Unity returns an empty string for a missing PlayerPrefs key, so the button appears only
        /// for keys that hold a value. Reset writes an empty string rather than deleting the key.
        /// </summary>
        private void ResetPlayerPref(string key)
        {
            string playerPrefsStr = PlayerPrefs.GetString(key);
            if (!string.IsNullOrEmpty(playerPrefsStr) && GUILayout.Button("Reset PlayerPrefs key " + key))
            {
                PlayerPrefs.SetString(key, string.Empty);
            }
        }

        /// <summary>
        /// Builds the host table, invite and member lists, roles and guest flags for the current
        /// room. Personal offices and missing session data exit without touching isRetrievingData,
        /// publishing anything or invoking inCb. Missing meeting data publishes whatever is already
        /// stored. The guest computation after the request is issued does not wait for its
        /// callback, so inCb may run before owners arrive.
        /// </summary>
        private IEnumerator RetrieveVfbHostListCoroutine(CallbackDefs.VoidDelegate inCb)
        {
            if (VRMeetingDataManager.instance.SessionData == null
                || VRMeetingDataManager.instance.SessionData.CurrentFileRoomData == null
                || VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice)
            {
                yield break;
            }
            // Set before the wait so UpdateRequest and ProcessSessionStart stay idle until the
            // owner data lands.
            isRetrievingData = true;
            Debug.Log("[HostControlDevice::RetrieveVfbHostListCoroutine] Wait for RetrievingOrgMeetingTypeByCurrentRoomToken.");
            float tempTimer = 0f;
            // Waits at most 3 seconds of frame time for the manager to finish its token lookup,
            // then proceeds either way. At 60 fps that is about 180 frames.
            while (ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsRetrievingOrgMeetingTypeByCurrentRoomToken
                && tempTimer < 3f)
            {
                tempTimer += Time.deltaTime;
                yield return null;
            }

            string token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            OrgMeetingAndTypeModel meetingData =
                ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.GetOrgMeetingData(token);
            if (meetingData == null)
            {
                Debug.LogError($"[{TAG}::RetrieveVfbHostList] Could not find OrgMeetingData by token: {token}");
                // Cleared before UpdateRequest, otherwise the publish would be suppressed and
                // requesters would never get a response.
                isRetrievingData = false;
                UpdateRequest();
                yield break;
            }

            Debug.Log($"[{TAG}::RetrieveVfbHostList] CurrentFileRoomData.token: {token} " +
                $"meetingType: {meetingData.orgMeetingType}");
            User me = VRMeetingDataManager.instance.UsersData.Me;
            new VfbDataRequestHelper().RequestSpaceOwnerData(meetingData,
                (Dictionary<string, VfbOwnerInfoBasic> ownerTable, PublicMeetingRoomData publicRoomData, List<VfbUserInfo> invitedList, List<VfbUserInfoBasic> memberList) =>
                {
                    // Empty keys are skipped and existing ids are not re-added, which keeps
                    // Dictionary.Add from throwing on repeat retrievals. If the local user is an
                    // owner without host status, they assign themselves host using the meeting's
                    // host code.
                    if (ownerTable != null)
                    {
                        foreach (var pair in ownerTable)
                        {
                            if (!string.IsNullOrEmpty(pair.Key) && !vfbHostTable.ContainsKey(pair.Key))
                            {
                                Debug.Log($"[{TAG}::RetrieveVfbHostList] Add space owner: " +
                                    $"{SyncStringUtils.GetHideString(pair.Value.name, 3)}");
                                vfbHostTable.Add(pair.Key, pair.Value);

                                if (pair.Key == me.Profile.Id && !me.IsHost)
                                {
                                    AssignSelfToHost(meetingData.hostCode);
                                }
                            }
                        }
                    }
                    // Both lists are appended to here, not replaced; only ProcessSessionStart
                    // clears them.
                    if (invitedList != null)
                    {
                        inviteUserList.AddRange(invitedList);
                    }
                    if(memberList != null)
                    {
                        buildingMemberList.AddRange(memberList);
                    }
                    // If publicRoomData == null, it means it's meeting space.
                    // else it's public spcae.
                    isInPublicSpace = publicRoomData != null;
                    // Cleared before UpdateRequest so the response event actually fires with the
                    // new data.
                    isRetrievingData = false;
                    UpdateRequest();
                });

            // Check whether is external guest
            bool hasPermission = false;
            VfbUserInfo meInfo = me.MyVfbUserInfo;
            if (meInfo != null && meInfo.org.Count > 0)
            {
                foreach (var org in meInfo.org)
                {
                    if (org.org_id == meetingData.orgId)
                    {
                        hasPermission = true;
                        foreach (string role in org.roles)
                        {
                            if (!selfRoleList.Contains(role))
                            {
                                selfRoleList.Add(role);
                                Debug.Log($"[{TAG}::RetrieveVfbHostList] Self role: {role}");
                            }
                        }
                        break;
                    }
                }
            }

            // A container meeting treats the user as a guest when its own token is absent from
            // OmcBuildings. A meeting inside a container checks the container id instead. Any
            // other meeting leaves isGuest false, for example a non-container type with an empty
            // belongToContainer.
            bool isGuest = false;
            Dictionary<string, VfbUserBuildingInfo> omcBuildings = ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.OmcBuildings;
            if (meetingData.orgMeetingType == ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.ORG_MEETING_CONTAINER)
            {
                isGuest = !omcBuildings.ContainsKey(token);
            }
            else if (!string.IsNullOrEmpty(meetingData.belongToContainer))
            {
                isGuest = !omcBuildings.ContainsKey(meetingData.belongToContainer);
            }

            Debug.Log($"[{TAG}::RetrieveVfbHostList] isGuest: {isGuest} " +
               $"isInternalUser: {hasPermission}");
            me.IsGuest = isGuest;
            // External means a guest who is also outside the meeting's org. For example, isGuest
            // true with hasPermission false gives true, while either value of isGuest false gives
            // false.
            me.IsExternalGuest = isGuest && !hasPermission;

            // Guests re-send the local player info to the network manager and raise
            // VfbHandleGuestToContainerEvent.
            if (isGuest)
            {
                PlayerInfo playerInfo = VRMeetingMultiplayerManager.instance.GetLocalPlayerInfo();
                CommonComponent.NetworkManager.instance.SetPlayerInfo(playerInfo);
                EventBus.TriggerEvent(new VfbHandleGuestToContainerEvent());
            }
            inCb?.Invoke();
        }


        /// <summary>
        /// Swaps the room's AuthenticationCode for the meeting host code only for the duration of
        /// LockToShareSingleUser, then puts back the saved code. The restore must follow the call.
        /// Without meeting data nothing is changed.
        /// </summary>
        private void GuestLockToShare()
        {
            string authCode = VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.AuthenticationCode;
            string token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            OrgMeetingAndTypeModel meetingData =
                ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.GetOrgMeetingData(token);
            if (meetingData == null)
            {
                Debug.LogError($"[{TAG}::GuestLockToShare] Could not find OrgMeetingData by token: {token}");
                return;
            }

            Debug.Log($"[{TAG}::GuestLockToShare]");
            VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.AuthenticationCode = meetingData.hostCode;
            LockToShareSingleUser(VRMeetingDataManager.instance.UsersData.Me.Profile.Id, true);
            VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.AuthenticationCode = authCode;
        }

        /// <summary>
        /// The single point that publishes host data. While a retrieval is in flight, calls are
        /// dropped rather than queued, and the retrieval's own completion publishes instead. The
        /// live collections are passed, not copies made here.
        /// </summary>
        private void UpdateRequest()
        {
            if (isRetrievingData)
            {
                // Not ready
                return;
            }
            EventBus.TriggerEvent(new VfbHostControlResponseHostListEvent(
                vfbHostTable, inviteUserList, buildingMemberList, selfRoleList, isInPublicSpace));
        }

        /// <summary>
        /// True for the multiplayer host or for any user whose id is in the owner table.
        /// </summary>
        private bool IsVfbHost(User user)
        {
            return user.IsHost || vfbHostTable.ContainsKey(user.Profile.Id);
        }

        /// <summary>
        /// Answers at once if data is ready. Otherwise the requester receives the response when the
        /// pending retrieval finishes.
        /// </summary>
        private void OnVfbHostControlRequestHostListEvent(VfbHostControlRequestHostListEvent inEvent)
        {
            Debug.Log($"[{TAG}::OnVfbHostControlRequestHostListEvent] isRetrievingData: {isRetrievingData}");
            UpdateRequest();
        }

        /// <summary>
        /// Toggles the panel: opening instantiates it, moves it in front of the player after a
        /// 1-second delay, and announces the controller. Closing calls OnCloseBtnClick and drops
        /// the reference. A panel destroyed elsewhere compares equal to null in Unity, so the next
        /// event opens a new one.
        /// </summary>
        private void OnOpenOrCloseRolesAndPermissionPanelEvent(OpenRolesAndPermissionPanelEvent inEvent)
        {
            Debug.Log($"[{TAG}::OnOpenOrCloseRolesAndPermissionPanelEvent] " +
                $"rolesAndPermissionsPanelController is null: {rolesAndPermissionsPanelController == null}");
            if (rolesAndPermissionsPanelController == null)
            {
                // Create and move RolesAndPermission Panel
                GameObject panel = Instantiate(rolesAndPermissionPanelPrefab);
                rolesAndPermissionsPanelController = panel.GetComponent<RolesAndPermissionsPanelController>();
                VRMeetingFrontMenuManager.instance.MoveInFrontOfPlayerWithDelay(panel.transform, 1.0f);
                EventBus.TriggerEvent(new RolesAndPermissionPanelOpenedEvent(rolesAndPermissionsPanelController));
            }
            else
            {
                rolesAndPermissionsPanelController.OnCloseBtnClick();
                rolesAndPermissionsPanelController = null;
            }
        }

        /// <summary>
        /// Same toggle pattern as the roles panel, applied to the assemble-group panel and its
        /// opened event.
        /// </summary>
        private void OnOpenOrCloseAssembleGroupPanelEvent(OpenOrCloseAssembleGroupPanelEvent inEvent)
        {
            Debug.Log($"[{TAG}::OnOpenOrCloseAssembleGroupPanelEvent] " +
                $"assembleGroupPanelController is null: {assembleGroupPanelController == null}");
            if (assembleGroupPanelController == null)
            {
                // Create and move AssembleGroup Panel
                GameObject panel = Instantiate(assembleGroupPanelPrefab);
                assembleGroupPanelController = panel.GetComponent<AssembleGroupPanelController>();
                VRMeetingFrontMenuManager.instance.MoveInFrontOfPlayerWithDelay(panel.transform, 1.0f);
                EventBus.TriggerEvent(new AssembleGroupPanelOpenedEvent(assembleGroupPanelController));
            }
            else
            {
                assembleGroupPanelController.OnCloseBtnClick();
                assembleGroupPanelController = null;
            }
        }

        /// <summary>
        /// ProcessSessionStart is started as a coroutine so it can end early with yield break on
        /// busy or missing data.
        /// </summary>
        private void OnVfbHostControlSessionStartEvent(VfbHostControlSessionStartEvent inEvent)
        {
            Debug.Log($"[{TAG}::OnVfbHostControlSessionStartEvent] sessionId : {inEvent.id}");
            StartCoroutine(ProcessSessionStart(inEvent));
        }

        /// <summary>
        /// Dropped, not deferred, while a retrieval is running. The creator is made co-host if
        /// local and not yet host, and a local host who is not the creator is unassigned. The
        /// owner, invite and member data are then replaced with the session's data, while
        /// selfRoleList and isInPublicSpace are kept.
        /// </summary>
        private IEnumerator ProcessSessionStart(VfbHostControlSessionStartEvent inEvent)
        {
            if (isRetrievingData)
            {
                Debug.Log($"[{TAG}::ProcessSessionStart] Skip if is retrieving data.");
                yield break;
            }
            Debug.Log($"[{TAG}::ProcessSessionStart]");
            User me = VRMeetingDataManager.instance.UsersData.Me;
            if (inEvent.creatorId == me.Profile.Id && !me.IsHost)
            {
                EventBus.TriggerEvent(new VRMeetingMultiplayerHostControlBeAssignedCoHostEvent(inEvent.creatorId, inEvent.hostCode));
            }
            else if (me.IsHost && inEvent.creatorId != me.Profile.Id)
            {
                EventBus.TriggerEvent(new VRMeetingMultiplayerHostControlBeUnAssignedCoHostEvent(inEvent.creatorId));
            }

            string token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            OrgMeetingAndTypeModel meetingData =
                ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.GetOrgMeetingData(token);
            if (meetingData == null)
            {
                Debug.LogError($"[{TAG}::ProcessSessionStart] Could not find OrgMeetingData by token: {token}");
                yield break;
            }

            // Clearing makes the session data replace the space-owner data instead of merging with
            // it. Setting isRetrievingData keeps UpdateRequest from publishing the empty tables
            // until the callback refills them.
            vfbHostTable.Clear();
            inviteUserList.Clear();
            buildingMemberList.Clear();
            isRetrievingData = true;

            string containerId = meetingData.belongToContainer;
            new VfbDataRequestHelper().RetrieveDynamicSessionData(inEvent.id, inEvent.creatorId, containerId,
                (Dictionary<string, VfbOwnerInfoBasic> ownerTable, List<VfbUserInfo> invitedList, List<VfbUserInfoBasic> memberList) =>
                {
                    // Same de-duplication rule as the space-owner load, but without
                    // self-promotion, which the creator check above already handled.
                    foreach (var pair in ownerTable)
                    {
                        if (!string.IsNullOrEmpty(pair.Key) && !vfbHostTable.ContainsKey(pair.Key))
                        {
                            Debug.Log($"[{TAG}::ProcessSessionStart] Add dynamic session owner: " +
                                $"{SyncStringUtils.GetHideString(pair.Value.name, 3)}");
                            vfbHostTable.Add(pair.Key, pair.Value);
                        }
                    }
                    if (invitedList != null)
                    {
                        inviteUserList.AddRange(invitedList);
                    }
                    if (memberList != null)
                    {
                        buildingMemberList.AddRange(memberList);
                    }
                    // Cleared before UpdateRequest so listeners receive the session's host data.
                    isRetrievingData = false;
                    UpdateRequest();
                });
        }

        /// <summary>
        /// Hands the end of all sessions to the ProcessAllSessionEnd coroutine.
        /// </summary>
        private void OnVfbHostControlAllSessionEndEvent(VfbHostControlAllSessionEndEvent inEvent)
        {
            Debug.Log($"[{TAG}::OnVfbHostControlAllSessionEndEvent]");
            StartCoroutine(ProcessAllSessionEnd());
        }
    }
}
