using UnityEngine;
using CommonComponent;
using VRMeeting.Events.AppEvents;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Multiplayer;

namespace VRMeeting.States.AppStates
{
    /// <summary>
    /// Joins or creates the meeting room. Success leads to the online room state. Any join, create
    /// or server failure leads to room disconnection.
    /// </summary>
    public class VRMeetingRoomConnectionState : IState
    {
        private bool isStateExiting;

        public override void EnterState()
        {
            Debug.Log("[VRMeetingRoomConnectionState][EnterState][Enter]");
            isStateExiting = false;

            EventBus.StartListeningEvent<PlayerJoinedRoomEvent>(OnPlayerJoinedRoom);
            EventBus.StartListeningEvent<PlayerJoinRoomFailedEvent>(OnPlayerJoinRoomFailed);
            EventBus.StartListeningEvent<PlayerCreateRoomFailedEvent>(OnPlayerCreateRoomFailed);
            EventBus.StartListeningEvent<DisconnectedToServerEvent>(OnDisconnectedToServer);

            // The room's avatars, mine and the other players', from the room's join on (the online room's exit stops both).
            VRMeetingAvatarSpawnLocationManager.instance.StartListeningPlayerJoinedRoomEvents();
            VRMeetingAvatarManager.instance.StartSyncOtherPlayersAvatars();

            // Same room name as the one checked in the lobby by the server connection state.
            string roomName = VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.RoomId + "_" +
                              ManagerComponent<WebRequestManager>.Instance.GetCurrentSelectedLoginServerLocation().ToString();
            // The token is appended with no separator. Example: room id "R1", location "US" and
            // token "T" give "R1_UST_v2".
            roomName += VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            roomName += "_v2";

            int maxPlayerNum = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.maxNumberCanJoin;
            // A zero or negative limit from the file room falls back to the multiplayer manager's
            // MaxCapacity.
            if (maxPlayerNum <= 0)
            {
                maxPlayerNum = VRMeetingMultiplayerManager.instance.MaxCapacity;
            }

            Debug.Log("[VRMeetingRoomConnectionState][EnterState] Join room " + SyncStringUtils.GetHideString(roomName, 3) + ", max players: " + maxPlayerNum);
            // Listeners are added above, before the join starts, so an early join or failure
            // result still reaches this state.
            VRMeetingMultiplayerManager.instance.JoinOrCreateRoom(roomName, true, maxPlayerNum, 1);

            Debug.Log("[VRMeetingRoomConnectionState][EnterState][Leave]");
        }

        public override void ExitState()
        {
            isStateExiting = true;
            EventBus.StopListeningEvent<PlayerJoinedRoomEvent>(OnPlayerJoinedRoom);
            EventBus.StopListeningEvent<PlayerJoinRoomFailedEvent>(OnPlayerJoinRoomFailed);
            EventBus.StopListeningEvent<PlayerCreateRoomFailedEvent>(OnPlayerCreateRoomFailed);
            EventBus.StopListeningEvent<DisconnectedToServerEvent>(OnDisconnectedToServer);
        }

        public override void UpdateState()
        {
        }

        private void OnPlayerJoinedRoom(PlayerJoinedRoomEvent theEvent)
        {
            // Events after exit has begun are ignored, so a late join or failure cannot override a
            // state change already requested.
            if (isStateExiting) return;
            Debug.Log("[VRMeetingRoomConnectionState][OnPlayerJoinedRoom] Players in room: " + theEvent.usersId.Length);
            GotoOnlineRoomState();
        }

        private void OnPlayerJoinRoomFailed(PlayerJoinRoomFailedEvent theEvent)
        {
            if (isStateExiting) return;
            Debug.LogError("[VRMeetingRoomConnectionState][OnPlayerJoinRoomFailed] Error code: " + theEvent.errorCode);
            GotoRoomDisconnectionState();
        }

        private void OnPlayerCreateRoomFailed(PlayerCreateRoomFailedEvent theEvent)
        {
            if (isStateExiting) return;
            Debug.LogError("[VRMeetingRoomConnectionState][OnPlayerCreateRoomFailed]");
            GotoRoomDisconnectionState();
        }

        private void OnDisconnectedToServer(DisconnectedToServerEvent theEvent)
        {
            if (isStateExiting) return;
            Debug.LogError("[VRMeetingRoomConnectionState][OnDisconnectedToServer] Error code: " + theEvent.errorCode);
            GotoRoomDisconnectionState();
        }

        private void GotoOnlineRoomState()
        {
            EventBus.TriggerEvent(new StateToChangeEvent((int)VRMeetingStateEnum.OnlineRoomState));
        }

        private void GotoRoomDisconnectionState()
        {
            EventBus.TriggerEvent(new StateToChangeEvent((int)VRMeetingStateEnum.RoomDisconnectionState));
        }
    }
}
