using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Backend;
using CommonComponent;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using VRMeeting;
using VRMeeting.Dialog;
using VRMeeting.Events;
using VRMeeting.Events.AppEvents;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Multiplayer;
using VRMeeting.Session;
using Xunit;

namespace Program.Tests
{
    public class MultiplayerRoomTests : IDisposable
    {
        private static readonly Assembly App = typeof(IStateManager).Assembly;

        private readonly List<Action> stopListening = new List<Action>();

        private void Listen<T>(Action<T> handler)
        {
            var callback = new Callback<T>(handler);
            EventBus.StartListeningEvent(callback);
            stopListening.Add(() => EventBus.StopListeningEvent(callback));
        }

        public void Dispose()
        {
            stopListening.ForEach(stop => stop());
        }

        private static void Trigger<T>(T eventArg)
        {
            EventBus.TriggerEvent(eventArg);
        }

        // The boot scene up to the account choice, the photon client disconnected, and the room the user joins:
        // the states the app enters from here on are written to states.
        private void OpenApp(BackendServer backend, List<string> states, MultiplayerServer server)
        {
            EngineHost.Reset();
            PhotonNetwork.ApplicationQuit();
            backend.Start();
            backend.WriteServerConfig(Application.persistentDataPath);
            var stateManager = Start.Boot.CreateBootScene(TextWriter.Null);

            Assert.Equal("SelectAccountState", Start.Boot.RunUntilWaiting(stateManager, 20000));

            // The room the user picked, as the lobby sets it before the server connection.
            VRMeetingDataManager.instance.SessionData.CreateMeetingRoomData("room-1", "pw", server);
            VRMeetingDataManager.instance.SessionData.SetFileRoomData(new FileRoomData { roomId = "room-1", token = "tok", maxNumberCanJoin = 8, customScene = "" });
            Listen<GoingToEnterAppStateEvent>(e => states.Add(Start.Boot.StateName(e.stateToEnter)));
        }

        private static bool Entered(List<string> states, string state)
        {
            return states.Contains(state);
        }

        // A player of another client, as the Photon server hands it to the room's callbacks.
        private static Player OtherPlayer(int actorNumber, string playerId)
        {
            var player = (Player)Activator.CreateInstance(typeof(Player), BindingFlags.Instance | BindingFlags.NonPublic, null,
                new object[] { playerId, actorNumber, false }, null);
            player.CustomProperties = PhotonNetworkUtility.CreatePlayerProperties(new PlayerInfo { playerId = playerId, playerName = playerId });
            return player;
        }

        // Job 8: the server connection state connects to the chosen server and joins its lobby; the lobby hands over to the
        // room states, which join the room on the same server; another player's joining and leaving raise their events.
        [Fact]
        public void ServerConnectionJoinsTheLobbyThenTheRoomAndOthersComingAndGoingRaiseEvents()
        {
            using (var backend = new BackendServer())
            {
                var states = new List<string>();
                OpenApp(backend, states, MultiplayerServer.LocalYellowZoneServer);
                var joined = new List<string>();
                var left = new List<string>();
                Listen<OtherPlayerJoinedRoomEvent>(e => joined.Add(e.userId));
                Listen<OtherPlayerLeftRoomEvent>(e => left.Add(e.user.Profile.Id));

                Trigger(new StateToChangeEvent(VRMeetingStateEnum.ServerConnectionState));
                Assert.True(EngineHost.RunUntil(() => Entered(states, "OnlineRoomState"), 2000), string.Join(", ", states));

                Assert.Equal(new[] { "ServerConnectionState", "OnlineLobbyState", "LoadRoomResourceState" }, states.GetRange(0, 3));
                Assert.True(PhotonNetwork.InRoom);
                Assert.StartsWith("room-1_", PhotonNetwork.CurrentRoom.Name);
                Assert.EndsWith("tok_v2", PhotonNetwork.CurrentRoom.Name);
                Assert.True(VRMeetingMultiplayerManager.instance.IsInRoom());

                var photon = UnityEngine.Object.FindObjectOfType<PhotonNetworkManager>();
                var bob = OtherPlayer(2, "bob-id");
                photon.OnPlayerEnteredRoom(bob);
                Assert.Equal(new[] { "bob-id" }, joined);
                photon.OnPlayerLeftRoom(bob);
                Assert.Equal(new[] { "bob-id" }, left);
                Assert.True(VRMeetingMultiplayerManager.instance.IsUserNormalLeftRoom("bob-id"));
            }
        }

