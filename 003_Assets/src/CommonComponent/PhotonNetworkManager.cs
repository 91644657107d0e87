/*
 * Wraps Photon PUN behind the INetworkManager interface. It chooses a server from a settings file
 * or from caller options, connects, and joins lobbies and rooms. It also runs a ranking-based
 * matchmaking loop and carries game messages. Callers register listeners per NetworkCallbackId in
 * callbackTable, and the Photon callback overrides translate Photon types and invoke those
 * listeners through the private Callback overloads. A playerStatus field moves from OutGame to
 * EnteringGame to InGame to LeavingGame and back, and it decides whether a return to the master
 * server is reported as a fresh connection or as having left a game. Reliable messages travel as
 * RPCs on this component's PhotonView, optionally tracked by ResendMessageHandler for
 * acknowledgement, while unreliable ones travel as raised events that come back through OnEvent.
 */
using System.Collections;
using System.Collections.Generic;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using ExitGames.Client.Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace CommonComponent
{
    /// <summary>
    /// Class for syncronization by Photon framework.
    /// </summary>
    [RequireComponent(typeof(PhotonView))]
    public sealed class PhotonNetworkManager : MonoBehaviourPunCallbacks, INetworkManager
    {
        /// <summary>
        /// Within this class it is only read by the log line in Start, together with
        /// ConnectVersion.
        /// </summary>
        public string Version { get { return "0.21"; } }

        /// <summary>
        /// Matchmaking inputs saved by StartAutoMatchmaking and JoinOrCreateRoom;
        /// GetELOJoinRoomFilter, GetELOLobbyType, GetELOCreateRoomOptions and OnJoinRandomFailed
        /// read them later, so they must be set before any of those run.
        /// </summary>
        private SearchOptions ELOSearchOptions;
        /// <summary>
        /// Room size and name saved alongside ELOSearchOptions; OnJoinRandomFailed reuses them both
        /// to retry the search and to create the fallback room.
        /// </summary>
        private GameOptions ELOGameOptions;
        /// <summary>
        /// Taken from the same GameObject in OnEnable; the acknowledged path of SendMessage and
        /// RpcSyncMessageAck call it without a null check, so acknowledged sends need that
        /// component on this object.
        /// </summary>
        ResendMessageHandler resendMessageHandler;

        // This array is for storagin callbacks
        private System.Delegate[] callbackTable = new System.Delegate[17];
        /// <summary>
        /// Matchmaking round counter, starting at 1 for the narrowest ranking window.
        /// OnJoinRandomFailed increments it after each failed round and resets it to 1 when it
        /// falls back to creating a room; CancelAutoMatchmaking also resets it.
        /// </summary>
        private int SearchTimes = 1;

        // Save player status
        PlayerStatus playerStatus = PlayerStatus.PLAYER_STATUS_OutGame;

        // ACK Id
        int ackId = -1;

        #region Unity Events

        /// <summary>
        /// Kept until a ConnectOptions with a non-null connectVersion replaces it in
        /// ConnectToNetwork(ConnectOptions).
        /// </summary>
        private const string defaultConnectVersion = "2.0";
        // Connect Version
        private string connectVersion = defaultConnectVersion;
        /// <summary>
        /// The public setter lets callers change it directly; Start logs the value only once, so
        /// later changes do not show in that log line.
        /// </summary>
        public string ConnectVersion { get { return connectVersion; } set { connectVersion = value; } }

        /// <summary>
        /// Called when the component is enabled.
        /// </summary>
        public override void OnEnable()
        {
            // The base call registers this object for PUN callbacks, as MonoBehaviourPunCallbacks
            // does on enable; without it none of the On... overrides below would be called.
            base.OnEnable();
            // Looked up again on every enable, so a ResendMessageHandler added while the component
            // was disabled is picked up on the next enable.
            resendMessageHandler = gameObject.GetComponent<ResendMessageHandler>();

            // ATTENTION: The loaded APP ID from file will overwrite the App ID in APP Setting.
            string punAppIdFromFile;
            string punVoiceAppidFromFile;
            // Runs on every enable, before any ConnectToNetwork call reads the settings through
            // ConnectUsingSettings; when ReadAppIdFromFile returns false the values already in the
            // settings asset are left as they are.
            if (PhotonNetworkUtility.ReadAppIdFromFile(out punAppIdFromFile, out punVoiceAppidFromFile))
            {
                // Update network app id
                Debug.Log("[PhotonNetworkManager][OnEnable] Set punAppIdFromFile: " + punAppIdFromFile);
                PhotonNetwork.PhotonServerSettings.AppSettings.AppIdRealtime = punAppIdFromFile;
                Debug.Log("[PhotonNetworkManager][OnEnable] Set punVoiceAppidFromFile: " + punVoiceAppidFromFile);
                PhotonNetwork.PhotonServerSettings.AppSettings.AppIdVoice = punVoiceAppidFromFile;
            }

            // Routes every raised Photon event to OnEvent, which forwards only the ones used for
            // unreliable messages.
            PhotonNetwork.NetworkingClient.EventReceived += OnEvent;
            PhotonNetwork.KeepAliveInBackground = 0;
        }

        /// <summary>
        /// Called when the component is disabled.
        /// </summary>
        public override void OnDisable()
        {
            // Removing the handler here balances the single += in OnEnable, so repeated enable and
            // disable cycles never leave more than one OnEvent subscription, and a disabled
            // manager delivers no unreliable messages.
            PhotonNetwork.NetworkingClient.EventReceived -= OnEvent;
            base.OnDisable();
        }

        /// <summary>
        /// Called by Unity when the object starts.
        /// </summary>
        void Start()
        {
            Debug.Log("PhotonNetworkManager version: " + Version + " connect version: " + ConnectVersion);

            /* Set Photon view id. */
            if (photonView != null)
            {
                // RPCs are routed by view ID, so every client must give this manager's PhotonView
                // the same fixed ID for RpcSynMessage and RpcSyncMessageAck to reach the matching
                // component on the other clients. Nothing is assigned if the PhotonView is
                // missing.
                photonView.ViewID = 1;
            }

            /* Set log level. */
            PhotonNetwork.LogLevel = PhotonNetwork.PhotonServerSettings.PunLogging;
            PhotonNetwork.NetworkingClient.LoadBalancingPeer.DebugOut = PhotonNetwork.PhotonServerSettings.AppSettings.NetworkLogging;
        }

        /// <summary>
        /// Called by Unity before destroying this object.
        /// </summary>
        void OnDestroy()
        {
            // Destroying the manager always requests a disconnect and puts playerStatus back to
            // OutGame, even when no connection was ever made.
            DisconnectFromNetwork();
        }
        #endregion

        #region Public Methods in Interface
        /// <summary>
        /// Re-assign network app Id. Should be called before network connecting and not in game.
        /// </summary>
        /// <param name="inAppId">The network service app ID.</param>
        public void ReAssignAppId(string inAppId)
        {
            // Null or empty IDs are rejected with an error log and leave the current setting
            // unchanged.
            if (string.IsNullOrEmpty(inAppId))
            {
                Debug.LogError("[PhotonNetworkManager][ReAssignAppId] Network app Id is empty.");
                return;
            }

            // Takes effect only on the next ConnectUsingSettings call, and OnEnable overwrites it
            // again on the next enable whenever the app ID file can be read.
            PhotonNetwork.PhotonServerSettings.AppSettings.AppIdRealtime = inAppId;
        }

        /// <summary>
        /// Re-assign network voice app Id. Should be called before network connecting and not in game.
        /// </summary>
        /// <param name="inVoiceId">The network service voice app ID.</param>
        public void ReAssignVoiceAppId(string inVoiceId)
        {
            // Same rule as ReAssignAppId: null or empty input is logged as an error and ignored.
            if (string.IsNullOrEmpty(inVoiceId))
            {
                Debug.LogError("[PhotonNetworkManager][ReAssignVoiceAppId] Voice app Id is empty.");
                return;
            }

            // As with the realtime ID, a readable app ID file replaces this value on the next
            // OnEnable.
            PhotonNetwork.PhotonServerSettings.AppSettings.AppIdVoice = inVoiceId;
        }

        /// <summary>
        /// Client connect to the network with the specified server.
        /// </summary>
        /// <param name="connectOptions">The connectOptions to specify the server connection way.</param>
        /// <returns>
        /// - true: connecting (Should wait for the completion of connecting and get the result from the callbacks).
        /// - false: unable to connect (Should retry later).
        /// </returns>
        public bool ConnectToNetwork(ConnectOptions connectOptions)
        {
            // A null options object falls back to the parameterless overload, which connects from
            // the settings file or, failing that, from the asset as it currently stands.
            if (connectOptions == null)
            {
                Debug.Log("[PhotonNetworkManager][ConnectToNetwork(ConnectOptions)] connectOptions is null. Call ConnectToNetwork() instead.");
                return ConnectToNetwork();
            }

            // When already connected, nothing below runs and the result is true without any
            // setting changing, so switching server or region needs DisconnectFromNetwork first.
            if (!IsConnected())
            {
                // Read server setting file
                string serverAddress = "";
                int port = 0;
                ServerId fixedRegion = ServerId.SERVER_ID_None;
                // Set custom connect version
                ConnectVersion = connectOptions.connectVersion == null ? connectVersion : connectOptions.connectVersion;

                // The settings file takes priority over connectOptions: the caller's serverId,
                // address and port are only consulted when ReadServerSettingsFromFile returns
                // false.
                if (PhotonNetworkUtility.ReadServerSettingsFromFile(out serverAddress, out port, out fixedRegion))
                {
                    // Read success
                    if  (fixedRegion != ServerId.SERVER_ID_None)
                    {
                        // Fixed region connection
                        string fixedRegionString = PhotonNetworkUtility.GetRegionFromServerId(fixedRegion);
                        Debug.Log("[PhotonNetworkManager][ConnectToNetwork] Connect to Photon Cloud: " + fixedRegionString);

                        // A region from the file is reached through the name server; Server is
                        // cleared and Port zeroed so GetConnectedServerId and OnConnectedToMaster
                        // classify the connection by CloudRegion rather than as self-hosted.
                        PhotonNetwork.PhotonServerSettings.AppSettings.UseNameServer = true;
                        PhotonNetwork.PhotonServerSettings.AppSettings.FixedRegion = fixedRegionString;
                        PhotonNetwork.PhotonServerSettings.AppSettings.Server = "";
                        PhotonNetwork.PhotonServerSettings.AppSettings.Port = 0;
                        // ConnectUsingSettings only starts the connection; true means the request
                        // was issued, and success or failure arrives later through
                        // OnConnectedToMaster or OnDisconnected.
                        return PhotonNetwork.ConnectUsingSettings();
                    }
                    else
                    {
                        // Self-host connection
                        PhotonNetwork.PhotonServerSettings.AppSettings.UseNameServer = false;
                        // Clearing FixedRegion while Server holds the file's address is the
                        // pattern GetConnectedServerId and OnConnectedToMaster read as
                        // SERVER_ID_Local. An empty address in the file would leave Server empty
                        // and the connection classified by CloudRegion instead.
                        PhotonNetwork.PhotonServerSettings.AppSettings.FixedRegion = "";
                        PhotonNetwork.PhotonServerSettings.AppSettings.Server = serverAddress;
                        PhotonNetwork.PhotonServerSettings.AppSettings.Port = port;
                        Debug.Log("[PhotonNetworkManager][ConnectToNetwork] Connect to local server (by configuration file): " + PhotonNetwork.PhotonServerSettings.AppSettings.Server);
                        return PhotonNetwork.ConnectUsingSettings();
                    }
                }
                else
                {
                    // Read failed means valid network setting file doesn't exist.
                    // ConnectToNetwork with parameter will use manual setting for connection
                    if (connectOptions.serverId == ServerId.SERVER_ID_None)
                    {
                        // SERVER_ID_None is refused in both cases, whether or not
                        // connectToTheMostPopularServer is set; each returns false before any
                        // setting is changed.
                        if (connectOptions.connectToTheMostPopularServer)
                        {
                            Debug.Log("[PhotonNetworkManager][ConnectToNetwork] Unsupported ConnectOptions (Connect to most popular region)!");
                            return false;
                        }
                        else
                        {
                            Debug.LogError("[PhotonNetworkManager][ConnectToNetwork] Invalid ConnectOptions (SERVER_ID_None with connectToTheMostPopularServer is false)!");
                            return false;
                        }
                    }

                    // SERVER_ID_Local and SERVER_ID_China both need a non-empty serverAddress and
                    // a positive port; for example, port 0 or -1 returns false before any setting
                    // is changed.
                    if (connectOptions.serverId == ServerId.SERVER_ID_Local)
                    {
                        // User must put server and port info in argument when connecting to local server
                        if (string.IsNullOrEmpty(connectOptions.serverAddress) || connectOptions.port <= 0)
                        {
                            Debug.LogError("[PhotonNetworkManager][ConnectToNetwork] Try to connect to local server but server address and port is empty!");
                            return false;
                        }

                        // Local server connect
                        PhotonNetwork.PhotonServerSettings.AppSettings.UseNameServer = false;
                        PhotonNetwork.PhotonServerSettings.AppSettings.FixedRegion = "";
                        PhotonNetwork.PhotonServerSettings.AppSettings.Server = connectOptions.serverAddress;
                        PhotonNetwork.PhotonServerSettings.AppSettings.Port = connectOptions.port;
                        Debug.Log("[PhotonNetworkManager][ConnectToNetwork] Connect to local server: " + PhotonNetwork.PhotonServerSettings.AppSettings.Server);
                        return PhotonNetwork.ConnectUsingSettings();
                    }
                    else if (connectOptions.serverId == ServerId.SERVER_ID_China)
                    {
                        // User must put server and port info in argument when connecting to self-host China server
                        // Self-host connection
                        if (string.IsNullOrEmpty(connectOptions.serverAddress) || connectOptions.port <= 0)
                        {
                            Debug.LogError("[PhotonNetworkManager][ConnectToNetwork] Try to connect to Photon China self host server but server address and port is empty!");
                            return false;
                        }

                        Debug.Log("[PhotonNetworkManager][ConnectToNetwork] Connect to Photon China self host server.");
                        // Configured exactly like the local case, so GetConnectedServerId and the
                        // ON_CONNECTED_TO_NETWORK_EX result report this connection as
                        // SERVER_ID_Local, since they look only at Server and FixedRegion.
                        PhotonNetwork.PhotonServerSettings.AppSettings.UseNameServer = false;
                        PhotonNetwork.PhotonServerSettings.AppSettings.FixedRegion = "";
                        PhotonNetwork.PhotonServerSettings.AppSettings.Server = connectOptions.serverAddress;
                        PhotonNetwork.PhotonServerSettings.AppSettings.Port = connectOptions.port;
                        return PhotonNetwork.ConnectUsingSettings();
                    }
                    else
                    {
                        // Convert the server id to a Photon region
                        string fixedRegionFromUser = PhotonNetworkUtility.GetRegionFromServerId(connectOptions.serverId);
                        Debug.Log("[PhotonNetworkManager][ConnectToNetwork] Connect to Photon Cloud: " + fixedRegionFromUser);

                        // Any other serverId is treated as a cloud region; the name server host is
                        // written into Server, but because FixedRegion is non-empty the connection
                        // is still classified by CloudRegion.
                        PhotonNetwork.PhotonServerSettings.AppSettings.UseNameServer = true;
                        PhotonNetwork.PhotonServerSettings.AppSettings.FixedRegion = fixedRegionFromUser;
                        PhotonNetwork.PhotonServerSettings.AppSettings.Server = "ns.exitgames.com";
                        PhotonNetwork.PhotonServerSettings.AppSettings.Port = 0;
                        return PhotonNetwork.ConnectUsingSettings();
                    }
                }
            }
            else
            {
                Debug.Log("[PhotonNetworkManager][ConnectToNetwork] Already connected!");
                return true;
            }
        }

        /// <summary>
        /// Client connect to the network (would connect to the fixed region if server setting file is valid).
        /// </summary>
        /// <returns>
        /// - true: connecting (Should wait for the completion of connecting and get the result from the callbacks).
        /// - false: unable to connect (Should retry later).
        /// </returns>
        public bool ConnectToNetwork()
        {
            // Same already-connected shortcut as the overload above: returns true and leaves every
            // setting unchanged.
            if (!IsConnected())
            {
                // Read server setting file
                string serverIP = "";
                int serverPort = 0;
                ServerId serverId = ServerId.SERVER_ID_None;

                // Without ConnectOptions the only sources are the settings file or the asset: a
                // file with a region goes through the name server, and a file without one connects
                // straight to its address and port.
                if (PhotonNetworkUtility.ReadServerSettingsFromFile(out serverIP, out serverPort, out serverId))
                {
                    // Read setting file success
                    if (serverId != ServerId.SERVER_ID_None)
                    {
                        // Fixed region
                        string fixedRegion = PhotonNetworkUtility.GetRegionFromServerId(serverId);
                        Debug.Log("[PhotonNetworkManager][ConnectToNetwork] Connect to Photon Cloud: " + fixedRegion);

                        PhotonNetwork.PhotonServerSettings.AppSettings.UseNameServer = true;
                        PhotonNetwork.PhotonServerSettings.AppSettings.FixedRegion = fixedRegion;
                        PhotonNetwork.PhotonServerSettings.AppSettings.Server = "";
                        PhotonNetwork.PhotonServerSettings.AppSettings.Port = 0;
                        return PhotonNetwork.ConnectUsingSettings();
                    }
                    else
                    {
                        // Specific server
                        Debug.Log("[PhotonNetworkManager][ConnectToNetwork] Connect to specific server");

                        PhotonNetwork.PhotonServerSettings.AppSettings.UseNameServer = false;
                        PhotonNetwork.PhotonServerSettings.AppSettings.FixedRegion = "";
                        PhotonNetwork.PhotonServerSettings.AppSettings.Server = serverIP;
                        PhotonNetwork.PhotonServerSettings.AppSettings.Port = serverPort;
                        return PhotonNetwork.ConnectUsingSettings();
                    }
                }
                else
                {
                    // Connect to Photon Cloud (Setting by Photon Server Settings)
                    Debug.Log("[PhotonNetworkManager][ConnectToNetwork] Connect to Photon Cloud by app setting.");
                    // Values written by an earlier ConnectToNetwork or ReAssign call stay on the
                    // shared settings object, so this branch connects with whatever mode was set
                    // last, not necessarily the asset's initial values.
                    return PhotonNetwork.ConnectUsingSettings();
                }
            }
            else
            {
                Debug.Log("[PhotonNetworkManager][ConnectToNetwork] Already connected!");
                return true;
            }
        }

        /// <summary>
        /// Disconnect from network.
        /// </summary>
        public void DisconnectFromNetwork()
        {
            Debug.Log("[PhotonNetworkManager][DisconnectFromNetwork] Disconnect from Photon Network!");
            // The disconnect is requested unconditionally. OnDisconnected later clears the room
            // cache and notifies listeners, while the status is reset here at once so
            // GetPlayerStatus is already correct before that callback arrives.
            PhotonNetwork.Disconnect();

            if (playerStatus != PlayerStatus.PLAYER_STATUS_OutGame)
            {
                Debug.Log("[PhotonNetworkManager][DisconnectFromNetwork] Current player status is " + playerStatus.ToString() + ". Change to PLAYER_STATUS_OutGame!");
                playerStatus = PlayerStatus.PLAYER_STATUS_OutGame;
            }
        }

        public bool JoinLobby(string lobbyName)
        {
            // Joins TypedLobby.Default; the result only says whether the request was sent.
            // OnJoinedLobby reports arrival, after which OnRoomListUpdate starts filling
            // cachedRoomList.
            return PhotonNetwork.JoinLobby(TypedLobby.Default);
        }

        public bool LeaveLobby(string lobbyName)
        {
            // Leaving triggers OnLeftLobby, which empties cachedRoomList.
            return PhotonNetwork.LeaveLobby();
        }

        public bool CreateGame(GameOptions options)
        {
            // Marks the player as entering a game; OnJoinedRoom moves this to InGame. If creation
            // fails, the status stays EnteringGame and only ON_CREATE_ROOM_FAIL is raised.
            playerStatus = PlayerStatus.PLAYER_STATUS_EnteringGame;

            RoomOptions roomOptions = new RoomOptions();
            // The cast to byte keeps only the low eight bits, so maxPlayers above 255 wraps; for
            // example 300 becomes 44, while values from 0 to 255 pass unchanged.
            roomOptions.MaxPlayers = (byte)options.maxPlayers;
            // Private games are hidden from lobby lists, so they never enter cachedRoomList, but
            // they can still be joined by exact name through JoinGame.
            roomOptions.IsVisible = !options.isPrivate;

            // Created without a TypedLobby and without the C0 to C2 ranking properties that
            // GetELOCreateRoomOptions adds, so the SQL filters from GetELOJoinRoomFilter cannot
            // match rooms made here.
            return PhotonNetwork.CreateRoom(options.gameName, roomOptions);
        }

        /// <summary>
        /// Rooms seen through lobby list updates, keyed by room name. It fills only while the
        /// client is in a lobby, and OnLeftLobby and OnDisconnected empty it because no further
        /// updates arrive after those.
        /// </summary>
        private Dictionary<string, RoomInfo> cachedRoomList = new Dictionary<string, RoomInfo>();

        /// <summary>
        /// Called by Photon when room list has been changed. 
        /// </summary>
        public override void OnRoomListUpdate(List<RoomInfo> roomList)
        {
            // Photon delivers only changed entries, so each one is merged: a room that is closed,
            // hidden or flagged RemovedFromList is dropped, and any other room is inserted or
            // replaces the older info. For example, receiving room A open and then A with IsOpen
            // false leaves A absent from the cache.
            foreach (RoomInfo info in roomList)
            {
                if (!info.IsOpen || !info.IsVisible || info.RemovedFromList)
                {
                    if (cachedRoomList.ContainsKey(info.Name))
                    {
                        cachedRoomList.Remove(info.Name);
                    }
                }
                else
                {
                    if (cachedRoomList.ContainsKey(info.Name))
                    {
                        cachedRoomList[info.Name] = info;
                    }
                    else
                    {
                        cachedRoomList.Add(info.Name, info);
                    }
                }
            }

            // Listeners are notified once per update batch, even when the batch changed nothing,
            // and must call GetGameList to read the result.
            Callback(NetworkCallbackId.ON_RECEIVED_GAMELIST_UPDATE);
        }

        /// <summary>
        /// Get game list.
        /// </summary>
        /// <param name="friendName">optional name stuff by friend</param>
        public string[] GetGameList(string friendName)
        {
            // Returns a fresh array of the current names, so later list updates do not alter it;
            // the order follows the dictionary and is not sorted, and an empty cache gives an
            // empty array.
            string[] gameNames = new string[cachedRoomList.Keys.Count];
            cachedRoomList.Keys.CopyTo(gameNames, 0);

            return gameNames;
        }

        public bool JoinGame(string gameName)
        {
            // Same status rule as CreateGame: EnteringGame until OnJoinedRoom, and a failed join
            // leaves it that way while ON_JOIN_ROOM_FAIL is raised.
            playerStatus = PlayerStatus.PLAYER_STATUS_EnteringGame;
            return PhotonNetwork.JoinRoom(gameName);
        }

        public bool JoinOrCreateRoom(GameOptions gameOptions, SearchOptions searchOption)
        {
            playerStatus = PlayerStatus.PLAYER_STATUS_EnteringGame;
            // Stored so that GetELOLobbyType below chooses between the ranking SQL lobby and the
            // default lobby from searchOption.RoomType.
            ELOSearchOptions = searchOption;
            ELOGameOptions = gameOptions;

            // PublishUserId makes each player's user ID visible to the others in the room. The
            // byte cast on maxPlayers wraps above 255, as in CreateGame.
            RoomOptions roomOptions = new RoomOptions { MaxPlayers = (byte)gameOptions.maxPlayers, PublishUserId = true };

            return PhotonNetwork.JoinOrCreateRoom(gameOptions.gameName, roomOptions, GetELOLobbyType());
        }

        public void ShutdownRoom()
        {
            // Closing first stops new joins. It only succeeds for the master client, but the room
            // changes below are applied either way.
            SetGameStatus(true);

            if (PhotonNetwork.CurrentRoom != null)
            {
                // Zero TTLs remove the room as soon as it is empty and drop leaving players at
                // once instead of keeping their slots for a rejoin. IsVisible false takes the room
                // out of lobby lists, and with it out of other clients' cachedRoomList.
                PhotonNetwork.CurrentRoom.EmptyRoomTtl = 0;
                PhotonNetwork.CurrentRoom.PlayerTtl = 0;
                PhotonNetwork.CurrentRoom.IsVisible = false;
            }
        }

        public void LeaveGame()
        {
            // Acts only inside a room. LeavingGame tells OnConnectedToMaster, which PUN calls
            // after returning to the master server, to raise ON_LEFT_GAME instead of the connect
            // callbacks.
            if (PhotonNetwork.InRoom)
            {
                PhotonNetwork.LeaveRoom();
                playerStatus = PlayerStatus.PLAYER_STATUS_LeavingGame;
            }
        }

        /// <summary>
        /// Auto matchmaking.
        /// </summary>
        /// <param name="gameOptions">game options should filled with game name, max player and game ranking.</param>
        /// <param name="SearchOptions">Search options for search time, retry time, and interval.</param>
        /// <returns>true for command accepted and searching room. false for invalid params or already matched or excess search times</returns>
        public bool StartAutoMatchmaking(GameOptions gameOptions, SearchOptions searchOption)
        {
            // Always returns true; the outcome arrives later through OnJoinedRoom, or through
            // OnJoinRandomFailed, which widens the search or creates a room.
            playerStatus = PlayerStatus.PLAYER_STATUS_EnteringGame;
            ELOSearchOptions = searchOption;
            ELOGameOptions = gameOptions;

            // A MatchMakingOptions of 0 runs the ranking search. Any other value skips it and
            // joins or creates the room named gameOptions.gameName in the default lobby, with no
            // ranking properties.
            if (searchOption.MatchMakingOptions == 0)
            {
                // The random join expects maxPlayers per room and uses the lobby from
                // GetELOLobbyType and the SQL filter built for the current SearchTimes round; a
                // failure lands in OnJoinRandomFailed.
                PhotonNetwork.JoinRandomRoom(null, (byte)gameOptions.maxPlayers, MatchmakingMode.RandomMatching, GetELOLobbyType(), GetELOJoinRoomFilter());
            }
            else
            {
                RoomOptions roomOptions = new RoomOptions { MaxPlayers = (byte)gameOptions.maxPlayers };
                PhotonNetwork.JoinOrCreateRoom(gameOptions.gameName, roomOptions, null);
            }
            return true;
        }

        /// <summary>
        /// Cancel auto matchmaking.
        /// </summary>
        /// <returns>true for cancel success or false (return true in any case)</returns>
        public bool CancelAutoMatchmaking()
        {
            // Resetting to 1 makes the next StartAutoMatchmaking start again from the narrowest
            // ranking window. LeaveGame acts only if a room was already joined.
            SearchTimes = 1;
            LeaveGame();
            return true;
        }

        /// <summary>
        /// Create a network object and init the transform.
        /// </summary>
        /// <param name="prefabName">The resource name of object prefab in Resources</param>
        /// <param name="networkObject">For output Id</param>
        /// <param name="isAvatar">True for avatar object.</param>
        /// <param name="parentPath">For avatar object, set the parent path</param>
        /// <returns>True for success, false for failed.</returns>
        public bool InstantiateNetworkObject(string prefabName, out GameObject networkObject,
            bool isAvatar = false, string parentPath = "")
        {
            // Spawned at the origin with no rotation in interest group 0, with parentPath as the
            // single instantiation data item, which the spawned object's PhotonView can read. The
            // object is also created on the other clients in the room, and the method reports true
            // in every case.
            networkObject = PhotonNetwork.Instantiate(prefabName, Vector3.zero, Quaternion.identity, 0, new object[] { parentPath });
            return true;
        }

        public void SendMessage(MessageInfo messageInfo, bool encrypt)
        {
            // No SendOptions means a plain RPC with no acknowledgement or resend tracking.
            SendMessage(messageInfo, null, encrypt);
        }

        public void SendMessage(MessageInfo messageInfo, SendOptions sendOptions, bool encrypt)
        {
            /* If connection fail, stop and return. */
            if (!IsConnected())
            {
                Debug.LogWarning("[PhotonNetworkManager][SendMessage] Can't send meesage due to disconnection with Photon!!!");
                return;
            }

            // RpcTarget.All includes the sending client, so a message sent to ALL also reaches
            // this client's own RpcSynMessage.
            RpcTarget target = RpcTarget.All;
            int targetPlayerNetworkId = -1;
            switch (messageInfo.targets)
            {
                case NetworkTargets.ALL:
                    target = RpcTarget.All;
                    break;
                case NetworkTargets.OTHERS:
                    target = RpcTarget.Others;
                    break;
                case NetworkTargets.SPECIFIC_PLAYER:
                    // An explicit targetPlayerNetworkId of 0 or more wins over targetPlayerId,
                    // which is looked up with GetPlayerNetworkId among the other players only.
                    if (messageInfo.targetPlayerNetworkId < 0)
                    {
                        if (string.IsNullOrEmpty(messageInfo.targetPlayerId))
                        {
                            Debug.Log("[PhotonNetworkManager][SendMessage] Send to specific player but player ID is null or empty");
                        }
                        else
                        {
                            targetPlayerNetworkId = GetPlayerNetworkId(messageInfo.targetPlayerId);
                        }
                    }
                    else
                    {
                        targetPlayerNetworkId = messageInfo.targetPlayerNetworkId;
                    }
                    break;
                default:
                    // An unknown targets value is logged and nothing is sent.
                    Debug.LogWarning("[PhotonNetworkManager][SendMessage] Invalid targets!!!");
                    return;
            }

            byte[] data = messageInfo.data;
            if(data == null)
            {
                // Null data becomes an empty array, so receivers always get a non-null byte array
                // and the RPC argument list keeps its shape.
                data = new byte[0];
            }

            // Without SendOptions the three-argument RpcSynMessage is called. With SendOptions,
            // two more arguments (the sender's actor number and the ack id) select the
            // five-argument overload, which replies with an acknowledgement.
            if (sendOptions == null)
            {
                /* RPC */
                if (messageInfo.targets == NetworkTargets.SPECIFIC_PLAYER)
                {
                    // -1 is both the initial value and the not-found result of GetPlayerNetworkId,
                    // so an empty player ID, an unknown ID or being outside a room all stop here
                    // without sending.
                    if(targetPlayerNetworkId == -1)
                    {
                        Debug.Log("[PhotonNetworkManager][SendMessage] Send to specific player but get invalid player network Id.");
                        return;
                    }
                    else
                    {
                        photonView.RpcSecure("RpcSynMessage", PhotonNetwork.CurrentRoom.GetPlayer(targetPlayerNetworkId), encrypt,
                        (int)messageInfo.targets, messageInfo.messageId, data);
                    }
                }
                else
                {
                    photonView.RpcSecure("RpcSynMessage", target, encrypt,
                        (int)messageInfo.targets, messageInfo.messageId, data);
                }
            }
            else
            {
                /* RPC with ACK. */
                List<int> actorIdList = PhotonNetworkUtility.FindTargetActorIdList(messageInfo);
                // Recipient actor numbers come from FindTargetActorIdList rather than from the
                // lookup above. An empty list sends nothing and also skips the final flush.
                if (actorIdList.Count > 0)
                {
                    // ackId starts at -1, so the first acknowledged message gets 0, the next 1,
                    // and so on. A resent message keeps its original ack id so that receivers'
                    // acks match the entry already registered, though the counter still advances.
                    ackId++;
                    int usedResentMessageAckId = sendOptions.isResentMessage ? sendOptions.resentMessageAckId : ackId;

                    /* Register resent message. */
                    resendMessageHandler.RegisterResentMessage(usedResentMessageAckId, messageInfo, sendOptions, actorIdList.ToArray(), encrypt);

                    // Registration happens before the RPC goes out, so the entry exists by the
                    // time RpcSyncMessageAck reports an ack for this id. For SPECIFIC_PLAYER only
                    // the first actor in the list is addressed.
                    if (messageInfo.targets == NetworkTargets.SPECIFIC_PLAYER)
                    {
                        /* RPC */
                        photonView.RpcSecure("RpcSynMessage", PhotonNetwork.CurrentRoom.GetPlayer(actorIdList[0]), encrypt,
                            (int)messageInfo.targets, messageInfo.messageId, data, PhotonNetwork.LocalPlayer.ActorNumber, usedResentMessageAckId);
                    }
                    else
                    {
                        /* RPC */
                        photonView.RpcSecure("RpcSynMessage", target, encrypt,
                            (int)messageInfo.targets, messageInfo.messageId, data, PhotonNetwork.LocalPlayer.ActorNumber, usedResentMessageAckId);
                    }
                }
                else
                {
                    return;
                }
            }
            // Flushes queued commands right away instead of waiting for PUN's next regular send,
            // so both RPC paths go out immediately; the early returns above skip this.
            PhotonNetwork.SendAllOutgoingCommands();
        }

        public void SendMessageUnreliable(MessageInfo messageInfo, bool encrypt)
        {
            // If connection fail, stop and return.
            if (!IsConnected())
            {
                Debug.LogWarning("[PhotonNetworkManager][SendMessageUnreliable] Can't send meesage due to disconnection with Photon!!!");
                return;
            }

            RaiseEventOptions raiseEventOptions = new RaiseEventOptions();
            // Events sent this way may be lost or arrive out of order, are neither acknowledged
            // nor resent, and are not flushed here, so they leave with PUN's next regular send.
            ExitGames.Client.Photon.SendOptions sendOptions = ExitGames.Client.Photon.SendOptions.SendUnreliable;
            sendOptions.Encrypt = encrypt;
            int targetPlayerNetworkId = -1;
            switch (messageInfo.targets)
            {
                case NetworkTargets.ALL:
                    // ReceiverGroup.All includes the sender, so an ALL message is also delivered
                    // to this client's OnEvent.
                    raiseEventOptions.Receivers = ReceiverGroup.All;
                    break;
                case NetworkTargets.OTHERS:
                    raiseEventOptions.Receivers = ReceiverGroup.Others;
                    break;
                case NetworkTargets.SPECIFIC_PLAYER:
                    if (messageInfo.targetPlayerNetworkId < 0)
                    {
                        if (string.IsNullOrEmpty(messageInfo.targetPlayerId))
                        {
                            Debug.Log("[PhotonNetworkManager][SendMessageUnreliable] Send to specific player but player Id is null or empty.");
                        }
                        else
                        {
                            targetPlayerNetworkId = GetPlayerNetworkId(messageInfo.targetPlayerId);
                        }
                    }
                    else
                    {
                        targetPlayerNetworkId = messageInfo.targetPlayerNetworkId;
                    }

                    // Same not-found rule as SendMessage: an empty ID, an unknown ID or being
                    // outside a room return here without raising anything.
                    if (targetPlayerNetworkId == -1)
                    {
                        Debug.Log("[PhotonNetworkManager][SendMessage] Send to specific player but get invalid player network Id.");
                        return;
                    }

                    raiseEventOptions.Receivers = ReceiverGroup.Others;
                    // The single recipient is named through TargetActors.
                    raiseEventOptions.TargetActors = new int[] { targetPlayerNetworkId };
                    break;
                default:
                    Debug.LogWarning("[PhotonNetworkManager][SendMessageUnreliable] Invalid targets!!!");
                    return;
            }

            byte[] data = messageInfo.data;
            if (data == null)
            {
                data = new byte[0];
            }

            // The message ID becomes the event code, so only IDs from 0 to 255 survive the byte
            // cast unchanged; for example 300 arrives as code 44. On the receiving side, OnEvent
            // forwards only codes accepted by NetworkMessageIdUtil.UnreliableMessageFilter.
            PhotonNetwork.RaiseEvent((byte)messageInfo.messageId, data, raiseEventOptions, sendOptions);
        }

        /// <summary>
        /// Each Start/Stop pair adds or removes a delegate in the callbackTable slot indexed by its
        /// NetworkCallbackId. Delegate.Combine on an empty slot stores the delegate itself, and
        /// removing the last one leaves null. The same delegate added twice is invoked twice until
        /// it is removed twice. The slot's delegate type must match the type the Callback overloads
        /// cast to, or the cast yields null and no listener runs.
        /// </summary>
        public void StartListenOnReceivedMessageEvent(System.Action<MessageInfo> callback) { this.callbackTable[(int)NetworkCallbackId.ON_RECEIVED_MESSAGE] = System.Delegate.Combine(this.callbackTable[(int)NetworkCallbackId.ON_RECEIVED_MESSAGE], callback); }
        public void StopListenOnReceivedMessageEvent(System.Action<MessageInfo> callback) { this.callbackTable[(int)NetworkCallbackId.ON_RECEIVED_MESSAGE] = System.Delegate.Remove(this.callbackTable[(int)NetworkCallbackId.ON_RECEIVED_MESSAGE], callback); }

        public void StartListenOnJoinedGameEvent(System.Action<PlayerInfo[]> callback) { this.callbackTable[(int)NetworkCallbackId.ON_JOINED_GAME] = System.Delegate.Combine(this.callbackTable[(int)NetworkCallbackId.ON_JOINED_GAME], callback); }
        public void StopListenOnJoinedGameEvent(System.Action<PlayerInfo[]> callback) { this.callbackTable[(int)NetworkCallbackId.ON_JOINED_GAME] = System.Delegate.Remove(this.callbackTable[(int)NetworkCallbackId.ON_JOINED_GAME], callback); }

        public void StartListenOnLeftGameEvent(System.Action callback) { this.callbackTable[(int)NetworkCallbackId.ON_LEFT_GAME] = System.Delegate.Combine(this.callbackTable[(int)NetworkCallbackId.ON_LEFT_GAME], callback); }
        public void StopListenOnLeftGameEvent(System.Action callback) { this.callbackTable[(int)NetworkCallbackId.ON_LEFT_GAME] = System.Delegate.Remove(this.callbackTable[(int)NetworkCallbackId.ON_LEFT_GAME], callback); }

        public void StartListenOnReceivedGameListUpdateEvent(System.Action callback) { this.callbackTable[(int)NetworkCallbackId.ON_RECEIVED_GAMELIST_UPDATE] = System.Delegate.Combine(this.callbackTable[(int)NetworkCallbackId.ON_RECEIVED_GAMELIST_UPDATE], callback); }
        public void StopListenOnReceivedGameListUpdateEvent(System.Action callback) { this.callbackTable[(int)NetworkCallbackId.ON_RECEIVED_GAMELIST_UPDATE] = System.Delegate.Remove(this.callbackTable[(int)NetworkCallbackId.ON_RECEIVED_GAMELIST_UPDATE], callback); }

        public void StartListenOnPlayerConnectedEvent(System.Action<PlayerInfo> callback) { this.callbackTable[(int)NetworkCallbackId.ON_PLAYER_CONNECTED] = System.Delegate.Combine(this.callbackTable[(int)NetworkCallbackId.ON_PLAYER_CONNECTED], callback); }
        public void StopListenOnPlayerConnectedEvent(System.Action<PlayerInfo> callback) { this.callbackTable[(int)NetworkCallbackId.ON_PLAYER_CONNECTED] = System.Delegate.Remove(this.callbackTable[(int)NetworkCallbackId.ON_PLAYER_CONNECTED], callback); }

        public void StartListenOnPlayerDisconnectedEvent(System.Action<PlayerInfo> callback) { this.callbackTable[(int)NetworkCallbackId.ON_PLAYER_DISCONNECTED] = System.Delegate.Combine(this.callbackTable[(int)NetworkCallbackId.ON_PLAYER_DISCONNECTED], callback); }
        public void StopListenOnPlayerDisconnectedEvent(System.Action<PlayerInfo> callback) { this.callbackTable[(int)NetworkCallbackId.ON_PLAYER_DISCONNECTED] = System.Delegate.Remove(this.callbackTable[(int)NetworkCallbackId.ON_PLAYER_DISCONNECTED], callback); }

        public void StartListenOnPlayerInfoChangedEvent(System.Action<int, PlayerInfo.DataType, object> callback) { this.callbackTable[(int)NetworkCallbackId.ON_PLAYER_INFO_CHANGED] = System.Delegate.Combine(this.callbackTable[(int)NetworkCallbackId.ON_PLAYER_INFO_CHANGED], callback); }
        public void StopListenOnPlayerInfoChangedEvent(System.Action<int, PlayerInfo.DataType, object> callback) { this.callbackTable[(int)NetworkCallbackId.ON_PLAYER_INFO_CHANGED] = System.Delegate.Remove(this.callbackTable[(int)NetworkCallbackId.ON_PLAYER_INFO_CHANGED], callback); }

        public void StartListenOnConnectedToNetworkEvent(System.Action<NetworkConnectionErrorCode> callback) { this.callbackTable[(int)NetworkCallbackId.ON_CONNECTED_TO_NETWORK] = System.Delegate.Combine(this.callbackTable[(int)NetworkCallbackId.ON_CONNECTED_TO_NETWORK], callback); }
        public void StopListenOnConnectedToNetworkEvent(System.Action<NetworkConnectionErrorCode> callback) { this.callbackTable[(int)NetworkCallbackId.ON_CONNECTED_TO_NETWORK] = System.Delegate.Remove(this.callbackTable[(int)NetworkCallbackId.ON_CONNECTED_TO_NETWORK], callback); }
        /// <summary>
        /// This overload takes a ConnectResults listener and uses a separate slot,
        /// ON_CONNECTED_TO_NETWORK_EX. OnConnectedToMaster fires both slots, the plain one first,
        /// so a caller registered on both hears about one connection twice.
        /// </summary>
        public void StartListenOnConnectedToNetworkEvent(System.Action<ConnectResults> callback) { this.callbackTable[(int)NetworkCallbackId.ON_CONNECTED_TO_NETWORK_EX] = System.Delegate.Combine(this.callbackTable[(int)NetworkCallbackId.ON_CONNECTED_TO_NETWORK_EX], callback); }
        public void StopListenOnConnectedToNetworkEvent(System.Action<ConnectResults> callback) { this.callbackTable[(int)NetworkCallbackId.ON_CONNECTED_TO_NETWORK_EX] = System.Delegate.Remove(this.callbackTable[(int)NetworkCallbackId.ON_CONNECTED_TO_NETWORK_EX], callback); }

        public void StartListenOnDisconnectedFromNetworkEvent(System.Action<NetworkConnectionErrorCode> callback) { this.callbackTable[(int)NetworkCallbackId.ON_DISCONNECTED_FROM_NETWORK] = System.Delegate.Combine(this.callbackTable[(int)NetworkCallbackId.ON_DISCONNECTED_FROM_NETWORK], callback); }
        public void StopListenOnDisconnectedFromNetworkEvent(System.Action<NetworkConnectionErrorCode> callback) { this.callbackTable[(int)NetworkCallbackId.ON_DISCONNECTED_FROM_NETWORK] = System.Delegate.Remove(this.callbackTable[(int)NetworkCallbackId.ON_DISCONNECTED_FROM_NETWORK], callback); }

        public void StartListenOnConnectionFailEvent(System.Action<NetworkConnectionErrorCode> callback) { this.callbackTable[(int)NetworkCallbackId.ON_CONNECTION_FAIL] = System.Delegate.Combine(this.callbackTable[(int)NetworkCallbackId.ON_CONNECTION_FAIL], callback); }
        public void StopListenOnConnectionFailEvent(System.Action<NetworkConnectionErrorCode> callback) { this.callbackTable[(int)NetworkCallbackId.ON_CONNECTION_FAIL] = System.Delegate.Remove(this.callbackTable[(int)NetworkCallbackId.ON_CONNECTION_FAIL], callback); }

        public void StartListenOnJoinRoomFailEvent(System.Action<NetworkConnectionErrorCode, string> callback) { this.callbackTable[(int)NetworkCallbackId.ON_JOIN_ROOM_FAIL] = System.Delegate.Combine(this.callbackTable[(int)NetworkCallbackId.ON_JOIN_ROOM_FAIL], callback); }
        public void StopListenOnJoinRoomFailEvent(System.Action<NetworkConnectionErrorCode, string> callback) { this.callbackTable[(int)NetworkCallbackId.ON_JOIN_ROOM_FAIL] = System.Delegate.Remove(this.callbackTable[(int)NetworkCallbackId.ON_JOIN_ROOM_FAIL], callback); }

        public void StartListenOnCreateRoomFailEvent(System.Action callback) { this.callbackTable[(int)NetworkCallbackId.ON_CREATE_ROOM_FAIL] = System.Delegate.Combine(this.callbackTable[(int)NetworkCallbackId.ON_CREATE_ROOM_FAIL], callback); }
        public void StopListenOnCreateRoomFailEvent(System.Action callback) { this.callbackTable[(int)NetworkCallbackId.ON_CREATE_ROOM_FAIL] = System.Delegate.Remove(this.callbackTable[(int)NetworkCallbackId.ON_CREATE_ROOM_FAIL], callback); }

        public void StartListenOnJoinedLobbyEvent(System.Action callback) { this.callbackTable[(int)NetworkCallbackId.ON_JOINED_LOBBY] = System.Delegate.Combine(this.callbackTable[(int)NetworkCallbackId.ON_JOINED_LOBBY], callback); }
        public void StopListenOnJoinedLobbyEvent(System.Action callback) { this.callbackTable[(int)NetworkCallbackId.ON_JOINED_LOBBY] = System.Delegate.Remove(this.callbackTable[(int)NetworkCallbackId.ON_JOINED_LOBBY], callback); }

        public void StartListenOnLeftLobbyEvent(System.Action callback) { this.callbackTable[(int)NetworkCallbackId.ON_LEFT_LOBBY] = System.Delegate.Combine(this.callbackTable[(int)NetworkCallbackId.ON_LEFT_LOBBY], callback); }
        public void StopListenOnLeftLobbyEvent(System.Action callback) { this.callbackTable[(int)NetworkCallbackId.ON_LEFT_LOBBY] = System.Delegate.Remove(this.callbackTable[(int)NetworkCallbackId.ON_LEFT_LOBBY], callback); }

        public void StartListenOnRoomPropertiesChangedEvent(System.Action<object> callback) { this.callbackTable[(int)NetworkCallbackId.ON_ROOM_PROPERTY_CHANGED] = System.Delegate.Combine(this.callbackTable[(int)NetworkCallbackId.ON_ROOM_PROPERTY_CHANGED], callback); }
        public void StopListenOnRoomPropertiesChangedEvent(System.Action<object> callback) { this.callbackTable[(int)NetworkCallbackId.ON_ROOM_PROPERTY_CHANGED] = System.Delegate.Remove(this.callbackTable[(int)NetworkCallbackId.ON_ROOM_PROPERTY_CHANGED], callback); }

        public void StartListenOnSwitchMasterClientToMeEvent(System.Action callback) { this.callbackTable[(int)NetworkCallbackId.ON_SWITCH_TO_MASTER_CLIENT] = System.Delegate.Combine(this.callbackTable[(int)NetworkCallbackId.ON_SWITCH_TO_MASTER_CLIENT], callback); }
        public void StopListenOnSwitchMasterClientToMeEvent(System.Action callback) { this.callbackTable[(int)NetworkCallbackId.ON_SWITCH_TO_MASTER_CLIENT] = System.Delegate.Remove(this.callbackTable[(int)NetworkCallbackId.ON_SWITCH_TO_MASTER_CLIENT], callback); }

        public bool IsConnected()
        {
            // IsConnectedAndReady indicates connecting to master server and not in game
            // However, it might be useful to know if the client is connected to some server (lobby or game).
            return PhotonNetwork.IsConnected;
        }

        public bool IsMasterClient()
        {
            return PhotonNetwork.IsMasterClient;
        }

        public int GetCurrentPlayerNumberInGame()
        {
            // PlayerList includes the local player, so a client alone in a room gets 1.
            return PhotonNetwork.PlayerList.Length;
        }

        public void SetPlayerInfo(PlayerInfo playerInfo)
        {
            Hashtable p;

            if (PhotonNetwork.LocalPlayer == null)
            {
                Debug.Log("[PhotonNetworkManager][SetPlayerInfo] PhotonNetwork.player is null.");
                p = PhotonNetworkUtility.CreatePlayerProperties(playerInfo);
            }
            else
            {
                // When a local player exists, both the info currently stored on it and the new
                // playerInfo go to CreatePlayerDiffProperties, and only the table it returns is
                // sent.
                p = PhotonNetworkUtility.CreatePlayerDiffProperties(PhotonNetworkUtility.GetPlayerInfoFromPhotonPlayer(PhotonNetwork.LocalPlayer), playerInfo);
            }
            // Other clients see the change through OnPlayerPropertiesUpdate, which turns each
            // recognized key into its own ON_PLAYER_INFO_CHANGED call; the local client is not
            // notified.
            PhotonNetwork.LocalPlayer.SetCustomProperties(p);
        }

        public PlayerInfo GetPlayerInfo()
        {
            return PhotonNetworkUtility.GetPlayerInfoFromPhotonPlayer(PhotonNetwork.LocalPlayer);
        }

        public PlayerInfo GetRemotePlayerInfo(int playerNetworkId)
        {
            Debug.Log(string.Format("[PhotonNetworkManager][GetRemotePlayerInfo] Player network id: {0}", playerNetworkId));

            if (CheckIsInRoom())
            {
                // Only other players are searched, so the local player's own actor number gives
                // null; GetPlayerInfo serves the local player.
                foreach (Player player in PhotonNetwork.PlayerListOthers)
                {
                    if (playerNetworkId == player.ActorNumber)
                    {
                        Debug.Log("[PhotonNetworkManager][GetRemotePlayerInfo] Found player, id: " + playerNetworkId);
                        return PhotonNetworkUtility.GetPlayerInfoFromPhotonPlayer(player);
                    }
                }
            }
            else
            {
                Debug.LogError("[PhotonNetworkManager][GetRemotePlayerInfo] Not in room");
            }

            // Reached both when not in a room and when no other player has this actor number; the
            // result is null in both cases.
            Debug.LogError(string.Format("[PhotonNetworkManager][GetRemotePlayerInfo] Player {0} not found.", playerNetworkId));
            return null;
        }

        public int GetPlayerNetworkId(string playerId)
        {
            if (CheckIsInRoom())
            {
                // Compares the playerId read from each other player's properties; the first match
                // wins and the local player is never returned. -1 means not in a room or not
                // found, which is the sentinel SendMessage checks for.
                foreach (Player player in PhotonNetwork.PlayerListOthers)
                {
                    PlayerInfo playerInfo = PhotonNetworkUtility.GetPlayerInfoFromPhotonPlayer(player);
                    if (playerId == playerInfo.playerId)
                    {
                        Debug.Log("[PhotonNetworkManager][GetPlayerNetworkId] Found network id: " + player.ActorNumber + " of player " + playerId);
                        return player.ActorNumber;
                    }
                }
            }

            return -1;
        }

        public bool SetGameStatus(bool isLocked)
        {
            if(PhotonNetwork.CurrentRoom == null)
            {
                Debug.Log("[PhotonNetworkManager] LockGame: Local player is not in any game!!!");
                return false;
            }

            if(!IsMasterClient())
            {
                Debug.Log("[PhotonNetworkManager] LockGame: Only master can lock/unlock game!!!");
                return false;
            }

            // Locked rooms reject new joins but keep their current players. Because
            // OnRoomListUpdate drops rooms that are not open, a locked room also leaves other
            // clients' cachedRoomList.
            PhotonNetwork.CurrentRoom.IsOpen = !isLocked;
            return true;
        }

        public PlayerStatus GetPlayerStatus()
        {
            return playerStatus;
        }

        public int GetRoundTripTime()
        {
            // Photon can only provide the current RTT to connect server
            if(IsConnected())
            {
                // Round-trip time in milliseconds to whichever server the client is currently
                // connected to; -1 signals no connection.
                return PhotonNetwork.GetPing();
            }
            return -1;
        }

        public int GetCurrentPlayerNumberOnServer()
        {
            // Counts players across the whole application as the server reports it, not just this
            // room; GetCurrentPlayerNumberInGame gives the room count.
            return PhotonNetwork.CountOfPlayers;
        }

        public ServerId GetConnectedServerId()
        {
            if(IsConnected())
            {
                // Same rule as OnConnectedToMaster: a non-empty Server with an empty FixedRegion
                // reads as SERVER_ID_Local, and anything else is mapped from the region the client
                // actually joined.
                if (!string.IsNullOrEmpty(PhotonNetwork.PhotonServerSettings.AppSettings.Server) &&
                    string.IsNullOrEmpty(PhotonNetwork.PhotonServerSettings.AppSettings.FixedRegion))
                {
                    // Self-host
                    return ServerId.SERVER_ID_Local;
                }
                else
                {
                    return PhotonNetworkUtility.GetServerIdFromRegion(PhotonNetwork.NetworkingClient.CloudRegion);
                }
            }
            return ServerId.SERVER_ID_None;
        }
        #endregion

        #region Callbacks of MonoBehaviourPunCallbacks
        public override void OnDisconnected(DisconnectCause cause)
        {
            Debug.Log("[PhotonNetworkManager][OnDisconnectedFromPhoton] Now this client is disconnected from Photon. Cause: " + cause.ToString());
            // The cached list would be stale after a disconnect, since no further lobby updates
            // arrive.
            cachedRoomList.Clear();
            playerStatus = PlayerStatus.PLAYER_STATUS_OutGame;
            // The status is forced to OutGame before listeners run, so a listener calling
            // GetPlayerStatus already sees the reset.
            Callback(NetworkCallbackId.ON_DISCONNECTED_FROM_NETWORK, PhotonNetworkUtility.PhotonDisconnectCauseToNetworkConnectionErrorCode(cause));
        }

        public override void OnConnectedToMaster()
        {
            Debug.Log("[PhotonNetworkManager][OnConnectedToMaster] Now this client is connected and could join a room.");
            // PUN calls this both after a first connection and after leaving a room. LeavingGame
            // (set by LeaveGame) or None selects the left-game notification, and any other status
            // is reported as a fresh connection. For example, LeaveGame followed by this callback
            // gives OutGame plus ON_LEFT_GAME and no connect callbacks.
            if (playerStatus == PlayerStatus.PLAYER_STATUS_LeavingGame || playerStatus == PlayerStatus.PLAYER_STATUS_None)
            {
                playerStatus = PlayerStatus.PLAYER_STATUS_OutGame;
                Callback(NetworkCallbackId.ON_LEFT_GAME);
            }
            else
            {
                Callback(NetworkCallbackId.ON_CONNECTED_TO_NETWORK, NetworkConnectionErrorCode.Success);
                // Self-hosted connections report SERVER_ID_Local; cloud ones map CloudRegion to a
                // ServerId.
                if (!string.IsNullOrEmpty(PhotonNetwork.PhotonServerSettings.AppSettings.Server) &&
                    string.IsNullOrEmpty(PhotonNetwork.PhotonServerSettings.AppSettings.FixedRegion))
                {
                    // Self-host
                    Callback(NetworkCallbackId.ON_CONNECTED_TO_NETWORK_EX, new ConnectResults(NetworkConnectionErrorCode.Success, ServerId.SERVER_ID_Local));
                }
                else
                {
                    Callback(NetworkCallbackId.ON_CONNECTED_TO_NETWORK_EX, new ConnectResults(NetworkConnectionErrorCode.Success, PhotonNetworkUtility.GetServerIdFromRegion(PhotonNetwork.NetworkingClient.CloudRegion)));
                }
            }
        }

        public override void OnJoinRandomFailed(short returnCode, string message)
        {
            Debug.Log("[PhotonNetworkManager][OnPhotonRandomJoinFailed] No random room available. Message: " + message);
            // Only the ranking search path calls JoinRandomRoom, so only that path lands here.
            // Each failure advances SearchTimes. When the counter reaches the configured
            // SearchTimes plus one, or at once for AccurateMatch rooms, it resets and a room
            // carrying the ranking properties is created instead.
            if (ELOSearchOptions.MatchMakingOptions == 0)
            {
                SearchTimes++;
                // With ELOSearchOptions.SearchTimes 3: round 1 fails and the counter becomes 2, so
                // the search retries with a wider window; round 2 fails and the counter becomes 3,
                // so it retries with only the rank lower bound; round 3 fails and the counter
                // becomes 4, which equals 3 plus 1, so a room is created.
                if (SearchTimes == ELOSearchOptions.SearchTimes + 1 || ELOSearchOptions.RoomType == ELOSearchOptions.AccurateMatch)
                {
                    SearchTimes = 1;
                    PhotonNetwork.CreateRoom(ELOGameOptions.gameName, GetELOCreateRoomOptions(), GetELOLobbyType());
                }
                else
                {
                    // StartAutoMatchmaking issues another JoinRandomRoom, whose failure comes back
                    // here with the larger SearchTimes, so the loop continues until a join
                    // succeeds or a room is created.
                    StartAutoMatchmaking(ELOGameOptions, ELOSearchOptions);
                }
            }
        }

        /// <summary>
        /// When leave room successfully, this is called OnConnectedToMaster.
        /// When join room failed, register the other lobby event simultaneously for more flex usage.
        /// </summary>
        public override void OnJoinRoomFailed(short returnCode, string message)
        {
            Debug.Log("[PhotonNetworkManager][OnJoinRoomFailed] error code: " + returnCode + ", error msg: " + message);
            // The Photon return code is mapped to this module's error code, and Photon's message
            // text is passed through unchanged.
            Callback(NetworkCallbackId.ON_JOIN_ROOM_FAIL, PhotonNetworkUtility.PhotonJoinRoomFailedErrorCodeToJoinRoomFailedErrorCode(returnCode), message);
        }

        /// <summary>
        /// When leave room successfully, this is called OnConnectedToMaster.
        /// When join room failed, register the other lobby event simultaneously for more flex usage.
        /// </summary>
        public override void OnCreateRoomFailed(short returnCode, string message)
        {
            Debug.Log("[PhotonNetworkManager][OnCreateRoomFailed] error code: " + returnCode + ", error msg: " + message);
            // No details are forwarded, so listeners only learn that creation failed; playerStatus
            // stays EnteringGame.
            Callback(NetworkCallbackId.ON_CREATE_ROOM_FAIL);
        }

        public override void OnJoinedLobby()
        {
            Debug.Log("[PhotonNetworkManager][OnJoinedLobby] Now this client is in the lobby.");
            // From here on, Photon sends room list changes to OnRoomListUpdate.
            Callback(NetworkCallbackId.ON_JOINED_LOBBY);
        }

        public override void OnLeftLobby()
        {
            Debug.Log("[PhotonNetworkManager][OnLeftLobby] This client left the lobby.");
            // Cleared because room list updates stop once the client is outside the lobby.
            cachedRoomList.Clear();
            Callback(NetworkCallbackId.ON_LEFT_LOBBY);
        }

        public override void OnJoinedRoom()
        {
            Debug.Log("[PhotonNetworkManager][OnJoinedRoom] Now this client is in a room. From here on, your game would be running.");
            // Set before listeners run, so the status is already InGame inside their callbacks.
            playerStatus = PlayerStatus.PLAYER_STATUS_InGame;

            // The list includes the local player, in PlayerList order.
            PlayerInfo[] playerList = GetCurrentPlayerInfoListInGame();
            Callback(NetworkCallbackId.ON_JOINED_GAME, playerList);
        }

        public override void OnLeftRoom()
        {
            // Only logs; the left-game notification waits for OnConnectedToMaster, which runs once
            // PUN is back on the master server.
            Debug.Log("[PhotonNetworkManager][OnLeftRoom]");
        }

        public override void OnPlayerEnteredRoom(Player newPlayer)
        {
            Debug.Log("[PhotonNetworkManager][OnPlayerEnteredRoom]");
            PlayerInfo playerInfoCallback = PhotonNetworkUtility.GetPlayerInfoFromPhotonPlayer(newPlayer);

            Callback(NetworkCallbackId.ON_PLAYER_CONNECTED, playerInfoCallback);
        }

        public override void OnPlayerLeftRoom(Player otherPlayer)
        {
            Debug.Log("[PhotonNetworkManager][OnPlayerLeftRoom]");
            // The leaving player's properties are still read from the Player object, so listeners
            // get that player's last known info.
            PlayerInfo playerInfoCallback = PhotonNetworkUtility.GetPlayerInfoFromPhotonPlayer(otherPlayer);
            Callback(NetworkCallbackId.ON_PLAYER_DISCONNECTED, playerInfoCallback);
        }

        public override void OnPlayerPropertiesUpdate(Player player, Hashtable props)
        {
            Debug.Log("[PhotonNetworkManager][OnPlayerPropertiesUpdate]");
            // Notification to player self is no need.
            if (player.IsLocal)
            {
                Debug.Log("[PhotonNetworkManager][OnPlayerPropertiesUpdate] Local player properties changed. Return.");
                return;
            }

            if (props != null)
            {
                Debug.Log(string.Format("[PhotonNetworkManager][OnPlayerPropertiesUpdate] Player {0} properties changed.", player.ActorNumber));

                // Each recognized key raises its own ON_PLAYER_INFO_CHANGED call, in this fixed
                // order, with the changed player's actor number; an update touching playerName and
                // wins raises two calls, playerName first. Keys not listed here are ignored.
                if (props.ContainsKey("playerId"))
                {
                    Callback(NetworkCallbackId.ON_PLAYER_INFO_CHANGED, player.ActorNumber, PlayerInfo.DataType.PlayerId, props["playerId"]);
                }

                if (props.ContainsKey("playerName"))
                {
                    Callback(NetworkCallbackId.ON_PLAYER_INFO_CHANGED, player.ActorNumber, PlayerInfo.DataType.PlayerName, props["playerName"]);
                }

                if (props.ContainsKey("playerOrgId"))
                {
                    Callback(NetworkCallbackId.ON_PLAYER_INFO_CHANGED, player.ActorNumber, PlayerInfo.DataType.PlayerOrgId, props["playerOrgId"]);
                }

                if (props.ContainsKey("ranking"))
                {
                    Callback(NetworkCallbackId.ON_PLAYER_INFO_CHANGED, player.ActorNumber, PlayerInfo.DataType.Ranking, props["ranking"]);
                }

                if (props.ContainsKey("wins"))
                {
                    Callback(NetworkCallbackId.ON_PLAYER_INFO_CHANGED, player.ActorNumber, PlayerInfo.DataType.Wins, props["wins"]);
                }

                if (props.ContainsKey("loses"))
                {
                    Callback(NetworkCallbackId.ON_PLAYER_INFO_CHANGED, player.ActorNumber, PlayerInfo.DataType.Loses, props["loses"]);
                }

                if (props.ContainsKey("isMute"))
                {
                    Callback(NetworkCallbackId.ON_PLAYER_INFO_CHANGED, player.ActorNumber, PlayerInfo.DataType.IsMute, props["isMute"]);
                }

                if (props.ContainsKey("picture"))
                {
                    Callback(NetworkCallbackId.ON_PLAYER_INFO_CHANGED, player.ActorNumber, PlayerInfo.DataType.Picture, props["picture"]);
                }

                if (props.ContainsKey("orderingOnLeaderboard"))
                {
                    Callback(NetworkCallbackId.ON_PLAYER_INFO_CHANGED, player.ActorNumber, PlayerInfo.DataType.OrderingOnLeaderboard, props["orderingOnLeaderboard"]);
                }

                if (props.ContainsKey("avatarId"))
                {
                    Callback(NetworkCallbackId.ON_PLAYER_INFO_CHANGED, player.ActorNumber, PlayerInfo.DataType.AvatarId, props["avatarId"]);
                }

                if (props.ContainsKey("vrPlatform"))
                {
                    Callback(NetworkCallbackId.ON_PLAYER_INFO_CHANGED, player.ActorNumber, PlayerInfo.DataType.VRPlatform, props["vrPlatform"]);
                }

                if (props.ContainsKey("isAccepted"))
                {
                    Callback(NetworkCallbackId.ON_PLAYER_INFO_CHANGED, player.ActorNumber, PlayerInfo.DataType.IsAccepted, props["isAccepted"]);
                }

                if (props.ContainsKey("isRoomOwner"))
                {
                    Callback(NetworkCallbackId.ON_PLAYER_INFO_CHANGED, player.ActorNumber, PlayerInfo.DataType.IsRoomOwner, props["isRoomOwner"]);
                }

                if (props.ContainsKey("customData"))
                {
                    // A non-null value of any type other than Dictionary<int, object> throws
                    // InvalidCastException here, and the keys checked after this one are then not
                    // reported for this update.
                    var customDataDic = (Dictionary<int, object>)props["customData"];
                    // The cast to object makes the generic argument object, matching the
                    // Action<int, PlayerInfo.DataType, object> listeners. Passing the dictionary
                    // type would make the delegate cast in Callback fail and skip every listener.
                    Callback(NetworkCallbackId.ON_PLAYER_INFO_CHANGED, player.ActorNumber, PlayerInfo.DataType.CustomData, (object)customDataDic);
                }

                if (props.ContainsKey("communityUserData"))
                {
                    Callback(NetworkCallbackId.ON_PLAYER_INFO_CHANGED, player.ActorNumber, PlayerInfo.DataType.CommunityUserData, props["communityUserData"]);
                }

                if (props.ContainsKey("captionLanguage"))
                {
                    Callback(NetworkCallbackId.ON_PLAYER_INFO_CHANGED, player.ActorNumber, PlayerInfo.DataType.CaptionLanguage, props["captionLanguage"]);
                }

                if (props.ContainsKey("isCaptionOrMeetingAvailable"))
                {
                    Callback(NetworkCallbackId.ON_PLAYER_INFO_CHANGED, player.ActorNumber, PlayerInfo.DataType.IsCaptionOrMeetingAvailable, props["isCaptionOrMeetingAvailable"]);
                }

                if (props.ContainsKey("isCaptionStarted"))
                {
                    Callback(NetworkCallbackId.ON_PLAYER_INFO_CHANGED, player.ActorNumber, PlayerInfo.DataType.IsCaptionStarted, props["isCaptionStarted"]);
                }
            }
        }

        public Dictionary<string, object> GetRoomProperties()
        {
            // Converts the current room's custom properties into a string-keyed dictionary; a
            // current room is needed.
            return PhotonNetworkUtility.GetRoomPropertyFromPhotonRoomProperty(PhotonNetwork.CurrentRoom.CustomProperties);
        }

        public void SetRoomProperties(Dictionary<string, object> roomProperties)
        {
            Hashtable roomPropertyPhoton = PhotonNetworkUtility.CreateRoomProperties(roomProperties);
            if (PhotonNetwork.CurrentRoom == null)
            {
                Debug.LogError("[PhotonNetworkManager][SetRoomProperties] CurrentRoom is null. Check if user is in room.");
                return;
            }
            // Sent and flushed at once; other clients receive the change through
            // OnRoomPropertiesUpdate.
            PhotonNetwork.CurrentRoom.SetCustomProperties(roomPropertyPhoton);
            PhotonNetwork.SendAllOutgoingCommands();
        }

        public override void OnRoomPropertiesUpdate(Hashtable propertiesThatChanged)
        {
            Debug.Log("[PhotonNetworkManager][OnRoomPropertiesUpdate]");

            if (propertiesThatChanged != null)
            {
                Dictionary<string, object> properties = new Dictionary<string, object>();

                foreach (System.Collections.DictionaryEntry entry in propertiesThatChanged)
                {
                    // Keys that are not strings are skipped and values pass through as they are.
                    // The source is a hashtable, so keys are unique and Add cannot throw.
                    string key = entry.Key as string;
                    if (key != null)
                    {
                        properties.Add(key, entry.Value);
                    }
                }

                // Cast to object so the generic Callback matches the Action<object> listeners
                // registered for this slot.
                Callback(NetworkCallbackId.ON_ROOM_PROPERTY_CHANGED, (object)properties);
            }
        }

        public override void OnMasterClientSwitched(Player newMasterClient)
        {
            Debug.Log("[PhotonNetworkManager][OnMasterClientSwitched]");

            // Only a switch to the local player is reported; another client becoming master raises
            // nothing.
            if(newMasterClient.IsLocal)
            {
                Debug.Log("[PhotonNetworkManager][OnMasterClientSwitched] Now I am the master client.");
                Callback(NetworkCallbackId.ON_SWITCH_TO_MASTER_CLIENT);
            }
        }
        #endregion

        #region Private Methods and Callback (Auto Matchmaking)
        private string GetELOJoinRoomFilter()
        {
            string sqlLobbyFilter = string.Empty;
            // The ranking window grows each round: Ranking plus or minus SearchGap times
            // SearchTimes, with the lower bound clamped at 0. For example, Ranking 1000 and
            // SearchGap 50 give 950 to 1050 in round 1 and 900 to 1100 in round 2, while Ranking
            // 20 gets a lower bound of 0.
            int maxRoomRanking = ELOSearchOptions.Ranking + ELOSearchOptions.SearchGap * SearchTimes;
            int minRoomRanking = ELOSearchOptions.Ranking - ELOSearchOptions.SearchGap * SearchTimes;
            if (minRoomRanking < 0)
            {
                minRoomRanking = 0;
            }

            // Round 1 accepts rooms of either FastMatch or AccurateMatch type inside the window,
            // for example C0 = g AND ( C1 = f OR C1 = a ) AND C2 >= 950 AND C2 <= 1050, with every
            // token joined by single spaces.
            if (SearchTimes == 1)
            {
                sqlLobbyFilter = string.Join(" ", new string[] {
                            "C0", "=", ELOSearchOptions.GameType.ToString(), "AND",
                            "(", "C1", "=", ELOSearchOptions.FastMatch.ToString(), "OR",
                            "C1", "=", ELOSearchOptions.AccurateMatch.ToString(), ")", "AND",
                            "C2", ">=", minRoomRanking.ToString(), "AND", "C2", "<=", (maxRoomRanking).ToString() });
            }
            else
            {
                // The last round drops the ranking range, keeping only C2 >= 0 and FastMatch
                // rooms, while middle rounds use FastMatch rooms with the widened window. When the
                // configured SearchTimes is 1, the round-1 form is used, because that check comes
                // first.
                if (SearchTimes == ELOSearchOptions.SearchTimes)
                {
                    sqlLobbyFilter = string.Join(" ", new string[] { "C0", "=",
                                ELOSearchOptions.GameType.ToString(), "AND", "C1", "=",
                                ELOSearchOptions.FastMatch.ToString(), "AND",
                                "C2", ">=", "0" });

                }
                else
                {
                    sqlLobbyFilter = string.Join(" ", new string[] { "C0", "=",
                                ELOSearchOptions.GameType.ToString(), "AND", "C1", "=",
                                ELOSearchOptions.FastMatch.ToString(), "AND",
                                "C2", ">=", minRoomRanking.ToString(), "AND", "C2", "<=", (maxRoomRanking).ToString() });
                }
            }
            Debug.Log("Current Join Method ---     " + SearchTimes.ToString() + "     ---");
            Debug.Log(sqlLobbyFilter);
            return sqlLobbyFilter;
        }

        private RoomOptions GetELOCreateRoomOptions()
        {
            RoomOptions roomOptions = new RoomOptions { MaxPlayers = (byte)ELOGameOptions.maxPlayers };
            // C0, C1 and C2 hold game type, room type and ranking, the columns the SQL filters
            // above compare. Listing them in CustomRoomPropertiesForLobby exposes them to the
            // lobby, which the filters need in order to see them.
            roomOptions.CustomRoomProperties = new ExitGames.Client.Photon.Hashtable {
                { "C0", ELOSearchOptions.GameType }, { "C1", ELOSearchOptions.RoomType },{ "C2", ELOSearchOptions.Ranking } };
            roomOptions.CustomRoomPropertiesForLobby = new string[] { "C0", "C1", "C2" };

            return roomOptions;
        }

        private TypedLobby GetELOLobbyType()
        {
            TypedLobby lobby = new TypedLobby();
            // FastMatch and AccurateMatch room types use the SQL lobby named RankingLobby, where
            // the filters and the C0 to C2 properties apply; any other room type gets a TypedLobby
            // left at its defaults.
            if (ELOSearchOptions.RoomType == ELOSearchOptions.FastMatch ||
                    ELOSearchOptions.RoomType == ELOSearchOptions.AccurateMatch)
            {
                lobby.Name = "RankingLobby";
                lobby.Type = LobbyType.SqlLobby;
            }

            return lobby;
        }

        public PlayerInfo[] GetCurrentPlayerInfoListInGame()
        {
            // An empty PlayerList gives an empty array rather than null.
            if (PhotonNetwork.PlayerList.Length == 0)
            {
                Debug.Log("[PhotonNetworkManager] There is no any player in the room!!");
                return new PlayerInfo[0];
            }

            PlayerInfo[] playerList = new PlayerInfo[PhotonNetwork.PlayerList.Length];

            for (int i = 0; i < PhotonNetwork.PlayerList.Length; ++i)
            {
                // The array is sized from the first read of PlayerList, and each element is
                // converted through the same reader used for single-player lookups.
                playerList[i] = PhotonNetworkUtility.GetPlayerInfoFromPhotonPlayer(PhotonNetwork.PlayerList[i]);
            }

            return playerList;
        }

        private void CallbackDisconnectCause(DisconnectCause cause)
        {
            // Reports a failed connection through both connect slots, mapping the Photon cause to
            // an error code and using SERVER_ID_None since no server was reached.
            Callback(NetworkCallbackId.ON_CONNECTED_TO_NETWORK, PhotonNetworkUtility.PhotonDisconnectCauseToNetworkConnectionErrorCode(cause));
            Callback(NetworkCallbackId.ON_CONNECTED_TO_NETWORK_EX, new ConnectResults(PhotonNetworkUtility.PhotonDisconnectCauseToNetworkConnectionErrorCode(cause), ServerId.SERVER_ID_None));
        }

        private void Callback(NetworkCallbackId id)
        {
            // Received messages are not logged, which keeps per-message traffic out of the log;
            // every other callback id is logged.
            if (id != NetworkCallbackId.ON_RECEIVED_MESSAGE)
            {
                Debug.Log("[PhotonNetworkManager] Callback to " + id);
            }

            // The as cast yields null both for an empty slot and for a slot holding a different
            // delegate type, so in either case nothing is invoked. Listeners run synchronously in
            // registration order, and an exception in one stops the rest.
            var action = this.callbackTable[(int)id] as System.Action;
            if (action != null)
            {
                action();
            }
        }

        private void Callback<T>(NetworkCallbackId id, T param)
        {
            if (id != NetworkCallbackId.ON_RECEIVED_MESSAGE)
            {
                Debug.Log("[PhotonNetworkManager] Callback to " + id);
            }

            // T is inferred from the argument at each call site, so the argument's static type
            // must equal the listener's parameter type exactly; this is why
            // OnPlayerPropertiesUpdate and OnRoomPropertiesUpdate cast to object.
            var action = this.callbackTable[(int)id] as System.Action<T>;
            if (action != null)
            {
                action(param);
            }
        }

        private void Callback<T1, T2>(NetworkCallbackId id, T1 param1, T2 param2)
        {
            if (id != NetworkCallbackId.ON_RECEIVED_MESSAGE)
            {
                Debug.Log("[PhotonNetworkManager] Callback to " + id);
            }

            // Used by ON_JOIN_ROOM_FAIL, whose listeners take an error code and Photon's message.
            var action = this.callbackTable[(int)id] as System.Action<T1, T2>;
            if (action != null)
            {
                action(param1, param2);
            }
        }

        private void Callback<T1, T2, T3>(NetworkCallbackId id, T1 param1, T2 param2, T3 param3)
        {
            if (id != NetworkCallbackId.ON_RECEIVED_MESSAGE)
            {
                Debug.Log("[PhotonNetworkManager] Callback to " + id);
            }

            // Used by ON_PLAYER_INFO_CHANGED with actor number, data type and value.
            var action = this.callbackTable[(int)id] as System.Action<T1, T2, T3>;
            if (action != null)
            {
                action(param1, param2, param3);
            }
        }
        #endregion

        #region Network Setting File
        /// <summary>
        /// Is the network setting files valid.
        /// </summary>
        /// <returns>True for file vaild, false for file invaild.</returns>
        public bool IsNetworkSettingFilesValid()
        {
            /* Check AppId.txt */
            if (!PhotonNetworkUtility.IsAppIdFileVaild())
            {
                Debug.Log("[PhotonNetworkManager][IsNetworkSettingFilesValid] AppId setting file is invalid.");
                // The app ID file is checked first; when it fails, the server settings file is not
                // checked at all.
                return false;
            }

            // Check PunServerSetting.txt
            if (!PhotonNetworkUtility.IsServerSettingsFileValid())
            {
                Debug.Log("[PhotonNetworkManager][IsNetworkSettingFilesValid] Server setting file is invalid.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Is the network setting files exist.
        /// </summary>
        /// <returns>True for both files are exist.</returns>
        public bool IsNetworkSettingFilesExist()
        {
            // Checks existence only: both files must be present, but their contents are not read;
            // IsNetworkSettingFilesValid checks contents.
            if (!PhotonNetworkUtility.IsAppIdFileExist())
            {
                return false;
            }

            if (!PhotonNetworkUtility.IsServerSettingsFileExist())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Create 2 network setting file templates (Interface).
        /// </summary>
        public void CreateNetworkSettingFilesTemplate()
        {
            PhotonNetworkUtility.CreateAppIdFileTemplate();
            PhotonNetworkUtility.CreateServerSettingFileTemplate();
        }

        /// <summary>
        /// Open the network setup guide document (.mht)
        /// </summary>
        public void OpenNetworkSetupGuide()
        {
            // The guide is expected in the folder one level above Application.dataPath.
            Application.OpenURL(Application.dataPath + "/../" + "LocalServerSetupGuide.mht");
        }

        /// <summary>
        /// Check local player is in game room or not
        /// </summary>
        /// <returns>Return true if in game room</returns>
        public bool CheckIsInRoom()
        {
            return (PhotonNetwork.InRoom);
        }

        public void ApplicationQuit()
        {
            PhotonNetwork.ApplicationQuit();
        }

        public bool GetRoomUserNumbers(string roomId, out int maxUsers, out int currentUsers)
        {
            maxUsers = 0;
            currentUsers = 0;

            // Answers from the lobby cache only, so the room must have appeared in a list update
            // and still be open and visible; otherwise both outputs stay 0 and false is returned.
            if (cachedRoomList != null && cachedRoomList.ContainsKey(roomId))
            {
                maxUsers = cachedRoomList[roomId].MaxPlayers;
                currentUsers = cachedRoomList[roomId].PlayerCount;

                return true;
            }

            return false;
        }

        #endregion

        #region RPC Message Methods
        [PunRPC]
        private void RpcSynMessage(int targets, int messageId, byte[] data)
        {
            // Sender and target player are not carried in the message, so MessageInfo gets an
            // empty player ID and -1, and listeners cannot tell who sent it.
            MessageInfo messageInfo = new MessageInfo((NetworkTargets)targets, messageId, data, "", -1);
            Callback(NetworkCallbackId.ON_RECEIVED_MESSAGE, messageInfo);
        }

        [PunRPC]
        private void RpcSynMessage(int targets, int messageId, byte[] data, int senderActorId, int ackId)
        {
            // Delivers to listeners first, then sends the ack straight back to the sender named in
            // the message, with this client's actor number, so the sender's ResendMessageHandler
            // can mark this recipient done for ackId.
            RpcSynMessage(targets, messageId, data);
            photonView.RPC("RpcSyncMessageAck", PhotonNetwork.CurrentRoom.GetPlayer(senderActorId), PhotonNetwork.LocalPlayer.ActorNumber, ackId);
        }

        [PunRPC]
        private void RpcSyncMessageAck(int senderActorId, int ackId)
        {
            // Runs on the original sender; the pair of ackId and responding actor identifies which
            // registered message and which recipient to clear.
            resendMessageHandler.SetReceivedAck(ackId, senderActorId);
        }
        #endregion

        #region Photon Events
        public void OnEvent(EventData photonEvent)
        {
            // EventReceived delivers every Photon event, including ones PUN raises itself, so only
            // codes accepted by the filter are forwarded and all others are ignored here.
            if (NetworkMessageIdUtil.UnreliableMessageFilter(photonEvent.Code))
            {
                // Targets is always reported as OTHERS whatever receiver group was used, and
                // CustomData that is not a byte array arrives as null data.
                MessageInfo messageInfo = new MessageInfo(NetworkTargets.OTHERS, photonEvent.Code, photonEvent.CustomData as byte[], "", -1);
                Callback(NetworkCallbackId.ON_RECEIVED_MESSAGE, messageInfo);
            }
        }
        #endregion
    }
}
