using System.Linq;
using Backend;
using CommonComponent;
using Photon.Pun;
using VRMeeting;
using UnityEngine;
using VRMeeting.Menu;
using Xunit;

namespace Program.Tests
{
    public class AppFlowTests : System.IDisposable
    {
        public void Dispose()
        {
            VRSystem.ConnectedHeadSetName = null;
        }

        // Job 1: from the start on a headset, signed in with the platform's account, through the account data and the avatar
        // choice to the lobby; a room joined by ID and password from the lobby's login menu, through the server connection and
        // the room states to the online room with its devices; the sync menu's leave button takes the app back to the lobby.
        [Fact]
        public void FromTheStartIntoARoomAndBackToTheLobby()
        {
            VRSystem.ConnectedHeadSetName = "VIVE Focus 3";
            using var session = AppSession.Boot(new BackendServer(), "alice-id", "Alice");
            var room = session.Backend.AddRoom("123456789", "4321", creator: "bob-id", description: "Design review");
            session.EnterLobby();

            session.JoinRoom("123456789", "4321");

            Assert.Equal(new[] { "WaitState", "ServerConnectionState", "OnlineLobbyState", "LoadRoomResourceState", "LoadRoomSceneState",
                "PostLoadRoomSceneState", "RoomConnectionState", "OnlineRoomState" }, session.States.SkipWhile(s => s != "WaitState"));
            Assert.True(PhotonNetwork.InRoom, session.Trace());
            Assert.StartsWith("123456789_", PhotonNetwork.CurrentRoom.Name);
            Assert.Contains("alice-id", room.Present);
            Assert.Equal("RoomScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<LocalMicDevice>());

            session.States.Clear();
            SyncMenuAndDialogTests.LeaveRoom(session);
            session.RunUntil("WaitLoginState");

            Assert.Equal(new[] { "RoomDisconnectionState", "UnloadRoomResourceState", "DetermineNextRoomState", "ReloadLobbySceneState", "WaitLoginState" },
                session.States);
            Assert.False(PhotonNetwork.IsConnected);
            session.RunUntil(() => !room.Present.Contains("alice-id"), "the room was not left on the backend");
            Assert.Equal("LobbyScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.Null(UnityEngine.Object.FindObjectOfType<LocalMicDevice>());
            session.RunUntil(() => UnityEngine.Object.FindObjectOfType<LoginMenuController>() != null, "no login menu");
        }
    

        // The join room manager (the new lobby's deep link path) joins a plain room by ID and password: the room's scene is
        // built into the app, so no scene asset is waited for and the callback reports success.
        [Fact]
        public void JoinRoomManagerJoinsAPlainRoomWithoutWaitingForASceneAsset()
        {
            using var session = AppSession.Boot(new BackendServer(), "alice-id", "Alice");
            session.Backend.AddRoom("123456789", "4321");
            session.EnterLobby();
            JoinRoomResultType? result = null;

            ManagerComponent<VRMeetingJoinRoomManager>.Instance.JoinFileRoom("123456789", "4321", (r, message) => result = r);
            session.RunUntil(() => result != null, "no answer");

            Assert.Equal(JoinRoomResultType.Success, result);
            Assert.True(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.success);
        }
    }
}
