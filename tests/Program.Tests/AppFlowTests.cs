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
    public class AppFlowTests
    {
        // From the start on a headset, signed in with the platform's account, through the account data and the avatar
        // choice to the lobby; a room joined by ID and password from the lobby's login menu (typed on the VR keyboard's keys),
        // through the server connection and the room states to the online room with its devices; the sync menu's leave button
        // takes the app back to the lobby.
        [Fact]
        public void FromTheStartIntoARoomAndBackToTheLobby()
        {
            using var session = AppSession.Boot(new BackendServer(), "alice-id", "Alice", headset: "VIVE Focus 3");
            var room = session.Backend.AddRoom("222333444", "abcd", creator: "bob-id", description: "Design review");
            session.EnterLobby();

            // onKeys: true types the ID and password on the VR keyboard, so this also checks the
            // keyboard that a headset opens.
            session.JoinRoom("222333444", "abcd", onKeys: true);

            // SkipWhile drops the boot and lobby states before WaitState, so only the join's own
            // sequence is compared, complete and in order.
            Assert.Equal(new[] { "WaitState", "ServerConnectionState", "OnlineLobbyState", "LoadRoomResourceState", "LoadRoomSceneState",
                "PostLoadRoomSceneState", "RoomConnectionState", "OnlineRoomState" }, session.States.SkipWhile(s => s != "WaitState"));
            Assert.True(PhotonNetwork.InRoom, session.Trace());
            // A Photon room's name starts with the room ID and an underscore.
            Assert.StartsWith("222333444_", PhotonNetwork.CurrentRoom.Name);
            Assert.Contains("alice-id", room.Present);
            Assert.Equal("RoomScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<LocalMicDevice>());

            // This is cleared so the next comparison lists only the states of leaving.
            session.States.Clear();
            SyncMenuAndDialogTests.LeaveRoom(session);
            session.RunUntil("WaitLoginState");

            Assert.Equal(new[] { "RoomDisconnectionState", "UnloadRoomResourceState", "DetermineNextRoomState", "ReloadLobbySceneState", "WaitLoginState" },
                session.States);
            Assert.False(PhotonNetwork.IsConnected);
            // The backend's presence list is waited on, not asserted at once, because the app
            // reaches WaitLoginState without waiting for the backend's answer.
            session.RunUntil(() => !room.Present.Contains("alice-id"), "the room was not left on the backend");
            Assert.Equal("LobbyScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.Null(UnityEngine.Object.FindObjectOfType<LocalMicDevice>());
            session.RunUntil(() => UnityEngine.Object.FindObjectOfType<LoginMenuController>() != null, "no login menu");
        }
    

        // In the new lobby: started with a room's ID and guest code (as a meeting's link starts the app), the app goes
        // from the new lobby's landing into that room.
        [Fact]
        public void StartedWithARoomTheNewLobbyJoinsIt()
        {
            using var session = AppSession.Boot(new BackendServer(), "alice-id", "Alice", args: new[] { "-NewLobby", "-roomid=123456789", "-guestcode=4321" });
            var room = session.Backend.AddRoom("123456789", "4321");
            // The start arguments make the app join by itself, so the run goes on to the room's
            // online state with no JoinRoom.
            session.EnterLobby("OnlineRoomState");

            // Only the first three states after the landing are fixed; reaching OnlineRoomState
            // covers the rest.
            Assert.Equal(new[] { "NewLobbyLandingState", "WaitState", "ServerConnectionState" }, session.States.SkipWhile(s => s != "NewLobbyLandingState").Take(3));
            Assert.StartsWith("123456789_", PhotonNetwork.CurrentRoom.Name);
            Assert.Contains("alice-id", room.Present);
        }
    }
}
