/*
 * Turns in-meeting events into short toast notifications. Start registers a handler for each event
 * on the EventBus. Each handler builds a notification object through a prefab factory method, sets
 * its controller's text, icon, duration and callbacks, and passes it to OnNotificationLoaded,
 * which files it into a VR list or a viewer list. In VR the factories instantiate a prefab under
 * the notification group transform. In non-VR mode the platform-aware factories raise a request
 * event and return the UI that the viewer menu sends back into tempViewerNotificationUi. Button
 * notifications are persistent: one stays pinned at the top, and later ones wait in a queue that
 * is drained when it is confirmed or closed.
 */
namespace VRMeeting
{
    using CommonComponent;
    using Events;
    using Events.AssembleGroup;
    using FriendGraph;
    using System;
    using System.Collections.Generic;
    using Users;
    using VRMeeting.AddressBook;
    using VRMeeting.Events.AvatarEvents;
    using VRMeeting.Events.FriendGraph;
    using VRMeeting.Events.Multiplayer;
    using VRMeeting.Events.NetworkMonitor;
    using VRMeeting.Events.NotificationEvents;
    using VRMeeting.Events.SafeZone;
    using VRMeeting.Events.UsersProfile;
    using VRMeeting.Events.ViewerMode;
    using VRMeeting.Events.VFBResourceCapacity;
    using VRMeeting.Events.WebRequest;
    using VRMeeting.TimeUtils;
    using VRMeeting.Altatro.VFB.Events;
    using VRMeeting.Data;
    using VRMeeting.Altatro.DynamicSession;
    using UnityEngine;
    using VRMeeting.Notification;

    public class ParticipantInfoDevice : MonoBehaviour
    {
        const string DebugMessageHeader = "[ParticipantInfoDevice]";

        /// <summary>
        /// Cap on entries per list, enforced in OnNotificationLoaded. It starts at 3 for VR; Start
        /// lowers it to 1 on a mobile phone viewer or 2 on other non-VR platforms. Because the
        /// field is static, a value set by one instance carries over to every later instance in the
        /// same run, and nothing here raises it again.
        /// </summary>
        static int MaxNotificationCount = 3;

        /// <summary>
        /// Default lifetime handed to notification controllers. Event-driven omni common, countdown
        /// and assemble group toasts fall back to it only when their event's duration is zero or
        /// less.
        /// </summary>
        static readonly float DisplayDuration = 3f;
        /// <summary>
        /// Lerp factor applied once per frame in Update, so an item covers 10% of its remaining
        /// distance each frame. It is not scaled by frame time, so the easing speed follows the
        /// frame rate and slows as the item nears its target.
        /// </summary>
        static readonly float NotificationMovingSpeed = 0.1f;

        /// <summary>
        /// Local position of the newest VR entry (index 0) under the notification group transform,
        /// and the spot where every factory places a freshly instantiated prefab before
        /// UpdateNotificationOffset assigns its final slot.
        /// </summary>
        static readonly Vector3 LayoutOffset = new Vector3(0f, -0.29f, 0f);
        /// <summary>
        /// Step added per list index: entry i targets LayoutOffset + ItemOffset * i, so index 2
        /// targets (0, -0.29 - 0.22, 0) = (0, -0.51, 0).
        /// </summary>
        static readonly Vector3 ItemOffset = new Vector3(0f, -0.11f, 0f);

        /// <summary>
        /// Pairs a shown notification object with the local position it should ease toward and a
        /// flag for the persistent button notification that OnNotificationLoaded keeps at index 0.
        /// </summary>
        class NotificationItem
        {
            public GameObject notificationObj;
            /// <summary>
            /// Set only by UpdateNotificationOffset, which walks the VR list alone. Viewer entries
            /// keep the default zero vector, and Update never moves them.
            /// </summary>
            public Vector3 targetOffset;
            public bool isPersistent;

            public NotificationItem(GameObject notificationObj)
            {
                this.notificationObj = notificationObj;
            }

            public NotificationItem(GameObject notificationObj, bool isPersistent)
            {
                this.notificationObj = notificationObj;
                this.isPersistent = isPersistent;
            }
        }

        /// <summary>
        /// VR entries, newest first. Index 0 holds the persistent entry while one is shown,
        /// otherwise the newest toast. The last entry is the oldest and is the one trimmed when the
        /// count passes MaxNotificationCount.
        /// </summary>
        List<NotificationItem> notifications = new List<NotificationItem>();
        /// <summary>
        /// Same ordering rules as the VR list, for objects whose controller reports a non-VR target
        /// mode. Their on-screen order comes from sibling index under the menu's parent, not from
        /// targetOffset.
        /// </summary>
        List<NotificationItem> viewerNotifications = new List<NotificationItem>();

        /// <summary>
        /// Button notification events that arrived while a persistent notification was showing.
        /// ProcessNextPersisteneNotification drains them in arrival order after the current one is
        /// confirmed or closed.
        /// </summary>
        Queue<CreateOmniCommonButtonNotificationEvent> createOmniCommonButtonNotificationEventQueue = new Queue<CreateOmniCommonButtonNotificationEvent>();

        /// <summary>
        /// Prefab for general toasts, instantiated by AddNotification, AddUserJoinNotification and
        /// AddRoomFullNotification in VR. Each prefab field below feeds exactly one creating
        /// method.
        /// </summary>
        [SerializeField]
        GameObject notificationPrefab;

        [SerializeField]
        GameObject keyboardNotificationPrefab;

        [SerializeField]
        GameObject connectionStatusNotificationPrefab;

        [SerializeField]
        GameObject groupChatNotificationPrefab;

        [SerializeField]
        GameObject addressbookNotificationPrefab;

        [SerializeField]
        GameObject networkWarningNotificationPrefab;

        /// <summary>
        /// Prefab behind CreateOmniCommonNotification, which most status, warning and location
        /// handlers use for VR.
        /// </summary>
        [SerializeField]
        GameObject vfbCommonNotificationPrefab;

        [SerializeField]
        GameObject omniCommonButtonNotificationPrefab;

        //Viewer
        bool attendeeMaxNotificed;

        /// <summary>
        /// Meeting type looked up by room token in ShowLocationNotificationByMeetingType. It is
        /// compared against the manager's container, persistent and dynamic constants to choose the
        /// location text.
        /// </summary>
        string currentRoomType;

        /// <summary>
        /// Name placed in the last location toast: the meeting name, or the topic of the dynamic
        /// session running at join time.
        /// </summary>
        string currentRoomName;

        /// <summary>
        /// Reset to false before the dynamic session request is sent. The success callback sets it
        /// when the current time falls inside a session and then reads it to pick the message.
        /// </summary>
        bool isSessionInUse;

        /// <summary>
        /// Reply slot for the viewer menu request. OnViewerModeReturnNotificationMenuEvent stores
        /// the controller here, and the non-VR branch of each platform-aware factory returns its
        /// gameObject right after triggering the request. The reply must therefore be handled
        /// during TriggerEvent for the returned object to be the one just asked for.
        /// </summary>
        IParticipantInfoNotificationController tempViewerNotificationUi;

        /// <summary>
        /// Weak-network toast from OnNetworkMonitorShowWarningToast, kept so that a later event
        /// with isShow false can remove it.
        /// </summary>
        GameObject networkMonitorWarningToastGameObject;

        /// <summary>
        /// Sent friend requests captured on FriendGraphSentFriendBeforeRequestChanged.
        /// OnFriendGraphFriendListChanged matches new friends against these by Iri to find accepted
        /// requests and clears the list after a full pass.
        /// </summary>
        List<IUserRelationship> tmpSendFriendRequestList = new List<IUserRelationship>();

        /// <summary>
        /// Registers every handler, sets the per-list cap for the current platform, shows the
        /// visitor greeting for someone else's personal office, and finally raises the location
        /// toast.
        /// </summary>
        void Start()
        {
            //Viewer
            EventBus.StartListeningEvent<OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoom);
            // Registration has to come before the ShowLocationNotificationByMeetingType call at
            // the end of Start. That method raises CreateOmniCommonNotificationEvent, and the
            // event needs OnCreateOmniCommonNotificationEvent registered to become a toast. Each
            // entry here has a matching StopListeningEvent in OnDestroy, so a new event needs both
            // lines.
            EventBus.StartListeningEvent<KeyboardNotificationEvent>(AddKeyboardNotification);
            EventBus.StartListeningEvent<DenySomeoneToMyOfficeEvent>(OnDenySomeoneToMyOffice);
            EventBus.StartListeningEvent<SafeZoneNotificationEvent>(OnSafeZoneNotification);
            EventBus.StartListeningEvent<SomeoneCancelToMyOfficeEvent>(OnSomeoneCancelToMyOfficeEvent);
            EventBus.StartListeningEvent<FriendGraphReceivedFriendRequestChanged>(OnFriendGraphReceivedFriendRequestChanged);
            EventBus.StartListeningEvent<FriendGraphSentFriendBeforeRequestChanged>(OnFriendGraphSentFriendBeforeRequestChanged);
            EventBus.StartListeningEvent<FriendGraphFriendListChanged>(OnFriendGraphFriendListChanged);
            EventBus.StartListeningEvent<FriendGraphNoteChanged>(OnFriendGraphNoteChanged);
            EventBus.StartListeningEvent<WebRequestCheckWebRequestSuccessEvent>(OnWebRequestCheckWebRequestSuccessEvent);
            EventBus.StartListeningEvent<WebRequestCheckWebRequestFailedEvent>(OnWebRequestCheckWebRequestFailedEvent);
            EventBus.StartListeningEvent<LargeAvatarFileWarningEvent>(OnLargeAvatarFileWarningEvent);
            EventBus.StartListeningEvent<AcceptInstantInviteFailedEvent>(OnAcceptInstantInviteFailed);
            EventBus.StartListeningEvent<MeetingRoomFullEvent>(OnMeetingRoomFullEvent);
            EventBus.StartListeningEvent<NetworkMonitorShowWarningToastEvent>(OnNetworkMonitorShowWarningToast);
            EventBus.StartListeningEvent<PlayerReJoinedRoomShowToastEvent>(OnPlayerReJoinedRoomShowToast);
            EventBus.StartListeningEvent<ViewerModeReturnNotificationMenuEvent>(OnViewerModeReturnNotificationMenuEvent);
            EventBus.StartListeningEvent<VFBResourceCapacityUsageWarningEvent>(OnVFBResourceCapacityUsageWarningEvent);
            EventBus.StartListeningEvent<InvitationSentEvent>(OnInvitationSentEvent);
            EventBus.StartListeningEvent<InvitationSentResponseEvent>(OnInvitationSentResponseEvent);
            EventBus.StartListeningEvent<VisitFriendSpaceFullEvent>(OnVisitFriendSpaceFullEvent);
            EventBus.StartListeningEvent<FriendRequestAcceptEvent>(OnFriendRequestAcceptEvent);
            EventBus.StartListeningEvent<FriendRequestRejectEvent>(OnFriendRequestRejectEvent);
            EventBus.StartListeningEvent<FriendRequestSentEvent>(OnFriendRequestSentEvent);
            EventBus.StartListeningEvent<VfbCreateSessionCompleteNotificationEvent>(OnVfbCreateSessionCompleteNotificationEvent);
            EventBus.StartListeningEvent<CreateOmniCommonNotificationEvent>(OnCreateOmniCommonNotificationEvent);
            EventBus.StartListeningEvent<CreateOmniCommonButtonNotificationEvent>(OnCreateOmniCommonButtonNotificationEvent);
            EventBus.StartListeningEvent<CreateOmniCommonCountdownNotificationEvent>(OnCreateOmniCommonCountdownNotificationEvent);
            EventBus.StartListeningEvent<FriendGraphChatMuteCallbackEvent>(OnFriendGraphChatMuteCallbackEvent);
            EventBus.StartListeningEvent<FriendGraphChatUnmuteCallbackEvent>(OnFriendGraphChatUnmuteCallbackEvent);
            EventBus.StartListeningEvent<SelectChatRoomMemberFullEvent>(OnSelectChatRoomMemeberFullEvent);
            EventBus.StartListeningEvent<CreateAssembleGroupNotificationEvent>(OnCreateAssembleGroupNotificationEvent);
            EventBus.StartListeningEvent<FriendGraphChatSentInvitationCallbackEvent>(OnFriendGraphChatSentInvitationCallbackEvent);

