using System;
using CommonComponent.LogManager;
using UnityEngine;
using Random = UnityEngine.Random;

namespace CommonComponent.Multiplayer.Test
{
    public class TestMultiplayerManager : MultiplayerManager
    {
        /// <summary>
        /// Cache for the instance property; it stays null until the first lookup finds a
        /// TestMultiplayerManager in the scene.
        /// </summary>
        static TestMultiplayerManager testMultiplayerManager;

        public static TestMultiplayerManager instance
        {
            get
            {
                // Unity's Object bool conversion is false for both null and destroyed objects, so
                // a destroyed cached instance triggers a new scene search instead of being
                // returned.
                if (!testMultiplayerManager)
                {
                    testMultiplayerManager =
                        FindObjectOfType(typeof(TestMultiplayerManager)) as TestMultiplayerManager;

                    // When the scene has no active instance, this logs a warning and the getter
                    // returns null, so callers must handle a null result.
                    if (!testMultiplayerManager)
                        Debug.LogWarning(
                            "[TestMultiplayerManager] There need to be one active TestMultiplayerManager script on a GameObject in your scene.");
                }

                return testMultiplayerManager;
            }
        }

        // Debugging.
        public static string myId = Guid.NewGuid().ToString();
        
        
        // callback to Teleport
        public Action<string[]> onPlayerJoinedRoomAction;
        /// <summary>
        /// Each callback below is invoked directly, without a null check, so a listener must be
        /// assigned before the matching event arrives.
        /// </summary>
        public Action onPlayerLeftRoomAction;
        public Action onPlayerDisconnectedAction;
        
        // callback to Movie
        public Action<string> onOtherPlayerJoinedRoomAction;
        public Action<string> onOtherPlayerLeftRoomAction;
        
        /// <summary>
        /// Builds a new PlayerInfo on every call, passing the static myId as both of the first two
        /// arguments; the id stays the same for the whole run because it is generated once in a
        /// static initializer.
        /// </summary>
        public override PlayerInfo GetLocalPlayerInfo()
        {
            return new PlayerInfo(myId, myId, "", 0, 0, 0, true, 0, "", true, null, -1, -1, -1, true, false, 0, false, false);
        }

        /// <summary>
        /// Only logs the outcome; a failed result does not call any of the callbacks.
        /// </summary>
        public override void OnConnectedServer(ConnectResults result)
        {
            if (result.connectResult == NetworkConnectionErrorCode.Success)
            {
                Debug.Log("[TestMultiplayerManager][OnConnectedToServer] Connected.");
             
            }
            else
            {
                Debug.Log("[TestMultiplayerManager][OnConnectedToServer] Failed to connect.");
            }
        }

        public override void OnServerConnectionFail(NetworkConnectionErrorCode cause)
        {
            Debug.Log("[TestMultiplayerManager][OnServerConnectionFail] Cause: " + cause);
        }

        public override void OnDisconnectedServer(NetworkConnectionErrorCode errorCode)
        {
            Debug.Log("[TestMultiplayerManager][OnDisconnectedServer] Disconnected.");
            // Forwards every disconnect to the listener, whatever the error code.
            onPlayerDisconnectedAction();
        }

        public override void OnPlayerJoinedLobby(PlayerInfo[] playerInfoList)
        {
            Debug.Log("[TestMultiplayerManager][OnPlayerJoinedLobby]");
            // A null or empty list is only logged, so listeners receive nothing when no one else
            // is in the lobby.
            if (playerInfoList != null && playerInfoList.Length != 0)
            {
                Debug.Log("[TestMultiplayerManager][OnPlayerJoinedLobby] " + playerInfoList.Length +
                          " users already in lobby.");
            }
        }

        public override void OnPlayerJoinedRoom(PlayerInfo[] playerInfoList, bool isDeviceResume)
        {
            Debug.Log("[TestMultiplayerManager][OnPlayerJoinedRoom]");
            // When the list is null or empty, onPlayerJoinedRoomAction is not called, so a join
            // into an empty room does not reach the listener.
            if (playerInfoList != null && playerInfoList.Length != 0)
            {
                Debug.Log("[TestMultiplayerManager][OnPlayerJoinedRoom] " + playerInfoList.Length +
                          " users already in meeting room.");
                // Copies only the ids, in list order; for example, three PlayerInfo entries
                // produce a three-element string array passed to onPlayerJoinedRoomAction.
                string[] playerIdArray = new string[playerInfoList.Length];
                for (int i = 0; i < playerInfoList.Length; i++)
                {
                    playerIdArray[i] = playerInfoList[i].playerId;
                }
                onPlayerJoinedRoomAction(playerIdArray);
            }
        }

        public override void OnPlayerJoinRoomFailed(NetworkConnectionErrorCode errorCode, string errorMessage)
        {
            Debug.Log("[TestMultiplayerManager][OnPlayerJoinRoomFailed]");
        }

        public override void OnPlayerCreateRoomFailed()
        {
            Debug.Log("[TestMultiplayerManager][OnPlayerCreateRoomFailed]");
        }

