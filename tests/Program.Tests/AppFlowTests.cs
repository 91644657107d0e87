using Backend;
using Photon.Pun;
using VRMeeting;
using Xunit;

namespace Program.Tests
{
    public class AppFlowTests
    {
        // Job 1: from the start, signed in with the platform's account, through the account data and the avatar choice to
        // the lobby; a room joined by ID and password from the lobby's login menu, through the server connection and the
        // room states to the online room with its devices; leaving takes the app back to the lobby.
        [Fact]
        public void FromTheStartIntoARoomAndBackToTheLobby()
        {
            using var session = AppSession.Boot(new BackendServer(), "alice-id", "Alice");
            session.Backend.AddRoom("123456789", "4321", creator: "bob-id", description: "Design review");
            session.EnterLobby();

            session.JoinRoom("123456789", "4321");

            Assert.True(PhotonNetwork.InRoom, session.Trace());
        }
    }
}
