using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;

using CommonComponent;

using SmartLocalization;

using VRMeeting.AddressBook;
using VRMeeting.AgoraRtm;
using VRMeeting.Events;
using VRMeeting.Events.Multiplayer;
using FriendGraph.Model;
using FriendGraph;
using VRMeeting.Events.FriendGraph;
using VRMeeting.Events.PersonalOffice;
using VRMeeting.Session;
using PhotonRealtimePlayer    = Photon.Realtime.Player;
using UserOnLineLocationInfo  = VRMeeting.AddressBook.UserOnLineLocationInfo;
using VRMeeting.Users;
using VRMeeting.PrivateTalk;
using VRMeeting.Altatro.VFB.Events;
using VRMeeting.TimeUtils;
using VRMeeting.PDS.UI.Panel.VFB;
using UserRelationship = FriendGraph.Model.UserRelationship;
using UserStatus = VRMeeting.Users.UserStatus;

namespace VRMeeting.PDS.UI.Panel
{
    /// <summary>
    /// A Unity component whose serialized view, dialog, multiple-invite and panel references are
    /// wired in the inspector. They must be set before OnEnable runs, because OnEnable and
    /// OnDisable use addressBookDetailAreaView and addressBookDialogManager without null checks.
    /// All other instance state describes the single user currently shown, and SetUser replaces it
    /// wholesale.
    /// </summary>
    public class AddressBookDetailAreaProfileController : MonoBehaviour
    {
        private const int DisableVisitReasonNone = 0;
        private const int DisableVisitReasonFriendNotAtHome = 1;
        private const int DisableVisitReasonFriendHomeFull = 2;
        private const int DisableVisitReasonIAlreadyAtFriendHome = 4;

        /// <summary>
        /// Reasons for disabling instant invite, combined the same way in
        /// disableInstantInviteReason. Being at home in a full room that the friend is already in
        /// sets 2 | 4 = 6, and not being at home sets 1. Invite is offered only when the total is
        /// zero and the friend's status is known and not offline.
        /// </summary>
        private const int DisableInstantInviteReasonNone = 0;
        private const int DisableInstantInviteReasonIAmNotAtHome = 1;
        private const int DisableInstantInviteReasonMyHomeFull = 2;
        private const int DisableInstantInviteReasonFriendAlreadyAtMyHome = 4;

        // Components UI
        [SerializeField]
        private AddressBookDetailAreaView addressBookDetailAreaView;
        [SerializeField]
        private AddressBookDialogManager addressBookDialogManager;
        [SerializeField]
        private AddressBookMultipleInviteController addressBookMultipleInviteController;

        // Syncronize RTM
        private VRMeeting.AgoraRtm.SyncRTMUserInviteHandler syncRTMUserInviteHandler = null;
        /// <summary>
        /// Guards SendRTMInvitation so that one wait cycle sends at most one request. It is set
        /// when the request goes out, and cleared whenever a flow starts or ends: in SetUser,
        /// OnDisable, the accept and cancel handlers, the multiple-invite callbacks and the dialog
        /// stop, timeout and reconnect-cancel handlers.
        /// </summary>
        private bool isRtmRequestSent = false;

        /// <summary>
        /// Preferred name of the user removed by the last successful Unfriend call.
        /// OnSendFriendRequestButtonPress treats a match as permission to send a new request even
        /// while the cached status still reads Friend. SetUser clears it.
        /// </summary>
        private string unfriendUserPreferredName = "";

        /// <summary>
        /// Snapshot of the friend's room as reported by RTM property changes, and the defaults mean
        /// "unknown". Both capacities start at zero, which makes isFriendHomeFull true because 0
        /// &lt; 0 is false, until MaxUsers and CurUsers arrive. Status starts as Unknown, which
        /// keeps SendRTMInvitation from sending until OwnerStatus reports Online.
        /// </summary>
        private class RoomOwnerProperty
        {
            public bool isAtHome                         = false;
            public int  maxCapacity                      = 0;
            public int  currentcapacity                  = 0;
            public VRMeeting.AgoraRtm.OwnerStatus status = VRMeeting.AgoraRtm.OwnerStatus.Unknown;
        }
        /// <summary>
        /// Replaced with a fresh instance in SetUser so that values from the previous user's
        /// channel never reach the new user's buttons. OnPropertyChangedCalback and
        /// OnOwnerLeftChannel write into it.
        /// </summary>
        RoomOwnerProperty friendRoomProperty = new RoomOwnerProperty();

        [SerializeField]
        private PDSPanelAddressBookController pDSPanelAddressBookController;

        // Callbacks
        public Action<IUserRelationship> sendFriendRequestCallback              = null;
        public Action<IUserRelationship> retractFriendRequestCallback           = null;
        public Action<IUserRelationship> acceptFriendRequestCallback            = null;
        public Action<IUserRelationship> rejectFriendRequestCallback            = null;
        public Action<IUserRelationship> chatCallback                           = null;
        public Action<IUserRelationship> viewMoreCallback                       = null;
        public Action<IUserRelationship> editNickNameCallback                   = null;
        public Action<IUserRelationship> muteCallback                           = null;
        public Action<IUserRelationship> optionUnfriendCallback                 = null;
        public Action<IUserRelationship> enterFriendHomeCallback                = null;
        public Action<IUserRelationship> inviteFriendToMyHomeCallback           = null;
        public Action<IUserRelationship> backCallback                           = null;
        public Action<IUserRelationship> favoriteSwitchCallback                 = null;
        /// <summary>
        /// Action run by OnVisitJoinFriendSpaceButtonPress. It is not only set from outside:
        /// EnableButtonsByFriendShipAndFriendStatus and UpdateJoinFriendSpaceUI point it at
        /// OnEnterOtherHomePress or OnJoinFriendsFriendSpace depending on where the friend is. The
        /// same button therefore either visits the friend or joins the space the friend is in.
        /// </summary>
        public Action                           visitFriendSpaceCallback        = null;
        /// <summary>
        /// One-shot continuation that JoinFriendsFriendSpace sets to DoEnterOtherHome.
        /// OnPropertyChangedCalback fires it with currentUserInSpaceOwner once the newly connected
        /// channel reports its OwnerId, then nulls it.
        /// </summary>
        public Action<IUserRelationship> JoinFriendsFriendSpaceCallback         = null;

        /// <summary>
        /// Room data returned by the file-room lookup after a join-home acceptance.
        /// TransitToOtherRoom reads it and does nothing while it is null.
        /// </summary>
        VRMeeting.Session.FileRoomData nextRoomData = null;
        /// <summary>
        /// Continuation for the single outstanding file-room lookup. A new lookup overwrites it,
        /// the success handler runs it once and clears it, and the error handler leaves it as it
        /// is.
        /// </summary>
        CallbackDefs.VoidDelegate      getFileRoomDataByRoomIdFromServerCb = null;

        /// <summary>
        /// Which flow the pending RTM wait belongs to; None means no flow is active.
        /// OnConnectionConnected uses it to choose between retrying DoInviteFriendToMyHome and
        /// retrying DoEnterOtherHome, and OnRTMCanceled uses it to pick the notification text.
        /// </summary>
        InvitationType currentInvitationType = InvitationType.None;
        /// <summary>
        /// True while a request is out and unanswered. OnRTMAccepted and OnRTMCanceled ignore
        /// messages when it is false, and OnConnectionDisconnected turns the wait into a reconnect
        /// wait only when it is true.
        /// </summary>
        bool isWaitingForFriendResponse      = false;
        /// <summary>
        /// True while the reconnect dialog stands in for a flow that could not start.
        /// OnConnectionConnected consumes it to resend, and the dialog's cancel button clears it.
        /// </summary>
        bool isWaitingForReconnecting        = false;
        /// <summary>
        /// Accumulated disable reasons. EnableButtonsByFriendShipAndFriendStatus sets and clears
        /// individual bits, so each call changes only the bits whose condition it re-evaluated.
        /// SetUser resets both values to None.
        /// </summary>
        int disableVisitReason               = DisableVisitReasonNone;
        int disableInstantInviteReason       = DisableInstantInviteReasonNone;

        /// <summary>
        /// Account passed to the private-talk menu. It is written only when UpdatePrivateTalkButton
        /// enables the talk button, so OnTalkButtonPress uses the last account for which talk was
        /// allowed.
        /// </summary>
        string friendUserId                         = null;
        /// <summary>
        /// Derived from friendRoomProperty on each run of EnableButtonsByFriendShipAndFriendStatus.
        /// While it is true, OnEnterOtherHomePress shows a notification instead of sending a visit
        /// request.
        /// </summary>
        bool isFriendHomeFull                       = false;
        List<AddressBookContactItemController> friendFriendsGameObjectList = new List<AddressBookContactItemController>();
        IEnumerator generateFriendFriendsListCoroutine = null;

        IUserRelationship currentUser        = null; // The user will be displayed on profile.
        /// <summary>
        /// Resolved from the profile user's location URL by UpdateJoinFriendSpaceUI. It is cleared
        /// at the start of each join-UI update and set only when that lookup returns a user with an
        /// Iri. While it is non-null, the cancel and timeout paths reconnect to the profile user's
        /// channel, because JoinFriendsFriendSpace moved the handler to the owner's channel.
        /// </summary>
        IUserRelationship currentUserInSpaceOwner = null; // The friend of the user displayed on profile.

        IUserRelationship rtmConnectedUser = null; // Current rtm connection is connected to this user.

        /// <summary>
        /// Compares by PreferredUsername rather than by object identity, so a refreshed profile
        /// object for the same user still counts as the target. GetUserFriends uses it to drop
        /// answers that arrive after another user was selected.
        /// </summary>
        bool IsTargetUser(IUserRelationship user)
        {
            if (currentUser.PreferredUsername != user.PreferredUsername)
            {
                return false;
            }
            return true;
        }

        private float nextRefreshTime = 0;
        private const float REFRESH_DURATION = 9.0f;

        private CountdownTimer countdownTimer;
        /// <summary>
        /// Pending invitation record for the shown user, looked up in the multiple-invite
        /// controller's pending list. Its expireTimestamp drives the countdown on the cancel-invite
        /// button.
        /// </summary>
        public VRMeeting.AgoraRtm.InvitationData currentUserInvitation;
        /// <summary>
        /// Set while an add-favorite or remove-favorite request is in flight so that repeated
        /// presses are ignored. Both the completion handler and the failure handler clear it.
        /// </summary>
        private bool switchingFavorite;

        /// <summary>
        /// Runs each time the panel becomes active. It refreshes the language and registers the
        /// handlers that OnDisable removes. If a user was already selected before the panel was
        /// hidden, it rebuilds that user's buttons and reconnects to a friend's channel, since
        /// OnDisable released that channel.
        /// </summary>
        public void OnEnable()
        {
            ChangeProfileViewLanguage();
            addressBookDetailAreaView.SetProfileChatButtonInteractable(AddressBookUtils.isSupportChatFuncs);

            // The handler list passed here must match the list passed to UnRegisterInviteCallback
            // in OnDisable. Otherwise callbacks would keep reaching a disabled component or never
            // be removed.
            VRMeeting.AgoraRtm.SyncRTMUserManager.instance.RegisterInviteCallback(OnPropertyChangedCalback, OnJoinChannelSuccess, OnJoinChannelFail, OnRTMAccepted, OnRTMCanceled, OnConnectionConnected, OnConnectionDisconnected, OnOwnerLeftChannel);


            // Instant invites are tracked by the multiple-invite handler rather than the
            // per-friend handler. Its property changes are routed into the same
            // OnPropertyChangedCalback.
            VRMeeting.AgoraRtm.SyncRTMUserMultipleInviteHandler syncRTMUserMultipleInviteHandler = VRMeeting.AgoraRtm.SyncRTMUserManager.instance.InitMultipleInviteHandler();
            if (syncRTMUserMultipleInviteHandler != null)
            {
                syncRTMUserMultipleInviteHandler.RegisterInviteCallback(this.OnRTMMultipleInviteAccepted,
                                                                        this.OnRTMMultipleInviteDecline,
                                                                        this.OnRTMMultipleInviteCancel,
                                                                        this.OnRTMMultipleInviteTimeout);

                syncRTMUserMultipleInviteHandler.RegisterOnPropertyChanged(this.OnPropertyChangedCalback);
            }
            else
            {
                Debug.LogError("[AddressBookDetailAreaProfileController][OnEnable] RTM MultipleInviteHandler is null");
            }

            // currentUser survives a disable and enable, so the buttons are recomputed from fresh
            // presence and room state instead of whatever was showing when the panel closed.
            if (currentUser != null)
            {
                EnableButtonsByFriendShipAndFriendStatus(currentUser);

                if (currentUser.Status == FriendshipStatus.Friend)
                {
                    // Connect to friend's channel to get status.
                    Debug.Log("[AddressBookDetailAreaProfileController][OnEnable] Connect to friend's channel to get status.");
                    StartConnectingToFriendChannel(currentUser);
                }
            }

            // For hidding drop down menu during stand by
            CommonComponent.EventBus.StartListeningEvent<VRMeeting.Tutorial.Event.SettingPanelOpenCloseEvent>(OnSettingPanelOpenCloseEvent);
            // These four room events matter only while an instant invite awaits an answer; in that
            // case their handlers resend this room's occupancy to the invitee.
            CommonComponent.EventBus.StartListeningEvent<OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);
            CommonComponent.EventBus.StartListeningEvent<OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoom);
            CommonComponent.EventBus.StartListeningEvent<PlayerJoinedRoomEvent>(OnPlayerJoinedRoom);
            CommonComponent.EventBus.StartListeningEvent<PlayerReJoinedRoomEvent>(OnPlayerReJoinedRoom);

            CommonComponent.EventBus.StartListeningEvent<PrivateTalkStopEvent>(OnPrivateTalkStop);

