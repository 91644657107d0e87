using System;
using System.Collections.Generic;
using UnityEngine;
using CommonComponent;
using CommonComponent.Multiplayer;
using VRMeeting.Events.AppEvents;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Events.Multiplayer.HostControl;
using VRMeeting.Users;

namespace VRMeeting.Multiplayer
{
    /// <summary>
    /// The meeting's multiplayer manager: connects to the multiplayer server, joins the lobby and the
    /// meeting room, turns the room callbacks into app events and sends/receives the meeting messages.
    /// </summary>
    public partial class VRMeetingMultiplayerManager : MultiplayerManager
    {
        private static VRMeetingMultiplayerManager multiplayerMgr;
        public static VRMeetingMultiplayerManager instance
        {
            get
            {
                // Unity overloads the bool conversion of UnityEngine.Object. This test is
                // therefore true both for null and for an instance whose GameObject was destroyed,
                // and in either case the scene is searched again. While no active instance exists,
                // every call repeats the search, logs the error and returns null.
                if (!multiplayerMgr)
                {
                    // FindObjectOfType only returns active objects and scans the whole scene.
                    // Caching the result in the static field keeps that scan to the first call, or
                    // to the first call after the instance is destroyed. If several instances
                    // exist, this code does not control which one is found.
                    multiplayerMgr = FindObjectOfType(typeof(VRMeetingMultiplayerManager)) as VRMeetingMultiplayerManager;

                    if (!multiplayerMgr)
                    {
                        Debug.LogError("There need to be one active VRMeetingMultiplayerManager script on a GameObject in your scene.");
                    }
                }

                // This can be null when no instance is active, so callers that may run without one
                // must check the result.
                return multiplayerMgr;
            }
        }

        #region Settings
        /// <summary>
        /// Encrypted app ids of the China multiplayer and voice servers, decrypted with the file room data.
        /// </summary>
        [SerializeField]
        public string dippakrowtenanihc = "";
        [SerializeField]
        public string dippaeciovanihc = "";
        [SerializeField]
        public string chinaNetworkAppId = "";
        [SerializeField]
        public string chinaVoiceAppId = "";

        /// <summary>
        /// Server set in the config file (if any), used instead of the one of the server area.
        /// </summary>
        public ServerId ServerIdFromConfigFile { get; set; } = ServerId.SERVER_ID_UNKNOW;
        public string ServerAddressFromConfigFile { get; set; } = "";
        public int ServerPortFromConfigFile { get; set; } = 0;
        #endregion

        #region Room user role
        /// <summary>
        /// True to tell the other players whether the local player is the owner or a guest of the room.
        /// </summary>
        public bool EnableRoomUserRole { get; set; } = false;
        public RoomUserRole CurrentRoomUserRole { get; set; } = RoomUserRole.Guest;
        /// <summary>
        /// Number of players that can be in the room.
        /// </summary>
        public int MaxCapacity { get; set; } = 16;

        /// <summary>
        /// Accepted users are kept in insertion order without duplicates, because AddAcceptedUser
        /// checks before adding.
        /// </summary>
        private readonly List<string> acceptedUsers = new List<string>();
        private readonly HashSet<string> normalLeftUsers = new HashSet<string>();
        /// <summary>
        /// Ids of the players currently in the room, local player included, in the order they were
        /// added.
        /// </summary>
        private readonly List<string> playersInRoom = new List<string>();

        public void AddAcceptedUser(string userId)
        {
            // Null and empty ids are ignored, and so is an id already in the list. The count event
            // fires only when the list actually grows, and it carries the new count.
            if (!string.IsNullOrEmpty(userId) && !acceptedUsers.Contains(userId))
            {
                acceptedUsers.Add(userId);
                EventBus.TriggerEvent(new MultiplayerRoomAcceptedUserCountChangedEvent(acceptedUsers.Count));
            }
        }

        public void AddAcceptedUsers(List<string> userIds)
        {
            // A null list is a no-op. Each id goes through AddAcceptedUser, so there is one event
            // per id actually added. Starting from an empty list, ["a", "a", "b"] gives two
            // events, with counts 1 and 2.
            if (userIds == null) return;
            foreach (string userId in userIds)
            {
                AddAcceptedUser(userId);
            }
        }

        public void RemoveAcceptedUser(string userId)
        {
            // Remove returns false for an id that is not in the list, and in that case no event
            // fires.
            if (acceptedUsers.Remove(userId))
            {
                EventBus.TriggerEvent(new MultiplayerRoomAcceptedUserCountChangedEvent(acceptedUsers.Count));
            }
        }

        public void RemoveAllAcceptedUsers()
        {
            // Clearing an already empty list raises nothing, so listeners never see a count change
            // from 0 to 0.
            if (acceptedUsers.Count > 0)
            {
                acceptedUsers.Clear();
                EventBus.TriggerEvent(new MultiplayerRoomAcceptedUserCountChangedEvent(0));
            }
        }

        public bool IsAcceptedUser(string userId)
        {
            // Null and empty ids are never stored, so this returns false for them.
            return acceptedUsers.Contains(userId);
        }

        /// <summary>
        /// True if the user left the room by leaving it, false if the connection of the user was lost.
        /// </summary>
        public bool IsUserNormalLeftRoom(string userId)
        {
            // Ids are added in OnOtherPlayerLeftRoom, removed when the same player joins again,
            // and all dropped by ResetSessionData.
            return normalLeftUsers.Contains(userId);
        }

        /// <summary>
        /// Forget everything kept about the current room.
        /// </summary>
        public void ResetSessionData()
        {
            // The accepted list is cleared without raising the count event, unlike
            // RemoveAllAcceptedUsers, so listeners keep the last count they were given.
            // EnableRoomUserRole, MaxCapacity and the config-file server settings are left
            // untouched.
            Debug.Log("[VRMeetingMultiplayerManager][ResetSessionData]");
            acceptedUsers.Clear();
            normalLeftUsers.Clear();
            playersInRoom.Clear();
            modelStates.Clear();
            // This matches the property's initial value, so a new room starts as a guest until the
            // role is set again.
            CurrentRoomUserRole = RoomUserRole.Guest;
            LastForceLeaveRoomReason = ForceLeaveRoomReason.None;
        }
        #endregion

        /// <summary>
        /// Disconnect from the multiplayer server. isLeavingRoom is true when the user leaves the room on purpose.
        /// </summary>
        public new void DisconnectToServer(bool isLeavingRoom = false)
        {
            Debug.Log("[VRMeetingMultiplayerManager][DisconnectToServer] isLeavingRoom: " + isLeavingRoom);
            // The base method is hidden with new, not overridden. A call made through a
            // MultiplayerManager reference runs the base method directly and skips this log.
            base.DisconnectToServer(isLeavingRoom);
        }

        /// <summary>
        /// The key of the player's host state in the custom data of its player info.
        /// </summary>
        public const int PlayerInfoIsHostKey = 0;

        private string GetLocalPlayerId()
        {
            // Each call goes through GetLocalPlayerInfo and so also rebuilds the custom data
            // table. Callers in tight loops pay for that allocation every time.
            return GetLocalPlayerInfo().playerId;
        }

        #region MultiplayerManager callbacks
        public override PlayerInfo GetLocalPlayerInfo()
        {
            // When any link of this chain is null, the fields of localPlayerInfo are left with the
            // values they already had, and those are returned.
            if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.UsersData != null &&
                VRMeetingDataManager.instance.UsersData.Me != null && VRMeetingDataManager.instance.UsersData.Me.Profile != null)
            {
                // The id and name are read again on every call, so a profile change shows up the
                // next time the local info is requested.
                localPlayerInfo.playerId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
                localPlayerInfo.playerName = VRMeetingDataManager.instance.UsersData.Me.Profile.Name;
                // a new table each time, so that a change differs from the one the player's properties hold
                localPlayerInfo.customData = new Dictionary<int, object> { { PlayerInfoIsHostKey, VRMeetingDataManager.instance.UsersData.Me.IsHost } };
            }
            return localPlayerInfo;
        }