            // Shrinks the cap for non-VR platforms: a mobile phone viewer shows 1 notification per
            // list, other non-VR platforms 2. In VR the static value is left as it is.
            if (VRSystem.instance.IsNonVRMode)
            {
                Debug.Log(DebugMessageHeader + "[Start] IsNonVRMode");
                if (VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.MobilePhone)
                {
                    Debug.Log(DebugMessageHeader + "[Start] MobilePhone, MaxNotificationCount = 1");
                    MaxNotificationCount = 1;
                }
                else
                {
                    Debug.Log(DebugMessageHeader + "[Start] Not MobilePhone, MaxNotificationCount = 2");
                    MaxNotificationCount = 2;
                }
            }

            // Runs only for a visitor: the room must be a personal office and the signed-in
            // account must not be its creator.
            if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice && !SocialManager.instance.IsSignInAccount(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator))
            {
                // The owner name comes first from the online user flagged as room owner. If no one
                // online carries that flag, the empty result switches to the creator's friend name
                // from the address book.
                string ownerName = GetPersonalOfficeOwnerName();
                if (string.IsNullOrEmpty(ownerName))
                {
                    ownerName = VRMeetingAddressBookDataManager.instance.GetFriendNameByAccountId(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator);
                }
                // AddNotification is called without checkPlatform, so this always instantiates the
                // VR prefab. The load callback passes isUserJoinRoom true, which also raises
                // UserJoinNotificationShownEvent. The dismiss callback removes and destroys the
                // object.
                var tempGo = AddNotification();
                tempGo.GetComponent<IParticipantInfoNotificationController>().SetPersonalOfficeNotification("STRING_PersonalOffice_Notification_Attendee_AttendeeInOffice", new string[] { ownerName }, VRMeetingDataManager.instance.UsersData.Me, DisplayDuration, () => { OnNotificationLoaded(tempGo, true); }, () => { RemoveAndDestroyNotification(tempGo); });
            }