            // Friend-graph updates keep the nickname and the status, location, talk and join
            // controls in step with changes pushed for the shown user.
            CommonComponent.EventBus.StartListeningEvent<FriendGraphFriendListUpdateItem>(OnFriendGraphFriendListUpdateItem);
            CommonComponent.EventBus.StartListeningEvent<FriendGraphOtherUserOnlineStatusChanged>(OnFriendGraphOtherUserOnlineStatusChanged);
        }

        /// <summary>
        /// Closes any open dialogs first so that no dialog callback fires into a disabled panel,
        /// then removes every handler that OnEnable added. Any in-flight wait is abandoned: the
        /// flags are cleared, and the friend-channel handler is cancelled and released.
        /// </summary>
        private void OnDisable()
        {
            addressBookDialogManager.CloseDialog();
            addressBookDialogManager.CloseWaitDialog();

            VRMeeting.AgoraRtm.SyncRTMUserManager.instance.UnRegisterInviteCallback(OnPropertyChangedCalback, OnJoinChannelSuccess, OnJoinChannelFail, OnRTMAccepted, OnRTMCanceled, OnConnectionConnected, OnConnectionDisconnected, OnOwnerLeftChannel);

            // Fetched through the same call used in OnEnable so that the same delegate instances
            // can be unregistered.
            VRMeeting.AgoraRtm.SyncRTMUserMultipleInviteHandler syncRTMUserMultipleInviteHandler = VRMeeting.AgoraRtm.SyncRTMUserManager.instance.InitMultipleInviteHandler();
            if (syncRTMUserMultipleInviteHandler != null)
            {
                syncRTMUserMultipleInviteHandler.UnregisterInviteCallback(this.OnRTMMultipleInviteAccepted,
                                                                          this.OnRTMMultipleInviteDecline,
                                                                          this.OnRTMMultipleInviteCancel,
                                                                          this.OnRTMMultipleInviteTimeout);

                syncRTMUserMultipleInviteHandler.UnRegisterOnPropertyChanged(this.OnPropertyChangedCalback);
            }
            else
            {
                Debug.LogError("[AddressBookDetailAreaProfileController][OnDisable] RTM MultipleInviteHandler is null");
            }

            // A hidden panel cannot answer an accept or cancel message, so the wait state is
            // dropped here. Without this, a later OnRTMAccepted would act on a flow the user can
            // no longer see.
            isRtmRequestSent = false;
            isWaitingForFriendResponse = false;
            currentInvitationType = InvitationType.None;

            StopConnectingToFriendChannel();

            CommonComponent.EventBus.StopListeningEvent<VRMeeting.Tutorial.Event.SettingPanelOpenCloseEvent>(OnSettingPanelOpenCloseEvent);
            CommonComponent.EventBus.StopListeningEvent<OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);
            CommonComponent.EventBus.StopListeningEvent<OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoom);
            CommonComponent.EventBus.StopListeningEvent<PlayerJoinedRoomEvent>(OnPlayerJoinedRoom);
            CommonComponent.EventBus.StopListeningEvent<PlayerReJoinedRoomEvent>(OnPlayerReJoinedRoom);

            CommonComponent.EventBus.StopListeningEvent<PrivateTalkStopEvent>(OnPrivateTalkStop);

            CommonComponent.EventBus.StopListeningEvent<FriendGraphFriendListUpdateItem>(OnFriendGraphFriendListUpdateItem);
            CommonComponent.EventBus.StopListeningEvent<FriendGraphOtherUserOnlineStatusChanged>(OnFriendGraphOtherUserOnlineStatusChanged);
        }

        /// <summary>
        /// The countdown is advanced here on each frame while it runs. Unity does not call Update
        /// on a disabled component, so the countdown pauses while the panel is hidden.
        /// </summary>
        private void Update()
        {
            // Handle countdown timer to update remaining time
            if (countdownTimer != null && countdownTimer.IsTimerRunning())
            {
                countdownTimer.UpdateTimer();
            }
        }

        /**
         * @brief Update UI about locationInfo and OnlineStatus texts, PrivateTalk button and JoinFriendSpace button
         */
        private void OnFriendGraphOtherUserOnlineStatusChanged(FriendGraphOtherUserOnlineStatusChanged arg1)
        {
            // Pushed status changes are applied only on the Chat and ContactList tabs, and only
            // when the event's Iri equals the shown user's Iri. Updates for other users, and any
            // update while the shown user has no Iri, are ignored.
            if (PDSPanelAddressBookController.isTab(PDSPanelAddressBookController.ActiveTab.Chat) ||
                PDSPanelAddressBookController.isTab(PDSPanelAddressBookController.ActiveTab.ContactList))
            {
                if (arg1 != null && currentUser != null && currentUser.Iri != null && arg1.userIri == currentUser.Iri)
                {
                    UpdateCurrentOnlineStautsAndLocationUI(arg1.onlineStatusType);
                    UpdateUserProfileButtons(arg1.onlineStatusType, arg1.Locations);
                }
            }
        }

        /// <summary>
        /// Enum counterpart of the string-based overload, used for pushed status events. Only five
        /// enum values are mapped; any other value is logged and shown as unknown.
        /// </summary>
        private void UpdateCurrentOnlineStautsAndLocationUI(UserStatus onlineStatusType)
        {
            switch (onlineStatusType)
            {
                case UserStatus.Online:
                    {
                        addressBookDetailAreaView.SetStatusOnline();
                    }
                    break;
                case UserStatus.Busy:
                    {
                        addressBookDetailAreaView.SetStatusBusy();
                    }
                    break;
                case UserStatus.Offline:
                    {
                        addressBookDetailAreaView.SetStatusOffline();
                    }
                    break;
                case UserStatus.BeRightBack:
                    {
                        addressBookDetailAreaView.SetStatusBeRightBack();
                    }
                    break;
                case UserStatus.DoNotDisturb:
                    {
                        addressBookDetailAreaView.SetStatusDoNotDistrub();
                    }
                    break;
                default:
                    {
                        Debug.LogWarning($"[{GetType().Name}][UpdateCurrentOnlineStautsAndLocationUI] unsupport onlineStatusType == {onlineStatusType}");
                        addressBookDetailAreaView.SetStatusUnknown();
                    }
                    break;
            }
        }

        /// <summary>
        /// Applies a pushed status change to the talk, invite and join buttons. Offline disables
        /// invite and also hides the cancel-invite status text and countdown. Only the first
        /// location whose Service is vvh drives the join button; if none matches, the join button
        /// keeps its previous state.
        /// </summary>
        private void UpdateUserProfileButtons(UserStatus onlineStatusType, IUserLocation[] Locations)
        {
            // update private talk button
            UpdatePrivateTalkButton(currentUser, onlineStatusType);

            // update invite button - invite
            if (onlineStatusType != UserStatus.Offline)
            {
                addressBookDetailAreaView.EnableInviteButton(true, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Invite_Btn"));
            }
            else
            {
                addressBookDetailAreaView.EnableInviteButton(false, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Invite_Btn"));
                // cancel invitational button will be clear, if friends offline nwo
                addressBookDetailAreaView.updateCancelInviteButtonStatusText(false, "");
                addressBookDetailAreaView.updateCancelInviteButtonCountDownInfo(false, 0);
            }

            // update Join function, for personal space only
            foreach (IUserLocation userLocation in Locations)
            {
                if (userLocation != null &&
                    userLocation.Service == "vvh")
                {
                    UpdateJoinFriendSpaceUI(currentUser, onlineStatusType, userLocation.Name, userLocation.Url);
                    break;
                }
            }
        }

        /// <summary>
        /// Broadcasts each RTM callback name together with the currently shown user, so other
        /// listeners can follow channel activity without registering on the handler themselves.
        /// </summary>
        private void NotifyInviteCB(string callbackName)
        {
            Debug.Log("[AddressBookDetailAreaProfileController][NotifyInviteCB] " + callbackName);
            CommonComponent.EventBus.TriggerEvent<VRMeeting.FriendInviteCallbackEvent>(new VRMeeting.FriendInviteCallbackEvent(currentUser, callbackName));
        }

        public void ChangeProfileViewLanguage()
        {
            addressBookDetailAreaView.ChangeProfileViewLanguage();
        }

        public void EnableEmptyProfileUI(PDSPanelAddressBookController.ActiveTab tab)
        {
            addressBookDetailAreaView.EnableEmptyProfileUI(tab);
        }

        /// <summary>
        /// Entry point when a user is picked. currentUser is assigned first because every call
        /// after it, and every asynchronous callback those calls start, reads currentUser to decide
        /// whether its answer still applies. The RTM flags, disable reasons and room snapshot are
        /// reset before any button logic runs, so nothing from the previous user is reused.
        /// </summary>
        public void SetUser(PDSPanelAddressBookController.ActiveTab tab, IUserRelationship user)
        {
            // Reset data associated with the previous user.
            // Don't move this two line, reorder will cause bugs.
            currentUser = user;
            currentInvitationType = InvitationType.None;
            isRtmRequestSent = false;
            isWaitingForFriendResponse = false;
            unfriendUserPreferredName = "";

            friendRoomProperty = new RoomOwnerProperty();
            disableVisitReason = DisableVisitReasonNone;
            disableInstantInviteReason = DisableInstantInviteReasonNone;

            // Enable friend loading UI.
            addressBookDetailAreaView.EnableLoadingScreen(tab);

            // Close user profile option.
            addressBookDetailAreaView.DisableUserProfileOptionsMenu();

            // Buttons are drawn at once from the cached relationship while the loading screen is
            // up. GetUserProfile redraws them when the fresh profile arrives.
            EnableOptionsByFriendShip(currentUser);
            EnableButtonsByFriendShipAndFriendStatus(currentUser);

            // Enable characterModelTerminal
            addressBookDetailAreaView.SetTargetUser(currentUser);


            // Get profile of user. If target user is not reset in profile, reset user in profile.
            GetUserProfile(tab, currentUser);

            // Loads the user's friends for the head-icon row. Its callback uses IsTargetUser to
            // discard the result if another user has been selected by then.
            GetUserFriends(tab, user);

            // Only the Friend status connects to a channel. Favorite is a separate status value
            // and does not take this branch.
            if (currentUser.Status == FriendshipStatus.Friend)
            {
                // Connect to friend's channel to get status.
                UnityEngine.Debug.Log("[AddressBookDetailAreaProfileController][SetUser] Connect to friend's channel to get status.");
                StartConnectingToFriendChannel(currentUser);
            }
        }

        /// <summary>
        /// Rebinds the per-friend RTM handler to the channel of the given user. An existing handler
        /// is cancelled and released first, so switching users, or switching to a space owner in
        /// JoinFriendsFriendSpace, replaces the connection rather than adding one. The channel id
        /// is derived from the user's account, which is looked up from the user's Iri.
        /// </summary>
        private void StartConnectingToFriendChannel(IUserRelationship user)
        {
            UnityEngine.Debug.Log("[AddressBookDetailAreaProfileController][StartConnectingToFriendChannel]");

            if (user == null)
            {
                UnityEngine.Debug.LogError("[AddressBookDetailAreaProfileController][StartConnectingToFriendChannel] User is null.");
                return;
            }

            if (syncRTMUserInviteHandler != null)
            {
                syncRTMUserInviteHandler.CancelInvite();
                VRMeeting.AgoraRtm.SyncRTMUserManager.instance.UnInitInviteHandler(syncRTMUserInviteHandler);
                syncRTMUserInviteHandler = null;
            }

            // The same Iri → account → channel id mapping is repeated in DoInviteFriendToMyHome
            // and DoEnterOtherHome when they create a handler, so all three reach the same channel
            // for a given user.
            string accountId = VRMeetingAddressBookDataManager.instance.GetBRARIBEXAccountByIri(user.Iri);
            syncRTMUserInviteHandler = VRMeeting.AgoraRtm.SyncRTMUserManager.instance.InitInviteHandler(VRMeeting.AgoraRtm.SyncRTMUserManager.GetUserChannelIdByAccoundId(accountId));
            if (syncRTMUserInviteHandler == null)
            {
                UnityEngine.Debug.LogError("[AddressBookDetailAreaProfileController][StartConnectingToFriendChannel] Init syncRTMUserInviteHandler failed.");
                return;
            }
        }

        /// <summary>
        /// Used before chat and before unfriending, as well as on disable. A second call finds the
        /// field null and does nothing.
        /// </summary>
        private void StopConnectingToFriendChannel()
        {
            UnityEngine.Debug.Log("[AddressBookDetailAreaProfileController][StopConnectingToFriendChannel]");
            if (syncRTMUserInviteHandler != null)
            {
                syncRTMUserInviteHandler.CancelInvite();
                VRMeeting.AgoraRtm.SyncRTMUserManager.instance.UnInitInviteHandler(syncRTMUserInviteHandler);
                syncRTMUserInviteHandler = null;
            }
        }

        /// <summary>
        /// Drops every externally assigned hook. This includes visitFriendSpaceCallback and
        /// JoinFriendsFriendSpaceCallback, which this class also assigns itself; a later join-UI
        /// update or visit request can set those two again.
        /// </summary>
        public void ClearCallbacks()
        {
            sendFriendRequestCallback = null;
            retractFriendRequestCallback = null;
            acceptFriendRequestCallback = null;
            rejectFriendRequestCallback = null;
            chatCallback = null;
            viewMoreCallback = null;
            editNickNameCallback = null;
            muteCallback = null;
            optionUnfriendCallback = null;
            enterFriendHomeCallback = null;
            inviteFriendToMyHomeCallback = null;
            backCallback = null;
            visitFriendSpaceCallback = null;
            JoinFriendsFriendSpaceCallback = null;
            favoriteSwitchCallback = null;
        }

        /**
         * @brief Check if I am at self personal office.
         * @return If at self personal office, return true. Or else, return false.
         */
        private bool AmIAtSelfHome()
        {
            // True only when session data and a current room exist, the signed-in account created
            // that room, and the room carries the personal-office flag. Any missing piece yields
            // false.
            bool atHome = false;

            if (VRMeetingDataManager.instance.SessionData != null &&
                VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null &&
                CommonComponent.SocialManager.instance.IsSignInAccount(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator) &&
                VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice)
            {
                atHome = true;
            }

            UnityEngine.Debug.Log($"[AddressBookDetailAreaProfileController][AmIAtSelfHome] Am I at self home: {atHome}");

            return atHome;
        }

        /**
         * @brief Check if I am at the home of selected user.
         * @param user The user that I am not at the home of him/her.
         * @return If at other personal office, return true. Or else, return false.
         */
        private bool AmIAtFriendHome(IUserRelationship user)
        {
            // Matching is by substring: the room counts as the friend's home when it is a personal
            // office and the friend's Iri contains the room's creator value.
            bool atHome = false;

            if (VRMeetingDataManager.instance.SessionData != null &&
                VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null &&
                VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice &&
                user.Iri.Contains(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator))
            {
                atHome = true;
            }

            UnityEngine.Debug.Log($"[AddressBookDetailAreaProfileController][AmIAtSelfHome] Am I at friend home: {atHome}");

            return atHome;
        }

        /**
         * @brief Check if the selected friend is at the same room as me.
         * @param user The friend whom I want to check status with.
         * @return If friend is at the same room, return true. Or return false.
         */
        private bool AreIAndFriendAtSameRoom(IUserRelationship user)
        {
            bool isAtSameRoom = false;

            // Scans every online user in the current room. Each one's CommunityUserData is
            // deserialized as a UserRelationship and its PreferredUsername is compared with the
            // given user's. An entry that fails to deserialize is logged with a masked name and
            // skipped, so the scan goes on; an empty or missing list yields false.
            if (VRMeetingDataManager.instance.UsersData != null)
            {
                VRMeeting.Users.User[] allOnlineUsers = VRMeetingDataManager.instance.UsersData.AllOnlineUsers;
                if (allOnlineUsers != null && allOnlineUsers.Length > 0)
                {
                    foreach (VRMeeting.Users.User userInRoom in allOnlineUsers)
                    {
                        try
                        {
                            UserInfo userInRoomInfo;
                            userInRoomInfo = JsonConvert.DeserializeObject<UserRelationship>(userInRoom.CommunityUserData);
                            if (userInRoomInfo.PreferredUsername == user.PreferredUsername)
                            {
                                // Current user is in room.
                                isAtSameRoom = true;
                                break;
                            }
                        }
                        catch (Exception e)
                        {
                            Debug.LogError($"[{GetType().Name}][{"AreIAndFriendAtSameRoom"}] Failed to deserialize CommunityUserData of {SyncStringUtils.GetHideString(userInRoom.Profile.Name, 1)}. Message: {e.Message}.");
                        }
                    }
                }
            }

            UnityEngine.Debug.Log($"[AddressBookDetailAreaProfileController][AreIAndFriendAtSameRoom] I and friend are at same room: {isAtSameRoom}");

            return isAtSameRoom;
        }

        /// <summary>
        /// Returns true when the room has no free slot, counting the local user among the
        /// occupants. Worked example: 3 other online users plus me gives 4; with maxNumberCanJoin
        /// 4, 4 &lt; 4 is false, so the room is full, while with 5 it is not. Without room data the
        /// maximum stays 0, so the room always counts as full.
        /// </summary>
        private bool IsCurrentRoomFull()
        {
            int roomMax                   = 0;
            // Starts at 1 for the local user. When the user list is present, one is likewise added
            // to its length.
            int roomCurrentCapacityIncMine = 1;

            if (VRMeetingDataManager.instance != null &&
                VRMeetingDataManager.instance.SessionData != null &&
                VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null)
            {
                roomMax = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.maxNumberCanJoin;
            }

            if (VRMeetingDataManager.instance != null &&
                VRMeetingDataManager.instance.UsersData != null)
            {
                roomCurrentCapacityIncMine = VRMeetingDataManager.instance.UsersData.AllOnlineUsers.Length + 1;
            }

            if (roomCurrentCapacityIncMine < roomMax)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Parameterless overload so that Unity's Invoke, which calls a method by name without
        /// arguments, can schedule a delayed refresh of whoever is shown at that moment.
        /// </summary>
        private void RefreshFriendOnlineStatusAndLocation()
        {
            RefreshFriendOnlineStatusAndLocation(currentUser);
        }

        /// <summary>
        /// Requests presence for a single user from the vvh service and applies it to the status
        /// text, location, talk, invite and join controls. The success path needs exactly one
        /// result. Any other count, like a failed request, passes empty strings to the status
        /// mapper, which matches no known status and shows unknown, and it disables talk.
        /// </summary>
        private void RefreshFriendOnlineStatusAndLocation(IUser user)
        {
            if (user == null)
            {
                return;
            }

            //get user online location and minus the time
            VRMeetingAddressBookDataManager.instance.GetUsersOnlineLocationsAndStatuses(new IUser[] { user }, "vvh", DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                (List<UserOnLineLocationInfo> infos, long reqTime) => {
                    if (infos != null && infos.Count == 1)
                    {
                        UserOnLineLocationInfo info = infos[0];

                        UpdateCurrentOnlineStautsAndLocationUI(info.OnlineStatus, info.OnlineLocation);

                        UpdatePrivateTalkButton(user, info.OnlineStatus);

                        // The invite button follows only presence here, while
                        // EnableButtonsByFriendShipAndFriendStatus applies the friendship-based
                        // reasons. Whichever of the two runs last decides the button's state.
                        addressBookDetailAreaView.EnableInviteButton(info.OnlineStatus != null && !info.OnlineStatus.Equals("offline"), LanguageManager.Instance.GetTextValue("STRING_AddressBook_Invite_Btn"));
                        UpdateJoinFriendSpaceUI(user, info.OnlineStatus, info.OnlineLocation, info.OnlineLocationUrl);

                        // Rebroadcasts the fetched presence with target LOCATION_AND_STATUS, so
                        // the matching list entry can mirror the profile without making its own
                        // request.
                        CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.FriendGraph.FriendGraphFriendListUpdateItem(VRMeeting.Events.FriendGraph.TargetUI.LOCATION_AND_STATUS, user, info));
                    }
                    else
                    {
                        Debug.LogError($"[{GetType().Name}][{"RefreshFriendOnlineAndLocation"}][OnSuccess] info is null");
                        UpdateCurrentOnlineStautsAndLocationUI("", "");
                        UpdatePrivateTalkButton(user, null);
                    }
                },
                (FriendGraphSession session, long requestTime, ErrorResponse errorResponse) =>
                {
                    Debug.LogError($"[{GetType().Name}][{"RefreshFriendOnlineAndLocation"}][OnFailed] " + errorResponse.Msg);
                    UpdateCurrentOnlineStautsAndLocationUI("", "");
                    UpdatePrivateTalkButton(user, null);
                });
        }

        /// <summary>
        /// Maps the backend status strings to the view's status states; the comparisons are
        /// case-sensitive. A null status shows offline with no location. An unrecognised string
        /// shows unknown but still displays the location. Location text is blanked only for
        /// offline.
        /// </summary>
        private void UpdateCurrentOnlineStautsAndLocationUI(string OnlineStatus, string OnlineLocation)
        {
            if (OnlineStatus != null)
            {
                if (OnlineStatus.Equals("offline"))
                {
                    addressBookDetailAreaView.SetStatusOffline();
                }
                else if (OnlineStatus.Equals("online"))
                {
                    addressBookDetailAreaView.SetStatusOnline();
                }
                else if (OnlineStatus.Equals("busy"))
                {
                    addressBookDetailAreaView.SetStatusBusy();
                }
                else if (OnlineStatus.Equals("idle"))
                {
                    addressBookDetailAreaView.SetStatusIdle();
                }
                else if (OnlineStatus.Equals("be-right-back"))
                {
                    addressBookDetailAreaView.SetStatusBeRightBack();
                }
                else if (OnlineStatus.Equals("do-not-disturb"))
                {
                    addressBookDetailAreaView.SetStatusDoNotDistrub();
                }
                else
                {
                    Debug.LogWarning($"[{GetType().Name}][{"UpdateCurrentOnlineStautsAndLocationUI"}] unknown OnlineStatus == " + OnlineStatus);
                    addressBookDetailAreaView.SetStatusUnknown();
                }

                if (OnlineStatus.Equals("offline"))
                {
                    addressBookDetailAreaView.SetLocationInfo("");
                }
                else
                {
                    addressBookDetailAreaView.SetLocationInfo(OnlineLocation);
                }
            }
            else
            {
                Debug.LogWarning($"[{GetType().Name}][{"UpdateCurrentOnlineStautsAndLocationUI"}] user.OnlineStatus == null  from BE");
                addressBookDetailAreaView.SetStatusOffline();
                addressBookDetailAreaView.SetLocationInfo("");
            }
        }

        /// <summary>
        /// Talk is offered only when all three conditions hold: the friend's account is among the
        /// users online in this room, their status is Online, and VRMeetingPrivateTalkManager
        /// reports them available. friendUserId is updated only on the enabled path.
        /// </summary>
        private void UpdatePrivateTalkButton(IUser user, UserStatus onlineStatusType)
        {
            // update private talk button
            string friendAccount = VRMeetingAddressBookDataManager.instance.GetBRARIBEXAccountByIri(user.Iri);
            bool bPrivateTalkAllow = VRMeetingPrivateTalkManager.IsUserAvailablePrivateTalk(friendAccount);
            if ((VRMeetingDataManager.instance.UsersData.GetOnlineUser(friendAccount) != null) &&
                (onlineStatusType == UserStatus.Online) &&
                bPrivateTalkAllow)
            {
                friendUserId = friendAccount;
                addressBookDetailAreaView.EnableProfilePrivateTalkButton();
            }
            else
            {
                UnityEngine.Debug.Log($"[AddressBookDetailAreaProfileController][EnableButtonsByFriendShipAndFriendStatus] friendAccount: {friendAccount}" +
                    $"  onlineStatusType: {onlineStatusType}" +
                    $"  bPrivateTalkAllow: {bPrivateTalkAllow}");
                addressBookDetailAreaView.DisableProfilePrivateTalkButton();
            }
        }

        /// <summary>
        /// String-status twin of the enum overload. A null status counts as not online, so talk is
        /// disabled.
        /// </summary>
        private void UpdatePrivateTalkButton(IUser user, string OnlineStatus)
        {
            // update private talk button
            string friendAccount = VRMeetingAddressBookDataManager.instance.GetBRARIBEXAccountByIri(user.Iri);
            bool bPrivateTalkAllow = VRMeetingPrivateTalkManager.IsUserAvailablePrivateTalk(friendAccount);
            if ((VRMeetingDataManager.instance.UsersData.GetOnlineUser(friendAccount) != null) &&
                (OnlineStatus != null) && OnlineStatus.Equals("online") &&
                bPrivateTalkAllow)
            {
                friendUserId = friendAccount;
                addressBookDetailAreaView.EnableProfilePrivateTalkButton();
            }
            else
            {
                UnityEngine.Debug.Log($"[AddressBookDetailAreaProfileController][EnableButtonsByFriendShipAndFriendStatus] friendAccount: {friendAccount}" +
                    $"  OnlineStatus: {OnlineStatus}" +
                    $"  bPrivateTalkAllow: {bPrivateTalkAllow}");
                addressBookDetailAreaView.DisableProfilePrivateTalkButton();
            }
        }

        /// <summary>
        /// Decides the visit/join button from presence and location for pushed status events.
        /// Offline, a missing location, or a location containing "unknown|" disables join. A
        /// location with a third "|" part and a non-empty URL starts an asynchronous owner lookup
        /// that, on success, records the owner and targets OnJoinFriendsFriendSpace. Without a
        /// third part, an "athome_" location only retargets the hint and callback at
        /// OnEnterOtherHomePress and leaves the button's enabled state unchanged.
        /// </summary>
        private void UpdateJoinFriendSpaceUI(IUser user, UserStatus onlineStatusType, string locationInfo, string OnlineLocationUrl)
        {   
            // Cleared first so that OnJoinFriendsFriendSpace cannot use an outdated owner while
            // the new lookup is pending or after it fails.
            currentUserInSpaceOwner = null;

            if (onlineStatusType == UserStatus.Offline)
            {
                UnityEngine.Debug.Log($"[AddressBookDetailAreaProfileController][UpdateJoinFriendSpaceUI] The friend is offline.");
                addressBookDetailAreaView.EnableJoinButton(false, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Hint_Join_Btn"));
            }
            else
            {
                if (string.IsNullOrEmpty(locationInfo) || locationInfo.Contains("unknown|"))
                {
                    UnityEngine.Debug.Log($"[AddressBookDetailAreaProfileController][UpdateJoinFriendSpaceUI] No location info.");
                    addressBookDetailAreaView.EnableJoinButton(false, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Hint_Join_Btn"));
                }
                else
                {
                    if (locationInfo == null)
                    {
                        UnityEngine.Debug.Log($"[AddressBookDetailAreaProfileController][UpdateJoinFriendSpaceUI] locationInfo is null.");
                        addressBookDetailAreaView.EnableJoinButton(false, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Hint_Join_Btn"));
                    }
                    else
                    {
                        // An empty result means the location did not split into exactly three
                        // parts.
                        if (GetFriendAccountIdByLocationInfo(locationInfo).Equals(""))
                        {
                            UnityEngine.Debug.Log($"[AddressBookDetailAreaProfileController][UpdateJoinFriendSpaceUI] Can't get the friend's friend Account Id");
                            if (!string.IsNullOrEmpty(locationInfo) && locationInfo.Contains("athome_"))
                            {
                                UnityEngine.Debug.Log($"[AddressBookDetailAreaProfileController][UpdateJoinFriendSpaceUI] Can't get the friend's friend Account Id, the friend at home.");
                                addressBookDetailAreaView.setVisitButtonHint(LanguageManager.Instance.GetTextValue("STRING_BtnHint_Visit"));
                                visitFriendSpaceCallback = OnEnterOtherHomePress;
                            }
                        }
                        else
                        {
                            if (string.IsNullOrEmpty(OnlineLocationUrl))
                            {
                                UnityEngine.Debug.Log($"[AddressBookDetailAreaProfileController][UpdateJoinFriendSpaceUI] OnlineLocationUrl is null.");
                                addressBookDetailAreaView.EnableJoinButton(false, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Hint_Join_Btn"));
                            }
                            else
                            {
                                // Resolves the location URL to the space owner's relationship
                                // through the vvh service. The callbacks below enable join only
                                // when that owner has a non-empty Iri.
                                VRMeetingAddressBookDataManager.instance.GetUserRelationship(OnlineLocationUrl, DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                                    (FriendGraphSession session, long requestTime, IUserRelationship b) =>
                                    {
                                        UnityEngine.Debug.Log("[AddressBookDetailAreaProfileController][UpdateJoinFriendSpaceUI][onGetUserRelationshipCompleted]");

                                        if (b == null)
                                        {
                                            Debug.LogError($"[{GetType().Name}][{"UpdateJoinFriendSpaceUI"}][onGetUserRelationshipCompleted] Null user data.");
                                            addressBookDetailAreaView.EnableJoinButton(false, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Hint_Join_Btn"));
                                        }
                                        else
                                        {
                                            if (string.IsNullOrEmpty(b.Iri))
                                            {
                                                Debug.LogError($"[{GetType().Name}][{"UpdateJoinFriendSpaceUI"}][onGetUserRelationshipCompleted] User iri is null.");
                                                addressBookDetailAreaView.EnableJoinButton(false, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Hint_Join_Btn"));
                                            }
                                            else
                                            {
                                                currentUserInSpaceOwner = b;
                                                addressBookDetailAreaView.EnableJoinButton(true, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Hint_Join_Btn"));
                                                visitFriendSpaceCallback = OnJoinFriendsFriendSpace;
                                            }
                                        }
                                    },
                                    (FriendGraphSession session, long requestTime, ErrorResponse errorResponse) =>
                                    {
                                        Debug.LogError($"[{GetType().Name}][{"UpdateJoinFriendSpaceUI"}][onGetUserRelationshipFailed] errorResponse: " + errorResponse.Msg + ", code: " + errorResponse.Code);
                                        addressBookDetailAreaView.EnableJoinButton(false, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Hint_Join_Btn"));
                                    },
                                    "vvh");
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// String-status version used after a presence fetch. It follows the same decision chain as
        /// the enum overload, with a null status added as a first case that disables join.
        /// </summary>
        private void UpdateJoinFriendSpaceUI(IUser user, string OnlineStatus, string locationInfo, string OnlineLocationUrl)
        {
            currentUserInSpaceOwner = null;

            if (OnlineStatus == null)
            {
                UnityEngine.Debug.Log($"[AddressBookDetailAreaProfileController][UpdateJoinFriendSpaceUI] OnlineStatus is null.");
                addressBookDetailAreaView.EnableJoinButton(false, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Hint_Join_Btn"));
            }
            else
            {
                if (OnlineStatus.Equals("offline"))
                {
                    UnityEngine.Debug.Log($"[AddressBookDetailAreaProfileController][UpdateJoinFriendSpaceUI] The friend is offline.");
                    addressBookDetailAreaView.EnableJoinButton(false, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Hint_Join_Btn"));
                }
                else
                {
                    if (string.IsNullOrEmpty(locationInfo) || locationInfo.Contains("unknown|"))
                    {
                        UnityEngine.Debug.Log($"[AddressBookDetailAreaProfileController][UpdateJoinFriendSpaceUI] No location info.");
                        addressBookDetailAreaView.EnableJoinButton(false, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Hint_Join_Btn"));
                    }
                    else
                    {
                        if (locationInfo == null)
                        {
                            UnityEngine.Debug.Log($"[AddressBookDetailAreaProfileController][UpdateJoinFriendSpaceUI] locationInfo is null.");
                            addressBookDetailAreaView.EnableJoinButton(false, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Hint_Join_Btn"));
                        }
                        else
                        {
                            if (GetFriendAccountIdByLocationInfo(locationInfo).Equals(""))
                            {
                                UnityEngine.Debug.Log($"[AddressBookDetailAreaProfileController][UpdateJoinFriendSpaceUI] Can't get the friend's friend Account Id");
                                if (!string.IsNullOrEmpty(locationInfo) && locationInfo.Contains("athome_"))
                                {
                                    UnityEngine.Debug.Log($"[AddressBookDetailAreaProfileController][UpdateJoinFriendSpaceUI] Can't get the friend's friend Account Id, the friend at home.");
                                    addressBookDetailAreaView.setVisitButtonHint(LanguageManager.Instance.GetTextValue("STRING_BtnHint_Visit"));
                                    visitFriendSpaceCallback = OnEnterOtherHomePress;
                                }
                            }
                            else
                            {
                                if (string.IsNullOrEmpty(OnlineLocationUrl))
                                {
                                    UnityEngine.Debug.Log($"[AddressBookDetailAreaProfileController][UpdateJoinFriendSpaceUI] OnlineLocationUrl is null.");
                                    addressBookDetailAreaView.EnableJoinButton(false, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Hint_Join_Btn"));
                                }
                                else
                                {
                                    VRMeetingAddressBookDataManager.instance.GetUserRelationship(OnlineLocationUrl, DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                                        (FriendGraphSession session, long requestTime, IUserRelationship b) =>
                                        {
                                            UnityEngine.Debug.Log("[AddressBookDetailAreaProfileController][UpdateJoinFriendSpaceUI][onGetUserRelationshipCompleted]");

                                            if (b == null)
                                            {
                                                Debug.LogError($"[{GetType().Name}][{"UpdateJoinFriendSpaceUI"}][onGetUserRelationshipCompleted] Null user data.");
                                                addressBookDetailAreaView.EnableJoinButton(false, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Hint_Join_Btn"));
                                            }
                                            else
                                            {
                                                if (string.IsNullOrEmpty(b.Iri))
                                                {
                                                    Debug.LogError($"[{GetType().Name}][{"UpdateJoinFriendSpaceUI"}][onGetUserRelationshipCompleted] User iri is null.");
                                                    addressBookDetailAreaView.EnableJoinButton(false, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Hint_Join_Btn"));
                                                }
                                                else
                                                {
                                                    currentUserInSpaceOwner = b;
                                                    addressBookDetailAreaView.EnableJoinButton(true, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Hint_Join_Btn"));
                                                    visitFriendSpaceCallback = OnJoinFriendsFriendSpace;
                                                }
                                            }
                                        },
                                        (FriendGraphSession session, long requestTime, ErrorResponse errorResponse) =>
                                        {
                                            Debug.LogError($"[{GetType().Name}][{"UpdateJoinFriendSpaceUI"}][onGetUserRelationshipFailed] errorResponse: " + errorResponse.Msg + ", code: " + errorResponse.Code);
                                            addressBookDetailAreaView.EnableJoinButton(false, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Hint_Join_Btn"));
                                        },
                                        "vvh");
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Splits the location on "|" and returns the third part only when there are exactly three
        /// parts. Example: "a|b|c" gives "c", while "a|b" or "a|b|c|d" gives an empty string, as
        /// does a null or empty location.
        /// </summary>
        private string GetFriendAccountIdByLocationInfo(string location)
        {
            Debug.Log($"[AddressBookDetailAreaProfileController][GetFriendAccountIdByLocationInfo] {location}");
            if (string.IsNullOrEmpty(location))
            {
                return "";
            }

            string result = "";
            string[] locationArray = location.Split('|');
            if (locationArray.Length == 3)
            {
                result = locationArray[2];
            }

            Debug.Log($"[AddressBookDetailAreaProfileController][GetFriendAccountIdByLocationInfo] {result}");
            return result;
        }

        /// <summary>
        /// Join handler for when the profile user is in someone else's space. If that user is
        /// already in this room, a notification replaces the request. Otherwise the resolved space
        /// owner must be at home, judged by an "athome_" marker in the owner's location. If the
        /// marker is missing, a dialog naming the owner appears and nothing is sent.
        /// </summary>
        private void OnJoinFriendsFriendSpace()
        {
            UnityEngine.Debug.Log("[AddressBookDetailAreaProfileController][OnJoinFriendsFriendSpace]");

            if (AreIAndFriendAtSameRoom(currentUser))
            {
                UnityEngine.Debug.Log("[AddressBookDetailAreaProfileController][OnJoinFriendsFriendSpace] The friend and I are in the same room");
                CommonComponent.EventBus.TriggerEvent(new InvitationSentResponseEvent(currentUser, "STRING_PersonalOffice_Notification_User_Into_Space"));
                return;
            }

            // The friend of the user displayed on profile.
            if (currentUserInSpaceOwner == null)
            {
                UnityEngine.Debug.LogError("[AddressBookDetailAreaProfileController][OnJoinFriendsFriendSpace] Null space owner");
                return;
            }

            UnityEngine.Debug.Log($"[AddressBookDetailAreaProfileController][OnJoinFriendsFriendSpace] location: {currentUserInSpaceOwner.OnlineLocation}");
            UnityEngine.Debug.Log($"[AddressBookDetailAreaProfileController][OnJoinFriendsFriendSpace] online: {currentUserInSpaceOwner.OnlineStatus}");
            if (currentUserInSpaceOwner.OnlineLocation != null)
            {
                if (!currentUserInSpaceOwner.OnlineLocation.Contains("athome_"))
                {
                    addressBookDialogManager.OpenCommonConfirmOrcancelDialog("STRING_AddressBook_Dialog_Unable_Send_Request_Title", "", "", string.Format(LanguageManager.Instance.GetTextValue("STRING_AddressBook_Dialog_User_Not_Home_Message"), currentUserInSpaceOwner.PreferredUsername), "STRING_MessageMenu_Btn_OK", "", "", "",
                       OnDialogDeniedConfirmClicked);

                    return;
                }
            }
            else
            {
                Debug.LogError("[AddressBookDetailAreaProfileController][OnJoinFriendsFriendSpace] " + currentUserInSpaceOwner.Name + " userRelationship.OnlineStatus is null");
                return;
            }

            UnityEngine.Debug.Log($"[AddressBookDetailAreaProfileController][OnJoinFriendsFriendSpace] Join Friends friend space.");

            // Connect to the channel of user belonged friend location. Need this for inviting friend's friend to current offcie.
            JoinFriendsFriendSpace(currentUserInSpaceOwner);
        }

        /// <summary>
        /// Moves the per-friend handler to the owner's channel and defers the request.
        /// DoEnterOtherHome runs from OnPropertyChangedCalback only after the new channel reports
        /// its OwnerId, so the request is not sent before that channel's owner is known.
        /// </summary>
        private void JoinFriendsFriendSpace(IUserRelationship user)
        {
            if (user == null)
            {
                UnityEngine.Debug.LogError("[AddressBookDetailAreaUsersListController][JoinFriendsFriendSpace] User is null.");
                return;
            }

            StartConnectingToFriendChannel(user);
            JoinFriendsFriendSpaceCallback = DoEnterOtherHome;
        }

        /// <summary>
        /// Central button refresh, called on selection, when the profile arrives, on every changed
        /// room property and when the owner leaves. It always starts an immediate presence fetch
        /// plus a delayed one four seconds later through Invoke, and each call schedules its own
        /// delayed refresh. For friends it recomputes the disable bits and shows either the invite
        /// button or the pending cancel button with its countdown. Sent, received and no-request
        /// statuses get fixed button sets, and one's own profile gets no buttons.
        /// </summary>
        private void EnableButtonsByFriendShipAndFriendStatus(IUserRelationship user)
        {
            UnityEngine.Debug.Log($"[AddressBookDetailAreaProfileController][EnableButtonsByFriendShipAndFriendStatus] Preferred name: {SyncStringUtils.GetHideString(user.PreferredUsername)} Friendship: {user.Status}");

            RefreshFriendOnlineStatusAndLocation(user);
            Invoke("RefreshFriendOnlineStatusAndLocation", 4.0f);

            if (user.Status == FriendshipStatus.Friend)
            {
                bool atSelfHome    = AmIAtSelfHome();
                bool atSameRoom    = AreIAndFriendAtSameRoom(user);
                bool atFriendHome  = AmIAtFriendHome(user);
                // roomWithSpace holds the result of IsCurrentRoomFull, so true means this room has
                // no free slot; it drives the my-home-full bit below.
                bool roomWithSpace = IsCurrentRoomFull();

                // Full unless the current count is strictly below the maximum. Example: 3 of 4
                // gives 3 < 4, not full; 4 of 4, or the default 0 of 0, counts as full.
                isFriendHomeFull = !(friendRoomProperty.currentcapacity < friendRoomProperty.maxCapacity);
                // Resets the visit action to a direct visit. The presence fetch started above may
                // later switch it to OnJoinFriendsFriendSpace through UpdateJoinFriendSpaceUI.
                visitFriendSpaceCallback = OnEnterOtherHomePress;

                // Update reasons.
                // Visit
                if (!friendRoomProperty.isAtHome)
                {
                    // Setting with |= and clearing with &= ~ touch only one bit. Example: reasons
                    // 5 with the friend now at home becomes 5 & ~1 = 4.
                    disableVisitReason |= DisableVisitReasonFriendNotAtHome;
                }
                else
                {
                    disableVisitReason &= ~DisableVisitReasonFriendNotAtHome;
                }

                if (atFriendHome)
                {
                    disableVisitReason |= DisableVisitReasonIAlreadyAtFriendHome;
                }
                else
                {
                    disableVisitReason &= ~DisableVisitReasonIAlreadyAtFriendHome;
                }

                // Invite
                if (!atSelfHome)
                {
                    disableInstantInviteReason |= DisableInstantInviteReasonIAmNotAtHome;
                }
                else
                {
                    disableInstantInviteReason &= ~DisableInstantInviteReasonIAmNotAtHome;
                }

                // The full-home bit applies only while at home; elsewhere it is cleared even if
                // the current room is full.
                if (atSelfHome && roomWithSpace)
                {
                    disableInstantInviteReason |= DisableInstantInviteReasonMyHomeFull;
                }
                else
                {
                    disableInstantInviteReason &= ~DisableInstantInviteReasonMyHomeFull;
                }

                // "Friend already here" is also checked only at home, using this room's
                // online-user list.
                if (atSelfHome && atSameRoom)
                {
                    disableInstantInviteReason |= DisableInstantInviteReasonFriendAlreadyAtMyHome;
                }
                else
                {
                    disableInstantInviteReason &= ~DisableInstantInviteReasonFriendAlreadyAtMyHome;
                }

                UnityEngine.Debug.Log($"[AddressBookDetailAreaProfileController][EnableButtonsByFriendShipAndFriendStatus] Disable visit button reason: {disableVisitReason}");
                UnityEngine.Debug.Log($"[AddressBookDetailAreaProfileController][EnableButtonsByFriendShipAndFriendStatus] Disable instant invite button reason: {disableInstantInviteReason}");

                // Invite also needs a known, non-offline status on the relationship object, so a
                // null OnlineStatus disables it.
                bool invite                    = disableInstantInviteReason == DisableInstantInviteReasonNone && user.OnlineStatus != null && !user.OnlineStatus.Equals("offline");
                bool visit                     = disableVisitReason         == DisableVisitReasonNone;
                string visitButtonHintContent  = LanguageManager.Instance.GetTextValue("STRING_BtnHint_Visit");
                string inviteButtonHintContent = LanguageManager.Instance.GetTextValue("STRING_AddressBook_Invite_Btn");

                addressBookDetailAreaView.EnableProfileFriendButtons(invite,
                                                                     visit,
                                                                     visitButtonHintContent,
                                                                     inviteButtonHintContent);

                // Pending state is read from the multiple-invite controller rather than from this
                // class's flags, so it reflects whatever invitations that controller tracks for
                // the user.
                bool isPending = addressBookMultipleInviteController.checkUserPendingInvitationState(user);
                Debug.Log($"[{GetType().Name}][{"EnableButtonsByFriendShipAndFriendStatus"}] {SyncStringUtils.GetHideString(user.PreferredUsername)}, pending: {isPending}");

                if (isPending)
                {
                    addressBookDetailAreaView.ShowInviteButton(false, "");
                    addressBookDetailAreaView.ShowCancelInviteButton(true, "");
                    addressBookDetailAreaView.updateCancelInviteButtonStatusText(isPending, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Invitation_Pending_Btn"));
                    addressBookDetailAreaView.updateCancelInviteButtonCountDownInfo(false, 0);

                    // Get user invitation data, start the count down timer to update the countdown information UI.
                    currentUserInvitation = getUserInvitationData(user);
                    // If the pending list has no record for this user, the countdown stays hidden.
                    // Otherwise the timer runs to the invitation's expiry, and when it finishes it
                    // re-reads the pending state for whoever is shown at that time.
                    if (currentUserInvitation != null)
                    {
                        EnableInviteStatusCountdown(currentUserInvitation, () => {
                            Debug.Log($"[{GetType().Name}][{"OnCountDownComplete"}]");
                            addressBookDetailAreaView.updateCancelInviteButtonStatusText(addressBookMultipleInviteController.checkUserPendingInvitationState(currentUser), LanguageManager.Instance.GetTextValue("STRING_AddressBook_Invitation_Pending_Btn"));
                            addressBookDetailAreaView.updateCancelInviteButtonCountDownInfo(false, 0);
                        });
                    }
                }
                else
                {
                    addressBookDetailAreaView.ShowInviteButton(true, "");
                    addressBookDetailAreaView.ShowCancelInviteButton(false, "");
                    addressBookDetailAreaView.updateCancelInviteButtonStatusText(false, "");
                    addressBookDetailAreaView.updateCancelInviteButtonCountDownInfo(false, 0);

                    // Stops any countdown left running, since this user has no pending invite to
                    // count down.
                    if (countdownTimer != null)
                        countdownTimer.StopTimer();
                }
            }
            else if (user.Status == FriendshipStatus.SendRequest)
            {
                addressBookDetailAreaView.EnableProfileSentRequestButtons();
            }
            else if (user.Status == FriendshipStatus.ReceiveRequest)
            {
                addressBookDetailAreaView.EnableProfileReceiveAddFriendButtons();
            }
            else if (user.Status == FriendshipStatus.None)
            {
                // A user with no relationship who is the signed-in user is one's own profile, so
                // every action button is hidden.
                if (user.Iri != VRMeetingAddressBookDataManager.instance.Me.Iri)
                {
                    addressBookDetailAreaView.EnableProfileAddFriendButtons();
                }
                else
                {
                    addressBookDetailAreaView.DisableProfileAllButtons();
                }
            }
        }

        /// <summary>
        /// The options menu and favorite switch exist only for Friend and Favorite. The switch is
        /// disabled first, then re-enabled with its on state taken from Favorite, so it never keeps
        /// an old value; all other statuses hide the options root.
        /// </summary>
        public void EnableOptionsByFriendShip(IUserRelationship user)
        {
            addressBookDetailAreaView.DisableFavoriteSwitch();

            if (user.Status == FriendshipStatus.Friend || user.Status == FriendshipStatus.Favorite)
            {
                addressBookDetailAreaView.EnableUserProfileOptionsUIRoot();
                addressBookDetailAreaView.EnableUserProfileOptionsButton();
                addressBookDetailAreaView.EnableFavoriteSwitch(user.Status == FriendshipStatus.Favorite);
            }
            else if (user.Status == FriendshipStatus.SendRequest)
            {
                addressBookDetailAreaView.DisableUserProfileOptionsUIRoot();
            }
            else if (user.Status == FriendshipStatus.ReceiveRequest)
            {
                addressBookDetailAreaView.DisableUserProfileOptionsUIRoot();
            }
            else if (user.Status == FriendshipStatus.None)
            {
                addressBookDetailAreaView.DisableUserProfileOptionsUIRoot();
            }
        }

        public void EnableBackButton(bool value)
        {
            if (value)
            {
                addressBookDetailAreaView.EnableProfileBackButton();
            }
            else
            {
                addressBookDetailAreaView.DisableProfileBackButton();
            }
        }

        /// <summary>
        /// Fetches the full profile and redraws it. Success applies only if the shown user's
        /// PreferredUsername still equals the response's; the response then becomes currentUser, so
        /// later button logic sees its fresh status. The snapshot comes from the download manager's
        /// cache when present, otherwise it is downloaded at width level 512. With no snapshot URL
        /// the profile is shown without a picture.
        /// </summary>
        private void GetUserProfile(PDSPanelAddressBookController.ActiveTab tab, IUserRelationship user)
        {
            VRMeetingAddressBookDataManager.instance.GetUserProfile(user, DateTimeOffset.Now.ToUnixTimeMilliseconds(), 
                (FriendGraphSession session, long requestTime, IUserProfile response) => {
                    UnityEngine.Debug.Log($"[{GetType().Name}][{"OnGetUserProfileCompleted"}]");

                    UnityEngine.Debug.Log($"[{GetType().Name}][{"GetUserProfile"}][OnGetUserProfileSuccess] " + SyncStringUtils.GetHideString(user.PreferredUsername));

                    // The user selected to preview profile might changed.
                    if (currentUser.PreferredUsername == response.PreferredUsername)
                    {
                        currentUser = response;

                        if (String.IsNullOrEmpty(response.SnapshotDataUrl))
                        {
                            UnityEngine.Debug.LogError($"[{GetType().Name}][{"GetUserProfile"}][OnGetUserProfileSuccess] No snapshot url for " + SyncStringUtils.GetHideString(user.PreferredUsername) + ".");
                            addressBookDetailAreaView.SetProfileUser(response.NickName,
                                                                     response.Name,
                                                                     response.PreferredUsername,
                                                                     null);
                            addressBookDetailAreaView.EnableUserProfileUI(tab);
                        }
                        else
                        {
                            Texture2D snapshotTexture = VRMeetingImageDownloadManager.instance.GetTexture(response.SnapshotDataUrl);
                            if (snapshotTexture == null)
                            {
                                VRMeetingImageDownloadManager.instance.DownloadImage(response.SnapshotDataUrl, VRMeetingImageDownloadManager.ResizeLevel.Width_512,
                                    (string url, Texture2D texture2D) => {
                                        UnityEngine.Debug.Log($"[{GetType().Name}][{"GetUserProfile"}][OnDownloadFullBodyAvatarSnapshotSuccess] User " + SyncStringUtils.GetHideString(response.PreferredUsername));

                                        // The user is still the one selected to check.
                                        if (currentUser.PreferredUsername == response.PreferredUsername)
                                        {
                                            // The selection is checked again because the download
                                            // can finish after another user was picked; in that
                                            // case the texture is not shown.
                                            addressBookDetailAreaView.SetProfileUser(response.NickName,
                                                                                     response.Name,
                                                                                     response.PreferredUsername,
                                                                                     Sprite.Create(texture2D, new Rect(0.0f, 0.0f, texture2D.width, texture2D.height), new Vector2(0, 0), 100.0f));

                                            addressBookDetailAreaView.EnableUserProfileUI(tab);
                                        }
                                        else
                                        {
                                            UnityEngine.Debug.Log($"[{GetType().Name}][{"GetUserProfile"}][OnDownloadFullBodyAvatarSnapshotSuccess] Do nothing due to another user selected.");
                                        }
                                    },
                                    (string url) => {
                                        Debug.LogError($"[{GetType().Name}][{"GetUserProfile"}][OnDownloadFullBodyAvatarSnapshotFailed] User " + SyncStringUtils.GetHideString(response.PreferredUsername));

                                        // A failed download shows the tab's empty profile without
                                        // checking which user is now selected.
                                        addressBookDetailAreaView.EnableEmptyProfileUI(tab);
                                    });
                            }
                            else
                            {
                                // Same sprite construction as the download path: the whole
                                // texture, pivot at the bottom-left corner, 100 pixels per unit.
                                addressBookDetailAreaView.SetProfileUser(response.NickName,
                                                                        response.Name,
                                                                        response.PreferredUsername,
                                                                        Sprite.Create(snapshotTexture, new Rect(0.0f, 0.0f, snapshotTexture.width, snapshotTexture.height), new Vector2(0, 0), 100.0f));
                                addressBookDetailAreaView.EnableUserProfileUI(tab);
                            }
                        }

                        // Runs as soon as the picture branches have started, not after they
                        // finish, so the buttons reflect the fresh relationship even while the
                        // snapshot is still downloading.
                        EnableOptionsByFriendShip(currentUser);
                        EnableButtonsByFriendShipAndFriendStatus(currentUser);
                    }
                },
                (FriendGraphSession session, long requestTime, ErrorResponse errorResponse) =>
                {
                    UnityEngine.Debug.Log($"[{GetType().Name}][{"OnGetUserProfileFailed"}]");

                    // On failure the empty profile is shown only if the failed request belongs to
                    // the user who is still selected.
                    if (currentUser.PreferredUsername == user.PreferredUsername)
                    {
                        addressBookDetailAreaView.EnableEmptyProfileUI(tab);
                    }
                },
                null);
        }

        /// <summary>
        /// Toggles Friend and Favorite on the server and mirrors the change locally once the server
        /// confirms. The switchingFavorite guard turns presses into no-ops while a request is in
        /// flight.
        /// </summary>
        public void OnFavoriteSwitchPress()
        {
            if (switchingFavorite)
            {
                UnityEngine.Debug.Log($"[{GetType().Name}][{"OnFavoriteSwitchPress"}] Waiting for callback...");
                return;
            }

            UnityEngine.Debug.Log($"[{GetType().Name}][{"OnFavoriteSwitchPress"}]");

            void onFavoriteSwitchCompleted(FriendGraphSession session, long requestTime)
            {
                UnityEngine.Debug.LogError($"[{GetType().Name}][{"OnFavoriteSwitchPress"}][onFavoriteSwitchCompleted]");

                // Local mirror after a server success. The shown relationship flips between Friend
                // and Favorite, and the first FriendList entry with the same Iri gets the new
                // status. FavoriteList is toggled: the first entry with this Iri is removed, or
                // the user is appended if none was found.
                if (currentUser.Status.Equals(FriendshipStatus.Friend))
                {
                    currentUser.Status = FriendshipStatus.Favorite;
                }
                else if (currentUser.Status.Equals(FriendshipStatus.Favorite))
                {
                    currentUser.Status = FriendshipStatus.Friend;
                }
                addressBookDetailAreaView.EnableFavoriteSwitch(currentUser.Status == FriendshipStatus.Favorite);

                for (int i = 0; i < VRMeetingAddressBookDataManager.instance.FriendList.Count; i++)
                {
                    if (currentUser.Iri.Equals(VRMeetingAddressBookDataManager.instance.FriendList[i].Iri))
                    {
                        VRMeetingAddressBookDataManager.instance.FriendList[i].Status = currentUser.Status;
                        break;
                    }
                }

                bool bFoundFavouriteListItem = false;
                for (int i = 0; i < VRMeetingAddressBookDataManager.instance.FavoriteList.Count; i++)
                {
                    if (currentUser.Iri.Equals(VRMeetingAddressBookDataManager.instance.FavoriteList[i].Iri))
                    {
                        VRMeetingAddressBookDataManager.instance.FavoriteList.RemoveAt(i);
                        bFoundFavouriteListItem = true;
                        break;
                    }
                }
                // if not found the user info in FavoriteList, add it to FavoriteList
                if (!bFoundFavouriteListItem)
                {
                    VRMeetingAddressBookDataManager.instance.FavoriteList.Add(currentUser);
                }

                // favoriteSwitchCallback runs before switchingFavorite is cleared, so a press made
                // from inside the callback is still ignored.
                favoriteSwitchCallback?.Invoke(currentUser);

                switchingFavorite = false;
            }

            void onFavoriteSwitchFailed(FriendGraphSession session, long requestTime, ErrorResponse errorResponse)
            {
                UnityEngine.Debug.LogError($"[{GetType().Name}][{"OnFavoriteSwitchPress"}][onFavoriteSwitchFailed] " + errorResponse.Msg);

                switchingFavorite = false;
            }

            // The flag is set before the request so that a second press during it is ignored. For
            // statuses other than Friend and Favorite no request starts and the flag stays clear.
            if (currentUser.Status.Equals(FriendshipStatus.Friend))
            {
                switchingFavorite = true;

                VRMeetingAddressBookDataManager.instance.AddFavoriteFriend(currentUser.Iri, DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                                                                    onFavoriteSwitchCompleted, onFavoriteSwitchFailed);
            }
            else if (currentUser.Status.Equals(FriendshipStatus.Favorite))
            {
                switchingFavorite = true;

                VRMeetingAddressBookDataManager.instance.RemoveFavoriteFriend(currentUser.Iri, DateTimeOffset.Now.ToUnixTimeMilliseconds(), 
                                                                        onFavoriteSwitchCompleted, onFavoriteSwitchFailed);
            }
        }

        /// <summary>
        /// Leaves the friend's invite channel before handing over to chat. The profile then
        /// receives no room properties for that friend until something reconnects, such as SetUser
        /// or OnEnable.
        /// </summary>
        public void OnChatButtonPress()
        {
            // The friend will connect to message channel. No need to connect 2 channels.
            StopConnectingToFriendChannel();
            chatCallback?.Invoke(currentUser);
        }

        public void OnSendFriendRequestButtonPress()
        {
            // Two cases send a new request: no relationship at all, or this user was unfriended
            // earlier on this profile while the cached status may still read Friend. A received
            // request is accepted instead, and any other status does nothing.
            if (currentUser.Status == FriendshipStatus.None || (currentUser.PreferredUsername == unfriendUserPreferredName))
            {
                addressBookDetailAreaView.EnableSentFriendRequestResultUI(OnSendFriendRequestResultUIComplete);

                SendFriendRequest(currentUser);
                sendFriendRequestCallback?.Invoke(currentUser);

                CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.TelemetryEvents.TelemetryAddFriendEvent("Search"));
            }
            else if (currentUser.Status == FriendshipStatus.ReceiveRequest)
            {
                addressBookDetailAreaView.EnableAcceptFriendRequestResultUI(OnAcceptReceivedAddFriendRequestResultUIComplete);
                AcceptFriendRequest(currentUser);
                acceptFriendRequestCallback?.Invoke(currentUser);
            }
        }

        /// <summary>
        /// Sends the request and broadcasts FriendRequestSentEvent on success. A failure is only
        /// logged, and the result UI the caller already showed carries on regardless.
        /// </summary>
        private void SendFriendRequest(IUserRelationship user)
        {
            VRMeetingAddressBookDataManager.instance.SendFriendRequest(user, DateTimeOffset.Now.ToUnixTimeMilliseconds(), 
                (FriendGraphSession session, long requestTime) => {
                    UnityEngine.Debug.Log($"[{GetType().Name}][{"OnSendFriendRequestCompleted"}] {requestTime}");
                    CommonComponent.EventBus.TriggerEvent(new VRMeeting.FriendRequestSentEvent(user));
                },
                OnSendFriendRequestFailed);

            void OnSendFriendRequestFailed(FriendGraphSession session, long requestTime, ErrorResponse errorResponse) {
                UnityEngine.Debug.Log($"[{GetType().Name}][{"OnSendFriendRequestFailed"}] {requestTime}");
            }
        }

        /// <summary>
        /// After the result animation the profile is redrawn on the active tab with the
        /// sent-request buttons, without waiting for the server's answer.
        /// </summary>
        private void OnSendFriendRequestResultUIComplete()
        {
            addressBookDetailAreaView.EnableUserProfileUI(PDSPanelAddressBookController.CurrentActiveTab);

            addressBookDetailAreaView.EnableProfileSentRequestButtons();
        }

        /// <summary>
        /// Same accept flow as the received-request branch of OnSendFriendRequestButtonPress.
        /// </summary>
        public void OnAcceptReceivedRequestPress()
        {
            addressBookDetailAreaView.EnableAcceptFriendRequestResultUI(OnAcceptReceivedAddFriendRequestResultUIComplete);

            AcceptFriendRequest(currentUser);
            acceptFriendRequestCallback?.Invoke(currentUser);
        }

        /// <summary>
        /// After accepting, the pane shows the empty profile of the PendingRequest tab whatever the
        /// current tab is; the reject path does the same.
        /// </summary>
        private void OnAcceptReceivedAddFriendRequestResultUIComplete()
        {
            addressBookDetailAreaView.EnableEmptyProfileUI(PDSPanelAddressBookController.ActiveTab.PendingRequest);
        }

        private void AcceptFriendRequest(IUserRelationship user)
        {
            VRMeetingAddressBookDataManager.instance.AcceptFriendRequest(user, DateTimeOffset.Now.ToUnixTimeMilliseconds(), 
                OnAcceptFriendRequestCompleted, 
                OnAcceptFriendRequestFailed);

            void OnAcceptFriendRequestCompleted(FriendGraphSession session, long requestTime) {
                UnityEngine.Debug.Log($"[{GetType().Name}][{"OnAcceptFriendRequestCompleted"}] {requestTime}");
            }

            void OnAcceptFriendRequestFailed(FriendGraphSession session, long requestTime, ErrorResponse errorResponse) {
                UnityEngine.Debug.Log($"[{GetType().Name}][{"OnAcceptFriendRequestFailed"}] {requestTime}");
            }
        }

        /// <summary>
        /// Reject flow: the result UI, the server call and the external hook all start at once, and
        /// the hook runs before the server replies.
        /// </summary>
        public void OnRejectReceivedRequestPress()
        {
            addressBookDetailAreaView.EnableRejectFriendRequestResultUI(OnRejectReceivedAddFriendRequestResultUIComplete);

            RejectFriendRequest(currentUser);
            rejectFriendRequestCallback?.Invoke(currentUser);
        }

        private void OnRejectReceivedAddFriendRequestResultUIComplete()
        {
            addressBookDetailAreaView.EnableEmptyProfileUI(PDSPanelAddressBookController.ActiveTab.PendingRequest);
        }
        private void RejectFriendRequest(IUserRelationship user)
        {
            VRMeetingAddressBookDataManager.instance.RejectFriendRequest(user, DateTimeOffset.Now.ToUnixTimeMilliseconds(), 
                OnRejectFriendRequestCompleted,
                OnRejectFriendRequestFailed);

            void OnRejectFriendRequestCompleted(FriendGraphSession session, long requestTime) {
                UnityEngine.Debug.Log($"[{GetType().Name}][{"OnRejectFriendRequestCompleted"}] {requestTime}");
            }

            void OnRejectFriendRequestFailed(FriendGraphSession session, long requestTime, ErrorResponse errorResponse) {
                UnityEngine.Debug.Log($"[{GetType().Name}][{"OnRejectFriendRequestFailed"}] {requestTime}");
            }
        }

        /// <summary>
        /// Retracts the sent request. The caller's retract callback runs immediately, before the
        /// server replies.
        /// </summary>
        public void OnRetractSentRequestPress()
        {
            addressBookDetailAreaView.EnableRetractFriendRequestResultUI(OnRetractsentFriendRequestResultUIComplete);

            RetractSentFriendRequest(currentUser);
            retractFriendRequestCallback?.Invoke(currentUser);
        }

        private void OnRetractsentFriendRequestResultUIComplete()
        {
            addressBookDetailAreaView.EnableEmptyProfileUI(PDSPanelAddressBookController.CurrentActiveTab);
        }

        /// <summary>
        /// Retracting maps to UndoSendFriendRequest; both outcomes are only logged.
        /// </summary>
        private void RetractSentFriendRequest(IUserRelationship user)
        {
            VRMeetingAddressBookDataManager.instance.UndoSendFriendRequest(user, DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                OnRetractSentFriendRequestCompleted,
                OnRetractSentFriendRequestFailed);

            void OnRetractSentFriendRequestCompleted(FriendGraphSession session, long requestTime) {
                UnityEngine.Debug.Log($"[{GetType().Name}][{"OnRetractSentFriendRequestCompleted"}] {requestTime}");
            }

            void OnRetractSentFriendRequestFailed(FriendGraphSession session, long requestTime, ErrorResponse errorResponse) {
                UnityEngine.Debug.Log($"[{GetType().Name}][{"OnRetractSentFriendRequestFailed"}] {requestTime}");
            }
        }

        // User profile options
        public void OnOptionsButtonPress()
        {
            // Toggles the options dropdown; OnSettingPanelOpenCloseEvent and SetUser also close
            // it.
            if (addressBookDetailAreaView.IsProfileOptionsMenuOpened())
            {
                addressBookDetailAreaView.DisableUserProfileOptionsMenu();
            }
            else
            {
                addressBookDetailAreaView.EnableUserProfileOptionsMenu();
            }
        }

        /// <summary>
        /// Closes the dropdown before asking for confirmation. The title and message embed the
        /// user's display name, and cancelling does nothing.
        /// </summary>
        public void OnUnfriendPress()
        {
            addressBookDetailAreaView.DisableUserProfileOptionsMenu();

            string title   = String.Format(LanguageManager.Instance.GetTextValue("STRING_AddressBook_Dialog_Unfriend_Title"), currentUser.Name);
            string message = String.Format(LanguageManager.Instance.GetTextValue("STRING_AddressBook_Dialog_Unfriend_Message"), currentUser.Name);
            addressBookDialogManager.OpenCommonConfirmOrcancelDialog("", title, "", message, "", LanguageManager.Instance.GetTextValue("STRING_AddressBook_Unfriend_Btn"), "", LanguageManager.Instance.GetTextValue("STRING_BtnHint_Cancel"),
            OnUnfriendConfirmPress, OnUnfriendCancelPress);
        }

        /// <summary>
        /// Leaves the friend's channel first, then shows the result UI, sends the removal and runs
        /// the external hook.
        /// </summary>
        private void OnUnfriendConfirmPress()
        {
            StopConnectingToFriendChannel();

            addressBookDetailAreaView.EnableUnfriendResultUI(currentUser.Name, OnAfterDisplayUnfriendConfirmUI);

            Unfriend(currentUser);
            optionUnfriendCallback?.Invoke(currentUser);
        }

        /// <summary>
        /// Removes the friend on the server. A failure is only logged, after the result UI has
        /// already been shown.
        /// </summary>
        private void Unfriend(IUserRelationship user)
        {
            VRMeetingAddressBookDataManager.instance.RemoveFriend(user, DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                (FriendGraphSession session, long requestTime) => {
                    UnityEngine.Debug.Log($"[{GetType().Name}][{"OnUnfriendCompleted"}] {requestTime}");
                    // Recorded only after the server confirms. This is what lets
                    // OnSendFriendRequestButtonPress re-add the user while the cached status has
                    // not yet changed.
                    unfriendUserPreferredName = user.PreferredUsername;
                },
                OnUnfriendFailed);

            void OnUnfriendFailed(FriendGraphSession session, long requestTime, ErrorResponse errorResponse) {
                UnityEngine.Debug.LogError($"[{GetType().Name}][{"OnUnfriendFailed"}] {requestTime}");
            }
        }

        private void OnUnfriendCancelPress()
        {
        }

        /// <summary>
        /// Starts an instant invite for the shown user and records a telemetry click whether or not
        /// the invite could actually be sent.
        /// </summary>
        public void OnInviteFriendToMyHomePress()
        {
            UnityEngine.Debug.Log("[AddressBookDetailAreaProfileController][OnInviteFriendToMyHomePress]");

            if (currentUser == null)
            {
                UnityEngine.Debug.LogError("[AddressBookDetailAreaProfileController][OnInviteFriendToMyHomePress] Null current user.");
                return;
            }

            DoInviteFriendToMyHome(currentUser);

            CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.TelemetryEvents.TelemetryClickAddressBookButtonEvent("Instant invite friend"));
        }

        /// <summary>
        /// Cancels through the multiple-invite controller with a one-element list; this method
        /// changes no buttons itself.
        /// </summary>
        public void OnCancelInviteFriendToMyHomePress()
        {
            UnityEngine.Debug.Log("[AddressBookDetailAreaProfileController][OnCancelInviteFriendToMyHomePress]");

            if (currentUser == null)
            {
                UnityEngine.Debug.LogError("[AddressBookDetailAreaProfileController][OnCancelInviteFriendToMyHomePress] Null current user.");
                return;
            }

            List<IUserRelationship> inviteeList = new List<IUserRelationship>();
            inviteeList.Add(currentUser);

            addressBookMultipleInviteController.CancelInvite(inviteeList);
        }

        /// <summary>
        /// True when any invitation tracked by the multiple-invite controller is still in the
        /// inviting state. OnVisitJoinFriendSpaceButtonPress uses it to warn before leaving.
        /// </summary>
        private bool IsAnyPendingInvitation() {
            bool bExist = false;
            List<VRMeeting.AgoraRtm.InvitationData> pendingInviteList = this.addressBookMultipleInviteController.getPendingInvitationData();
            if (pendingInviteList != null) {
                foreach (VRMeeting.AgoraRtm.InvitationData invitation in pendingInviteList) {
                    if (invitation.invitationState == VRMeeting.AgoraRtm.InvitationData.InvitationState.inviting) {
                        bExist = true;
                        break;
                    }
                }
            }
            return bExist;
        }

        /// <summary>
        /// Returns the first pending invitation whose invitee account maps back to the user's Iri.
        /// Returns null when nothing matches or the list is null.
        /// </summary>
        private VRMeeting.AgoraRtm.InvitationData getUserInvitationData(IUserRelationship user) {
            VRMeeting.AgoraRtm.InvitationData result = null;

            List<VRMeeting.AgoraRtm.InvitationData> pendingInviteList = this.addressBookMultipleInviteController.getPendingInvitationData();
            if (pendingInviteList != null) {
                foreach (VRMeeting.AgoraRtm.InvitationData invitation in pendingInviteList) {
                    if (user.Iri == VRMeetingAddressBookDataManager.instance.GetUserIriByBRARIBEXAccount(invitation.inviteeAccount)) {
                        result = invitation;
                        break;
                    }
                }
            } else {
                result = null;
            }

            return result;
        }

        private void OnUnableSendRequstOKPress()
        {
            return;
        }

        /// <summary>
        /// Opens the private-talk menu for friendUserId, which holds the account from the last time
        /// the talk button was enabled.
        /// </summary>
        public void OnTalkButtonPress()
        {
            UnityEngine.Debug.Log("[AddressBookDetailAreaProfileController][OnTalkButtonPress]   userId=" + friendUserId);

            CommonComponent.EventBus.TriggerEvent(new PrivateTalkMenuEvent(friendUserId, true));
        }

        /// <summary>
        /// Instant-invite flow. It resets the wait flags, creates the per-friend handler on demand,
        /// and proceeds only when RTM is connected. Otherwise it opens a reconnect dialog and sets
        /// isWaitingForReconnecting so that OnConnectionConnected resends. The invite itself goes
        /// through the multiple-invite controller with a one-element list; on success it swaps to
        /// the cancel button, starts the countdown and posts a notification.
        /// </summary>
        private void DoInviteFriendToMyHome(IUserRelationship targetUser)
        {
            UnityEngine.Debug.Log("[AddressBookDetailAreaProfileController][DoInviteFriendToMyHome]");
            if (currentUser == null)
            {
                UnityEngine.Debug.LogError("[AddressBookDetailAreaProfileController][DoInviteFriendToMyHome] Null current user.");
                return;
            }

            // Set up as default invitation type is invite friend to my home, need to change it if it is not
            currentInvitationType = InvitationType.InstantInvite;
            // Reset so that a retry from OnConnectionConnected starts clean and an earlier request
            // does not block SendRTMInvitation.
            isRtmRequestSent = false;
            isWaitingForFriendResponse = false;
            isWaitingForReconnecting = false;

            if (syncRTMUserInviteHandler == null)
            {
                UnityEngine.Debug.Log($"[{GetType().Name}][{"DoInviteFriendToMyHome"}] syncRTMUserInviteHandler is null. Init it.");
                string accountId = VRMeetingAddressBookDataManager.instance.GetBRARIBEXAccountByIri(targetUser.Iri);
                syncRTMUserInviteHandler = VRMeeting.AgoraRtm.SyncRTMUserManager.instance.InitInviteHandler(VRMeeting.AgoraRtm.SyncRTMUserManager.GetUserChannelIdByAccoundId(accountId));
            }
           

            if (syncRTMUserInviteHandler != null && syncRTMUserInviteHandler.IsRTMconnect())
            {
                isWaitingForFriendResponse = true;

                // Checked after the connection test, so a same-room friend with no RTM connection
                // gets the reconnect dialog rather than this notification. The early return skips
                // InviteFriendFromAddressbookEvent.
                if (AreIAndFriendAtSameRoom(currentUser)) {
                    UnityEngine.Debug.Log("[AddressBookDetailAreaProfileController][DoInviteFriendToMyHome] The friend and I are in the same room");
                    CommonComponent.EventBus.TriggerEvent(new InvitationSentResponseEvent(currentUser, "STRING_PersonalOffice_Notification_User_Into_Space"));
                    return;
                }

                List<IUserRelationship> inviteeList = new List<IUserRelationship>();
                inviteeList.Add(currentUser);

                // The callback's bool reports whether the controller sent the invite; on false
                // nothing in the UI changes.
                addressBookMultipleInviteController.inviteMultipleFriends(inviteeList, false, (bool result) => { 
                    Debug.Log($"[{"AddressBookDetailAreaProfileController"}][{"DoInviteFriendToMyHome"}][{"OnInviteMultipleFriendsCompleted"}] {result}");
                    if (result == false) {
                        return;
                    }

                    addressBookDetailAreaView.ShowInviteButton(false, "");
                    addressBookDetailAreaView.ShowCancelInviteButton(true, "");
                    addressBookDetailAreaView.updateCancelInviteButtonStatusText(addressBookMultipleInviteController.checkUserPendingInvitationState(currentUser), LanguageManager.Instance.GetTextValue("STRING_AddressBook_Invitation_Pending_Btn"));

                    // Get user invitation data, start the count down timer to update the countdown information UI.
                    currentUserInvitation = getUserInvitationData(currentUser);
                    if (currentUserInvitation != null) {
                        EnableInviteStatusCountdown(currentUserInvitation, () => {
                            Debug.Log($"[{GetType().Name}][{"OnCountDownComplete"}]");
                            addressBookDetailAreaView.updateCancelInviteButtonStatusText(addressBookMultipleInviteController.checkUserPendingInvitationState(currentUser), LanguageManager.Instance.GetTextValue("STRING_AddressBook_Invitation_Pending_Btn"));
                            addressBookDetailAreaView.updateCancelInviteButtonCountDownInfo(false, 0);
                        });
                    }

                    // Create an notification to grid guide user to check pending invitation list
                    CommonComponent.EventBus.TriggerEvent(new CreateOmniCommonButtonNotificationEvent(LanguageManager.Instance.GetTextValue("STRING_PersonalOffice_Notification_Request_Sent"),
                                                                                                          LanguageManager.Instance.GetTextValue("STRING_AddressBook_Notification_View_Pending_Requests_Btn"),
                                                                                                          (inObj) =>
                                                                                                          {
                                                                                                              // The notification expires five units of
                                                                                                              // TimeUtility's timestamp after it is posted. Its
                                                                                                              // button switches the panel to the pending-request
                                                                                                              // tab.
                                                                                                              Debug.Log($"[{GetType().Name}][{"OnClickViewPendingListBtn"}]");
                                                                                                              pDSPanelAddressBookController.OnPendingRequestTabPress();
                                                                                                          },
                                                                                                          () =>
                                                                                                          {
                                                                                                              Debug.Log($"[{GetType().Name}][{"OnClickCloseBtn"}]");
                                                                                                          },
                                                                                                          null,
                                                                                                          VRMeeting.TimeUtils.TimeUtility.GetCurTimeStamp() + 5L,
                                                                                                          false,
                                                                                                          true));
                });
            }
            else
            {
                UnityEngine.Debug.Log("[AddressBookDetailAreaProfileController][DoInviteFriendToMyHome] RTM disconnected. Popup reconnection dialog.");
                isWaitingForReconnecting = true;
                addressBookDialogManager.OpenWaitDialog("STRING_MessageMenu_Message_Server_Reconnect_Title",
                                                        "",
                                                        "STRING_MessageMenu_Message_Server_Reconnect_Content",
                                                        "",
                                                        "STRING_MessageMenu_Btn_Cancel",
                                                        "",
                                                        "",
                                                        "",
                                                        OnDialogCancelWaitRTMReconnectPress);
            }

            // Raised after either branch, including the reconnect-dialog branch, so listeners
            // learn that an invite was attempted even if it has not been sent yet.
            CommonComponent.EventBus.TriggerEvent(new InviteFriendFromAddressbookEvent());
            UnityEngine.Debug.Log($"[AddressBookDetailAreaProfileController][DoInviteFriendToMyHome] Invite {SyncStringUtils.GetHideString(targetUser.PreferredUsername)} to my home.");
        }

        /// <summary>
        /// Starts or restarts the cancel-button countdown. The remaining time is the invitation's
        /// expireTimestamp minus the current timestamp, used directly as seconds. A remainder of
        /// zero or less calls completedCallback immediately instead of starting a timer.
        /// </summary>
        private void EnableInviteStatusCountdown(VRMeeting.AgoraRtm.InvitationData invitationData, System.Action completedCallback)
        {
            if (invitationData == null) {
                return;
            }

            long expireTimestamp = invitationData.expireTimestamp - VRMeeting.TimeUtils.TimeUtility.GetCurTimeStamp();

            float expireInSeconds = 0;

            if (expireTimestamp > 0) {
                // The countdown label first shows 30; the first tick replaces it with the real
                // remaining whole seconds.
                addressBookDetailAreaView.updateCancelInviteButtonCountDownInfo(true, 30);
                expireInSeconds = expireTimestamp;

                // Only one timer is kept, and the old one is stopped before the field is replaced.
                if (countdownTimer != null) {
                    countdownTimer.StopTimer();
                }
                countdownTimer = new CountdownTimer(expireInSeconds + 0.9f); // the last 0.1s wont have been countdown, In this case, to add 0,9s to fix the max value of int.
                // Each tick updates the label. The finish handler is the caller's completion,
                // which re-reads the pending state rather than assuming the invitation has ended.
                countdownTimer.OnTimerTick += HandleTimerTick;
                countdownTimer.OnTimerFinished += completedCallback;
                countdownTimer.StartTimer();

            } else {
                completedCallback();
            }
        }

        /// <summary>
        /// Truncates to whole seconds for the label. With the 0.9 padding, 20 seconds left starts
        /// the timer at 20.9: it shows 20 for its first 0.9 seconds, then 19 for a full second, and
        /// so on down to 0 during the final second.
        /// </summary>
        private void HandleTimerTick(float timeRemaining)
        {
            Debug.Log($"[AddressBookDetailAreaProfileController][HandleTimerTick] {timeRemaining}");
            addressBookDetailAreaView.updateCancelInviteButtonCountDownInfo(true, (int)timeRemaining);
        }

        /// <summary>
        /// If any instant invite is still pending, the user must confirm leaving. Confirming
        /// cancels all pending invites and then runs visitFriendSpaceCallback, while choosing to
        /// stay only closes the dialog.
        /// </summary>
        public void OnVisitJoinFriendSpaceButtonPress()
        {
            UnityEngine.Debug.Log("[AddressBookDetailAreaProfileController][OnVisitJoinFriendSpaceButtonPress]");

            if (IsAnyPendingInvitation()) {
                addressBookDialogManager.OpenCommonConfirmOrcancelDialog("STRING_AddressBook_Dialog_Join_Friend_Space_Warning_Title",
                                                                         "",
                                                                         "STRING_AddressBook_Dialog_Join_Friend_Space_Warning_Message",
                                                                         "",
                                                                         "STRING_AddressBook_Dialog_Join_Friend_Space_Warning_Confirm_Btn",
                                                                         "",
                                                                         "STRING_AddressBook_Dialog_Join_Friend_Space_Warning_Cancel_Btn",
                                                                         "",
                                                                         () => {
                                                                             UnityEngine.Debug.Log("[AddressBookDetailAreaProfileController][OnVisitJoinFriendSpaceButtonPress][OnJoinFriendConfirm]");
                                                                             addressBookMultipleInviteController.CancelAllInvite();
                                                                             visitFriendSpaceCallback?.Invoke();
                                                                         },
                                                                         () => {
                                                                             UnityEngine.Debug.Log("[AddressBookDetailAreaProfileController][OnVisitJoinFriendSpaceButtonPress][OnStayHereCancel]");
                                                                             addressBookDialogManager.CloseDialog();
                                                                         });

            } else {
                visitFriendSpaceCallback?.Invoke();
            }
        }

        /// <summary>
        /// Direct visit to the shown friend. A full friend home, as computed in
        /// EnableButtonsByFriendShipAndFriendStatus, produces a notification instead of a request.
        /// The telemetry click is recorded only when the visit flow actually starts.
        /// </summary>
        public void OnEnterOtherHomePress()
        {
            UnityEngine.Debug.Log("[AddressBookDetailAreaProfileController][OnEnterOtherHomePress]");

            if (currentUser == null)
            {
                UnityEngine.Debug.LogError("[AddressBookDetailAreaProfileController][OnEnterOtherHomePress] Null current user.");
                return;
            }

            if (isFriendHomeFull)
            {
                UnityEngine.Debug.Log("[AddressBookDetailAreaProfileController][OnEnterOtherHomePress] Friend space is full.");
                CommonComponent.EventBus.TriggerEvent(new VisitFriendSpaceFullEvent(currentUser, "STRING_PersonalOffice_Notification_User_Space_Full"));
                return;
            }

            DoEnterOtherHome(currentUser);

            CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.TelemetryEvents.TelemetryClickAddressBookButtonEvent("Visit friend home"));
        }

        /// <summary>
        /// Join-home flow toward targetUser. This is the shown friend or, when reached through
        /// JoinFriendsFriendSpaceCallback, the owner of the space the friend is in. With RTM
        /// connected it sends the request and opens a wait dialog with a timeout value of 30, whose
        /// cancel and timeout both cancel the RTM invite. Without a connection it opens the
        /// reconnect dialog and marks the flow for retry.
        /// </summary>
        private void DoEnterOtherHome(IUserRelationship targetUser)
        {
            UnityEngine.Debug.Log("[AddressBookDetailAreaProfileController][DoEnterOtherHome]");

            if (targetUser == null)
            {
                UnityEngine.Debug.LogError("[AddressBookDetailAreaProfileController][DoEnterOtherHome] Null current user.");
                return;
            }

            // Set up as default invitation type is visit friend home, need to change it if it is not
            currentInvitationType = InvitationType.JoinFriendHome;
            isRtmRequestSent = false;
            isWaitingForFriendResponse = false;
            isWaitingForReconnecting = false;

            // The handler is created only when none exists. An existing handler stays on the
            // channel it was last connected to, which in the friend's-space flow is the owner's
            // channel.
            if (syncRTMUserInviteHandler == null)
            {
                UnityEngine.Debug.Log("[AddressBookDetailAreaProfileController][DoEnterOtherHome] syncRTMUserInviteHandler is null. Init it.");
                string accountId = VRMeetingAddressBookDataManager.instance.GetBRARIBEXAccountByIri(targetUser.Iri);
                syncRTMUserInviteHandler = VRMeeting.AgoraRtm.SyncRTMUserManager.instance.InitInviteHandler(VRMeeting.AgoraRtm.SyncRTMUserManager.GetUserChannelIdByAccoundId(accountId));
            }

            if (syncRTMUserInviteHandler != null && syncRTMUserInviteHandler.IsRTMconnect())
            {
                isWaitingForFriendResponse = true;
                SendRTMInvitation(targetUser);
                // The dialog opens even when SendRTMInvitation declined to send because the owner
                // is not Online or a request was already out; in that case the timeout ends the
                // wait.
                addressBookDialogManager.OpenWaitDialog("STRING_AddressBook_AddFriend_Requestent",
                                                        "",
                                                        "STRING_AddressBook_Dialog_Send_Join_Request_Message",
                                                        "",
                                                        "STRING_MessageMenu_Btn_Cancel",
                                                        "",
                                                        "",
                                                        "",
                                                        OnDialogStopEnterOtherHomePress,
                                                        null,
                                                        OnDialogEnterOtherHomeTimeOut,
                                                        30);
            }
            else
            {
                UnityEngine.Debug.Log("[AddressBookDetailAreaProfileController][DoEnterOtherHome] RTM disconnected. Popup reconnection dialog.");
                isWaitingForReconnecting = true;
                addressBookDialogManager.OpenWaitDialog("STRING_MessageMenu_Message_Server_Reconnect_Title",
                                                        "",
                                                        "STRING_MessageMenu_Message_Server_Reconnect_Content",
                                                        "",
                                                        "STRING_MessageMenu_Btn_Cancel",
                                                        "",
                                                        "",
                                                        "",
                                                        OnDialogCancelWaitRTMReconnectPress);
            }

            // The external hook runs on both branches, before any answer arrives, and receives the
            // actual target, so in the friend's-space flow it gets the space owner.
            enterFriendHomeCallback?.Invoke(targetUser);
            UnityEngine.Debug.Log($"[AddressBookDetailAreaProfileController][DoEnterOtherHome] Enter friend {targetUser.PreferredUsername} home.");
        }

        /// <summary>
        /// Builds and sends the join-home or instant-invite payload over the per-friend channel. It
        /// sends only when the channel owner is Online and nothing has gone out in this wait cycle,
        /// and the flag is set before sending so that a second call cannot send again. The payload
        /// is an InvitationRequest carrying the integer invitation type and the typed data,
        /// serialized with Newtonsoft.Json.
        /// </summary>
        private void SendRTMInvitation(IUserRelationship targetUser)
        {
            UnityEngine.Debug.Log("AddressBookDetailAreaProfileController::SendRTMInvitation");
            if (syncRTMUserInviteHandler == null)
            {
                UnityEngine.Debug.LogError("[AddressBookDetailAreaProfileController][SendRTMInvitation] syncRTMUserInviteHandler is null.");
                return;
            }

            UnityEngine.Debug.Log($"AddressBookDetailAreaProfileController::SendRTMInvitation, OwnerStatus: {friendRoomProperty.status == VRMeeting.AgoraRtm.OwnerStatus.Online}, {friendRoomProperty.status}");

            if (friendRoomProperty.status == VRMeeting.AgoraRtm.OwnerStatus.Online && !isRtmRequestSent)
            {
                isRtmRequestSent = true;

                if (currentInvitationType == InvitationType.JoinFriendHome)
                {
                    JoinFriendHomeRequestData joinFriendHomeRequestData = new JoinFriendHomeRequestData();
                    joinFriendHomeRequestData.initiatorRtmClientId = SyncRTMManager.instance.GetClientId();
                    joinFriendHomeRequestData.initiatorDisplayName = VRMeetingDataManager.instance.UsersData.Me.Profile.Name;
                    joinFriendHomeRequestData.initiatorBRARIBEXAccountId = CommonComponent.SocialManager.instance.GetLoggedAccountId();
                    joinFriendHomeRequestData.responderBRARIBEXAccountId = VRMeetingAddressBookDataManager.instance.GetBRARIBEXAccountByIri(targetUser.Iri);
                    joinFriendHomeRequestData.initiatorPublicId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
                    joinFriendHomeRequestData.initiatorAvatarIndex = VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarIndex.ToString();
                    joinFriendHomeRequestData.initiatorAvatarId = VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarId;
                    joinFriendHomeRequestData.initiatorCommunityPreferredName = VRMeetingAddressBookDataManager.instance.Me.PreferredUsername;
                    joinFriendHomeRequestData.responderCommunityPreferredName = targetUser.PreferredUsername;
                    joinFriendHomeRequestData.initiatorHeadIconUrl = VRMeetingAddressBookDataManager.instance.Me.HeadIconDataUrl;

                    // When joining through a friend's space, the request names the profile user
                    // (currentUser) as the initiator's friend; a direct visit sends an empty name.
                    if (currentUserInSpaceOwner != null)
                    {
                        joinFriendHomeRequestData.initiatorfriendsDisplayName = currentUser.Name;
                    }
                    else
                    {
                        joinFriendHomeRequestData.initiatorfriendsDisplayName = "";
                    }

                    // Remembered so that OnRTMCanceled can name the recipient of this request in
                    // its decline notification.
                    rtmConnectedUser = targetUser;

                    string requestData = JsonConvert.SerializeObject(joinFriendHomeRequestData);

                    InvitationRequest invitationRequest = new InvitationRequest();
                    invitationRequest.invitationType = (int)InvitationType.JoinFriendHome;
                    invitationRequest.requestData = joinFriendHomeRequestData;
                    syncRTMUserInviteHandler.InvitePeer(JsonConvert.SerializeObject(invitationRequest));
                }
                else if (currentInvitationType == InvitationType.InstantInvite)
                {
                    InstantInvitationRequestData instantInvitationRequestData = new InstantInvitationRequestData();
                    instantInvitationRequestData.initiatorRtmClientId = SyncRTMManager.instance.GetClientId();
                    instantInvitationRequestData.initiatorDisplayName = VRMeetingDataManager.instance.UsersData.Me.Profile.Name;
                    instantInvitationRequestData.initiatorBRARIBEXAccountId = CommonComponent.SocialManager.instance.GetLoggedAccountId();
                    instantInvitationRequestData.responderBRARIBEXAccountId = VRMeetingAddressBookDataManager.instance.GetBRARIBEXAccountByIri(targetUser.Iri);
                    instantInvitationRequestData.initiatorPublicId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
                    instantInvitationRequestData.initiatorAvatarIndex = VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarIndex.ToString();
                    instantInvitationRequestData.initiatorAvatarId = VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarId;
                    instantInvitationRequestData.initiatorCommunityPreferredName = VRMeetingAddressBookDataManager.instance.Me.PreferredUsername;
                    instantInvitationRequestData.responderCommunityPreferredName = targetUser.PreferredUsername;
                    // The instant invite carries the current room's id, token and guest code,
                    // alongside the same capacity figures that
                    // SendCurrentRoomCapacityToInvitedFriend sends later.
                    instantInvitationRequestData.roomId = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.roomId;
                    instantInvitationRequestData.roomToken = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
                    instantInvitationRequestData.roomCode = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.guestCode;
                    instantInvitationRequestData.initiatorHeadIconUrl = VRMeetingAddressBookDataManager.instance.Me.HeadIconDataUrl;

                    if (VRMeetingDataManager.instance != null &&
                        VRMeetingDataManager.instance.SessionData != null &&
                        VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null)
                    {
                        instantInvitationRequestData.roomMaxCapacity = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.maxNumberCanJoin;
                    }
                    else
                    {
                        instantInvitationRequestData.roomMaxCapacity = 0;
                    }

                    if (VRMeetingDataManager.instance != null &&
                        VRMeetingDataManager.instance.UsersData != null)
                    {
                        // Occupancy counts the local user on top of the online-user list, as
                        // IsCurrentRoomFull does; without user data it reports 1.
                        instantInvitationRequestData.roomCurrentCapacity = VRMeetingDataManager.instance.UsersData.AllOnlineUsers.Length + 1;
                    }
                    else
                    {
                        instantInvitationRequestData.roomCurrentCapacity = 1;
                    }

                    string requestData = JsonConvert.SerializeObject(instantInvitationRequestData);

                    InvitationRequest invitationRequest = new InvitationRequest();
                    invitationRequest.invitationType = (int)InvitationType.InstantInvite;
                    invitationRequest.requestData = instantInvitationRequestData;
                    rtmConnectedUser = targetUser;
                    syncRTMUserInviteHandler.InvitePeer(JsonConvert.SerializeObject(invitationRequest));
                }
            }
        }

        /// <summary>
        /// Cancels the per-friend invite if a handler exists; the callers reset the state flags
        /// themselves.
        /// </summary>
        private void CancelRTMInvitation()
        {
            UnityEngine.Debug.Log("[AddressBookDetailAreaProfileController][CancelRTMInvitation]");
            if (syncRTMUserInviteHandler != null)
            {
                syncRTMUserInviteHandler.CancelInvite();
            }
            else
            {
                UnityEngine.Debug.Log("[AddressBookDetailAreaProfileController][CancelRTMInvitation] syncRTMUserInviteHandler is null.");
            }
        }

        /// <summary>
        /// Receives property changes through the SyncRTMUserManager registration and the
        /// multiple-invite handler, and reads the values from syncRTMUserInviteHandler. OwnerId
        /// completes a pending friend's-space join. The four room properties update
        /// friendRoomProperty and recompute buttons only when a value actually changed, so repeated
        /// identical updates do not trigger a refresh with its extra presence fetches.
        /// </summary>
        private void OnPropertyChangedCalback(System.Object sender, System.ComponentModel.PropertyChangedEventArgs evt)
        {
            UnityEngine.Debug.Log("AddressBookDetailAreaProfileController::OnPropertyChanged " + evt.PropertyName);
            NotifyInviteCB("OnPropertyChangedCalback");
            if (evt.PropertyName == "OwnerId")
            {
                Debug.Log("AddressBookDetailAreaProfileController::OnPropertyChanged connect To Friend channel and get Updated ownerID : " + syncRTMUserInviteHandler.OwnerId + " ");
                // Fires once, because the callback is cleared right after; later OwnerId changes
                // send nothing until JoinFriendsFriendSpace sets it again.
                if (JoinFriendsFriendSpaceCallback != null && currentUserInSpaceOwner != null)
                {
                    Debug.Log("AddressBookDetailAreaProfileController::OnPropertyChanged JoinFriendsFriendSpaceCallback.Invoke");
                    JoinFriendsFriendSpaceCallback?.Invoke(currentUserInSpaceOwner);
                    JoinFriendsFriendSpaceCallback = null;
                }
            }
            else if (evt.PropertyName == "OwnerStatus")
            {
                Debug.Log($"AddressBookDetailAreaProfileController::OnPropertyChanged Owner status: {syncRTMUserInviteHandler.OwnerStatus}");
                if (friendRoomProperty.status != syncRTMUserInviteHandler.OwnerStatus)
                {
                    friendRoomProperty.status = syncRTMUserInviteHandler.OwnerStatus;
                    EnableButtonsByFriendShipAndFriendStatus(currentUser);
                }
            }
            else if (evt.PropertyName == "IsOwnerAtHome")
            {
                Debug.Log($"AddressBookDetailAreaProfileController::OnPropertyChanged Owner at home: {syncRTMUserInviteHandler.IsOwnerAtHome}");
                if (friendRoomProperty.isAtHome != syncRTMUserInviteHandler.IsOwnerAtHome)
                {
                    friendRoomProperty.isAtHome = syncRTMUserInviteHandler.IsOwnerAtHome;
                    EnableButtonsByFriendShipAndFriendStatus(currentUser);
                }
            }
            else if (evt.PropertyName == "MaxUsers")
            {
                Debug.Log($"AddressBookDetailAreaProfileController::OnPropertyChanged Max capacity: {syncRTMUserInviteHandler.MaxUsers}");
                if (friendRoomProperty.maxCapacity != syncRTMUserInviteHandler.MaxUsers)
                {
                    friendRoomProperty.maxCapacity = syncRTMUserInviteHandler.MaxUsers;
                    EnableButtonsByFriendShipAndFriendStatus(currentUser);
                }
            }
            else if (evt.PropertyName == "CurUsers")
            {
                Debug.Log($"AddressBookDetailAreaProfileController::OnPropertyChanged Current capacity: {syncRTMUserInviteHandler.CurUsers}");
                if (friendRoomProperty.currentcapacity != syncRTMUserInviteHandler.CurUsers)
                {
                    friendRoomProperty.currentcapacity = syncRTMUserInviteHandler.CurUsers;
                    EnableButtonsByFriendShipAndFriendStatus(currentUser);
                }
            }
        }

        private void OnJoinChannelSuccess(System.Object sender, System.EventArgs args)
        {
            NotifyInviteCB("OnJoinChannelSuccess");
        }

        private void OnJoinChannelFail(System.Object sender, System.EventArgs args)
        {
            UnityEngine.Debug.LogError("[AddressBookDetailAreaProfileController][OnJoinChannelFail]");
            NotifyInviteCB("OnJoinChannelFail");
        }

        private void OnConnectionConnected(System.Object sender, System.EventArgs args)
        {
            UnityEngine.Debug.Log("[AddressBookDetailAreaProfileController][OnConnectionConnected]");
            NotifyInviteCB("OnConnectionConnected");

            // A reconnect resumes the blocked flow: the reconnect dialog closes and the matching
            // Do method runs again with currentUser as target. currentInvitationType, set before
            // the connection dropped, picks the method, even when the interrupted request had
            // targeted a space owner.
            if (isWaitingForReconnecting)
            {
                UnityEngine.Debug.Log("[AddressBookDetailAreaProfileController][OnConnectionConnected] Currently waiting for reconnecting. Close reconnection dialog and send request again.");
                isWaitingForReconnecting = false;
                addressBookDialogManager.CloseWaitDialog();

                if (currentInvitationType == InvitationType.InstantInvite)
                {
                    DoInviteFriendToMyHome(currentUser);
                }
                else if (currentInvitationType == InvitationType.JoinFriendHome)
                {
                    DoEnterOtherHome(currentUser);
                }
            }
        }

        /// <summary>
        /// Only an outstanding request turns into a reconnect wait. The request dialog is swapped
        /// for the reconnect dialog, and currentInvitationType is kept so that
        /// OnConnectionConnected can resend.
        /// </summary>
        private void OnConnectionDisconnected(System.Object sender, System.EventArgs args)
        {
            NotifyInviteCB("OnConnectionDisconnected");

            if (isWaitingForFriendResponse)
            {
                isWaitingForFriendResponse = false;
                addressBookDialogManager.CloseWaitDialog();

                isWaitingForReconnecting = true;
                addressBookDialogManager.OpenWaitDialog("STRING_MessageMenu_Message_Server_Reconnect_Title",
                                                        "",
                                                        "STRING_MessageMenu_Message_Server_Reconnect_Content",
                                                        "",
                                                        "STRING_MessageMenu_Btn_Cancel",
                                                        "",
                                                        "",
                                                        "",
                                                        OnDialogCancelWaitRTMReconnectPress);
            }
        }

        /// <summary>
        /// The owner leaving the channel is recorded as the owner going offline, which also stops
        /// SendRTMInvitation from sending on that channel.
        /// </summary>
        private void OnOwnerLeftChannel(System.Object sender, string args)
        {
            UnityEngine.Debug.Log("[AddressBookDetailAreaProfileController][OnOwnerLeftChannel]");
            NotifyInviteCB("OnOwnerLeftChannel");
            friendRoomProperty.status = VRMeeting.AgoraRtm.OwnerStatus.Offline;
            EnableButtonsByFriendShipAndFriendStatus(currentUser);
        }

        /// <summary>
        /// Cancelling the reconnect wait abandons the flow entirely, so a later reconnect sends
        /// nothing.
        /// </summary>
        private void OnDialogCancelWaitRTMReconnectPress()
        {
            UnityEngine.Debug.Log("[AddressBookDetailAreaProfileController][OnDialogCancelWaitRTMReconnectPress]");
            isRtmRequestSent = false;
            isWaitingForReconnecting = false;
            currentInvitationType = InvitationType.None;
        }

        /// <summary>
        /// Handles an accept message for this profile's request; messages that arrive when nothing
        /// is awaited are logged and ignored. The type inside the message, not
        /// currentInvitationType, picks the branch. A join-home acceptance moves this user to the
        /// friend's room, while an instant-invite acceptance only closes the dialogs. Flags are
        /// reset after either branch, but a missing responseData object returns before the reset.
        /// </summary>
        private void OnRTMAccepted(System.Object sender, string content)
        {
            if (!isWaitingForFriendResponse)
            {
                UnityEngine.Debug.LogError("[AddressBookDetailAreaProfileController][OnRTMAccepted] Not waiting for response");
                return;
            }

            JSONObject responseObject;
            int invitationType = GetInvitationTypeOfAccept(content, out responseObject);
            if (responseObject == null)
            {
                UnityEngine.Debug.LogError("[AddressBookDetailAreaProfileController][OnRTMAccepted] Failed to parse response object.");
                return;
            }

            UnityEngine.Debug.Log($"[AddressBookDetailAreaProfileController][OnRTMAccepted] Invitation type {invitationType}");

            if (invitationType == (int)InvitationType.JoinFriendHome)
            {
                JoinFriendHomeAcceptData joinFriendHomeAcceptData = ParseAcceptData(responseObject);

                if (joinFriendHomeAcceptData != null)
                {
                    UnityEngine.Debug.Log($"[AddressBookDetailAreaProfileController][OnRTMAccepted] Room id: {SyncStringUtils.GetHideString(joinFriendHomeAcceptData.roomId)}");

                    addressBookDialogManager.CloseDialog();
                    addressBookDialogManager.CloseWaitDialog();
                    CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.FriendGraph.FriendGraphCloseAddressBook());

                    // The destination credentials are stored on the room-to-room manager before
                    // the room lookup; the lookup's error handler clears them again.
                    CommonComponent.ManagerComponent<VRMeetingRoomToRoomManager>.Instance.RoomId     = joinFriendHomeAcceptData.roomId;
                    CommonComponent.ManagerComponent<VRMeetingRoomToRoomManager>.Instance.Token      = joinFriendHomeAcceptData.roomToken;
                    CommonComponent.ManagerComponent<VRMeetingRoomToRoomManager>.Instance.Password   = joinFriendHomeAcceptData.roomCode;

                    // Marks the move as a direct personal-office, room-to-room transfer before the
                    // room data is known.
                    VRMeetingAppFlowSupportingData.IsDirectlyPersonalOffice = true;
                    CommonComponent.ManagerComponent<VRMeetingRoomToRoomManager>.Instance.IsRoomToRoom = true;
                    // The room data is fetched by id and code. Only after it arrives is it handed
                    // to the room-to-room manager and the transition started; a failed lookup does
                    // neither.
                    GetFileRoomDataByRoomIdFromServer(joinFriendHomeAcceptData.roomId, joinFriendHomeAcceptData.roomCode, () => {
                        CommonComponent.ManagerComponent<VRMeetingRoomToRoomManager>.Instance.NextFileRoomData = nextRoomData;
                        TransitToOtherRoom(VRMeeting.Events.TelemetryEvents.LeaveRoomCauseEvent.LeaveRoomCause.Visit);
                    });
                }
                else
                {
                    UnityEngine.Debug.LogError("[AddressBookDetailAreaProfileController][OnRTMAccepted] Null accept data.");
                }
            }
            else if (invitationType == (int)InvitationType.InstantInvite)
            {
                InstantInvitationAcceptData instantInvitationAcceptData = ParseInviteFriendToMyHomeAcceptData(responseObject);
                if (instantInvitationAcceptData != null)
                {
                    UnityEngine.Debug.Log("[AddressBookDetailAreaProfileController][OnRTMAccepted] Wait for friend joins.");
                    addressBookDialogManager.CloseDialog();
                    addressBookDialogManager.CloseWaitDialog();
                }
                else
                {
                    UnityEngine.Debug.LogError("[AddressBookDetailAreaProfileController][OnRTMAccepted] Null accept data.");
                }
            }

            isRtmRequestSent = false;
            isWaitingForFriendResponse = false;
            currentInvitationType = InvitationType.None;
        }

        /// <summary>
        /// Handles a refusal or cancellation of the per-friend request. Once a response is awaited,
        /// the dialogs close, and a notification is shown only for Refused or OwnerIsLeft, with
        /// wording chosen by the flow type. In a friend's-space join the handler is reconnected to
        /// the profile user's channel, because it had been moved to the space owner's.
        /// </summary>
        private void OnRTMCanceled(System.Object sender, VRMeeting.AgoraRtm.DenyResponse response)
        {
            UnityEngine.Debug.Log($"[AddressBookDetailAreaProfileController][OnRTMCanceled] Reason: {response.ToString()}");

            if (!isWaitingForFriendResponse)
            {
                UnityEngine.Debug.LogError("[AddressBookDetailAreaProfileController][OnRTMCanceled] Not waiting for response");
                return;
            }

            addressBookDialogManager.CloseDialog();
            addressBookDialogManager.CloseWaitDialog();

            if (response == VRMeeting.AgoraRtm.DenyResponse.Refused ||
                response == VRMeeting.AgoraRtm.DenyResponse.OwnerIsLeft)
            {
                if (currentInvitationType == InvitationType.JoinFriendHome)
                {
                    CommonComponent.EventBus.TriggerEvent(new InvitationSentResponseEvent(rtmConnectedUser, "STRING_PersonalOffice_Notification_Declined_Request"));

                    if (currentUserInSpaceOwner != null)
                    {
                        StartConnectingToFriendChannel(currentUser);
                    }
                }
                else if (currentInvitationType == InvitationType.InstantInvite)
                {
                    CommonComponent.EventBus.TriggerEvent(new InvitationSentResponseEvent(rtmConnectedUser, "STRING_PersonalOffice_Notification_Declined_Invitation"));
                    CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.InviteFriendFromAddressbookBeRejectedEvent());
                }
            }

            isRtmRequestSent = false;
            isWaitingForFriendResponse = false;
            currentInvitationType = InvitationType.None;
        }

        /// <summary>
        /// Multiple-invite callbacks arrive for every invitee, and this one acts only if the
        /// invitee maps to the shown user. On an accepted result the countdown stops and the invite
        /// button returns.
        /// </summary>
        private void OnRTMMultipleInviteAccepted(string inviteeAccount, VRMeeting.AgoraRtm.InvitationData invitationData) {
            Debug.Log($"[{GetType().Name}][{"OnRTMMultipleInviteAccepted"}]");
            Debug.Log($"[{GetType().Name}][{"OnRTMMultipleInviteAccepted"}] Invitation result: {invitationData.invitationResult}");

            if (currentUser.Iri != getMultipleInviteEventUser(inviteeAccount).Iri) {
                return;
            }

            if (invitationData.invitationResult == VRMeeting.AgoraRtm.InvitationData.InvitationResult.accepted) {
                UnityEngine.Debug.Log("[AddressBookDetailAreaProfileController][OnRTMMultipleInviteAccepted] Wait for friend joins.");

                countdownTimer?.StopTimer();

                addressBookDetailAreaView.ShowInviteButton(true, "");
                addressBookDetailAreaView.ShowCancelInviteButton(false, "");
                addressBookDetailAreaView.updateCancelInviteButtonStatusText(false, "");
                addressBookDetailAreaView.updateCancelInviteButtonCountDownInfo(false, 0);

            } else {
                Debug.LogError($"[{GetType().Name}][{"OnRTMMultipleInviteAccepted"}] invitationResult is not accepted");
            }

            isRtmRequestSent = false;
            isWaitingForFriendResponse = false;
            currentInvitationType = InvitationType.None;
        }

        /// <summary>
        /// Shows the decline notice for whichever friend declined, stops the countdown, restores
        /// the invite button and reports the rejection to listeners.
        /// </summary>
        private void OnRTMMultipleInviteDecline(string inviteeAccount, VRMeeting.AgoraRtm.InvitationData invitationData) {

            Debug.Log($"[{GetType().Name}][{"OnRTMMultipleInviteDecline"}]");
            Debug.Log($"[{GetType().Name}][{"OnRTMMultipleInviteDecline"}] Invitation result: {invitationData.invitationResult}");

            if (invitationData.invitationResult == VRMeeting.AgoraRtm.InvitationData.InvitationResult.declined) {
                CommonComponent.EventBus.TriggerEvent(new InvitationSentResponseEvent(getMultipleInviteEventUser(inviteeAccount), "STRING_PersonalOffice_Notification_Declined_Invitation"));

                this.countdownTimer?.StopTimer();

                addressBookDetailAreaView.ShowInviteButton(true, "");
                addressBookDetailAreaView.ShowCancelInviteButton(false, "");
                addressBookDetailAreaView.updateCancelInviteButtonStatusText(false, "");
                addressBookDetailAreaView.updateCancelInviteButtonCountDownInfo(false, 0);

                CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.InviteFriendFromAddressbookBeRejectedEvent());

            } else {
                Debug.LogError($"[{GetType().Name}][{"OnRTMMultipleInviteDecline"}] invitationResult is not declined");
            }

            isRtmRequestSent = false;
            isWaitingForFriendResponse = false;
            currentInvitationType = InvitationType.None;
        }

        /// <summary>
        /// Cancellations for invitees outside the friend list are ignored. For the shown user, the
        /// countdown stops and the invite button and wait state are reset.
        /// </summary>
        private void OnRTMMultipleInviteCancel(string inviteeAccount, VRMeeting.AgoraRtm.InvitationData invitationData) {
            Debug.Log($"[{GetType().Name}][{"OnRTMMultipleInviteCancel"}]");

            IUserRelationship user = getMultipleInviteEventUser(inviteeAccount);
            if (user == null) {
                return;
            }

            if (currentUser.Iri == user.Iri) {

                this.countdownTimer?.StopTimer();

                addressBookDetailAreaView.ShowInviteButton(true, "");
                addressBookDetailAreaView.ShowCancelInviteButton(false, "");
                addressBookDetailAreaView.updateCancelInviteButtonStatusText(false, "");
                addressBookDetailAreaView.updateCancelInviteButtonCountDownInfo(false, 0);

                isWaitingForFriendResponse = false;
                isRtmRequestSent = false;
                currentInvitationType = InvitationType.None;
            }
        }

        /// <summary>
        /// Handles a timeout for any invitee found in the friend list. The UI and wait state are
        /// reset only if that invitee is the shown user, but the invitation is cancelled in the
        /// controller and the no-response notices are posted for every such invitee.
        /// </summary>
        private void OnRTMMultipleInviteTimeout(string inviteeAccount, VRMeeting.AgoraRtm.InvitationData invitationData) {
            Debug.Log($"[{GetType().Name}][{"OnRTMMultipleInviteTimeout"}]");
            Debug.Log($"[{GetType().Name}][{"OnRTMMultipleInviteTimeout"}] Invitation result: {invitationData.invitationResult}");

            IUserRelationship user = getMultipleInviteEventUser(inviteeAccount);
            if (user == null) {
                return;
            }

            if (currentUser.Iri == user.Iri) {

                this.countdownTimer?.StopTimer();

                addressBookDetailAreaView.ShowInviteButton(true, "");
                addressBookDetailAreaView.ShowCancelInviteButton(false, "");
                addressBookDetailAreaView.updateCancelInviteButtonStatusText(false, "");
                addressBookDetailAreaView.updateCancelInviteButtonCountDownInfo(false, 0);

                isWaitingForFriendResponse = false;
                isRtmRequestSent = false;
                currentInvitationType = InvitationType.None;
            }

            List<IUserRelationship> inviteeList = new List<IUserRelationship>();
            inviteeList.Add(user);
            addressBookMultipleInviteController.CancelInvite(inviteeList);

            Debug.Log($"[{GetType().Name}][{"OnRTMMultipleInviteTimeout"}] time out user: {SyncStringUtils.GetHideString(user.PreferredUsername)}");

            CommonComponent.EventBus.TriggerEvent(new InvitationSentResponseEvent(user, "STRING_PersonalOffice_Notification_No_Response_Request"));
            CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.InviteFriendFromAddressbookBeRejectedEvent());
        }

        /// <summary>
        /// Linear search of FriendList for the friend whose Iri equals the Iri mapped from the
        /// invitee's account. Returns null for someone who is not in the list.
        /// </summary>
        private IUserRelationship getMultipleInviteEventUser(string inviteeAccount) {

            IUserRelationship user = null;
            foreach (IUserRelationship friend in VRMeetingAddressBookDataManager.instance.FriendList) {
                if (friend.Iri == VRMeetingAddressBookDataManager.instance.GetUserIriByBRARIBEXAccount(inviteeAccount)) {
                    user = friend;
                    break;
                }
            }
            return user;
        }

        private void OnConnectionStateChangedHandler(System.Object sender, VRMeeting.AgoraRtm.SyncRTMCore.ConnectionStateChangedEventArgs args)
        {
        }

        /// <summary>
        /// Cancel button of the join wait dialog. It clears the wait state, cancels the RTM invite
        /// and, in a friend's-space join, reconnects to the profile user's channel.
        /// </summary>
        private void OnDialogStopEnterOtherHomePress()
        {
            UnityEngine.Debug.Log("[AddressBookDetailAreaProfileController][OnDialogStopEnterOtherHomePress] Stop entering friend's home.");
            isRtmRequestSent = false;
            isWaitingForFriendResponse = false;
            currentInvitationType = InvitationType.None;
            CancelRTMInvitation();

            if (currentUserInSpaceOwner != null)
            {
                StartConnectingToFriendChannel(currentUser);
            }
        }

        /// <summary>
        /// The wait dialog timed out. Cleanup is the same as for cancelling, followed by a
        /// no-response notice that names the space owner when one was the target and the shown user
        /// otherwise.
        /// </summary>
        private void OnDialogEnterOtherHomeTimeOut()
        {
            UnityEngine.Debug.Log("[AddressBookDetailAreaProfileController][OnDialogEnterOtherHomeTimeOut] Popup send again dialog.");
            isRtmRequestSent = false;
            isWaitingForFriendResponse = false;
            currentInvitationType = InvitationType.None;
            CancelRTMInvitation();

            if (currentUserInSpaceOwner != null)
            {
                StartConnectingToFriendChannel(currentUser);
            }

            CommonComponent.EventBus.TriggerEvent(new InvitationSentResponseEvent((currentUserInSpaceOwner != null ? currentUserInSpaceOwner : currentUser), "STRING_PersonalOffice_Notification_No_Response_Request"));
        }

        /// <summary>
        /// OK handler for the owner-not-home dialog; it closes both kinds of dialog.
        /// </summary>
        private void OnDialogDeniedConfirmClicked()
        {
            UnityEngine.Debug.Log("[AddressBookDetailAreaProfileController][OnDialogDeniedConfirmClicked]");
            addressBookDialogManager.CloseDialog();
            addressBookDialogManager.CloseWaitDialog();
            return;
        }

        /// <summary>
        /// Stop handler for an instant-invite wait. It resets the state, cancels the per-friend RTM
        /// invite and reports the invite as rejected to listeners.
        /// </summary>
        private void OnDialogStopInviteFriendToMyHomePress()
        {
            UnityEngine.Debug.Log("[AddressBookDetailAreaProfileController][OnDialogStopInviteFriendToMyHomePress] Stop inviting friend to my home.");
            isWaitingForFriendResponse = false;
            isRtmRequestSent = false;
            currentInvitationType = InvitationType.None;
            CancelRTMInvitation();
            CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.InviteFriendFromAddressbookBeRejectedEvent());
        }

        /// <summary>
        /// Timeout counterpart of the stop handler: the same cleanup, plus a no-response
        /// notification for the shown user.
        /// </summary>
        private void OnDialogInviteFriendToMyHomeTimeOut()
        {
            UnityEngine.Debug.Log("[AddressBookDetailAreaProfileController][OnDialogInviteFriendToMyHomeTimeOut] Popup send again dialog.");
            isWaitingForFriendResponse = false;
            isRtmRequestSent = false;
            currentInvitationType = InvitationType.None;
            CancelRTMInvitation();
            CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.InviteFriendFromAddressbookBeRejectedEvent());

            CommonComponent.EventBus.TriggerEvent(new InvitationSentResponseEvent(currentUser, "STRING_PersonalOffice_Notification_No_Response_Request"));
        }

        /// <summary>
        /// After the unfriend animation the profile is shown again with add-friend buttons,
        /// matching what unfriendUserPreferredName lets OnSendFriendRequestButtonPress do.
        /// </summary>
        private void OnAfterDisplayUnfriendConfirmUI()
        {
            addressBookDetailAreaView.EnableUserProfileUI(PDSPanelAddressBookController.CurrentActiveTab);

            addressBookDetailAreaView.EnableProfileAddFriendButtons();
        }

        public void OnBackButtonPress()
        {
            backCallback?.Invoke(currentUser);
        }

        /// <summary>
        /// Parses an accept message that holds invitationType and responseData. The type defaults
        /// to InvitationType.None when absent. The out parameter receives the responseData object,
        /// and OnRTMAccepted treats null as a parse failure.
        /// </summary>
        private int GetInvitationTypeOfAccept(string requesetJsonString, out JSONObject acceptContentObj)
        {
            int invitationType = 0;
            acceptContentObj = new JSONObject();
            JSONObject jsObj = new JSONObject(requesetJsonString);

            if (jsObj != null)
            {
                jsObj.GetField(out invitationType, "invitationType", (int)InvitationType.None);
                acceptContentObj = jsObj.GetField("responseData");
            }

            return invitationType;
        }

        /// <summary>
        /// Copies the known join-home fields from responseData. A missing field becomes an empty
        /// string, so a partial message still yields an object, possibly with an empty room id,
        /// token or code.
        /// </summary>
        private JoinFriendHomeAcceptData ParseAcceptData(JSONObject jsObj)
        {
            if (jsObj != null)
            {
                JoinFriendHomeAcceptData acceptData = new JoinFriendHomeAcceptData();
                jsObj.GetField(out acceptData.initiatorRtmClientId,             "initiatorRtmClientId",             "");
                jsObj.GetField(out acceptData.initiatorDisplayName,             "initiatorDisplayName",             "");
                jsObj.GetField(out acceptData.initiatorBRARIBEXAccountId,            "initiatorBRARIBEXAccountId",            "");
                jsObj.GetField(out acceptData.responderBRARIBEXAccountId,            "responderBRARIBEXAccountId",            "");
                jsObj.GetField(out acceptData.initiatorCommunityPreferredName,  "initiatorCommunityPreferredName",  "");
                jsObj.GetField(out acceptData.responderCommunityPreferredName,  "responderCommunityPreferredName",  "");
                jsObj.GetField(out acceptData.roomId,                           "roomId",                           "");
                jsObj.GetField(out acceptData.roomToken,                        "roomToken",                        "");
                jsObj.GetField(out acceptData.roomCode,                         "roomCode",                         "");

                return acceptData;
            }
            else
            {
                UnityEngine.Debug.LogError("[AddressBookDetailAreaProfileController][ParseAcceptData] Failed to parse json.");
            }

            return null;
        }

        /// <summary>
        /// An instant-invite acceptance carries only identity fields; missing ones become empty
        /// strings.
        /// </summary>
        private InstantInvitationAcceptData ParseInviteFriendToMyHomeAcceptData(JSONObject jsObj)
        {
            if (jsObj != null)
            {
                InstantInvitationAcceptData acceptData = new InstantInvitationAcceptData();

                jsObj.GetField(out acceptData.initiatorRtmClientId,             "initiatorRtmClientId",             "");
                jsObj.GetField(out acceptData.initiatorDisplayName,             "initiatorDisplayName",             "");
                jsObj.GetField(out acceptData.initiatorBRARIBEXAccountId,            "initiatorBRARIBEXAccountId",            "");
                jsObj.GetField(out acceptData.responderBRARIBEXAccountId,            "responderBRARIBEXAccountId",            "");
                jsObj.GetField(out acceptData.initiatorCommunityPreferredName,  "initiatorCommunityPreferredName",  "");
                jsObj.GetField(out acceptData.responderCommunityPreferredName,  "responderCommunityPreferredName",  "");

                return acceptData;
            }
            else
            {
                UnityEngine.Debug.LogError("[AddressBookDetailAreaProfileController][ParseInviteFriendToMyHomeAcceptData] Failed to parse json.");
            }

            return null;
        }

        /// <summary>
        /// Starts the join-file-room request for the given id and password. The continuation is
        /// stored in a field rather than captured, so only the most recent call's continuation
        /// survives.
        /// </summary>
        private void GetFileRoomDataByRoomIdFromServer(string roomId, string roomPw, CallbackDefs.VoidDelegate inCb)
        {
            UnityEngine.Debug.Log("[AddressBookDetailAreaProfileController][GetFileRoomDataByRoomIdFromServer][Enter]");

            getFileRoomDataByRoomIdFromServerCb = inCb;
            EnterContentRoomData enterRoomdata = new EnterContentRoomData();
            enterRoomdata.roomId = roomId;
            enterRoomdata.password = roomPw;
            VrMeetingWebServiceHelper vrMeetingWebServiceHelper = new VrMeetingWebServiceHelper();
            vrMeetingWebServiceHelper.JoinFileRoomRequest(enterRoomdata, OnGetFileRoomDataByRoomIdFromServerComplete, OnGetFileRoomDataFromServerError);

            UnityEngine.Debug.Log("[AddressBookDetailAreaProfileController][GetFileRoomDataByRoomIdFromServer][Leave]");
        }

        /// <summary>
        /// Stores the result even when it is null, and still runs the continuation;
        /// TransitToOtherRoom then does nothing because nextRoomData is null.
        /// </summary>
        void OnGetFileRoomDataByRoomIdFromServerComplete(FileRoomData inData)
        {
            UnityEngine.Debug.Log("[AddressBookDetailAreaProfileController][OnGetFileRoomDataByRoomIdFromServerComplete][Enter]");

            nextRoomData = inData;
            if (nextRoomData != null)
            {
                UnityEngine.Debug.Log("[AddressBookDetailAreaProfileController][OnGetFileRoomDataByRoomIdFromServerComplete] nextRoomData, room id : " + SyncStringUtils.GetHideString(nextRoomData.roomId));
            }

            if (getFileRoomDataByRoomIdFromServerCb != null)
            {
                getFileRoomDataByRoomIdFromServerCb.Invoke();
                getFileRoomDataByRoomIdFromServerCb = null;
            }
            UnityEngine.Debug.Log("[AddressBookDetailAreaProfileController][OnGetFileRoomDataByRoomIdFromServerComplete][Leave]");
        }

        /// <summary>
        /// On failure the room-to-room destination is cleared and the stored continuation is not
        /// run, so no transition starts.
        /// </summary>
        void OnGetFileRoomDataFromServerError(string inErr)
        {
            UnityEngine.Debug.LogError("[AddressBookDetailAreaProfileController][OnGetFileRoomDataFromServerError] inErr : " + inErr);
            CommonComponent.ManagerComponent<VRMeetingRoomToRoomManager>.Instance.RoomId = "";
            CommonComponent.ManagerComponent<VRMeetingRoomToRoomManager>.Instance.Token = "";
            CommonComponent.ManagerComponent<VRMeetingRoomToRoomManager>.Instance.Password = "";
        }

        /// <summary>
        /// Leaves for the fetched room only when it is a personal office whose creator is not the
        /// signed-in account. Leaving one's own home raises an extra event first. The leave cause
        /// is then sent as telemetry and the app state is set to RoomDisconnectionState.
        /// </summary>
        public void TransitToOtherRoom(VRMeeting.Events.TelemetryEvents.LeaveRoomCauseEvent.LeaveRoomCause leaveRoomCause)
        {
            UnityEngine.Debug.Log("[AddressBookDetailAreaProfileController][TransitToOtherRoom]");

            if (nextRoomData != null)
            {
                if (nextRoomData.isPersonalOffice && !CommonComponent.SocialManager.instance.IsSignInAccount(nextRoomData.creator))
                {
                    UnityEngine.Debug.Log("[AddressBookDetailAreaProfileController][TransitToOtherRoom] Join other user's personal office");

                    if (IsInSelfPersonalSpaceHome())
                    {
                        CommonComponent.EventBus.TriggerEvent(new LeaveSelfHomeToFriendHomeEvent());
                    }

                    CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.TelemetryEvents.LeaveRoomCauseEvent(leaveRoomCause));
                    CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.AppEvents.StateToChangeEvent(VRMeetingStateEnum.RoomDisconnectionState));
                }
            }
        }

        /// <summary>
        /// Unlike AmIAtSelfHome, which relies on the isPersonalOffice flag, this compares the
        /// room's customScene with the join-room manager's personal-office scene. It also requires
        /// the signed-in account to be the room's creator.
        /// </summary>
        private bool IsInSelfPersonalSpaceHome()
        {
            UnityEngine.Debug.Log("[AddressBookDetailAreaProfileController::IsInSelfPersonalSpaceHome]");

            if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null)
            {
                UnityEngine.Debug.Log($"[AddressBookDetailAreaProfileController::IsInSelfPersonalSpaceHome] customScene: {VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.customScene}");

                if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.customScene == CommonComponent.ManagerComponent<VRMeetingJoinRoomManager>.Instance.PersonalOfficeCustomScene &&
                    CommonComponent.SocialManager.instance.IsSignInAccount(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator))
                {
                    UnityEngine.Debug.Log("[AddressBookDetailAreaProfileController::IsInSelfPersonalSpaceHome] Return true.");
                    return true;
                }
            }

            UnityEngine.Debug.Log("[AddressBookDetailAreaProfileController::IsInSelfPersonalSpaceHome] Return false.");
            return false;
        }

        /// <summary>
        /// Closes the profile options dropdown whenever a settings-panel open or close event
        /// arrives.
        /// </summary>
        private void OnSettingPanelOpenCloseEvent(VRMeeting.Tutorial.Event.SettingPanelOpenCloseEvent theEvent)
        {
            UnityEngine.Debug.Log("[AddressBookDetailAreaProfileController::OnSettingPanelOpenCloseEvent]");
            if (addressBookDetailAreaView == null)
            {
                UnityEngine.Debug.Log("[AddressBookDetailAreaProfileController::OnSettingPanelOpenCloseEvent] addressBookDetailAreaView is null.");
                return;
            }
            if (addressBookDetailAreaView.IsProfileOptionsMenuOpened())
            {
                UnityEngine.Debug.Log("[AddressBookDetailAreaProfileController::OnSettingPanelOpenCloseEvent] Close drop down menu of profile.");
                addressBookDetailAreaView.DisableUserProfileOptionsMenu();
            }
        }

        /// <summary>
        /// Sends this room's occupancy to the invitee over the per-friend channel as a StatusUpdate
        /// channel message. When data is missing, max capacity falls back to 0 and the current
        /// count to 1, the local user alone. Nothing is sent without a handler.
        /// </summary>
        private void SendCurrentRoomCapacityToInvitedFriend()
        {
            if (syncRTMUserInviteHandler != null)
            {
                InvitationTargetRoomStatusData invitationTargetRoomStatusData = new InvitationTargetRoomStatusData();
                invitationTargetRoomStatusData.roomOwnerClientId = SyncRTMManager.instance.GetClientId();
                invitationTargetRoomStatusData.roomOwnerBRARIBEXAccountId = CommonComponent.SocialManager.instance.GetLoggedAccountId();
                invitationTargetRoomStatusData.roomOwnerPreferredName = VRMeetingAddressBookDataManager.instance.Me.PreferredUsername;
                invitationTargetRoomStatusData.invitationType = (int)InvitationType.InstantInvite;

                if (VRMeetingDataManager.instance != null &&
                    VRMeetingDataManager.instance.SessionData != null &&
                    VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null)
                {
                    invitationTargetRoomStatusData.maxUserCapacity = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.maxNumberCanJoin;
                }
                else
                {
                    invitationTargetRoomStatusData.maxUserCapacity = 0;
                }

                if (VRMeetingDataManager.instance != null &&
                    VRMeetingDataManager.instance.UsersData != null)
                {
                    invitationTargetRoomStatusData.currentUserNumber = VRMeetingDataManager.instance.UsersData.AllOnlineUsers.Length + 1;
                }
                else
                {
                    invitationTargetRoomStatusData.currentUserNumber = 1;
                }

                InvitationChannelMessage invitationChannelMessage = new InvitationChannelMessage();
                invitationChannelMessage.messageId = (int)InvitationSyncChannelMessageId.StatusUpdate;
                invitationChannelMessage.messageData = invitationTargetRoomStatusData;

                string rtmChannelMessage = JsonConvert.SerializeObject(invitationChannelMessage);

                UnityEngine.Debug.Log($"[AddressBookDetailAreaProfileController::SendCurrentRoomCapacityToInvitedFriend] Max/Current capacity: {invitationTargetRoomStatusData.maxUserCapacity}/{invitationTargetRoomStatusData.currentUserNumber}.");
                syncRTMUserInviteHandler.SendChannelMessage(rtmChannelMessage);
            }
            else
            {
                UnityEngine.Debug.LogError("[AddressBookDetailAreaProfileController::SendCurrentRoomCapacityToInvitedFriend] syncRTMUserInviteHandler is null.");
            }
        }

        /// <summary>
        /// Occupancy changes during a pending instant invite are forwarded to the invitee; the
        /// three handlers below use the same guard.
        /// </summary>
        private void OnOtherPlayerLeftRoom(OtherPlayerLeftRoomEvent theEvent)
        {
            UnityEngine.Debug.Log("[AddressBookDetailAreaProfileController::OnOtherPlayerLeftRoom]");
            if (isWaitingForFriendResponse && currentInvitationType == InvitationType.InstantInvite)
            {
                UnityEngine.Debug.Log("[AddressBookDetailAreaProfileController::OnOtherPlayerLeftRoom] Send current room capacity.");
                SendCurrentRoomCapacityToInvitedFriend();
            }
        }

        private void OnOtherPlayerJoinedRoom(OtherPlayerJoinedRoomEvent theEvent)
        {
            UnityEngine.Debug.Log("[AddressBookDetailAreaProfileController::OnOtherPlayerJoinedRoom]");
            if (isWaitingForFriendResponse && currentInvitationType == InvitationType.InstantInvite)
            {
                UnityEngine.Debug.Log("[AddressBookDetailAreaProfileController::OnOtherPlayerJoinedRoom] Send current room capacity.");
                SendCurrentRoomCapacityToInvitedFriend();
            }
        }

        private void OnPlayerJoinedRoom(PlayerJoinedRoomEvent theEvent)
        {
            UnityEngine.Debug.Log("[AddressBookDetailAreaProfileController::OnPlayerJoinedRoom]");
            if (isWaitingForFriendResponse && currentInvitationType == InvitationType.InstantInvite)
            {
                UnityEngine.Debug.Log("[AddressBookDetailAreaProfileController::OnPlayerJoinedRoom] Send current room capacity.");
                SendCurrentRoomCapacityToInvitedFriend();
            }
        }

        private void OnPlayerReJoinedRoom(PlayerReJoinedRoomEvent theEvent)
        {
            UnityEngine.Debug.Log("[AddressBookDetailAreaProfileController::OnPlayerReJoinedRoom]");
            if (isWaitingForFriendResponse && currentInvitationType == InvitationType.InstantInvite)
            {
                UnityEngine.Debug.Log("[AddressBookDetailAreaProfileController::OnPlayerReJoinedRoom] Send current room capacity.");
                SendCurrentRoomCapacityToInvitedFriend();
            }
        }

        /// <summary>
        /// Loads the shown user's friends from the vvh service for the head-icon row, and drops a
        /// result that arrives after a different user was selected. Each entry of the first result
        /// gets a head icon, and entries whose Status is "FRIEND" are counted as mutual. Example: 7
        /// entries, 3 of them "FRIEND", sets the icon overflow count to 7 and the counts to 7 and
        /// 3.
        /// </summary>
        public void GetUserFriends(PDSPanelAddressBookController.ActiveTab tab, IUserRelationship user)
        {
            List<string> friendIriList = new List<string>();
            friendIriList.Add(user.Iri);

            VRMeetingAddressBookDataManager.instance.RetrieveFriendFriendsList(0, 10, true, friendIriList, "vvh", DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                (List<FriendGraph.Model.UserFriendInfos> userFriends) =>
                {
                    UnityEngine.Debug.Log($"[{GetType().Name}::GetUserFriends] userFriends[0].Data.Count={(userFriends.Count > 0 ? userFriends[0].Data.Count : 0)}");

                    if (!IsTargetUser(user))
                        return;

                    if (userFriends.Count > 0)
                    {
                        addressBookDetailAreaView.EnableFriendHeadGruoup();
                    }
                    else
                    {
                        addressBookDetailAreaView.DisableFriendHeadGroup();
                    }

                    int friendCount = 0;
                    addressBookDetailAreaView.ClearAllHeadIcons();
                    if (userFriends.Count > 0)
                    {
                        for (int i = 0; i < userFriends[0].Data.Count; i++)
                        {
                            if (userFriends[0].Data[i].Status.Equals("FRIEND")) friendCount++;
                            addressBookDetailAreaView.SetHeadIcon(user, i, userFriends[0].Data[i].HeadIconDataUrl);
                        }
                        // The count badge is set only above five entries; with five or fewer, only
                        // the icons show.
                        if (userFriends[0].Data.Count > 5)
                        {
                            addressBookDetailAreaView.SetFriendCountOnIcon(userFriends[0].Data.Count);
                        }
                        addressBookDetailAreaView.SetFriendCountAndMutualCount(userFriends[0].Data.Count, friendCount);
                        return;
                    }

                    UnityEngine.Debug.Log($"[{GetType().Name}::GetUserFriends] No data in response.");
                    addressBookDetailAreaView.SetFriendCountAndMutualCount(0, 0);
                },
                (FriendGraph.ErrorResponse error) =>
                {
                    UnityEngine.Debug.Log($"[{GetType().Name}::GetUserFriends] OnFailed error=" + error.Msg);
                });
        }

        /// <summary>
        /// Requests mutual friends with head-icon URLs for the given user from the vvh service;
        /// failures are only logged.
        /// </summary>
        public void GetUserMutualFriendsWithHeadIconUrl(PDSPanelAddressBookController.ActiveTab tab, IUserRelationship user)
        {
            void OnComplete(List<FriendGraph.Model.UserFriendInfos> userFriends)
            {
                foreach (FriendGraph.Model.UserFriendInfos item in userFriends)
                {
                    foreach (FriendGraph.IUserRelationship item2 in item.Data)
                    {
                    }
                }
            }

            void OnFailed(FriendGraph.ErrorResponse error)
            {
                UnityEngine.Debug.Log($"[{GetType().Name}::GetUserMutualFriendsWithHeadIconUrl] OnFailed error=" + error.Msg);
            }

            List<string> friendIriList = new List<string>();
            friendIriList.Add(user.Iri);

            VRMeetingAddressBookDataManager.instance.RetrieveFriendMutualFriendsWithHeadIconUrl(friendIriList, "vvh", DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                OnComplete,
                OnFailed);
        }

        public void OnViewMoreButtonPress()
        {
            viewMoreCallback?.Invoke(currentUser);
        }

        /// <summary>
        /// The end of a private talk can change whether the talk button should be offered, so
        /// presence is fetched again for the shown user.
        /// </summary>
        private void OnPrivateTalkStop(PrivateTalkStopEvent theEvent)
        {
            UnityEngine.Debug.Log("[AddressBookDetailAreaProfileController::OnPrivateTalkStop]  userId=" + theEvent?.userId);
            RefreshFriendOnlineStatusAndLocation(); // Update user profile UI when private talk state changes.
        }

        public void OnAddNickNamePress()
        {
            editNickNameCallback?.Invoke(currentUser);
        }

        /// <summary>
        /// Only nickname updates are applied to the profile header, and only on the Chat tab.
        /// </summary>
        private void OnFriendGraphFriendListUpdateItem(FriendGraphFriendListUpdateItem arg1) {
            if (PDSPanelAddressBookController.isTab(PDSPanelAddressBookController.ActiveTab.Chat)) {
                if (arg1 != null && arg1.nickName != null && arg1.targetUI == TargetUI.NICKNAME) {
                    addressBookDetailAreaView.SetProfileUserNickName(arg1.nickName);
                }
            }
        }
    }
}
