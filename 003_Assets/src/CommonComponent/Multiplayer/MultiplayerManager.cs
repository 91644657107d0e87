using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using CommonComponent.Events.Multiplayer;
using UnityEngine;
using VRMeeting;

namespace CommonComponent.Multiplayer
{
	/// <summary>
	/// Base class for the multiplayer flow. Two values track the state. connectionStatus is this
	/// manager's own view of where the player is. multiplayerManagerState says why a request runs:
	/// a normal request, a rejoin after a drop in a room, or a resume after the app was paused.
	/// NetworkManager events are turned into the abstract On* callbacks, which subclasses
	/// implement.
	/// </summary>
	public abstract class MultiplayerManager : MonoBehaviour
	{
		/// <summary>
		/// Local player info.
		/// </summary>
		protected PlayerInfo localPlayerInfo = new PlayerInfo();
		/// <summary>
		/// Max retry times after reconnecting server 
		/// </summary>
		[SerializeField]
		protected int maxReconnectCount = 15;
		/// <summary>
		/// The interval time between retries when reconnecting server
		/// </summary>
		[SerializeField]
		protected int reconnectInterval = 2;
		/// <summary>
		/// Default lobby name.
		/// </summary>
		[SerializeField]
		protected string lobbyName = "VRLobby";
		/// <summary>
		/// Setting for PUN2's auto matchmaking search 
		/// </summary>
		[SerializeField]
		protected int searchGap = 300;
		/// <summary>
		/// Setting for PUN2's auto matchmaking search.
		/// </summary>
		[SerializeField]
		protected int searchTimes = 3;
		/// <summary>
		/// True to automatically enter the default lobby after connect server.
		/// </summary>
		[SerializeField]
		protected bool autoEnterLobbyAfterConnectingServer = true;
		/// <summary>
		/// True to automatically handle app going to background.
		/// </summary>
		[SerializeField]
		protected bool autoHandleApplicationPause = true;
		/// <summary>
		/// True to automatically handle app quit.
		/// </summary>
		[SerializeField]
		protected bool autoHandleApplicationQuit = false;
		/// <summary>
		/// True to auto join Lobby of Photon.
		/// </summary>
		[SerializeField]
		protected bool joinNativeLobby = true;
		#region Private members

		/// <summary>
		/// Multiplayer Manager state
		/// </summary>
		protected enum MultiplayerManagerState
		{
            /// <summary>
			/// Start to join lobby or room, or not in lobby/room. Default value.
			/// </summary>
			Normal,
			/// <summary>
			/// Start to rejoin room.
			/// </summary>
			Resuming,
			/// <summary>
			/// Reconnect server
			/// </summary>
			Reconnecting
		}
		/// <summary>
		/// Decides which callbacks a join result, failure or disconnect produces. Retries stay
		/// silent in Reconnecting and report through the rejoin callbacks.
		/// </summary>
		private MultiplayerManagerState multiplayerManagerState = MultiplayerManagerState.Normal;

		private const int matchMakingOption = 0;
		private ConnectionStatus connectionStatus = ConnectionStatus.Disconnected;
		/// <summary>
		/// Last connection status before pending by app.
		/// </summary>
		private ConnectionStatus lastConnectionStatus = ConnectionStatus.Disconnected;
		/// <summary>
		/// The match to go to once connected or after leaving a lobby, and what Reconnect repeats.
		/// Paths that act on joinRoomDirectly or on LeavingLobbyToRoom read it without a null
		/// check, so it must be set before them. Leave, LeaveRoomToLobby and a user disconnect
		/// clear it.
		/// </summary>
		private MatchInfo matchInfo = null;
		/// <summary>
		/// Kept from the last ConnectToServer so retries can reuse it. null means default connect
		/// options.
		/// </summary>
		private ConnectOptions currentConnectOptions = null;
		/// <summary>
		/// Read in ConnectedServerCallback. true goes straight to the match in matchInfo, false
		/// enters the lobby if autoEnterLobbyAfterConnectingServer is set.
		/// </summary>
		private bool joinRoomDirectly = false;
		/// <summary>
		/// Shared by every outgoing multiplayer message. The first one sent gets serial 1.
		/// </summary>
		private int messageSerialNum = 0;
		/// <summary>
		/// Value to determine whether need to rejoin when disconnected from Photon 2.
		/// </summary>
		private bool needRejoin;
		private bool isRejoiningRoom = false; // True means the player already disconnected from host and is trying to rejoin the room.
		/// <summary>
		/// Outcome of the last connect or join attempt, reset to Success on a successful join. On
		/// the resume path, rejoin failures report this one.
		/// </summary>
		private NetworkConnectionErrorCode lastConnectingErrorCode = NetworkConnectionErrorCode.Success;
		/// <summary>
		/// Cause of the last disconnect or connection failure. On the reconnect path, rejoin
		/// failures report this one.
		/// </summary>
		private NetworkConnectionErrorCode lastConnectionFailedErrorCode = NetworkConnectionErrorCode.Success;
		/// <summary>
		/// Incremented in Reconnect before each attempt and reset by StopReconnectCoroutine.
		/// Subclasses can read the current attempt number.
		/// </summary>
		protected int currentReconnectCount = 0;
		private ForceLeaveRoomReason lastForceLeaveRoomReason = ForceLeaveRoomReason.None;
		/// <summary>
		/// Multicast delegates. Adding the same method twice makes it run twice, and each removal
		/// takes out one instance.
		/// </summary>
		private Action<MessageInfo> appMessageProcessors;
		private Action<MessageInfo> multiplayerMessageProcessors;
		private Action<MessageInfo> unreliableMultiplayerMessageProcessors;

		/// <summary>
		/// Set to the reason of a force-leave message that applies to this client, and back to None
		/// on join. Subclasses can read it in OnBeForcedLeaveRoom.
		/// </summary>
		public ForceLeaveRoomReason LastForceLeaveRoomReason
		{
			get => lastForceLeaveRoomReason;

			set
			{
				if (lastForceLeaveRoomReason != value)
				{
					lastForceLeaveRoomReason = value;
				}
			}
		}

		/// <summary>
		/// The status of connection.
		/// </summary>
		private enum ConnectionStatus
		{
			/// <summary>
			/// Not connected.
			/// </summary>
			Disconnected,
			/// <summary>
			/// Pending to connect.
			/// </summary>
			Connecting,
			/// <summary>
			/// Connected to server.
			/// </summary>
			Connected,
			/// <summary>
			/// Pending to join the lobby.
			/// </summary>
			JoiningLobby,
			/// <summary>
			/// In lobby
			/// </summary>
			InLobby,
			/// <summary>
			/// Player pending to leave lobby.
			/// </summary>
			LeavingLobby,
			/// <summary>
			/// Player is pending to leave the lobby and join a game.
			/// </summary>
			LeavingLobbyToRoom,
			/// <summary>
			/// Player is pending to join a game.
			/// </summary>
			JoiningRoom,
			/// <summary>
			/// In game.
			/// </summary>
			InRoom,
			/// <summary>
			/// Player is pending to leave a game and join the lobby.
			/// </summary>
			LeavingRoomToLobby,
			/// <summary>
			/// Player pending to leave game.
			/// </summary>
			LeavingRoom
		}
		#endregion

		/// <summary>
		/// Get & Set information of the local player.
		/// </summary>
		/// <returns></returns>
		public abstract PlayerInfo GetLocalPlayerInfo();
		
		
		#region MultiplayerManager abstract functions

		/// <summary>
		/// Callback of connecting network and room service done. Override this function to do something after connecting server.
		/// </summary>
		/// <param name="result">True for success, other values represent different error codes</param>
		public abstract void OnConnectedServer(ConnectResults result);

		/// <summary>
		/// Callback when failed to connect to the network. The cause indicates the reason for why the failure occured.
		/// </summary>
		public abstract void OnServerConnectionFail(NetworkConnectionErrorCode cause);

		/// <summary>
		/// Callback when disconnected from the network service when network issues occured. 
		/// </summary>
		/// <param name="errorCode">The means why the disconnect occured.</param>
		public abstract void OnDisconnectedServer(NetworkConnectionErrorCode errorCode);

		/// <summary>
		/// Called when the current player has joined the network lobby successfully.
		/// </summary>
		/// <param name="playerInfoList">List that contains all player info in the network lobby.</param>
		public abstract void OnPlayerJoinedLobby(PlayerInfo[] playerInfoList);

		/// <summary>
		/// Callback when player failed to join a room(also called in command join or create a room).
		/// </summary>
		/// <param name="errorCode">Reason for failure.</param>
		/// <param name="errorMessage">Message.</param>
		public abstract void OnPlayerJoinRoomFailed(NetworkConnectionErrorCode errorCode, string errorMessage);

		/// <summary>
		/// Callback when player failed to create a room(also called in command join or create a room).
		/// </summary>
		public abstract void OnPlayerCreateRoomFailed();

		/// <summary>
		/// Callback when player joined a room. 
		/// </summary>
		/// <param name="playerInfoList">List that contains player info in game room, including current player.</param>
		/// <param name="isDeviceResume">True if get this callback after device resume.</param>
		public abstract void OnPlayerJoinedRoom(PlayerInfo[] playerInfoList, bool isDeviceResume);

		/// <summary>
		/// Callback when current player is reconnecting to the room after the disconnection.
		/// </summary>
		/// <param name="retryCount">Current retry count.</param>
		/// <param name="isDeviceResume">True if this callback after device resume.</param>
		public abstract void OnPlayerReJoiningRoom(int retryCount, bool isDeviceResume);

		/// <summary>
		/// Callback when reconnected the game room sucessfully. This function is invoked when each time connect server.
		/// </summary>
		public abstract void OnPlayerReJoinedRoom(PlayerInfo[] playerInfoList);

		/// <summary>
		/// Callback when rejoin room failed after losing connection to host.
		/// </summary>
		/// <param name="cause">Reason of the failture.</param>
		public abstract void OnPlayerReJoinRoomFailed(NetworkConnectionErrorCode cause);

		/// <summary>
		/// Callback when other player joined the lobby that you are located at.
		/// </summary>
		/// <param name="playerInfo">Joined player's info.</param>
		public abstract void OnOtherPlayerJoinedLobby(PlayerInfo playerInfo);

		/// <summary>
		/// Callback when other player joined the game that you are located at.
		/// </summary>
		/// <param name="playerInfo">Joined player's info.</param>
		public abstract void OnOtherPlayerJoinedRoom(PlayerInfo playerInfo);

		/// <summary>
		/// Callback when other player left the lobby that you are located at.
		/// </summary>
		/// <param name="playerInfo">Joined player's info.</param>
		public abstract void OnOtherPlayerLeftLobby(PlayerInfo playerInfo);

		/// <summary>
		/// Callback when other player left the game that you are located at. 
		/// </summary>
		/// <param name="playerInfo">Joined player's info.</param>
		public abstract void OnOtherPlayerLeftRoom(PlayerInfo playerInfo);

		/// <summary>
		/// Callback when player left the lobby.
		/// </summary>
		public abstract void OnPlayerLeftLobby();

		/// <summary>
		/// Callback when player left the game.
		/// </summary>
		public abstract void OnPlayerLeftRoom();

		/// <summary>
		/// Callback when receiving messege. 
		/// </summary>
		/// <param name="message">Contains the serialized message data , from, targets,  etc.</param>
		public abstract void OnReceivedNetworkMessage(MessageInfo message);

		/// <summary>
		/// Callback when any data of a player changed.
		/// </summary>
		/// <param name="playerId">ID of the player.</param>
		/// <param name="dataType">Data type that this callback changed for. Ex, player name, avatar id.</param>
		/// <param name="value">Changed value.</param>
		public abstract void OnPlayerInfoChanged(string playerId, PlayerInfo.DataType dataType, object value);

		/// <summary>
		/// Callback when application pausing. To stop tracking and other functions.
		/// </summary>
		public abstract void OnPause();

		/// <summary>
		/// Callback when application resuming and the current status is in lobby or game. To start tracking and other functions. 
		/// </summary>
		/// <param name="success">Success or not of failed to resume.</param>
		public abstract void OnResume(bool success);

		/// <summary>
		/// Need to cleanup when application quit in multiplayer status.
		/// </summary>
		protected abstract void OnQuit();

		/// <summary>
		/// Callback when get room list update message from native
		/// </summary>
		public abstract void OnRoomListUpdate();

		/// <summary>
		/// Callback when get room property changed message
		/// </summary>
		/// <param name="value"> Changed room property </param>
		public abstract void OnRoomPropertiesChanged(object value);

		/// <summary>
		/// Callback when received notify of being forced to leave room
		/// </summary>
		/// <param name="senderId">Message's sender id</param>
		/// <param name="userId">Notified user id</param>
		/// <param name="reason">Reason</param>
		public abstract void OnBeForcedLeaveRoom(string senderId, string userId, ForceLeaveRoomReason reason);
		
