/*
 * Handles personal-space join requests and invitations, and reacts to room membership changes
 * depending on whether the local user owns the current personal space or visits it. Invites arrive
 * through SyncRTMUserManager callbacks, are parsed from JSON and shown in one request menu and one
 * invite menu. Other senders wait in a shared FIFO queue until the visible menu is answered,
 * cancelled or fails. EventBus room events update the owner's published capacity, show leave and
 * return notices, and run a guest-side wait that leaves if the owner stays away. Pause, resume,
 * OnEnable and OnDisable arm and tear down these timers, listeners and state.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CommonComponent;
using CommonComponent.Multiplayer;
using Newtonsoft.Json;
using UnityEngine;
using VRMeeting.AddressBook;
using VRMeeting.AgoraRtm;
using VRMeeting.Dialog;
using VRMeeting.Events;
using VRMeeting.Events.AppEvents;
using VRMeeting.Events.FriendGraph;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Events.PersonalOffice;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Events.ViewerMode;
using VRMeeting.Menu.UserRole;
using VRMeeting.Multiplayer;
using VRMeeting.Notification;
using VRMeeting.Session;
using VRMeeting.TimeUtils;
using VRMeeting.Users;
using VRMeeting.Altatro.VFB.Events;
using Newtonsoft.Json.Linq;
using FriendGraph.Model;
using UserStatus = VRMeeting.Users.UserStatus;
using UserProfile = VRMeeting.Users.UserProfile;
using SmartLocalization;

namespace VRMeeting.UserRole
{
    /// <summary>
    /// Keeps one lazily created menu controller of each kind for the whole component lifetime; the
    /// accept and deny callbacks are wired once, when each controller is first created in
    /// OpenUIWhenUserInvited.
    /// </summary>
    public class UserRoleDevice : MonoBehaviour
    {
        /// <summary>
        /// Instantiated for the request menu in VR mode, and as the fallback when no viewer-mode
        /// menu is handed back; OpenUIWhenUserInvited drops join requests when it is not assigned.
        /// </summary>
        [SerializeField] private GameObject requestToJoinMenuPrefab;
        /// <summary>
        /// Same role as requestToJoinMenuPrefab for the instant-invite menu; invitations are
        /// dropped with an error log when it is not assigned.
        /// </summary>
        [SerializeField] private GameObject inviteToJoinMenuPrefab;

        /// <summary>
        /// Created on first use and then reused by calling ShowMenu again; whether its game object
        /// is active tells the rest of the class if a request is currently on screen.
        /// </summary>
        private IRequestToJoinMenuController requestToJoinMenuController;
        private IInviteToJoinMenuController inviteToJoinMenuController;
        
        /// <summary>
        /// Handoff slots filled by the ViewerModeReturn handlers while the retrieve event is being
        /// triggered; the Generate methods take the value and reset the slot to null so a viewer
        /// controller is consumed once.
        /// </summary>
        private IRequestToJoinMenuController tempRequestMenuController;
        private IInviteToJoinMenuController tempInviteMenuController;

        /// <summary>
        /// FIFO queue of senders waiting while a menu shows someone else. It holds both
        /// JoinFriendHome and InstantInvite entries, with at most one entry per sender id because a
        /// repeat request overwrites the existing match.
        /// </summary>
        private List<WaitForAcceptUser> requestToJoinUserList = new List<WaitForAcceptUser>();
        /// <summary>
        /// Guards requestToJoinUserList in the queueing, popping, removal, bulk-deny and
        /// capacity-update paths.
        /// </summary>
        private object listLock = new object();

        /// <summary>
        /// Time.realtimeSinceStartup captured on pause; the resume branch subtracts it to get the
        /// pause length in seconds.
        /// </summary>
        private float startPauseTime;
        /// <summary>
        /// Pause length in seconds (15 minutes) after which a guest in someone else's personal
        /// space leaves on resume; the owner never leaves through this path.
        /// </summary>
        private float pauseTimeOut = 900f;

        /// <summary>
        /// Pending disconnects keyed by user id; UserLeftTimeoutHandler removes entries whose
        /// expectedTimeoutTime has passed, and OwnerRoutineAfterResume still counts their ids as
        /// accepted users.
        /// </summary>
        private Dictionary<string, DisconnectedUser> disconnectedUserDictionary = new Dictionary<string, DisconnectedUser>();
        /// <summary>
        /// Handle kept so OnDisable can stop the polling coroutine and clear the field.
        /// </summary>
        private IEnumerator userLeftTimeoutHandlerCoroutine;

        /// <summary>
        /// Maps the RTM inviter id to the sender's initiatorPublicId, so accepting a join request
        /// can add the session user id to the accepted list. Cancel and failure remove the entry,
        /// and a repeat request from the same inviter overwrites it.
        /// </summary>
        private Dictionary<string, string> tellemexIdToSessionUserIdDictionary = new Dictionary<string, string>();

        /// <summary>
        /// Room data from the last successful room lookup; read by the GoToFriendHome continuation
        /// and by TransitToOtherRoom.
        /// </summary>
        private FileRoomData nextRoomData = null;
        /// <summary>
        /// Single pending continuation slot: a second lookup started before the first completes
        /// replaces the first continuation, and the slot is cleared after the continuation runs.
        /// </summary>
        private CallbackDefs.VoidDelegate getFileRoomDataByRoomIdFromServerCb = null;

        /// <summary>
        /// Dialog id shared by every open and close of the owner-left dialog, so closing from
        /// OnDisable, the timeout handler or the owner's return all target the same dialog.
        /// </summary>
        private const string ownerLefttDialogClosedId = "RoomOwnerLeftDialog";

        /// <summary>
        /// Pending disconnect entry; expectedTimeoutTime is on the Time.realtimeSinceStartup clock,
        /// and user.IsRoomOwner selects which timeout branch runs.
        /// </summary>
        private class DisconnectedUser
        {
            public float expectedTimeoutTime;
            public User user;
        }

        /// <summary>
        /// Snapshot of a queued request or invitation; the room fields are filled only for
        /// InstantInvite entries and are replayed into the invite menu by ProcessNextRequest.
        /// </summary>
        private class WaitForAcceptUser
        {
            public InvitationType type;
            public string userId;
            public string userName;
            public int avatarIndex;
            public long avatarId;
            public string roomId;
            public string roomToken;
            public string roomPw;
            public int roomMaxCapacity;
            public int roomCurrentCapacity;
        }
        
        /// <summary>
        /// Every subscription here is mirrored one for one in OnDisable. RTM setup only happens
        /// when the friend graph is supported and the manager exists, and IsAtHome is published
        /// from ownership of the current room at enable time.
        /// </summary>
        private void OnEnable()
        {
            EventBus.StartListeningEvent<OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);
            EventBus.StartListeningEvent<OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoom);
            EventBus.StartListeningEvent<PlayerJoinedRoomEvent>(OnPlayerJoinedRoom);
            EventBus.StartListeningEvent<PlayerReJoinedRoomEvent>(OnPlayerReJoinedRoom);
            EventBus.StartListeningEvent<PlayerBeForcedLeaveRoomEvent>(OnPlayerBeForcedLeaveRoom);
            EventBus.StartListeningEvent<ViewerModeReturnOfficeRequestJoinMenuEvent>(OnViewerModeReturnOfficeRequestJoinMenuEvent);
            EventBus.StartListeningEvent<ViewerModeReturnOfficeInviteJoinMenuEvent>(OnViewerModeReturnOfficeInviteJoinMenuEvent);
            EventBus.StartListeningEvent<PersonalOfficeOwnerStatusChangedEvent>(OnPersonalOfficeOwnerStatusChanged);
            
            EventBus.StartListeningEvent<FriendGraphUnfriendUser>(OnFriendGraphUnfriendUser);
            
            
            // Registers UserRoleOnApplicationPause under the UserRoleDevice priority; OnDisable
            // unregisters with the same priority and delegate.
            VRMeetingAppLifeCycleManager.instance.RegisterApplicationPauseCallback(VRMeetingAppLifeCyclePriority.UserRoleDevice, UserRoleOnApplicationPause);
            
            if (AddressBookUtils.IsSupportFriendGraph)
            {
                Debug.Log("[UserRoleDevice][OnEnable] Init RTM for invitation.");

                if (SyncRTMUserManager.instance != null)
                {
                    SyncRTMUserManager.instance.Init();
                    // Callbacks are registered after Init; OnDisable unregisters the same four
                    // delegates before calling UnInit.
                    SyncRTMUserManager.instance.RegisterOwnerChannelCallback(OnUserInvited, OnUserInvitedCancel, OnUserInvitedFail, OnReceivedChannelMessage);
                    // IsAtHome becomes "True" only if the current room is a personal office
                    // created by the signed-in account.
                    SyncRTMUserManager.instance.SetOwnerAttribute(SyncRTMUserOwnerHandler.OwnerChannelAttributes.IsAtHome, IsOwnerOfPersonalSpace().ToString());
                }
            }
            else
            {
                Debug.Log("[UserRoleDevice][OnEnable] Do not init RTM due to not support friend graph.");
            }
        }

        /// <summary>
        /// Cancels the three named Invoke timers and resets the owner-left deadline to 0 so a later
        /// GuestRoutineAfterResume cannot re-arm a stale wait, closes the owner-left dialog, then
        /// drops the queue and both maps. The menu controllers themselves are kept.
        /// </summary>
        private void OnDisable()
        {
            CancelInvoke("OwnerRoutineAfterResume");
            CancelInvoke("GuestRoutineAfterResume");
            CancelInvoke("OwnerLeftTimeupHandler");
            ownerLeftTimeUpTimestamp = 0;
            VRMeetingDialogManager.instance.CloseDialog(ownerLefttDialogClosedId);                              

            if (AddressBookUtils.IsSupportFriendGraph && SyncRTMUserManager.instance != null)
            {
                SyncRTMUserManager.instance.UnRegisterOwnerChannelCallback(OnUserInvited, OnUserInvitedCancel, OnUserInvitedFail, OnReceivedChannelMessage);
                // Publishes IsAtHome as "False" before UnInit tears the RTM manager down.
                SyncRTMUserManager.instance.SetOwnerAttribute(SyncRTMUserOwnerHandler.OwnerChannelAttributes.IsAtHome, bool.FalseString);
                SyncRTMUserManager.instance.UnInit();
            }

            if (userLeftTimeoutHandlerCoroutine != null)
            {
                StopCoroutine(userLeftTimeoutHandlerCoroutine);
                userLeftTimeoutHandlerCoroutine = null;
            }

            requestToJoinUserList.Clear();

            disconnectedUserDictionary.Clear();
            tellemexIdToSessionUserIdDictionary.Clear();

            EventBus.StopListeningEvent<OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);
            EventBus.StopListeningEvent<OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoom);
            EventBus.StopListeningEvent<PlayerJoinedRoomEvent>(OnPlayerJoinedRoom);
            EventBus.StopListeningEvent<PlayerReJoinedRoomEvent>(OnPlayerReJoinedRoom);
            EventBus.StopListeningEvent<PlayerBeForcedLeaveRoomEvent>(OnPlayerBeForcedLeaveRoom);
            EventBus.StopListeningEvent<ViewerModeReturnOfficeRequestJoinMenuEvent>(OnViewerModeReturnOfficeRequestJoinMenuEvent);
            EventBus.StopListeningEvent<ViewerModeReturnOfficeInviteJoinMenuEvent>(OnViewerModeReturnOfficeInviteJoinMenuEvent);
            EventBus.StopListeningEvent<PersonalOfficeOwnerStatusChangedEvent>(OnPersonalOfficeOwnerStatusChanged);
            
            EventBus.StopListeningEvent<FriendGraphUnfriendUser>(OnFriendGraphUnfriendUser);
            
            // Null-checked here so teardown still completes when the lifecycle manager instance is
            // already gone.
            if (null != VRMeetingAppLifeCycleManager.instance)
            {
                VRMeetingAppLifeCycleManager.instance.UnregisterApplicationPauseCallback(VRMeetingAppLifeCyclePriority.UserRoleDevice,
                                                                                         UserRoleOnApplicationPause);
            }
        }

        /// <summary>
        /// In non-VR mode, triggers ViewerModeRetrieveOfficeRequestJoinMenuEvent and reads
        /// tempRequestMenuController right after, so only a reply delivered during TriggerEvent
        /// through OnViewerModeReturnOfficeRequestJoinMenuEvent is used. Otherwise, and in VR mode,
        /// the VR prefab is instantiated; GetComponent yields null if the prefab lacks the
        /// interface.
        /// </summary>
        private IRequestToJoinMenuController GenerateRequestToJoinMenuController()
        {
            IRequestToJoinMenuController newController = null;
            if (VRSystem.instance.IsNonVRMode)
            {
                EventBus.TriggerEvent(new ViewerModeRetrieveOfficeRequestJoinMenuEvent());
                if (tempRequestMenuController != null)
                {
                    newController = tempRequestMenuController;
                    // Clears the slot so the same viewer controller is not handed out twice.
                    tempRequestMenuController = null;
                }
                else
                {
                    Debug.LogError("[UserRoleDevice][GenerateRequestToJoinMenuController] Can't find viewer prefab. Spawn VR menu as alternative");
                    newController = Instantiate(requestToJoinMenuPrefab).GetComponent<IRequestToJoinMenuController>();
                }
            }
            else
            {
                newController = Instantiate(requestToJoinMenuPrefab).GetComponent<IRequestToJoinMenuController>();
            }

            return newController;
        }

        /// <summary>
        /// Same flow as GenerateRequestToJoinMenuController for the invite menu, using the invite
        /// retrieve and return events and inviteToJoinMenuPrefab.
        /// </summary>
        private IInviteToJoinMenuController GenerateInviteToJoinMenuController()
        {
            IInviteToJoinMenuController newController = null;
            if (VRSystem.instance.IsNonVRMode)
            {
                EventBus.TriggerEvent(new ViewerModeRetrieveOfficeInviteJoinMenuEvent());
                if (tempInviteMenuController != null)
                {
                    newController = tempInviteMenuController;
                    tempInviteMenuController = null;
                }
                else
                {
                    Debug.LogError("[UserRoleDevice][GenerateInviteToJoinMenuController] Can't find viewer prefab. Spawn VR menu as alternative");
                    newController = Instantiate(inviteToJoinMenuPrefab).GetComponent<IInviteToJoinMenuController>();
                }
            }
            else
            {
                newController = Instantiate(inviteToJoinMenuPrefab).GetComponent<IInviteToJoinMenuController>();
            }

            return newController;
        }

        /// <summary>
        /// Pause cancels every Invoke timer and records the time. Resume acts only inside a
        /// personal space: the owner rebuilds the accepted users, and a guest leaves after more
        /// than pauseTimeOut seconds. The guest owner-left wait is not re-armed here;
        /// OnPlayerJoinedRoom and OnPlayerReJoinedRoom do that through GuestRoutineAfterResume.
        /// </summary>
        private void UserRoleOnApplicationPause(bool pause)
        {
            if (pause)
            {
                // Timers are cancelled but ownerLeftTimeUpTimestamp is kept, so
                // GuestRoutineAfterResume can later compute the remaining wait from the stored
                // deadline.
                CancelInvoke("OwnerRoutineAfterResume");
                CancelInvoke("GuestRoutineAfterResume");
                CancelInvoke("OwnerLeftTimeupHandler");

                startPauseTime = Time.realtimeSinceStartup;
                Debug.Log($"[UserRoleDevice][UserRoleOnApplicationPause] Start pausing at {startPauseTime}");
            }
            else
            {
                // Example: paused at 100 s and resumed at 1050 s gives 950, above the 900 s limit,
                // so a guest leaves; resumed at 900 s gives 800 and the guest stays.
                float pauseTime = Time.realtimeSinceStartup - startPauseTime;
                Debug.Log($"[UserRoleDevice][UserRoleOnApplicationPause] Stop pausing at {Time.realtimeSinceStartup}, duration {pauseTime}");
                if (IsPersonalSpace())
                {
                    if (IsOwnerOfPersonalSpace())
                    {
                        OwnerRoutineAfterResume();
                    }
                    else
                    {
                        // Strictly greater: a pause of exactly 900 s does not trigger the leave.
                        if (pauseTime > pauseTimeOut)
                        {
                            Debug.Log("[UserRoleDevice][UserRoleOnApplicationPause] Leave room due to long pause time.");
                            // Same order as LeaveRoomWithReason with SuspendTimeOut: flags first,
                            // then the cause event, the stored force-leave reason, and finally the
                            // state change.
                            VRMeetingAppFlowSupportingData.IsDirectlyPersonalOffice = true;
                            ManagerComponent<VRMeetingRoomToRoomManager>.Instance.IsRoomToRoom = false;
                            EventBus.TriggerEvent(new LeaveRoomCauseEvent(LeaveRoomCauseEvent.LeaveRoomCause.SuspendTimeOut));
                            VRMeetingMultiplayerManager.instance.LastForceLeaveRoomReason = ForceLeaveRoomReason.SuspendTimeout;
                            EventBus.TriggerEvent(new StateToChangeEvent(VRMeetingStateEnum.RoomDisconnectionState));
                        }
                    }
                }
            }
        }

        private void OnUserInvited(object sender, SyncRTMUserOwnerHandler.InviteArgs inviteArgs)
        {
            Debug.Log($"[UserRoleDevice][OnUserInvited]");

            if (VRMeetingDataManager.instance.UsersData.Me.Status == UserStatus.DoNotDisturb)
            {
                Debug.Log($"[UserRoleDevice][OnUserInvited] Do not show dialog because my status is Do Not Disturb.");
                return;
            }

            // invitationRequestContent receives the requestData object; the Parse methods below
            // log and return null when it is null.
            int infoType = GetInvitationType(inviteArgs.content, out JSONObject invitationRequestContent);
            Debug.Log($"[UserRoleDevice][OnUserInvited] Invitation type {infoType}");

            if (infoType == (int)InvitationType.JoinFriendHome)
            {
                bool isAtOwnerHome = false;
                if (SocialManager.instance.IsSignInAccount(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator) &&
                    VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice)
                {
                    isAtOwnerHome = true;
                }

                if (isAtOwnerHome == false)
                {
                    Debug.Log($"[UserRoleDevice][OnUserInvited] Ignore visit request because I am not at home.");
                    return;
                }

                JoinFriendHomeRequestData requestData = ParseJoinFriendHomeRequestData(invitationRequestContent);

                if (requestData != null)
                {
                    UserInviteEventArgs e = new UserInviteEventArgs();
                    e.userId = requestData.initiatorRtmClientId;
                    e.userName = requestData.initiatorDisplayName;
                    e.userGuid = requestData.initiatorPublicId;
                    e.avatarIndex = int.Parse(requestData.initiatorAvatarIndex);
                    e.avatarId = requestData.initiatorAvatarId;
                    Debug.Log($"[UserRoleDevice][OnUserInvited] User tellemex/user id {SyncStringUtils.GetHideString(e.userId, 3)}/{e.userGuid} {SyncStringUtils.GetHideString(e.userName, 3)} requests to join.");
                    Debug.Log($"[UserRoleDevice][OnUserInvited] User {SyncStringUtils.GetHideString(requestData.initiatorfriendsDisplayName, 3)}'s Friend requests to join.");

                    // Keyed by the RTM inviter id, which is also the id passed to the menu and
                    // handed back to the accept, cancel and fail callbacks, so OnAcceptUserToJoin
                    // can find the session id.
                    if (tellemexIdToSessionUserIdDictionary.ContainsKey(inviteArgs.inviterId))
                    {
                        tellemexIdToSessionUserIdDictionary[inviteArgs.inviterId] = e.userGuid;
                    }
                    else
                    {
                        tellemexIdToSessionUserIdDictionary.Add(inviteArgs.inviterId, e.userGuid);
                    }

                    // -1 marks that no avatar id was sent when the field is empty; otherwise the
                    // string is parsed as a long.
                    long tempAvatarId = -1;
                    if (!string.IsNullOrEmpty(e.avatarId))
                    {
                        tempAvatarId = long.Parse(e.avatarId);
                    }
                    OpenUIWhenUserInvited(inviteArgs.inviterId, e.userName, e.avatarIndex, tempAvatarId, InvitationType.JoinFriendHome, requestData.initiatorfriendsDisplayName);
                }
                else
                {
                    Debug.LogError($"[UserRoleDevice][OnUserInvited] Null request data.");
                }

            }
            else if (infoType == (int)InvitationType.InstantInvite)
            {
                UserInviteEventArgs e = new UserInviteEventArgs();
                InstantInvitationRequestData requestData = ParseInstantInvitationRequestData(invitationRequestContent);

                if (requestData != null)
                {
                    e.userId = requestData.initiatorRtmClientId;
                    e.userName = requestData.initiatorDisplayName;
                    e.userGuid = requestData.initiatorPublicId;
                    e.avatarIndex = int.Parse(requestData.initiatorAvatarIndex);
                    e.avatarId = requestData.initiatorAvatarId;
                    Debug.Log($"[UserRoleDevice][OnUserInvited] User tellemex/user id: {SyncStringUtils.GetHideString(e.userId, 3)} / {e.userGuid} {SyncStringUtils.GetHideString(e.userName, 3)} invites you to join his home.");
                    Debug.Log($"[UserRoleDevice][OnUserInvited] Room capacity current/max: {requestData.roomCurrentCapacity}/{requestData.roomMaxCapacity}");
                    Debug.Log($"[UserRoleDevice][OnUserInvited] multipleInvitation, {requestData.multipleInvitation}");

                    long tempAvatarId = -1;
                    if (!string.IsNullOrEmpty(e.avatarId))
                    {
                        tempAvatarId = long.Parse(e.avatarId);
                    }
                    // Room id, token and code travel with the invitation so accepting can go
                    // straight to GoToFriendHome; roomCode is passed on as the room password.
                    OpenUIWhenUserInvited(inviteArgs.inviterId, e.userName, e.avatarIndex, tempAvatarId, InvitationType.InstantInvite, "", 
                                          requestData.roomId, requestData.roomToken, requestData.roomCode, requestData.roomMaxCapacity, requestData.roomCurrentCapacity, requestData.multipleInvitation);
                }
                else
                {
                    Debug.LogError($"[UserRoleDevice][OnUserInvited] Null request data.");
                }
            }
            else
            {
                Debug.LogError($"[UserRoleDevice][OnUserInvited] Unsupported invitation type {infoType}");
            }
        }

        /// <summary>
        /// Shows the menu for the invitation type or queues it. Per type: no prefab means log and
        /// drop; no controller means create, wire callbacks and show; an active menu for the same
        /// sender gets no new menu; an active menu for another sender adds or updates a queue
        /// entry; an inactive menu is reused and shown.
        /// </summary>
        private void OpenUIWhenUserInvited(string tellemexUserId, string userName, int avatarIndex, long avatarId, InvitationType type, string friendsDisplayName="",
                                           string roomId="", string roomToken="", string roomPw="", int roomMaxCapacity=0, int roomCurrentCapacity=0, int multipleInvitation=0)
        {
            if (type == InvitationType.JoinFriendHome)
            {
                if (requestToJoinMenuPrefab == null)
                {
                    Debug.LogError($"[UserRoleDevice][OpenUIWhenUserInvited] Request to join menu prefab is empty.");
                    return;
                }

                // The first request creates the controller and wires the callbacks once; reused
                // controllers keep them.
                if (requestToJoinMenuController == null)
                {
                    requestToJoinMenuController = GenerateRequestToJoinMenuController();

                    requestToJoinMenuController.acceptCallback = OnAcceptUserToJoin;
                    requestToJoinMenuController.denyCallback = OnDenyUserToJoin;

                    // The first display passes an empty friends display name, while later displays
                    // on the reused controller pass friendsDisplayName.
                    requestToJoinMenuController.ShowMenu(tellemexUserId, userName, avatarIndex, avatarId, "");
                }
                else//other user is requested to join, check and open
                {
                    // activeSelf acts as the busy flag: while the menu object is active, a request
                    // is on screen.
                    if (requestToJoinMenuController.gameObject.activeSelf)
                    {
                        if (requestToJoinMenuController.GetRequesterId() == tellemexUserId)
                        {
                            Debug.LogError($"[UserRoleDevice][OpenUIWhenUserInvited] The request of user has been displayed.");
                        }
                        else
                        {
                            Debug.Log($"[UserRoleDevice][OpenUIWhenUserInvited] Wait for accepting other user.");
                            // Update-or-append keeps at most one queued entry per sender; a repeat
                            // request refreshes name and avatar but keeps its place in the queue.
                            lock (listLock)
                            {
                                bool foundUserInList = false;
                                for (int i = 0; i < requestToJoinUserList.Count; i++)
                                {
                                    if (requestToJoinUserList[i].userId == tellemexUserId)
                                    {
                                        requestToJoinUserList[i].userName = userName;  
                                        requestToJoinUserList[i].avatarId = avatarId;
                                        requestToJoinUserList[i].avatarIndex = avatarIndex;
                                        foundUserInList = true;
                                        break;
                                    }
                                }

                                if (!foundUserInList)
                                {
                                    WaitForAcceptUser newRequest = new WaitForAcceptUser();
                                    newRequest.type = InvitationType.JoinFriendHome;
                                    newRequest.userId = tellemexUserId;
                                    newRequest.userName = userName;
                                    newRequest.avatarId = avatarId;
                                    newRequest.avatarIndex = avatarIndex;
                                    requestToJoinUserList.Add(newRequest);
                                    Debug.Log($"[UserRoleDevice][OpenUIWhenUserInvited] Add request to list.");
                                }
                            }
                        }
                    }
                    else
                    {
                        requestToJoinMenuController.ShowMenu(tellemexUserId, userName, avatarIndex, avatarId, friendsDisplayName);
                    }
                }
            }
            else if (type == InvitationType.InstantInvite)
            {
                if (inviteToJoinMenuPrefab == null)
                {
                    Debug.LogError($"[UserRoleDevice][OpenUIWhenUserInvited] Invite to join menu prefab is empty.");
                    return;
                }

                if (inviteToJoinMenuController == null)
                {
                    inviteToJoinMenuController = GenerateInviteToJoinMenuController();

                    inviteToJoinMenuController.acceptCallback = OnAcceptInviteToFriendHome;
                    inviteToJoinMenuController.denyCallback = OnDenyInviteToFriendHome;

                    // The first display passes 0 for multipleInvitation, while the reuse branch
                    // below passes the received value.
                    inviteToJoinMenuController.ShowMenu(tellemexUserId, userName, avatarIndex, avatarId, 0);
                    inviteToJoinMenuController.SetTargetRoomData(roomId, roomToken, roomPw);
                    inviteToJoinMenuController.SetTargetRoomCapacity(roomMaxCapacity, roomCurrentCapacity);
                    // The full check uses >=, so 8/8 or 9/8 raises FriendHomeFull, and the
                    // parser's 0/0 defaults also count as full. The menu is shown either way.
                    if (roomCurrentCapacity >= roomMaxCapacity)
                    {
                        EventBus.TriggerEvent(new AcceptInstantInviteFailedEvent(AcceptInstantInviteFailedEvent.Reason.FriendHomeFull, userName));
                    }
                }
                else
                {
                    if (inviteToJoinMenuController.gameObject.activeSelf)
                    {
                        if (inviteToJoinMenuController.GetRequesterId() == tellemexUserId)
                        {
                            Debug.LogError($"[UserRoleDevice][OpenUIWhenUserInvited] The invitation of user has been displayed.");
                            // A repeat invitation from the sender already on screen only refreshes
                            // the capacity, and raises FriendHomeFull again if the room is now
                            // full.
                            inviteToJoinMenuController.SetTargetRoomCapacity(roomMaxCapacity, roomCurrentCapacity);
                            if (roomCurrentCapacity >= roomMaxCapacity)
                            {
                                EventBus.TriggerEvent(new AcceptInstantInviteFailedEvent(AcceptInstantInviteFailedEvent.Reason.FriendHomeFull, userName));
                            }
                        }
                        else
                        {
                            Debug.Log($"[UserRoleDevice][OpenUIWhenUserInvited] Wait for accepting other user.");
                            lock (listLock)
                            {
                                bool foundUserInList = false;
                                for (int i = 0; i < requestToJoinUserList.Count; i++)
                                {
                                    if (requestToJoinUserList[i].userId == tellemexUserId)
                                    {
                                        requestToJoinUserList[i].userName = userName;
                                        requestToJoinUserList[i].avatarId = avatarId;
                                        requestToJoinUserList[i].avatarIndex = avatarIndex;
                                        // Queued invitations also refresh room id, token, password
                                        // and both capacities, so ProcessNextRequest later shows
                                        // the latest values.
                                        requestToJoinUserList[i].roomId = roomId;
                                        requestToJoinUserList[i].roomToken = roomToken;
                                        requestToJoinUserList[i].roomPw = roomPw;
                                        requestToJoinUserList[i].roomMaxCapacity = roomMaxCapacity;
                                        requestToJoinUserList[i].roomCurrentCapacity = roomCurrentCapacity;
                                        foundUserInList = true;
                                        break;
                                    }
                                }

                                if (!foundUserInList)
                                {
                                    WaitForAcceptUser newRequest = new WaitForAcceptUser();
                                    newRequest.userId = tellemexUserId;
                                    newRequest.type = InvitationType.InstantInvite;
                                    newRequest.userName = userName;
                                    newRequest.avatarId = avatarId;
                                    newRequest.avatarIndex = avatarIndex;
                                    newRequest.roomId = roomId;
                                    newRequest.roomToken = roomToken;
                                    newRequest.roomPw = roomPw;
                                    newRequest.roomMaxCapacity = roomMaxCapacity;
                                    newRequest.roomCurrentCapacity = roomCurrentCapacity;
                                    requestToJoinUserList.Add(newRequest);
                                    Debug.Log($"[UserRoleDevice][OpenUIWhenUserInvited] Add request to list.");
                                }
                            }
                        }
                    }
                    else
                    {
                        // On reuse, target room and capacity are set before ShowMenu, whereas the
                        // creation branch above sets them after ShowMenu.
                        inviteToJoinMenuController.SetTargetRoomData(roomId, roomToken, roomPw);
                        inviteToJoinMenuController.SetTargetRoomCapacity(roomMaxCapacity, roomCurrentCapacity);
                        inviteToJoinMenuController.ShowMenu(tellemexUserId, userName, avatarIndex, avatarId, multipleInvitation);
                        if (roomCurrentCapacity >= roomMaxCapacity)
                        {
                            EventBus.TriggerEvent(new AcceptInstantInviteFailedEvent(AcceptInstantInviteFailedEvent.Reason.FriendHomeFull, userName));
                        }
                    }
                }
            }
            else
            {
                Debug.LogError($"[UserRoleDevice][OpenUIWhenUserInvited] Invalid invite type {type}");                
            }
        }

        /// <summary>
        /// Cancel and failure share one path: update the UI through
        /// ChangeUIWhenUserInvitedCancelOrFail, then drop the id mapping. A missing mapping is only
        /// logged, which is the case for instant invitations, since they never add one.
        /// </summary>
        private void OnUserInvitedCancel(object sender, string tellemexUserId)
        {
            Debug.Log($"[UserRoleDevice][OnUserInvitedCancel] {tellemexUserId}");
            ChangeUIWhenUserInvitedCancelOrFail(tellemexUserId);
            if (tellemexIdToSessionUserIdDictionary.ContainsKey(tellemexUserId))
            {
                tellemexIdToSessionUserIdDictionary.Remove(tellemexUserId);
            }
            else
            {
                Debug.LogError($"[UserRoleDevice][OnUserInvitedCancel] User id of tellemex id {tellemexUserId} not found.");
            }
        }

        /// <summary>
        /// Same handling as OnUserInvitedCancel, for an invite that failed.
        /// </summary>
        private void OnUserInvitedFail(object sender, string tellemexUserId)
        {
            Debug.Log($"[UserRoleDevice][OnUserInvitedFail] {tellemexUserId}");
            ChangeUIWhenUserInvitedCancelOrFail(tellemexUserId);
            if (tellemexIdToSessionUserIdDictionary.ContainsKey(tellemexUserId))
            {
                tellemexIdToSessionUserIdDictionary.Remove(tellemexUserId);
            }
            else
            {
                Debug.LogError($"[UserRoleDevice][OnUserInvitedFail] User id of tellemex id {tellemexUserId} not found.");
            }
        }
        
        /// <summary>
        /// Handles owner-channel messages. Only StatusUpdate messages about InstantInvite rooms are
        /// used: the new capacity goes to the invite menu if its sender matches roomOwnerClientId,
        /// otherwise to the matching queued entry, and an update matching neither is dropped.
        /// </summary>
        private void OnReceivedChannelMessage(object sender, SyncRTMChannelBaseCtrl.ChannelMessageEventArgs args)
        {
            int messageId = GetChannelMessageId(args.JsonData, out JSONObject messageData);

            Debug.Log($"[UserRoleDevice][OnReceivedChannelMessage] Message id: {messageId}");

            if (messageId != (int)InvitationSyncChannelMessageId.StatusUpdate)
            {
                Debug.LogError($"[UserRoleDevice][OnReceivedChannelMessage] Unknown channel message.");
                return;
            }

            InvitationTargetRoomStatusData roomStatus = ParseParseRoomStatusData(messageData);
            if (roomStatus == null)
            {
                Debug.LogError($"[UserRoleDevice][OnReceivedChannelMessage] Room status is null.");
                return;
            }

            if (roomStatus.invitationType != (int)InvitationType.InstantInvite)
            {
                Debug.LogError($"[UserRoleDevice][OnReceivedChannelMessage] Not instant invite.");
                return;
            }

            bool handled = false;
            if (inviteToJoinMenuController != null)
            {
                if (inviteToJoinMenuController.GetRequesterId() == roomStatus.roomOwnerClientId)
                {
                    Debug.Log($"[UserRoleDevice][OnReceivedChannelMessage] Update capacity to current invitation. Current/max: {roomStatus.currentUserNumber}/{roomStatus.maxUserCapacity}");
                    inviteToJoinMenuController.SetTargetRoomCapacity(roomStatus.maxUserCapacity, roomStatus.currentUserNumber);
                    // Same >= rule as when the menu is opened: 4/4 or 5/4 raises FriendHomeFull
                    // with the sender's name.
                    if (roomStatus.currentUserNumber >= roomStatus.maxUserCapacity)
                    {
                        EventBus.TriggerEvent(new AcceptInstantInviteFailedEvent(AcceptInstantInviteFailedEvent.Reason.FriendHomeFull, inviteToJoinMenuController.GetRequesterName()));
                    }
                    handled = true;
                }
            }

            // The queue fallback only stores the new counts; the full check for that entry runs
            // when ProcessNextRequest shows it.
            if (!handled)
            {
                lock (listLock)
                {
                    for (int i = 0; i < requestToJoinUserList.Count; i++)
                    {
                        if (requestToJoinUserList[i].userId == roomStatus.roomOwnerClientId)
                        {
                            Debug.Log($"[UserRoleDevice][OnReceivedChannelMessage] Update capacity to queued invitation. Current/max: {roomStatus.currentUserNumber}/{roomStatus.maxUserCapacity}");
                            requestToJoinUserList[i].roomMaxCapacity = roomStatus.maxUserCapacity;
                            requestToJoinUserList[i].roomCurrentCapacity = roomStatus.currentUserNumber;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Three steps in order: raise SomeoneCancelToMyOfficeEvent for the sender, built from the
        /// queue entry if queued or else taken from an active menu showing that sender; remove any
        /// queue entry; then close an active menu showing that sender and advance the queue. The
        /// first step reads the queue entry, so it must run before removal.
        /// </summary>
        private void ChangeUIWhenUserInvitedCancelOrFail(string tellemexUserId)
        {
            bool foundUserInList = false;
            for (int i = 0; i < requestToJoinUserList.Count; i++)
            {
                if (requestToJoinUserList[i].userId == tellemexUserId)
                {
                    foundUserInList = true;
                    // Rebuilds a User from the queued name and avatar, converting the stored
                    // avatar id back to a string, so -1 becomes "-1".
                    UserAvatarInfo avatarInfo = new UserAvatarInfo();
                    avatarInfo.AvatarIndex = requestToJoinUserList[i].avatarIndex;
                    avatarInfo.AvatarId = requestToJoinUserList[i].avatarId.ToString();

                    EventBus.TriggerEvent(new SomeoneCancelToMyOfficeEvent(
                                              new User(new UserProfile(requestToJoinUserList[i].userId, requestToJoinUserList[i].userName), avatarInfo)));
                    break;
                }
            }

            if (!foundUserInList)
            {
                if (requestToJoinMenuController != null)
                {
                    if (requestToJoinMenuController.gameObject.activeInHierarchy)
                    {
                        User tempRequester = requestToJoinMenuController.GetRequesterUser();
                        if (tempRequester!= null && tempRequester.Profile.Id == tellemexUserId)
                        {
                            EventBus.TriggerEvent(new SomeoneCancelToMyOfficeEvent(tempRequester));
                        }
                    }
                }

                if (inviteToJoinMenuController != null)
                {
                    if (inviteToJoinMenuController.gameObject.activeInHierarchy)
                    {
                        User tempRequester = inviteToJoinMenuController.GetRequesterUser();
                        if (tempRequester != null && tempRequester.Profile.Id == tellemexUserId)
                        {
                            EventBus.TriggerEvent(new SomeoneCancelToMyOfficeEvent(tempRequester));
                        }
                    }
                }
            }
            
            // Only the first matching entry is removed, which covers the sender because the queue
            // keeps one entry per sender id.
            lock (listLock)
            {
                int foundIndex = -1;
                for (int i = 0; i < requestToJoinUserList.Count; i++)
                {
                    if (requestToJoinUserList[i].userId == tellemexUserId)
                    {
                        foundIndex = i;
                        break;
                    }
                }

                if (foundIndex != -1)
                {
                    Debug.Log($"[UserRoleDevice][ChangeUIWhenUserInvitedCancelOrFail] Remove request of {tellemexUserId} in list.");
                    requestToJoinUserList.RemoveAt(foundIndex); 
                }
            }

            //check is my invitation/request impacted
            bool isCurrentInvitationImpacted = false;
            // Only a visible menu showing the cancelled sender is closed; ProcessNextRequest then
            // fills the freed menu with the next queued sender.
            if (requestToJoinMenuController != null && requestToJoinMenuController.gameObject.activeInHierarchy && requestToJoinMenuController.GetRequesterId() == tellemexUserId)
            {
                requestToJoinMenuController.Close();
                isCurrentInvitationImpacted = true;
            }
            
            if (inviteToJoinMenuController != null && inviteToJoinMenuController.gameObject.activeInHierarchy && inviteToJoinMenuController.GetRequesterId() == tellemexUserId)
            {
                inviteToJoinMenuController.Close();
                isCurrentInvitationImpacted = true;
            }

            if (isCurrentInvitationImpacted)
            {
                Debug.Log("[UserRoleDevice][ChangeUIWhenUserInvitedCancelOrFail] Should process next request.");
                ProcessNextRequest();
            }
        }

        /// <summary>
        /// Only resume joins in a personal space matter here: the owner republishes CurUsers from
        /// GetRoomCurrentCapacity, and a guest re-checks the owner through GuestRoutineAfterResume.
        /// Non-resume joins are ignored.
        /// </summary>
        private void OnPlayerJoinedRoom(PlayerJoinedRoomEvent theEvent)
        {
            Debug.Log($"[UserRoleDevice][OnPlayerJoinedRoom] Is resume: {theEvent.isDeviceResume}");
            if (IsPersonalSpace())
            {
                if (theEvent.isDeviceResume == false)
                {
                    Debug.Log("[UserRoleDevice][OnPlayerJoinedRoom] Not resume, ignore the event.");
                    return;
                }
                Debug.Log("[UserRoleDevice][OnPlayerJoinedRoom] Current room is personal space.");

                if (IsOwnerOfPersonalSpace())
                {
                    if (AddressBookUtils.IsSupportFriendGraph)
                    {
                        Debug.Log($"[UserRoleDevice][OnPlayerJoinedRoom] Update self home capacity. {GetRoomCurrentCapacity()}/{GetRoomMaxCapacity()}");
                        SyncRTMUserManager.instance.SetOwnerAttribute(SyncRTMUserOwnerHandler.OwnerChannelAttributes.CurUsers, GetRoomCurrentCapacity().ToString());
                    }
                }
                else
                {
                    Debug.Log("[UserRoleDevice][OnPlayerJoinedRoom] I am guest, run GuestRoutineAfterResume.");
                    GuestRoutineAfterResume();
                }
            }
            else
            {
                Debug.Log("[UserRoleDevice][OnPlayerJoinedRoom] Current room is NOT personal space.");
            }
        }

        /// <summary>
        /// Same as OnPlayerJoinedRoom but without the isDeviceResume filter, so every rejoin in a
        /// personal space republishes capacity or runs the guest check.
        /// </summary>
        private void OnPlayerReJoinedRoom(PlayerReJoinedRoomEvent theEvent)
        {
            Debug.Log("[UserRoleDevice][OnPlayerReJoinedRoom]");

            if (IsPersonalSpace())
            {
                Debug.Log("[UserRoleDevice][OnPlayerReJoinedRoom] Current room is personal space.");
                if (IsOwnerOfPersonalSpace())
                {
                    if (AddressBookUtils.IsSupportFriendGraph)
                    {
                        Debug.Log($"[UserRoleDevice][OnPlayerReJoinedRoom] Update self home capacity. {GetRoomCurrentCapacity()}/{GetRoomMaxCapacity()}");
                        SyncRTMUserManager.instance.SetOwnerAttribute(SyncRTMUserOwnerHandler.OwnerChannelAttributes.CurUsers, GetRoomCurrentCapacity().ToString());
                    }
                }
                else
                {
                    Debug.Log("[UserRoleDevice][OnPlayerReJoinedRoom] I am guest, run GuestRoutineAfterResume.");
                    GuestRoutineAfterResume();
                }
            }
            else
            {
                Debug.Log("[UserRoleDevice][OnPlayerReJoinedRoom] Current room is NOT personal space.");
            }
        }

        /// <summary>
        /// Personal space only. The owner republishes capacity and, when the multiplayer manager
        /// reports a normal leave, shows a notification with the name. A guest starts a 15-minute
        /// wait with a dialog when the owner leaves, and gets the same notification when another
        /// guest leaves normally.
        /// </summary>
        private void OnOtherPlayerLeftRoom(OtherPlayerLeftRoomEvent theEvent)
        {
            Debug.Log($"[UserRoleDevice][OnOtherPlayerLeftRoom] User {theEvent.user.Profile.Id} left room. Is room owner {theEvent.user.IsRoomOwner}.");

            if (IsPersonalSpace())
            {
                if (IsOwnerOfPersonalSpace())
                {
                    if (AddressBookUtils.IsSupportFriendGraph)
                    {
                        Debug.Log($"[UserRoleDevice][OnOtherPlayerLeftRoom] Update self home capacity. {GetRoomCurrentCapacity()}/{GetRoomMaxCapacity()}");
                        SyncRTMUserManager.instance.SetOwnerAttribute(SyncRTMUserOwnerHandler.OwnerChannelAttributes.CurUsers, GetRoomCurrentCapacity().ToString());
                    }

                    // Departures that IsUserNormalLeftRoom does not report as normal get no
                    // notification here.
                    if (VRMeetingMultiplayerManager.instance.IsUserNormalLeftRoom(theEvent.user.Profile.Id))
                    {
                        Debug.Log("[UserRoleDevice][OnOtherPlayerLeftRoom] User left room normally.");
                        // The user's name is the only format argument of the localized template; a
                        // missing user or profile gives an empty name.
                        string stringLefting = LanguageManager.Instance.GetTextValue("STRING_PersonalOffice_Notification_User_Left");
                        string userName = "";
                        if (theEvent.user != null)
                        {
                            if (theEvent.user.Profile != null)
                            {
                                userName = theEvent.user.Profile.Name;
                            }
                        }
                        stringLefting = string.Format(stringLefting, userName);
                        EventBus.TriggerEvent(new CreateOmniCommonNotificationEvent(OmniCommonNotificationView.NotificationIcon.AvatarHeadIcon, stringLefting, true, null, theEvent.user));
                    }
                }
                else
                {
                    //for guest

                    if (theEvent.user.IsRoomOwner)
                    {
                        // CancelInvoke first so repeated owner-left events keep a single timer.
                        // The deadline is stored as now + 900 in GetCurTimeStamp units so a resume
                        // can re-arm the remainder, while Invoke takes the float 900 s.
                        Debug.Log($"[UserRoleDevice][OnOtherPlayerLeftRoom] Owner left. Wait {ownerLeftWaitTimeout} seconds for owner back.");
                        CancelInvoke("OwnerLeftTimeupHandler");
                        ownerLeftTimeUpTimestamp = TimeUtility.GetCurTimeStamp() + (long)ownerLeftWaitTimeout;
                        Invoke("OwnerLeftTimeupHandler", ownerLeftWaitTimeout);
                        VRMeetingDialogManager.instance.OpenDialog(ownerLefttDialogClosedId, VRMeetingDialogManager.DialogPriority.Info,
                            VRMeetingDialogManager.DialogType.ViverseConfirm, "STRING_PersonalOffice_Dialog_Title_Space_Owner_Left",
                            "STRING_PersonalOffice_Dialog_Message_Space_Owner_Left", "STRING_MessageMenu_Btn_OK", "", null, null, true, false, null);
                    }
                    else
                    {
                        if (VRMeetingMultiplayerManager.instance.IsUserNormalLeftRoom(theEvent.user.Profile.Id))
                        {
                            Debug.Log("[UserRoleDevice][OnOtherPlayerLeftRoom] User left room normally.");
                            string stringLefting = LanguageManager.Instance.GetTextValue("STRING_PersonalOffice_Notification_User_Left");
                            string userName = "";
                            if (theEvent.user != null)
                            {
                                if (theEvent.user.Profile != null)
                                {
                                    userName = theEvent.user.Profile.Name;
                                }
                            }
                            stringLefting = string.Format(stringLefting, userName);
                            EventBus.TriggerEvent(new CreateOmniCommonNotificationEvent(OmniCommonNotificationView.NotificationIcon.AvatarHeadIcon, stringLefting, true, null, theEvent.user));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The owner republishes capacity. For a guest, when the joining user is the room creator,
        /// the owner-left timer is cancelled, its deadline cleared, the dialog closed, and an
        /// is-back notice shown with the owner's name looked up among online users.
        /// </summary>
        private void OnOtherPlayerJoinedRoom(OtherPlayerJoinedRoomEvent theEvent)
        {
            Debug.Log($"[UserRoleDevice][OnOtherPlayerJoinedRoom] User {theEvent.userId} joined room.");
            if (IsPersonalSpace())
            {
                if (IsOwnerOfPersonalSpace())
                {
                    if (AddressBookUtils.IsSupportFriendGraph)
                    {
                        Debug.Log($"[UserRoleDevice][OnOtherPlayerJoinedRoom] Update self home capacity. {GetRoomCurrentCapacity()}/{GetRoomMaxCapacity()}");
                        SyncRTMUserManager.instance.SetOwnerAttribute(SyncRTMUserOwnerHandler.OwnerChannelAttributes.CurUsers, GetRoomCurrentCapacity().ToString());
                    }
                }
                else
                {
                    // Compares the event's user id with CurrentFileRoomData.creator, so both must
                    // use the same id form.
                    if (IsOwnerOfPersonalSpace(theEvent.userId))
                    {
                        Debug.Log("[UserRoleDevice][OnOtherPlayerJoinedRoom] Room owner is back");
                        CancelInvoke("OwnerLeftTimeupHandler");
                        ownerLeftTimeUpTimestamp = 0;
                        VRMeetingDialogManager.instance.CloseDialog(ownerLefttDialogClosedId);

                        string stringIsBack = LanguageManager.Instance.GetTextValue("STRING_PersonalOffice_Notification_Space_Owner_Is_Back");
                        string userName = "";
                        User ownerUser = VRMeetingDataManager.instance.UsersData.GetOnlineUser(theEvent.userId);
                        if (ownerUser != null)
                        {
                            if (ownerUser.Profile != null)
                            {
                                userName = ownerUser.Profile.Name;
                            }
                        }
                        stringIsBack = string.Format(stringIsBack, userName);
                        EventBus.TriggerEvent(new CreateOmniCommonNotificationEvent(OmniCommonNotificationView.NotificationIcon.AvatarHeadIcon, stringIsBack, true, null, ownerUser));
                    }
                }
            }
        }

        /// <summary>
        /// Accept callback of the request menu: sends my account id, preferred name and my personal
        /// office room id, token and part code to the requester as AcceptResponse JSON, marks the
        /// requester's session id as accepted, then shows the next queued request.
        /// </summary>
        private void OnAcceptUserToJoin(string tellemexUserId)
        {
            Debug.Log($"[UserRoleDevice][OnAcceptUserToJoin] tellemexUserId {tellemexUserId}");
            JoinFriendHomeAcceptData responseData = new JoinFriendHomeAcceptData();
            responseData.responderBRARIBEXAccountId = SocialManager.instance.GetLoggedAccountId();
            responseData.responderCommunityPreferredName = VRMeetingAddressBookDataManager.instance.Me.PreferredUsername;
            // Without PersonalOfficeInfo the response is still sent, with the room fields left
            // unset.
            if (ManagerComponent<VRMeetingJoinRoomManager>.Instance.PersonalOfficeInfo != null)
            {
                responseData.roomId = ManagerComponent<VRMeetingJoinRoomManager>.Instance.PersonalOfficeInfo.roomId;
                responseData.roomToken = ManagerComponent<VRMeetingJoinRoomManager>.Instance.PersonalOfficeInfo.token;
                responseData.roomCode = ManagerComponent<VRMeetingJoinRoomManager>.Instance.PersonalOfficeInfo.partCode;
            }
            else
            {
                Debug.LogError($"[UserRoleDevice][OnAcceptUserToJoin] Can not find my personal office data.");
            }

            AcceptResponse response = new AcceptResponse();
            response.invitationType = (int)InvitationType.JoinFriendHome;
            response.responseData = responseData;
            // Newtonsoft serializes the AcceptResponse, including its nested responseData, into
            // the JSON string the RTM manager sends.
            SyncRTMUserManager.instance.AcceptInvite(tellemexUserId, JsonConvert.SerializeObject(response));
            if (tellemexIdToSessionUserIdDictionary.ContainsKey(tellemexUserId))
            {
                // Uses the session id stored in OnUserInvited; without a mapping the requester is
                // not added to the accepted list.
                VRMeetingMultiplayerManager.instance.AddAcceptedUser(tellemexIdToSessionUserIdDictionary[tellemexUserId]);
            }
            else
            {
                Debug.LogError($"[UserRoleDevice][OnAcceptUserToJoin] User id of tellemex id {tellemexUserId} not found.");
            }

            EventBus.TriggerEvent(new FriendRequestToJoinAndAcceptEvent());
            ProcessNextRequest();
        }

        /// <summary>
        /// Deny callback: replies with denyReason, Refused by default, when the RTM manager exists,
        /// raises the reject event and moves on to the next queued item, which may be of either
        /// type.
        /// </summary>
        private void OnDenyUserToJoin(string tellemexUserId, DenyResponse denyReason = DenyResponse.Refused)
        {
            Debug.Log($"[UserRoleDevice][OnDenyUserToJoin] tellemexUserId {tellemexUserId}, denyReason {denyReason}");

            if (SyncRTMUserManager.instance != null)
            {
                SyncRTMUserManager.instance.DenyInvite(tellemexUserId, denyReason);
            }

            EventBus.TriggerEvent(new FriendRequestToJoinAndRejectEvent());
            ProcessNextRequest();
        }

        private void OnAcceptInviteToFriendHome(string tellemexUserId, string roomId, string roomToken, string roomPw, string ownerName, int maxCapacity, int currentCapacity)
        {
            Debug.Log($"[UserRoleDevice][OnAcceptInviteToFriendHome] tellemexUserId {SyncStringUtils.GetHideString(tellemexUserId, 3)}, current/max capacity: {currentCapacity}/{maxCapacity}"); //Don't log enter room id

            InstantInvitationAcceptData responseData = new InstantInvitationAcceptData();
            responseData.responderBRARIBEXAccountId = SocialManager.instance.GetLoggedAccountId();
            responseData.responderCommunityPreferredName = VRMeetingAddressBookDataManager.instance.Me.PreferredUsername;

            AcceptResponse response = new AcceptResponse();
            response.invitationType = 2;
            response.responseData = responseData;
            SyncRTMUserManager.instance.AcceptInvite(tellemexUserId, JsonConvert.SerializeObject(response));

            lock (listLock)
            {
                foreach (WaitForAcceptUser request in requestToJoinUserList)
                {
                    SyncRTMUserManager.instance.DenyInvite(request.userId, DenyResponse.Refused);
                }

                requestToJoinUserList.Clear();                
            }
            
            // Example: 3/4 goes on to GoToFriendHome, while 4/4 stays in the current room.
            if (currentCapacity >= maxCapacity)
            {
                Debug.Log($"[UserRoleDevice][OnAcceptInviteToFriendHome] Do not join friend's home due to friend's home is full.");
            }
            else
            {
                GoToFriendHome(roomId, roomToken, roomPw);
            }
        }

        private void OnDenyInviteToFriendHome(string tellemexUserId, DenyResponse denyReason = DenyResponse.Refused)
        {
            Debug.Log($"[UserRoleDevice][OnDenyInviteToFriendHome] tellemexUserId {tellemexUserId}, denyReason {denyReason}");

            if (SyncRTMUserManager.instance != null)
            {
                SyncRTMUserManager.instance.DenyInvite(tellemexUserId, denyReason);
            }

            EventBus.TriggerEvent(new FriendRequestToJoinAndRejectEvent());
            ProcessNextRequest();
        }

        /// <summary>
        /// Stores the target room in the room-to-room manager, marks the move as room-to-room and
        /// fetches the room's FileRoomData. The continuation copies it to NextFileRoomData and
        /// calls TransitToOtherRoom; on a lookup error the continuation never runs and the stored
        /// room values are blanked.
        /// </summary>
        private void GoToFriendHome(string roomId, string roomToken, string roomPw)
        {
            Debug.Log("[UserRoleDevice][GoToFriendHome] Go to " + roomId);
            ManagerComponent<VRMeetingRoomToRoomManager>.Instance.RoomId = roomId;
            ManagerComponent<VRMeetingRoomToRoomManager>.Instance.Token = roomToken;
            ManagerComponent<VRMeetingRoomToRoomManager>.Instance.Password = roomPw;

            VRMeetingAppFlowSupportingData.IsDirectlyPersonalOffice = true;
            ManagerComponent<VRMeetingRoomToRoomManager>.Instance.IsRoomToRoom = true;
            GetFileRoomDataByRoomIdFromServer(roomId,
                                              roomPw,
                                              () =>
                                              {
                                                  //then go to other room
                                                  ManagerComponent<VRMeetingRoomToRoomManager>.Instance.NextFileRoomData = nextRoomData;
                                                  // IsDirectlyPersonalOffice is turned off only for a
                                                  // personal-office room created by someone else whose
                                                  // customScene differs from the personal office
                                                  // scene; any other target keeps the true set above.
                                                  if (nextRoomData.isPersonalOffice && 
                                                      !SocialManager.instance.IsSignInAccount(nextRoomData.creator) &&
                                                      nextRoomData.customScene != ManagerComponent<VRMeetingJoinRoomManager>.Instance.PersonalOfficeCustomScene)
                                                  {
                                                      Debug.Log($"[UserRoleDevice][GoToFriendHome] It's not personal office, should be other user's AR room");
                                                      VRMeetingAppFlowSupportingData.IsDirectlyPersonalOffice = false;
                                                  }
                                                  TransitToOtherRoom(LeaveRoomCauseEvent.LeaveRoomCause.BeInvited);
                                              });
        }

        /// <summary>
        /// Stores inCb in the single callback slot and starts a JoinFileRoomRequest with the room
        /// id and password; success calls OnGetFileRoomDataByRoomIdFromServerComplete and failure
        /// calls OnGetFileRoomDataFromServerError.
        /// </summary>
        private void GetFileRoomDataByRoomIdFromServer(string roomId, string roomPw, CallbackDefs.VoidDelegate inCb)
        {
            Debug.Log("[UserRoleDevice][GetFileRoomDataByRoomIdFromServer][Enter]");
            getFileRoomDataByRoomIdFromServerCb = inCb;
            EnterContentRoomData enterContentRoomData = new EnterContentRoomData();
            enterContentRoomData.roomId = roomId;
            enterContentRoomData.password = roomPw;
            VrMeetingWebServiceHelper wshelper = new VrMeetingWebServiceHelper();
            wshelper.JoinFileRoomRequest(enterContentRoomData,
                                         OnGetFileRoomDataByRoomIdFromServerComplete,
                                         OnGetFileRoomDataFromServerError);
            Debug.Log("[UserRoleDevice][GetFileRoomDataByRoomIdFromServer][Leave]");
        }

        /// <summary>
        /// Stores the result in nextRoomData even when it is null, then runs and clears the pending
        /// continuation, so a later completion cannot run the same continuation twice.
        /// </summary>
        private void OnGetFileRoomDataByRoomIdFromServerComplete(FileRoomData inData)
        {
            Debug.Log("[UserRoleDevice][OnGetFileRoomDataByRoomIdFromServerComplete][Enter]");
            nextRoomData = inData;
            if (nextRoomData != null)
            {
                Debug.Log("[UserRoleDevice][OnGetFileRoomDataByRoomIdFromServerComplete] nextRoomData, room id : " + nextRoomData.roomId);
            }
            if (getFileRoomDataByRoomIdFromServerCb != null)
            {
                getFileRoomDataByRoomIdFromServerCb();
                getFileRoomDataByRoomIdFromServerCb = null;
            }
            Debug.Log("[UserRoleDevice][OnGetFileRoomDataByRoomIdFromServerComplete][Leave]");
        }

        /// <summary>
        /// Blanks the target room id, token and password; the pending continuation is not called on
        /// this path.
        /// </summary>
        private void OnGetFileRoomDataFromServerError(string inErr)
        {
            Debug.LogError("[UserRoleDevice][OnGetFileRoomDataFromServerError] inErr : " + inErr);
            ManagerComponent<VRMeetingRoomToRoomManager>.Instance.RoomId = "";
            ManagerComponent<VRMeetingRoomToRoomManager>.Instance.Token = "";
            ManagerComponent<VRMeetingRoomToRoomManager>.Instance.Password = "";
        }

        public void TransitToOtherRoom(LeaveRoomCauseEvent.LeaveRoomCause leaveRoomCause)
        {
            Debug.Log("[UserRoleDevice][TransitToOtherRoom]");
            if (nextRoomData != null &&
                nextRoomData.isPersonalOffice &&
                !SocialManager.instance.IsSignInAccount(nextRoomData.creator)) //Go to other user's home, force reload scene
            {
                Debug.Log("[UserRoleDevice][TransitToOtherRoom] Join other user's personal office");
                if (IsInSelfPersonalSpaceHome())
                {
                    EventBus.TriggerEvent(new LeaveSelfHomeToFriendHomeEvent());
                }

                EventBus.TriggerEvent(new LeaveRoomCauseEvent(leaveRoomCause));
                EventBus.TriggerEvent(new StateToChangeEvent(VRMeetingStateEnum.RoomDisconnectionState));
            }
        }

        /// <summary>
        /// Checks the room's custom scene against the personal office scene together with a
        /// signed-in creator, unlike IsOwnerOfPersonalSpace, which checks the isPersonalOffice
        /// flag.
        /// </summary>
        private bool IsInSelfPersonalSpaceHome()
        {
            Debug.Log("[UserRoleDevice][IsInSelfPersonalSpaceHome]");
            if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null)
            {
                Debug.Log("[UserRoleDevice][IsInSelfPersonalSpaceHome] customScene: " + VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.customScene);
                if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.customScene ==
                    ManagerComponent<VRMeetingJoinRoomManager>.Instance.PersonalOfficeCustomScene &&
                    SocialManager.instance.IsSignInAccount(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator))
                {
                    Debug.Log("[UserRoleDevice][IsInSelfPersonalSpaceHome] Return true.");
                    return true;
                }
            }

            Debug.Log("[UserRoleDevice][IsInSelfPersonalSpaceHome] Return false.");
            return false;
        }

        /// <summary>
        /// Pops the queue head under the lock and shows it after releasing the lock. The matching
        /// controller is not null-checked because OpenUIWhenUserInvited only queues an entry of a
        /// type while that type's controller exists and is active.
        /// </summary>
        private void ProcessNextRequest()
        {
            WaitForAcceptUser nextRequest = null;
            lock (listLock)
            {
                if (requestToJoinUserList.Count > 0)
                {
                    nextRequest = requestToJoinUserList[0];
                    requestToJoinUserList.RemoveAt(0);
                }
            }

            if (nextRequest != null)
            {
                Debug.Log($"[UserRoleDevice][ProcessNextRequest] userId {nextRequest.userId}, type {nextRequest.type}");
                if (nextRequest.type == InvitationType.JoinFriendHome)
                {
                    // Queued join requests are shown with an empty friends display name, since
                    // queue entries do not store it.
                    requestToJoinMenuController.ShowMenu(nextRequest.userId, nextRequest.userName, nextRequest.avatarIndex, nextRequest.avatarId, "");
                }
                else if (nextRequest.type == InvitationType.InstantInvite)
                {
                    inviteToJoinMenuController.SetTargetRoomData(nextRequest.roomId, nextRequest.roomToken, nextRequest.roomPw);
                    inviteToJoinMenuController.SetTargetRoomCapacity(nextRequest.roomMaxCapacity, nextRequest.roomCurrentCapacity);
                    inviteToJoinMenuController.ShowMenu(nextRequest.userId, nextRequest.userName, nextRequest.avatarIndex, nextRequest.avatarId, 0);
                    // Capacity is checked as stored in the entry, which OnReceivedChannelMessage
                    // may have updated while it was queued.
                    if (nextRequest.roomCurrentCapacity >= nextRequest.roomMaxCapacity)
                    {
                        EventBus.TriggerEvent(new AcceptInstantInviteFailedEvent(AcceptInstantInviteFailedEvent.Reason.FriendHomeFull, inviteToJoinMenuController.GetRequesterName()));
                    }
                }
            }
        }

        /// <summary>
        /// Shows the space-not-available notice; the leave only happens in its callback. With a
        /// fast-pass ticket the whole application stops; otherwise the room is left with BeKicked.
        /// </summary>
        private void OnPlayerBeForcedLeaveRoom(PlayerBeForcedLeaveRoomEvent theEvent)
        {
            Debug.Log($"[UserRoleDevice][OnPlayerBeForcedLeaveRoom] Reason {theEvent.reason}");
            string str = LanguageManager.Instance.GetTextValue("STRING_PersonalOffice_Notification_Space_Not_Available");
            EventBus.TriggerEvent(new CreateOmniCommonNotificationEvent(OmniCommonNotificationView.NotificationIcon.Information, str, true, ()=>
            {
                Debug.Log("[UserRoleDevice][LeaveRoomIfOwnerNotInRoom] Owner not in room.");
                if (ExtendArgumentUtils.BHasFastPassTicket)
                {
                    //force quit for viverse fast pass
                    VRMeetingErrorHandlingManager.instance.StopApplication();
                }
                else
                {
                    LeaveRoomWithReason(LeaveRoomCauseEvent.LeaveRoomCause.BeKicked, ForceLeaveRoomReason.BeKicked);
                }
            }));
        }

        /// <summary>
        /// Receives the viewer-mode menu sent in answer to
        /// ViewerModeRetrieveOfficeRequestJoinMenuEvent; GenerateRequestToJoinMenuController reads
        /// and clears it.
        /// </summary>
        private void OnViewerModeReturnOfficeRequestJoinMenuEvent(ViewerModeReturnOfficeRequestJoinMenuEvent theEvent)
        {
            tempRequestMenuController = theEvent.menuController;
        }

        /// <summary>
        /// Receives the viewer-mode invite menu; GenerateInviteToJoinMenuController reads and
        /// clears it.
        /// </summary>
        private void OnViewerModeReturnOfficeInviteJoinMenuEvent(ViewerModeReturnOfficeInviteJoinMenuEvent theEvent)
        {
            tempInviteMenuController = theEvent.menuController;
        }

        /// <summary>
        /// Publishes the owner status to the RTM owner channel as its integer value in string form.
        /// </summary>
        private void OnPersonalOfficeOwnerStatusChanged(PersonalOfficeOwnerStatusChangedEvent theEvent)
        {
            if (AddressBookUtils.IsSupportFriendGraph)
            {
                Debug.Log($"[UserRoleDevice][OnPersonalOfficeOwnerStatusChanged] User status changed to {theEvent.ownerStatus}.");
                SyncRTMUserManager.instance.SetOwnerAttribute(SyncRTMUserOwnerHandler.OwnerChannelAttributes.OwnerStatus, ((int)theEvent.ownerStatus).ToString());
            }
        }

        /// <summary>
        /// An owner is offered to remove the unfriended account if it is online in my space;
        /// confirming sends a force-leave with BeKicked from my id. A guest is offered to leave
        /// with GuestUnfriendOwner if the unfriended account created this room. Only confirming
        /// acts; cancel just logs or does nothing.
        /// </summary>
        private void OnFriendGraphUnfriendUser(FriendGraphUnfriendUser theEvent)
        {
            if (!AddressBookUtils.IsSupportFriendGraph)
            {
                Debug.LogError($"[UserRoleDevice][OnFriendGraphUnfriendUser] Not support friend graph.");
                return;
            }
            
            Debug.Log($"[UserRoleDevice][OnFriendGraphUnfriendUser] Unfriend {theEvent.userAccount}.");
            
            if (IsPersonalSpace())
            {
                if (IsOwnerOfPersonalSpace())
                {
                    User[] users = VRMeetingDataManager.instance.UsersData.AllOnlineUsers;
                    // Stops at the first online user whose id matches; that user's name is
                    // supplied in both dialog argument arrays.
                    foreach (User user in users)
                    {
                        if (user.Profile.Id == theEvent.userAccount)
                        {
                            VRMeetingDialogManager.instance.OpenDialog("OwnerUnfriendGuestAndKickDialog", VRMeetingDialogManager.DialogPriority.Info, VRMeetingDialogManager.DialogType.ViverseConfirmCancel, "STRING_PersonalOffice_Dialog_Title_Remove_User_From_Space", "STRING_PersonalOffice_Dialog_Message_Remove_User_From_Space",
                                                                       "STRING_MessageMenu_Btn_Remove", "STRING_MessageMenu_Btn_Cancel", () =>
                                                                       {
                                                                           Debug.Log($"[UserRoleDevice][OnFriendGraphUnfriendUser] User click remove, try to kick user : {user.Profile.Name}");
                                                                           VRMeetingMultiplayerManager.instance.SendForceOtherUserLeaveRoomMessage(VRMeetingDataManager.instance.UsersData.Me.Profile.Id, theEvent.userAccount, ForceLeaveRoomReason.BeKicked);
                                                                       }, () =>
                                                                       {
                                                                           Debug.Log($"[UserRoleDevice][OnFriendGraphUnfriendUser] User click cancel");
                                                                       }, true, true, new[] { user.Profile.Name }, VRMeetingDialogManager.DialogIconType.None, new[] { user.Profile.Name });
                            break;
                        }
                    }
                }
                else
                {
                    // The unfriended account is compared with CurrentFileRoomData.creator, which
                    // identifies this room's owner.
                    if (theEvent.userAccount == VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator)
                    {
                        Debug.Log($"[UserRoleDevice][OnFriendGraphUnfriendUser] Unfriend room owner");
                        VRMeetingDialogManager.instance.OpenDialog("GuestUnfriendOwnerAndLeaveDialog", VRMeetingDialogManager.DialogPriority.Info, VRMeetingDialogManager.DialogType.ViverseConfirmCancel, "STRING_PersonalOffice_Dialog_Title_Leave_Space", "STRING_PersonalOffice_Dialog_Message_Leave_Space",
                                                                   "STRING_Viverse_MessageMenu_Btn_Leave", "STRING_MessageMenu_Btn_Cancel", () =>
                                                                   {
                                                                       Debug.Log($"[UserRoleDevice][OnFriendGraphUnfriendUser] User click leave");
                                                                       LeaveRoomWithReason(LeaveRoomCauseEvent.LeaveRoomCause.GuestUnfriendOwner, ForceLeaveRoomReason.GuestUnfriendOwner);
                                                                   }, null, true, false);
                    }
                }
            }
        }

        /// <summary>
        /// Guest-side owner-left deadline in GetCurTimeStamp units; 0 means no wait is running. It
        /// is set when the owner leaves or is missing after a resume, and cleared when the owner
        /// returns, on time-up and in OnDisable.
        /// </summary>
        private long ownerLeftTimeUpTimestamp = 0;
        /// <summary>
        /// 15 × 60 = 900 seconds, used both as the Invoke delay and, cast to long, as the deadline
        /// offset.
        /// </summary>
        private const float ownerLeftWaitTimeout = 15f * 60f;

        /// <summary>
        /// Called by name through Invoke, so its name must match the Invoke and CancelInvoke
        /// strings. Closes the dialog and clears the deadline before the final check, which leaves
        /// only if no online user is the room owner.
        /// </summary>
        private void OwnerLeftTimeupHandler()
        {
            Debug.Log("[UserRoleDevice][OwnerLeftTimeupHandler]");
            VRMeetingDialogManager.instance.CloseDialog(ownerLefttDialogClosedId);
            ownerLeftTimeUpTimestamp = 0;
            LeaveRoomIfOwnerNotInRoom();
        }

        private IEnumerator UserLeftTimeoutHandler()
        {
            Debug.Log("[UserRoleDevice][UserLeftTimeoutHandler] Start coroutine.");
            while (true)
            {
                yield return new WaitForSeconds(0.1f);
                // Example: an entry expecting timeout at 30.0 s is removed on the first poll after
                // realtimeSinceStartup passes 30.0, so about 0.1 s late at most plus frame time.
                foreach (var kvp in disconnectedUserDictionary.Where((f) => { return Time.realtimeSinceStartup > f.Value.expectedTimeoutTime; }).ToArray())
                {
                    Debug.Log($"[UserRoleDevice][UserLeftTimeoutHandler] User {kvp.Key} left timeout.");
                    disconnectedUserDictionary.Remove(kvp.Key);
                    if (kvp.Value.user.IsRoomOwner)
                    {
                        Debug.Log("[UserRoleDevice][UserLeftTimeoutHandler] Owner left timeout.");
                        // Same flag, cause, reason and state order as LeaveRoomWithReason.
                        VRMeetingAppFlowSupportingData.IsDirectlyPersonalOffice = true;
                        ManagerComponent<VRMeetingRoomToRoomManager>.Instance.IsRoomToRoom = false;
                        EventBus.TriggerEvent(new LeaveRoomCauseEvent(LeaveRoomCauseEvent.LeaveRoomCause.OwnerDisconnect));
                        VRMeetingMultiplayerManager.instance.LastForceLeaveRoomReason = ForceLeaveRoomReason.OwnerDisconnectTimeout;
                        EventBus.TriggerEvent(new StateToChangeEvent(VRMeetingStateEnum.RoomDisconnectionState));
                    }
                    else
                    {
                        Debug.Log("[UserRoleDevice][UserLeftTimeoutHandler] Guest left timeout.");
                        if (VRMeetingMultiplayerManager.instance.CurrentRoomUserRole == RoomUserRole.Owner)
                        {
                            Debug.Log("[UserRoleDevice][UserLeftTimeoutHandler] Remove user from accepted list.");
                            VRMeetingMultiplayerManager.instance.RemoveAcceptedUser(kvp.Key);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Guest resume check. With a pending deadline: once past it, check for the owner now;
        /// before it, re-arm Invoke for the remainder, so a deadline of now+900 resumed 300 later
        /// waits 600. With no deadline: if no online user is the owner, start a fresh 900 s wait
        /// and show the owner-left dialog.
        /// </summary>
        private void GuestRoutineAfterResume()
        {
            Debug.Log("[UserRoleDevice][GuestRoutineAfterResume]");
            if (ownerLeftTimeUpTimestamp > 0)
            {
                if (TimeUtility.GetCurTimeStamp() >= ownerLeftTimeUpTimestamp)
                {
                    Debug.Log("[UserRoleDevice][GuestRoutineAfterResume] Owner left time up.");
                    LeaveRoomIfOwnerNotInRoom();
                }
                else
                {
                    long waitTime = ownerLeftTimeUpTimestamp - TimeUtility.GetCurTimeStamp();
                    Debug.Log($"[UserRoleDevice][GuestRoutineAfterResume] Wait {waitTime} seconds for owner back.");
                    // The long remainder is converted to the float seconds that Invoke takes.
                    Invoke("OwnerLeftTimeupHandler", waitTime);    
                }
            }
            else
            {
                bool foundOwner = false;
                foreach (var user in VRMeetingDataManager.instance.UsersData.AllOnlineUsers)
                {
                    if (user.IsRoomOwner)
                    {
                        Debug.Log("[UserRoleDevice][GuestRoutineAfterResume] Owner is in room.");
                        foundOwner = true;
                        break;
                    }
                }

                if (!foundOwner)
                {
                    Debug.Log($"[UserRoleDevice][GuestRoutineAfterResume] Guest resumed but not found owner. Wait {ownerLeftWaitTimeout} seconds for owner back.");
                    CancelInvoke("OwnerLeftTimeupHandler");
                    ownerLeftTimeUpTimestamp = TimeUtility.GetCurTimeStamp() + (long)ownerLeftWaitTimeout;
                    Invoke("OwnerLeftTimeupHandler", ownerLeftWaitTimeout);
                    VRMeetingDialogManager.instance.OpenDialog(ownerLefttDialogClosedId, VRMeetingDialogManager.DialogPriority.Info,
                                                               VRMeetingDialogManager.DialogType.ViverseConfirm, "STRING_PersonalOffice_Dialog_Title_Space_Owner_Left",
                                                               "STRING_PersonalOffice_Dialog_Message_Space_Owner_Left", "STRING_MessageMenu_Btn_OK",
                                                               "", null, null, true, false);
                }
            }
        }

        /// <summary>
        /// Owner resume: rebuilds the accepted list as the union of online user ids and pending
        /// disconnect ids, without duplicates; online A, B and disconnected B, C give A, B, C. The
        /// list is cleared first and only refilled when non-empty.
        /// </summary>
        private void OwnerRoutineAfterResume()
        {
            Debug.Log("[UserRoleDevice][OwnerRoutineAfterResume]");
            
            List<string> currentUserIdList = new List<string>();
            foreach (var user in VRMeetingDataManager.instance.UsersData.AllOnlineUsers)
            {
                currentUserIdList.Add(user.Profile.Id);
            }
            foreach (var kvp in disconnectedUserDictionary)
            {
                if (!currentUserIdList.Contains(kvp.Key))
                {
                    currentUserIdList.Add(kvp.Key);
                }
            }

            Debug.Log($"[UserRoleDevice][OwnerRoutineAfterResume] Updated accepted users number {currentUserIdList.Count}");
            VRMeetingMultiplayerManager.instance.RemoveAllAcceptedUsers();
            if (currentUserIdList.Count > 0)
            {
                VRMeetingMultiplayerManager.instance.AddAcceptedUsers(currentUserIdList);
            }
        }

        /// <summary>
        /// Leaves only if UsersData exists and no online user is the room owner; the leave itself
        /// runs from the notification callback with OwnerLeft and RoomOwnerLeft.
        /// </summary>
        private void LeaveRoomIfOwnerNotInRoom()
        {
            if (VRMeetingDataManager.instance.UsersData == null)
            {
                Debug.LogError("[UserRoleDevice][LeaveRoomIfOwnerNotInRoom] UsersData is null.");
                return;
            }

            Debug.Log($"[UserRoleDevice][LeaveRoomIfOwnerNotInRoom] Check if owner in room. User number: {VRMeetingDataManager.instance.UsersData.GetOnlineUsersCount()}");
            foreach (var user in VRMeetingDataManager.instance.UsersData.AllOnlineUsers)
            {
                if (user.IsRoomOwner)
                {
                    Debug.Log("[UserRoleDevice][LeaveRoomIfOwnerNotInRoom] Owner is in room.");
                    return;
                }
            }

            string str = LanguageManager.Instance.GetTextValue("STRING_PersonalOffice_Notification_Space_Not_Available");
            EventBus.TriggerEvent(new CreateOmniCommonNotificationEvent(OmniCommonNotificationView.NotificationIcon.Information, str, true, ()=>
            {
                Debug.Log("[UserRoleDevice][LeaveRoomIfOwnerNotInRoom] Owner not in room.");
                LeaveRoomWithReason(LeaveRoomCauseEvent.LeaveRoomCause.OwnerLeft, ForceLeaveRoomReason.RoomOwnerLeft);
            }));
        }

        /// <summary>
        /// Shared leave sequence: force IsDirectlyPersonalOffice on and room-to-room off, announce
        /// the cause, record the force-leave reason on the multiplayer manager, then request
        /// RoomDisconnectionState last, after cause and reason are set.
        /// </summary>
        private void LeaveRoomWithReason(LeaveRoomCauseEvent.LeaveRoomCause leaveRoomCause, ForceLeaveRoomReason forceLeaveRoomReason)
        {
            Debug.Log($"[UserRoleDevice][LeaveRoomWithReason] LeaveRoomCause: {leaveRoomCause}, LastForceLeaveRoomReason: {forceLeaveRoomReason}");
            VRMeetingAppFlowSupportingData.IsDirectlyPersonalOffice = true;
            ManagerComponent<VRMeetingRoomToRoomManager>.Instance.IsRoomToRoom = false;
            EventBus.TriggerEvent(new LeaveRoomCauseEvent(leaveRoomCause));
            VRMeetingMultiplayerManager.instance.LastForceLeaveRoomReason = forceLeaveRoomReason;
            EventBus.TriggerEvent(new StateToChangeEvent(VRMeetingStateEnum.RoomDisconnectionState));
        }

        /// <summary>
        /// Suspend-timeout leave that leaves IsDirectlyPersonalOffice and IsRoomToRoom untouched,
        /// unlike the guest branch of UserRoleOnApplicationPause.
        /// </summary>
        private void OnOwnerSuspendTimeoutDialogConfirmed()
        {
            Debug.Log("[UserRoleDevice][OnOwnerSuspendTimeoutDialogConfirmed] Leave room due to long pause time.");
            EventBus.TriggerEvent(new LeaveRoomCauseEvent(LeaveRoomCauseEvent.LeaveRoomCause.SuspendTimeOut));
            VRMeetingMultiplayerManager.instance.LastForceLeaveRoomReason = ForceLeaveRoomReason.SuspendTimeout;
            EventBus.TriggerEvent(new StateToChangeEvent(VRMeetingStateEnum.RoomDisconnectionState));
        }
        
        #region ===================================================================================== Friend graph / personal office - Invitation ==========
        
        /// <summary>
        /// Parses the raw invite JSON, returning its invitationType and handing back its
        /// requestData object through requestContent, which starts as an empty object and is
        /// replaced by that field.
        /// </summary>
        private int GetInvitationType(string requesetJsonString, out JSONObject requestContent)
        {
            int result = 0;
            requestContent = new JSONObject();

            JSONObject jsonData = new JSONObject(requesetJsonString);
            if (jsonData != null)
            {
                jsonData.GetField(out result, "invitationType");
                requestContent = jsonData.GetField("requestData");
            }

            return result;
        }

        /// <summary>
        /// Copies every expected field, with missing strings defaulting to empty; returns null only
        /// for a null input, which the caller logs.
        /// </summary>
        private JoinFriendHomeRequestData ParseJoinFriendHomeRequestData(JSONObject requestDataObject)
        {
            if (requestDataObject != null)
            {
                JoinFriendHomeRequestData result = new JoinFriendHomeRequestData();
                requestDataObject.GetField(out result.initiatorRtmClientId, "initiatorRtmClientId", "");
                requestDataObject.GetField(out result.initiatorDisplayName, "initiatorDisplayName", "");
                requestDataObject.GetField(out result.initiatorBRARIBEXAccountId, "initiatorBRARIBEXAccountId", "");
                requestDataObject.GetField(out result.responderBRARIBEXAccountId, "responderBRARIBEXAccountId", "");
                requestDataObject.GetField(out result.initiatorPublicId, "initiatorPublicId", "");
                requestDataObject.GetField(out result.initiatorAvatarIndex, "initiatorAvatarIndex", "");
                requestDataObject.GetField(out result.initiatorAvatarId, "initiatorAvatarId", "");
                requestDataObject.GetField(out result.initiatorCommunityPreferredName, "initiatorCommunityPreferredName", "");
                requestDataObject.GetField(out result.responderCommunityPreferredName, "responderCommunityPreferredName", "");
                requestDataObject.GetField(out result.initiatorHeadIconUrl, "initiatorHeadIconUrl", "");
                requestDataObject.GetField(out result.initiatorfriendsDisplayName, "initiatorfriendsDisplayName", "");
                return result;
            }
            else
            {
                Debug.LogError($"[UserRoleDevice][ParseJoinFriendHomeRequestData] Failed to parse json.");
                return null;
            }
        }

        /// <summary>
        /// Like ParseJoinFriendHomeRequestData plus room fields: strings default to empty, and both
        /// capacities and multipleInvitation default to 0.
        /// </summary>
        private InstantInvitationRequestData ParseInstantInvitationRequestData(JSONObject requestDataObject)
        {
            if (requestDataObject != null)
            {
                InstantInvitationRequestData result = new InstantInvitationRequestData();
                requestDataObject.GetField(out result.initiatorRtmClientId, "initiatorRtmClientId", "");
                requestDataObject.GetField(out result.initiatorDisplayName, "initiatorDisplayName", "");
                requestDataObject.GetField(out result.initiatorBRARIBEXAccountId, "initiatorBRARIBEXAccountId", "");
                requestDataObject.GetField(out result.responderBRARIBEXAccountId, "responderBRARIBEXAccountId", "");
                requestDataObject.GetField(out result.initiatorPublicId, "initiatorPublicId", "");
                requestDataObject.GetField(out result.initiatorAvatarIndex, "initiatorAvatarIndex", "");
                requestDataObject.GetField(out result.initiatorAvatarId, "initiatorAvatarId", "");
                requestDataObject.GetField(out result.initiatorCommunityPreferredName, "initiatorCommunityPreferredName", "");
                requestDataObject.GetField(out result.responderCommunityPreferredName, "responderCommunityPreferredName", "");
                requestDataObject.GetField(out result.initiatorHeadIconUrl, "initiatorHeadIconUrl", "");
                requestDataObject.GetField(out result.roomId, "roomId", "");
                requestDataObject.GetField(out result.roomToken, "roomToken", "");
                requestDataObject.GetField(out result.roomCode, "roomCode", "");
                requestDataObject.GetField(out result.roomMaxCapacity, "roomMaxCapacity", 0);
                requestDataObject.GetField(out result.roomCurrentCapacity, "roomCurrentCapacity", 0);
                requestDataObject.GetField(out result.multipleInvitation, "multipleInvitation", 0);
                return result;
            }
            else
            {
                Debug.LogError($"[UserRoleDevice][ParseInstantInvitationRequestData] Failed to parse json.");
                return null;
            }
        }

        /// <summary>
        /// True only when a current room exists, is flagged as a personal office and was created by
        /// the signed-in account.
        /// </summary>
        private bool IsOwnerOfPersonalSpace()
        {
            if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null &&
                VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice &&
                SocialManager.instance.IsSignInAccount(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Overload for another user: the same checks, but userId is compared with the creator
        /// string directly.
        /// </summary>
        private bool IsOwnerOfPersonalSpace(string userId)
        {
            if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null &&
                VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice &&
                userId == VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// True for any personal office, mine or someone else's; null room data gives false.
        /// </summary>
        private bool IsPersonalSpace()
        {
            if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null &&
                VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Each null level falls back to 0; the value is reported alongside the current count in
        /// the capacity logs.
        /// </summary>
        private int GetRoomMaxCapacity()
        {
            if (VRMeetingDataManager.instance != null)
            {
                if (VRMeetingDataManager.instance.SessionData != null)
                {
                    if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null)
                    {
                        return VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.maxNumberCanJoin;
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Counts online users plus one, so 3 online users report 4; falls back to 1 when the data
        /// manager or UsersData is missing. This is the value owners publish as CurUsers.
        /// </summary>
        private int GetRoomCurrentCapacity()
        {
            if (VRMeetingDataManager.instance != null)
            {
                if (VRMeetingDataManager.instance.UsersData != null)
                {
                    return VRMeetingDataManager.instance.UsersData.AllOnlineUsers.Length + 1;
                }
            }
            
            return 1;
        }
        
        /// <summary>
        /// Same pattern as GetInvitationType for channel messages: returns messageId and hands back
        /// the messageData object.
        /// </summary>
        private int GetChannelMessageId(string messageJsonString, out JSONObject messageData)
        {
            int result = 0;
            messageData = new JSONObject();

            JSONObject jsonData = new JSONObject(messageJsonString);
            if (jsonData != null)
            {
                jsonData.GetField(out result, "messageId");
                messageData = jsonData.GetField("messageData");
            }

            return result;
        }
        
        /// <summary>
        /// Reads the room status with defaults of empty strings, -1 for both counts and 0 for
        /// invitationType; returns null for a null input.
        /// </summary>
        private InvitationTargetRoomStatusData ParseParseRoomStatusData(JSONObject jsonDataObject)
        {
            if (jsonDataObject != null)
            {
                InvitationTargetRoomStatusData result = new InvitationTargetRoomStatusData();
                
                jsonDataObject.GetField(out result.roomOwnerClientId, "roomOwnerClientId", "");
                jsonDataObject.GetField(out result.roomOwnerBRARIBEXAccountId, "roomOwnerBRARIBEXAccountId", "");
                jsonDataObject.GetField(out result.roomOwnerPreferredName, "roomOwnerPreferredName", "");
                jsonDataObject.GetField(out result.currentUserNumber, "currentUserNumber", -1);
                jsonDataObject.GetField(out result.maxUserCapacity, "maxUserCapacity", -1);
                jsonDataObject.GetField(out result.invitationType, "invitationType", 0);
                return result;
            }
            else
            {
                Debug.LogError($"[UserRoleDevice][ParseParseRoomStatusData] Failed to parse json.");
                return null;
            }
        }
        
        #endregion
    }
}
