using System;
using Backend;
using CommonComponent;
using Newtonsoft.Json.Linq;
using Photon.Pun;
using VRMeeting;
using VRMeeting.AgoraRtm;
using VRMeeting.Menu.UserRole;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    // Invitations (job 22) and captions (job 17): the app goes into a room on a headset as its user does; the other
    // user is a second RTM client of the same message service.
    public class InvitationAndCaptionTests : IDisposable
    {
        private readonly BackendServer backend = new BackendServer();
        private AppSession session;
        // Platform account ids are as long as the RTM client ids that the app cuts from them.
        private const string Alice = "a11ce000-0000-4000-8000-00000000a11c";
        private const string Bob = "b0b00000-0000-4000-8000-000000000b0b";

        public void Dispose()
        {
            PhotonNetwork.ApplicationQuit();
            EngineHost.RunFrames(10);
            session?.Dispose();
            VRSystem.ConnectedHeadSetName = null;
        }

        private void EnterRoom()
        {
            VRSystem.ConnectedHeadSetName = "VIVE Focus 3";
            AddressBookUtils.IsSupportFriendGraph = true;
            session = AppSession.Boot(backend, Alice, "Alice");
            backend.AddRoom("room-1", "pw", Alice);
            session.EnterLobby();
            session.JoinRoom("room-1", "pw");
        }

        // Job 22: Bob invites Alice to his room over RTM; the invitation shows in Alice's room, she accepts, Bob's client
        // gets her answer and her app goes into Bob's room.
        [Fact]
        public void InvitationOverRtmShowsAndItsAcceptJoinsTheInvitersRoom()
        {
            EnterRoom();
            var bobsRoom = backend.AddRoom("room-2", "pw2", Bob, isPersonalOffice: true);
            session.RunUntil(() => SyncRTMManager.instance.IsInited, "the RTM client did not start");
            string response = null;
            var calls = new agora_rtm.RtmCallEventHandler();
            calls.OnLocalInvitationAccepted = (invitation, answer) => response = answer;
            var bob = new agora_rtm.RtmClient(backend.AgoraAppId, new agora_rtm.RtmClientEventHandler());
            bob.Login("rtm-bob", Bob.Substring(0, 30) + "-client");
            var callManager = bob.GetRtmCallManager(calls);
            var request = new JObject
            {
                ["invitationType"] = 2,
                ["requestData"] = new JObject
                {
                    ["initiatorRtmClientId"] = Bob.Substring(0, 30) + "-client", ["initiatorDisplayName"] = "Bob",
                    ["initiatorPublicId"] = Bob, ["initiatorAvatarIndex"] = "0", ["initiatorAvatarId"] = "",
                    ["roomId"] = "room-2", ["roomToken"] = bobsRoom.Token, ["roomCode"] = "pw2",
                    ["roomMaxCapacity"] = 8, ["roomCurrentCapacity"] = 1,
                },
            };
            var sent = callManager.CreateLocalCallInvitation(SyncRTMManager.instance.GetClientId());
            sent.SetContent(request.ToString());
            callManager.SendLocalInvitation(sent);

            InviteToJoinMenuController menu = null;
            session.RunUntil(() => (menu = UnityEngine.Object.FindObjectOfType<InviteToJoinMenuController>()) != null
                && menu.gameObject.activeInHierarchy, "the invitation did not show");
            Assert.Equal("Bob", menu.GetRequesterName());
            menu.OnAcceptButtonClicked();
            session.RunUntil(() => response != null, "Bob got no answer");
            Assert.Equal(2, (int)JObject.Parse(response)["invitationType"]);
            session.RunUntil(() => ManagerComponent<VRMeetingJoinRoomManager>.Instance.LastJoinedFileRoomData?.roomId == "room-2",
                "the app did not go into Bob's room");
            bob.Dispose();
        }
    }
}