		/// <summary>
		/// Prepare to disconnect to server.
		/// </summary>
		/// <param name="disconnectedByUserLogic">If disconnected because User! true</param>
		protected abstract void PrepareDisconnectToServer(bool disconnectedByUserLogic);
		#endregion

		protected virtual void OnDestroy()
		{
			// Listeners come off first, so NetworkManager events raised later are not routed to
			// this destroyed component.
			Debug.Log("[MultiplayerManager][OnDestroy]");
			CleanAllListener();
			if (connectionStatus != ConnectionStatus.Disconnected)
			{
				DisconnectToServer();
			}
		}

		/// <summary>
		/// Unity message. With autoHandleApplicationPause off, a subclass must call
		/// ApplicationPauseHandler itself.
		/// </summary>
		private void OnApplicationPause(bool pauseStatus)
		{
			if (autoHandleApplicationPause)
			{
				Debug.Log("[MultiplayerManager][OnApplicationPause] Handle application pause in MultiplayerManager.");
				ApplicationPauseHandler(pauseStatus);
			}
		}

		protected void ApplicationPauseHandler(bool pauseStatus)
		{
			// On pause, the subclass OnPause runs before StartPausing records the state to come
			// back to. On resume, StartResuming forces a disconnect and a reconnect toward that
			// state.
			Debug.Log("[MultiplayerManager][ApplicationPauseHandler] Pause status: " + pauseStatus);
			if (pauseStatus)
			{
				OnPause();
				StartPausing();
				Debug.Log("[MultiplayerManager][ApplicationPauseHandler] last connection status: " + lastConnectionStatus);
			}
			else
			{
				StartResuming();
			}
		}
		
		private void OnApplicationQuit()
		{
			if (autoHandleApplicationQuit)
			{
				Debug.Log("[MultiplayerManager][OnApplicationQuit] Handle application quit in MultiplayerManager.");
				ApplicationQuitHandler();
			}
		}

		protected void ApplicationQuitHandler()
		{
			// The pending delayed Reconnect is cancelled only in the states that can schedule one.
			// The state is then reset so no later callback treats a result as a retry.
			Debug.Log("[MultiplayerManager][ApplicationQuitHandler]");
			OnQuit();
			if (multiplayerManagerState == MultiplayerManagerState.Reconnecting ||
			    multiplayerManagerState == MultiplayerManagerState.Resuming)
			{
				StopReconnectCoroutine();
			}
			multiplayerManagerState = MultiplayerManagerState.Normal;
			if (NetworkManager.instance != null)
			{
				NetworkManager.instance.ApplicationQuit();
			}
		}