        public override void OnConnectedServer(ConnectResults result)
        {
            Debug.Log("[VRMeetingMultiplayerManager][OnConnectedServer] Result: " + result.connectResult);
            // Success and failure raise the same event type. A listener tells them apart by
            // whether it was built from a connect result or from an error code.
            EventBus.TriggerEvent(new ConnectedToServerEvent(result.connectResult));
        }

        public override void OnServerConnectionFail(NetworkConnectionErrorCode cause)
        {
            Debug.LogError("[VRMeetingMultiplayerManager][OnServerConnectionFail] Cause: " + cause);
            // The failure cause is sent through ConnectedToServerEvent, not through a separate
            // failure event.
            EventBus.TriggerEvent(new ConnectedToServerEvent(cause));
        }

        public override void OnDisconnectedServer(NetworkConnectionErrorCode errorCode)
        {
            Debug.Log("[VRMeetingMultiplayerManager][OnDisconnectedServer] Error code: " + errorCode);
            EventBus.TriggerEvent(new DisconnectedToServerEvent(errorCode));
        }

        public override void OnPlayerJoinedLobby(PlayerInfo[] playerInfoList)
        {
            Debug.Log("[VRMeetingMultiplayerManager][OnPlayerJoinedLobby]");
            // The list of lobby players is not passed on. Listeners learn only that the local
            // player joined the lobby.
            EventBus.TriggerEvent(new PlayerJoinedLobbyEvent());
        }

        public override void OnPlayerJoinRoomFailed(NetworkConnectionErrorCode errorCode, string errorMessage)
        {
            Debug.LogError("[VRMeetingMultiplayerManager][OnPlayerJoinRoomFailed] Error code: " + errorCode + ", message: " + errorMessage);
            EventBus.TriggerEvent(new PlayerJoinRoomFailedEvent(errorCode, errorMessage));
        }

        public override void OnPlayerCreateRoomFailed()
        {
            Debug.LogError("[VRMeetingMultiplayerManager][OnPlayerCreateRoomFailed]");
            EventBus.TriggerEvent(new PlayerCreateRoomFailedEvent());
        }

        public override void OnPlayerJoinedRoom(PlayerInfo[] playerInfoList, bool isDeviceResume)
        {
            // The room list and UsersData are updated before the event is raised, so listeners
            // that read them see the players of the room just joined.
            string[] usersId = UpdatePlayersInRoom(playerInfoList);
            Debug.Log("[VRMeetingMultiplayerManager][OnPlayerJoinedRoom] Players in room: " + usersId.Length + ", isDeviceResume: " + isDeviceResume);
            EventBus.TriggerEvent(new PlayerJoinedRoomEvent(usersId, isDeviceResume));
        }

        public override void OnPlayerReJoiningRoom(int retryCount, bool isDeviceResume)
        {
            Debug.Log("[VRMeetingMultiplayerManager][OnPlayerReJoiningRoom] Retry: " + retryCount + ", isDeviceResume: " + isDeviceResume);
            // Raised for each attempt, with the retry count from the server, before the result of
            // that attempt is known.
            EventBus.TriggerEvent(new PlayerStartReJoiningRoomEvent(retryCount, isDeviceResume));
        }

        public override void OnPlayerReJoinedRoom(PlayerInfo[] playerInfoList)
        {
            // Same order as a first join: the list is rebuilt before listeners hear of the rejoin,
            // so players who left during the outage are gone from it.
            string[] usersId = UpdatePlayersInRoom(playerInfoList);
            Debug.Log("[VRMeetingMultiplayerManager][OnPlayerReJoinedRoom] Players in room: " + usersId.Length);
            EventBus.TriggerEvent(new PlayerReJoinedRoomEvent(usersId));
        }

        public override void OnPlayerReJoinRoomFailed(NetworkConnectionErrorCode cause)
        {
            Debug.LogError("[VRMeetingMultiplayerManager][OnPlayerReJoinRoomFailed] Cause: " + cause);
            EventBus.TriggerEvent(new PlayerReJoinRoomFailedEvent(cause));
        }

        /// <summary>
        /// Other players joining the lobby raise nothing.
        /// </summary>
        public override void OnOtherPlayerJoinedLobby(PlayerInfo playerInfo)
        {
        }

        public override void OnOtherPlayerJoinedRoom(PlayerInfo playerInfo)
        {
            if (playerInfo == null) return;
            Debug.Log("[VRMeetingMultiplayerManager][OnOtherPlayerJoinedRoom] Player: " + playerInfo.playerId);
            // A player who comes back is no longer counted as having left normally.
            // IsUserNormalLeftRoom therefore answers only for the latest departure of that id.
            normalLeftUsers.Remove(playerInfo.playerId);
            // The player is added before the event is raised, so listeners already find the player
            // in playersInRoom and in UsersData.
            AddPlayer(playerInfo);
            EventBus.TriggerEvent(new OtherPlayerJoinedRoomEvent(playerInfo.playerId));
        }

        /// <summary>
        /// Other players leaving the lobby raise nothing.
        /// </summary>
        public override void OnOtherPlayerLeftLobby(PlayerInfo playerInfo)
        {
        }

        public override void OnOtherPlayerLeftRoom(PlayerInfo playerInfo)
        {
            if (playerInfo == null) return;
            Debug.Log("[VRMeetingMultiplayerManager][OnOtherPlayerLeftRoom] Player: " + playerInfo.playerId);
            // The room list and the left set are updated before listeners run, so during the event
            // the player is no longer in the room and counts as having left normally.
            playersInRoom.Remove(playerInfo.playerId);
            normalLeftUsers.Add(playerInfo.playerId);

            User user = null;
            // GetOnlineUser is only asked for ids that UsersData contains. A null result from it
            // is handled the same way as an unknown id.
            if (VRMeetingDataManager.instance.UsersData.ContainsKey(playerInfo.playerId))
            {
                user = VRMeetingDataManager.instance.UsersData.GetOnlineUser(playerInfo.playerId);
            }
            if (user == null)
            {
                // The event always carries a non-null user with at least the id and name from the
                // player info. A user built here is not added to UsersData.
                user = new User(new UserProfile(playerInfo.playerId, playerInfo.playerName), null);
            }
            else
            {
                // no longer one of the room's online users, as the event's listeners read them
                VRMeetingDataManager.instance.UsersData.RemoveUser(playerInfo.playerId);
            }
            // The user object stays valid for listeners even though it was just removed from
            // UsersData, because this method holds the reference.
            EventBus.TriggerEvent(new OtherPlayerLeftRoomEvent(user));
        }

        public override void OnPlayerLeftLobby()
        {
            Debug.Log("[VRMeetingMultiplayerManager][OnPlayerLeftLobby]");
            EventBus.TriggerEvent(new PlayerLeftLobbyEvent());
        }

        public override void OnPlayerLeftRoom()
        {
            Debug.Log("[VRMeetingMultiplayerManager][OnPlayerLeftRoom]");
            // Only the room list is cleared here. Accepted users, the left set and the rest of the
            // session data stay until ResetSessionData is called.
            playersInRoom.Clear();
            // GetLocalPlayerId refreshes the local info from the current profile, so the id sent
            // is the profile's id when a profile is available.
            EventBus.TriggerEvent(new PlayerLeftRoomEvent(GetLocalPlayerId()));
        }

        public override void OnReceivedNetworkMessage(MessageInfo message)
        {
            // A null message is dropped without the log below.
            if (message == null) return;
            // This returns false both for an id that nothing handles and for a payload that
            // deserializes to null, so this log covers both cases.
            if (!DispatchMessage(message))
            {
                Debug.Log("[VRMeetingMultiplayerManager][OnReceivedNetworkMessage] No handler for message id: " + message.messageId);
            }
        }

        public override void OnPlayerInfoChanged(string playerId, PlayerInfo.DataType dataType, object value)
        {
            Debug.Log("[VRMeetingMultiplayerManager][OnPlayerInfoChanged] Player: " + playerId + ", type: " + dataType);
            // another player's host state, as its client publishes it with its player info
            if (dataType == PlayerInfo.DataType.CustomData && ((Dictionary<int, object>)value).TryGetValue(PlayerInfoIsHostKey, out object isHost)
                && VRMeetingDataManager.instance.UsersData.SetOnlineUserIsHost(playerId, (bool)isHost))
            {
                EventBus.TriggerEvent(new VRMeetingMultiplayerUserIsHostChangeEvent(playerId, (bool)isHost));
            }
        }