            ShowLocationNotificationByMeetingType();
        }

        /// <summary>
        /// Tears down in two steps. First every tracked notification is destroyed and both lists
        /// are emptied. Then each handler Start registered is unregistered; if a call were missing,
        /// the bus would keep a delegate to this destroyed component.
        /// </summary>
        void OnDestroy()
        {
            RemoveAndDestroyAllNotification();

            //Viewer
            EventBus.StopListeningEvent<OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoom);
            EventBus.StopListeningEvent<KeyboardNotificationEvent>(AddKeyboardNotification);
            EventBus.StopListeningEvent<DenySomeoneToMyOfficeEvent>(OnDenySomeoneToMyOffice);
            EventBus.StopListeningEvent<SafeZoneNotificationEvent>(OnSafeZoneNotification);
            EventBus.StopListeningEvent<SomeoneCancelToMyOfficeEvent>(OnSomeoneCancelToMyOfficeEvent);
            EventBus.StopListeningEvent<FriendGraphReceivedFriendRequestChanged>(OnFriendGraphReceivedFriendRequestChanged);
            EventBus.StopListeningEvent<FriendGraphSentFriendBeforeRequestChanged>(OnFriendGraphSentFriendBeforeRequestChanged);
            EventBus.StopListeningEvent<FriendGraphFriendListChanged>(OnFriendGraphFriendListChanged);
            EventBus.StopListeningEvent<FriendGraphNoteChanged>(OnFriendGraphNoteChanged);
            EventBus.StopListeningEvent<WebRequestCheckWebRequestSuccessEvent>(OnWebRequestCheckWebRequestSuccessEvent);
            EventBus.StopListeningEvent<WebRequestCheckWebRequestFailedEvent>(OnWebRequestCheckWebRequestFailedEvent);
            EventBus.StopListeningEvent<LargeAvatarFileWarningEvent>(OnLargeAvatarFileWarningEvent);
            EventBus.StopListeningEvent<AcceptInstantInviteFailedEvent>(OnAcceptInstantInviteFailed);
            EventBus.StopListeningEvent<MeetingRoomFullEvent>(OnMeetingRoomFullEvent);
            EventBus.StopListeningEvent<NetworkMonitorShowWarningToastEvent>(OnNetworkMonitorShowWarningToast);
            EventBus.StopListeningEvent<PlayerReJoinedRoomShowToastEvent>(OnPlayerReJoinedRoomShowToast);
            EventBus.StopListeningEvent<ViewerModeReturnNotificationMenuEvent>(OnViewerModeReturnNotificationMenuEvent);
            EventBus.StopListeningEvent<VFBResourceCapacityUsageWarningEvent>(OnVFBResourceCapacityUsageWarningEvent);
            EventBus.StopListeningEvent<InvitationSentEvent>(OnInvitationSentEvent);
            EventBus.StopListeningEvent<InvitationSentResponseEvent>(OnInvitationSentResponseEvent);
            EventBus.StopListeningEvent<VisitFriendSpaceFullEvent>(OnVisitFriendSpaceFullEvent);
            EventBus.StopListeningEvent<FriendRequestAcceptEvent>(OnFriendRequestAcceptEvent);
            EventBus.StopListeningEvent<FriendRequestRejectEvent>(OnFriendRequestRejectEvent);
            EventBus.StopListeningEvent<FriendRequestSentEvent>(OnFriendRequestSentEvent);
            EventBus.StopListeningEvent<VfbCreateSessionCompleteNotificationEvent>(OnVfbCreateSessionCompleteNotificationEvent);
            EventBus.StopListeningEvent<CreateOmniCommonNotificationEvent>(OnCreateOmniCommonNotificationEvent);
            EventBus.StopListeningEvent<CreateOmniCommonButtonNotificationEvent>(OnCreateOmniCommonButtonNotificationEvent);
            EventBus.StopListeningEvent<CreateOmniCommonCountdownNotificationEvent>(OnCreateOmniCommonCountdownNotificationEvent);
            EventBus.StopListeningEvent<FriendGraphChatMuteCallbackEvent>(OnFriendGraphChatMuteCallbackEvent);
            EventBus.StopListeningEvent<FriendGraphChatUnmuteCallbackEvent>(OnFriendGraphChatUnmuteCallbackEvent);
            EventBus.StopListeningEvent<SelectChatRoomMemberFullEvent>(OnSelectChatRoomMemeberFullEvent);
            EventBus.StopListeningEvent<CreateAssembleGroupNotificationEvent>(OnCreateAssembleGroupNotificationEvent);
            EventBus.StopListeningEvent<FriendGraphChatSentInvitationCallbackEvent>(OnFriendGraphChatSentInvitationCallbackEvent);
        }

        /// <summary>
        /// Eases each VR entry toward its targetOffset once per frame and snaps it into place once
        /// it is within 0.1 units. Viewer entries are not touched.
        /// </summary>
        void Update()
        {
            foreach (var item in notifications)
            {
                // The 0.1 snap distance is just under one ItemOffset step of 0.11. For example, an
                // entry at y -0.29 retargeted to -0.40 moves to -0.301 on the first frame, which
                // leaves 0.099, and snaps to -0.40 on the next frame.
                if (Vector3.Distance(item.targetOffset, item.notificationObj.transform.localPosition) < 0.1f)
                {
                    item.notificationObj.transform.localPosition = item.targetOffset;
                }
                else
                {
                    item.notificationObj.transform.localPosition = Vector3.Lerp(item.notificationObj.transform.localPosition, item.targetOffset, NotificationMovingSpeed);
                }
            }
        }

        /// <summary>
        /// Shows the session-full error. checkPlatform true lets non-VR mode use the viewer menu's
        /// UI. The controller's TargetMode then decides whether the VR or the viewer omni common
        /// controller is configured; most omni common handlers below repeat this pattern.
        /// </summary>
        void OnMeetingRoomFullEvent(MeetingRoomFullEvent theEvent)
        {
            Debug.Log(DebugMessageHeader + "[OnMeetingRoomFullEvent][Enter]");
            var tempGo = CreateOmniCommonNotification(true);
            var tempMessage = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Notification_Error_JoinSessionFull");
            // The null branches only log. No object is listed or destroyed on those paths.
            if (tempGo != null)
            {
                var item = tempGo.GetComponent<IParticipantInfoNotificationController>();
                if (item != null)
                {
                    if (item.TargetMode == NotificationVisibleTargetMode.VR)
                    {
                        tempGo.GetComponent<OmniCommonNotificationController>().SetNotificationInfo(OmniCommonNotificationView.NotificationIcon.Error, tempMessage, DisplayDuration, () => { RemoveAndDestroyNotification(tempGo); });
                    }
                    else
                    {
                        tempGo.GetComponent<ViewerOmniCommonNotificationController>().SetNotificationInfo(OmniCommonNotificationView.NotificationIcon.Error, tempMessage, DisplayDuration, () => { RemoveAndDestroyNotification(tempGo); });
                    }
                    // Added to the list after its text is set, with isUserJoinRoom false so that
                    // no join event is raised.
                    OnNotificationLoaded(tempGo, false);
                }
                else
                {
                    Debug.LogError("[ParticipantInfoDevice][OnMeetingRoomFullEvent] Unexpected case, UI script is null.");
                }
            }
            else
            {
                Debug.LogError("[ParticipantInfoDevice][OnMeetingRoomFullEvent] Unexpected case, UI is null.");
            }
            Debug.Log(DebugMessageHeader + "[OnMeetingRoomFullEvent][Leave]");
        }

        /// <summary>
        /// Tells the office owner that a visitor's request was denied, naming the user carried by
        /// the event. Unlike most personal office handlers, it does not check that the signed-in
        /// account is the room creator.
        /// </summary>
        void OnDenySomeoneToMyOffice(DenySomeoneToMyOfficeEvent theEvent)
        {
            var tempGo = AddNotification();
            tempGo.GetComponent<IParticipantInfoNotificationController>().SetPersonalOfficeNotification("STRING_PersonalOffice_Notification_Owner_RequestDeny", new string[] { theEvent.theUser.Profile.Name }, theEvent.theUser, DisplayDuration, () => { OnNotificationLoaded(tempGo, true); }, () => { RemoveAndDestroyNotification(tempGo); });
        }

        /// <summary>
        /// A missed visitor request is shown only to the room creator, and not while their status
        /// is Do Not Disturb.
        /// </summary>
        void OnSomeoneCancelToMyOfficeEvent(SomeoneCancelToMyOfficeEvent theEvent)
        {
            if (!SocialManager.instance.IsSignInAccount(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator))
            {
                return;
            }

            if (VRMeetingDataManager.instance.UsersData.Me.Status == UserStatus.DoNotDisturb)
            {
                Debug.Log("[ParticipantInfoDevice][OnSomeoneCancelToMyOfficeEvent] Current status is Do Not Disturb. Do not show toast.");
                return;
            }

            var tempGo = AddNotification();
            tempGo.GetComponent<IParticipantInfoNotificationController>().SetPersonalOfficeNotification("STRING_PersonalOffice_Notification_Missed_User_Request", new string[] { theEvent.theUser.Profile.Name }, theEvent.theUser, DisplayDuration, () => { OnNotificationLoaded(tempGo, true); }, () => { RemoveAndDestroyNotification(tempGo); });
        }

        void OnInvitationSentEvent(InvitationSentEvent theEvent)
        {
            // This creator gate recurs in several handlers below. The toast appears only when the
            // signed-in account created the current room, so visitors in someone else's room see
            // nothing.
            if (!SocialManager.instance.IsSignInAccount(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator))
            {
                return;
            }

            var theData = theEvent.theUser;
            var tempGo = AddNotification();
            tempGo.GetComponent<IParticipantInfoNotificationController>().SetPersonalOfficeInvitationSentNotification(theData, DisplayDuration, () => { OnNotificationLoaded(tempGo, false); }, () => { RemoveAndDestroyNotification(tempGo); });
        }

        /// <summary>
        /// No creator gate: the response toast is shown in any room, and the controller builds it
        /// from the event's user and message key.
        /// </summary>
        void OnInvitationSentResponseEvent(InvitationSentResponseEvent theEvent)
        {
            var theData = theEvent.theUser;
            var tempGo = AddNotification();
            tempGo.GetComponent<IParticipantInfoNotificationController>().SetPersonalOfficeInvitationSentResponseNotification(theData, theEvent.theMessageKey, DisplayDuration, () => { OnNotificationLoaded(tempGo, false); }, () => { RemoveAndDestroyNotification(tempGo); });
        }

        /// <summary>
        /// Creator-only toast that a friend's space is full. The controller receives the user and
        /// the event's message key.
        /// </summary>
        void OnVisitFriendSpaceFullEvent(VisitFriendSpaceFullEvent theEvent)
        {
            if (!SocialManager.instance.IsSignInAccount(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator))
            {
                return;
            }

            var theData = theEvent.theUser;
            var tempGo = AddNotification();
            tempGo.GetComponent<IParticipantInfoNotificationController>().SetPersonalOfficeVisitFriendSpaceFullEventNotification(theData, theEvent.theMessageKey, DisplayDuration, () => { OnNotificationLoaded(tempGo, false); }, () => { RemoveAndDestroyNotification(tempGo); });
        }

        void OnFriendRequestAcceptEvent(FriendRequestAcceptEvent theEvent)
        {
            if (!SocialManager.instance.IsSignInAccount(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator))
            {
                return;
            }

            var theData = theEvent.theUser;
            var tempGo = AddNotification();
            tempGo.GetComponent<IParticipantInfoNotificationController>().SetFriendRequestAcceptNotification(theData, DisplayDuration, () => { OnNotificationLoaded(tempGo, false); }, () => { RemoveAndDestroyNotification(tempGo); });
        }

        void OnFriendRequestRejectEvent(FriendRequestRejectEvent theEvent)
        {
            if (!SocialManager.instance.IsSignInAccount(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator))
            {
                return;
            }

            var theData = theEvent.theUser;
            var tempGo = AddNotification();
            tempGo.GetComponent<IParticipantInfoNotificationController>().SetFriendRequestRejectNotification(theData, DisplayDuration, () => { OnNotificationLoaded(tempGo, false); }, () => { RemoveAndDestroyNotification(tempGo); });
        }

        void OnFriendRequestSentEvent(FriendRequestSentEvent theEvent)
        {
            if (!SocialManager.instance.IsSignInAccount(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator))
            {
                return;
            }

            var theData = theEvent.theUser;
            var tempGo = AddNotification();
            tempGo.GetComponent<IParticipantInfoNotificationController>().SetFriendRequestSentNotification(theData, DisplayDuration, () => { OnNotificationLoaded(tempGo, false); }, () => { RemoveAndDestroyNotification(tempGo); });
        }

        /// <summary>
        /// The mute confirmation uses the address book prefab and never goes through
        /// OnNotificationLoaded. It is therefore not counted against MaxNotificationCount, not
        /// moved by Update and not in either list; only its own dismiss callback destroys it.
        /// </summary>
        void OnFriendGraphChatMuteCallbackEvent(FriendGraphChatMuteCallbackEvent theEvent)
        {
            var tempGo = CreateAddressbookNotification();
            var notificationController = tempGo.GetComponent<AddressbookNotificationController>();
            var notificationView = notificationController.GetComponent<AddressbookNotificationView>();
            notificationController.SetAddressbookNotificationInfo(AddressbookNotificationView.NotificationIcon.Mute, theEvent.theMessage, DisplayDuration, () => { RemoveAndDestroyNotification(tempGo); });
        }

        /// <summary>
        /// Mirror of the mute handler with the Unmute icon; the same tracking rules apply.
        /// </summary>
        void OnFriendGraphChatUnmuteCallbackEvent(FriendGraphChatUnmuteCallbackEvent theEvent)
        {
            var tempGo = CreateAddressbookNotification();
            var notificationController = tempGo.GetComponent<AddressbookNotificationController>();
            var notificationView = notificationController.GetComponent<AddressbookNotificationView>();
            notificationController.SetAddressbookNotificationInfo(AddressbookNotificationView.NotificationIcon.Unmute, theEvent.theMessage, DisplayDuration, () => { RemoveAndDestroyNotification(tempGo); });
        }

        /// <summary>
        /// Creator-only toast for a group chat invitation. The controller receives the whole chat
        /// and the event's message key.
        /// </summary>
        void OnFriendGraphChatSentInvitationCallbackEvent(FriendGraphChatSentInvitationCallbackEvent theEvent)
        {
            if (!SocialManager.instance.IsSignInAccount(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator))
            {
                return;
            }

            var chat = theEvent.theChat;
            var tempGo = AddNotification();
            tempGo.GetComponent<IParticipantInfoNotificationController>().SetFriendGraphInvitationSentNotification(chat, theEvent.theMessageKey, DisplayDuration, () => { OnNotificationLoaded(tempGo, false); }, () => { RemoveAndDestroyNotification(tempGo); });
        }

        /// <summary>
        /// Creator-only toast raised when a chat member selection is full. The text comes straight
        /// from the event.
        /// </summary>
        void OnSelectChatRoomMemeberFullEvent(SelectChatRoomMemberFullEvent theEvent)
        {
            if (!SocialManager.instance.IsSignInAccount(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator))
            {
                return;
            }

            var tempGo = AddNotification();
            tempGo.GetComponent<IParticipantInfoNotificationController>().SetSelectChatRoomMemeberFullNotification(theEvent.theMessage, DisplayDuration, () => { OnNotificationLoaded(tempGo, false); }, () => { RemoveAndDestroyNotification(tempGo); });
        }

        /// <summary>
        /// Scans the online users in order and returns the first room owner's profile name. It
        /// returns an empty string when no one online is flagged, and Start treats that as the
        /// signal to use the address book name.
        /// </summary>
        string GetPersonalOfficeOwnerName()
        {
            string ownerName = "";
            for (int i = 0; i < VRMeetingDataManager.instance.UsersData.AllOnlineUsers.Length; i++)
            {
                if (VRMeetingDataManager.instance.UsersData.AllOnlineUsers[i].IsRoomOwner)
                {
                    ownerName = VRMeetingDataManager.instance.UsersData.AllOnlineUsers[i].Profile.Name;
                    break;
                }
            }

            return ownerName;
        }

        #region Viewer

        /// <summary>
        /// Triggered when other player joined the room.
        /// </summary>
        /// <param name="eventArg"></param>
        private void OnOtherPlayerJoinedRoom(OtherPlayerJoinedRoomEvent eventArg)
        {
            // The checks run in order: main notification switch, Do Not Disturb, then the
            // participant activity switch. A joined user missing from the online list is logged as
            // an error and ignored; otherwise this path only writes a log line.
            if (!PDSSettingsUtils.GetNotification())
            {
                Debug.Log(DebugMessageHeader + "[OnOtherPlayerJoinedRoom] Main notification setting is off. Do not show toast.");
                return;
            }

            if (VRMeetingDataManager.instance.UsersData.Me.Status == UserStatus.DoNotDisturb)
            {
                Debug.Log(DebugMessageHeader + "[OnOtherPlayerJoinedRoom] Current status is Do Not Disturb. Do not show toast.");
                return;
            }

            if (PDSSettingsUtils.GetParticipantActivityNotification())
            {
                var user = VRMeetingDataManager.instance.UsersData.GetOnlineUser(eventArg.userId);
                if (user == null)
                {
                    Debug.LogError(DebugMessageHeader + "[OnOtherPlayerJoinedRoom] User data is null, don't show toast.");
                    return;
                }

                Debug.Log(DebugMessageHeader + "[OnOtherPlayerJoinedRoom] Notification VFB");
            }
        }

        /// <summary>
        /// The keyboard hint uses its own prefab and controller, in every mode. It reports
        /// isUserJoinRoom true when loaded, so it raises UserJoinNotificationShownEvent as well.
        /// </summary>
        void AddKeyboardNotification(KeyboardNotificationEvent theEvent)
        {
            var notificationObj = Instantiate(keyboardNotificationPrefab);
            notificationObj.transform.parent = VRMeetingNotificationManager.instance.NotificationGroupTransform;
            notificationObj.transform.localPosition = LayoutOffset;
            notificationObj.transform.localRotation = Quaternion.identity;
            notificationObj.GetComponent<KeyboardInfoNotificationController>().SetNotificationInfo(DisplayDuration, () => { OnNotificationLoaded(notificationObj, true); }, () => { RemoveAndDestroyNotification(notificationObj); });
        }

        /// <summary>
        /// For the notification in pure VR mode, return the common notification.
        /// For the notification in non VR mode, trigger the event for the panel to retrieve the notification including go and script.
        /// </summary>
        /// <param name="checkPlatform"></param>
        /// <returns></returns>
        private GameObject AddNotification(bool checkPlatform = false)
        {
            // With checkPlatform false, or in VR, a prefab is instantiated. In every factory here
            // the parent is assigned before localPosition and localRotation: assigning
            // Transform.parent keeps the world pose, so resetting the local values afterwards puts
            // the object at LayoutOffset relative to the group, facing the group's forward.
            if (!checkPlatform || !CommonComponent.VRSystem.instance.IsNonVRMode)
            {
                var returnGo = Instantiate(notificationPrefab);
                returnGo.transform.parent = VRMeetingNotificationManager.instance.NotificationGroupTransform;
                returnGo.transform.localPosition = LayoutOffset;
                returnGo.transform.localRotation = Quaternion.identity;
                return returnGo;
            }
            else
            {
                // Non-VR path: asks the viewer menu for a General notification UI and returns
                // whatever OnViewerModeReturnNotificationMenuEvent has stored. If no reply is
                // handled during the trigger, the controller from the previous reply is what comes
                // back.
                EventBus.TriggerEvent(new ViewerModeRetrieveNotificationMenuEvent(ViewerNotificationGoalEnum.General));
                return tempViewerNotificationUi.gameObject;
            }
        }

        /// <summary>
        /// For the notification in pure VR mode, return the user join notification.
        /// For the notification in non VR mode, trigger the event for the panel to retrieve the notification including go and script.
        /// </summary>
        /// <param name="checkPlatform"></param>
        /// <returns></returns>
        private GameObject AddUserJoinNotification(bool checkPlatform = false)
        {
            // Same as AddNotification, except that the non-VR request asks for the OmniCommon goal
            // instead of General.
            if (!checkPlatform || !CommonComponent.VRSystem.instance.IsNonVRMode)
            {
                var returnGo = Instantiate(notificationPrefab);
                returnGo.transform.parent = VRMeetingNotificationManager.instance.NotificationGroupTransform;
                returnGo.transform.localPosition = LayoutOffset;
                returnGo.transform.localRotation = Quaternion.identity;
                return returnGo;
            }
            else
            {
                EventBus.TriggerEvent(new ViewerModeRetrieveNotificationMenuEvent(ViewerNotificationGoalEnum.OmniCommon));
                return tempViewerNotificationUi.gameObject;
            }
        }

        /// <summary>
        /// For the notification in pure VR mode, return the room full notification.
        /// For the notification in non VR mode, trigger the event for the panel to retrieve the notification including go and script.
        /// </summary>
        /// <param name="checkPlatform"></param>
        /// <returns></returns>
        private GameObject AddRoomFullNotification(bool checkPlatform = false)
        {
            // Same as AddUserJoinNotification: general prefab in VR, OmniCommon goal in non-VR
            // mode.
            if (!checkPlatform || !CommonComponent.VRSystem.instance.IsNonVRMode)
            {
                var returnGo = Instantiate(notificationPrefab);
                returnGo.transform.parent = VRMeetingNotificationManager.instance.NotificationGroupTransform;
                returnGo.transform.localPosition = LayoutOffset;
                returnGo.transform.localRotation = Quaternion.identity;
                return returnGo;
            }
            else
            {
                EventBus.TriggerEvent(new ViewerModeRetrieveNotificationMenuEvent(ViewerNotificationGoalEnum.OmniCommon));
                return tempViewerNotificationUi.gameObject;
            }
        }

        /// <summary>
        /// For the notification in pure VR mode, return the common notification.
        /// For the notification in non VR mode, trigger the event for the panel to retrieve the notification including go and script.
        /// </summary>
        /// <param name="checkPlatform"></param>
        /// <returns></returns>
        private GameObject CreateConnectionStatusNotification(bool checkPlatform = false)
        {
            // Connection status variant: its own prefab in VR, the General goal in non-VR mode.
            if (!checkPlatform || !CommonComponent.VRSystem.instance.IsNonVRMode)
            {
                var returnGo = Instantiate(connectionStatusNotificationPrefab);
                returnGo.transform.parent = VRMeetingNotificationManager.instance.NotificationGroupTransform;
                returnGo.transform.localPosition = LayoutOffset;
                returnGo.transform.localRotation = Quaternion.identity;
                return returnGo;
            }
            else
            {
                EventBus.TriggerEvent(new ViewerModeRetrieveNotificationMenuEvent(ViewerNotificationGoalEnum.General));
                return tempViewerNotificationUi.gameObject;
            }
        }

        /// <summary>
        /// Has no platform branch, so the group chat prefab is used in every mode.
        /// </summary>
        private GameObject CreateGroupChatNotification()
        {
            var returnGo = Instantiate(groupChatNotificationPrefab);
            returnGo.transform.parent = VRMeetingNotificationManager.instance.NotificationGroupTransform;
            returnGo.transform.localPosition = LayoutOffset;
            returnGo.transform.localRotation = Quaternion.identity;

            return returnGo;
        }

        /// <summary>
        /// Has no platform branch either; the address book prefab is used in every mode.
        /// </summary>
        private GameObject CreateAddressbookNotification()
        {
            var returnGo = Instantiate(addressbookNotificationPrefab);
            returnGo.transform.parent = VRMeetingNotificationManager.instance.NotificationGroupTransform;
            returnGo.transform.localPosition = LayoutOffset;
            returnGo.transform.localRotation = Quaternion.identity;

            return returnGo;
        }

        /// <summary>
        /// For the notification in pure VR mode, return the common notification.
        /// For the notification in non VR mode, trigger the event for the panel to retrieve the notification including go and script.
        /// </summary>
        /// <param name="checkPlatform"></param>
        /// <returns></returns>
        private GameObject CreateNetworkNotification(bool checkPlatform = false)
        {
            // Network warning variant: its own prefab in VR, the General goal in non-VR mode.
            if (!checkPlatform || !CommonComponent.VRSystem.instance.IsNonVRMode)
            {
                var returnGo = Instantiate(networkWarningNotificationPrefab);
                returnGo.transform.parent = VRMeetingNotificationManager.instance.NotificationGroupTransform;
                returnGo.transform.localPosition = LayoutOffset;
                returnGo.transform.localRotation = Quaternion.identity;
                return returnGo;
            }
            else
            {
                EventBus.TriggerEvent(new ViewerModeRetrieveNotificationMenuEvent(ViewerNotificationGoalEnum.General));
                return tempViewerNotificationUi.gameObject;
            }
        }

        /// <summary>
        /// For the notification in pure VR mode, return the omni common notification.
        /// For the notification in non VR mode, trigger the event for the panel to retrieve the notification including go and script.
        /// </summary>
        /// <param name="checkPlatform"></param>
        /// <returns></returns>
        private GameObject CreateOmniCommonNotification(bool checkPlatform = false)
        {
            // Omni common variant: its own prefab in VR, the OmniCommon goal in non-VR mode.
            if (!checkPlatform || !CommonComponent.VRSystem.instance.IsNonVRMode)
            {
                var returnGo = Instantiate(vfbCommonNotificationPrefab);
                returnGo.transform.parent = VRMeetingNotificationManager.instance.NotificationGroupTransform;
                returnGo.transform.localPosition = LayoutOffset;
                returnGo.transform.localRotation = Quaternion.identity;
                return returnGo;
            }
            else
            {
                EventBus.TriggerEvent(new ViewerModeRetrieveNotificationMenuEvent(ViewerNotificationGoalEnum.OmniCommon));
                return tempViewerNotificationUi.gameObject;
            }
        }

        /// <summary>
        /// Button variant: its own prefab in VR, the SessionButton goal in non-VR mode, where the
        /// viewer returns a session button UI.
        /// </summary>
        private GameObject CreateOmniCommonButtonNotification(bool checkPlatform = false)
        {
            if (!checkPlatform || !CommonComponent.VRSystem.instance.IsNonVRMode)
            {
                var returnGo = Instantiate(omniCommonButtonNotificationPrefab);
                returnGo.transform.parent = VRMeetingNotificationManager.instance.NotificationGroupTransform;
                returnGo.transform.localPosition = LayoutOffset;
                returnGo.transform.localRotation = Quaternion.identity;
                return returnGo;
            }
            else
            {
                EventBus.TriggerEvent(new ViewerModeRetrieveNotificationMenuEvent(ViewerNotificationGoalEnum.SessionButton));
                return tempViewerNotificationUi.gameObject;
            }
        }

        #endregion

        /// <summary>
        /// Entry point into the lists for a configured notification, called from a controller's
        /// load callback or right after configuration. isUserJoinRoom raises
        /// UserJoinNotificationShownEvent first, and isPersistent marks the button notification
        /// that must stay on top. An object without an IParticipantInfoNotificationController is
        /// logged and left unlisted.
        /// </summary>
        private void OnNotificationLoaded(GameObject notificationObj, bool isUserJoinRoom = true, bool isPersistent = false)
        {
            if (isUserJoinRoom)
            {
                EventBus.TriggerEvent(new UserJoinNotificationShownEvent());
            }

            var item = notificationObj.GetComponent<IParticipantInfoNotificationController>();
            if (item == null)
            {
                Debug.Log(DebugMessageHeader + "[OnNotificationLoaded] Can't find item controller.");
                return;
            }

            // VR and viewer entries live in separate lists. Each list is capped at
            // MaxNotificationCount on its own and keeps its own single persistent slot.
            if (item.TargetMode == NotificationVisibleTargetMode.VR)
            {
                // Each list holds at most one persistent entry, and a second one returns here
                // without being inserted. OnCreateOmniCommonButtonNotificationEvent therefore
                // queues button events while one is showing instead of sending them here.
                if (IsPersistentNotificationDisplayed() && isPersistent)
                {
                    Debug.Log(DebugMessageHeader + "[OnNotificationLoaded] Already one persistent notification showed.");
                    return;
                }

                // While a persistent entry sits at index 0, new entries go to index 1 so that the
                // pinned one stays first; otherwise the newest becomes index 0. Example with a cap
                // of 3: [P, A, B] plus C becomes [P, C, A, B], and B, the last entry, is trimmed.
                if (IsPersistentNotificationDisplayed())
                {
                    notifications.Insert(1, new NotificationItem(notificationObj, isPersistent));
                }
                else
                {
                    notifications.Insert(0, new NotificationItem(notificationObj, isPersistent));
                }

                // RemoveAndDestroyNotification already recomputes the offsets, so the early return
                // skips a second call to UpdateNotificationOffset.
                if (notifications.Count > MaxNotificationCount)
                {
                    var gameObjectToRemove = notifications[notifications.Count - 1].notificationObj;
                    RemoveAndDestroyNotification(gameObjectToRemove);
                    return;
                }

                // Gives every entry the target for its new index, so older entries step down by
                // one ItemOffset and Update animates the shift.
                UpdateNotificationOffset();
            }
            else
            {
                if (IsViewerPersistentNotificationDisplayed() && isPersistent)
                {
                    Debug.Log(DebugMessageHeader + "[OnNotificationLoaded] Already one viewer persistent notification showed.");
                    return;
                }

                // Viewer ordering works through sibling order under the menu's parent. With a
                // persistent entry shown, the new object moves to childCount - 2, as the inline
                // note explains: five children put it at sibling index 3. With fewer than two
                // children it becomes the first sibling.
                if (IsViewerPersistentNotificationDisplayed())
                {
                    viewerNotifications.Insert(1, new NotificationItem(notificationObj, isPersistent));
                    if (notificationObj.transform.parent.childCount >= 2)
                    {
                        notificationObj.transform.SetSiblingIndex(notificationObj.transform.parent.childCount - 2); // start from 0, -1 for extra plane UI.
                    }
                    else
                    {
                        notificationObj.transform.SetAsFirstSibling();
                    }
                }
                else
                {
                    viewerNotifications.Insert(0, new NotificationItem(notificationObj, isPersistent));
                }

                // Viewer trimming drops the last entry. There are no offsets to recompute for this
                // list.
                if (viewerNotifications.Count > MaxNotificationCount)
                {
                    var gameObjectToRemove = viewerNotifications[viewerNotifications.Count - 1].notificationObj;
                    RemoveAndDestroyNotification(gameObjectToRemove);
                }
            }
        }

        /// <summary>
        /// Accepts an object from either list or from neither: both lists are filtered and the
        /// object is destroyed in every case. The == null test uses Unity's object comparison, so
        /// an object that was already destroyed also returns early.
        /// </summary>
        void RemoveAndDestroyNotification(GameObject notificationObj)
        {
            if (notificationObj == null) { return; }

            // The entries leave the lists before Destroy, so from the next frame Update no longer
            // reaches this object.
            notifications.RemoveAll(item => item.notificationObj == notificationObj);
            viewerNotifications.RemoveAll(item => item.notificationObj == notificationObj);
            Destroy(notificationObj);

            UpdateNotificationOffset();
        }

        /// <summary>
        /// Destroys every listed object and empties both lists; OnDestroy calls it. Objects that
        /// never went through OnNotificationLoaded are not in either list.
        /// </summary>
        void RemoveAndDestroyAllNotification()
        {
            if (notifications != null)
            {
                foreach (var item in notifications)
                {
                    Destroy(item.notificationObj);
                }
                notifications.Clear();
            }

            if (viewerNotifications != null)
            {
                foreach (var item in viewerNotifications)
                {
                    Destroy(item.notificationObj);
                }
                viewerNotifications.Clear();
            }
        }

        /// <summary>
        /// Sets targets by index: 0 gives (0, -0.29, 0), 1 gives (0, -0.40, 0), 2 gives (0, -0.51,
        /// 0). A persistent entry at index 0 therefore always holds the top slot.
        /// </summary>
        void UpdateNotificationOffset()
        {
            if (notifications.Count == 0) { return; }

            for (int i = 0; i < notifications.Count; i++)
            {
                notifications[i].targetOffset = LayoutOffset + ItemOffset * i;
            }
        }

        /// <summary>
        /// Checks only index 0, because OnNotificationLoaded never inserts anything ahead of a
        /// persistent entry.
        /// </summary>
        bool IsPersistentNotificationDisplayed()
        {
            if (notifications.Count > 0 && notifications[0].isPersistent)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same check on the viewer list. Button events are queued when either list reports a
        /// persistent entry.
        /// </summary>
        bool IsViewerPersistentNotificationDisplayed()
        {
            if (viewerNotifications.Count > 0 && viewerNotifications[0].isPersistent)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Shows a toast for a SafeZoneNotificationEvent about an online user, built by the
        /// controller from the event's string key. Events for users missing from the online list
        /// are dropped.
        /// </summary>
        void OnSafeZoneNotification(SafeZoneNotificationEvent theEvent)
        {
            var user = VRMeetingDataManager.instance.UsersData.GetOnlineUser(theEvent.userId);
            if (user == null)
            {
                return;
            }

            var tempGo = AddNotification();
            tempGo.GetComponent<IParticipantInfoNotificationController>().SetSafeZoneNotification(user, theEvent.strKey, DisplayDuration, () => { OnNotificationLoaded(tempGo, false); }, () => { RemoveAndDestroyNotification(tempGo); });
        }

        /// <summary>
        /// The checks run in order: main switch, friend-request-received switch, Do Not Disturb,
        /// then an empty list.
        /// </summary>
        void OnFriendGraphReceivedFriendRequestChanged(FriendGraphReceivedFriendRequestChanged theEvent)
        {
            if (!PDSSettingsUtils.GetNotification())
            {
                Debug.Log(DebugMessageHeader + "[OnFriendGraphReceivedFriendRequestChanged] Main notification setting is off. Do not show toast.");
                return;
            }

            if (!PDSSettingsUtils.GetFriendRequestReceivedNotification())
            {
                Debug.Log(DebugMessageHeader + "[OnFriendGraphReceivedFriendRequestChanged] Friend request received notification setting is off. Do not show toast.");
                return;
            }

            if (VRMeetingDataManager.instance.UsersData.Me.Status == UserStatus.DoNotDisturb)
            {
                Debug.Log(DebugMessageHeader + "[OnFriendGraphReceivedFriendRequestChanged] Current status is Do Not Disturb. Do not show toast.");
                return;
            }

            var newRequests = theEvent.newRequests;
            if (newRequests.Count == 0) { return; }

            // Creates one toast per new request, and each is inserted at index 0 when it loads.
            // With a cap of 3 and five requests loading in order, the first two are trimmed as the
            // later ones arrive.
            for (int i = 0; i < newRequests.Count; i++)
            {
                var tempGo = AddNotification();
                tempGo.GetComponent<IParticipantInfoNotificationController>().SetFriendGraphReceivedFriendRequestNotification(newRequests[i], DisplayDuration, () => { OnNotificationLoaded(tempGo, false); }, () => { RemoveAndDestroyNotification(tempGo); });
            }
        }

        /// <summary>
        /// Appends the address book's current sent requests without clearing earlier ones, so
        /// repeated events can add the same relationship more than once. The Iri set built in
        /// OnFriendGraphFriendListChanged collapses those repeats.
        /// </summary>
        void OnFriendGraphSentFriendBeforeRequestChanged(FriendGraphSentFriendBeforeRequestChanged theEvent)
        {
            foreach (var item in VRMeetingAddressBookDataManager.instance.SentFriendRequestList)
            {
                tmpSendFriendRequestList.Add(item);
            }
        }

        /// <summary>
        /// Shows a toast only for new friends whose Iri is among the captured sent requests,
        /// meaning requests this user sent that were then accepted. Example: captured Iris {A, B}
        /// and new friends [B, C] give one toast, for B.
        /// </summary>
        void OnFriendGraphFriendListChanged(FriendGraphFriendListChanged theEvent)
        {
            if (!PDSSettingsUtils.GetNotification())
            {
                Debug.Log(DebugMessageHeader + "[OnFriendGraphFriendListChanged] Main notification setting is off. Do not show toast.");
                return;
            }

            if (!PDSSettingsUtils.GetFriendRequestAcceptedNotification())
            {
                Debug.Log(DebugMessageHeader + "[OnFriendGraphReceivedFriendRequestChanged] Friend request accepted notification setting is off. Do not show toast.");
                return;
            }

            var newFriends = theEvent.newFriends;
            if (newFriends.Count == 0) { return; }


            // This is the same list object, not a copy, so the Clear at the end empties what was
            // just read.
            var temp_sendFriendRequestList = tmpSendFriendRequestList;
            var tempActualFriendRequestAcceptedList = new List<IUserRelationship>();
            var tempTargetIri = new HashSet<string>();

            foreach (var item in temp_sendFriendRequestList)
            {
                tempTargetIri.Add(item.Iri);
            }

            foreach (var item in newFriends)
            {
                if (tempTargetIri.Contains(item.Iri))
                {
                    tempActualFriendRequestAcceptedList.Add(item);
                }
            }

            if (tempActualFriendRequestAcceptedList.Count > 0)
            {
                for (int i = 0; i < tempActualFriendRequestAcceptedList.Count; i++)
                {
                    var tempGo = AddNotification();
                    tempGo.GetComponent<IParticipantInfoNotificationController>().SetFriendGraphFriendListChangedNotification(tempActualFriendRequestAcceptedList[i], DisplayDuration, () => { OnNotificationLoaded(tempGo, false); }, () => { RemoveAndDestroyNotification(tempGo); });
                }
            }

            // Reached only after a full pass. The early returns above leave the captured requests
            // in place for the next friend list change.
            tmpSendFriendRequestList.Clear();
        }

        /// <summary>
        /// Skips the toast when the main switch or the address book message setting is off, when
        /// the status is Do Not Disturb, when the note came from a muted chat, or when the user
        /// sent the note. Otherwise the chat is taken from the address book cache or fetched.
        /// </summary>
        void OnFriendGraphNoteChanged(FriendGraphNoteChanged theEvent)
        {
            if (!PDSSettingsUtils.GetNotification())
            {
                Debug.Log(DebugMessageHeader + "[OnFriendGraphNoteChanged] Main notification setting is off. Do not show toast.");
                return;
            }

            if (!VRMeetingAddressBookDataManager.instance.MessageNotificationSetting)
            {
                Debug.Log(DebugMessageHeader + "[OnFriendGraphNoteChanged] The message notification in setting is off. Do not show notification.");
                return;
            }

            if (VRMeetingDataManager.instance.UsersData.Me.Status == UserStatus.DoNotDisturb)
            {
                Debug.Log(DebugMessageHeader + "[OnFriendGraphNoteChanged] Current status is Do Not Disturb. Do not show toast.");
                return;
            }

            if (theEvent.mutedNote)
            {
                Debug.Log(DebugMessageHeader + "[OnFriendGraphNoteChanged] The note change is from muted chat. Do not show notification.");
                return;
            }

            var chatIri = theEvent.chatIri;
            var note = theEvent.note;
            if (note.Sender.Iri == VRMeetingAddressBookDataManager.instance.Me.Iri)
            {
                return;
            }

            // Fetch path for a chat the cache does not hold. The request time is the current Unix
            // time in milliseconds. On success the same check as the cached path runs before the
            // toast is shown; a failure is only logged.
            var chat = VRMeetingAddressBookDataManager.instance.GetChatByIri(chatIri);
            if (chat == null)
            {
                long tempTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
                VRMeetingAddressBookDataManager.instance.GetChat(chatIri, tempTime,
                    (FriendGraphSession session, long requestTime, IChat response) =>
                    {
                        Debug.Log("[GetTargetChat][onGetChatCompleted] targetIri:" + chatIri);
                        var getChatResponse = response;
                        if (getChatResponse != null)
                        {
                            if (note.Sender.Iri == getChatResponse.TargetIri && note.Receiver.Iri == getChatResponse.TargetIri)
                            {
                                return;
                            }
                            ShowFriendGraphFriendNoteChangedNotification(getChatResponse, note);
                        }
                    },
                    (FriendGraphSession session, long requestTime, ErrorResponse errorResponse) =>
                    {
                        Debug.LogError("[GetTargetChat][onGetChatFailed] targetIri:" + chatIri);
                    });
            }
            else
            {
                // A note whose sender and receiver both equal the chat's target Iri gets no toast.
                if (note.Sender.Iri == chat.TargetIri && note.Receiver.Iri == chat.TargetIri)
                {
                    return;
                }
                ShowFriendGraphFriendNoteChangedNotification(chat, note);
            }
        }

        /// <summary>
        /// Private chats get a general toast with the sender's name and head icon. Other chat types
        /// use the group chat prefab, which receives the whole chat. The try block catches
        /// SystemException raised while this method runs and logs its message.
        /// </summary>
        void ShowFriendGraphFriendNoteChangedNotification(IChat chat, INote note)
        {
            try
            {
                if (chat.Type == ChatType.Private_Chat)
                {
                    string senderName = note.Sender.Name;
                    string senderIconUrl = "";
                    // Avatar data for the sender's Iri is loaded first. The toast is built only in
                    // the success callback, so a lookup error leaves a log line and no toast.
                    VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarData(
                        new List<string>() { note.Sender.Iri },
                        () =>
                        {
                            senderIconUrl = VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarHeadIconUrlByIri(note.Sender.Iri) ?? "";
                            // Falls back to the chat's member list when the avatar manager has no
                            // icon URL. The loop does not break, so if several members share the
                            // sender's Iri, the last one's icon is used.
                            if (string.IsNullOrEmpty(senderIconUrl) && chat.Member != null && chat.Member.Data != null)
                            {
                                foreach (var item in chat.Member.Data)
                                {
                                    if (item.Iri == note.Sender.Iri)
                                    {
                                        senderIconUrl = item.HeadIconDataUrl;
                                    }
                                }
                            }

                            var tempGo = AddNotification();
                            tempGo.GetComponent<IParticipantInfoNotificationController>().SetFriendGraphFriendNoteChangedNotification(senderName, senderIconUrl, DisplayDuration, () => { OnNotificationLoaded(tempGo, false); }, () => { RemoveAndDestroyNotification(tempGo); });
                        },
                        (err) =>
                        {
                            Debug.Log("[ParticipantInfoDevice][ShowFriendGraphFriendNoteChangedNotification] GetUserAvatarData err " + err);
                        }
                        );
                }
                else
                {
                    // The group chat toast has no platform branch and enters the VR list when it
                    // loads.
                    var tempGo = CreateGroupChatNotification();
                    var notificationController = tempGo.GetComponent<GroupChatNotificationController>();
                    var notificationView = notificationController.GetComponent<GroupChatNotificationView>();
                    notificationController.SetFriendGraphFriendNoteChangedGroupChatNotification(chat, DisplayDuration, () => { OnNotificationLoaded(tempGo, false); }, () => { RemoveAndDestroyNotification(tempGo); });
                }
            }
            catch (SystemException e)
            {
                Debug.Log("[ParticipantInfoDevice][ShowFriendGraphFriendNoteChangedNotification][ERROR] " + e.Message);
            }
        }

        /// <summary>
        /// Triggered when check web request is success.
        /// </summary>
        /// <param name="inEvent"></param>
        private void OnWebRequestCheckWebRequestSuccessEvent(WebRequestCheckWebRequestSuccessEvent inEvent)
        {
            Debug.Log(DebugMessageHeader + "[OnWebRequestCheckWebRequestSuccessEvent][Enter]");
            // checkPlatform stays false, so the VR prefab is used even in non-VR mode, and the
            // OmniCommonNotificationController lookup below matches it. The object is listed
            // before its text is set.
            var tempGo = CreateOmniCommonNotification();

            if (tempGo == null)
            {
                return;
            }

            OnNotificationLoaded(tempGo, false);

            var tempOmniCommonNotificationController = tempGo.GetComponent<OmniCommonNotificationController>();
            // When the localized text is empty, the key itself is shown. The same fallback recurs
            // in several handlers below.
            var tempText = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Notification_OfflineMode_ConnectSuccess");
            if (string.IsNullOrEmpty(tempText))
            {
                tempText = "STRING_Notification_OfflineMode_ConnectSuccess";
            }
            tempOmniCommonNotificationController.SetNotificationInfo(OmniCommonNotificationView.NotificationIcon.Success, tempText, DisplayDuration, () => { RemoveAndDestroyNotification(tempGo); });

            Debug.Log(DebugMessageHeader + "[OnWebRequestCheckWebRequestSuccessEvent][Leave]");
        }

        /// <summary>
        /// Triggered when check web request is failed.
        /// </summary>
        /// <param name="inEvent"></param>
        private void OnWebRequestCheckWebRequestFailedEvent(WebRequestCheckWebRequestFailedEvent inEvent)
        {
            Debug.Log(DebugMessageHeader + "[OnWebRequestCheckWebRequestFailedEvent][Enter]");
            // Same as the success handler, with the ConnectFail text and the Notice icon.
            var tempGo = CreateOmniCommonNotification();
            OnNotificationLoaded(tempGo, false);

            var tempOmniCommonNotificationController = tempGo.GetComponent<OmniCommonNotificationController>();
            var tempText = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Notification_OfflineMode_ConnectFail");
            if (string.IsNullOrEmpty(tempText))
            {
                tempText = "STRING_Notification_OfflineMode_ConnectFail";
            }
            tempOmniCommonNotificationController.SetNotificationInfo(OmniCommonNotificationView.NotificationIcon.Notice, tempText, DisplayDuration, () => { RemoveAndDestroyNotification(tempGo); });

            Debug.Log(DebugMessageHeader + "[OnWebRequestCheckWebRequestFailedEvent][Leave]");
        }

        /// <summary>
        /// Triggered when the size of current avatar is over size.
        /// </summary>
        /// <param name="inEvent"></param>
        private void OnLargeAvatarFileWarningEvent(LargeAvatarFileWarningEvent inEvent)
        {
            Debug.Log(DebugMessageHeader + "[OnLargeAvatarFileWarningEvent][Enter]");

            // The owner inside their own personal office gets no large avatar warning.
            string roomCreatorId = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator;
            if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice && SocialManager.instance.IsSignInAccount(roomCreatorId))
            {
                // Do not show in the personal office for the owner.
                return;
            }

            // A button notification whose lifetime is 10 rather than DisplayDuration's 3. It is
            // listed without isPersistent, so it is not pinned and does not hold back queued
            // button events.
            var tempGo = CreateOmniCommonButtonNotification(true);
            var IParticipantInfoNotificationController = tempGo.GetComponent<IParticipantInfoNotificationController>();
            if (IParticipantInfoNotificationController != null)
            {
                var tempMessageKey = "STRING_ErrorHandling_Notification_LargeAvatar";
                var tempMessage = SmartLocalization.LanguageManager.Instance.GetTextValue(tempMessageKey);
                if (string.IsNullOrEmpty(tempMessage))
                {
                    tempMessage = tempMessageKey;
                }
                var tempConfirmButtonKey = "STRING_MessageMenu_Btn_Change";
                var tempConfirmButton = SmartLocalization.LanguageManager.Instance.GetTextValue(tempConfirmButtonKey);
                if (string.IsNullOrEmpty(tempConfirmButton))
                {
                    tempConfirmButton = tempConfirmButtonKey;
                }
                var tempDuration = 10f;
                // Confirm raises OpenOrCloseAvatarWebPanelEvent and then dismisses; close only
                // dismisses. The final flag is true for the VR controller and false for the viewer
                // controller, the same inversion OnCreateOmniCommonButtonNotificationEvent applies
                // to showCloseBtn.
                if (IParticipantInfoNotificationController.TargetMode == NotificationVisibleTargetMode.VR)
                {
                    tempGo.GetComponent<OmniCommonButtonNotificationController>().SetNotificationInfo(
                        tempMessage,
                        tempDuration,
                        tempConfirmButton,
                        null,
                        (data) =>
                        {
                            Debug.Log(DebugMessageHeader + "[OnLargeAvatarFileWarningEvent] Confirm click");
                            EventBus.TriggerEvent(new OpenOrCloseAvatarWebPanelEvent());
                            RemoveAndDestroyNotification(tempGo);
                        },
                        () =>
                        {
                            RemoveAndDestroyNotification(tempGo);
                        },
                        true);
                }
                else
                {
                    tempGo.GetComponent<ViewerVfbSessionButtonNotificationController>().SetNotificationSessionInfo(
                        tempMessage,
                        tempDuration,
                        tempConfirmButton,
                        null,
                        (data) =>
                        {
                            Debug.Log(DebugMessageHeader + "[OnLargeAvatarFileWarningEvent] Confirm click");
                            EventBus.TriggerEvent(new OpenOrCloseAvatarWebPanelEvent());
                            RemoveAndDestroyNotification(tempGo);
                        },
                        () =>
                        {
                            RemoveAndDestroyNotification(tempGo);
                        },
                        false);
                }
                OnNotificationLoaded(tempGo, false);
            }
            else
            {
                Debug.LogError("[ParticipantInfoDevice][OnLargeAvatarFileWarningEvent] Unexpected case, UI script is null.");
            }
            Debug.Log(DebugMessageHeader + "[OnLargeAvatarFileWarningEvent][Leave]");
        }

        private void OnAcceptInstantInviteFailed(AcceptInstantInviteFailedEvent theEvent)
        {
            Debug.Log(DebugMessageHeader + "[OnAcceptInstantInviteFailed][Enter] Room owner name: " + SyncStringUtils.GetHideString(theEvent.targetRoomOwnerName, 3));
            var tempGo = CreateOmniCommonNotification();
            // The owner name is formatted into the localized text only when that text exists; the
            // key fallback is shown unformatted. This handler uses the VR prefab in every mode.
            var tempMessage = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_VIverse_MessageMenu_Content_FriendSpace_Full");
            if (string.IsNullOrEmpty(tempMessage))
            {
                tempMessage = "STRING_VIverse_MessageMenu_Content_FriendSpace_Full";
            }
            else
            {
                tempMessage = string.Format(tempMessage, theEvent.targetRoomOwnerName);
            }

            OnNotificationLoaded(tempGo, false);
            tempGo.GetComponent<OmniCommonNotificationController>().SetNotificationInfo(OmniCommonNotificationView.NotificationIcon.Information, tempMessage, DisplayDuration, () => { RemoveAndDestroyNotification(tempGo); });
            Debug.Log(DebugMessageHeader + "[OnAcceptInstantInviteFailed][Leave]");
        }

        /// <summary>
        /// Triggered when notification toast for network monitor should show.
        /// </summary>
        /// <param name="theEvent"></param>
        private void OnNetworkMonitorShowWarningToast(NetworkMonitorShowWarningToastEvent theEvent)
        {
            Debug.Log(DebugMessageHeader + $"[OnNetworkMonitorShowWarningToast][Enter] isShow: {theEvent.isShow}");
            // isShow true creates the weak-network toast and keeps it in
            // networkMonitorWarningToastGameObject; isShow false removes the kept object if there
            // is one. The dismiss closures read the field when they run, so they act on whatever
            // toast the field holds at that moment.
            if (theEvent.isShow)
            {
                networkMonitorWarningToastGameObject = CreateOmniCommonNotification(true);
                var tempMessage = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_ErrorHandling_Network_CheckHealth_Weak");
                if (string.IsNullOrEmpty(tempMessage))
                {
                    tempMessage = "STRING_ErrorHandling_Network_CheckHealth_Weak";
                }
                if (networkMonitorWarningToastGameObject != null)
                {
                    var item = networkMonitorWarningToastGameObject.GetComponent<IParticipantInfoNotificationController>();
                    if (item != null)
                    {
                        // Unlike most handlers, the object is listed before its controller is
                        // configured.
                        OnNotificationLoaded(networkMonitorWarningToastGameObject, false);
                        if (item.TargetMode == NotificationVisibleTargetMode.VR)
                        {
                            networkMonitorWarningToastGameObject.GetComponent<OmniCommonNotificationController>().SetNotificationInfo(OmniCommonNotificationView.NotificationIcon.Information, tempMessage, DisplayDuration, () => { RemoveAndDestroyNotification(networkMonitorWarningToastGameObject); });
                        }
                        else
                        {
                            networkMonitorWarningToastGameObject.GetComponent<ViewerOmniCommonNotificationController>().SetNotificationInfo(OmniCommonNotificationView.NotificationIcon.Information, tempMessage, DisplayDuration, () => { RemoveAndDestroyNotification(networkMonitorWarningToastGameObject); });
                        }
                    }
                    else
                    {
                        Debug.LogError("[ParticipantInfoDevice][OnNetworkMonitorShowWarningToast] Unexpected case, UI script is null.");
                    }
                }
                else
                {
                    Debug.LogError("[ParticipantInfoDevice][OnNetworkMonitorShowWarningToast] Unexpected case, UI is null.");
                }
            }
            else
            {
                // The field is not reset after removal. A later false event then passes a
                // destroyed object, which the Unity null check in RemoveAndDestroyNotification
                // turns away.
                if (networkMonitorWarningToastGameObject != null)
                {
                    Debug.Log("[ParticipantInfoDevice][OnNetworkMonitorShowWarningToast] Remove network warning toast.");
                    RemoveAndDestroyNotification(networkMonitorWarningToastGameObject);
                }
            }
            Debug.Log(DebugMessageHeader + "[OnNetworkMonitorShowWarningToast][Leave]");
        }

        private void OnPlayerReJoinedRoomShowToast(PlayerReJoinedRoomShowToastEvent eventArg)
        {
            Debug.Log(DebugMessageHeader + $"[OnPlayerReJoinedRoomShowToast][Enter]");
            // Reconnection toast that reuses the ConnectSuccess text through the platform-aware
            // omni common path, listed after configuration.
            var tempGo = CreateOmniCommonNotification(true);
            var tempMessage = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Notification_OfflineMode_ConnectSuccess");
            if (string.IsNullOrEmpty(tempMessage))
            {
                tempMessage = "STRING_Notification_OfflineMode_ConnectSuccess";
            }
            if (tempGo != null)
            {
                var item = tempGo.GetComponent<IParticipantInfoNotificationController>();
                if (item != null)
                {
                    if (item.TargetMode == NotificationVisibleTargetMode.VR)
                    {
                        tempGo.GetComponent<OmniCommonNotificationController>().SetNotificationInfo(OmniCommonNotificationView.NotificationIcon.Success, tempMessage, DisplayDuration, () => { RemoveAndDestroyNotification(tempGo); });
                    }
                    else
                    {
                        tempGo.GetComponent<ViewerOmniCommonNotificationController>().SetNotificationInfo(OmniCommonNotificationView.NotificationIcon.Success, tempMessage, DisplayDuration, () => { RemoveAndDestroyNotification(tempGo); });
                    }
                    OnNotificationLoaded(tempGo, false);
                }
                else
                {
                    Debug.LogError("[ParticipantInfoDevice][OnPlayerReJoinedRoomShowToast] Unexpected case, UI script is null.");
                }
            }
            else
            {
                Debug.LogError("[ParticipantInfoDevice][OnPlayerReJoinedRoomShowToast] Unexpected case, UI is null.");
            }
            Debug.Log(DebugMessageHeader + "[OnPlayerReJoinedRoomShowToast][Leave]");
        }

        /// <summary>
        /// Response for trigger request, return the game object and script.
        /// </summary>
        /// <param name="theEvent"></param>
        private void OnViewerModeReturnNotificationMenuEvent(ViewerModeReturnNotificationMenuEvent theEvent)
        {
            // The only writer of tempViewerNotificationUi. It stores the viewer menu's reply so
            // that the platform-aware factories can return its gameObject.
            Debug.Log(DebugMessageHeader + "[OnViewerModeReturnNotificationMenuEvent][Enter]");
            tempViewerNotificationUi = theEvent.menuController;
            Debug.Log(DebugMessageHeader + "[OnViewerModeReturnNotificationMenuEvent][Leave]");
        }

        private void OnVFBResourceCapacityUsageWarningEvent(VFBResourceCapacityUsageWarningEvent theEvent)
        {
            Debug.Log(DebugMessageHeader + "[OnVFBResourceCapacityUsageWarningEvent][Enter]");
            // The message is a fixed English template filled with the resource type's name and the
            // two percentages. For example, current 80 and max 100 give "... has reached 80%. ...
            // reaches 100%." The same three values are also written with Debug.LogError.
            var tempGo = CreateOmniCommonNotification(true);
            Debug.LogError($"{theEvent.resourceType}, {theEvent.currentUsagePercentage}, {theEvent.maxUsagePercentage}");
            var tempMessage = "{0} sharing time has reached {1}%. This window will be close when time usage reaches {2}%.";
            tempMessage = string.Format(tempMessage, theEvent.resourceType.ToString(), theEvent.currentUsagePercentage, theEvent.maxUsagePercentage);
            if (tempGo != null)
            {
                var item = tempGo.GetComponent<IParticipantInfoNotificationController>();
                if (item != null)
                {
                    if (item.TargetMode == NotificationVisibleTargetMode.VR)
                    {
                        tempGo.GetComponent<OmniCommonNotificationController>().SetNotificationInfo(OmniCommonNotificationView.NotificationIcon.Notice, tempMessage, DisplayDuration, () => { RemoveAndDestroyNotification(tempGo); });
                    }
                    else
                    {
                        tempGo.GetComponent<ViewerOmniCommonNotificationController>().SetNotificationInfo(OmniCommonNotificationView.NotificationIcon.Notice, tempMessage, DisplayDuration, () => { RemoveAndDestroyNotification(tempGo); });
                    }
                    OnNotificationLoaded(tempGo, false);
                }
                else
                {
                    Debug.LogError("[ParticipantInfoDevice][OnVFBResourceCapacityUsageWarningEvent] Unexpected case, UI script is null.");
                }
            }
            else
            {
                Debug.LogError("[ParticipantInfoDevice][OnVFBResourceCapacityUsageWarningEvent] Unexpected case, UI is null.");
            }
            Debug.Log(DebugMessageHeader + "[OnVFBResourceCapacityUsageWarningEvent][Leave]");
        }
        private void OnVfbCreateSessionCompleteNotificationEvent(VfbCreateSessionCompleteNotificationEvent theEvent)
        {
            Debug.Log(DebugMessageHeader + "[OnVfbCreateSessionCompleteNotificationEvent][Enter]");
            var tempGo = CreateOmniCommonNotification(true);
            string tempMessage;
            // isUpdate chooses between the updated and the created text. When localization is
            // missing, an English template with {0} is used instead, and both are formatted with
            // the session name.
            if (theEvent.isUpdate)
            {
                tempMessage = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Notification_VFB_UpdateSessionComplete");
                if (string.IsNullOrEmpty(tempMessage))
                {
                    tempMessage = "{0} has been updated";
                }
            }
            else
            {
                tempMessage = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Notification_VFB_CreateSessionComplete");
                if (string.IsNullOrEmpty(tempMessage))
                {
                    tempMessage = "{0} has been created";
                }
            }

            tempMessage = string.Format(tempMessage, theEvent.sessionName);
            if (tempGo != null)
            {
                var item = tempGo.GetComponent<IParticipantInfoNotificationController>();
                if (item != null)
                {
                    if (item.TargetMode == NotificationVisibleTargetMode.VR)
                    {
                        tempGo.GetComponent<OmniCommonNotificationController>().SetNotificationInfo(OmniCommonNotificationView.NotificationIcon.Success, tempMessage, DisplayDuration, () => { RemoveAndDestroyNotification(tempGo); });
                    }
                    else
                    {
                        tempGo.GetComponent<ViewerOmniCommonNotificationController>().SetNotificationInfo(OmniCommonNotificationView.NotificationIcon.Success, tempMessage, DisplayDuration, () => { RemoveAndDestroyNotification(tempGo); });
                    }
                    OnNotificationLoaded(tempGo, false);
                }
                else
                {
                    Debug.LogError("[ParticipantInfoDevice][OnVfbCreateSessionCompleteNotificationEvent] Unexpected case, UI script is null.");
                }
            }
            else
            {
                Debug.LogError("[ParticipantInfoDevice][OnVfbCreateSessionCompleteNotificationEvent] Unexpected case, UI is null.");
            }
            Debug.Log(DebugMessageHeader + "[OnVfbCreateSessionCompleteNotificationEvent][Leave]");
        }

        /// <summary>
        /// Triggered when CreateOmniCommonNotificationEvent happens.
        /// </summary>
        /// <param name="theEvent"></param>
        private void OnCreateOmniCommonNotificationEvent(CreateOmniCommonNotificationEvent theEvent)
        {
            Debug.Log(DebugMessageHeader + "[OnCreateOmniCommonNotificationEvent][Enter]");
            // Do Not Disturb suppresses this only when the event opts in through
            // blockByDoNotDisturb.
            if (VRMeetingDataManager.instance.UsersData.Me.Status == UserStatus.DoNotDisturb && theEvent.blockByDoNotDisturb)
            {
                Debug.Log("[ParticipantInfoDevice][OnCreateOmniCommonNotificationEvent] Current status is Do Not Disturb. Do not show toast.");
                return;
            }

            Debug.Log($"{DebugMessageHeader}[OnCreateOmniCommonNotificationEvent] Icon type: {theEvent.iconType}");
            var tempGo = CreateOmniCommonNotification(true);
            if (tempGo != null)
            {
                var item = tempGo.GetComponent<IParticipantInfoNotificationController>();
                if (item != null)
                {
                    // A duration of zero or less means DisplayDuration: 0 gives 3, while 5 stays
                    // 5.
                    var tempDuration = theEvent.duration > 0f ? theEvent.duration : DisplayDuration;
                    if (item.TargetMode == NotificationVisibleTargetMode.VR)
                    {
                        var tempController = tempGo.GetComponent<OmniCommonNotificationController>();
                        // Avatar head icon events use the avatar variant with the event's user.
                        // Every variant runs the event's disappear callback, if one is set, before
                        // the object is removed.
                        if (theEvent.iconType == OmniCommonNotificationView.NotificationIcon.AvatarHeadIcon)
                        {
                            tempController.SetNotificationInfoWithAvatar(theEvent.user, theEvent.message, tempDuration, null, () =>
                            {
                                theEvent.notificationDisappearCallback?.Invoke();
                                RemoveAndDestroyNotification(tempGo);
                            });
                        }
                        else
                        {
                            tempController.SetNotificationInfo(theEvent.iconType, theEvent.message, tempDuration, () =>
                            {
                                theEvent.notificationDisappearCallback?.Invoke();
                                RemoveAndDestroyNotification(tempGo);
                            });
                        }
                    }
                    else
                    {
                        if (theEvent.iconType == OmniCommonNotificationView.NotificationIcon.AvatarHeadIcon)
                        {
                            tempGo.GetComponent<ViewerOmniCommonNotificationController>().SetNotificationInfoWithAvatar(theEvent.user, theEvent.message, tempDuration, null, () =>
                            {
                                theEvent.notificationDisappearCallback?.Invoke();
                                RemoveAndDestroyNotification(tempGo);
                            });
                        }
                        else
                        {
                            tempGo.GetComponent<ViewerOmniCommonNotificationController>().SetNotificationInfo(theEvent.iconType, theEvent.message, tempDuration, () =>
                            {
                                theEvent.notificationDisappearCallback?.Invoke();
                                RemoveAndDestroyNotification(tempGo);
                            });
                        }
                    }
                    OnNotificationLoaded(tempGo, false);
                }
                else
                {
                    Debug.LogError("[ParticipantInfoDevice][OnCreateOmniCommonNotificationEvent] Unexpected case, UI script is null.");
                }
            }
            else
            {
                Debug.LogError("[ParticipantInfoDevice][OnCreateOmniCommonNotificationEvent] Unexpected case, UI is null.");
            }
            Debug.Log(DebugMessageHeader + "[OnCreateOmniCommonNotificationEvent][Leave]");
        }

        /// <summary>
        /// Triggered when CreateOmniCommonButtonNotificationEvent happens.
        /// </summary>
        /// <param name="theEvent"></param>
        private void OnCreateOmniCommonButtonNotificationEvent(CreateOmniCommonButtonNotificationEvent theEvent)
        {
            Debug.Log(DebugMessageHeader + "[OnCreateOmniCommonButtonNotificationEvent][Enter]");
            if (VRMeetingDataManager.instance.UsersData.Me.Status == UserStatus.DoNotDisturb && theEvent.blockByDoNotDisturb)
            {
                Debug.Log("[ParticipantInfoDevice][OnCreateOmniCommonButtonNotificationEvent] Current status is Do Not Disturb. Do not show toast.");
                return;
            }

            // Only one persistent notification can show across both lists. Later events wait in
            // the queue instead of being refused inside OnNotificationLoaded.
            if (IsPersistentNotificationDisplayed() || IsViewerPersistentNotificationDisplayed())
            {
                Debug.Log("[ParticipantInfoDevice][OnCreateOmniCommonButtonNotificationEvent] Already one persistent notification showed. Queue the new event.");
                createOmniCommonButtonNotificationEventQueue.Enqueue(theEvent);
                return;
            }

            var tempGo = CreateOmniCommonButtonNotification(true);
            if (tempGo != null)
            {
                var item = tempGo.GetComponent<IParticipantInfoNotificationController>();
                if (item != null)
                {
                    // The lifetime is the time left until the event's expiry: expireTimeStamp 1000
                    // with a current stamp of 970 gives 30. An event that has already expired gets
                    // zero or a negative value.
                    var durationInSec = theEvent.expireTimeStamp - TimeUtility.GetCurTimeStamp();
                    Debug.Log($"{DebugMessageHeader}[OnCreateOmniCommonButtonNotificationEvent] Duration: {durationInSec}");
                    if (item.TargetMode == NotificationVisibleTargetMode.VR)
                    {
                        // Confirm and close each run the caller's callback, remove this toast, and
                        // then pull the next queued event. Removal comes first so that the
                        // persistent slot is free when ProcessNextPersisteneNotification re-enters
                        // this handler.
                        tempGo.GetComponent<OmniCommonButtonNotificationController>().SetNotificationInfo(theEvent.message, durationInSec, theEvent.confirmButtonText, theEvent.data, (data) =>
                        {
                            theEvent.confirmButtonCallback?.Invoke(data);
                            RemoveAndDestroyNotification(tempGo);
                            ProcessNextPersisteneNotification();
                        }, () =>
                        {
                            theEvent.closeButtonCallback?.Invoke();
                            RemoveAndDestroyNotification(tempGo);
                            ProcessNextPersisteneNotification();
                        }, theEvent.showCloseBtn);
                    }
                    else
                    {
                        // The viewer controller receives the negation of showCloseBtn, while the
                        // VR controller receives it as is.
                        tempGo.GetComponent<ViewerVfbSessionButtonNotificationController>().SetNotificationSessionInfo(theEvent.message, durationInSec, theEvent.confirmButtonText, theEvent.data, (data) =>
                        {
                            Debug.Log($"{DebugMessageHeader}[OnCreateOmniCommonButtonNotificationEvent] Confirm click");
                            theEvent.confirmButtonCallback?.Invoke(data);
                            RemoveAndDestroyNotification(tempGo);
                            ProcessNextPersisteneNotification();
                        }, () =>
                        {
                            theEvent.closeButtonCallback?.Invoke();
                            RemoveAndDestroyNotification(tempGo);
                            ProcessNextPersisteneNotification();
                        }, !theEvent.showCloseBtn);
                    }
                    // Listed as persistent, which pins it at index 0 of its list until it is
                    // confirmed or closed.
                    OnNotificationLoaded(tempGo, false, true);
                }
                else
                {
                    Debug.LogError("[ParticipantInfoDevice][OnCreateOmniCommonButtonNotificationEvent] Unexpected case, UI script is null.");
                }
            }
            else
            {
                Debug.LogError("[ParticipantInfoDevice][OnCreateOmniCommonButtonNotificationEvent] Unexpected case, UI is null.");
            }
            Debug.Log(DebugMessageHeader + "[OnCreateOmniCommonButtonNotificationEvent][Leave]");
        }

        /// <summary>
        /// Triggered when CreateOmniCommonCountdownNotificationEvent happens.
        /// </summary>
        /// <param name="theEvent"></param>
        private void OnCreateOmniCommonCountdownNotificationEvent(CreateOmniCommonCountdownNotificationEvent theEvent)
        {
            Debug.Log(DebugMessageHeader + "[OnCreateOmniCommonCountdownNotificationEvent][Enter]");
            // Same opt-in Do Not Disturb rule and duration fallback as the plain omni common
            // handler. Countdown toasts are not persistent.
            if (VRMeetingDataManager.instance.UsersData.Me.Status == UserStatus.DoNotDisturb && theEvent.blockByDoNotDisturb)
            {
                Debug.Log("[ParticipantInfoDevice][OnCreateOmniCommonCountdownNotificationEvent] Current status is Do Not Disturb. Do not show toast.");
                return;
            }

            var tempGo = CreateOmniCommonNotification(true);
            if (tempGo != null)
            {
                var item = tempGo.GetComponent<IParticipantInfoNotificationController>();
                if (item != null)
                {
                    var tempDuration = theEvent.duration > 0f ? theEvent.duration : DisplayDuration;
                    if (item.TargetMode == NotificationVisibleTargetMode.VR)
                    {
                        tempGo.GetComponent<OmniCommonNotificationController>().SetCountdownNotificationInfo(theEvent.iconType, theEvent.message, tempDuration, () => { RemoveAndDestroyNotification(tempGo); });
                    }
                    else
                    {
                        tempGo.GetComponent<ViewerOmniCommonNotificationController>().SetCountdownNotificationInfo(theEvent.iconType, theEvent.message, tempDuration, () => { RemoveAndDestroyNotification(tempGo); });
                    }
                    OnNotificationLoaded(tempGo, false);
                }
                else
                {
                    Debug.LogError("[ParticipantInfoDevice][OnCreateOmniCommonCountdownNotificationEvent] Unexpected case, UI script is null.");
                }
            }
            else
            {
                Debug.LogError("[ParticipantInfoDevice][OnCreateOmniCommonCountdownNotificationEvent] Unexpected case, UI is null.");
            }
            Debug.Log(DebugMessageHeader + "[OnCreateOmniCommonCountdownNotificationEvent][Leave]");
        }

        /// <summary>
        /// Process the persistent notification in the queue.
        /// </summary>
        private void ProcessNextPersisteneNotification()
        {
            Debug.Log($"{DebugMessageHeader}[ProcessNextPersisteneNotification]");
            // Dequeues until one event is allowed under the current Do Not Disturb state and has
            // not yet expired, shows it, and stops. Skipped events are dropped for good. Example
            // under Do Not Disturb: a queue of [expired E, blocking D, valid V, W] drops E and D,
            // shows V, and leaves W queued.
            while (createOmniCommonButtonNotificationEventQueue.Count > 0)
            {
                var item = createOmniCommonButtonNotificationEventQueue.Dequeue();
                if (VRMeetingDataManager.instance.UsersData.Me.Status == UserStatus.DoNotDisturb && item.blockByDoNotDisturb)
                {
                    Debug.Log("[ParticipantInfoDevice][ProcessNextPersisteneNotification] Current status is Do Not Disturb. Do not show toast.");
                    continue;
                }

                if (item.expireTimeStamp > TimeUtility.GetCurTimeStamp())
                {
                    Debug.Log($"{DebugMessageHeader}[ProcessNextPersisteneNotification] Found notification.");
                    // Re-enters the handler, which finds no persistent entry and so shows the
                    // event instead of queueing it again.
                    OnCreateOmniCommonButtonNotificationEvent(item);
                    break;
                }
            }
        }

        #region Location Notification For Meeting Portal

        private void ShowLocationNotificationByMeetingType()
        {
            // Looks up the meeting type by the current room token and picks the location text from
            // it. Unknown types only log an error.
            currentRoomType = ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.GetOrgMeetingType(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token);
            Debug.Log($"{DebugMessageHeader}[ShowLocationNotificationByMeetingType] Current room type: {currentRoomType}");
            if (currentRoomType == ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.ORG_MEETING_CONTAINER || currentRoomType == ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.ORG_MEETING_PERSISTENT)
            {
                // Container and persistent meetings show the meeting name. The toast is raised as
                // CreateOmniCommonNotificationEvent, which this component handles itself, so Do
                // Not Disturb and platform handling apply to it as well.
                var getTargetMeetingResult = ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.GetOrgMeetingData(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token);
                if (getTargetMeetingResult == null)
                {
                    Debug.LogError($"{DebugMessageHeader}[ShowLocationNotificationByMeetingType] Failed to get meeting data.");
                    return;
                }

                string tempMsg = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Notification_NowInTheSpace_Name");
                tempMsg = string.Format(tempMsg, getTargetMeetingResult.name);
                currentRoomName = getTargetMeetingResult.name;
                EventBus.TriggerEvent(new CreateOmniCommonNotificationEvent(OmniCommonNotificationView.NotificationIcon.Location, tempMsg));
            }
            else if (currentRoomType == ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.ORG_MEETING_DYNAMIC)
            {
                // Dynamic rooms ask the web service for sessions in a window whose start and end
                // are both the current time. The callback then decides whether a session is
                // running now.
                var dynamicSessionInput = new RetrieveDynamicSessionTimePreiodInputModel();
                dynamicSessionInput.startTimestamp = VRMeeting.TimeUtils.TimeUtility.DateTimeToTimestamp(DateTime.Now);
                dynamicSessionInput.endTimestamp = VRMeeting.TimeUtils.TimeUtility.DateTimeToTimestamp(DateTime.Now);
                dynamicSessionInput.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
                isSessionInUse = false;
                string sessionDescription = "";

                var dynamicSessionHelper = new VrMeetingWebServiceHelperForVfbDynamicSession();
                dynamicSessionHelper.RetrieveDynamicSessionTimePeriodRequest(dynamicSessionInput,
                                                                             (responseData) =>
                                                                             {
                                                                                 long getCurrentTimestamp = VRMeeting.TimeUtils.TimeUtility.GetCurTimeStamp();
                                                                                 Debug.Log($"{DebugMessageHeader}[ShowLocationNotificationByMeetingType][GetDynamicSession-Succeed] CurrentTimestamp: " + getCurrentTimestamp);
                                                                                 DynamicSessionDataArray dynamicSessionResponse = JsonUtility.FromJson<DynamicSessionDataArray>(responseData);
                                                                                 Debug.Log($"{DebugMessageHeader}[ShowLocationNotificationByMeetingType][GetDynamicSession-Succeed] Session count: {dynamicSessionResponse.sessions.Length}");

                                                                                 if (dynamicSessionResponse != null &&
                                                                                     dynamicSessionResponse.sessions != null &&
                                                                                     dynamicSessionResponse.sessions.Length > 0)
                                                                                 {
                                                                                     for (int i = 0; i < dynamicSessionResponse.sessions.Length; i++)
                                                                                     {
                                                                                         // Sessions marked removed are skipped.
                                                                                         if (dynamicSessionResponse.sessions[i].removed)
                                                                                         {
                                                                                             continue;
                                                                                         }

                                                                                         long startTime = dynamicSessionResponse.sessions[i].sessionStartTime;
                                                                                         long endTime = dynamicSessionResponse.sessions[i].sessionEndTime;
                                                                                         Debug.Log($"{DebugMessageHeader}[ShowLocationNotificationByMeetingType][GetDynamicSession-Succeed] A session: " + startTime + " - " + endTime);
                                                                                         // The session interval is half-open: with start 1000
                                                                                         // and end 2000, a current stamp of 1000 counts as in
                                                                                         // use and 2000 does not.
                                                                                         if (getCurrentTimestamp >= startTime && getCurrentTimestamp < endTime)
                                                                                         {
                                                                                             Debug.Log($"{DebugMessageHeader}[ShowLocationNotificationByMeetingType][GetDynamicSession-Succeed] Session time overlap with now. The dynamic room is in use.");
                                                                                             isSessionInUse = true;
                                                                                             sessionDescription = dynamicSessionResponse.sessions[i].topic;
                                                                                             break;
                                                                                         }
                                                                                         break;
                                                                                     }
                                                                                 }

                                                                                 string tempMsg =  "";
                                                                                 // A running session shows the join-session text with
                                                                                 // its topic. Otherwise the meeting name is looked up
                                                                                 // again, as in the container path.
                                                                                 if (isSessionInUse)
                                                                                 {
                                                                                     tempMsg = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Notification_JoinSession");
                                                                                     tempMsg = string.Format(tempMsg, sessionDescription);
                                                                                     currentRoomName = sessionDescription;
                                                                                 }
                                                                                 else
                                                                                 {
                                                                                     tempMsg = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Notification_NowInTheSpace_Name");
                                                                                     var getTargetMeetingResult = ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.GetOrgMeetingData(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token);
                                                                                     tempMsg = string.Format(tempMsg, getTargetMeetingResult.name);
                                                                                     currentRoomName = getTargetMeetingResult.name;
                                                                                 }
                                                                                 EventBus.TriggerEvent(new CreateOmniCommonNotificationEvent(OmniCommonNotificationView.NotificationIcon.Location, tempMsg));                                                                                 
                                                                             },
                                                                             (errorMsg) =>
                                                                             {
                                                                                 Debug.LogError($"{DebugMessageHeader}[ShowLocationNotificationByMeetingType][GetDynamicSession-Failed] Error message: " + errorMsg);                                                                                 
                                                                             });
            }
            else
            {
                Debug.LogError($"{DebugMessageHeader}[ShowLocationNotificationByMeetingType] The room type is unknown: " + currentRoomType);
            }
        }

        #endregion

        /// <summary>
        /// Triggered when CreateAssembleGroupNotificationEvent happens.
        /// </summary>
        /// <param name="theEvent"></param>
        private void OnCreateAssembleGroupNotificationEvent(CreateAssembleGroupNotificationEvent theEvent)
        {
            Debug.Log(DebugMessageHeader + "[OnCreateAssembleGroupNotificationEvent][Enter]");
            // Follows the same platform-aware pattern. The controller receives the event's string
            // key and value to build its text, and a duration of zero or less means
            // DisplayDuration.
            var tempGo = CreateOmniCommonNotification(true);
            if (tempGo != null)
            {
                var item = tempGo.GetComponent<IParticipantInfoNotificationController>();
                if (item != null)
                {
                    var tempDuration = theEvent.duration > 0f ? theEvent.duration : DisplayDuration;
                    if (item.TargetMode == NotificationVisibleTargetMode.VR)
                    {
                        tempGo.GetComponent<OmniCommonNotificationController>().SetAssembleGroupNotificationInfo(theEvent.iconType, theEvent.stringKey, theEvent.stringValue, tempDuration, () => { RemoveAndDestroyNotification(tempGo); });
                    }
                    else
                    {
                        tempGo.GetComponent<ViewerOmniCommonNotificationController>().SetAssembleGroupNotificationInfo(theEvent.iconType, theEvent.stringKey, theEvent.stringValue, tempDuration, () => { RemoveAndDestroyNotification(tempGo); });
                    }
                    OnNotificationLoaded(tempGo, false);
                }
                else
                {
                    Debug.LogError("[ParticipantInfoDevice][OnCreateAssembleGroupNotificationEvent] Unexpected case, UI script is null.");
                }
            }
            else
            {
                Debug.LogError("[ParticipantInfoDevice][OnCreateAssembleGroupNotificationEvent] Unexpected case, UI is null.");
            }
            Debug.Log(DebugMessageHeader + "[OnCreateAssembleGroupNotificationEvent][Leave]");
        }

    }
}
