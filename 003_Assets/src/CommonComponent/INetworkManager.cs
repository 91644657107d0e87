using System.Collections.Generic;
using UnityEngine;

namespace CommonComponent
{
    /// <summary> A network solution (e.g. Photon): connection, lobby and rooms, players, messages and their events. </summary>
    public interface INetworkManager
    {
        void ApplicationQuit();
        bool CancelAutoMatchmaking();
        bool CheckIsInRoom();
        /// <summary>
        /// The overload without arguments takes no ConnectOptions; both report whether the request
        /// was made.
        /// </summary>
        bool ConnectToNetwork(ConnectOptions connectOptions);
        bool ConnectToNetwork();
        bool CreateGame(GameOptions options);
        /// <summary>
        /// The setting files can be created from a template here, then checked with
        /// IsNetworkSettingFilesExist and IsNetworkSettingFilesValid.
        /// </summary>
        void CreateNetworkSettingFilesTemplate();
        void DisconnectFromNetwork();
        ServerId GetConnectedServerId();
        PlayerInfo[] GetCurrentPlayerInfoListInGame();
        int GetCurrentPlayerNumberInGame();
        int GetCurrentPlayerNumberOnServer();
        PlayerInfo GetPlayerInfo();
        int GetPlayerNetworkId(string playerId);
        PlayerStatus GetPlayerStatus();
        PlayerInfo GetRemotePlayerInfo(int playerNetworkId);
        Dictionary<string, object> GetRoomProperties();
        bool GetRoomUserNumbers(string roomId, out int maxUsers, out int currentUsers);
        int GetRoundTripTime();
        /// <summary>
        /// isAvatar and parentPath are optional; with the defaults, only the prefab name is needed.
        /// </summary>
        bool InstantiateNetworkObject(string prefabName, out GameObject networkObject, bool isAvatar = false, string parentPath = "");
        bool IsConnected();
        bool IsMasterClient();
        bool IsNetworkSettingFilesExist();
        bool IsNetworkSettingFilesValid();
        bool JoinGame(string gameName);
        bool JoinLobby(string lobbyName);
        bool JoinOrCreateRoom(GameOptions gameOptions, SearchOptions searchOption);
        void LeaveGame();
        bool LeaveLobby(string lobbyName);
        void OpenNetworkSetupGuide();
        /// <summary>
        /// The encrypt flag is passed with each message; SendMessageUnreliable is the unreliable
        /// variant of the same call.
        /// </summary>
        void SendMessage(MessageInfo messageInfo, bool encrypt);
        void SendMessage(MessageInfo messageInfo, SendOptions sendOptions, bool encrypt);
        void SendMessageUnreliable(MessageInfo messageInfo, bool encrypt);
        bool SetGameStatus(bool isLocked);
        void SetPlayerInfo(PlayerInfo playerInfo);
        void SetRoomProperties(Dictionary<string, object> roomProperties);
        void ShutdownRoom();
        bool StartAutoMatchmaking(GameOptions gameOptions, SearchOptions searchOption);
        /// <summary>
        /// Pair each StartListenOn call with the StopListenOn call of the same event, passing the
        /// same callback.
        /// </summary>
        void StartListenOnConnectedToNetworkEvent(System.Action<NetworkConnectionErrorCode> callback);
        /// <summary>
        /// This overload differs from the one above only in the callback type. A lambda needs a
        /// typed parameter, e.g. (ConnectResults r) =&gt; ..., or the call is ambiguous.
        /// </summary>
        void StartListenOnConnectedToNetworkEvent(System.Action<ConnectResults> callback);
        void StartListenOnConnectionFailEvent(System.Action<NetworkConnectionErrorCode> callback);
        void StartListenOnCreateRoomFailEvent(System.Action callback);
        void StartListenOnDisconnectedFromNetworkEvent(System.Action<NetworkConnectionErrorCode> callback);
        void StartListenOnJoinRoomFailEvent(System.Action<NetworkConnectionErrorCode, string> callback);
        void StartListenOnJoinedGameEvent(System.Action<PlayerInfo[]> callback);
        void StartListenOnJoinedLobbyEvent(System.Action callback);
        void StartListenOnLeftGameEvent(System.Action callback);
        void StartListenOnLeftLobbyEvent(System.Action callback);
        void StartListenOnPlayerConnectedEvent(System.Action<PlayerInfo> callback);
        void StartListenOnPlayerDisconnectedEvent(System.Action<PlayerInfo> callback);
        void StartListenOnPlayerInfoChangedEvent(System.Action<int, PlayerInfo.DataType, object> callback);
        void StartListenOnReceivedGameListUpdateEvent(System.Action callback);
        void StartListenOnReceivedMessageEvent(System.Action<MessageInfo> callback);
        void StartListenOnRoomPropertiesChangedEvent(System.Action<object> callback);
        void StartListenOnSwitchMasterClientToMeEvent(System.Action callback);
        /// <summary>
        /// The same rule applies here: the callback type picks between the two Stop overloads.
        /// </summary>
        void StopListenOnConnectedToNetworkEvent(System.Action<NetworkConnectionErrorCode> callback);
        void StopListenOnConnectedToNetworkEvent(System.Action<ConnectResults> callback);
        void StopListenOnConnectionFailEvent(System.Action<NetworkConnectionErrorCode> callback);
        void StopListenOnCreateRoomFailEvent(System.Action callback);
        void StopListenOnDisconnectedFromNetworkEvent(System.Action<NetworkConnectionErrorCode> callback);
        void StopListenOnJoinRoomFailEvent(System.Action<NetworkConnectionErrorCode, string> callback);
        void StopListenOnJoinedGameEvent(System.Action<PlayerInfo[]> callback);
        void StopListenOnJoinedLobbyEvent(System.Action callback);
        void StopListenOnLeftGameEvent(System.Action callback);
        void StopListenOnLeftLobbyEvent(System.Action callback);
        void StopListenOnPlayerConnectedEvent(System.Action<PlayerInfo> callback);
        void StopListenOnPlayerDisconnectedEvent(System.Action<PlayerInfo> callback);
        void StopListenOnPlayerInfoChangedEvent(System.Action<int, PlayerInfo.DataType, object> callback);
        void StopListenOnReceivedGameListUpdateEvent(System.Action callback);
        void StopListenOnReceivedMessageEvent(System.Action<MessageInfo> callback);
        void StopListenOnRoomPropertiesChangedEvent(System.Action<object> callback);
        void StopListenOnSwitchMasterClientToMeEvent(System.Action callback);
    }
}
