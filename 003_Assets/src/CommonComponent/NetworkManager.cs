/*
 * Exposes one scene-wide facade over interchangeable networking back ends. On Start it
 * instantiates the configured Photon or UNET prefab for the Internet and LAN slots, stores their
 * INetworkManager components in a map keyed by NetworkType, and selects the Internet entry as
 * current. Every public operation then forwards to whichever implementation is current, so
 * SetNetworkType decides where lobby, room, messaging and listener calls land. When no
 * implementation is current, each forwarder does nothing or returns a fixed fallback such as
 * false, 0, -1, null or an empty array. Start has to have run before callers can expect a working
 * back end.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using UIComponent;
using CommonComponent.FeatureTransaction;

namespace CommonComponent
{
    /// <summary>
    /// Configured in the Inspector: the two NetworkSolution fields pick the back end for each
    /// network type, and the two prefab fields supply the objects that Start instantiates as
    /// children of this transform.
    /// </summary>
    public class NetworkManager : MonoBehaviour
    {
        /// <summary>
        /// Filled only in Start from chinaPhotonServerAddress, so ChinaServerAddress reads null
        /// until Start has run.
        /// </summary>
        string chinaServerAddress;
        /// <summary>
        /// Cache behind the instance property; it is replaced by a scene search whenever it is null
        /// or its object has been destroyed.
        /// </summary>
        private static NetworkManager objMgr = null;

        public const string chinaPhotonServerAddress = "photon-prod.server.example";
        /// <summary>
        /// Reported by Version and written to the log when Start runs.
        /// </summary>
        private const string versionStr = "0.22";

        /// <summary>
        /// Holds the implementation for Internet and Lan. Both keys can hold the same object when
        /// both use the same solution, and a key is absent when its solution is NONE.
        /// </summary>
        Dictionary<NetworkType, INetworkManager> networkManagerImpl = new Dictionary<NetworkType, INetworkManager>();
        /// <summary>
        /// Starts as None and changes only through SetNetworkType.
        /// </summary>
        NetworkType currentNetworkType = NetworkType.None;
        [SerializeField]
        GameObject photonNetworkManagerPrefab = null;
        [SerializeField]
        GameObject unityNetworkManagerPrefab = null;
        /// <summary>
        /// Target of every forwarding method; stays null while the selected type has no entry in
        /// networkManagerImpl.
        /// </summary>
        INetworkManager currentNetworkManager = null;
        /// <summary>
        /// Read once in Start to pick the Internet implementation. Changing it later does not
        /// rebuild the map, but it does change what GetNetworkSolution reports.
        /// </summary>
        public NetworkSolution solutionForInternet = NetworkSolution.NONE;
        public NetworkSolution solutionForLan = NetworkSolution.NONE;

        public string Version
        {
            get
            {
                return versionStr;
            }
        }

        public static NetworkManager instance
        {
            get
            {
                // Unity's overloaded boolean test treats a destroyed object as missing, so a stale
                // reference triggers a new FindObjectOfType search. If no instance is in the
                // scene, the property returns null without a warning.
                if (!objMgr)
                {
                    objMgr = FindObjectOfType(typeof(NetworkManager)) as NetworkManager;
                }

                return objMgr;
            }
        }

        public string ChinaServerAddress
        {
            get
            {
                return chinaServerAddress;
			}
        }

        /// <summary>
        /// Unity calls Start once before this component's first frame, so the map and the current
        /// implementation exist only after that; calls made earlier hit the null guards.
        /// </summary>
        void Start()
        {
            Debug.Log("NetworkManager version: " + Version);
            chinaServerAddress = chinaPhotonServerAddress;

			// Declared outside the switches so the LAN step can reuse an instance already created
			// for the Internet step. With PHOTON for both, one Photon object is instantiated and
			// registered under both keys; PHOTON for Internet and UNET for LAN creates two
			// children.
			INetworkManager photonImpl = null;
			INetworkManager unetImpl = null;
			switch(solutionForInternet)
			{
				case NetworkSolution.PHOTON:
					Debug.Log("[NetworkManager] Instantiate PhotonNetworkManager component!!!");
					// Parented to this transform, so the back-end object is destroyed along with
					// the manager. The implementation is read from the instantiated object's
					// INetworkManager component.
					photonImpl = Instantiate(photonNetworkManagerPrefab, transform).GetComponent<INetworkManager>();
					networkManagerImpl.Add(NetworkType.Internet, photonImpl);
					break;
				case NetworkSolution.UNET:
					Debug.Log("[NetworkManager] Instantiate UnityNetworkManager component!!!");
					unetImpl = Instantiate(unityNetworkManagerPrefab, transform).GetComponent<INetworkManager>();
					networkManagerImpl.Add(NetworkType.Internet, unetImpl);
					break;
				// With NONE the Internet key is left out, which makes the SetNetworkType call at
				// the end log an error and leave no current implementation.
				default:
					Debug.LogWarning("[NetworkManager] No solution chose for internet!!!");
					break;
			}

			// Each key is added at most once per Start, so Dictionary.Add never meets a duplicate
			// key here.
			switch (solutionForLan)
			{
				case NetworkSolution.PHOTON:
					if (photonImpl == null)
					{
						Debug.Log("[NetworkManager] Instantiate PhotonNetworkManager component!!!");
						photonImpl = Instantiate(photonNetworkManagerPrefab, transform).GetComponent<INetworkManager>();
					}
					networkManagerImpl.Add(NetworkType.Lan, photonImpl);
					break;
				case NetworkSolution.UNET:
					if (unetImpl == null)
					{
						Debug.Log("[NetworkManager] Instantiate UnityNetworkManager component!!!");
						unetImpl = Instantiate(unityNetworkManagerPrefab, transform).GetComponent<INetworkManager>();
					}
					networkManagerImpl.Add(NetworkType.Lan, unetImpl);
					break;
				default:
					Debug.LogWarning("[NetworkManager] No solution chose for LAN!!!");
					break;
			}

			// Internet is the default selection; switching to LAN is left to callers of
			// SetNetworkType.
			SetNetworkType(NetworkType.Internet);
		}

        /// <summary>
        /// Re-resolves the implementation when the type changes or when none is current, so calling
        /// again with the same type retries a lookup that failed before. It only swaps the
        /// reference and calls nothing on the previous implementation, whose connection and
        /// listeners stay as they were. Example: after StartListenOnJoinedGameEvent on Internet and
        /// a switch to Lan, StopListenOnJoinedGameEvent reaches the Lan implementation, not the one
        /// holding the callback.
        /// </summary>
        public void SetNetworkType(NetworkType newType)
        {
            if (currentNetworkType != newType || currentNetworkManager == null)
            {
                currentNetworkType = newType;
                // Cleared first so an unknown type leaves no stale implementation selected, even
                // though currentNetworkType already reports the new type.
                currentNetworkManager = null;
                if (networkManagerImpl.ContainsKey(currentNetworkType))
                {
                    currentNetworkManager = networkManagerImpl[currentNetworkType];
                }
                else
                {
                    Debug.LogError("[NetworkManager][SetNetworkType] No network manager instance for network type: " + currentNetworkType);
                }
            }
        }

        public NetworkType GetNetworkType()
        {
            return currentNetworkType;
        }

        /// <summary>
        /// Reports the configured choice, not whether an implementation was created. Any type other
        /// than Internet or Lan, including None, yields NONE.
        /// </summary>
        public NetworkSolution GetNetworkSolution(NetworkType type)
        {
            switch (type)
            {
                case NetworkType.Internet:
                    return solutionForInternet;
                case NetworkType.Lan:
                    return solutionForLan;
            }
            return NetworkSolution.NONE;
        }

        /// <summary>
        /// This and the operations that follow all forward to the current implementation. With none
        /// selected, boolean queries return false and void calls are skipped.
        /// </summary>
        public bool JoinLobby(string lobbyName)
        {
            if (currentNetworkManager == null)
            {
                return false;
            }
            return currentNetworkManager.JoinLobby(lobbyName);
        }

        public bool LeaveLobby(string lobbyName)
        {
			if (currentNetworkManager == null)
			{
				return false;
			}
			return currentNetworkManager.LeaveLobby(lobbyName);
		}

        public bool CreateGame(GameOptions options)
        {
			if (currentNetworkManager == null)
			{
				return false;
			}
			return currentNetworkManager.CreateGame(options);
        }

        public bool JoinGame(string gameName)
        {
			if (currentNetworkManager == null)
			{
				return false;
			}
			return currentNetworkManager.JoinGame(gameName);
		}

		public bool JoinOrCreateRoom(GameOptions gameOptions, SearchOptions searchOption)
		{
			if (currentNetworkManager == null)
			{
				return false;
			}
			return currentNetworkManager.JoinOrCreateRoom(gameOptions, searchOption);
		}

		public void ShutdownRoom()
		{
			if (currentNetworkManager != null)
			{
				currentNetworkManager.ShutdownRoom();
			}
		}

		public void LeaveGame()
        {
			if (currentNetworkManager != null)
			{
				currentNetworkManager.LeaveGame();
			}
		}

        public bool StartAutoMatchmaking(GameOptions gameOptions, SearchOptions searchOptions)
        {
			if (currentNetworkManager == null)
			{
				return false;
			}
			return currentNetworkManager.StartAutoMatchmaking(gameOptions, searchOptions);
		}

        public bool CancelAutoMatchmaking()
        {
			if (currentNetworkManager == null)
			{
				return false;
			}
			return currentNetworkManager.CancelAutoMatchmaking();
		}

        /// <summary>
        /// The out parameter must be assigned before the early return, so callers get null together
        /// with false when no implementation is current; otherwise the implementation sets it.
        /// </summary>
        public bool InstantiateNetworkObject(string prefabName, out GameObject networkObject, bool isAvatar = false, string parentPath = "")
        {
            networkObject = null;
			if (currentNetworkManager == null)
			{
				return false;
			}
			return currentNetworkManager.InstantiateNetworkObject(prefabName, out networkObject, isAvatar, parentPath);
		}

        /// <summary>
        /// Both SendMessage overloads take a MessageInfo, so they sit beside the string-based
        /// SendMessage that Component provides rather than replacing it. The encrypt flag is passed
        /// through unchanged.
        /// </summary>
        public void SendMessage(MessageInfo messageInfo, bool encrypt)
        {
			if (currentNetworkManager != null)
			{
				currentNetworkManager.SendMessage(messageInfo, encrypt);
			}
		}

		public void SendMessage(MessageInfo messageInfo, SendOptions sendOptions, bool encrypt)
		{
			if (currentNetworkManager != null)
			{
				currentNetworkManager.SendMessage(messageInfo, sendOptions, encrypt);
			}
		}

		public void SendMessageUnreliable(MessageInfo messageInfo, bool encrypt)
		{
			if (currentNetworkManager != null)
			{
				currentNetworkManager.SendMessageUnreliable(messageInfo, encrypt);
			}
		}

		/// <summary>
		/// Listener registration goes to whichever implementation is current at call time, so
		/// registrations made before SetNetworkType switches implementations are not carried over.
		/// </summary>
		public void StartListenOnReceivedMessageEvent(Action<MessageInfo> callback)
        {
			if (currentNetworkManager != null)
			{
				currentNetworkManager.StartListenOnReceivedMessageEvent(callback);
			}
		}

        public void StopListenOnReceivedMessageEvent(Action<MessageInfo> callback)
        {
			if (currentNetworkManager != null)
			{
				currentNetworkManager.StopListenOnReceivedMessageEvent(callback);
			}
		}


        public void StartListenOnJoinedGameEvent(Action<PlayerInfo[]> callback)
        {
			if (currentNetworkManager != null)
			{
				currentNetworkManager.StartListenOnJoinedGameEvent(callback);
			}
		}

        public void StopListenOnJoinedGameEvent(Action<PlayerInfo[]> callback)
        {
			if (currentNetworkManager != null)
			{
				currentNetworkManager.StopListenOnJoinedGameEvent(callback);
			}
		}

        public void StartListenOnLeftGameEvent(Action callback)
        {
			if (currentNetworkManager != null)
			{
				currentNetworkManager.StartListenOnLeftGameEvent(callback);
			}
		}

        public void StopListenOnLeftGameEvent(Action callback)
        {
			if (currentNetworkManager != null)
			{
				currentNetworkManager.StopListenOnLeftGameEvent(callback);
			}
		}

        public void StartListenOnReceivedGameListUpdateEvent(Action callback)
        {
			if (currentNetworkManager != null)
			{
				currentNetworkManager.StartListenOnReceivedGameListUpdateEvent(callback);
			}
		}

        public void StopListenOnReceivedGameListUpdateEvent(Action callback)
        {
			if (currentNetworkManager != null)
			{
				currentNetworkManager.StopListenOnReceivedGameListUpdateEvent(callback);
			}
		}

		public void StartListenOnPlayerConnectedEvent(Action<PlayerInfo> callback)
        {
			if (currentNetworkManager != null)
			{
				currentNetworkManager.StartListenOnPlayerConnectedEvent(callback);
			}
		}

        public void StopListenOnPlayerConnectedEvent(Action<PlayerInfo> callback)
        {
			if (currentNetworkManager != null)
			{
				currentNetworkManager.StopListenOnPlayerConnectedEvent(callback);
			}
		}

        public void StartListenOnPlayerDisconnectedEvent(Action<PlayerInfo> callback)
        {
			if (currentNetworkManager != null)
			{
				currentNetworkManager.StartListenOnPlayerDisconnectedEvent(callback);
			}
		}

        public void StopListenOnPlayerDisconnectedEvent(Action<PlayerInfo> callback)
        {
			if (currentNetworkManager != null)
			{
				currentNetworkManager.StopListenOnPlayerDisconnectedEvent(callback);
			}
		}

        public void StartListenOnPlayerInfoChangedEvent(Action<int, PlayerInfo.DataType, object> callback)
        {
			if (currentNetworkManager != null)
			{
				currentNetworkManager.StartListenOnPlayerInfoChangedEvent(callback);
			}
		}

        public void StopListenOnPlayerInfoChangedEvent(Action<int, PlayerInfo.DataType, object> callback)
        {
			if (currentNetworkManager != null)
			{
				currentNetworkManager.StopListenOnPlayerInfoChangedEvent(callback);
			}
		}

        /// <summary>
        /// This pair and the one below share names and differ only in callback type: one takes
        /// NetworkConnectionErrorCode, the other ConnectResults.
        /// </summary>
        public void StartListenOnConnectedToNetworkEvent(Action<NetworkConnectionErrorCode> callback)
        {
			if (currentNetworkManager != null)
			{
				currentNetworkManager.StartListenOnConnectedToNetworkEvent(callback);
			}
		}

        public void StopListenOnConnectedToNetworkEvent(Action<NetworkConnectionErrorCode> callback)
        {
			if (currentNetworkManager != null)
			{
				currentNetworkManager.StopListenOnConnectedToNetworkEvent(callback);
			}
		}

		public void StartListenOnConnectedToNetworkEvent(Action<ConnectResults> callback)
		{
			if (currentNetworkManager != null)
			{
				currentNetworkManager.StartListenOnConnectedToNetworkEvent(callback);
			}
		}

		public void StopListenOnConnectedToNetworkEvent(Action<ConnectResults> callback)
		{
			if (currentNetworkManager != null)
			{
				currentNetworkManager.StopListenOnConnectedToNetworkEvent(callback);
			}
		}

		public void StartListenOnDisconnectedFromNetworkEvent(Action<NetworkConnectionErrorCode> callback)
        {
			if (currentNetworkManager != null)
			{
				currentNetworkManager.StartListenOnDisconnectedFromNetworkEvent(callback);
			}
		}

        public void StopListenOnDisconnectedFromNetworkEvent(Action<NetworkConnectionErrorCode> callback)
        {
			if (currentNetworkManager != null)
			{
				currentNetworkManager.StopListenOnDisconnectedFromNetworkEvent(callback);
			}
		}

        public void StartListenOnConnectionFailEvent(Action<NetworkConnectionErrorCode> callback)
        {
			if (currentNetworkManager != null)
			{
				currentNetworkManager.StartListenOnConnectionFailEvent(callback);
			}
		}

        public void StopListenOnConnectionFailEvent(Action<NetworkConnectionErrorCode> callback)
        {
			if (currentNetworkManager != null)
			{
				currentNetworkManager.StopListenOnConnectionFailEvent(callback);
			}
		}

        public void StartListenOnJoinRoomFailEvent(Action<NetworkConnectionErrorCode, string> callback)
        {
			if (currentNetworkManager != null)
			{
				currentNetworkManager.StartListenOnJoinRoomFailEvent(callback);
			}
		}

        public void StopListenOnJoinRoomFailEvent(Action<NetworkConnectionErrorCode, string> callback)
        {
			if (currentNetworkManager != null)
			{
				currentNetworkManager.StopListenOnJoinRoomFailEvent(callback);
			}
		}

        public void StartListenOnCreateRoomFailEvent(Action callback)
        {
			if (currentNetworkManager != null)
			{
				currentNetworkManager.StartListenOnCreateRoomFailEvent(callback);
			}
		}

        public void StopListenOnCreateRoomFailEvent(Action callback)
        {
			if (currentNetworkManager != null)
			{
				currentNetworkManager.StopListenOnCreateRoomFailEvent(callback);
			}
		}

        public void StartListenOnJoinedLobbyEvent(Action callback)
        {
			if (currentNetworkManager != null)
			{
				currentNetworkManager.StartListenOnJoinedLobbyEvent(callback);
			}
		}

        public void StopListenOnJoinedLobbyEvent(Action callback)
        {
			if (currentNetworkManager != null)
			{
				currentNetworkManager.StopListenOnJoinedLobbyEvent(callback);
			}
		}

        public void StartListenOnLeftLobbyEvent(Action callback)
        {
			if (currentNetworkManager != null)
			{
				currentNetworkManager.StartListenOnLeftLobbyEvent(callback);
			}
		}

        public void StopListenOnLeftLobbyEvent(Action callback)
        {
			if (currentNetworkManager != null)
			{
				currentNetworkManager.StopListenOnLeftLobbyEvent(callback);
			}
		}

        public void StartListenOnRoomPropertiesChangedEvent(Action<object> callback)
        {
			if (currentNetworkManager != null)
			{
				currentNetworkManager.StartListenOnRoomPropertiesChangedEvent(callback);
			}
		}

        public void StopListenOnRoomPropertiesChangedEvent(Action<object> callback)
        {
			if (currentNetworkManager != null)
			{
				currentNetworkManager.StopListenOnRoomPropertiesChangedEvent(callback);
			}
		}

        public void StartListenOnSwitchMasterClientToMeEvent(Action callback)
        {
			if (currentNetworkManager != null)
			{
				currentNetworkManager.StartListenOnSwitchMasterClientToMeEvent(callback);
			}
		}

        public void StopListenOnSwitchMasterClientToMeEvent(Action callback)
        {
			if (currentNetworkManager != null)
			{
				currentNetworkManager.StopListenOnSwitchMasterClientToMeEvent(callback);
			}
		}

		/// <summary>
		/// NetworkStatisticManager checks this before sampling the round-trip time.
		/// </summary>
		public bool IsConnected()
        {
			if (currentNetworkManager == null)
			{
				return false;
			}
			return currentNetworkManager.IsConnected();
		}

        public bool IsMasterClient()
        {
			if (currentNetworkManager == null)
			{
				return false;
			}
			return currentNetworkManager.IsMasterClient();
		}

		/// <summary>
		/// Returns 0 without an implementation, so callers cannot tell that case apart from a
		/// reported count of 0.
		/// </summary>
		public int GetCurrentPlayerNumberInGame()
        {
			if (currentNetworkManager == null)
			{
				return 0;
			}
			return currentNetworkManager.GetCurrentPlayerNumberInGame();
		}

        /// <summary>
        /// Falls back to a new empty array rather than null, so callers can iterate the result when
        /// no implementation is current.
        /// </summary>
        public PlayerInfo[] GetCurrentPlayerInfoListInGame()
        {
            if (currentNetworkManager != null)
            {
                return currentNetworkManager.GetCurrentPlayerInfoListInGame();
            }
            return new PlayerInfo[0];
        }

		public bool ConnectToNetwork()
        {
			if (currentNetworkManager == null)
			{
				return false;
			}
			return currentNetworkManager.ConnectToNetwork();
        }

        public void DisconnectFromNetwork()
        {
			if (currentNetworkManager != null)
			{
				currentNetworkManager.DisconnectFromNetwork();
			}
		}

        public void SetPlayerInfo(PlayerInfo playerInfo)
        {
			if (currentNetworkManager != null)
			{
				currentNetworkManager.SetPlayerInfo(playerInfo);
			}
		}

        /// <summary>
        /// Unlike the array getter above, the PlayerInfo lookups return null when no implementation
        /// is current.
        /// </summary>
        public PlayerInfo GetPlayerInfo()
        {
			if (currentNetworkManager == null)
			{
				return null;
			}
			return currentNetworkManager.GetPlayerInfo();
		}

        public PlayerInfo GetRemotePlayerInfo(int playerNetworkId)
        {
			if (currentNetworkManager == null)
			{
				return null;
			}
			return currentNetworkManager.GetRemotePlayerInfo(playerNetworkId);
		}

        /// <summary>
        /// -1 means no implementation is current; any other result comes from the implementation.
        /// </summary>
        public int GetPlayerNetworkId(string playerId)
        {
			if (currentNetworkManager == null)
			{
				return -1;
			}
			return currentNetworkManager.GetPlayerNetworkId(playerId);
		}

        public void SetRoomProperties(Dictionary<string, object> roomProperties)
        {
			if (currentNetworkManager != null)
			{
				currentNetworkManager.SetRoomProperties(roomProperties);
			}
		}

        /// <summary>
        /// Returns null, not an empty dictionary, when no implementation is current.
        /// </summary>
        public Dictionary<string, object> GetRoomProperties()
        {
			if (currentNetworkManager == null)
			{
				return null;
			}
			return currentNetworkManager.GetRoomProperties();
		}

        public bool SetGameStatus(bool isLocked)
        {
			if (currentNetworkManager == null)
			{
				return false;
			}
			return currentNetworkManager.SetGameStatus(isLocked);
		}

        /// <summary>
        /// Enum-valued queries here and in GetConnectedServerId fall back to their explicit unknown
        /// or none member.
        /// </summary>
        public PlayerStatus GetPlayerStatus()
        {
			if (currentNetworkManager == null)
			{
				return PlayerStatus.PLAYER_STATUS_Unknown;
			}
			return currentNetworkManager.GetPlayerStatus();
		}

		/// <summary>
		/// Tries the caller's options first and, if the implementation reports failure, retries
		/// once with the parameterless ConnectToNetwork; the result is that of the second attempt.
		/// Example: the custom options are rejected and the default connect is accepted, so true is
		/// returned even though the requested options were not used.
		/// </summary>
		public bool ConnectToNetwork(ConnectOptions connectOptions)
        {
            if (currentNetworkManager == null)
            {
                return false;
            }

            if (currentNetworkManager.ConnectToNetwork(connectOptions))
            {
                return true;
            }

            Debug.Log("[NetworkManager] Fail to connect with custom connection options! Try to connect with default options!");
            return currentNetworkManager.ConnectToNetwork();
        }

        /// <summary>
        /// 0 is also the fallback when no implementation is current. NetworkStatisticManager checks
        /// IsConnected first and records -1 instead in that case.
        /// </summary>
        public int GetRoundTripTime()
        {
			if (currentNetworkManager == null)
			{
				return 0;
			}
			return currentNetworkManager.GetRoundTripTime();
		}

        public int GetCurrentPlayerNumberOnServer() 
        {
			if (currentNetworkManager == null)
			{
				return 0;
			}
			return currentNetworkManager.GetCurrentPlayerNumberOnServer();
		}

        public ServerId GetConnectedServerId()
        {
			if (currentNetworkManager == null)
			{
				return ServerId.SERVER_ID_None;
			}
			return currentNetworkManager.GetConnectedServerId();
		}

		/// <summary>
		/// The setting-file helpers below are forwarded like the rest. With no implementation, the
		/// checks report false and the template and guide calls do nothing.
		/// </summary>
		public bool IsNetworkSettingFilesValid()
		{
			if (currentNetworkManager == null)
			{
				return false;
			}
			return currentNetworkManager.IsNetworkSettingFilesValid();
		}
		public bool IsNetworkSettingFilesExist()
		{
			if (currentNetworkManager == null)
			{
				return false;
			}
			return currentNetworkManager.IsNetworkSettingFilesExist();
		}
		public void CreateNetworkSettingFilesTemplate()
		{
			if (currentNetworkManager != null)
			{
				currentNetworkManager.CreateNetworkSettingFilesTemplate();
			}
		}
		public void OpenNetworkSetupGuide()
		{
			if (currentNetworkManager != null)
			{
				currentNetworkManager.OpenNetworkSetupGuide();
			}
		}
		/// <summary>
		/// Short-circuit evaluation keeps the implementation from being called when none is
		/// current.
		/// </summary>
		public bool CheckIsInRoom()
        {
            return currentNetworkManager != null && currentNetworkManager.CheckIsInRoom();
        }

		public void ApplicationQuit()
        {
			if (currentNetworkManager != null)
			{
				currentNetworkManager.ApplicationQuit();
			}
		}

		/// <summary>
		/// Both out values are zeroed first so they are defined on the false path; when an
		/// implementation is current, it overwrites them and supplies the result.
		/// </summary>
		public bool GetRoomUserNumbers(string roomId, out int maxUsers, out int currentUsers)
        {
            maxUsers = 0;
            currentUsers = 0;
			return currentNetworkManager != null && currentNetworkManager.GetRoomUserNumbers(roomId, out maxUsers, out currentUsers);
		}

        /// <summary>
        /// Acts only when the current implementation is a PhotonNetworkManager. With UNET or no
        /// implementation selected, the new id is ignored without any log.
        /// </summary>
        public void ReAssignAppId(string inAppId)
        {
            if (currentNetworkManager != null && currentNetworkManager is PhotonNetworkManager)
            {
                PhotonNetworkManager manager = currentNetworkManager as PhotonNetworkManager;
                if (null != manager)
                {
                    manager.ReAssignAppId(inAppId);
                }
            }
        }

        /// <summary>
        /// Follows the same rule as ReAssignAppId, applied to the voice id.
        /// </summary>
        public void ReAssignVoiceAppId(string inVoiceId)
        {
            if (currentNetworkManager != null && currentNetworkManager is PhotonNetworkManager)
            {
                PhotonNetworkManager manager = currentNetworkManager as PhotonNetworkManager;
                if (null != manager)
                {
                    manager.ReAssignVoiceAppId(inVoiceId);
                }
            }
        }
    }
}
