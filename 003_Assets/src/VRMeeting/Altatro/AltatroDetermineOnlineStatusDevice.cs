/*
 * Keeps the local user's multiplayer connection tied to who is around while they are in their own
 * personal office. Sending an invite or accepting a join request connects the user and joins or
 * creates the office's room. A rejected invite, a rejected request, a rejoin, another player
 * leaving, and Awake each disconnect the user if no online users remain. Every check first
 * confirms the user is in their own personal office, so elsewhere these events do nothing. The one
 * shared flag carries a rejection that arrives before the room is joined over to the later
 * joined-room event, which then runs the disconnect check.
 */
namespace VRMeeting.Altatro
{
    using UnityEngine;

    public class AltatroDetermineOnlineStatusDevice : MonoBehaviour
    {
        private const int waitGuestBackTimeout = 900;
        /// <summary>
        /// Set when an invite is rejected or cancelled while not yet in a room. OnPlayerJoinedRoom
        /// consumes it to run the disconnect check once the join completes. OnEnable, OnDisable and
        /// each new invite clear it, so a stale rejection cannot cut off a later session.
        /// </summary>
        private bool isInvitationCancelledOrRejected = false;

        /// <summary>
        /// Created the first time a failure handler below needs it and then reused, so it stays
        /// null until a failure is handled.
        /// </summary>
        AltatroRoomConnectionHelper roomConnectionHelper;
        /// <summary>
        /// Unity calls Awake before OnEnable, so this first disconnect check runs before any event
        /// subscription exists. A user who opens their office alone starts offline.
        /// </summary>
        private void Awake()
        {
            Debug.Log("[AltatroDetermineOnlineStatusDevice][Awake]");
            DisconnectBasedOnRoomAndNumOfUsers();
        }

        /// <summary>
        /// Each subscription here has a matching unsubscribe in OnDisable. Adding an event to one
        /// list without the other leaves a handler attached to the bus after the component is
        /// disabled.
        /// </summary>
        private void OnEnable()
        {
            Debug.Log("[AltatroDetermineOnlineStatusDevice][OnEnable]");

            isInvitationCancelledOrRejected = false;
            CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.InviteFriendFromAddressbookEvent>(OnInviteFriendFromAddressbookEvent);
            CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.InviteFriendFromAddressbookBeRejectedEvent>(OnInviteFriendFromAddressbookBeRejectedEvent);
            CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.FriendRequestToJoinAndAcceptEvent>(OnFriendRequestToJoinAndAccept);
            CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.FriendRequestToJoinAndRejectEvent>(OnFriendRequestToJoinAndReject);
            CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.Multiplayer.PlayerReJoinedRoomEvent>(OnPlayerReJoinedRoomEvent);
            CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.Multiplayer.OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);
            CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.Multiplayer.PlayerJoinedRoomEvent>(this.OnPlayerJoinedRoom);
        }

