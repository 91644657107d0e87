using System;
using System.Collections.Generic;
using System.Linq;
using Backend;
using CommonComponent;
using Photon.Pun;
using UnityEngine;
using VRMeeting;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Multiplayer;
using Xunit;

namespace Program.Tests
{
    public class MultiplayerRoomTests
    {
        // The room joined from the lobby: the server connection state connects to the room's server and joins its
        // lobby; the lobby hands over to the room states, which join the room on the same server; another player's joining
        // and leaving raise their events.
        [Fact]
        public void ServerConnectionJoinsTheLobbyThenTheRoomAndOthersComingAndGoingRaiseEvents()
        {
            using var session = AppSession.Boot(new BackendServer(), "alice-id", "Alice");
            var room = session.Backend.AddRoom("123456789", "4321");
            session.EnterLobby();
            var joined = new List<string>();
            var left = new List<string>();
            session.Listen<OtherPlayerJoinedRoomEvent>(e => joined.Add(e.userId));
            session.Listen<OtherPlayerLeftRoomEvent>(e => left.Add(e.user.Profile.Id));

            session.JoinRoom("123456789", "4321");

            // SkipWhile drops the boot and lobby states before the server connection, so only the
            // three states from it onward are compared, in this order.
            Assert.Equal(new[] { "ServerConnectionState", "OnlineLobbyState", "LoadRoomResourceState" },
                session.States.SkipWhile(s => s != "ServerConnectionState").Take(3));
            Assert.True(PhotonNetwork.InRoom);
            // The room's name is built from the meeting id, an underscore and, at its end, the
            // room's token with "_v2"; for this room it begins "123456789_" and ends with the
            // token followed by "_v2".
            Assert.StartsWith("123456789_", PhotonNetwork.CurrentRoom.Name);
            Assert.EndsWith(room.Token + "_v2", PhotonNetwork.CurrentRoom.Name);
            Assert.True(VRMeetingMultiplayerManager.instance.IsInRoom());

            // The Photon server's callbacks come in on the frame loop.
            var bob = AppSession.OtherPlayerJoins("bob-id", "Bob");
            Assert.Equal(new[] { "bob-id" }, joined);
            PhotonNetwork.NetworkingClient.LeaveOtherPlayer(bob);
            // The leave reaches the listeners only on the frame loop, so frames run before the
            // left list is checked.
            EngineHost.RunFrames(2);
            Assert.Equal(new[] { "bob-id" }, left);
            // A player taken off by the server counts as a normal leave, not a dropped one.
            Assert.True(VRMeetingMultiplayerManager.instance.IsUserNormalLeftRoom("bob-id"));
        }
    }
}