        // With no multiplayer server chosen the state doesn't connect and stays put with the connection error.
        [Fact]
        public void NoServerChosenLeavesTheAppOfflineInTheServerConnection()
        {
            using (var backend = new BackendServer())
            {
                var states = new List<string>();
                OpenApp(backend, states, MultiplayerServer.NotSelected);

                Trigger(new StateToChangeEvent(VRMeetingStateEnum.ServerConnectionState));
                EngineHost.RunFrames(60);

                Assert.Equal(new[] { "ServerConnectionState" }, states);
                Assert.False(PhotonNetwork.IsConnected);
                Assert.False(VRMeetingMultiplayerManager.instance.IsConnected());
                Assert.True(VRMeetingDialogManager.instance.IsDialogOpened("FailedToConnectDialog"));
            }
        }

        // Job 9: after the lobby, loading the room resources loads the room scene, the room connection joins the room and the
        // online room creates the in-room devices; leaving disconnects and unloads the room.
        [Fact]
        public void RoomLoadsConnectsAndCreatesItsDevicesThenLeavingUnloadsIt()
        {
            using (var backend = new BackendServer())
            {
                var states = new List<string>();
                OpenApp(backend, states, MultiplayerServer.LocalYellowZoneServer);
                int leaveEvents = 0;
                Listen<LeaveMeetingRoomEvent>(e => leaveEvents++);
                // As the wait state does before the server connection.
                VRMeetingPrefabManager.instance.LoadInMeetingPrefab();

                Trigger(new StateToChangeEvent(VRMeetingStateEnum.ServerConnectionState));
                Assert.True(EngineHost.RunUntil(() => ManagerComponent<VRMeetingJoinRoomManager>.Instance.LastJoinedFileRoomData != null, 2000),
                    string.Join(", ", states));

                Assert.Equal(new[] { "LoadRoomResourceState", "LoadRoomSceneState", "PostLoadRoomSceneState", "RoomConnectionState", "OnlineRoomState" },
                    states.GetRange(2, states.Count - 2));
                Assert.Equal("RoomScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
                Assert.True(PhotonNetwork.InRoom);
                Assert.Equal("room-1", ManagerComponent<VRMeetingJoinRoomManager>.Instance.LastJoinedFileRoomData.roomId);
                Assert.NotNull(UnityEngine.Object.FindObjectOfType<VRMeeting.Menu.LocalMicDevice>());

                states.Clear();
                Trigger(new StateToChangeEvent(VRMeetingStateEnum.RoomDisconnectionState));
                Assert.True(EngineHost.RunUntil(() => Entered(states, "DetermineNextRoomState"), 2000), string.Join(", ", states));

                Assert.Equal(new[] { "RoomDisconnectionState", "UnloadRoomResourceState", "DetermineNextRoomState" }, states.GetRange(0, 3));
                Assert.Equal(1, leaveEvents);
                Assert.False(PhotonNetwork.IsConnected);
                Assert.False(VRMeetingMultiplayerManager.instance.IsInRoom());
                Assert.Null(UnityEngine.Object.FindObjectOfType<VRMeeting.Menu.LocalMicDevice>());
            }
        }

        // The room connection without a server connection first connects to the chosen server itself and joins the
        // room directly (MultiplayerManager.JoinOrCreateRoom from Disconnected).
        [Fact]
        public void RoomConnectionWithoutTheServerConnectionConnectsAndJoinsDirectly()
        {
            using (var backend = new BackendServer())
            {
                var states = new List<string>();
                OpenApp(backend, states, MultiplayerServer.LocalYellowZoneServer);

                Trigger(new StateToChangeEvent(VRMeetingStateEnum.RoomConnectionState));
                Assert.True(EngineHost.RunUntil(() => Entered(states, "OnlineRoomState"), 2000), string.Join(", ", states));

                Assert.Equal(new[] { "RoomConnectionState", "OnlineRoomState" }, states.GetRange(0, 2));
                Assert.True(PhotonNetwork.InRoom);
                Assert.EndsWith("tok_v2", PhotonNetwork.CurrentRoom.Name);
            }
        }
    }
}
