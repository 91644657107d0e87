/*
 * Runs one-to-one private voice talks between the local user and other people in a meeting room,
 * with each remote user's state kept in a menu controller whose Status acts as the state machine.
 * Event-bus handlers for menu requests, network invite, response, establish and status messages,
 * room joins and leaves, settings changes, 360 video and the dressing room all move those
 * controllers between states. In an accepted invite, the inviter creates a voice group and sends
 * its id in an establish message, and the invitee then listens to that group; both sides then
 * speak into it. The users currently spoken to privately are kept in privateTalkUserList, and
 * whether that list is empty switches visual and voice effects on every other avatar. The local
 * user's availability is published as an InPrivateTalk flag in the voice chat room properties, and
 * GetUserPrivateTalking reads the same flag for other users.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Events;
using VRMeeting.Events.AvatarEvents;
using VRMeeting.Events.Movie;
using VRMeeting.Events.PDS;
using VRMeeting.Events.VoiceChat;
using VRMeeting.Events.ViewerMode;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Menu.PrivateTalk;
using CommonComponent;
using VRMeeting.Multiplayer;
using System.Collections;

namespace VRMeeting.PrivateTalk
{
    /// <summary>
    /// Scene component reached through the static instance property. isBusy limits the local user
    /// to one pending or active talk at a time.
    /// </summary>
    public class VRMeetingPrivateTalkManager : MonoBehaviour
    {
        private static VRMeetingPrivateTalkManager _instance;
        /// <summary>
        /// Lazily finds the component in the scene. If none exists, it logs an error and creates a
        /// new GameObject carrying the component, kept across scene loads. Awake also assigns
        /// _instance, so the most recently awakened component is the one returned.
        /// </summary>
        public static VRMeetingPrivateTalkManager instance
        {
            get
            {
                if (!_instance)
                {
                    _instance = FindObjectOfType(typeof(VRMeetingPrivateTalkManager)) as VRMeetingPrivateTalkManager;
                    if (!_instance)
                    {
                        Debug.LogError("There need to be one active VRMeetingPrivateTalkManager script on a GameObject in your scene.");
                        GameObject obj = new GameObject("VRMeetingPrivateTalkManager");
                        _instance = obj.AddComponent<VRMeetingPrivateTalkManager>();
                        DontDestroyOnLoad(obj);
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Reads the backing field directly, so unlike instance it never searches for or creates a
        /// manager.
        /// </summary>
        public static bool HasInstance => _instance != null;

        /// <summary>
        /// Returns false when no manager exists, private talk is disabled, the local user is busy,
        /// or the target is not online. Otherwise it returns the inverse of GetUserPrivateTalking.
        /// It uses _instance rather than instance, so calling it never spawns a manager.
        /// </summary>
        public static bool IsUserAvailablePrivateTalk(string userId)
        {
            if (_instance == null || !_instance.isEnabled || _instance.isBusy)
            {
                return false;
            }
            if (VRMeetingDataManager.instance.UsersData.GetOnlineUser(userId) == null)
            {
                return false;
            }
            return !_instance.GetUserPrivateTalking(userId);
        }

        /// <summary>
        /// One controller per remote user that has ever been invited or has sent an invite. Entries
        /// are added in GetControllerById and are removed only by the Clear in OnPlayerJoinedRoom.
        /// A closed talk keeps its entry with Status Disabled, and the entry is reused by the next
        /// invite.
        /// </summary>
        private Dictionary<string, IPrivateTalkMenuController> privateTalkMenuTable = new Dictionary<string, IPrivateTalkMenuController>();

        /// <summary>
        /// Debug menu registered under "PrivateTalk" and drawn on each IMGUI pass, but only while
        /// isEnabled. Its buttons call the same handlers, or raise the same event, as the real
        /// menus, so debug actions follow the normal state transitions.
        /// </summary>
        private void UpdateGUIMenu()
        {
            if (isEnabled)
            {
                if (bAutoResponseInvite)
                {
                    if (GUILayout.Button("Disable AutoResponseInvite"))
                    {
                        bAutoResponseInvite = false;
                    }
                }
                else if (GUILayout.Button("Enable AutoResponseInvite"))
                {
                    bAutoResponseInvite = true;
                }

                if (isViewerModeUserExcluded)
                {
                    if (GUILayout.Button("Disable exclude viewer mode user"))
                    {
                        isViewerModeUserExcluded = false;
                    }
                }
                else if (GUILayout.Button("Enable exclude viewer mode user"))
                {
                    isViewerModeUserExcluded = true;
                }

                GUILayout.Label("================VisualEffect================");
                GUILayout.Label("Current visual effect:" + CurrentVisualEffect.ToString());
                if (GUILayout.Button("Switch visual effect"))
                {
                    SwitchVisualEffect();
                }

                // The invite list lists only avatars that have no controller yet. Users who
                // already have one appear in the second list, where the Disabled case offers a new
                // invite.
                if (!isBusy)
                {
                    GUILayout.Label("================InvitePrivateTalkList================");
                    foreach (var kv in VRMeetingAvatarManager.instance.OtherPlayersAvatars)
                    {
                        string key = kv.Key;
                        if (!privateTalkMenuTable.ContainsKey(key))
                        {
                            GUILayout.Label("UserId:" + key);
                            if (!GetUserPrivateTalking(key) && GUILayout.Button("SendPrivateTalkInvite"))
                            {
                                // Raises the event rather than calling the handler directly, so
                                // the request goes through the isEnabled and isBusy checks in
                                // OnPrivateTalkMenuEvent.
                                EventBus.TriggerEvent(new PrivateTalkMenuEvent(key, true));
                            }
                        }
                    }

                }


                GUILayout.Label("================PrivateTalkList================");
                foreach (var kv in privateTalkMenuTable)
                {
                    IPrivateTalkMenuController controller = kv.Value;
                    if (null != controller)
                    {
                        string userId = kv.Key;
                        GUILayout.Label("UserId:" + kv.Key);
                        GUILayout.Label("Status:" + controller.Status.ToString()
                            + " VoiceGroupId:" + controller.VoiceGroupId.ToString()
                            + " IsHolding:" + controller.IsHolding.ToString());
                        // Each status gets the buttons a user would have in that state: cancel
                        // while waiting, allow or deny on an invite, resume or close while
                        // holding, and hold or close while talking.
                        switch (controller.Status)
                        {
                            case PrivateTalkStatus.WaitingForResponse:
                                if (GUILayout.Button("CloseTalk"))
                                {
                                    OnCloseMenu(userId);
                                }
                                break;
                            case PrivateTalkStatus.ReceivedInvite:
                                if (GUILayout.Button("AllowTalk"))
                                {
                                    OnAllowTalk(userId);
                                }
                                if (GUILayout.Button("DenyTalk"))
                                {
                                    OnCloseMenu(userId);
                                }
                                break;
                            case PrivateTalkStatus.HoldPrivateTalk:
                                if (GUILayout.Button("StartTalk"))
                                {
                                    OnHoldTalk(userId, false);
                                }
                                if (GUILayout.Button("CloseTalk"))
                                {
                                    OnCloseMenu(userId);
                                }
                                break;
                            case PrivateTalkStatus.StartPrivateTalk:
                                if (GUILayout.Button("HoldTalk"))
                                {
                                    OnHoldTalk(userId, true);
                                }
                                if (GUILayout.Button("CloseTalk"))
                                {
                                    OnCloseMenu(userId);
                                }
                                break;
                            case PrivateTalkStatus.Disabled:
                                if (!isBusy && !GetUserPrivateTalking(userId) && GUILayout.Button("SendPrivateTalkInvite"))
                                {
                                    EventBus.TriggerEvent(new PrivateTalkMenuEvent(userId, true));
                                }
                                break;
                        }
                    }
                }
            }
        }

        [SerializeField]
        private GameObject privateTalkViewPrefab;
        /// <summary>
        /// Filled by OnViewerModeReturnPrivateTalkMenuEvent after GeneratePrivateTalkMenuController
        /// raises the retrieve event. It is read and cleared immediately after that event is
        /// triggered, so a viewer menu is used only if the reply has been handled by then.
        /// </summary>
        private IPrivateTalkMenuController tempMenuController = null;

        /// <summary>
        /// Debug toggle. When set, a received invite is accepted automatically after 3 seconds
        /// unless it has been answered first.
        /// </summary>
        private bool bAutoResponseInvite = false;
        /// <summary>
        /// Set when an invite is sent or received, and cleared only at the end of
        /// CloseMenuCoroutine. While it is true, menu requests are ignored and incoming invites get
        /// an immediate refusal.
        /// </summary>
        private bool isBusy = false;
        /// <summary>
        /// The number of one-second ticks ContinueWaitResponse waits for an answer before closing
        /// the invite.
        /// </summary>
        const int MaxWaitingResponseTime = 15;
        /// <summary>
        /// Handle to the running wait timer. StopContinueWaitResponse cancels it before a new one
        /// starts, so at most one timer runs.
        /// </summary>
        Coroutine waitResponseCoroutine = null;

        /// <summary>
        /// Key written into the local user's entry of the voice chat room properties and read back
        /// for other users.
        /// </summary>
        const string InPrivateTalk = "InPrivateTalk";

        /// <summary>
        /// Debug toggle. When set, GetUserPrivateTalking reports users on non-VR devices as
        /// unavailable.
        /// </summary>
        private bool isViewerModeUserExcluded = false;

        private bool isSettingEnable = false;
        private bool isPlaying360Movie = false;
        private bool isInDressingRoom = false;

        /// <summary>
        /// Combines the saved setting with two blocking states. For example, with the setting
        /// allowed but a 360 video playing, the result is false. Each handler that checks it then
        /// ignores menu requests and invites.
        /// </summary>
        private bool isEnabled
        {
            get
            {
                return isSettingEnable && !isPlaying360Movie && !isInDressingRoom;
            }
        }

        /// <summary>
        /// The visual effect channel this manager switches on and off for other avatars.
        /// </summary>
        private VRAvatarVisualEffectManager.ControllerType controllerType = VRAvatarVisualEffectManager.ControllerType.Private;
        /// <summary>
        /// Never assigned in this class, so it keeps its default enum value. It is passed to every
        /// voice effect call.
        /// </summary>
        private VRAvatarVoiceEffectManager.VoiceEffectType voiceEffectType;
        /// <summary>
        /// Users the local user is currently speaking to privately: StartVoiceChat adds them and
        /// StopVoiceChat removes them. A held talk is removed, so effects drop while it is on hold.
        /// </summary>
        private List<string> privateTalkUserList = new List<string>();
        public List<string> PrivateTalkUserList => privateTalkUserList;

        public bool IsBusy { get => isBusy; }

        /// <summary>
        /// Claims the singleton slot and subscribes every handler, the pause callback and the debug
        /// menu. OnDestroy must undo each of these one for one.
        /// </summary>
        private void Awake()
        {
            _instance = this;
            EventBus.StartListeningEvent<PrivateTalkMenuEvent>(OnPrivateTalkMenuEvent);
            EventBus.StartListeningEvent<VRMeetingPrivateTalkInviteEvent>(OnReceivePrivateTalkInviteEvent);
            EventBus.StartListeningEvent<VRMeetingPrivateTalkResponseEvent>(OnReceivePrivateTalkResponseEvent);
            EventBus.StartListeningEvent<VRMeetingPrivateTalkEstablishEvent>(OnReceivePrivateTalkEstablishEvent);
            EventBus.StartListeningEvent<VRMeetingPrivateTalkStatusEvent>(OnReceivePrivateTalkStatusEvent);
            EventBus.StartListeningEvent<PlayerJoinedRoomEvent>(OnPlayerJoinedRoom);
            EventBus.StartListeningEvent<PlayerReJoinedRoomEvent>(OnPlayerReJoinedRoom);
            EventBus.StartListeningEvent<OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoom);
            EventBus.StartListeningEvent<OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);
            EventBus.StartListeningEvent<CreateAvatarEvent>(OnCreateAvatar);
            EventBus.StartListeningEvent<VoiceChatOtherPlayerJoinedSessionEvent>(OnVoiceChatOtherPlayerJoinedSessionEvent);
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChanged);
            EventBus.StartListeningEvent<ViewerModeReturnPrivateTalkMenuEvent>(OnViewerModeReturnPrivateTalkMenuEvent);
            EventBus.StartListeningEvent<Enter360VideoEvent>(OnEnter360VideoEvent);
            EventBus.StartListeningEvent<Exit360VideoEvent>(OnExit360VideoEvent);
            EventBus.StartListeningEvent<NewLobby.Events.EnterDressingRoomEvent>(OnEnterDressingRoomEvent);
            EventBus.StartListeningEvent<NewLobby.Events.ExitDressingRoomEvent>(OnExitDressingRoomEvent);
            EventBus.StartListeningEvent<NewLobby.Events.OtherUserActivateAvatarChangedEvent>(OnOtherUserActivateAvatarChangedEvent);
            VRMeetingAppLifeCycleManager.instance.RegisterApplicationPauseCallback(VRMeetingAppLifeCyclePriority.PrivateTalkManager, OnApplicationPauseHandler);

            DebugGUIMenuManager.RegisterGUIMenuFunc("PrivateTalk", UpdateGUIMenu);
        }
        /// <summary>
        /// Mirrors every subscription made in Awake so no handler stays registered on a destroyed
        /// component.
        /// </summary>
        private void OnDestroy()
        {
            EventBus.StopListeningEvent<PrivateTalkMenuEvent>(OnPrivateTalkMenuEvent);
            EventBus.StopListeningEvent<VRMeetingPrivateTalkInviteEvent>(OnReceivePrivateTalkInviteEvent);
            EventBus.StopListeningEvent<VRMeetingPrivateTalkResponseEvent>(OnReceivePrivateTalkResponseEvent);
            EventBus.StopListeningEvent<VRMeetingPrivateTalkEstablishEvent>(OnReceivePrivateTalkEstablishEvent);
            EventBus.StopListeningEvent<VRMeetingPrivateTalkStatusEvent>(OnReceivePrivateTalkStatusEvent);
            EventBus.StopListeningEvent<PlayerJoinedRoomEvent>(OnPlayerJoinedRoom);
            EventBus.StopListeningEvent<PlayerReJoinedRoomEvent>(OnPlayerReJoinedRoom);
            EventBus.StopListeningEvent<OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoom);
            EventBus.StopListeningEvent<OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);
            EventBus.StopListeningEvent<CreateAvatarEvent>(OnCreateAvatar);
            EventBus.StopListeningEvent<VoiceChatOtherPlayerJoinedSessionEvent>(OnVoiceChatOtherPlayerJoinedSessionEvent);
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChanged);
            EventBus.StopListeningEvent<ViewerModeReturnPrivateTalkMenuEvent>(OnViewerModeReturnPrivateTalkMenuEvent);
            EventBus.StopListeningEvent<Enter360VideoEvent>(OnEnter360VideoEvent);
            EventBus.StopListeningEvent<Exit360VideoEvent>(OnExit360VideoEvent);
            EventBus.StopListeningEvent<NewLobby.Events.EnterDressingRoomEvent>(OnEnterDressingRoomEvent);
            EventBus.StopListeningEvent<NewLobby.Events.ExitDressingRoomEvent>(OnExitDressingRoomEvent);
            EventBus.StopListeningEvent<NewLobby.Events.OtherUserActivateAvatarChangedEvent>(OnOtherUserActivateAvatarChangedEvent);
            VRMeetingAppLifeCycleManager.instance.UnregisterApplicationPauseCallback(VRMeetingAppLifeCyclePriority.PrivateTalkManager, OnApplicationPauseHandler);

            DebugGUIMenuManager.UnregisterGUIMenuFunc("PrivateTalk");
        }

        /// <summary>
        /// Acts only on resume (pause false) and only when controllers exist. Every entry is
        /// force-stopped, including ones already Disabled; those still pass through
        /// CloseMenuCoroutine, which clears isBusy a second later.
        /// </summary>
        private void OnApplicationPauseHandler(bool pause)
        {
            if(!pause && privateTalkMenuTable != null && privateTalkMenuTable.Count > 0)
            {
                Debug.Log("[VRMeetingPrivateTalkManager::OnApplicationPauseHandler] pause:" + pause.ToString() 
                    + " private talk user count:" + privateTalkMenuTable.Count.ToString());

                foreach (KeyValuePair<string, IPrivateTalkMenuController> kv in privateTalkMenuTable)
                {
                    string userId = kv.Key;
                    ForceStopPrivateTalk(userId);
                }
            }
        }

        /// <summary>
        /// Creates the controller on first use and wires its hold, allow and close callbacks to the
        /// matching handlers. For an existing entry it reopens the controller instead. Either way
        /// it shows the menu for the user, so it should only be called when the menu is meant to
        /// appear.
        /// </summary>
        private IPrivateTalkMenuController GetControllerById(string userId)
        {
            IPrivateTalkMenuController privateTalkController = null;
            if (!privateTalkMenuTable.ContainsKey(userId))
            {
                privateTalkController = GeneratePrivateTalkMenuController();
                privateTalkController.RegisterCallback(
                    (uid, isHold) => { OnHoldTalk(uid, isHold); },
                    (uid) => { OnAllowTalk(uid); },
                    (uid) => { OnCloseMenu(uid); }
                );
                privateTalkMenuTable.Add(userId, privateTalkController);
            }
            else
            {
                privateTalkController = privateTalkMenuTable[userId];
                privateTalkController.Open();
            }
            privateTalkController.ShowMenu(userId);
            return privateTalkController;
        }

        /// <summary>
        /// Ticks once per second, passing the values 1 through 15 to the controller for display.
        /// After the fifteenth tick (about 15 seconds) it calls OnCloseMenu. Because the status is
        /// still WaitingForResponse at that point, a refusal is sent and the menu closes. A
        /// response or a manual close stops it earlier through StopContinueWaitResponse.
        /// </summary>
        private IEnumerator ContinueWaitResponse(string userId)
        {
            IPrivateTalkMenuController privateTalkController = privateTalkMenuTable[userId];
            int accumTime = 0;
            while (accumTime < MaxWaitingResponseTime)
            {
                yield return new WaitForSeconds(1);
                privateTalkController.UpdateWaitingTime(++accumTime);
            }
            OnCloseMenu(userId);
        }

        /// <summary>
        /// Clears the handle after stopping the timer so a later call does nothing. This makes it
        /// harmless to call from every close and response path.
        /// </summary>
        private void StopContinueWaitResponse()
        {
            if (waitResponseCoroutine != null)
            {
                StopCoroutine(waitResponseCoroutine);
                waitResponseCoroutine = null;
            }
        }

        /// <summary>
        /// Accepts only if the status is still ReceivedInvite after 3 seconds, so a deny or close
        /// in the meantime takes precedence.
        /// </summary>
        private IEnumerator AutoResponseCoroutine(string userId)
        {
            yield return new WaitForSeconds(3);
            if (privateTalkMenuTable[userId].Status == PrivateTalkStatus.ReceivedInvite)
            {
                OnAllowTalk(userId);
            }
        }

        /// <summary>
        /// In non-VR mode it asks viewer mode for its menu and uses that menu if one came back.
        /// Otherwise, and always in VR, it instantiates privateTalkViewPrefab, which must carry a
        /// component implementing the controller interface.
        /// </summary>
        private IPrivateTalkMenuController GeneratePrivateTalkMenuController()
        {
            IPrivateTalkMenuController resultMenuController = null;
            if (VRSystem.instance.IsNonVRMode)
            {
                EventBus.TriggerEvent(new ViewerModeRetrievePrivateTalkMenuEvent());
                if (tempMenuController != null)
                {
                    resultMenuController = tempMenuController;
                    tempMenuController = null;
                }
                else
                {
                    Debug.LogError("[VRMeetingPrivateTalkManager::GeneratePrivateTalkMenuController] Can't find viewer prefab. Spawn VR menu as alternative");
                    resultMenuController = Instantiate(privateTalkViewPrefab).GetComponent<IPrivateTalkMenuController>();
                }
            }
            else
            {
                resultMenuController = Instantiate(privateTalkViewPrefab).GetComponent<IPrivateTalkMenuController>();
            }
            return resultMenuController;
        }

        /// <summary>
        /// An isShow request opens or reuses the user's controller, but only when the local user is
        /// not busy. An invite is sent only when the controller is Disabled, meaning new or closed;
        /// a controller in any other state just re-enters WaitingForResponse. A request with isShow
        /// false closes the menu through OnCloseMenu.
        /// </summary>
        private void OnPrivateTalkMenuEvent(PrivateTalkMenuEvent evt)
        {
            if (!isEnabled)
            {
                return;
            }

            Debug.Log("[VRMeetingPrivateTalkManager::OnPrivateTalkMenuEvent] userId:" + evt.userId + 
                " isShow:" + evt.isShow.ToString() + " isBusy:" + isBusy.ToString());
            string userId = evt.userId;
            if (evt.isShow)
            {
                if (!isBusy)
                {
                    IPrivateTalkMenuController privateTalkController = GetControllerById(userId);
                    if (privateTalkController.Status == PrivateTalkStatus.Disabled)
                    {
                        VRMeetingMultiplayerManager.instance.SendPrivateTalkInviteMessage(userId);
                    }
                    privateTalkController.SetStatus(PrivateTalkStatus.WaitingForResponse);

                    StopContinueWaitResponse();
                    // Restarts the 15-second timer from zero for this user.
                    waitResponseCoroutine = StartCoroutine(ContinueWaitResponse(userId));
                    isBusy = true;
                    // The published flag in every caller is "busy or disabled", meaning the user
                    // should not be invited. Here isBusy was just set, so the value is true.
                    SetUserPrivateTalking(isBusy || !isEnabled);
                }
            }
            else
            {
                OnCloseMenu(userId);
            }
        }

        /// <summary>
        /// Invites are dropped silently when private talk is disabled or the user is in Do Not
        /// Disturb; with no reply sent, the inviter's timer runs out after 15 seconds. When the
        /// local user is busy, a refusal is sent at once. Otherwise the user becomes busy and the
        /// menu shows ReceivedInvite.
        /// </summary>
        private void OnReceivePrivateTalkInviteEvent(VRMeetingPrivateTalkInviteEvent evt)
        {
            if (!isEnabled)
            {
                return;
            }

            if(VRMeetingDataManager.instance.UsersData.Me.Status == Users.UserStatus.DoNotDisturb)
            {
                Debug.Log("[VRMeetingPrivateTalkManager::OnReceivePrivateTalkInviteEvent] Current status is Do Not Disturb. Do not show menu.");
                return;
            }

            Debug.Log("[VRMeetingPrivateTalkManager::OnReceivePrivateTalkInviteEvent] userId:" + evt.senderPlayerId +
                    " isBusy:" + isBusy.ToString());
            string userId = evt.senderPlayerId;
            if (!isBusy)
            {
                isBusy = true;
                SetUserPrivateTalking(isBusy || !isEnabled);
                GetControllerById(userId).SetStatus(PrivateTalkStatus.ReceivedInvite);
                if (bAutoResponseInvite)
                {
                    StartCoroutine(AutoResponseCoroutine(userId));
                }
            }
            else
            {
                VRMeetingMultiplayerManager.instance.SendPrivateTalkResponseMessage(userId, false);
            }
        }

        /// <summary>
        /// Handles the invitee's answer on the inviter's side. The wait timer is stopped for any
        /// answer from a known user.
        /// </summary>
        private void OnReceivePrivateTalkResponseEvent(VRMeetingPrivateTalkResponseEvent evt)
        {
            string userId = evt.senderPlayerId;
            if (!privateTalkMenuTable.ContainsKey(userId))
            {
                Debug.LogError("[VRMeetingPrivateTalkManager::OnReceivePrivateTalkResponseEvent] IPrivateTalkMenuController not found! userId:" + userId);
                return;
            }

            Debug.Log("[VRMeetingPrivateTalkManager::OnReceivePrivateTalkResponseEvent] userId:" + evt.senderPlayerId +
                " isAllowed:" + evt.isAllowed.ToString() + " isBusy:" + isBusy.ToString());

            StopContinueWaitResponse();

            IPrivateTalkMenuController privateTalkController = privateTalkMenuTable[userId];
            // A refusal that arrives after the talk has started also stops speaking and removes
            // the voice group before the menu shows the rejection for a second.
            if (!evt.isAllowed)
            {
                if (privateTalkController.Status == PrivateTalkStatus.StartPrivateTalk)
                {
                    Debug.LogWarning("[VRMeetingPrivateTalkManager::OnReceivePrivateTalkResponseEvent] Receive reject message but already established private talk! userId:" + userId);
                    StopVoiceChat(userId, privateTalkController.VoiceGroupId);
                    DisconnectVoiceChat(userId, privateTalkController.VoiceGroupId, true);
                }
                StartCoroutine(CloseMenuCoroutine(userId, PrivateTalkStatus.RejectedPrivateTalk));
            }
            else if (privateTalkController.Status != PrivateTalkStatus.WaitingForResponse)
            {
                Debug.LogError("[VRMeetingPrivateTalkManager::OnReceivePrivateTalkResponseEvent] Receive duplicate message from userId:" + userId);
            }
            else
            {
                // The inviter acts as master and creates the group. If creation fails, nothing
                // else happens here.
                if (!EstablishVoiceChat(userId, privateTalkController, true))
                {
                    return;
                }

                privateTalkController.SetStatus(PrivateTalkStatus.StartPrivateTalk);
                StartVoiceChat(userId, privateTalkController.VoiceGroupId);
                // Sends the new group id so the invitee can join it in
                // OnReceivePrivateTalkEstablishEvent.
                VRMeetingMultiplayerManager.instance.SendPrivateTalkEstablishMessage(userId, privateTalkController.VoiceGroupId);
            }
        }

        /// <summary>
        /// Invitee side of an accepted invite. It takes the group id from the message, joins the
        /// group as a listener and starts speaking into it. The status and voice start whatever
        /// EstablishVoiceChat returns.
        /// </summary>
        private void OnReceivePrivateTalkEstablishEvent(VRMeetingPrivateTalkEstablishEvent evt)
        {
            string userId = evt.senderPlayerId;
            if (!privateTalkMenuTable.ContainsKey(userId))
            {
                Debug.LogError("[VRMeetingPrivateTalkManager::OnReceivePrivateTalkEstablishEvent] IPrivateTalkMenuController not found! userId:" + userId);
                return;
            }

            Debug.Log("[VRMeetingPrivateTalkManager::OnReceivePrivateTalkResponseEvent] userId:" + evt.senderPlayerId +
                " voGroupId:" + evt.voGroupId.ToString() + " isBusy:" + isBusy.ToString());

            IPrivateTalkMenuController privateTalkController = privateTalkMenuTable[userId];
            privateTalkController.VoiceGroupId = evt.voGroupId;
            EstablishVoiceChat(userId, privateTalkController, false);

            privateTalkController.SetStatus(PrivateTalkStatus.StartPrivateTalk);
            StartVoiceChat(userId, privateTalkController.VoiceGroupId);
        }

        /// <summary>
        /// Applies status changes sent by the peer. Messages for a controller already in
        /// ChannelDisconnected are ignored.
        /// </summary>
        private void OnReceivePrivateTalkStatusEvent(VRMeetingPrivateTalkStatusEvent evt)
        {
            string userId = evt.senderPlayerId;
            if (!privateTalkMenuTable.ContainsKey(userId))
            {
                Debug.LogError("[VRMeetingPrivateTalkManager::OnReceivePrivateTalkStatusEvent] IPrivateTalkMenuController not found! userId:" + userId);
                return;
            }

            Debug.Log("[VRMeetingPrivateTalkManager::OnReceivePrivateTalkStatusEvent] userId:" + evt.senderPlayerId +
                " talkingStatus:" + evt.talkingStatus.ToString() + " isBusy:" + isBusy.ToString());

            IPrivateTalkMenuController privateTalkController = privateTalkMenuTable[userId];
            if (privateTalkController.Status == PrivateTalkStatus.ChannelDisconnected)
            {
                Debug.LogWarning("[VRMeetingPrivateTalkManager::OnReceivePrivateTalkStatusEvent] PrivateTalkMenuController is disconnected, ignore message! userId:" + userId);
                return;
            }

            switch (evt.talkingStatus)
            {
                // The peer resumed, so speaking restarts on the stored group.
                case PrivateTalkStatus.StartPrivateTalk:
                    privateTalkController.SetStatus(evt.talkingStatus);
                    StartVoiceChat(userId, privateTalkController.VoiceGroupId);
                    break;
                // Stored as BeingHeldPrivateTalk rather than HoldPrivateTalk, which keeps being
                // held apart from the local user's own hold in the menu and in
                // ForceStopPrivateTalk.
                case PrivateTalkStatus.HoldPrivateTalk:
                    privateTalkController.SetStatus(PrivateTalkStatus.BeingHeldPrivateTalk);
                    StopVoiceChat(userId, privateTalkController.VoiceGroupId);
                    break;
                // The peer closed the talk. Speaking stops only if the talk was active, the group
                // is left as a listener, and the menu closes.
                case PrivateTalkStatus.ChannelDisconnected:
                    if (privateTalkController.Status == PrivateTalkStatus.StartPrivateTalk)
                    {
                        StopVoiceChat(userId, privateTalkController.VoiceGroupId);
                    }
                    DisconnectVoiceChat(userId, privateTalkController.VoiceGroupId, false);
                    StartCoroutine(CloseMenuCoroutine(userId, PrivateTalkStatus.ChannelDisconnected));
                    break;
            }
        }

        /// <summary>
        /// Resets per-room state for a fresh room. The table is cleared, the setting is read from
        /// saved data, the 360 state is read from the video sphere manager, and isBusy is cleared.
        /// </summary>
        private void OnPlayerJoinedRoom(PlayerJoinedRoomEvent theEvent)
        {
            Debug.Log("[VRMeetingPrivateTalkManager::OnPlayerJoinedRoom]");
            privateTalkMenuTable.Clear();
            privateTalkUserList.Clear();
            isSettingEnable = VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.allowPrivateTalk;
            isPlaying360Movie = JalveVik.Video360SphereManager.Instance != null? JalveVik.Video360SphereManager.Instance.IsShow : false;
            isBusy = false;
            bool isTalking = isBusy || !isEnabled;
            // Publishing needs the voice chat room properties, so it waits for the voice session
            // to be joined.
            StartCoroutine(SetUserPrivateTalkingCoroutine(isTalking));
        }

        /// <summary>
        /// Polls every frame until the voice manager exists and has joined its session, then
        /// publishes the flag. There is no timeout.
        /// </summary>
        private IEnumerator SetUserPrivateTalkingCoroutine(bool isTalking)
        {
            float startTime = Time.time;
            while (VRMeetingVoiceChatManager.instance == null || !VRMeetingVoiceChatManager.instance.IsJoinedVoiceChatSession())
            {
                yield return null;
            }
            Debug.Log("[VRMeetingPrivateTalkManager::SetUserPrivateTalkingCoroutine] waitTime:" + (Time.time - startTime).ToString());

            SetUserPrivateTalking(isTalking);
        }

        /// <summary>
        /// On rejoining, any known talks are torn down once the voice session is joined again.
        /// </summary>
        private void OnPlayerReJoinedRoom(PlayerReJoinedRoomEvent theEvent)
        {
            Debug.Log("[VRMeetingPrivateTalkManager::OnPlayerReJoinedRoom]");
            if (privateTalkMenuTable != null && privateTalkMenuTable.Count > 0)
            {
                StartCoroutine(ForceStopPrivateTalkCoroutine());
            }
        }

        /// <summary>
        /// Waits for the voice session the same way as SetUserPrivateTalkingCoroutine, then
        /// force-stops every entry in the table.
        /// </summary>
        private IEnumerator ForceStopPrivateTalkCoroutine()
        {
            float startTime = Time.time;
            while (VRMeetingVoiceChatManager.instance == null || !VRMeetingVoiceChatManager.instance.IsJoinedVoiceChatSession())
            {
                yield return null;
            }
            Debug.Log("[VRMeetingPrivateTalkManager::ForceStopPrivateTalkCoroutine] waitTime:" + (Time.time - startTime).ToString());

            foreach (KeyValuePair<string, IPrivateTalkMenuController> kv in privateTalkMenuTable)
            {
                string userId = kv.Key;
                ForceStopPrivateTalk(userId);
            }
        }

        private void OnOtherPlayerJoinedRoom(OtherPlayerJoinedRoomEvent theEvent)
        {
            StartCoroutine(DelayUpdatePrivateTalkEffect(theEvent.userId));
        }

        /// <summary>
        /// Polls every 0.1 seconds until the joined user's avatar is present, then applies the
        /// voice effect. Whether the effect is on depends on whether any private talk is running.
        /// </summary>
        private IEnumerator DelayUpdatePrivateTalkEffect(string userId)
        {
            while (!VRMeetingAvatarManager.instance.OtherPlayersAvatars.ContainsKey(userId))
            {
                yield return new WaitForSeconds(0.1f);
            }
            Debug.Log("[VRMeetingPrivateTalkManager::DelayUpdatePrivateTalkEffect] userId:" + userId);

            VRMeetingAvatar avatar = VRMeetingAvatarManager.instance.OtherPlayersAvatars[userId];
            UpdateAvatarVoiceEffectState(userId, avatar, privateTalkUserList.Count > 0);
        }

        /// <summary>
        /// Only users who have a controller need cleanup. The talk is torn down locally without
        /// messaging the user who left.
        /// </summary>
        private void OnOtherPlayerLeftRoom(OtherPlayerLeftRoomEvent theEvent)
        {
            string userId = theEvent.user.Profile.Id;
            if (!privateTalkMenuTable.ContainsKey(userId))
            {
                return;
            }
            Debug.Log("[VRMeetingPrivateTalkManager::OnOtherPlayerLeftRoom] userId:" + userId);
            ForceStopPrivateTalk(userId);
        }

        /// <summary>
        /// Local avatars and ones not yet in the avatar table are skipped. Only the visual effect
        /// is applied here; the voice effect is applied when the user joins the voice session.
        /// </summary>
        private void OnCreateAvatar(CreateAvatarEvent theEvent)
        {
            if (theEvent.avatarController.IsLocal)
            {
                return;
            }
            string userId = theEvent.avatarController.UserId;
            if (!VRMeetingAvatarManager.instance.OtherPlayersAvatars.ContainsKey(userId) ||
                VRMeetingAvatarManager.instance.OtherPlayersAvatars[userId] == null)
            {
                return;
            }

            Debug.Log("[VRMeetingPrivateTalkManager::OnCreateAvatar] userId:" + userId);
            VRMeetingAvatar avatar = VRMeetingAvatarManager.instance.OtherPlayersAvatars[userId];
            UpdateAvatarVisualEffectState(userId, avatar, privateTalkUserList.Count > 0);
        }

        /// <summary>
        /// The voice effect is keyed by user id, so it is applied even when no avatar is found and
        /// null is passed.
        /// </summary>
        private void OnVoiceChatOtherPlayerJoinedSessionEvent(VoiceChatOtherPlayerJoinedSessionEvent theEvent)
        {
            if(privateTalkUserList == null || theEvent == null)
            {
                return;
            }

            Debug.Log("[VRMeetingPrivateTalkManager::OnVoiceChatOtherPlayerJoinedSessionEvent] userId:" + theEvent.playerId);
            VRMeetingAvatar avatar = null;
            if (!string.IsNullOrEmpty(theEvent.playerId) && VRMeetingAvatarManager.instance.OtherPlayersAvatars.ContainsKey(theEvent.playerId) 
                && VRMeetingAvatarManager.instance.OtherPlayersAvatars[theEvent.playerId] != null)
            {
                avatar = VRMeetingAvatarManager.instance.OtherPlayersAvatars[theEvent.playerId];
            }
            else
            {
                Debug.LogWarning("[VRMeetingPrivateTalkManager::OnVoiceChatOtherPlayerJoinedSessionEvent] Can not get avatar of " + theEvent.playerId);
            }
            UpdateAvatarVoiceEffectState(theEvent.playerId, avatar, privateTalkUserList.Count > 0);
        }

        /// <summary>
        /// Reacts only to the allow-private-talk setting. The new value is published straight away.
        /// When private talk becomes disabled, every talk that is pending, active or held is closed
        /// through OnCloseMenu.
        /// </summary>
        private void OnPDSSettingsChanged(PDSSettingsChangedEvent theEvent)
        {
            if (theEvent.settingItemId == SettingsItemId.AllowPrivateTalk)
            {
                isSettingEnable = (bool)theEvent.newSettingValue;
                Debug.Log("[VRMeetingPrivateTalkManager::OnPDSSettingsChanged] isSettingEnable:" + isSettingEnable.ToString() + " isBusy:" + isBusy);

                SetUserPrivateTalking(isBusy || !isEnabled);

                if (!isEnabled)
                {
                    foreach (KeyValuePair<string, IPrivateTalkMenuController> kv in privateTalkMenuTable)
                    {
                        IPrivateTalkMenuController privateTalkController = kv.Value;
                        if(null != privateTalkController)
                        {
                            switch (privateTalkController.Status)
                            {
                                case PrivateTalkStatus.WaitingForResponse:
                                case PrivateTalkStatus.ReceivedInvite:
                                case PrivateTalkStatus.StartPrivateTalk:
                                case PrivateTalkStatus.HoldPrivateTalk:
                                case PrivateTalkStatus.BeingHeldPrivateTalk:
                                    {
                                        string userId = kv.Key;
                                        OnCloseMenu(userId);
                                        break;
                                    }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reply to the retrieve event raised in GeneratePrivateTalkMenuController.
        /// </summary>
        private void OnViewerModeReturnPrivateTalkMenuEvent(ViewerModeReturnPrivateTalkMenuEvent theEvent)
        {
            tempMenuController = theEvent.menuController;
        }

        /// <summary>
        /// Blocks private talk while a 360 video plays. Every entry, whatever its status, goes
        /// through OnCloseMenu. CloseMenuCoroutine then publishes the flag a second later, so the
        /// flag is published here directly only when there is nothing to close.
        /// </summary>
        private void OnEnter360VideoEvent(Enter360VideoEvent evt)
        {
            Debug.Log("[VRMeetingPrivateTalkManager::OnEnter360VideoEvent] private talk user count:" + privateTalkMenuTable.Count.ToString());
            isPlaying360Movie = true;
            if (privateTalkMenuTable != null && privateTalkMenuTable.Count > 0)
            {
                foreach (KeyValuePair<string, IPrivateTalkMenuController> kv in privateTalkMenuTable)
                {
                    string userId = kv.Key;
                    OnCloseMenu(userId);
                }
            }
            else
            {
                SetUserPrivateTalking(isBusy || !isEnabled);
            }
        }

        /// <summary>
        /// Lifts the block and republishes the flag. No menu is reopened.
        /// </summary>
        private void OnExit360VideoEvent(Exit360VideoEvent evt)
        {
            Debug.Log("[VRMeetingPrivateTalkManager::OnExit360VideoEvent]");
            isPlaying360Movie = false;
            SetUserPrivateTalking(isBusy || !isEnabled);
        }

        /// <summary>
        /// Same handling as entering a 360 video, using the dressing room flag.
        /// </summary>
        private void OnEnterDressingRoomEvent(NewLobby.Events.EnterDressingRoomEvent evt)
        {
            Debug.Log("[VRMeetingPrivateTalkManager::OnEnterDressingRoomEvent] private talk user count:" + privateTalkMenuTable.Count.ToString());
            isInDressingRoom = true;
            if (privateTalkMenuTable != null && privateTalkMenuTable.Count > 0)
            {
                foreach (KeyValuePair<string, IPrivateTalkMenuController> kv in privateTalkMenuTable)
                {
                    string userId = kv.Key;
                    OnCloseMenu(userId);
                }
            }
            else
            {
                SetUserPrivateTalking(isBusy || !isEnabled);
            }
        }

        /// <summary>
        /// Lifts the dressing room block and republishes the flag.
        /// </summary>
        private void OnExitDressingRoomEvent(NewLobby.Events.ExitDressingRoomEvent evt)
        {
            Debug.Log("[VRMeetingPrivateTalkManager::OnExitDressingRoomEvent]");
            isInDressingRoom = false;
            SetUserPrivateTalking(isBusy || !isEnabled);
        }

        /// <summary>
        /// Refreshes the picture shown for a user whose avatar changed. The change is logged as an
        /// error when there is no controller for that user.
        /// </summary>
        private void OnOtherUserActivateAvatarChangedEvent(NewLobby.Events.OtherUserActivateAvatarChangedEvent inEvent)
        {
            string userId = inEvent.playerId;
            if (!privateTalkMenuTable.ContainsKey(userId))
            {
                Debug.LogError("[VRMeetingPrivateTalkManager::OnOtherUserActivateAvatarChangedEvent] IPrivateTalkMenuController not found! userId:" + userId + " avatarId:" + inEvent.avatarId.ToString());
                return;
            }
            Debug.Log("[VRMeetingPrivateTalkManager::OnOtherUserActivateAvatarChangedEvent] userId:" + userId + " avatarId:" + inEvent.avatarId.ToString());

            privateTalkMenuTable[userId].RefreshUserSnapshot();
        }

        /// <summary>
        /// Tears down a talk without messaging the peer, unlike OnCloseMenu. It is used when the
        /// peer left or the session was interrupted. The voice group is removed as master whatever
        /// the local role. A held talk is not speaking, so only the group is removed.
        /// ReceivedInvite and Disabled entries just close.
        /// </summary>
        private void ForceStopPrivateTalk(string userId)
        {
            IPrivateTalkMenuController privateTalkController = privateTalkMenuTable[userId];
            var talkStatus = privateTalkController.Status;
            Debug.Log("[VRMeetingPrivateTalkManager::ForceStopPrivateTalk] userId:" + userId + " talkStatus:" + talkStatus.ToString() + " isBusy:" + isBusy.ToString());
            switch (talkStatus)
            {
                case PrivateTalkStatus.WaitingForResponse:
                    {
                        StopContinueWaitResponse();
                        break;
                    }
                case PrivateTalkStatus.StartPrivateTalk:
                    {
                        StopVoiceChat(userId, privateTalkController.VoiceGroupId);
                        DisconnectVoiceChat(userId, privateTalkController.VoiceGroupId, true);
                        break;
                    }
                case PrivateTalkStatus.HoldPrivateTalk:
                case PrivateTalkStatus.BeingHeldPrivateTalk:
                    {
                        DisconnectVoiceChat(userId, privateTalkController.VoiceGroupId, true);
                        break;
                    }
            }

            StartCoroutine(CloseMenuCoroutine(userId, PrivateTalkStatus.ChannelDisconnected));
        }

        /// <summary>
        /// Hold stops speaking and resume starts it again. The new status is sent to the peer,
        /// whose side stores a hold as BeingHeldPrivateTalk.
        /// </summary>
        private void OnHoldTalk(string userId, bool isHold)	// Local user hold button pressed!
        {
            if (!privateTalkMenuTable.ContainsKey(userId))
            {
                Debug.LogError("[VRMeetingPrivateTalkManager::OnHoldTalk] IPrivateTalkMenuController not found! userId:" + userId + " isHold:" + isHold.ToString());
                return;
            }

            Debug.Log("[VRMeetingPrivateTalkManager::OnHoldTalk] userId:" + userId + " isHold:" + isHold.ToString() + " isBusy:" + isBusy.ToString());

            IPrivateTalkMenuController privateTalkController = privateTalkMenuTable[userId];
            PrivateTalkStatus talkingStatus = isHold ? PrivateTalkStatus.HoldPrivateTalk : PrivateTalkStatus.StartPrivateTalk;
            privateTalkController.SetStatus(talkingStatus);
            if (isHold)
                StopVoiceChat(userId, privateTalkController.VoiceGroupId);
            else
                StartVoiceChat(userId, privateTalkController.VoiceGroupId);
            VRMeetingMultiplayerManager.instance.SendPrivateTalkStatusMessage(userId, talkingStatus);
        }

        /// <summary>
        /// Only sends the acceptance. The status stays ReceivedInvite until the inviter's establish
        /// message arrives and switches it to StartPrivateTalk. isBusy was already set when the
        /// invite was received.
        /// </summary>
        private void OnAllowTalk(string userId)     // Local user accept button pressed!
        {
            if (!privateTalkMenuTable.ContainsKey(userId))
            {
                Debug.LogError("[VRMeetingPrivateTalkManager::OnAllowTalk] IPrivateTalkMenuController not found! userId:" + userId);
                return;
            }
            Debug.Log("[VRMeetingPrivateTalkManager::OnAllowTalk] userId:" + userId + " isBusy:" + isBusy.ToString());

            VRMeetingMultiplayerManager.instance.SendPrivateTalkResponseMessage(userId, true);
        }

        /// <summary>
        /// Before a talk starts (ReceivedInvite or WaitingForResponse), closing sends a refusal,
        /// which the inviter shows as RejectedPrivateTalk. After that, closing stops speaking if
        /// active, removes the voice group, tells the peer ChannelDisconnected and closes.
        /// </summary>
        private void OnCloseMenu(string userId)     // Local user decline or close button pressed!
        {
            if (!privateTalkMenuTable.ContainsKey(userId)) {
                Debug.LogError("[VRMeetingPrivateTalkManager::OnCloseMenu] IPrivateTalkMenuController not found! userId:" + userId);
                return;
            }

            IPrivateTalkMenuController privateTalkController = privateTalkMenuTable[userId];
            Debug.Log("[VRMeetingPrivateTalkManager::OnCloseMenu] userId:" + userId + " talkStatus:" + privateTalkController.Status.ToString() + " isBusy:" + isBusy.ToString());
            if (privateTalkController.Status == PrivateTalkStatus.ReceivedInvite || privateTalkController.Status == PrivateTalkStatus.WaitingForResponse)
            {
                VRMeetingMultiplayerManager.instance.SendPrivateTalkResponseMessage(userId, false);
                StopContinueWaitResponse();
                StartCoroutine(CloseMenuCoroutine(userId, PrivateTalkStatus.ChannelDisconnected));
            }
            else
            {
                if (privateTalkController.Status == PrivateTalkStatus.StartPrivateTalk)
                {
                    StopVoiceChat(userId, privateTalkController.VoiceGroupId);
                }
                DisconnectVoiceChat(userId, privateTalkController.VoiceGroupId, true);

                VRMeetingMultiplayerManager.instance.SendPrivateTalkStatusMessage(userId, PrivateTalkStatus.ChannelDisconnected);
                StartCoroutine(CloseMenuCoroutine(userId, PrivateTalkStatus.ChannelDisconnected));
            }
        }

        /// <summary>
        /// Sets the close reason and a group id of 0 at once, so any later call on this user sees
        /// an empty group. It shows the reason for one second, then disables and closes the
        /// controller, clears isBusy and republishes the flag. The controller stays in the table
        /// for reuse.
        /// </summary>
        private IEnumerator CloseMenuCoroutine(string userId, PrivateTalkStatus closeReason)
        {
            Debug.Log("[VRMeetingPrivateTalkManager::CloseMenuCoroutine] userId:" + userId + " closeReason:" + closeReason.ToString());
            IPrivateTalkMenuController privateTalkController = privateTalkMenuTable[userId];
            privateTalkController.SetStatus(closeReason);
            privateTalkController.VoiceGroupId = 0;
            yield return new WaitForSeconds(1);
            privateTalkController.SetStatus(PrivateTalkStatus.Disabled);
            privateTalkController.Close();
            
            isBusy = false;
            SetUserPrivateTalking(isBusy || !isEnabled);
            Debug.Log("[VRMeetingPrivateTalkManager::CloseMenuCoroutine] End");
        }


        #region PrivateTalk Functionality
        /// <summary>
        /// Reapplies both effects to loaded and unloaded avatars. Effects are on for everyone
        /// except private partners whenever at least one partner exists.
        /// </summary>
        private void UpdatePrivateTalkState()
        {
            bool isEffectEnable = privateTalkUserList.Count > 0;
            Debug.Log("[VRMeetingPrivateTalkManager::UpdatePrivateTalkState] isEffectEnable:" + isEffectEnable.ToString());

            foreach (var kv in VRMeetingAvatarManager.instance.OtherPlayersAvatars)
            {
                UpdateAvatarVisualEffectState(kv.Key, kv.Value, isEffectEnable);
                UpdateAvatarVoiceEffectState(kv.Key, kv.Value, isEffectEnable);
            }
            foreach (var kv in VRMeetingAvatarManager.instance.UnloadedOtherPlayersAvatars)
            {
                UpdateAvatarVisualEffectState(kv.Key, kv.Value, isEffectEnable);
                UpdateAvatarVoiceEffectState(kv.Key, kv.Value, isEffectEnable);
            }
        }

        /// <summary>
        /// Partners are always shown without the effect; everyone else gets the effect only while
        /// some private talk is active.
        /// </summary>
        private void UpdateAvatarVisualEffectState(string userId, VRMeetingAvatar avatar, bool isEffectEnable)
        {
            if (privateTalkUserList.Contains(userId))
            {
                VRAvatarVisualEffectManager.instance.SetVisualEffectEnable(avatar, controllerType, false);
            }
            else
            {
                VRAvatarVisualEffectManager.instance.SetVisualEffectEnable(avatar, controllerType, isEffectEnable);
            }
        }

        /// <summary>
        /// For example, while talking to A with B also in the room, A gets volume 1 with the effect
        /// flag set and B gets volume 0.1 with the effect on. After the talk stops, B returns to
        /// volume 1 with the effect off.
        /// </summary>
        private void UpdateAvatarVoiceEffectState(string userId, VRMeetingAvatar avatar, bool isEffectEnable)
        {
            if (privateTalkUserList.Contains(userId))
            {
                VRAvatarVoiceEffectManager.instance.SetVoiceEffectEnable(userId, voiceEffectType, 1, true);
            }
            else
            {
                float volume = isEffectEnable ? 0.1f : 1;
                VRAvatarVoiceEffectManager.instance.SetVoiceEffectEnable(userId, voiceEffectType, volume, isEffectEnable);
            }
        }

        /// <summary>
        /// As master, it creates a new group and writes its id into the controller, returning false
        /// if no group could be created. As listener, it needs the non-zero id delivered in the
        /// establish message, since 0 means "no group" throughout this class, and joins that group
        /// to listen.
        /// </summary>
        private bool EstablishVoiceChat(string targetUserId, IPrivateTalkMenuController privateTalkController, bool isMaster)
        {
            Debug.Log("[VRMeetingPrivateTalkManager::EstablishVoiceChat] userId:" + targetUserId + " talkStatus:" + 
                privateTalkController.Status.ToString() + " isMaster:" + isMaster.ToString());

            if (isMaster)
            {
                if (!VRMeetingVoiceChatManager.instance.CreateVoiceGroup(out privateTalkController.VoiceGroupId))
                {
                    Debug.LogError("[VRMeetingPrivateTalkManager::EstablishVoiceChat] Voice group id run out! userId:" + targetUserId);
                    return false;
                }
            }
            else
            {
                if (privateTalkController.VoiceGroupId == 0)
                {
                    Debug.LogError("[VRMeetingPrivateTalkManager::EstablishVoiceChat] Invalid voice groupId! userId:" + targetUserId +
                        " groupId:" + privateTalkController.VoiceGroupId.ToString());
                    return false;
                }
                VRMeetingVoiceChatManager.instance.StartListeningToGroup(privateTalkController.VoiceGroupId);
            }

            return true;
        }

        /// <summary>
        /// Speaks into the group only for a non-zero id. The user is added to the list at most
        /// once, and effects are refreshed on the first add. PrivateTalkStartEvent is raised in
        /// every case, even for a duplicate.
        /// </summary>
        private void StartVoiceChat(string targetUserId, byte voiceGroupId)
        {
            Debug.Log("[VRMeetingPrivateTalkManager::StartVoiceChat] userId:" + targetUserId + " voiceGroupId:" + voiceGroupId.ToString());
            if (voiceGroupId == 0)
            {
                Debug.LogError("[VRMeetingPrivateTalkManager::StartVoiceChat] Invalid voice groupId! userId:" + targetUserId + " groupId:" + voiceGroupId.ToString());
            }
            else
            {
                VRMeetingVoiceChatManager.instance.StartSpeakingToGroup(voiceGroupId);
            }

            if (privateTalkUserList.Contains(targetUserId))
            {
                Debug.LogError("[VRMeetingPrivateTalkManager::StartVoiceChat] Duplicate userId:" + targetUserId);
            }
            else
            {
                privateTalkUserList.Add(targetUserId);
                UpdatePrivateTalkState();
            }

            EventBus.TriggerEvent(new PrivateTalkStartEvent(targetUserId));
        }

        /// <summary>
        /// Mirror of StartVoiceChat. It stops speaking for a non-zero id, removes the user and
        /// refreshes effects if present, and always raises PrivateTalkStopEvent.
        /// </summary>
        private void StopVoiceChat(string targetUserId, byte voiceGroupId)
        {
            Debug.Log("[VRMeetingPrivateTalkManager::StartVoiceChat] userId:" + targetUserId + " voiceGroupId:" + voiceGroupId.ToString());
            if (voiceGroupId == 0)
            {
                Debug.LogError("[VRMeetingPrivateTalkManager::StopVoiceChat] Invalid voice groupId! userId:" + targetUserId + " groupId:" + voiceGroupId.ToString());
            }
            else
            {
                VRMeetingVoiceChatManager.instance.StopSpeakingToGroup(voiceGroupId);
            }

            if (!privateTalkUserList.Contains(targetUserId))
            {
                Debug.LogError("[VRMeetingPrivateTalkManager::StopVoiceChat] UserId not found:" + targetUserId);
            }
            else
            {
                privateTalkUserList.Remove(targetUserId);
                UpdatePrivateTalkState();
            }

            EventBus.TriggerEvent(new PrivateTalkStopEvent(targetUserId));
        }

        /// <summary>
        /// A group id of 0 means there is nothing to leave. The master removes the group and a
        /// listener stops listening. Callers stop speaking before calling this while the group id
        /// is still set.
        /// </summary>
        private void DisconnectVoiceChat(string targetUserId, byte voiceGroupId, bool isMaster)
        {
            Debug.Log("[VRMeetingPrivateTalkManager::DisconnectVoiceChat] userId:" + targetUserId + " voiceGroupId:" + voiceGroupId.ToString() +
                " isMaster:" + isMaster.ToString());
            if (voiceGroupId == 0)
            {
                Debug.LogError("[VRMeetingPrivateTalkManager::DisconnectVoiceChat] Invalid voice groupId! userId:" + targetUserId + " voiceGroupId:" + voiceGroupId.ToString());
                return;
            }

            if (isMaster)
            {
                VRMeetingVoiceChatManager.instance.RemoveVoiceGroup(voiceGroupId);
            }
            else
            {
                VRMeetingVoiceChatManager.instance.StopListeningToGroup(voiceGroupId);
            }
        }
        #endregion

        /// <summary>
        /// Returns true when the user should not be invited: an offline status, an excluded non-VR
        /// device, the GhostAlpha effect, or a true InPrivateTalk flag in the room properties. A
        /// user who is not found online, or who has no published entry or flag, returns false. The
        /// cast expects the entry shape written by SetUserPrivateTalking.
        /// </summary>
        private bool GetUserPrivateTalking(string userId)
        {
            var user = VRMeetingDataManager.instance.UsersData.GetOnlineUser(userId);
            if(user == null)
            {
                return false;
            }
            if (user.Status == Users.UserStatus.Offline)
            {
                return true;
            }
            if(isViewerModeUserExcluded && NoneVRPlayerUtils.IsNoneVRDevice(user.HeadSetDevice))
            {
                return true;
            }

            VRAvatarVisualEffectManager.VisualEffectType effectType = VRAvatarVisualEffectManager.instance.GetUserVisualEffect(userId);
            if(effectType == VRAvatarVisualEffectManager.VisualEffectType.GhostAlpha)
            {
                return true;
            }

            Dictionary<string, object> roomProperties = VRMeetingVoiceChatManager.instance.GetRoomProperties();
            if (!roomProperties.ContainsKey(userId))
            {
                return false;
            }

            Dictionary<string, object> playerProperties = (Dictionary<string, object>)roomProperties[userId];
            if (!playerProperties.ContainsKey(InPrivateTalk))
            {
                return false;
            }
            else
            {
                return (bool)playerProperties[InPrivateTalk];
            }
        }

        /// <summary>
        /// Updates the local user's existing property entry in place, keeping its other keys, or
        /// creates a new entry. Only that one entry is sent to SetRoomProperties.
        /// </summary>
        private void SetUserPrivateTalking(bool isTalking)
        {
            Debug.Log("[VRMeetingPrivateTalkManager::SetUserPrivateTalking] isTalking:" + isTalking.ToString());
            string userId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            Dictionary<string, object> roomProperties = VRMeetingVoiceChatManager.instance.GetRoomProperties();
            Dictionary<string, object> playerProperties;
            if (roomProperties.ContainsKey(userId))
            {
                playerProperties = (Dictionary<string, object>)roomProperties[userId];
                if (playerProperties.ContainsKey(InPrivateTalk))
                {
                    playerProperties[InPrivateTalk] = isTalking;
                }
                else {
                    playerProperties.Add(InPrivateTalk, isTalking);
                }
            }
            else
            {
                playerProperties = new Dictionary<string, object>();
                playerProperties.Add(InPrivateTalk, isTalking);
            }

            VRMeetingVoiceChatManager.instance.SetRoomProperties(new Dictionary<string, object>() { { userId, playerProperties } });
        }

        /// <summary>
        /// True while at least one partner is being spoken to; a talk on hold does not count.
        /// </summary>
        public bool IsPrivateTalking()
        {
            if (privateTalkUserList.Count <= 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// True only for users currently in privateTalkUserList, so held talks return false.
        /// </summary>
        public bool IsPrivateTalkTargetUser(string userId)
        {
            return privateTalkUserList.Contains(userId);
        }

        #region Debug Function

        /// <summary>
        /// Debug readout of the effect type assigned to this manager's controller type.
        /// </summary>
        private VRAvatarVisualEffectManager.VisualEffectType CurrentVisualEffect
        {
            get {
                return VRAvatarVisualEffectManager.instance.GetVisualEffectByControllerType(controllerType);
            }
        }

        /// <summary>
        /// Empties the partner list so every avatar is first given the "no talk" state. It then
        /// triggers the effect switch, restores the partners and reapplies, so the new effect type
        /// appears on avatars that already had one.
        /// </summary>
        private void SwitchVisualEffect()
        {
            List<string> tempList = new List<string>(privateTalkUserList);
            privateTalkUserList.Clear();
            UpdatePrivateTalkState();

            EventBus.TriggerEvent(new DebugSwitchAvatarVisualEffectEvent(VRAvatarVisualEffectManager.ControllerType.Private));

            privateTalkUserList.AddRange(tempList);
            UpdatePrivateTalkState();
        }

        #endregion
    }
}
