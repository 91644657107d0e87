using System;
using System.IO;
using System.Linq;
using Backend;
using BRARIBEX.Speech;
using CommonComponent;
using Newtonsoft.Json.Linq;
using Photon.Pun;
using VRMeeting;
using VRMeeting.AgoraRtm;
using VRMeeting.Menu.UserRole;
using VRMeeting.SyncMenu.Tool;
using TMPro;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    // Invitations and captions: the app goes into a room on a headset as its user does; the other
    // user is a second RTM client of the same message service.
    public class InvitationAndCaptionTests : IDisposable
    {
        private readonly BackendServer backend = new BackendServer();
        private AppSession session;
        // Platform account ids are as long as the RTM client ids that the app cuts from them.
        private const string Alice = "a11ce000-0000-4000-8000-00000000a11c";
        /// <summary>
        /// Both ids are 36 characters, longer than the 30 cut off for the RTM client id below.
        /// </summary>
        private const string Bob = "b0b00000-0000-4000-8000-000000000b0b";

        public void Dispose()
        {
            PhotonNetwork.ApplicationQuit();
            EngineHost.RunFrames(10);
            session?.Dispose();
        }

        private void EnterRoom(Action<BackendServer> given = null)
        {
            AddressBookUtils.IsSupportFriendGraph = true;
            session = AppSession.Boot(backend, Alice, "Alice", headset: "VIVE Focus 3");
            backend.AddRoom("room-1", "pw", Alice);
            given?.Invoke(backend);
            session.EnterLobby();
            session.JoinRoom("room-1", "pw");
        }

        // Bob's RTM client invites Alice to his office; the invitation shows in Alice's room. Bob's client hears her answer. invite:
        // Bob invites her again (with others too: multipleInvitation 1).
        private (agora_rtm.RtmClient bob, InviteToJoinMenuController menu, Func<int, InviteToJoinMenuController> invite) BobInvites(agora_rtm.RtmCallEventHandler calls)
        {
            EnterRoom();
            var bobsRoom = backend.AddRoom("room-2", "pw2", Bob, isPersonalOffice: true);
            // The RTM client must be up before its client id is read as the invitation's target.
            session.RunUntil(() => SyncRTMManager.instance.IsInited, "the RTM client did not start");
            var bob = new agora_rtm.RtmClient(backend.AgoraAppId, new agora_rtm.RtmClientEventHandler());
            // Bob's client logs in under the id the request names as the initiator: his first 30
            // characters plus "-client", 37 in all.
            bob.Login("rtm-bob", Bob.Substring(0, 30) + "-client");
            var callManager = bob.GetRtmCallManager(calls);
            InviteToJoinMenuController Invite(int multipleInvitation)
            {
                // invitationType 2 comes back in Alice's answer, where the accept test checks it.
                var request = new JObject
                {
                    ["invitationType"] = 2,
                    ["requestData"] = new JObject
                    {
                        ["initiatorRtmClientId"] = Bob.Substring(0, 30) + "-client", ["initiatorDisplayName"] = "Bob",
                        ["initiatorPublicId"] = Bob, ["initiatorAvatarIndex"] = "0", ["initiatorAvatarId"] = "",
                        ["roomId"] = "room-2", ["roomToken"] = bobsRoom.Token, ["roomCode"] = "pw2",
                        ["roomMaxCapacity"] = 8, ["roomCurrentCapacity"] = 1, ["multipleInvitation"] = multipleInvitation,
                    },
                };
                // The invitation goes to Alice's RTM client id as her app reports it.
                var sent = callManager.CreateLocalCallInvitation(SyncRTMManager.instance.GetClientId());
                sent.SetContent(request.ToString());
                callManager.SendLocalInvitation(sent);

                InviteToJoinMenuController menu = null;
                // An instance may exist while inactive, so the menu must also be active in the
                // hierarchy.
                session.RunUntil(() => (menu = UnityEngine.Object.FindObjectOfType<InviteToJoinMenuController>()) != null
                    && menu.gameObject.activeInHierarchy, "the invitation did not show");
                Assert.Equal("Bob", menu.GetRequesterName());
                return menu;
            }
            // The first invitation is sent here with multipleInvitation 0. Invite is returned so a
            // test can send another.
            return (bob, Invite(0), Invite);
        }

        // Alice accepts Bob's invitation (its title and accept button in her language, the button on as Bob's room has
        // room): Bob's client gets her answer and her app goes into Bob's room.
        [Fact]
        public void InvitationOverRtmShowsAndItsAcceptJoinsTheInvitersRoom()
        {
            string response = null;
            var calls = new agora_rtm.RtmCallEventHandler();
            // The answer is kept as sent; its being non-null tells the wait below that Bob heard
            // back.
            calls.OnLocalInvitationAccepted = (invitation, answer) => response = answer;
            var (bob, menu, _) = BobInvites(calls);
            Assert.Equal("Invited you to join.", AppSession.Part<TextMeshProUGUI>(menu, "titleText").text);
            Assert.Equal("Accept", AppSession.Part<TextMeshProUGUI>(menu, "acceptButtonText").text);
            Assert.True(AppSession.Part<UnityEngine.UI.Button>(menu, "acceptButton").interactable);
            MeetingPlatformTests.Click(menu, "acceptButton");
            session.RunUntil(() => response != null, "Bob got no answer");
            Assert.Equal(2, (int)JObject.Parse(response)["invitationType"]);
            session.RunUntil(() => ManagerComponent<VRMeetingJoinRoomManager>.Instance.LastJoinedFileRoomData?.roomId == "room-2",
                "the app did not go into Bob's room");
            bob.Dispose();
        }

        // Alice denies Bob's invitation: Bob's client gets her refusal, she stays in her room and her notifications
        // say she declined. Bob invites her again, and others too: the invitation says so.
        [Fact]
        public void DeniedInvitationReachesTheInvitersClientAsARefusal()
        {
            string refusal = null;
            var calls = new agora_rtm.RtmCallEventHandler();
            // A null answer becomes empty, so a refusal without content still ends the wait.
            calls.OnLocalInvitationRefused = (invitation, answer) => refusal = answer ?? "";
            var (bob, menu, invite) = BobInvites(calls);
            MeetingPlatformTests.Click(menu, "DenyButtonClicked");
            session.RunUntil(() => refusal != null, "Bob got no refusal");
            // Thirty frames give any join the deny might start time to happen before the room is
            // checked.
            EngineHost.RunFrames(30);
            Assert.Equal("room-1", ManagerComponent<VRMeetingJoinRoomManager>.Instance.LastJoinedFileRoomData.roomId);
            session.RunUntil(() => UnityEngine.Object.FindObjectsOfType<VRMeeting.Notification.ParticipantInfoNotificationView>()
                .Any(v => AppSession.Part<TextMeshProUGUI>(v, "messageText").text == "You declined Bob's request."), "no notification of the decline");
            // The second invitation has multipleInvitation 1, which shows the note about others.
            Assert.Equal("This invitation was also sent to others.", AppSession.Part<TextMeshProUGUI>(invite(1), "multipleInvitationText").text);
            bob.Dispose();
        }

        // In a space of the user's org, whose admin console has captions on, Live caption asks the speaking and caption
        // languages; once they are picked the caption panel opens, the caption engine is in the room's space and the line that
        // the speech service recognises from the user shows on the panel; pressing Live caption again closes it.
        [Fact]
        public void LiveCaptionInThePickedLanguagesShowsTheRecognisedLine()
        {
            // The org's setting is made before the room is entered, like the rest of the org
            // setup.
            backend.SetAIUsage("org-1", 0, 1);
            // given runs after room-1 is added and before the lobby, so Alice's org and the room's
            // org meeting exist when she joins.
            EnterRoom(b =>
            {
                b.SetOrg(Alice, "org-1");
                b.AddOrgMeeting(b.GetRoom("room-1").Token, "org-1", "persistent", "Atrium");
            });
            session.RunUntil(() => CaptionManager.instance.IsCaptionAvailable(), "captions are not available");
            var button = SyncMenuAndDialogTests.OpenSyncMenu(session).GetComponentInChildren<PDSLiveCaptionButtonMenuController>();
            SyncMenuAndDialogTests.PressWedge(button);

            CaptionSetLanguageDialogController dialog = null;
            session.RunUntil(() => (dialog = UnityEngine.Object.FindObjectOfType<CaptionSetLanguageDialogController>()) != null, "no language dialog");
            // Dropdown values are set from the enum values. The asserts below check the language
            // codes that result.
            AppSession.Part<TMP_Dropdown>(dialog, "speakingLanguageDropdown").value = (int)SpeakingLanguageCode.de_DE;
            AppSession.Part<TMP_Dropdown>(dialog, "captionLanguageDropdown").value = (int)CaptionLanguageCode.ja_JP;
            AppSession.Part<UnityEngine.UI.Button>(dialog, "confirmButton").onClick.Invoke();
            CaptionUIController panel = null;
            session.RunUntil(() => (panel = UnityEngine.Object.FindObjectOfType<CaptionUIController>()) != null && panel.IsUIOpen(), "no caption panel");
            Assert.Equal("de-DE", PDSSettingsUtils.GetSpeakingLanguage());
            Assert.Equal("ja-JP", PDSSettingsUtils.GetCaptionLanguage());

            var text = AppSession.Part<TextMeshProUGUI>(panel, "captionText");
            // Recognise is sent on every check, not once, so a line sent before the panel listens
            // does not fail the test.
            session.RunUntil(() =>
            {
                CaptionAIManager.Recognise(Alice, "Guten Morgen");
                return text.text == "Guten Morgen";
            }, "the recognised line did not show");
            // The same wedge pressed again closes the panel; no frames run before the check.
            SyncMenuAndDialogTests.PressWedge(button);
            Assert.False(panel.IsUIOpen());
        }

        // The org's admin console has captions off (meeting notes on): captions are not available in the room.
        [Fact]
        public void CaptionsSwitchedOffByTheOrgAdminAreNotAvailable()
        {
            // Two settings for the same org: the caption test's setting turned off and another
            // turned on.
            backend.SetAIUsage("org-1", 0, 0);
            backend.SetAIUsage("org-1", 1, 1);
            EnterRoom(b =>
            {
                b.SetOrg(Alice, "org-1");
                b.AddOrgMeeting(b.GetRoom("room-1").Token, "org-1", "persistent", "Atrium");
            });
            // Waiting for meeting notes shows the org's settings were read before captions are
            // checked.
            session.RunUntil(() => CaptionManager.instance.IsMeetingAvailable(), "meeting notes are not available");
            Assert.False(CaptionManager.instance.IsCaptionAvailable());
        }
    }
}