        private void OnDisable()
        {
            Debug.Log("[AltatroDetermineOnlineStatusDevice][OnDisable]");

            isInvitationCancelledOrRejected = false;
            CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.InviteFriendFromAddressbookEvent>(OnInviteFriendFromAddressbookEvent);
            CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.InviteFriendFromAddressbookBeRejectedEvent>(OnInviteFriendFromAddressbookBeRejectedEvent);
            CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.FriendRequestToJoinAndAcceptEvent>(OnFriendRequestToJoinAndAccept);
            CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.FriendRequestToJoinAndRejectEvent>(OnFriendRequestToJoinAndReject);
            CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.Multiplayer.PlayerReJoinedRoomEvent>(OnPlayerReJoinedRoomEvent);
            CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.Multiplayer.OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);
            CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.Multiplayer.PlayerJoinedRoomEvent>(this.OnPlayerJoinedRoom);
        }

        /// <summary>
        /// Connects only when the user is in their own office and not yet connected. A second
        /// invite or accept while already connected does not trigger another room join.
        /// </summary>
        private void ConnectedToServerBasedOnRoom()
        {
            if(IsInSelfPersonalOffice() == false)
            {
                Debug.Log("[AltatroDetermineOnlineStatusDevice][ConnectedToServerBasedOnRoom] Not in self personal office, no need to connect");
                return;
            }

            bool isConnected = VRMeeting.Multiplayer.VRMeetingMultiplayerManager.instance.IsConnected();
            if (isConnected == false)
            {
                JoinOrCreatMeetingRoomInOnlineRoomState();
            }
            else
            {
                Debug.Log("[AltatroDetermineOnlineStatusDevice][ConnectedToServerBasedOnRoom] It already connected, no need to connect again");
            }
        }

        /// <summary>
        /// Disconnects only when the user is in their own office, AllOnlineUsers is empty and a
        /// connection exists. Any entry in that array, even a single one, keeps the connection,
        /// despite the log text saying "Multiple".
        /// </summary>
        private void DisconnectBasedOnRoomAndNumOfUsers()
        {
            if (IsInSelfPersonalOffice() == false)
            {
                Debug.Log("[AltatroDetermineOnlineStatusDevice][DisconnectBasedOnRoomAndNumOfUsers] Not in self personal office, no need to disconnect");
                return;
            }

            Debug.Log("[AltatroDetermineOnlineStatusDevice][DisconnectBasedOnRoomAndNumOfUsers] Number of users online : " + VRMeetingDataManager.instance.UsersData.AllOnlineUsers.Length);
            if(VRMeetingDataManager.instance.UsersData.AllOnlineUsers.Length > 0)
            {
                Debug.Log("[AltatroDetermineOnlineStatusDevice][DisconnectBasedOnRoomAndNumOfUsers] Multiple users in room, no need to disconnect");
                return;
            }

            Debug.Log("[AltatroDetermineOnlineStatusDevice][DisconnectBasedOnRoomAndNumOfUsers] Only self in the personal office, try to disconnect");
            bool isConnected = VRMeeting.Multiplayer.VRMeetingMultiplayerManager.instance.IsConnected();
            if (isConnected == true)
            {
                VRMeeting.Multiplayer.VRMeetingMultiplayerManager.instance.DisconnectToServer(true);
            }
            else
            {
                Debug.Log("[AltatroDetermineOnlineStatusDevice][DisconnectBasedOnRoomAndNumOfUsers] It was not connected, no need to disconnect");
            }
        }

        private void OnInviteFriendFromAddressbookEvent(VRMeeting.Events.InviteFriendFromAddressbookEvent inEvent)
        {
            Debug.Log("[AltatroDetermineOnlineStatusDevice][OnInviteFriendFromAddressbookEvent]");
            // A fresh invite supersedes any earlier cancel or reject still pending, so the coming
            // room join must not disconnect.
            isInvitationCancelledOrRejected = false;
            ConnectedToServerBasedOnRoom();
        }

        private void OnInviteFriendFromAddressbookBeRejectedEvent(VRMeeting.Events.InviteFriendFromAddressbookBeRejectedEvent inEvent)
        {
            Debug.Log("[AltatroDetermineOnlineStatusDevice][OnInviteFriendFromAddressbookBeRejectedEvent]");
            // If the user is already in the room, the check can run now. Otherwise a disconnect
            // issued mid-join would be undone by the join completing, so the work is deferred
            // through the flag.
            if (VRMeeting.Multiplayer.VRMeetingMultiplayerManager.instance.IsInRoom() == true)
            {
                DisconnectBasedOnRoomAndNumOfUsers();
            }
            else
            {
                //Cancel invitation by UI or be rejected before he join the room, wait for player joined room event then disconnect.
                isInvitationCancelledOrRejected = true;
            }
        }

        private void OnFriendRequestToJoinAndAccept(VRMeeting.Events.FriendRequestToJoinAndAcceptEvent inEvent)
        {
            Debug.Log("[AltatroDetermineOnlineStatusDevice][OnFriendRequestToJoinAndAccept]");
            ConnectedToServerBasedOnRoom();
        }

        private void OnFriendRequestToJoinAndReject(VRMeeting.Events.FriendRequestToJoinAndRejectEvent inEvent)
        {
            Debug.Log("[AltatroDetermineOnlineStatusDevice][OnFriendRequestToJoinAndReject]");
            DisconnectBasedOnRoomAndNumOfUsers();
        }

        /// <summary>
        /// Builds the room name from the meeting room id, the selected login server location and
        /// the file room token, then joins or creates it. Example: id "R1", location text "L",
        /// token "t9" gives "R1_L", then "R1_Lt9" because the token is appended with no separator,
        /// then "R1_Lt9_v2". Without a token the result is "R1_L_v2".
        /// </summary>
        private void JoinOrCreatMeetingRoomInOnlineRoomState()
        {
            Debug.Log("[AltatroDetermineOnlineStatusDevice][JoinOrCreatMeetingRoomInOnlineRoomState]");
            string roomId = VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.RoomId;
            string token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            string tempServerRegionRoomId = roomId + "_" + CommonComponent.ManagerComponent<WebRequestManager>.Instance.GetCurrentSelectedLoginServerLocation().ToString();
            if (string.IsNullOrEmpty(token) == true)
            {
                Debug.Log("[AltatroDetermineOnlineStatusDevice][JoinOrCreatMeetingRoomInOnlineRoomState] Joining or creating meeting room: " + tempServerRegionRoomId + " no token");
            }
            else
            {
                Debug.Log("[AltatroDetermineOnlineStatusDevice][JoinOrCreatMeetingRoomInOnlineRoomState] Joining or creating meeting room: " + tempServerRegionRoomId + " with token");
                tempServerRegionRoomId += token;
            }

            tempServerRegionRoomId = tempServerRegionRoomId + "_v2";
            // Masks the token in the log. Replace hits every occurrence, so a token that also
            // appears inside the room id or location text masks those parts too.
            Debug.Log("[AltatroDetermineOnlineStatusDevice][JoinOrCreatMeetingRoomInOnlineRoomState] tempServerRegionRoomId : " + (string.IsNullOrEmpty(token) ? tempServerRegionRoomId : tempServerRegionRoomId.Replace(token, "***")));

            // A stored limit of 0 is replaced by 32. Any other value, including a negative one, is
            // passed through unchanged.
            int userNumLimit = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.maxNumberCanJoin;
            Debug.Log("[AltatroDetermineOnlineStatusDevice][JoinOrCreatMeetingRoomInOnlineRoomState] user num limit (if 0, then reset as 32): " + userNumLimit);
            if (userNumLimit == 0)
            {
                userNumLimit = 32;
            }
            // The fourth argument is 2 unless the limit is smaller, e.g. a limit of 32 gives 2 and
            // a limit of 1 gives 1.
            VRMeeting.Multiplayer.VRMeetingMultiplayerManager.instance.JoinOrCreateRoom(tempServerRegionRoomId, true, userNumLimit, Mathf.Min(2, userNumLimit), null);
        }

        private void OnPlayerJoinedRoom(VRMeeting.Events.Multiplayer.PlayerJoinedRoomEvent theEvent)
        {
            Debug.Log("[AltatroDetermineOnlineStatusDevice][OnPlayerJoinedRoom]");
            // The flag is cleared before disconnecting so one cancel or reject triggers exactly
            // one deferred check, not one per later join event.
            if(isInvitationCancelledOrRejected == true)
            {
                Debug.Log("[AltatroDetermineOnlineStatusDevice][OnPlayerJoinedRoom] Cancel invitation by UI or be rejected. Disconnect based on room and num of users.");
                isInvitationCancelledOrRejected = false;
                DisconnectBasedOnRoomAndNumOfUsers();
            }
        }

        /// <summary>
        /// A rejoin can land the user back in the office with nobody else online, so the same
        /// disconnect check runs.
        /// </summary>
        private void OnPlayerReJoinedRoomEvent(VRMeeting.Events.Multiplayer.PlayerReJoinedRoomEvent inEvent)
        {
            Debug.Log("[AltatroDetermineOnlineStatusDevice][OnPlayerReJoinedRoomEvent]");
            DisconnectBasedOnRoomAndNumOfUsers();
        }

        private void OnOtherPlayerLeftRoom(VRMeeting.Events.Multiplayer.OtherPlayerLeftRoomEvent inEvent)
        {
            Debug.Log("[AltatroDetermineOnlineStatusDevice][OnOtherPlayerLeftRoom]");
            DisconnectBasedOnRoomAndNumOfUsers();
        }

        /// <summary>
        /// Forwards the failure's own error code to the shared helper.
        /// </summary>
        private void OnPlayerJoinRoomFailed(VRMeeting.Events.Multiplayer.PlayerJoinRoomFailedEvent theEvent)
        {
            Debug.Log("[AltatroDetermineOnlineStatusDevice][OnPlayerJoinRoomFailed]");
            if (roomConnectionHelper == null)
            {
                roomConnectionHelper = new AltatroRoomConnectionHelper();
            }
            roomConnectionHelper.HandleJoinOrCreateRoomFailed(theEvent.errorCode);
        }

        private void OnPlayerCreateRoomFailed(VRMeeting.Events.Multiplayer.PlayerCreateRoomFailedEvent theEvent)
        {
            Debug.Log("[AltatroDetermineOnlineStatusDevice][OnPlayerCreateRoomFailed]");
            if (roomConnectionHelper == null)
            {
                roomConnectionHelper = new AltatroRoomConnectionHelper();
            }
            // Passes the fixed Exception code rather than anything taken from the event.
            roomConnectionHelper.HandleJoinOrCreateRoomFailed(CommonComponent.NetworkConnectionErrorCode.Exception);
        }

        private void OnDisconnectedToServer(VRMeeting.Events.Multiplayer.DisconnectedToServerEvent theEvent)
        {
            Debug.Log("[AltatroDetermineOnlineStatusDevice][OnDisconnectedToServer]");
            if (roomConnectionHelper == null)
            {
                roomConnectionHelper = new AltatroRoomConnectionHelper();
            }
            roomConnectionHelper.HandleJoinOrCreateRoomFailed(theEvent.errorCode);
        }

        /// <summary>
        /// All three conditions must hold: the current file room is flagged as a personal office,
        /// its custom scene equals the join manager's personal office scene, and the signed-in
        /// account is the room's creator. The &amp;&amp; chain stops at the first false test, so
        /// the later managers are not queried once an earlier test fails.
        /// </summary>
        private bool IsInSelfPersonalOffice()
        {
            return VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice &&
                    CommonComponent.ManagerComponent<VRMeetingJoinRoomManager>.Instance.PersonalOfficeCustomScene == VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.customScene &&
                    CommonComponent.SocialManager.instance.IsSignInAccount(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator);
        }

    }

}