		private bool IgnoreReconnectByErrorCode(NetworkConnectionErrorCode errorCode)
		{
			// Only GameFull stops retrying, and it is checked only when a join fails during a
			// resume.
			Debug.Log($"[MultiplayerManager][IgnoreReconnectByErrorCode] {errorCode}");
			if (errorCode == NetworkConnectionErrorCode.GameFull)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Start to reconnect
		/// </summary>
		/// <returns>True: Start to reconnect.        False: Failed to start. Exceeding the maximum times of retry</returns>
		private bool StartReconnectCoroutine(bool startImmediately = false)
		{
			// Despite the name this uses MonoBehaviour.Invoke, not a coroutine. The count is
			// checked here but incremented in Reconnect, so with maxReconnectCount 15 at most 15
			// attempts run, reconnectInterval seconds apart (about 30 s at the defaults).
			if (currentReconnectCount >= maxReconnectCount)
			{
				Debug.Log("[MultiplayerManager][StartReconnectCoroutine] Reach max retry count. Stop reconnecting. Current: " + currentReconnectCount + ", max: " + maxReconnectCount);
				return false;
			}
			
			if (startImmediately)
			{
				Debug.Log("[MultiplayerManager][StartReconnectCoroutine] Start reconnecting immediately.");
				Reconnect();
			}
			else
			{
				Debug.Log("[MultiplayerManager][StartReconnectCoroutine] Start reconnecting after " + reconnectInterval + " second.");
				Invoke(nameof(Reconnect), reconnectInterval);
			}
			
			return true;
		}

		private void StopReconnectCoroutine()
		{
			Debug.Log("[MultiplayerManager][StopReconnectCoroutine] currentReconnectCount: " + currentReconnectCount);
			// Resetting the count here lets the next retry cycle, after a success or after giving
			// up, start again from zero.
			currentReconnectCount = 0;
			// Drops a delayed Reconnect that has not run yet.
			CancelInvoke(nameof(Reconnect));
		}

		/// <summary>
		/// Rejoin room or continue auto matchmaking after temporarily lost of connnection.
		/// </summary>
		private void Reconnect()
		{
			Debug.Log($"[MultiplayerManager][Reconnect] multiplayerManagerState: {multiplayerManagerState}, connectionStatus: {connectionStatus}, lastConnectionStatus: {lastConnectionStatus}");
			switch (multiplayerManagerState)
			{
				case MultiplayerManagerState.Reconnecting:
					switch (connectionStatus)
					{
						case ConnectionStatus.Disconnected:
						// Only these two statuses can start an attempt. Any other status means a
						// request is in flight or already done.
						case ConnectionStatus.Connected:
							currentReconnectCount++;
							// This branch reads matchInfo without a check, so it relies on
							// matchInfo still describing the room that was dropped.
							Debug.Log($"[MultiplayerManager][Reconnect] Start reconnecting. ConnectionStatus: {connectionStatus}, count: {currentReconnectCount}, match type: {matchInfo.matchType}");
							OnPlayerReJoiningRoom(currentReconnectCount, false);
							if (matchInfo.matchType == MatchType.JoinOrCreatePrivateRoom ||
							    matchInfo.matchType == MatchType.JoinOrCreatePublicRoom)
							{
								// The public JoinOrCreateRoom rebuilds matchInfo as a JoinOrCreate
								// type with the same fields, so the match kind survives the retry.
								JoinOrCreateRoom(matchInfo.matchName, matchInfo.isPrivate, matchInfo.maxPlayerNum, matchInfo.minPlayerNum, currentConnectOptions);
							} 
							else if (matchInfo.matchType == MatchType.JoinRoom)
							{
								JoinRoom(matchInfo.matchName, currentConnectOptions);
							}
							else
							{
								// Auto matchmaking
								JoinOrCreateRoom(matchInfo.matchName, matchInfo.isPrivate, matchInfo.maxPlayerNum, matchInfo.minPlayerNum, currentConnectOptions);
							}
		                    break;
		                // Already back in the room, so the retry cycle ends without a rejoin
		                // callback.
		                case ConnectionStatus.InRoom:
							Debug.LogWarning("[MultiplayerManager][Reconnect] Already in room.");
			            	currentReconnectCount = 0;
							multiplayerManagerState = MultiplayerManagerState.Normal;
		                    break;
		                // Any other status ends the cycle and reports the cause of the last drop.
		                default:
							Debug.LogError("[MultiplayerManager][Reconnect] Invalid status. Current status: " + connectionStatus);
							currentReconnectCount = 0;
							multiplayerManagerState = MultiplayerManagerState.Normal;
							OnPlayerReJoinRoomFailed(lastConnectionFailedErrorCode);
		                    break;
					}
					break;
				// Reached after StartResuming forced a disconnect. Each attempt is announced with
				// isDeviceResume true.
				case MultiplayerManagerState.Resuming:
					switch (connectionStatus)
					{
						case ConnectionStatus.Disconnected:
							currentReconnectCount++;
							Debug.Log($"[MultiplayerManager][Reconnect] Start reconnecting. ConnectionStatus: {connectionStatus}, count: {currentReconnectCount}");
							if (matchInfo != null)
							{
								Debug.Log($"[MultiplayerManager][Reconnect] Match type: {matchInfo.matchType}");
							}
							OnPlayerReJoiningRoom(currentReconnectCount, true);
		                    switch (lastConnectionStatus)
							{
								case ConnectionStatus.Connected:
									break;
								// Connecting counts as a lobby target. JoinLobby from Disconnected
								// connects, and the lobby is then entered only if
								// autoEnterLobbyAfterConnectingServer is set.
								case ConnectionStatus.Connecting:
								case ConnectionStatus.JoiningLobby:
								case ConnectionStatus.InLobby:
								case ConnectionStatus.LeavingRoomToLobby:
									JoinLobby(currentConnectOptions);
									break;
								case ConnectionStatus.LeavingLobbyToRoom:
								case ConnectionStatus.JoiningRoom:
								// The room is the target whenever a match was pending at pause
								// time, because StartPausing records InRoom in that case.
								case ConnectionStatus.InRoom:
									// In network lobby or game
									if (matchInfo != null)
									{
										if (matchInfo.matchType == MatchType.JoinOrCreatePrivateRoom ||
										    matchInfo.matchType == MatchType.JoinOrCreatePublicRoom)
										{
											JoinOrCreateRoom(matchInfo.matchName, matchInfo.isPrivate, matchInfo.maxPlayerNum, matchInfo.minPlayerNum, currentConnectOptions);
										} 
										else if (matchInfo.matchType == MatchType.JoinRoom)
										{
											JoinRoom(matchInfo.matchName);
										}
										else
										{
											// Auto matchmaking
											JoinOrCreateRoom(matchInfo.matchName, matchInfo.isPrivate, matchInfo.maxPlayerNum, matchInfo.minPlayerNum, currentConnectOptions);
										}
									}
									else
									{
										Debug.LogError("[MultiplayerManager][Reconnect] Match info is null.");
			                    		StopResuming(false);
			            				currentReconnectCount = 0;
			            				multiplayerManagerState = MultiplayerManagerState.Normal;
										OnPlayerReJoinRoomFailed(NetworkConnectionErrorCode.Exception);
									}
									break;
								// The player was leaving the lobby when paused. The resume
								// therefore ends as a lobby leave: the lobby listeners come off,
								// because no left-lobby event will arrive for this connection, and
								// the rejoin is reported as failed.
								case ConnectionStatus.LeavingLobby:
			                    	StopResuming(false);
			            			currentReconnectCount = 0;
			        	    		multiplayerManagerState = MultiplayerManagerState.Normal;
									NetworkManager.instance.StopListenOnLeftLobbyEvent(PlayerLeftNativeLobbyCallback);
									NetworkManager.instance.StopListenOnReceivedGameListUpdateEvent(RoomListUpdate);
									OnPlayerLeftLobby();
			                    	OnPlayerReJoinRoomFailed(NetworkConnectionErrorCode.Exception);
									break;
		                        default:
									Debug.LogError("[MultiplayerManager][Reconnect] Invalid status. lastConnectionStatus : " + lastConnectionStatus);
			                    	StopResuming(false);
			            			currentReconnectCount = 0;
			        				multiplayerManagerState = MultiplayerManagerState.Normal;
									OnPlayerReJoinRoomFailed(NetworkConnectionErrorCode.Exception);
		                            break;
							}
							break;
						// Reached when a join failed during the resume and the failure callback
						// set Connected. The retry reissues the lobby or room request without
						// reconnecting.
						case ConnectionStatus.Connected:
							currentReconnectCount++;
							Debug.Log($"[MultiplayerManager][Reconnect] Start reconnecting. ConnectionStatus: {connectionStatus}, count: {currentReconnectCount}");
							if (matchInfo != null)
							{
								Debug.Log($"[MultiplayerManager][Reconnect] Match type: {matchInfo.matchType}");
							}
							OnPlayerReJoiningRoom(currentReconnectCount, true);
		                    switch (lastConnectionStatus)
							{
								case ConnectionStatus.JoiningLobby:
								case ConnectionStatus.InLobby:
								case ConnectionStatus.LeavingRoomToLobby:
									JoinLobby(currentConnectOptions);
									break;
								case ConnectionStatus.LeavingLobbyToRoom:
								case ConnectionStatus.JoiningRoom:
								case ConnectionStatus.InRoom:
									// In network lobby or game
									if (matchInfo != null)
									{
										if (matchInfo.matchType == MatchType.JoinOrCreatePrivateRoom ||
										    matchInfo.matchType == MatchType.JoinOrCreatePublicRoom)
										{
											JoinOrCreateRoom(matchInfo.matchName, matchInfo.isPrivate, matchInfo.maxPlayerNum, matchInfo.minPlayerNum, currentConnectOptions);
										} 
										else if (matchInfo.matchType == MatchType.JoinRoom)
										{
											JoinRoom(matchInfo.matchName);
										}
										else
										{
											// Auto matchmaking
											JoinOrCreateRoom(matchInfo.matchName, matchInfo.isPrivate, matchInfo.maxPlayerNum, matchInfo.minPlayerNum, currentConnectOptions);
										}
									}
									else
									{
										Debug.LogError("[MultiplayerManager][Reconnect] Match info is null.");
			                    		StopResuming(false);
			            				currentReconnectCount = 0;
			            				multiplayerManagerState = MultiplayerManagerState.Normal;
										OnPlayerReJoinRoomFailed(NetworkConnectionErrorCode.Exception);
									}
									break;
		                        default:
									Debug.LogError("[MultiplayerManager][Reconnect] Invalid status. lastConnectionStatus : " + lastConnectionStatus);
			                    	StopResuming(false);
			            			currentReconnectCount = 0;
			        				multiplayerManagerState = MultiplayerManagerState.Normal;
									OnPlayerReJoinRoomFailed(NetworkConnectionErrorCode.Exception);
		                            break;
							}
							break;
		                // A request is in flight or the status is unexpected, so the resume ends
		                // as failed.
		                default:
							Debug.LogError("[MultiplayerManager][Reconnect] Invalid status. lastConnectionStatus : " + lastConnectionStatus);
							StopResuming(false);
							currentReconnectCount = 0;
							multiplayerManagerState = MultiplayerManagerState.Normal;
							OnPlayerReJoinRoomFailed(NetworkConnectionErrorCode.Exception);
							break;
					}
					break;
			}
		}

		#region MultiplayerManager API functions

		/// <summary>
		/// Switch network type to Photon or native.
		/// </summary>
		/// <param name="newType"></param>
		public void SetNetworkType(NetworkType newType)
		{
			NetworkManager.instance.SetNetworkType(newType);
		}

		/// <summary>
		/// Use native method to save coding.
		/// </summary>
		/// <param name="value"></param>
		public void SetJoinNativeLobby(bool value)
		{
			// Read at every lobby join and every lobby leave. It chooses between the native lobby
			// and a lobby held as a room named lobbyName.
			joinNativeLobby = value;
		}

		/// <summary>
		/// Join or create a network lobby with the specified name. If connection not established, this function will connect to server automatically.
		/// </summary>
		/// <param name="connectOptions">Connect options for connecting to network</param>
		public void JoinLobby(ConnectOptions connectOptions = null)
		{
			// Disconnected connects first. Connected joins now. InRoom leaves the room, and
			// PlayerLeftRoomCallback then calls JoinLobby again while the status is still
			// LeavingRoomToLobby, which is why that status is accepted here.
			Debug.Log("[MultiplayerManager][JoinLobby] Current connection status: " + connectionStatus);
			switch (connectionStatus)
			{
				case ConnectionStatus.Disconnected:
					joinRoomDirectly = false;
					ConnectToServer(connectOptions);
					break;
				case ConnectionStatus.Connected:
				case ConnectionStatus.LeavingRoomToLobby:
					if (joinNativeLobby)
					{
						// The native lobby name is fixed here. The lobbyName field is used only
						// for the lobby held as a room.
						JoinNativeLobby("RankingLobby");
					}
					else
					{
						JoinOrCreateLobby();
					}
					break;
				case ConnectionStatus.InRoom:
					LeaveRoomToLobby();
					break;
				default:
					Debug.Log("[MultiplayerManager][JoinLobby] Already is in lobby or connecting/joining lobby.");
					break;
			}
		}

		/// <summary>
		/// Get current IP address of this client
		/// </summary>
		/// <returns>IP address string</returns>
		private string GetLocalIPAddress()
		{
			// Returns the first IPv4 address of this host. It is used as the match name for auto
			// matchmaking. When none exists the exception propagates out of JoinRandomRoom.
			foreach(IPAddress iPAddress in Dns.GetHostEntry(Dns.GetHostName()).AddressList)
			{
				if(iPAddress.AddressFamily == AddressFamily.InterNetwork)
				{
					return iPAddress.ToString();
				}
			}
			throw new Exception("No network adapters with an IPv4 address in the system!");
		}

		/// <summary>
		/// Start to join a game room by auto matchmaking service. If there is no existing public room is fit for the number of players specified, this function will create a new one.
		/// If connection not established, this function will connect to server automatically.
		/// </summary>
		/// <param name="maxPlayerNum">Maximum number of players</param>
		/// <param name="minPlayerNum">Minimum number of players</param>
		/// <param name="connectOptions">Connect options for connecting to network</param>
		public void JoinRandomRoom(int maxPlayerNum, int minPlayerNum, ConnectOptions connectOptions = null)
		{
			// From Disconnected the match is stored and ConnectedServerCallback starts
			// matchmaking. From InLobby the lobby is left first and the left callback starts it.
			// Other statuses ignore the call.
			Debug.Log("[MultiplayerManager][JoinRandomRoom] Current connection status: " + connectionStatus);
			switch (connectionStatus)
			{
				case ConnectionStatus.Disconnected:
					joinRoomDirectly = true;
					CreateMatchInfo(MatchType.FastAutoMatchMaking, GetLocalIPAddress(), false, maxPlayerNum, minPlayerNum);
					ConnectToServer(connectOptions); // After connecting to server, joinRoomDirectly will decide which room to join
					break;
				case ConnectionStatus.Connected:
					CreateMatchInfo(MatchType.FastAutoMatchMaking, GetLocalIPAddress(), false, maxPlayerNum, minPlayerNum);
					Matchmaking();
					break;
				case ConnectionStatus.InLobby:
					CreateMatchInfo(MatchType.FastAutoMatchMaking, GetLocalIPAddress(), false, maxPlayerNum, minPlayerNum);
					LeaveLobbyForNewRoom();
					break;
				default:
					Debug.Log("[MultiplayerManager][JoinRandomRoom] Already is in a room or connecting/joining.");
					break;
			}
		}

		/// <summary>
		/// Join a specified room with the corresponding room name. If the room name is not valid and room not 
		/// exist, a new room will be created and the corresponding property will be set.
		/// </summary>
		/// <param name="roomName">Name of the room.</param>
		/// <param name="isPrivate">True for private room.</param>
		/// <param name="maxPlayerNum">Maximun number of player can join.</param>
		/// <param name="minPlayerNum">Minimum number of player can join.</param>
		/// <param name="connectOptions">Connect options for connecting to network</param>
		public void JoinOrCreateRoom(string roomName, bool isPrivate, int maxPlayerNum, int minPlayerNum, ConnectOptions connectOptions = null)
		{
			Debug.Log("[MultiplayerManager][JoinOrCreateRoom] Current connection status: " + connectionStatus + ", roomName : " + SyncStringUtils.GetHideString(roomName, 3) + "max player num: " + maxPlayerNum);
			MatchType type = isPrivate ? MatchType.JoinOrCreatePrivateRoom : MatchType.JoinOrCreatePublicRoom;
			// Marks the room as the target to return to after a pause. It is set before the
			// switch, so it also applies when the default case ignores the request.
			lastConnectionStatus = ConnectionStatus.InRoom;
			switch (connectionStatus)
			{
				case ConnectionStatus.Disconnected:
					joinRoomDirectly = true;
					CreateMatchInfo(type, roomName, isPrivate, maxPlayerNum, minPlayerNum);
					ConnectToServer(connectOptions); // After connecting to server, joinRoomDirectly will decide which room to join
					break;
				case ConnectionStatus.Connected:
					CreateMatchInfo(type, roomName, isPrivate, maxPlayerNum, minPlayerNum);
					JoinOrCreateRoom();
					break;
				case ConnectionStatus.InLobby:
					CreateMatchInfo(type, roomName, isPrivate, maxPlayerNum, minPlayerNum);
					LeaveLobbyForNewRoom();
					break;
				default:
					Debug.Log("[MultiplayerManager][JoinRoom] Already in room or connecting/joining.");
					break;
			}
		}

		/// <summary>
		/// Join a specified room with the corresponding room name. This function only joins the exact room. If the room is not exist or
		/// not allow to join, the corresponding error callback will trigger.
		/// </summary>
		/// <param name="roomName">Name of the room.</param>
		/// <param name="connectOptions">Connect options for connecting to network</param>
		public void JoinRoom(string roomName, ConnectOptions connectOptions = null)
		{
			Debug.Log("[MultiplayerManager][JoinGame] Current connection status: " + connectionStatus);
			// Same resume target rule as JoinOrCreateRoom. Player counts are 0 because joining an
			// existing room does not set them.
			lastConnectionStatus = ConnectionStatus.InRoom;
			switch (connectionStatus)
			{
				case ConnectionStatus.Disconnected:
					joinRoomDirectly = true;
					CreateMatchInfo(MatchType.JoinRoom, roomName, false, 0, 0);
					ConnectToServer(connectOptions); // After connecting to server, joinRoomDirectly will decide which room to join
					break;
				case ConnectionStatus.Connected:
					CreateMatchInfo(MatchType.JoinRoom, roomName, false, 0, 0);
					JoinRoom();
					break;
				case ConnectionStatus.InLobby:
					CreateMatchInfo(MatchType.JoinRoom, roomName, false, 0, 0);
					LeaveLobbyForNewRoom();
					break;
				default:
					Debug.Log("[MultiplayerManager][JoinRoom] Already in room or connecting/joining.");
					break;
			}
		}

		/// <summary>
		/// Create a room with the specified room name and ensure it will not join a existing room with the same name.
		/// </summary>
		/// <param name="roomName">Name of the room.</param>
		/// <param name="isPrivate">True for private room.</param>
		/// <param name="maxPlayerNum">Maximun number of player can join.</param>
		/// <param name="minPlayerNum">Minimum number of player can join.</param>
		/// <param name="connectOptions">Connect options for connecting to network</param>
		public void CreateRoom(string roomName, bool isPrivate, int maxPlayerNum, int minPlayerNum, ConnectOptions connectOptions = null)
		{
			Debug.Log("[MultiplayerManager][CreateRoom] Current connection status: " + connectionStatus);
			// Same resume target rule as JoinOrCreateRoom. The private flag picks the match type
			// that ConnectedServerCallback and PlayerLeftRoomCallback dispatch on.
			lastConnectionStatus = ConnectionStatus.InRoom;
			switch (connectionStatus)
			{
				case ConnectionStatus.Disconnected:
					joinRoomDirectly = true;
					if (isPrivate)
					{
						CreateMatchInfo(MatchType.CreatePrivateRoom, roomName, isPrivate, maxPlayerNum, minPlayerNum);
					}
					else
					{
						CreateMatchInfo(MatchType.CreatePublicRoom, roomName, isPrivate, maxPlayerNum, minPlayerNum);
					}
					ConnectToServer(connectOptions); // After connecting to server, joinRoomDirectly will decide which room to join
					break;
				case ConnectionStatus.Connected:
					if (isPrivate)
					{
						CreateMatchInfo(MatchType.CreatePrivateRoom, roomName, isPrivate, maxPlayerNum, minPlayerNum);
						CreatePrivateRoom();
					}
					else
					{
						CreateMatchInfo(MatchType.CreatePublicRoom, roomName, isPrivate, maxPlayerNum, minPlayerNum);
						CreatePublicRoom();
					}
					break;
				case ConnectionStatus.InLobby:
					if (isPrivate)
					{
						CreateMatchInfo(MatchType.CreatePrivateRoom, roomName, isPrivate, maxPlayerNum, minPlayerNum);
					}
					else
					{
						CreateMatchInfo(MatchType.CreatePublicRoom, roomName, isPrivate, maxPlayerNum, minPlayerNum);
					}
					LeaveLobbyForNewRoom();
					break;
				default:
					Debug.Log("[MultiplayerManager][CreateGame] Already in room or connecting/joining.");
					break;
			}
		}

		/// <summary>
		/// Use this function to make current player leave from network lobby or game.
		/// </summary>
		public void Leave()
		{
			Debug.Log("[MultiplayerManager][Leave] Current connection status: " + connectionStatus);
			// matchInfo is cleared first, in every status. Otherwise a pause after leaving would
			// still record the room as the resume target, since StartPausing checks matchInfo.
			ClearMatchInfo();
			switch (connectionStatus)
			{
				case ConnectionStatus.InLobby:
					// The leave completes in PlayerLeftNativeLobbyCallback for the native lobby,
					// or in PlayerLeftRoomCallback for a lobby held as a room, which LeaveGame
					// leaves.
					connectionStatus = ConnectionStatus.LeavingLobby;
					if (joinNativeLobby)
					{
						NetworkManager.instance.LeaveLobby(string.Empty);
					}
					else
					{
						NetworkManager.instance.LeaveGame();	
					}
					break;
				case ConnectionStatus.InRoom:
					connectionStatus = ConnectionStatus.LeavingRoom;
					NetworkManager.instance.LeaveGame();
					break;
				default:
					Debug.Log("[MultiplayerManager][Leave] Invalid status");
					break;
			}
		}

		/// <summary>
		/// Get num of players in current room.
		/// </summary>
		/// <returns>Number of players.</returns>
		public int GetPlayerNumber()
		{
			return NetworkManager.instance.GetCurrentPlayerNumberInGame();
		}

		/// <summary>
		/// Get information of all players in current room.
		/// </summary>
		/// <returns>Array containing information of all room players.</returns>
		public PlayerInfo[] GetAllPlayersInRoom()
		{
			return NetworkManager.instance.GetCurrentPlayerInfoListInGame();
		}

		/// <summary>
		/// Get information of current users and limited user amount in room with specific roomId 
		/// </summary>
		public bool GetRoomUserNumbers(string roomId, out int maxUsers, out int currentUsers)
		{
			return NetworkManager.instance.GetRoomUserNumbers(roomId, out maxUsers, out currentUsers);
		}
		
		/// <summary>
		/// Check if connection is established.
		/// </summary>
		/// <returns></returns>
		public bool IsConnected()
		{
			// Reports false when there is no NetworkManager instance.
			return NetworkManager.instance != null && NetworkManager.instance.IsConnected();
		}

		/// <summary>
		/// Check if player is in network lobby.
		/// </summary>
		public bool IsInLobby()
		{
			// Uses this manager's status, so transitional statuses such as JoiningLobby return
			// false.
			if (connectionStatus != ConnectionStatus.InLobby)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Check if player is in room.
		/// </summary>
		public bool IsInRoom()
		{
			if (connectionStatus != ConnectionStatus.InRoom)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Check if player is master client.
		/// </summary>
		public bool IsMasterClient()
		{
			return NetworkManager.instance.IsMasterClient();
		}

		/// <summary>
		/// Make the current game room deprecated and make all players leave.
		/// </summary>
		public void ShutdownRoom()
		{
			NetworkManager.instance.ShutdownRoom();
		}

		/// <summary>
		/// Get a remote player's info by given player id.
		/// </summary>
		/// <param name="playerId">Target player id to search its info.</param>
		/// <returns>Info of the target player.</returns>
		public PlayerInfo GetRemotePlayerInfo(string playerId)
		{
			// The player id is first mapped to a network id and then looked up.
			return NetworkManager.instance.GetRemotePlayerInfo(NetworkManager.instance.GetPlayerNetworkId(playerId));
		}
		#endregion

		#region MultiplayerManager common functions
		/// <summary>
		/// Connect to network and room service.
		/// </summary>
		/// <param name="connectOptions">Connect options for connecting to network</param>
		private void ConnectToServer(ConnectOptions connectOptions)
		{
			// Connects only from Disconnected. If no NetworkManager instance exists nothing
			// happens and the status stays Disconnected.
			if (connectionStatus != ConnectionStatus.Disconnected)
			{
				Debug.Log("[MultiplayerManager][ConnectToServer] Already connected.");
				return;
			}
			if (NetworkManager.instance != null)
			{
				// The status is set before the request, so calls made while connecting fall to the
				// default cases instead of connecting twice.
				connectionStatus = ConnectionStatus.Connecting;
				Debug.Log("[MultiplayerManager][ConnectToServer]");
				NetworkManager.instance.StartListenOnConnectedToNetworkEvent(ConnectedServerCallback);
				NetworkManager.instance.StartListenOnConnectionFailEvent(ConnectionFailCallback);
				NetworkManager.instance.StartListenOnDisconnectedFromNetworkEvent(DisconnectedServerCallback);
				if (connectOptions == null)
				{
					NetworkManager.instance.ConnectToNetwork();
				}
				else
				{
					NetworkManager.instance.ConnectToNetwork(connectOptions);
				}
				// Stored even when null, so later retries use the defaults too.
				currentConnectOptions = connectOptions;
			}
		}

		/// <summary>
		/// Disconnect the connection of network and room services. 
		/// </summary>
		/// <param name="disconnectedByUserLogic">If disconnected because User! true</param>
		public void DisconnectToServer(bool disconnectedByUserLogic = false)
		{
			// The subclass prepares first. When in a room, the leave callback runs directly so
			// room listeners come off and OnPlayerLeftRoom fires before the link drops.
			PrepareDisconnectToServer(disconnectedByUserLogic);
			if (IsInRoom())
			{
				connectionStatus = ConnectionStatus.LeavingRoom;
				Debug.Log("[MultiplayerManager][DisconnectToServer] Currently is in room. Call PlayerLeftRoomCallback().");
                PlayerLeftRoomCallback();
			}

			// A user disconnect clears the rejoin flag, the retries, the pending match and the
			// resume target. The disconnect that follows is then reported as a plain
			// OnDisconnectedServer.
			if (disconnectedByUserLogic)
			{
				needRejoin = false;
				multiplayerManagerState = MultiplayerManagerState.Normal;
				StopReconnectCoroutine();
				ClearMatchInfo();
				lastConnectionStatus = ConnectionStatus.Disconnected;
			}

			// The status is set before the network call. DisconnectedServerCallback therefore
			// never sees InRoom and never sets needRejoin because of this disconnect.
			connectionStatus = ConnectionStatus.Disconnected;
			if (NetworkManager.instance != null)
			{
				if (NetworkManager.instance.IsConnected())
				{
					NetworkManager.instance.DisconnectFromNetwork();
				}
				else
				{
					Debug.Log("[MultiplayerManager][DisconnectToServer] Already disconnected.");
					// When already disconnected the callback is run directly, so the same handling
					// still happens. For example, a resume still starts its first retry.
					DisconnectedServerCallback(NetworkConnectionErrorCode.Success);
				}
			}
		}

		/// <summary>
		/// Join a native lobby by lobby name
		/// </summary>
		/// <param name="lobbyName"></param>
		private void JoinNativeLobby(string lobbyName)
		{
			// Only the joined-lobby event is listened for. Success arrives in
			// PlayerJoinedNativeLobbyCallback.
			connectionStatus = ConnectionStatus.JoiningLobby;
			// Adds player id attributes
			SetLocalPlayerInfo();
			
			NetworkManager.instance.StartListenOnJoinedLobbyEvent(PlayerJoinedNativeLobbyCallback);
			NetworkManager.instance.JoinLobby(lobbyName);
		}
		
		/// <summary>
		/// Request Photon to join or create a lobby and set all necessary values.
		/// </summary>
		private void JoinOrCreateLobby()
		{
			connectionStatus = ConnectionStatus.JoiningLobby;

			// The lobby is a public room named lobbyName, with no player limits set here.
			GameOptions gameOptions = new GameOptions(lobbyName, localPlayerInfo.playerId, localPlayerInfo.playerName, false, 0, 0);
			SearchOptions searchOptions = new SearchOptions(0, 0, 0, 1, 0, searchGap, searchTimes);

			// Adds player id attributes
			SetLocalPlayerInfo();

			// Listeners are added only when the request is accepted. Join and create failures both
			// route back through the failure callbacks with status JoiningLobby.
			if (NetworkManager.instance.JoinOrCreateRoom(gameOptions, searchOptions))
			{
				NetworkManager.instance.StartListenOnJoinedGameEvent(PlayerJoinedRoomCallback);
				NetworkManager.instance.StartListenOnJoinRoomFailEvent(PlayerJoinRoomFailedCallback);
				NetworkManager.instance.StartListenOnCreateRoomFailEvent(PlayerCreateRoomFailedCallback);
				NetworkManager.instance.StartListenOnPlayerConnectedEvent(OtherPlayerJoinedRoomCallback);
				NetworkManager.instance.StartListenOnPlayerDisconnectedEvent(OtherPlayerLeftRoomCallback);
			}
		}

		/// <summary>
		/// Request Photon to join a room via auto matchmaking service.
		/// </summary>
		private void Matchmaking()
		{
			connectionStatus = ConnectionStatus.JoiningRoom;

			GameOptions gameOptions = new GameOptions(matchInfo.matchName, localPlayerInfo.playerId, localPlayerInfo.playerName, false, matchInfo.maxPlayerNum, 0);
			// The match type, cast to int, is passed in the search options.
			SearchOptions searchOptions = new SearchOptions(0, (int)matchInfo.matchType, 0, 1, 0, searchGap, searchTimes);

			// Adds player id attributes
			SetLocalPlayerInfo();

			if (NetworkManager.instance.StartAutoMatchmaking(gameOptions, searchOptions))
			{
				NetworkManager.instance.StartListenOnJoinedGameEvent(PlayerJoinedRoomCallback);
				NetworkManager.instance.StartListenOnJoinRoomFailEvent(PlayerJoinRoomFailedCallback);
				NetworkManager.instance.StartListenOnCreateRoomFailEvent(PlayerCreateRoomFailedCallback);
				NetworkManager.instance.StartListenOnPlayerConnectedEvent(OtherPlayerJoinedRoomCallback);
				NetworkManager.instance.StartListenOnPlayerDisconnectedEvent(OtherPlayerLeftRoomCallback);
			}
		}

		/// <summary>
		/// Request Photon to create a public room.
		/// </summary>
		private void CreatePublicRoom() 
		{
			connectionStatus = ConnectionStatus.JoiningRoom;

			// Public room, with the player limit from matchInfo. Only the create-failed listener
			// is added, because this request does not join an existing room.
			GameOptions gameOptions = new GameOptions(matchInfo.matchName, localPlayerInfo.playerId, localPlayerInfo.playerName, false, matchInfo.maxPlayerNum, 0);

			SetLocalPlayerInfo();

			if (NetworkManager.instance.CreateGame(gameOptions))
			{
				NetworkManager.instance.StartListenOnJoinedGameEvent(PlayerJoinedRoomCallback);
				NetworkManager.instance.StartListenOnCreateRoomFailEvent(PlayerCreateRoomFailedCallback);
				NetworkManager.instance.StartListenOnPlayerConnectedEvent(OtherPlayerJoinedRoomCallback);
				NetworkManager.instance.StartListenOnPlayerDisconnectedEvent(OtherPlayerLeftRoomCallback);
			}
		}

		/// <summary>
		/// Request Photon to create a private room.
		/// </summary>
		private void CreatePrivateRoom()
		{
			connectionStatus = ConnectionStatus.JoiningRoom;

			// Same as CreatePublicRoom with the private flag set.
			GameOptions gameOptions = new GameOptions(matchInfo.matchName, localPlayerInfo.playerId, localPlayerInfo.playerName, true, matchInfo.maxPlayerNum, 0);

			SetLocalPlayerInfo();

			if (NetworkManager.instance.CreateGame(gameOptions))
			{
				NetworkManager.instance.StartListenOnJoinedGameEvent(PlayerJoinedRoomCallback);
				NetworkManager.instance.StartListenOnCreateRoomFailEvent(PlayerCreateRoomFailedCallback);
				NetworkManager.instance.StartListenOnPlayerConnectedEvent(OtherPlayerJoinedRoomCallback);
				NetworkManager.instance.StartListenOnPlayerDisconnectedEvent(OtherPlayerLeftRoomCallback);
			}
		}

		/// <summary>
		/// Request Photon to join or create a specified room.
		/// </summary>
		private void JoinOrCreateRoom()
		{
			connectionStatus = ConnectionStatus.JoiningRoom;

			// Privacy comes from the match type, not from matchInfo.isPrivate.
			bool isPrivate = false;
			if (matchInfo.matchType == MatchType.JoinOrCreatePrivateRoom)
			{
				isPrivate = true;
			}
			GameOptions gameOptions = new GameOptions(matchInfo.matchName, localPlayerInfo.playerId, localPlayerInfo.playerName, isPrivate, matchInfo.maxPlayerNum, 0);
			SearchOptions searchOptions = new SearchOptions(0, (int)matchInfo.matchType, 0, 1, 0, searchGap, searchTimes);

			SetLocalPlayerInfo();

			if (NetworkManager.instance.JoinOrCreateRoom(gameOptions, searchOptions))
			{
				NetworkManager.instance.StartListenOnJoinedGameEvent(PlayerJoinedRoomCallback);
				NetworkManager.instance.StartListenOnJoinRoomFailEvent(PlayerJoinRoomFailedCallback);
				NetworkManager.instance.StartListenOnCreateRoomFailEvent(PlayerCreateRoomFailedCallback);
				NetworkManager.instance.StartListenOnPlayerConnectedEvent(OtherPlayerJoinedRoomCallback);
				NetworkManager.instance.StartListenOnPlayerDisconnectedEvent(OtherPlayerLeftRoomCallback);
			}
		}

		/// <summary>
		/// Request Photon to join a specified room.
		/// </summary>
		private void JoinRoom()
		{
			connectionStatus = ConnectionStatus.JoiningRoom;
			SetLocalPlayerInfo();
			// No create-failed listener, because joining by name never creates a room.
			if (NetworkManager.instance.JoinGame(matchInfo.matchName))
			{
				NetworkManager.instance.StartListenOnJoinedGameEvent(PlayerJoinedRoomCallback);
				NetworkManager.instance.StartListenOnJoinRoomFailEvent(PlayerJoinRoomFailedCallback);
				NetworkManager.instance.StartListenOnPlayerConnectedEvent(OtherPlayerJoinedRoomCallback);
				NetworkManager.instance.StartListenOnPlayerDisconnectedEvent(OtherPlayerLeftRoomCallback);
			}
		}

		/// <summary>
		/// Request player to leave lobby when trying to join a specified room.
		/// </summary>
		private void LeaveLobbyForNewRoom()
		{
			// Once the lobby is left, PlayerLeftNativeLobbyCallback or PlayerLeftRoomCallback sees
			// this status and sends the request stored in matchInfo.
			connectionStatus = ConnectionStatus.LeavingLobbyToRoom;
			if (joinNativeLobby)
			{
				NetworkManager.instance.LeaveLobby(string.Empty);
			}
			else
			{
				NetworkManager.instance.LeaveGame();
			}
		}
		
		/// <summary>
		/// Request player to leave room and back to lobby when trying to join a specified lobby.
		/// </summary>
		private void LeaveRoomToLobby()
		{
			// The pending match is cleared so a pause after returning to the lobby does not target
			// the room.
			ClearMatchInfo();
			connectionStatus = ConnectionStatus.LeavingRoomToLobby;
			NetworkManager.instance.LeaveGame();
		}
		
		/// <summary>
		/// Callback when connected Photon 2 and get backs result.
		/// </summary>
		/// <param name="result">Success or failed result.</param>
		private void ConnectedServerCallback(ConnectResults result)
		{
			Debug.Log("[MultiplayerManager][ConnectedServerCallback] result: " + result.connectResult + ", server id: " + result.connectedServerId + ", ConnectionStatus status: " + connectionStatus);
			// One-shot listener. ConnectToServer adds it again for the next connect.
			NetworkManager.instance.StopListenOnConnectedToNetworkEvent(ConnectedServerCallback);
			// Both branches report OnConnectedServer except during Reconnecting, so retries stay
			// silent to subclasses. A resume still reports.
			lastConnectingErrorCode = result.connectResult;
			// Check the connection result
			if (result.connectResult != NetworkConnectionErrorCode.Success)
			{
				// Failed to connect photon
				if (multiplayerManagerState != MultiplayerManagerState.Reconnecting)
				{
					OnConnectedServer(result);
				}
				connectionStatus = ConnectionStatus.Disconnected;
				Debug.Log("[MultiplayerManager][ConnectedServerCallback] Failed to connect.");
			}
			else
			{
				// Successfully connected to photon
				if (multiplayerManagerState != MultiplayerManagerState.Reconnecting)
				{
					OnConnectedServer(result);
				}
				// Registered on every successful connect and removed in
				// DisconnectedServerCallback. The pairing keeps each handler in the delegate once.
				RegisterAppMessageProcessor(OnReceivedNetworkMessage);
				RegisterMultiplayerMessageProcessor(OnReceiveMultiplayerNetworkMessage);
				// Connected is set before dispatching because each join helper then sets its own
				// status.
				connectionStatus = ConnectionStatus.Connected;
				// Join game or lobby
				if (joinRoomDirectly)
				{
					// matchInfo must be set whenever joinRoomDirectly is true. Every caller that
					// sets the flag also creates it.
					switch (matchInfo.matchType)
					{
						case MatchType.FastAutoMatchMaking:
						case MatchType.AccurateAutoMatchMaking:
							Matchmaking();
							break;
						case MatchType.CreatePublicRoom:
							CreatePublicRoom();
							break;
						case MatchType.CreatePrivateRoom:
							CreatePrivateRoom();
							break;
						case MatchType.JoinRoom:
							JoinRoom();
							break;
						case MatchType.JoinOrCreatePublicRoom:
						case MatchType.JoinOrCreatePrivateRoom:
							JoinOrCreateRoom(); 
							break;
					}
				}
				else if (autoEnterLobbyAfterConnectingServer)
				{
					if (joinNativeLobby)
					{
						JoinNativeLobby("RankingLobby");
					}
					else
					{
						JoinOrCreateLobby();
					}
				}
			}
		}

		/// <summary>
		/// Callback when disconnected from Photon2. 
		/// </summary>
		/// <param name="errorCode">Code of the cause.</param>
		private void DisconnectedServerCallback(NetworkConnectionErrorCode errorCode)
		{
			// needRejoin becomes true only when the drop happens while in a room and the code is
			// 0–11 or 13–15. Other codes clear it. Codes in range with any other status leave it
			// unchanged.
			Debug.LogError("[MultiplayerManager][DisconnectedServerCallback] Error code: " + errorCode);
			// Set need resume indicator. Disconnected from photon should trigger resume too.
			int errorValue = (int)errorCode;
			if ((errorValue >= 0 && errorValue <= 11) || (errorValue >= 13 && errorValue <= 15))
			{
				// Try to rejoin
				if (connectionStatus == ConnectionStatus.InRoom)
				{
					needRejoin = true;
				}
			}
			else
			{
				needRejoin = false;
			}

			lastConnectionFailedErrorCode = errorCode;
			lastConnectingErrorCode = errorCode;

			// All listeners are removed and the status is reset before deciding what to do next.
			// ConnectToServer adds the connection listeners again on the next attempt.
			connectionStatus = ConnectionStatus.Disconnected;
			UnregisterAppMessageProcessor(OnReceivedNetworkMessage);
			UnregisterMultiplayerMessageProcessor(OnReceiveMultiplayerNetworkMessage);
			CleanAllListener();
			switch (multiplayerManagerState)
			{
				case MultiplayerManagerState.Normal:
					if (needRejoin)
					{
						Debug.Log("[MultiplayerManager][DisconnectedServerCallback] Start to rejoin.");
						needRejoin = false;
						// A drop while in a room starts the rejoin cycle from zero. The first
						// attempt waits reconnectInterval seconds.
						multiplayerManagerState = MultiplayerManagerState.Reconnecting;
						joinRoomDirectly = true;
						currentReconnectCount = 0;
                		StartReconnectCoroutine();
					}
					else
					{
						OnDisconnectedServer(errorCode);
					}
					break;
				case MultiplayerManagerState.Reconnecting:
					// Each further drop during rejoin schedules the next attempt. At the limit the
					// rejoin failure is reported, then the disconnect.
					if (StartReconnectCoroutine() == false)
					{
						multiplayerManagerState = MultiplayerManagerState.Normal;
						StopReconnectCoroutine();
						OnPlayerReJoinRoomFailed(lastConnectionFailedErrorCode);
						OnDisconnectedServer(errorCode);
					}
					break;
				case MultiplayerManagerState.Resuming:
					Debug.Log("[MultiplayerManager][DisconnectedServerCallback] Start to rejoin from resume.");
					// The first resume attempt runs at once, because StartResuming's forced
					// disconnect arrives with the count at 0. Later attempts wait. Unlike the
					// rejoin path, every drop here is also reported through OnDisconnectedServer.
					if (StartReconnectCoroutine(currentReconnectCount == 0) == false)
					{
						multiplayerManagerState = MultiplayerManagerState.Normal;
						StopReconnectCoroutine();
						OnPlayerReJoinRoomFailed(lastConnectingErrorCode);
						StopResuming(false);
					}
					OnDisconnectedServer(errorCode);
					break;
			}
		}

		/// <summary>
		/// Callback when photon2 failed to connect to the network.
		/// </summary>
		/// <param name="cause">Error code of the cause.</param>
		private void ConnectionFailCallback(NetworkConnectionErrorCode cause)
		{
			// One-shot listener. The rejoin flag follows the same code ranges as
			// DisconnectedServerCallback. Only the Normal state reports the failure.
			NetworkManager.instance.StopListenOnConnectionFailEvent(ConnectionFailCallback);
			Debug.LogError("[MultiplayerManager][ConnectionFailCallback] Disconnect cause: " + cause + ". Should not get this callback in Photon 2!");
			// Set need resume indicator. Disconnected from photon should trigger resume too.
			int causeValue = (int)cause;
			if ((causeValue >= 0 && causeValue <= 11) || (causeValue >= 13 && causeValue <= 15))
			{
				if (connectionStatus == ConnectionStatus.InRoom)
				{
					needRejoin = true;
				}
			}
			else
			{
				needRejoin = false;
			}

			lastConnectionFailedErrorCode = cause;

			if (multiplayerManagerState == MultiplayerManagerState.Normal)
			{
				OnServerConnectionFail(cause);
			}
		}

		/// <summary>
		///  Callback when player succeeded to join a native lobby. Finally change connection status in MultiplayerManager from JoiningLobby to InLobby.
		/// </summary>
		private void PlayerJoinedNativeLobbyCallback()
		{
			Debug.Log("[MultiplayerManager][PlayerJoinedNativeLobbyCallback] Player joined native lobby.");
			// One-shot listener. The room list listener starts even when the status check below
			// fails.
			NetworkManager.instance.StopListenOnJoinedLobbyEvent(PlayerJoinedNativeLobbyCallback);
			NetworkManager.instance.StartListenOnReceivedGameListUpdateEvent(RoomListUpdate);
			if (connectionStatus == ConnectionStatus.JoiningLobby)
			{
				connectionStatus = ConnectionStatus.InLobby;
				// An empty list is passed because this event carries no player list.
				OnPlayerJoinedLobby(new PlayerInfo[0]);
				// Stop reconnect coroutine
				if (multiplayerManagerState == MultiplayerManagerState.Resuming)
				{
					// A resume ends successfully here only when the lobby was the saved target. A
					// room target keeps the resume running.
					if (lastConnectionStatus == ConnectionStatus.Connecting ||
					    lastConnectionStatus == ConnectionStatus.JoiningLobby ||
					    lastConnectionStatus == ConnectionStatus.InLobby ||
					    lastConnectionStatus == ConnectionStatus.LeavingRoomToLobby)
					{
						StopResuming(true);
						lastConnectingErrorCode = NetworkConnectionErrorCode.Success;
					}
				}
			}
			else
			{
				Debug.Log("[MultiplayerManager][PlayerJoinedNativeLobbyCallback] Incorrect connection status.");
				return;
			}
			
			// Added only after a valid transition, so PlayerLeftNativeLobbyCallback fires only for
			// a lobby that was entered.
			NetworkManager.instance.StartListenOnLeftLobbyEvent(PlayerLeftNativeLobbyCallback);
		}

		/// <summary>
		/// Callback when player left a native lobby. Finally change connection status in MultiplayerManager from LeavingLobby to Connected.
		/// </summary>
		private void PlayerLeftNativeLobbyCallback()
		{
			Debug.Log("[MultiplayerManager][PlayerLeftNativeLobbyCallback] Player left native lobby.");
			NetworkManager.instance.StopListenOnLeftLobbyEvent(PlayerLeftNativeLobbyCallback);
			NetworkManager.instance.StopListenOnReceivedGameListUpdateEvent(RoomListUpdate);
			// LeavingLobby is a plain leave. LeavingLobbyToRoom goes through
			// PlayerLeftRoomCallback, which reports the lobby leave and sends the stored room
			// request.
			if (connectionStatus == ConnectionStatus.LeavingLobby)
			{
				connectionStatus = ConnectionStatus.Connected; 
				OnPlayerLeftLobby();
			}
			else if (connectionStatus == ConnectionStatus.LeavingLobbyToRoom)
			{
				PlayerLeftRoomCallback();
			}
			else
			{
				Debug.Log("[MultiplayerManager][PlayerLeftNativeLobbyCallback] Incorrect connection status.");
				return;
			}
		}

		private void RoomListUpdate()
		{
			OnRoomListUpdate();
		}
		
		/// <summary>
		/// Callback when photon 2 has failed to create or join game.
		/// </summary>
		/// <param name="errorCode">Code of the cause.</param>
		private void PlayerJoinRoomFailedCallback(NetworkConnectionErrorCode errorCode, string errorMessage)
		{
			// Remove all join game and create game relative service
			NetworkManager.instance.StopListenOnJoinedGameEvent(PlayerJoinedRoomCallback);
			// Every join and create request adds these listeners again, so all are removed on
			// failure to avoid duplicate delivery.
			NetworkManager.instance.StopListenOnJoinRoomFailEvent(PlayerJoinRoomFailedCallback);
			NetworkManager.instance.StopListenOnCreateRoomFailEvent(PlayerCreateRoomFailedCallback);
			NetworkManager.instance.StopListenOnPlayerConnectedEvent(OtherPlayerJoinedRoomCallback);
			NetworkManager.instance.StopListenOnPlayerDisconnectedEvent(OtherPlayerLeftRoomCallback);
			
			lastConnectingErrorCode = errorCode;

			// Change connection status back to connected
			switch (connectionStatus)
			{
				// JoiningLobby is included because a lobby held as a room uses the same join
				// listeners.
				case ConnectionStatus.JoiningLobby:
				case ConnectionStatus.JoiningRoom:
					switch (multiplayerManagerState)
					{
						case MultiplayerManagerState.Normal:
							// Every state goes back to Connected, so a retry through the public
							// Join* methods takes the Connected branch without reconnecting.
							connectionStatus = ConnectionStatus.Connected;
							// Trigger failed callback
							OnPlayerJoinRoomFailed(errorCode, errorMessage);
							break;
                        case MultiplayerManagerState.Reconnecting:
							connectionStatus = ConnectionStatus.Connected;
							if (StartReconnectCoroutine() == false)
							{
								multiplayerManagerState = MultiplayerManagerState.Normal;
								StopReconnectCoroutine();
								OnPlayerReJoinRoomFailed(lastConnectionFailedErrorCode);
							}
							break;
                        case MultiplayerManagerState.Resuming:
							connectionStatus = ConnectionStatus.Connected;
							// A full room ends the resume at once instead of retrying.
							if (IgnoreReconnectByErrorCode(errorCode) || StartReconnectCoroutine() == false)
							{
								multiplayerManagerState = MultiplayerManagerState.Normal;
								StopReconnectCoroutine();
								OnPlayerReJoinRoomFailed(lastConnectingErrorCode);
								StopResuming(false);
							}
							break;
					}
					break;
				default:
					Debug.LogError("[MultiplayerManager][PlayerJoinRoomFailedCallback] Incorrect connection status.");
					break;
			}
		}

		/// <summary>
		/// Callback when photon2 has failed to create game.
		/// </summary>
		private void PlayerCreateRoomFailedCallback()
		{
			// Remove all join game and create game relative service
			NetworkManager.instance.StopListenOnJoinedGameEvent(PlayerJoinedRoomCallback);
			// Same cleanup as a join failure. No error code is supplied, so Exception is recorded.
			NetworkManager.instance.StopListenOnJoinRoomFailEvent(PlayerJoinRoomFailedCallback);
			NetworkManager.instance.StopListenOnCreateRoomFailEvent(PlayerCreateRoomFailedCallback);
			NetworkManager.instance.StopListenOnPlayerConnectedEvent(OtherPlayerJoinedRoomCallback);
			NetworkManager.instance.StopListenOnPlayerDisconnectedEvent(OtherPlayerLeftRoomCallback);
			
			lastConnectingErrorCode = NetworkConnectionErrorCode.Exception;

			// Change connection status back to connected
			switch (connectionStatus)
			{
				case ConnectionStatus.JoiningLobby:
				case ConnectionStatus.JoiningRoom:
					switch (multiplayerManagerState)
					{
						case MultiplayerManagerState.Normal:
							connectionStatus = ConnectionStatus.Connected;
							// Trigger failed callback
							OnPlayerCreateRoomFailed();
							break;
                        case MultiplayerManagerState.Reconnecting:
							connectionStatus = ConnectionStatus.Connected;
							if (StartReconnectCoroutine() == false)
							{
								multiplayerManagerState = MultiplayerManagerState.Normal;
								StopReconnectCoroutine();
								OnPlayerReJoinRoomFailed(lastConnectionFailedErrorCode);
							}
							break;
                        case MultiplayerManagerState.Resuming:
							connectionStatus = ConnectionStatus.Connected;
							// Unlike a join failure, a full room is not checked here, so a resume
							// keeps retrying up to the limit.
							if (StartReconnectCoroutine() == false)
							{
								multiplayerManagerState = MultiplayerManagerState.Normal;
								StopReconnectCoroutine();
								OnPlayerReJoinRoomFailed(lastConnectingErrorCode);
								StopResuming(false);
							}
							break;
					}
					break;
				default:
					Debug.Log("[MultiplayerManager][PlayerCreateRoomFailedCallback] Incorrect connection status.");
					break;
			}
		}

		/// <summary>
		/// Callback when available game servers have joined or your player joined a game. 
		/// </summary>
		/// <param name="playerInfoList">List that contains the information of all game servers or all players.</param>
		private void PlayerJoinedRoomCallback(PlayerInfo[] playerInfoList)
		{
			// Handles both a lobby held as a room (JoiningLobby) and a real room. Player connected
			// and disconnected listeners stay, because they route member changes.
			Debug.Log("[MultiplayerManager][PlayerJoinedRoomCallback] Current connection status: " + connectionStatus);
			
			NetworkManager.instance.StopListenOnJoinedGameEvent(PlayerJoinedRoomCallback);
			NetworkManager.instance.StopListenOnJoinRoomFailEvent(PlayerJoinRoomFailedCallback);
			NetworkManager.instance.StopListenOnCreateRoomFailEvent(PlayerCreateRoomFailedCallback);
			
			switch (connectionStatus)
			{
				case ConnectionStatus.JoiningLobby:
					connectionStatus = ConnectionStatus.InLobby;
					OnPlayerJoinedLobby(playerInfoList);
					// Stop reconnect coroutine
					if (multiplayerManagerState == MultiplayerManagerState.Resuming)
					{
						if (lastConnectionStatus == ConnectionStatus.Connecting ||
						    lastConnectionStatus == ConnectionStatus.JoiningLobby ||
						    lastConnectionStatus == ConnectionStatus.InLobby ||
						    lastConnectionStatus == ConnectionStatus.LeavingRoomToLobby)
						{
							// As with the native lobby, a resume ends here only when the lobby was
							// its target.
							StopResuming(true);
							lastConnectingErrorCode = NetworkConnectionErrorCode.Success;
						}
					}
					break;
				case ConnectionStatus.JoiningRoom:
					connectionStatus = ConnectionStatus.InRoom;
					switch (multiplayerManagerState)
					{
						case MultiplayerManagerState.Normal:
							OnPlayerJoinedRoom(playerInfoList, false);
							// The force-leave reason is reset on a normal or resumed join, but not
							// on a rejoin after a drop.
							LastForceLeaveRoomReason = ForceLeaveRoomReason.None;
							break;
						case MultiplayerManagerState.Reconnecting:
							StopReconnectCoroutine();
							OnPlayerReJoinedRoom(playerInfoList);
							break;
						case MultiplayerManagerState.Resuming:
							StopReconnectCoroutine();
							OnPlayerJoinedRoom(playerInfoList, true);
							LastForceLeaveRoomReason = ForceLeaveRoomReason.None;
							StopResuming(true);
							break;
					}
					// Any room join ends a retry or resume cycle, so the state goes back to
					// Normal.
					multiplayerManagerState = MultiplayerManagerState.Normal;
					lastConnectingErrorCode = NetworkConnectionErrorCode.Success;
					break;
				default:
					Debug.Log("[MultiplayerManager][PlayerJoinedRoomCallback] Incorrect connection status.");
					return;
			}
			
			// Added for both lobby and room. The left-game event is what completes a leave from a
			// lobby held as a room.
			NetworkManager.instance.StartListenOnLeftGameEvent(PlayerLeftRoomCallback);
			NetworkManager.instance.StartListenOnPlayerInfoChangedEvent(PlayerInfoChangedCallback);
			NetworkManager.instance.StartListenOnReceivedMessageEvent(ReceivedNetworkMessageCallback);
			NetworkManager.instance.StartListenOnRoomPropertiesChangedEvent(RoomPropertiesChangedCallback);
			NetworkManager.instance.StartListenOnSwitchMasterClientToMeEvent(SwitchMasterClientToMeCallback);
		}

		/// <summary>
		/// Callback when other player join to the lobby or game.
		/// </summary>
		/// <param name="playerInfo">Player info of the other player.</param>
		private void OtherPlayerJoinedRoomCallback(PlayerInfo playerInfo)
		{
			// Null info is ignored. Lobby and room joins share this listener, so the status picks
			// the callback.
			if (playerInfo == null)
			{
				Debug.Log("[MultiplayerManager][OtherPlayerJoinedRoomCallback] Null player info.");
				return;
			}
			
			Debug.Log("[MultiplayerManager][OtherPlayerJoinedRoomCallback]playerInfo: " + playerInfo.playerId);
			switch (connectionStatus)
			{
				case ConnectionStatus.InLobby:
					OnOtherPlayerJoinedLobby(playerInfo);
					break;
				case ConnectionStatus.InRoom:
					OnOtherPlayerJoinedRoom(playerInfo);
					break;
				default:
					Debug.Log("[MultiplayerManager][OtherPlayerJoinedRoomCallback] Current player not in any room.");
					break;
			}
		}

		/// <summary>
		/// Callback when other player left the lobby or game.
		/// </summary>
		/// <param name="playerInfo">Player info of the other player.</param>
		private void OtherPlayerLeftRoomCallback(PlayerInfo playerInfo)
		{
			Debug.Log("[MultiplayerManager][OtherPlayerLeftRoomCallback] Player " + playerInfo.playerId + " left.");
			switch (connectionStatus)
			{
				case ConnectionStatus.InLobby:
					OnOtherPlayerLeftLobby(playerInfo);
					break;
				case ConnectionStatus.InRoom:
					OnOtherPlayerLeftRoom(playerInfo);
					// Only the master client calls SetGameStatus, so one client per room changes
					// it when someone leaves.
					if (NetworkManager.instance.IsMasterClient())
					{
						NetworkManager.instance.SetGameStatus(false);
					}
					break;
				default:
					Debug.Log("[MultiplayerManager][OtherPlayerLeftRoomCallback] Current player not in any room.");
					break;
			}
		}
		/// <summary>
		/// Callback when player left the lobby or game.
		/// </summary>
		private void PlayerLeftRoomCallback()
		{
			// Also called directly by DisconnectToServer and PlayerLeftNativeLobbyCallback. All
			// room listeners come off, including the left-game one, so it is added again on the
			// next join.
			Debug.Log("[MultiplayerManager][PlayerLeftRoomCallback] Current connection status: " + connectionStatus);
			NetworkManager.instance.StopListenOnLeftGameEvent(PlayerLeftRoomCallback);
			NetworkManager.instance.StopListenOnPlayerConnectedEvent(OtherPlayerJoinedRoomCallback);
			NetworkManager.instance.StopListenOnPlayerDisconnectedEvent(OtherPlayerLeftRoomCallback);
			NetworkManager.instance.StopListenOnPlayerInfoChangedEvent(PlayerInfoChangedCallback);
			NetworkManager.instance.StopListenOnReceivedMessageEvent(ReceivedNetworkMessageCallback);
			NetworkManager.instance.StopListenOnRoomPropertiesChangedEvent(RoomPropertiesChangedCallback);
			NetworkManager.instance.StopListenOnSwitchMasterClientToMeEvent(SwitchMasterClientToMeCallback);
			switch (connectionStatus)
			{
				case ConnectionStatus.LeavingLobby:
					connectionStatus = ConnectionStatus.Connected;
					OnPlayerLeftLobby();
					break;
				case ConnectionStatus.LeavingRoom:
					connectionStatus = ConnectionStatus.Connected;
					OnPlayerLeftRoom();
					break;
				case ConnectionStatus.LeavingLobbyToRoom:
					// The status stays LeavingLobbyToRoom until the chosen helper sets
					// JoiningRoom. matchInfo must be set, which every caller of
					// LeaveLobbyForNewRoom ensures.
					OnPlayerLeftLobby();
					switch (matchInfo.matchType)
					{
						case MatchType.FastAutoMatchMaking:
						case MatchType.AccurateAutoMatchMaking:
							Matchmaking();
							break;
						case MatchType.CreatePublicRoom:
							CreatePublicRoom();
							break;
						case MatchType.CreatePrivateRoom:
							CreatePrivateRoom();
							break;
						case MatchType.JoinRoom:
							JoinRoom();
							break;
						case MatchType.JoinOrCreatePublicRoom:
						case MatchType.JoinOrCreatePrivateRoom:
							JoinOrCreateRoom();
							break;
						default:
							Debug.Log("[MultiplayerManager][PlayerLeftRoomCallback] Do nothing due to no match type.");
							break;
					}
					break;
				case ConnectionStatus.LeavingRoomToLobby:
					OnPlayerLeftRoom();
					// JoinLobby accepts LeavingRoomToLobby, so this starts the lobby join without
					// connecting again.
					JoinLobby();
					break;
				default:
					Debug.Log("[MultiplayerManager][PlayerLeftRoomCallback] Incorrect connection status.");
					break;
			}
		}

		/// <summary>
		/// Register functions to be called in OnReceivedNetworkMessage callback when you don't want to override OnReceivedNetworkMessage.
		/// All registered functions will be called when receiving a message.
		/// </summary>
		/// <param name="processFunc">Func which parameter is <see cref="messageInfo.MessageInfo"/></param>
		public void RegisterAppMessageProcessor(Action<MessageInfo> processFunc)
		{
			// Adding the same function twice makes it run twice per message.
			appMessageProcessors += processFunc;
		}

		/// <summary>
		/// Unregister registered message functions.
		/// </summary>
		/// <param name="processFunc">Func which parameter is <see cref="messageInfo.MessageInfo"/></param>
		public void UnregisterAppMessageProcessor(Action<MessageInfo> processFunc)
		{
			appMessageProcessors -= processFunc;
		}

		/// <summary>
		/// Register functions to be called here to do some multiplayer work when receiving a message.
		/// All registered functions will be called when receiving a message.
		/// </summary>
		/// <param name="processFunc">Func which parameter is <see cref="messageInfo.MessageInfo"/></param>
		public void RegisterMultiplayerMessageProcessor(Action<MessageInfo> processFunc)
		{
			multiplayerMessageProcessors += processFunc;
		}

		/// <summary>
		/// Unregister multiplayer message functions.
		/// </summary>
		/// <param name="processFunc">Func which parameter is <see cref="messageInfo.MessageInfo"/></param>
		public void UnregisterMultiplayerMessageProcessor(Action<MessageInfo> processFunc)
		{
			multiplayerMessageProcessors -= processFunc;
		}

		/// <summary>
		/// Register functions to be called here to do some multiplayer work when receiving an unreliable message.
		/// All registered functions will be called when receiving a message.
		/// </summary>
		/// <param name="processFunc">Func which parameter is <see cref="messageInfo.MessageInfo"/></param>
		public void RegisterUnreliableMultiplayerMessageProcessor(Action<MessageInfo> processFunc)
		{
			unreliableMultiplayerMessageProcessors += processFunc;
		}

		/// <summary>
		/// Unregister multiplayer unreliable message functions.
		/// </summary>
		/// <param name="processFunc">Func which parameter is <see cref="messageInfo.MessageInfo"/></param>
		public void UnregisterUnreliableMultiplayerMessageProcessor(Action<MessageInfo> processFunc)
		{
			unreliableMultiplayerMessageProcessors -= processFunc;
		}

		/// <summary>
		/// Callback when player received a message.
		/// </summary>
		/// <param name="message">The received message.</param>
		private void ReceivedNetworkMessageCallback(MessageInfo message)
		{
			// Ids are checked in this order and the first match wins. An id that matches none is
			// dropped. This listener exists only while in a lobby or room.
			if(NetworkMessageIdUtil.IsCommonMultiplayerMessage(message.messageId))
			{
				multiplayerMessageProcessors?.Invoke(message);
			}
			else if (NetworkMessageIdUtil.IsCommonUnreliableMultiplayerMessage(message.messageId))
			{
				unreliableMultiplayerMessageProcessors?.Invoke(message);
			}
			else if (NetworkMessageIdUtil.IsAppMessage(message.messageId))
			{
				appMessageProcessors?.Invoke(message);
			}
		}
		
		/// <summary>
		/// Callback when multiplayer process receiving a message.
		/// For those messages only should be processed in multiplayer processing, handles here.
		/// </summary>
		/// <param name="message">The received message.</param>
		private void OnReceiveMultiplayerNetworkMessage(MessageInfo message)
		{
		    // Reliable multiplayer messages arrive here only after a successful connect registers
		    // this method. Ids not listed are ignored.
		    switch ((MultiplayerMessageId)message.messageId)
		    {
			    case MultiplayerMessageId.MultiplayerMessageCommonMultiplayerInteraction:
					OnReceiveMultiplayerObjectInteractionMessage(message);
				    break;
			    case MultiplayerMessageId.MultiplayerMessageCommonMultiplayerObjectOwnerChanged:
				    OnReceiveMultiplayerObjectOwnerChangedMessage(message);
				    break;
			    case MultiplayerMessageId.MultiplayerMessageCommonMultiplayerMasterObjectChanged:
				    OnReceiveMultiplayerMasterObjectChangedMessage(message);
				    break;
			    case MultiplayerMessageId.MultiplayerMessageCommonMultiplayerUpdateLatestTransform:
				    OnReceiveMultiplayerObjectLatestTransformMessage(message);
				    break;
			    case MultiplayerMessageId.MultiplayerMessageCommonMultiplayerForceLeaveRoom:
				    OnReceiveForceOtherUserLeaveRoomMessage(message);
				    break;
		    }
		}

		/// <summary>
		/// Process received object interaction messages
		/// </summary>
		/// <param name="messageInfo"></param>
		private void OnReceiveMultiplayerObjectInteractionMessage(MessageInfo messageInfo)
		{
			var message = SerializationHelper<MultiplayerObjectInteractionMessage>.DeserializeFromBytes(messageInfo.data);
			// Bytes that do not deserialize drop the message without an event. The same holds for
			// the other handlers below.
			if (message == null)
			{
				return;
			}
			EventBus.TriggerEvent(new MultiplayerObjectInteractionEvent(message.senderPlayerId, message.objectId, message.interactionId, message.parameters));
		}
		
		/// <summary>
		/// Process received multiplayer object owner change messages
		/// </summary>
		/// <param name="messageInfo"></param>
		private void OnReceiveMultiplayerObjectOwnerChangedMessage(MessageInfo messageInfo)
		{
			var message = SerializationHelper<MultiplayerObjectOwnerChangedMessage>.DeserializeFromBytes(messageInfo.data);
			if (message == null)
			{
				return;
			}
			EventBus.TriggerEvent(new MultiplayerObjectOwnerChangedEvent(message.senderPlayerId, message.objectId, message.newOwnerId));
		}

		/// <summary>
		/// Process received multiplayer master object change messages
		/// </summary>
		/// <param name="messageInfo"></param>
		private void OnReceiveMultiplayerMasterObjectChangedMessage(MessageInfo messageInfo)
		{
			var message = SerializationHelper<MultiplayerMasterObjectChangedMessage>.DeserializeFromBytes(messageInfo.data);
			if (message == null)
			{
				return;
			}
			EventBus.TriggerEvent(new MultiplayerMasterObjectChangedEvent(message.senderPlayerId, message.objectId));
		}
		
		/// <summary>
		/// Process received multiplayer object latest transform messages
		/// </summary>
		/// <param name="messageInfo"></param>
		private void OnReceiveMultiplayerObjectLatestTransformMessage(MessageInfo messageInfo)
		{
			// Transform messages use their own packing instead of SerializationHelper, and the
			// event gets an empty sender id.
			MultiplayerSyncObjectTransformMessage message = new MultiplayerSyncObjectTransformMessage();
			message.UnPackBytesData(messageInfo.data);
			EventBus.TriggerEvent(new MultiplayerObjectLatestTransformEvent("", message.objectId, message.objectTransformData));
		}

		/// <summary>
		/// Send ForceLeaveRoomMessage (MessageId 206)
		/// </summary>
		/// <param name="senderId">Force leave room message sender's id, can be empty string</param>
		/// <param name="targetUserId">target user id. only the object will leave the room (after receive 206 message), can be empty string. if empty, it will be sent to all user.</param>
		public void SendForceOtherUserLeaveRoomMessage(string senderId, string targetUserId, ForceLeaveRoomReason reason)
		{
			MultiplayerForceLeaveRoomMessage message = new MultiplayerForceLeaveRoomMessage(senderId, GetSendMessageSerialNum(), targetUserId, reason);
			Debug.Log("[MultiplayerManager][SendForceLeaveRoomMessage] Sender: " + senderId + ", serialNum: " + message.serialNum + ", targetUserId: " + targetUserId + ", reason: " + reason);
			
			// A null or empty target is sent to all other players. Otherwise it goes only to that
			// player id.
			if (string.IsNullOrEmpty(targetUserId))
			{
				MessageInfo messageInfo = new MessageInfo(NetworkTargets.OTHERS, (int)MultiplayerMessageId.MultiplayerMessageCommonMultiplayerForceLeaveRoom, SerializationHelper<MultiplayerForceLeaveRoomMessage>.SerializeToBytes(message), "", -1);
				SendMessage(messageInfo);
			}
			else
			{
				MessageInfo messageInfo = new MessageInfo(NetworkTargets.SPECIFIC_PLAYER, (int)MultiplayerMessageId.MultiplayerMessageCommonMultiplayerForceLeaveRoom,
					SerializationHelper<MultiplayerForceLeaveRoomMessage>.SerializeToBytes(message), targetUserId, -1);
				SendMessage(messageInfo);
			}
		}

		/// <summary>
		/// Used by MasterClient to send message that make other user leave from room.
		/// Mostly used when MasterClient leave the room and inform remaining user to leave the room.
		/// </summary>
		/// <param name="senderId">Message's sender id</param>
		/// <param name="reason">Reason</param>
		public void SendForceAllOtherUserLeaveRoomMessage(string senderId, ForceLeaveRoomReason reason)
		{
			MultiplayerForceLeaveRoomMessage message = new MultiplayerForceLeaveRoomMessage(senderId, GetSendMessageSerialNum(), reason);
			Debug.Log("[MultiplayerManager][SendForceAllOtherUserLeaveRoomMessage] Sender: " + senderId + ", serialNum: " + message.serialNum + ", reason: " + reason);
			MessageInfo messageInfo = new MessageInfo(NetworkTargets.OTHERS, (int)MultiplayerMessageId.MultiplayerMessageCommonMultiplayerForceLeaveRoom,
				SerializationHelper<MultiplayerForceLeaveRoomMessage>.SerializeToBytes(message), "", -1);
			SendMessage(messageInfo);
		}

		/// <summary>
		/// Handle received ForceLeaveRoomMessage (MessageId 206) use EventBus
		/// </summary>
		/// <param name="inMsgInfo">Received message info</param>
		private void OnReceiveForceOtherUserLeaveRoomMessage(MessageInfo inMsgInfo)
		{
			MultiplayerForceLeaveRoomMessage message =
				SerializationHelper<MultiplayerForceLeaveRoomMessage>.DeserializeFromBytes(inMsgInfo.data);
			if (message == null)
			{
				return;
			}

			Debug.Log("[MultiplayerManager][OnReceiveForceOtherUserLeaveRoomMessage] Sender: " + message.senderPlayerId + ", serialNum: " + message.serialNum + ", target userId: " + message.targetUserId + ", reason: " + message.reason);
			// Only a kick aimed at this player, or an owner-left notice to anyone, is acted on.
			// Other reasons are logged and ignored. The reason is stored before the callback so
			// the subclass can read it there.
			if ((message.reason == ForceLeaveRoomReason.BeKicked && message.targetUserId == GetLocalPlayerInfo().playerId) // I am be kicked
			    || message.reason == ForceLeaveRoomReason.RoomOwnerLeft) // Owner left, message forceall
			{
				LastForceLeaveRoomReason = message.reason;
				OnBeForcedLeaveRoom(message.senderPlayerId, message.targetUserId, message.reason);
			}
		}
		
		/// <summary>
		/// Callback when player info changed.
		/// </summary>
		/// <param name="playerNetworkId">Network id of the player.</param>
		/// <param name="dataType">Type of the changed data.</param>
		/// <param name="value">Changed value</param>
		private void PlayerInfoChangedCallback(int playerNetworkId, PlayerInfo.DataType dataType, object value)
		{
			// -1 is the "no player" network id, as in the MessageInfo default.
			if (playerNetworkId == -1)
			{
				Debug.LogError("[MultiplayerManager][PlayerInfoChangedCallback] Player network id is -1.");
				return;
			}
			PlayerInfo playerInfo = NetworkManager.instance.GetRemotePlayerInfo(playerNetworkId);
			if (playerInfo != null)
			{
				OnPlayerInfoChanged(playerInfo.playerId, dataType, value);
			}
			else
			{
				Debug.LogError("[MultiplayerManager][PlayerInfoChangedCallback] Player info is null.");
			}
		}

		/// <summary>
		/// Callback when room property changed.
		/// </summary>
		private void RoomPropertiesChangedCallback(object value)
		{
			OnRoomPropertiesChanged(value);
		}

		/// <summary>
		/// Callback when there are connection problem in client before and the master client is changed.
		/// </summary>
		private void SwitchMasterClientToMeCallback()
		{
			Debug.Log("[MultiplayerManager][SwitchMasterClientToMeCallback] Now I am the master client.");
			EventBus.TriggerEvent(new MultiplayerSwitchToMasterClientEvent());
		}

		/// <summary>
		/// Send a message to other player in the multiplayer game.
		/// </summary>
		/// <param name="msg">Contains relative data about the message.</param>
		public void SendMessage(MessageInfo msg)
		{
			if (NetworkManager.instance != null)
			{
				NetworkManager.instance.SendMessage(msg, true);
			}
		}
		
		/// <summary>
		/// Send a message to other player in the multiplayer game.
		/// But will not ensure the message arrive other client.
		/// </summary>
		/// <param name="msg">Contains relative data about the message.</param>
		public void SendMessageUnreliable(MessageInfo msg)
		{
			if (NetworkManager.instance != null)
			{
				NetworkManager.instance.SendMessageUnreliable(msg, true);
			}
		}

		/// <summary>
		/// Send object interaction message, to notice other user to call registered listeners
		/// </summary>
		/// <param name="objectId">Target object's uid</param>
		/// <param name="interactionId">Interaction id of this message</param>
		/// <param name="parameters">Parameters to pass to interaction event</param>
		public void SendObjectInteractionMessage(string objectId, int interactionId, params object[] parameters)
		{
			// Every object message takes the next serial from the shared counter.
			MultiplayerObjectInteractionMessage message = new MultiplayerObjectInteractionMessage(GetLocalPlayerInfo().playerId, GetSendMessageSerialNum(), objectId, interactionId, parameters);
			MessageInfo messageInfo = new MessageInfo(NetworkTargets.OTHERS, (int)MultiplayerMessageId.MultiplayerMessageCommonMultiplayerInteraction, 
				SerializationHelper<MultiplayerObjectInteractionMessage>.SerializeToBytes(message), "", -1);
			SendMessage(messageInfo);
		}
		
		/// <summary>
		/// Send object interaction message, to notice other user to call registered listeners
		/// </summary>
		/// <param name="objectId">Target object's uid</param>
		/// <param name="interactionId">Interaction id of this message</param>
		/// <param name="targetPlayerId">target player's id, empty string will send to all player</param>
		/// <param name="parameters">Parameters to pass to interaction event</param>
		public void SendObjectInteractionMessageToSpecificPlayer(string objectId, int interactionId, string targetPlayerId, params object[] parameters)
		{
			MultiplayerObjectInteractionMessage message = new MultiplayerObjectInteractionMessage(GetLocalPlayerInfo().playerId, GetSendMessageSerialNum(), objectId, interactionId, parameters);
			MessageInfo messageInfo = new MessageInfo(NetworkTargets.SPECIFIC_PLAYER, (int)MultiplayerMessageId.MultiplayerMessageCommonMultiplayerInteraction, 
				SerializationHelper<MultiplayerObjectInteractionMessage>.SerializeToBytes(message), targetPlayerId, -1);
			SendMessage(messageInfo);
		}

		/// <summary>
		/// Send object owner change message, to notice other user someone is the new owner of this object.
		/// </summary>
		/// <param name="objectId">Target object's uid</param>
		/// <param name="newOwnerId">Owner's user id, can be null string to reset</param>
		public void SendObjectOwnerChangedMessage(string objectId, string newOwnerId)
		{
			MultiplayerObjectOwnerChangedMessage message = new MultiplayerObjectOwnerChangedMessage(GetLocalPlayerInfo().playerId, 
				GetSendMessageSerialNum(), objectId, newOwnerId);
			MessageInfo messageInfo = new MessageInfo(NetworkTargets.OTHERS, (int)MultiplayerMessageId.MultiplayerMessageCommonMultiplayerObjectOwnerChanged, 
				SerializationHelper<MultiplayerObjectOwnerChangedMessage>.SerializeToBytes(message), "", -1);
			SendMessage(messageInfo);
		}

		/// <summary>
		/// Send master object change message, to notice other user and notify setter user.
		/// </summary>
		/// <param name="objectId">Changed master object's name</param>
		/// <param name="targetPlayerId">Target player's player id</param>
		public void SendMasterObjectChangedMessage(string objectId, string targetPlayerId = "")
		{
			MultiplayerMasterObjectChangedMessage message = new MultiplayerMasterObjectChangedMessage(
				GetLocalPlayerInfo().playerId, GetSendMessageSerialNum(), objectId);
			MessageInfo messageInfo;
			// An empty target is sent to all other players, with no network id.
			if (string.IsNullOrEmpty(targetPlayerId))
			{
				messageInfo = new MessageInfo(NetworkTargets.OTHERS,
					(int) MultiplayerMessageId.MultiplayerMessageCommonMultiplayerMasterObjectChanged,
					SerializationHelper<MultiplayerMasterObjectChangedMessage>.SerializeToBytes(message), "", -1);
			}
			else
			{
				messageInfo = new MessageInfo(NetworkTargets.SPECIFIC_PLAYER,
					(int) MultiplayerMessageId.MultiplayerMessageCommonMultiplayerMasterObjectChanged,
					SerializationHelper<MultiplayerMasterObjectChangedMessage>.SerializeToBytes(message), targetPlayerId, -1);
			}
			SendMessage(messageInfo);
		}

		/// <summary>
		/// Send object latest transforn info to other player
		/// </summary>
		/// <returns></returns>
		public void SendObjectLatestTransform(string objectId, Vector3 position, Quaternion rotation, Vector3 scale, string targetPlayerId = "")
		{
			TransformData transformData = new TransformData();
			transformData.position = position;
			transformData.rotation = rotation;
			transformData.scale = scale;
			
			MultiplayerSyncObjectTransformMessage message = new MultiplayerSyncObjectTransformMessage();
			message.objectId = objectId;
			message.objectTransformData = new TransformData(position, rotation, scale);
			
			byte[] bytes = message.PackDataToBytes();

			MessageInfo messageInfo = new MessageInfo();
			messageInfo.messageId = (int)MultiplayerMessageId.MultiplayerMessageCommonMultiplayerUpdateLatestTransform;
			messageInfo.data = bytes;
			// Same targeting rule as the other send helpers.
			if (string.IsNullOrEmpty(targetPlayerId))
			{
				messageInfo.targets = NetworkTargets.OTHERS;
				messageInfo.targetPlayerId = "";
			}
			else
			{
				messageInfo.targets = NetworkTargets.SPECIFIC_PLAYER;
				messageInfo.targetPlayerId = targetPlayerId;
			}
			messageInfo.targetPlayerNetworkId = -1;
			SendMessage(messageInfo);
		}

		/// <summary>
		/// Remove all event listener relative to multiplayer.
		/// </summary>
		private void CleanAllListener()
		{
			Debug.Log("[MultiplayerManager][CleanAllListener]");
			// Checks for a missing instance because it also runs from OnDestroy.
			if (NetworkManager.instance != null)
			{
				NetworkManager.instance.StopListenOnReceivedMessageEvent(ReceivedNetworkMessageCallback);
				NetworkManager.instance.StopListenOnConnectedToNetworkEvent(ConnectedServerCallback);
				NetworkManager.instance.StopListenOnDisconnectedFromNetworkEvent(DisconnectedServerCallback);
				NetworkManager.instance.StopListenOnJoinedGameEvent(PlayerJoinedRoomCallback);
				NetworkManager.instance.StopListenOnJoinRoomFailEvent(PlayerJoinRoomFailedCallback);
				NetworkManager.instance.StopListenOnCreateRoomFailEvent(PlayerCreateRoomFailedCallback);
				NetworkManager.instance.StopListenOnLeftGameEvent(PlayerLeftRoomCallback);
				NetworkManager.instance.StopListenOnPlayerConnectedEvent(OtherPlayerJoinedRoomCallback);
				NetworkManager.instance.StopListenOnPlayerDisconnectedEvent(OtherPlayerLeftRoomCallback);
				NetworkManager.instance.StopListenOnPlayerInfoChangedEvent(PlayerInfoChangedCallback);
				NetworkManager.instance.StopListenOnConnectionFailEvent(ConnectionFailCallback);
				NetworkManager.instance.StopListenOnRoomPropertiesChangedEvent(RoomPropertiesChangedCallback);
				NetworkManager.instance.StopListenOnSwitchMasterClientToMeEvent(SwitchMasterClientToMeCallback);
			}
		}

		/// <summary>
		/// Create a match info before join, create or auto match room.
		/// </summary>
		/// <param name="matchType">Type of the match. Ex, join, create, auto match.</param>
		/// <param name="matchName">Name lobby or room.</param>
		/// <param name="isPrivate">Type of room.</param>
		/// <param name="maxPlayerNum">Maximum player number in lobby or room.</param>
		/// <param name="minPlayerNum">Minimum player number in lobby or room.</param>
		public void CreateMatchInfo(MatchType matchType, string matchName, bool isPrivate, int maxPlayerNum, int minPlayerNum)
		{
			// Replaces the whole match. Only the next connect, lobby leave or retry reads it.
			matchInfo = new MatchInfo(matchType, matchName, isPrivate, maxPlayerNum, minPlayerNum);
		}

		/// <summary>
		/// Clear a match info.
		/// </summary>
		public void ClearMatchInfo()
		{
			matchInfo = null;
		}

		/// <summary>
		/// Update local player info to network manager.
		/// </summary>
		protected void SetLocalPlayerInfo()
		{
			// Refreshed from the subclass before every lobby or room request, so changes to the
			// local player apply to the next join.
			localPlayerInfo = GetLocalPlayerInfo();
			NetworkManager.instance.SetPlayerInfo(localPlayerInfo);
		}

		/// <summary>
		/// Set room properties. You can get this properties in OnRoomPropertiesChanged callbacks.
		/// </summary>
		/// <param name="roomProperties">New room properties.</param>
		public void SetRoomProperties(Dictionary<string, object> roomProperties)
		{
			NetworkManager.instance.SetRoomProperties(roomProperties);
		}

		/// <summary>
		/// Get current room properties.
		/// </summary>
		/// <returns>Room properties</returns>
		public Dictionary<string, object> GetRoomProperties()
		{
			return NetworkManager.instance.GetRoomProperties();
		}

		/// <summary>
		/// Do after receiving pause event from MultiplayerManagerStateHandler
		/// </summary>
		private void StartPausing()
		{
			// Records lastConnectionStatus as the resume target. During a resume the earlier
			// target is kept and only retries stop, so the state stays Resuming.
			Debug.Log($"[MultiplayerManager][StartPausing] State: {multiplayerManagerState}");
			switch (multiplayerManagerState)
			{
				case MultiplayerManagerState.Resuming:
					Debug.Log("[MultiplayerManager][StartPausing] Stop reconnecting.");
					StopReconnectCoroutine();
					Debug.Log("[MultiplayerManager][StartPausing] Do not save lastConnectionStatus because previous resuming is not complete.");
					break;
				case MultiplayerManagerState.Reconnecting:
					Debug.Log("[MultiplayerManager][StartPausing] Stop reconnecting.");
					StopReconnectCoroutine();
					// A rejoin in progress makes the room the resume target. Its retry cycle stops
					// here.
					lastConnectionStatus = ConnectionStatus.InRoom;
					multiplayerManagerState = MultiplayerManagerState.Normal;
					break;
				case MultiplayerManagerState.Normal:
					// A pending match targets the room, even if the pause comes while still in the
					// lobby. Otherwise the current status is the target, and Disconnected makes
					// StartResuming do nothing.
					if (matchInfo != null)
					{
						lastConnectionStatus = ConnectionStatus.InRoom;
					}
					else
					{
						lastConnectionStatus = connectionStatus;
					}
					break;
			}
			Debug.Log($"[MultiplayerManager][StartPausing] lastConnectionStatus: {lastConnectionStatus}");
		}

		/// <summary>
		/// Do after receiving resume event from MultiplayerManagerStateHandler
		/// </summary>
		protected virtual void StartResuming()
		{
			// Nothing to restore. StopResuming and a user disconnect both leave this value.
			if (lastConnectionStatus == ConnectionStatus.Disconnected)
			{
				Debug.Log("[MultiplayerManager][StartResuming] Abort to resume due to lastConnectionStatus is disconnected");
				return;
			}
			multiplayerManagerState = MultiplayerManagerState.Resuming;
			// Always disconnects first, even when still connected. When in a room this also fires
			// OnPlayerLeftRoom. DisconnectedServerCallback then starts the first attempt
			// immediately.
			DisconnectToServer();
		}

		/// <summary>
		/// Stop resume process. Use for successful connect to room or network lose. 
		/// </summary>
		/// <param name="isSuccess">If true and the resume original state is inroom or inlobby, then automatically reconnect to the original status.</param>
		private void StopResuming(bool isSuccess)
		{
			Debug.Log("[MultiplayerManager][StopResuming] Success: " + isSuccess);
			// The target is cleared so a later resume without a new pause does nothing.
			lastConnectionStatus = ConnectionStatus.Disconnected;
			OnResume(isSuccess);
		}

		protected int GetSendMessageSerialNum()
		{
			// Pre-increment, so the first serial is 1. In C#'s default unchecked context it wraps
			// to a negative value after int.MaxValue.
			return ++messageSerialNum;
		}

		/// <summary>
		/// Get the current network latency
		/// </summary>
		public int GetRoundTripTime()
		{
			return NetworkManager.instance.GetRoundTripTime();
		}
		#endregion
    }
}