        public override void OnOtherPlayerJoinedLobby(PlayerInfo playerInfo)
        {
            if (playerInfo != null)
            {
                // The cast turns the numeric vrHeadSetDevice field into the VRHeadSetDevice enum,
                // so the log shows the member name, or the raw number if no member matches.
                Debug.Log("[TestMultiplayerManager][OnOtherPlayerJoinedLobby] User id: " + playerInfo.playerId +
                          ", user name: " + playerInfo.playerName +
                          ", VR Headset device: " + (VRHeadSetDevice)playerInfo.vrHeadSetDevice);
            }
            else
            {
                Debug.Log("[TestMultiplayerManager][OnOtherPlayerJoinedLobby] Unknown user.");
            }
        }

        public override void OnOtherPlayerJoinedRoom(PlayerInfo playerInfo)
        {
            if (playerInfo != null)
            {
                Debug.Log("[TestMultiplayerManager][OnOtherPlayerJoinedRoom] User id: " + playerInfo.playerId +
                    ", user name: " + playerInfo.playerName +
                    ", VR Headset device: " + (VRHeadSetDevice)playerInfo.vrHeadSetDevice);
                // Only the id is forwarded; a null playerInfo is logged as unknown and the
                // listener is not called.
                onOtherPlayerJoinedRoomAction(playerInfo.playerId);
            }
            else
            {
                Debug.Log("[TestMultiplayerManager][OnOtherPlayerJoinedRoom] Unknown user.");
            }
        }

        /// <summary>
        /// Rejoin attempts, successes and failures are ignored in this test manager, so none of the
        /// callbacks fire for them.
        /// </summary>
        public override void OnPlayerReJoiningRoom(int retryCount, bool isDeviceResume)
        {
        }

        public override void OnPlayerReJoinedRoom(PlayerInfo[] playerInfoList)
        {
        }

        public override void OnPlayerReJoinRoomFailed(NetworkConnectionErrorCode cause)
        {
        }

        public override void OnOtherPlayerLeftLobby(PlayerInfo playerInfo)
        {
            if (playerInfo != null)
            {
                Debug.Log("[TestMultiplayerManager][OnOtherPlayerLeftLobby] User id: " + playerInfo.playerId +
                          ", user name: " + playerInfo.playerName);
            }
            else
            {
                Debug.Log("[TestMultiplayerManager][OnOtherPlayerLeftLobby] Unknown user.");
            }
        }

        public override void OnOtherPlayerLeftRoom(PlayerInfo playerInfo)
        {
            if (playerInfo != null)
            {
                Debug.Log("[TestMultiplayerManager][OnOtherPlayerLeftRoom] User id: " + playerInfo.playerId +
                          ", user name: " + playerInfo.playerName);
                // The listener receives only the departing player's id, and only when playerInfo
                // is not null.
                onOtherPlayerLeftRoomAction(playerInfo.playerId);
            }
            else
            {
                Debug.Log("[TestMultiplayerManager][OnOtherPlayerLeftRoom] Unknown user.");
            }
        }

        public override void OnPlayerLeftLobby()
        {
            Debug.Log("[TestMultiplayerManager][OnPlayerLeftLobby]");
        }

        public override void OnPlayerLeftRoom()
        {
            Debug.Log("[TestMultiplayerManager][OnPlayerLeftRoom]");
            // Called with no arguments on every local room leave, after the log line.
            onPlayerLeftRoomAction();
        }

        public override void OnReceivedNetworkMessage(MessageInfo message)
        {
        }

        /// <summary>
        /// Every DataType case, including default, breaks without doing anything, so player info
        /// changes have no effect here.
        /// </summary>
        public override void OnPlayerInfoChanged(string playerId, PlayerInfo.DataType dataType, object value)
        {
            switch (dataType)
            {
                case PlayerInfo.DataType.PlayerId:
                    break;
                case PlayerInfo.DataType.PlayerName:
                    break;
                case PlayerInfo.DataType.PlayerOrgId:
                    break;
                case PlayerInfo.DataType.Ranking:
                    break;
                case PlayerInfo.DataType.Wins:
                    break;
                case PlayerInfo.DataType.Loses:
                    break;
                case PlayerInfo.DataType.IsLocal:
                    break;
                case PlayerInfo.DataType.IsMute:
                    break;
                case PlayerInfo.DataType.Picture:
                    break;
                case PlayerInfo.DataType.OrderingOnLeaderboard:
                    break;
                case PlayerInfo.DataType.AvatarId:
                    break;
                case PlayerInfo.DataType.PlayerNetworkId:
                    break;
                case PlayerInfo.DataType.VRPlatform:
                    break;
                case PlayerInfo.DataType.IsAccepted:
                    break;
                case PlayerInfo.DataType.IsRoomOwner:
                    break;
                case PlayerInfo.DataType.CustomData:
                    break;
                default:
                    break;
            }
        }

        public override void OnRoomPropertiesChanged(object value)
        {
        }

        public override void OnPause()
        {
        }

        public override void OnResume(bool success)
        {
        }

        protected override void OnQuit()
        {
        }

        public override void OnRoomListUpdate()
        {
        }

        /// <summary>
        /// A forced leave is ignored here: it neither logs nor calls onPlayerLeftRoomAction.
        /// </summary>
        public override void OnBeForcedLeaveRoom(string senderId, string userId, ForceLeaveRoomReason reason)
        {
            // for test its not used by logic
        }

        /// <summary>
        /// Does nothing, whether or not the disconnect was started by user logic.
        /// </summary>
        protected override void PrepareDisconnectToServer(bool disconnectedByUserLogic)
        {
        }
    }
}