        /// <summary>
        /// Pause is logged only. No room state is changed here.
        /// </summary>
        public override void OnPause()
        {
            Debug.Log("[VRMeetingMultiplayerManager][OnPause]");
        }

        /// <summary>
        /// Resume is logged only, whatever the success value. Rejoining is reported through the
        /// rejoin callbacks.
        /// </summary>
        public override void OnResume(bool success)
        {
            Debug.Log("[VRMeetingMultiplayerManager][OnResume] Success: " + success);
        }

        protected override void OnQuit()
        {
            Debug.Log("[VRMeetingMultiplayerManager][OnQuit]");
        }

        public override void OnRoomListUpdate()
        {
            EventBus.TriggerEvent(new RoomListUpdateEvent());
        }

        public override void OnRoomPropertiesChanged(object value)
        {
            // Room property changes are logged only, and no event is raised.
            Debug.Log("[VRMeetingMultiplayerManager][OnRoomPropertiesChanged]");
        }

        public override void OnBeForcedLeaveRoom(string senderId, string userId, ForceLeaveRoomReason reason)
        {
            // A forced-leave notice addressed to another user is ignored. A null or empty userId
            // is treated as addressed to the local player as well.
            if (!string.IsNullOrEmpty(userId) && userId != GetLocalPlayerId())
            {
                return;
            }

            Debug.Log("[VRMeetingMultiplayerManager][OnBeForcedLeaveRoom] Sender: " + senderId + ", reason: " + reason);
            // The reason is stored even when the local player is no longer in a room, so it stays
            // readable afterwards. ResetSessionData sets it back to None.
            LastForceLeaveRoomReason = reason;
            // The state change is requested only while in a room, so a notice that arrives after
            // leaving does not start the disconnection state again.
            if (IsInRoom())
            {
                EventBus.TriggerEvent(new StateToChangeEvent((int)VRMeetingStateEnum.RoomDisconnectionState));
            }
        }

        protected override void PrepareDisconnectToServer(bool disconnectedByUserLogic)
        {
            // Only logs. The base class decides what happens on the disconnect.
            Debug.Log("[VRMeetingMultiplayerManager][PrepareDisconnectToServer] disconnectedByUserLogic: " + disconnectedByUserLogic);
        }
        #endregion

        #region Players
        private string[] UpdatePlayersInRoom(PlayerInfo[] playerInfoList)
        {
            // The list is rebuilt from scratch, so after a join or rejoin it holds exactly the
            // players given. A null list gives an empty array. Entries that are null or have an
            // empty id are skipped.
            playersInRoom.Clear();
            if (playerInfoList != null)
            {
                foreach (PlayerInfo playerInfo in playerInfoList)
                {
                    if (playerInfo == null || string.IsNullOrEmpty(playerInfo.playerId)) continue;
                    AddPlayer(playerInfo);
                }
            }
            // Listeners get a copy, so changes to the returned array do not reach playersInRoom.
            return playersInRoom.ToArray();
        }

        private void AddPlayer(PlayerInfo playerInfo)
        {
            // The list keeps one entry per id, in the order the players were first added. For the
            // list [A, null, B, A], UpdatePlayersInRoom gives ["A", "B"].
            if (!playersInRoom.Contains(playerInfo.playerId))
            {
                playersInRoom.Add(playerInfo.playerId);
            }

            // The local player is kept in playersInRoom, but it is never added to UsersData
            // through this method, and its host state is never read from its own player info here.
            if (playerInfo.playerId == GetLocalPlayerId()) return;
            // A user already known to UsersData is kept as it is, including its profile. Only an
            // unknown id gets a new User, built from the id and name of the player info with null
            // as the second argument.
            if (!VRMeetingDataManager.instance.UsersData.ContainsKey(playerInfo.playerId))
            {
                VRMeetingDataManager.instance.UsersData.AddUser(new User(new UserProfile(playerInfo.playerId, playerInfo.playerName), null));
            }
            // the host state that the player's info carries as it is added, as at a change
            OnPlayerInfoChanged(playerInfo.playerId, PlayerInfo.DataType.CustomData, playerInfo.customData);
        }
        #endregion

        #region Messages
        /// <summary>
        /// Send a meeting message to the other players of the room, or only to targetPlayerId if it is given.
        /// </summary>
        private void SendVRMeetingMessage<T>(VRMeetingMultiplayerMessageId messageId, T message, string targetPlayerId = "") where T : VRMeetingMultiplayerBaseMessage
        {
            // A message is dropped with a warning, not queued, when the local player is not in a
            // room. The caller has already built the message by then. That includes its
            // GetSendMessageSerialNum call, because arguments are evaluated before this method
            // runs, so that call happens even for a dropped message.
            if (!IsInRoom())
            {
                Debug.LogWarning("[VRMeetingMultiplayerManager][SendVRMeetingMessage] Not in room, drop " + messageId);
                return;
            }

            // The serializer is chosen by the static type T inferred at the call site. A message
            // must therefore be sent with the same concrete type that DispatchMessage later uses
            // to deserialize its id.
            byte[] data = SerializationHelper<T>.SerializeToBytes(message);
            MessageInfo messageInfo;
            // A null or empty target means every other player of the room, and the empty string is
            // passed as the target id. Any non-empty id sends to that one player only. The model
            // and co-host senders below rely on this: an empty inTargetId turns them into a
            // message to all others.
            if (string.IsNullOrEmpty(targetPlayerId))
            {
                messageInfo = new MessageInfo(NetworkTargets.OTHERS, (int)messageId, data, "", -1);
            }
            else
            {
                messageInfo = new MessageInfo(NetworkTargets.SPECIFIC_PLAYER, (int)messageId, data, targetPlayerId, -1);
            }
            // This binds to a SendMessage that takes a MessageInfo, not to Unity's
            // Component.SendMessage, whose overloads all take a method-name string.
            SendMessage(messageInfo);
        }

        public void SendAckMessage(string originalSenderId, int originalSerialNum)
        {
            // The ack carries its own new serial number plus the id and serial number of the
            // message it answers. The receiver can therefore match it to the original send, for
            // example the value returned by SendAliveMessage.
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageAck, new VRMeetingMultiplayerAckMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), originalSenderId, originalSerialNum));
        }

        // Returns the serial number of the sent message (the others answer with an ack of it).
        public int SendAliveMessage()
        {
            // The serial number is taken before the send and returned even when
            // SendVRMeetingMessage drops the message for not being in a room. In that case no ack
            // for this number will arrive.
            int serialNum = GetSendMessageSerialNum();
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageAlive, new VRMeetingMultiplayerAliveMessage(GetLocalPlayerId(), serialNum));
            return serialNum;
        }

        public void SendCastPDSScreenWithScreenIndexMessage(int screenIndex, bool inIsOccupiedByRoomCreator)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageCastPDSScreenWithScreenIndex, new VRMeetingMultiplayerCastPDSScreenWithScreenIndexMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), screenIndex, inIsOccupiedByRoomCreator));
        }

        public void SendClearAllMessage()
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageClearAll, new VRMeetingMultiplayerClearAllMessage(GetLocalPlayerId(), GetSendMessageSerialNum()));
            // The local clear runs after the send. It runs even when the send was dropped for not
            // being in a room, so the local scene is cleared either way.
            LocalClearAllMessage();
        }

        public void SendClearBigScreenContentMessage()
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageClearBigScreenContent, new VRMeetingMultiplayerClearBigScreenContentMessage(GetLocalPlayerId(), GetSendMessageSerialNum()));
        }

        public void SendClockCardRequestMessage()
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageClockCardRequest, new VRMeetingMultiplayerClockCardRequestMessage(GetLocalPlayerId(), GetSendMessageSerialNum()));
        }

        public void SendCloseScreenMessage()
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageCloseScreen, new VRMeetingMultiplayerCloseScreenMessage(GetLocalPlayerId(), GetSendMessageSerialNum()));
        }

        public void SendHostControlClearRoomDataMessage()
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageHostControlClearRoomData, new VRMeetingMultiplayerHostControlClearRoomDataMessage(GetLocalPlayerId(), GetSendMessageSerialNum()));
        }

        public void SendHostControlGroupTeleportToSpaceMessage(string roomToken)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageHostControlGroupTeleportToSpace, new VRMeetingMultiplayerHostControlGroupTeleportToSpaceMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), roomToken));
        }

        public void SendHostControlLock3dDrawRoomMessage(string inSlaveUserId, bool inLock)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageHostControlLock3dDraw, new VRMeetingMultiplayerHostControlLock3dDrawRoomMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inSlaveUserId, inLock));
        }

        public void SendHostControlLockAllMessage(string inSlaveUserId, bool inLock)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageHostControlLockAll, new VRMeetingMultiplayerHostControlLockAllMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inSlaveUserId, inLock));
        }

        public void SendHostControlLockEmojiRoomMessage(string inSlaveUserId, bool inLock)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageHostControlLockEmoji, new VRMeetingMultiplayerHostControlLockEmojiRoomMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inSlaveUserId, inLock));
        }

        public void SendHostControlLockLaserRoomMessage(string inSlaveUserId, bool inLock)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageHostControlLockLaser, new VRMeetingMultiplayerHostControlLockLaserRoomMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inSlaveUserId, inLock));
        }

        public void SendHostControlLockSnapshotRoomMessage(string inSlaveUserId, bool inLock)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageHostControlLockSnapshot, new VRMeetingMultiplayerHostControlLockSnapshotRoomMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inSlaveUserId, inLock));
        }

        public void SendHostControlLockTeamNoteRoomMessage(string inSlaveUserId, bool inLock)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageHostControlLockTeamNote, new VRMeetingMultiplayerHostControlLockTeamNoteRoomMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inSlaveUserId, inLock));
        }

        public void SendSetMovieVolumeMessage(float movie01Volume)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageSetMovieVolume, new VRMeetingMultiplayerSetMovieVolumeMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), movie01Volume));
        }

        public void SendSharePdfWithScreenIndexMessage(int inScreenIndex, string inFilename, string inUnderFolder, int inPageIndex, float inMoveX, float inMoveY, float inScale, string inBlobUrl)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageSharePdfWithScreenIndex, new VRMeetingMultiplayerSharePdfWithScreenIndexMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inScreenIndex, inFilename, inUnderFolder, inPageIndex, inMoveX, inMoveY, inScale, inBlobUrl));
        }

        public void SendStartRecordingMeetingMinutesMessage()
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageStartRecordingMeetingMinutes, new VRMeetingMultiplayerStartRecordingMeetingMinutesMessage(GetLocalPlayerId(), GetSendMessageSerialNum()));
        }

        public void SendStopRecordingMeetingMinutesMessage()
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageStopRecordingMeetingMinutes, new VRMeetingMultiplayerStopRecordingMeetingMinutesMessage(GetLocalPlayerId(), GetSendMessageSerialNum()));
        }

        public void SendUnCastPDSScreenWithScreenIndexMessage(int screenIndex)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageUnCastPDSScreenWithScreenIndex, new VRMeetingMultiplayerUnCastPDSScreenWithScreenIndexMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), screenIndex));
        }

        public void SendUnShareWebViewMessage(string webviewId)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageUnShareWebView, new VRMeetingMultiplayerUnShareWebViewMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), webviewId));
        }

        public void SendWebViewCursorTypeMessage(string syncId, int type)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageWebViewCursorType, new VRMeetingMultiplayerWebViewCursorTypeMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), syncId, type));
        }

        public void Send3DModelAskTransformMessage(long inModelId, string inTargetId, string inRequesterId)
        {
            // The model message goes only to inTargetId, or to all other players when that is
            // empty. The requester travels in the message body, apart from the sender id.
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessage3DModelAskTransform, new VRMeetingMultiplayer3DModelAskTransformMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inModelId, inRequesterId), inTargetId);
        }

        public void Send3DModelCancelRequestControlMessage(long inModelId, string inTargetId, string inRequesterId)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessage3DModelCancelRequestControl, new VRMeetingMultiplayer3DModelCancelRequestControlMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inModelId, inRequesterId), inTargetId);
        }

        public void Send3DModelLockMessage(long inModelId, string inTargetId, string inRequesterId)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessage3DModelLock, new VRMeetingMultiplayer3DModelLockMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inModelId, inRequesterId), inTargetId);
        }

        public void Send3DModelUnLockMessage(long inModelId, string inTargetId, string inRequesterId)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessage3DModelUnLock, new VRMeetingMultiplayer3DModelUnLockMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inModelId, inRequesterId), inTargetId);
        }

        public void Send3DModelRejectRequestControlMessage(long inModelId, string inTargetId, string inRequesterId, string inReason)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessage3DModelRejectRequestControl, new VRMeetingMultiplayer3DModelRejectRequestControlMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inModelId, inRequesterId, inReason), inTargetId);
        }

        public void Send3DModelSetAutoRotateMessage(long inModelId, string inTargetId, string inRequesterId, bool inIsAutoRotating)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessage3DModelSetAutoRotate, new VRMeetingMultiplayer3DModelSetAutoRotateMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inModelId, inRequesterId, inIsAutoRotating), inTargetId);
        }

        public void SendUnderRequestingControl3DModelMessage(long inModelId, string inTargetId)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageUnderRequestingControl3DModel, new VRMeetingMultiplayerUnderRequestingControl3DModelMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inModelId), inTargetId);
        }

        public void SendHostControlAssignCoHostMessage(string inTargetId, string inHostCode)
        {
            // The host code travels in the message body and, given a non-empty target, reaches
            // only that player.
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageHostControlAssignCoHost, new VRMeetingMultiplayerHostControlAssignCoHostMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inHostCode), inTargetId);
        }

        public void SendHostControlUnAssignCoHostMessage(string inTargetId)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageHostControlUnAssignCoHost, new VRMeetingMultiplayerHostControlUnAssignCoHostMessage(GetLocalPlayerId(), GetSendMessageSerialNum()), inTargetId);
        }
        public void SendDeleteContentWindowMessage(string inGuid, long inTimeStamp)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageDelContentWindow, new VRMeetingMultiplayerDelContentWindowMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inGuid, inTimeStamp));
        }

        public void SendPublishNewContentWindowMessage(string inGuid)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessagePublishNewContentWindow, new VRMeetingMultiplayerPublishNewContentWindowMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inGuid));
        }

        public void SendPDSAskToRefreshPublishedContentWindowDataMessage()
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessagePDSAskToRefreshPublishedContentWindow, new VRMeetingMultiplayerPDSAskToRefreshPublishedContentWindowDataMessage(GetLocalPlayerId(), GetSendMessageSerialNum()));
        }

        public void SendStartEditingAnnotationMessage(string inAnnoGuid, long inTimeStamp)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageStartEditingAnnotation, new VRMeetingMultiplayerStartEditingAnnotationMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inAnnoGuid, inTimeStamp));
        }

        public void SendEndEditingAnnotationMessage(string inAnnoGuid, long inTimeStamp)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageEndEditingAnnotation, new VRMeetingMultiplayerEndEditingAnnotationMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inAnnoGuid, inTimeStamp));
        }

        public void SendStartUploadingAnnotationAsTxtFileMessage(string inAnnoGuid, long inTimeStamp)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageStartUploadingAnnotationAsTxtFile, new VRMeetingMultiplayerStartUploadingAnnotationAsTxtFileMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inAnnoGuid, inTimeStamp));
        }

        public void SendEndUploadingAnnotationAsTxtFileMessage(string inAnnoGuid, long inTimeStamp)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageEndUploadingAnnotationAsTxtFile, new VRMeetingMultiplayerEndUploadingAnnotationAsTxtFileMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inAnnoGuid, inTimeStamp));
        }

        public void SendRequestReloadAnnotationMessage()
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageRequestReloadAnnotation, new VRMeetingMultiplayerRequestReloadAnnotationMessage(GetLocalPlayerId(), GetSendMessageSerialNum()));
        }

        public void SendStartDragContentWindowMessage(string inGuid, long inTimeStamp, CommonComponent.Hand inHandId)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageStartDragContentWindow, new VRMeetingMultiplayerStartDragContentWindowMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inGuid, inTimeStamp, inHandId));
        }

        public void SendDraggingContentWindowMessage(string inGuid, float inPosX, float inPosY, float inPosZ, float inRotX, float inRotY, float inRotZ)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageContentWindowTransform, new VRMeetingMultiplayerContentWindowTransformMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inGuid, inPosX, inPosY, inPosZ, inRotX, inRotY, inRotZ));
        }

        public void SendEndDragContentWindowMessage(string inGuid, long inTimeStamp, CommonComponent.Hand inHand, float inPosX, float inPosY, float inPosZ, float inRotX, float inRotY, float inRotZ)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageEndDragContentWindow, new VRMeetingMultiplayerEndDragContentWindowMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inGuid, inTimeStamp, inHand, inPosX, inPosY, inPosZ, inRotX, inRotY, inRotZ));
        }

        public void SendDraggingAndScalingContentWindowMessage(string inGuid, float inPosX, float inPosY, float inPosZ, float inRotX, float inRotY, float inRotZ, float inScaleX, float inScaleY, float inScaleZ)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageContentWindowTransformScale, new VRMeetingMultiplayerContentWindowTransformScaleMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inGuid, inPosX, inPosY, inPosZ, inRotX, inRotY, inRotZ, inScaleX, inScaleY, inScaleZ));
        }

        public void SendEndDragContentWindowScaleMessage(string inGuid, long inTimeStamp, CommonComponent.Hand inHand, float inPosX, float inPosY, float inPosZ, float inRotX, float inRotY, float inRotZ, float inScaleX, float inScaleY, float inScaleZ)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageEndDragContentWindowScale, new VRMeetingMultiplayerEndDragContentWindowScaleMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inGuid, inTimeStamp, inHand, inPosX, inPosY, inPosZ, inRotX, inRotY, inRotZ, inScaleX, inScaleY, inScaleZ));
        }

        public void SendScaleContentWindowMessage(string inGuid, float inScaleX, float inScaleY, float inScaleZ)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageScaleContentWindow, new VRMeetingMultiplayerScaleContentWindowMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inGuid, inScaleX, inScaleY, inScaleZ));
        }

        public void SendPdfContentWindowChangePageMessage(string inGuid, int inPage)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessagePdfContentWindowChangePage, new VRMeetingMultiplayerPdfContentWindowChangePageMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inGuid, inPage));
        }

        public void SendPptContentWindowChangePageMessage(string inGuid, int inPage)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessagePptContentWindowChangePage, new VRMeetingMultiplayerPptContentWindowChangePageMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inGuid, inPage));
        }

        public void SendPDSContentWindowUpdateImageMoveZoomMessage(string inGuid, float inX, float inY, float inScaleX, float inScaleY)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessagePDSContentWindowUpdateImageMoveZoom, new VRMeetingMultiplayerPDSContentWindowUpdateImageMoveZoomMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inGuid, inX, inY, inScaleX, inScaleY));
        }

        public void SendSetFlatContentWindowMessage(string inGuid, bool inFlat)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageFlatContentWindow, new VRMeetingMultiplayerSetFlatContentWindowMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inGuid, inFlat));
        }

        public void SendSetDecoLockContentWindowMessage(string inGuid, bool inDecoLock)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageDecoLockContentWindow, new VRMeetingMultiplayerSetDecoLockContentWindowMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inGuid, inDecoLock));
        }

        public void SendSetLockTransformContentWindowMessage(string inGuid, bool inLockTransform)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageLockTransformContentWindow, new VRMeetingMultiplayerSetLockTransformContentWindowMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inGuid, inLockTransform));
        }

        public void SendStartDragAnnotationMessage(string inAnnoGuid, long inTimeStamp, CommonComponent.Hand inHandId)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageStartDragAnnotation, new VRMeetingMultiplayerStartDragAnnotationMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inAnnoGuid, inTimeStamp, inHandId));
        }

        public void SendDraggingAnnotationMessage(string inAnnoGuid, float inPosX, float inPosY, float inPosZ, float inRotX, float inRotY, float inRotZ)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageAnnotationTransform, new VRMeetingMultiplayerAnnotationTransformMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inAnnoGuid, inPosX, inPosY, inPosZ, inRotX, inRotY, inRotZ));
        }

        public void SendEndDragAnnotationMessage(string inAnnoGuid, long inTimeStamp, CommonComponent.Hand inHand)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageEndDragAnnotation, new VRMeetingMultiplayerEndDragAnnotationMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inAnnoGuid, inTimeStamp, inHand));
        }

        public void SendStartScaleAnnotationMessage(string inAnnoGuid, long inTimeStamp, CommonComponent.Hand inHandId)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageStartScaleAnnotation, new VRMeetingMultiplayerStartScaleAnnotationMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inAnnoGuid, inTimeStamp, inHandId));
        }

        public void SendScalingAnnotationMessage(string inAnnoGuid, float inUpperLeftCornerX, float inUpperLeftCornerY, float inBottomRightCornerX, float inBottomRightCornerY)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageAnnotationScale, new VRMeetingMultiplayerAnnotationScaleMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inAnnoGuid, inUpperLeftCornerX, inUpperLeftCornerY, inBottomRightCornerX, inBottomRightCornerY));
        }

        public void SendEndScaleAnnotationMessage(string inAnnoGuid, CommonComponent.Hand inHandId)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageEndScaleAnnotation, new VRMeetingMultiplayerEndScaleAnnotationMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inAnnoGuid, inHandId));
        }

        public void SendUpdateMeetingRoomPermanentStatusMessage(bool inPermanent)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageUpdateMeetingRoomPermanentStatus, new VRMeetingMultiplayerUpdateMeetingRoomPermanentStatusMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inPermanent));
        }

        public void SendEnableScreenCaptureMessage(bool inIsEnable)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageEnableScreenCapture, new VRMeetingMultiplayerEnableScreenCaptureMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inIsEnable));
        }

        public void SendSpawnEmojiMessage(bool inIsSpawning, VRMeeting.Emoji.EmojiType inEmojiType, int inSpawnLocationIndex)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageSpawnEmoji, new VRMeetingMultiplayerSpawnEmojiMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inIsSpawning, inEmojiType, inSpawnLocationIndex));
        }

        public void SendSpawnEmojiOneShotMessage(VRMeeting.Emoji.EmojiType inEmojiType, int inSpawnLocationIndex)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageSpawnEmojiOneShot, new VRMeetingMultiplayerSpawnEmojiOneShotMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inEmojiType, inSpawnLocationIndex));
        }

        public void SendAnnotationMessage(NetworkTargets targets)
        {
            VRMeetingMultiplayerAnnotationMessage message = new VRMeetingMultiplayerAnnotationMessage(GetLocalPlayerId(), GetSendMessageSerialNum());
            // For ALL, local listeners receive the event before the message is sent, so the local
            // player reacts even when the send is later dropped.
            if (targets == NetworkTargets.ALL)
            {
                // The local player gets its own annotation event too.
                EventBus.TriggerEvent(new VRMeetingMultiplayerAnnotationEvent(message.senderPlayerId));
            }
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageAnnotation, message);
        }

        public void SendAskToRefresh3DModelDataMessage()
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageAskToRefresh3DModelData, new VRMeetingMultiplayer3DModelAskToRefreshDataMessage(GetLocalPlayerId(), GetSendMessageSerialNum()));
        }
        private bool DispatchMessage(MessageInfo message)
        {
            // The int id is cast to the enum without a check. An id that is not a named member of
            // the enum is still accepted by the cast, and it ends up in the default branch.
            switch ((VRMeetingMultiplayerMessageId)message.messageId)
            {
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageAck:
                    {
                        VRMeetingMultiplayerAckMessage m = SerializationHelper<VRMeetingMultiplayerAckMessage>.DeserializeFromBytes(message.data);
                        // This case and every case below returns true only when the payload
                        // deserializes to a non-null message. A known id whose payload comes back
                        // null counts as unhandled: it is logged by OnReceivedNetworkMessage and
                        // is not passed to the feature dispatchers in the default branch.
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerAckEvent(m.senderPlayerId, m.originalSenderId, m.originalSerialNum));
                        return m != null;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageAlive:
                    {
                        VRMeetingMultiplayerAliveMessage m = SerializationHelper<VRMeetingMultiplayerAliveMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerAliveEvent(m.senderPlayerId, m.serialNum));
                        return m != null;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageCastPDSScreenWithScreenIndex:
                    {
                        VRMeetingMultiplayerCastPDSScreenWithScreenIndexMessage m = SerializationHelper<VRMeetingMultiplayerCastPDSScreenWithScreenIndexMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerCastPDSScreenWithScreenIndexEvent(m.senderPlayerId, m.screenIndex, m.isOccupiedByRoomCreator));
                        return m != null;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageWebViewCursorType:
                    {
                        VRMeetingMultiplayerWebViewCursorTypeMessage m = SerializationHelper<VRMeetingMultiplayerWebViewCursorTypeMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerWebViewCursorTypeEvent(m.senderPlayerId, m.syncId, m.type));
                        return m != null;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageChangeEnvironment:
                    {
                        VRMeetingMultiplayerChangeEnvironmentMessage m = SerializationHelper<VRMeetingMultiplayerChangeEnvironmentMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerChangeEnvironmentEvent(m.senderPlayerId, m.sceneName));
                        return m != null;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageAvatarPoseStateChange:
                    {
                        VRMeetingMultiplayerAvatarPoseStateChangeMessage m = SerializationHelper<VRMeetingMultiplayerAvatarPoseStateChangeMessage>.DeserializeFromBytes(message.data);
                        // The stored value is cast to the enum without a range check, so a value
                        // outside its named members reaches listeners unchanged.
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerAvatarPoseStateChangeEvent(m.senderPlayerId, (VRAvatar.AvatarPoseState)m.avatarPoseState));
                        return m != null;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageHostControlMute:
                    {
                        VRMeetingMultiplayerHostControlMuteUserMessage m = SerializationHelper<VRMeetingMultiplayerHostControlMuteUserMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerHostControlBeRequestMuteEvent(m.senderPlayerId, m.SlaveUserId, m.Mute));
                        return m != null;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageHostControlLockTeleport:
                    {
                        VRMeetingMultiplayerHostControlLockTeleportUserMessage m = SerializationHelper<VRMeetingMultiplayerHostControlLockTeleportUserMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerHostControlBeRequestLockTeleportEvent(m.senderPlayerId, m.SlaveUserId, m.Lock));
                        return m != null;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageHostControlLockShare:
                    {
                        VRMeetingMultiplayerHostControlLockShareUserMessage m = SerializationHelper<VRMeetingMultiplayerHostControlLockShareUserMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerHostControlBeRequestLockShareEvent(m.senderPlayerId, m.SlaveUserId, m.Lock));
                        return m != null;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageHostControlLockToSeat:
                    {
                        VRMeetingMultiplayerHostControlLockToSeatUserMessage m = SerializationHelper<VRMeetingMultiplayerHostControlLockToSeatUserMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerHostControlBeRequestLockToSeatEvent(m.senderPlayerId, m.SlaveUserId, m.Lock));
                        return m != null;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageHostControlLockToSpecificSeat:
                    {
                        VRMeetingMultiplayerHostControlLockToSpecificSeatUserMessage m = SerializationHelper<VRMeetingMultiplayerHostControlLockToSpecificSeatUserMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerHostControlBeRequestLockToSpecificSeatEvent(m.senderPlayerId, m.SlaveUserId, m.TableIndex, m.SeatIndex));
                        return m != null;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageHostControlLockLaser:
                    {
                        VRMeetingMultiplayerHostControlLockLaserRoomMessage m = SerializationHelper<VRMeetingMultiplayerHostControlLockLaserRoomMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerHostControlBeRequestLockLaserEvent(m.senderPlayerId, m.SlaveUserId, m.Lock));
                        return m != null;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageHostControlLockTeamNote:
                    {
                        VRMeetingMultiplayerHostControlLockTeamNoteRoomMessage m = SerializationHelper<VRMeetingMultiplayerHostControlLockTeamNoteRoomMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerHostControlBeRequestLockTeamNoteEvent(m.senderPlayerId, m.SlaveUserId, m.Lock));
                        return m != null;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageHostControlLock3dDraw:
                    {
                        VRMeetingMultiplayerHostControlLock3dDrawRoomMessage m = SerializationHelper<VRMeetingMultiplayerHostControlLock3dDrawRoomMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerHostControlBeRequestLock3dDrawEvent(m.senderPlayerId, m.SlaveUserId, m.Lock));
                        return m != null;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageHostControlLockSnapshot:
                    {
                        VRMeetingMultiplayerHostControlLockSnapshotRoomMessage m = SerializationHelper<VRMeetingMultiplayerHostControlLockSnapshotRoomMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerHostControlBeRequestLockSnapshotEvent(m.senderPlayerId, m.SlaveUserId, m.Lock));
                        return m != null;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageHostControlLockEmoji:
                    {
                        VRMeetingMultiplayerHostControlLockEmojiRoomMessage m = SerializationHelper<VRMeetingMultiplayerHostControlLockEmojiRoomMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerHostControlBeRequestLockEmojiEvent(m.senderPlayerId, m.SlaveUserId, m.Lock));
                        return m != null;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageHostControlLockAll:
                    {
                        VRMeetingMultiplayerHostControlLockAllMessage m = SerializationHelper<VRMeetingMultiplayerHostControlLockAllMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerHostControlBeRequestLockAllEvent(m.senderPlayerId, m.SlaveUserId, m.Lock));
                        return m != null;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageHostControlAssignCoHost:
                    {
                        VRMeetingMultiplayerHostControlAssignCoHostMessage m = SerializationHelper<VRMeetingMultiplayerHostControlAssignCoHostMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerHostControlBeAssignedCoHostEvent(m.senderPlayerId, m.HostCode));
                        return m != null;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageHostControlUnAssignCoHost:
                    {
                        VRMeetingMultiplayerHostControlUnAssignCoHostMessage m = SerializationHelper<VRMeetingMultiplayerHostControlUnAssignCoHostMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerHostControlBeUnAssignedCoHostEvent(m.senderPlayerId));
                        return m != null;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageHostControlClearRoomData:
                    {
                        VRMeetingMultiplayerHostControlClearRoomDataMessage m = SerializationHelper<VRMeetingMultiplayerHostControlClearRoomDataMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerHostControlClearRoomDataEvent(m.senderPlayerId));
                        return m != null;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageHostControlGroupTeleportToSpace:
                    {
                        VRMeetingMultiplayerHostControlGroupTeleportToSpaceMessage m = SerializationHelper<VRMeetingMultiplayerHostControlGroupTeleportToSpaceMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerHostControlBeRequestGroupTeleportToSpaceEvent(m.senderPlayerId, m.RoomToken));
                        return m != null;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageHostControlGroupTeleport:
                    {
                        VRMeetingMultiplayerHostControlGroupTeleportUserMessage m = SerializationHelper<VRMeetingMultiplayerHostControlGroupTeleportUserMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerHostControlBeRequestGroupTeleportEvent(m.senderPlayerId, m.SlaveUserId, m.PosX, m.PosY, m.PosZ, m.RotX, m.RotY, m.RotZ, m.RegionName));
                        return m != null;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessage3DModelAskTransform:
                    {
                        VRMeetingMultiplayer3DModelAskTransformMessage m = SerializationHelper<VRMeetingMultiplayer3DModelAskTransformMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayer3DModelAskTransformEvent(m.senderPlayerId, m.modelId, m.requesterId));
                        return m != null;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessage3DModelSetAutoRotate:
                    {
                        VRMeetingMultiplayer3DModelSetAutoRotateMessage m = SerializationHelper<VRMeetingMultiplayer3DModelSetAutoRotateMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayer3DModelSetAutoRotateEvent(m.senderPlayerId, m.modelId, m.requesterId, m.isAutoRotating));
                        return m != null;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessage3DModelLock:
                    {
                        VRMeetingMultiplayer3DModelLockMessage m = SerializationHelper<VRMeetingMultiplayer3DModelLockMessage>.DeserializeFromBytes(message.data);
                        // Lock and unlock arrive as two message ids but become one event type,
                        // with true here and false for unlock.
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayer3DModelSetLockEvent(m.senderPlayerId, m.modelId, m.requesterId, true));
                        return m != null;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessage3DModelUnLock:
                    {
                        VRMeetingMultiplayer3DModelUnLockMessage m = SerializationHelper<VRMeetingMultiplayer3DModelUnLockMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayer3DModelSetLockEvent(m.senderPlayerId, m.modelId, m.requesterId, false));
                        return m != null;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessage3DModelCancelRequestControl:
                    {
                        VRMeetingMultiplayer3DModelCancelRequestControlMessage m = SerializationHelper<VRMeetingMultiplayer3DModelCancelRequestControlMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerCancelRequestControl3DModelEvent(m.senderPlayerId, m.modelId, m.requesterId));
                        return m != null;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessage3DModelAcceptRequestControl:
                    {
                        VRMeetingMultiplayer3dModelAcceptRequestControlMessage m = SerializationHelper<VRMeetingMultiplayer3dModelAcceptRequestControlMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerAcceptRequestControl3dModelEvent(m.senderPlayerId, m.modelId, m.requesterId));
                        return m != null;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessage3DModelSetInitScale:
                    {
                        VRMeetingMultiplayer3DModelSetInitScaleMessage m = SerializationHelper<VRMeetingMultiplayer3DModelSetInitScaleMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayer3DModelSetInitScaleEvent(m.senderPlayerId, m.modelId, m.scale));
                        return m != null;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageAskToRefresh3DModelData:
                    {
                        VRMeetingMultiplayer3DModelAskToRefreshDataMessage m = SerializationHelper<VRMeetingMultiplayer3DModelAskToRefreshDataMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerAskToRefresh3DModelDataEvent(m.senderPlayerId));
                        return m != null;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageDelContentWindow:
                    {
                        VRMeetingMultiplayerDelContentWindowMessage m = SerializationHelper<VRMeetingMultiplayerDelContentWindowMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerDelContentWindowEvent(m.senderPlayerId, m.guid, m.timeStamp));
                        return m != null;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessagePublishNewContentWindow:
                    {
                        VRMeetingMultiplayerPublishNewContentWindowMessage m = SerializationHelper<VRMeetingMultiplayerPublishNewContentWindowMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerPublishNewContentWindowEvent(m.senderPlayerId, m.guid));
                        return m != null;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessagePDSAskToRefreshPublishedContentWindow:
                    {
                        VRMeetingMultiplayerPDSAskToRefreshPublishedContentWindowDataMessage m = SerializationHelper<VRMeetingMultiplayerPDSAskToRefreshPublishedContentWindowDataMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerPDSAskToRefreshPublishedContentWindowDataEvent(m.senderPlayerId));
                        return m != null;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageStartEditingAnnotation:
                    {
                        VRMeetingMultiplayerStartEditingAnnotationMessage m = SerializationHelper<VRMeetingMultiplayerStartEditingAnnotationMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerStartEditingAnnotationEvent(m.senderPlayerId, m.annoGuid, m.timeStamp));
                        return m != null;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageEndEditingAnnotation:
                    {
                        VRMeetingMultiplayerEndEditingAnnotationMessage m = SerializationHelper<VRMeetingMultiplayerEndEditingAnnotationMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerEndEditingAnnotationEvent(m.senderPlayerId, m.annoGuid, m.timeStamp));
                        return m != null;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageStartUploadingAnnotationAsTxtFile:
                    {
                        VRMeetingMultiplayerStartUploadingAnnotationAsTxtFileMessage m = SerializationHelper<VRMeetingMultiplayerStartUploadingAnnotationAsTxtFileMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerStartUploadAnnotationAsTxtFileEvent(m.senderPlayerId, m.annoGuid, m.timeStamp));
                        return m != null;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageEndUploadingAnnotationAsTxtFile:
                    {
                        VRMeetingMultiplayerEndUploadingAnnotationAsTxtFileMessage m = SerializationHelper<VRMeetingMultiplayerEndUploadingAnnotationAsTxtFileMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerEndUploadAnnotationAsTxtFileEvent(m.senderPlayerId, m.annoGuid, m.timeStamp));
                        return m != null;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageRequestReloadAnnotation:
                    {
                        VRMeetingMultiplayerRequestReloadAnnotationMessage m = SerializationHelper<VRMeetingMultiplayerRequestReloadAnnotationMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerRequestReloadAnnotationEvent(m.senderPlayerId));
                        return m != null;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageStartDragContentWindow:
                    {
                        VRMeetingMultiplayerStartDragContentWindowMessage m = SerializationHelper<VRMeetingMultiplayerStartDragContentWindowMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerStartDragContentWindowEvent(m.senderPlayerId, m.guid, m.timeStamp, m.handId));
                        return m != null;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageContentWindowTransform:
                    {
                        VRMeetingMultiplayerContentWindowTransformMessage m = SerializationHelper<VRMeetingMultiplayerContentWindowTransformMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerUpdateContentWindowTransformEvent(m.senderPlayerId, m.guid, m.posX, m.posY, m.posZ, m.rotX, m.rotY, m.rotZ));
                        return m != null;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageEndDragContentWindow:
                    {
                        VRMeetingMultiplayerEndDragContentWindowMessage m = SerializationHelper<VRMeetingMultiplayerEndDragContentWindowMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerEndDragContentWindowEvent(m.senderPlayerId, m.guid, m.hand, m.posX, m.posY, m.posZ, m.rotX, m.rotY, m.rotZ));
                        return m != null;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageContentWindowTransformScale:
                    {
                        VRMeetingMultiplayerContentWindowTransformScaleMessage m = SerializationHelper<VRMeetingMultiplayerContentWindowTransformScaleMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerUpdateContentWindowTransformScaleEvent(m.senderPlayerId, m.guid, m.posX, m.posY, m.posZ, m.rotX, m.rotY, m.rotZ, m.scaleX, m.scaleY, m.scaleZ));
                        return m != null;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageEndDragContentWindowScale:
                    {
                        VRMeetingMultiplayerEndDragContentWindowScaleMessage m = SerializationHelper<VRMeetingMultiplayerEndDragContentWindowScaleMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerEndDragContentWindowScaleEvent(m.senderPlayerId, m.guid, m.hand, m.posX, m.posY, m.posZ, m.rotX, m.rotY, m.rotZ, m.scaleX, m.scaleY, m.scaleZ));
                        return m != null;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageScaleContentWindow:
                    {
                        VRMeetingMultiplayerScaleContentWindowMessage m = SerializationHelper<VRMeetingMultiplayerScaleContentWindowMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerScaleContentWindowEvent(m.senderPlayerId, m.guid, m.scaleX, m.scaleY, m.scaleZ));
                        return m != null;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessagePdfContentWindowChangePage:
                    {
                        VRMeetingMultiplayerPdfContentWindowChangePageMessage m = SerializationHelper<VRMeetingMultiplayerPdfContentWindowChangePageMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerPdfContentWindowChangePageEvent(m.senderPlayerId, m.guid, m.page));
                        return m != null;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessagePptContentWindowChangePage:
                    {
                        VRMeetingMultiplayerPptContentWindowChangePageMessage m = SerializationHelper<VRMeetingMultiplayerPptContentWindowChangePageMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerPptContentWindowChangePageEvent(m.senderPlayerId, m.guid, m.page));
                        return m != null;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessagePDSContentWindowUpdateImageMoveZoom:
                    {
                        VRMeetingMultiplayerPDSContentWindowUpdateImageMoveZoomMessage m = SerializationHelper<VRMeetingMultiplayerPDSContentWindowUpdateImageMoveZoomMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerPDSContentWindowUpdateImageMoveZoomEvent(m.senderPlayerId, m.guid, m.x, m.y, m.scaleX, m.scaleY));
                        return m != null;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageFlatContentWindow:
                    {
                        VRMeetingMultiplayerSetFlatContentWindowMessage m = SerializationHelper<VRMeetingMultiplayerSetFlatContentWindowMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerSetFlatContentWindowEvent(m.senderPlayerId, m.guid, m.flat));
                        return m != null;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageDecoLockContentWindow:
                    {
                        VRMeetingMultiplayerSetDecoLockContentWindowMessage m = SerializationHelper<VRMeetingMultiplayerSetDecoLockContentWindowMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerSetDecoLockContentWindowEvent(m.senderPlayerId, m.guid, m.decoLock));
                        return m != null;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageLockTransformContentWindow:
                    {
                        VRMeetingMultiplayerSetLockTransformContentWindowMessage m = SerializationHelper<VRMeetingMultiplayerSetLockTransformContentWindowMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerSetLockTransformContentWindowEvent(m.senderPlayerId, m.guid, m.lockTransform));
                        return m != null;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageStartDragAnnotation:
                    {
                        VRMeetingMultiplayerStartDragAnnotationMessage m = SerializationHelper<VRMeetingMultiplayerStartDragAnnotationMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerStartDragAnnotationEvent(m.senderPlayerId, m.annoGuid, m.timeStamp, m.handId));
                        return m != null;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageAnnotationTransform:
                    {
                        VRMeetingMultiplayerAnnotationTransformMessage m = SerializationHelper<VRMeetingMultiplayerAnnotationTransformMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerUpdateAnnotationTransformEvent(m.senderPlayerId, m.annoGuid, m.posX, m.posY, m.posZ, m.rotX, m.rotY, m.rotZ));
                        return m != null;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageEndDragAnnotation:
                    {
                        VRMeetingMultiplayerEndDragAnnotationMessage m = SerializationHelper<VRMeetingMultiplayerEndDragAnnotationMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerEndDragAnnotationEvent(m.senderPlayerId, m.annoGuid, m.hand));
                        return m != null;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageStartScaleAnnotation:
                    {
                        VRMeetingMultiplayerStartScaleAnnotationMessage m = SerializationHelper<VRMeetingMultiplayerStartScaleAnnotationMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerStartScaleAnnotationEvent(m.senderPlayerId, m.annoGuid, m.timeStamp, m.handId));
                        return m != null;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageAnnotationScale:
                    {
                        VRMeetingMultiplayerAnnotationScaleMessage m = SerializationHelper<VRMeetingMultiplayerAnnotationScaleMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerUpdateAnnotationScaleEvent(m.senderPlayerId, m.annoGuid, m.upperLeftCornerX, m.upperLeftCornerY, m.bottomRightCornerX, m.bottomRightCornerY));
                        return m != null;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageEndScaleAnnotation:
                    {
                        VRMeetingMultiplayerEndScaleAnnotationMessage m = SerializationHelper<VRMeetingMultiplayerEndScaleAnnotationMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerEndScaleAnnotationEvent(m.senderPlayerId, m.annoGuid, m.handId));
                        return m != null;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageUpdateMeetingRoomPermanentStatus:
                    {
                        VRMeetingMultiplayerUpdateMeetingRoomPermanentStatusMessage m = SerializationHelper<VRMeetingMultiplayerUpdateMeetingRoomPermanentStatusMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerUpdateMeetingRoomPermanentStatusEvent(m.senderPlayerId, m.permanent));
                        return m != null;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageEnableScreenCapture:
                    {
                        VRMeetingMultiplayerEnableScreenCaptureMessage m = SerializationHelper<VRMeetingMultiplayerEnableScreenCaptureMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerEnableScreenCaptureEvent(m.senderPlayerId, m.isEnable));
                        return m != null;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageSpawnEmoji:
                    {
                        VRMeetingMultiplayerSpawnEmojiMessage m = SerializationHelper<VRMeetingMultiplayerSpawnEmojiMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerSpawnEmojiEvent(m.senderPlayerId, m.isSpawning, m.emojiType, m.spawnLocationIndex));
                        return m != null;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageSpawnEmojiOneShot:
                    {
                        VRMeetingMultiplayerSpawnEmojiOneShotMessage m = SerializationHelper<VRMeetingMultiplayerSpawnEmojiOneShotMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerSpawnEmojiOneShotEvent(m.senderPlayerId, m.emojiType, m.spawnLocationIndex));
                        return m != null;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageAnnotation:
                    {
                        VRMeetingMultiplayerAnnotationMessage m = SerializationHelper<VRMeetingMultiplayerAnnotationMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerAnnotationEvent(m.senderPlayerId));
                        return m != null;
                    }
                default:
                    {
                        // the in-meeting feature messages are handled in the partial files of each feature
                        bool handled = false;
                        // A message id that no case above matches is offered to the feature
                        // dispatchers in this fixed order. The first one that sets handled to true
                        // takes the message, and the dispatchers after it are not called. A
                        // dispatcher that leaves handled false passes the message on to the next.
                        // Two dispatchers that both know an id would therefore see only the first
                        // one run, so each id must belong to one dispatcher. A partial method with
                        // no implementation is removed by the compiler together with its call, so
                        // it leaves handled false.
                        DispatchInMeetingMessage(message, ref handled);
                        if (!handled) DispatchSafeZoneAndLaserPenMessage(message, ref handled);
                        if (!handled) DispatchDisplayGroupMessage(message, ref handled);
                        if (!handled) DispatchGroupTeleportSummonMessage(message, ref handled);
                        if (!handled) DispatchSceneInteractMessage(message, ref handled);
                        if (!handled) DispatchAvatarMessage(message, ref handled);
                        if (!handled) DispatchPrivateTalkMessage(message, ref handled);
                        if (!handled) DispatchWhiteboardMessage(message, ref handled);
                        if (!handled) DispatchDraw3DMessage(message, ref handled);
                        if (!handled) DispatchRequestControlMessage(message, ref handled);
                        if (!handled) DispatchRoomFeatureMessage(message, ref handled);
                        if (!handled) DispatchModel3DMessage(message, ref handled);
                        if (!handled) DispatchDORVIMEXDemoMessage(message, ref handled);
                        // False here means no dispatcher took the id, and the caller logs it.
                        return handled;
                    }
            }
        }

        /// <summary>
        /// These are partial methods: private, void and optional. The class compiles whether or not
        /// each one has an implementation, and a missing one behaves as "not handled". The ref
        /// parameter is how an implementation reports that it took the message. Changing the
        /// signature here requires the same change in every implementation.
        /// </summary>
        partial void DispatchInMeetingMessage(MessageInfo message, ref bool handled);
        partial void DispatchSafeZoneAndLaserPenMessage(MessageInfo message, ref bool handled);
        partial void DispatchDisplayGroupMessage(MessageInfo message, ref bool handled);
        partial void DispatchGroupTeleportSummonMessage(MessageInfo message, ref bool handled);
        partial void DispatchSceneInteractMessage(MessageInfo message, ref bool handled);
        partial void DispatchAvatarMessage(MessageInfo message, ref bool handled);
        partial void DispatchPrivateTalkMessage(MessageInfo message, ref bool handled);
        partial void DispatchWhiteboardMessage(MessageInfo message, ref bool handled);
        partial void DispatchDraw3DMessage(MessageInfo message, ref bool handled);
        partial void DispatchRequestControlMessage(MessageInfo message, ref bool handled);
        partial void DispatchRoomFeatureMessage(MessageInfo message, ref bool handled);
        partial void DispatchModel3DMessage(MessageInfo message, ref bool handled);
        partial void DispatchDORVIMEXDemoMessage(MessageInfo message, ref bool handled);
        #endregion
    }
}
