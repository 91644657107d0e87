using System;
using System.Linq;
using FriendGraph;
using FriendGraph.Model;
using Photon.Voice.PUN;
using UnityEngine;
using VRMeeting;
using VRMeeting.AddressBook;
using VRMeeting.Emoji;
using VRMeeting.Events.Emoji;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Events.FriendGraph;
using VRMeeting.Menu;
using VRMeeting.Multiplayer;
using VRMeeting.PDS.UI.Panel;
using Xunit;

namespace Program.Tests
{
    public class RoomCommunicationTests
    {
        private static void C(Component owner, string button) => MeetingPlatformTests.Click(owner, button);

        // Runs frames until the friend graph call answers; a failure fails the test with the service's error.
        private static T Get<T>(CommunicateApp app, Action<CompletedCallback<T>, FailedCallback> call)
        {
            T result = default;
            ErrorResponse error = null;
            bool done = false;
            call((s, t, r) => { result = r; done = true; }, (s, t, e) => { error = e; done = true; });
            app.Session.RunUntil(() => done, "no answer", 5000);
            Assert.True(error == null, error?.Code + " " + error?.Msg);
            return result;
        }

        private static void Do(CommunicateApp app, Action<CompletedCallback, FailedCallback> call)
        {
            Get<bool>(app, (ok, fail) => call((s, t) => ok(s, t, true), fail));
        }

        private static long Now => DateTimeOffset.Now.ToUnixTimeMilliseconds();

        // Alice signed in on a headset (where the app offers the friend graph), her address book session started; Bob has an account too.
        private static CommunicateApp SignedInOnAHeadset()
        {
            var app = new CommunicateApp("VIVE Focus 3");
            try
            {
                app.Backend.AddAccount("bob-id", "bob-token", "Bob");
                app.Session.EnterLobby();
                app.Session.RunUntil(() => VRMeetingAddressBookDataManager.instance.IsCurrentFriendGraphAccountValid(), "the address book session did not start");
                return app;
            }
            catch
            {
                app.Dispose();
                throw;
            }
        }

        // On a PC in the room the control bar's text chat button (its first press shows the text chat's tip,
        // whose OK goes on) opens the address book panel; there the friend graph is off in viewer mode, so its search reaches
        // no friend graph session; the panel opens with no throw (its dialogs' own views set), its chat and search tabs show their
        // lists' titles (the chat tab first shows its chat terms, whose agree button shows the chat list; the search bar opens
        // the keyboard, whose typed name is searched), the contact list's sort button opens its menu, whose "Name" sorts by name and closes it, a
        // hand on the request tab lights its mark and leaving it marks it read, and the panel's close button hides the panel.
        [Fact]
        public void ViewersTextChatButtonOpensTheAddressBookPanel()
        {
            using var app = new CommunicateApp(null);
            app.IntoRoom();
            ViewerModeTests.SkipTutorial(app.Session);
            int logged = app.Session.LogLines().Count;
            C(UnityEngine.Object.FindObjectOfType<VRMeeting.NoneVR.UICanvas.ViewerInRoomControlBarController>(), "textChatButton");
            C(UnityEngine.Object.FindObjectsOfType<VRMeeting.NoneVR.Tutorial.ViewerVfbTutorialPanelGeneralController>().Single(d => d.IsUiVisible), "ConfirmButtonClick");
            PDSPanelAddressBookController panel = null;
            app.Session.RunUntil(() => (panel = UnityEngine.Object.FindObjectOfType<PDSPanelAddressBookController>()) != null, "the address book panel did not open");
            Assert.False(AddressBookUtils.IsSupportFriendGraph);
            Assert.False(VRMeetingAddressBookDataManager.instance.IsCurrentFriendGraphAccountValid());
            Assert.DoesNotContain(app.Session.LogLines(logged), l => l.StartsWith("Exception"));
            var title = AppSession.Part<TMPro.TextMeshProUGUI>(panel, "listViewTitleText");
            RoomContentTests.Press(panel, "chatTabButton");
            Assert.Equal((true, "Chats"), (AppSession.Part<GameObject>(panel, "chatActiveTabButton").activeSelf, title.text));
            var legal = AppSession.Part<GameObject>(panel, "chatLegalObject");
            Assert.Equal((true, false), (legal.activeSelf, AppSession.Part<GameObject>(panel, "contentObject").activeSelf));
            C(legal.GetComponent<AddressBookChatAgreementController>(), "AgreeBtnClick");
            Assert.Equal((false, true), (legal.activeSelf, AppSession.Part<GameObject>(panel, "contentObject").activeSelf));
            RoomContentTests.Press(panel, "searchTabButton");
            Assert.Equal((true, "Search users"), (AppSession.Part<GameObject>(panel, "searchActiveTabButton").activeSelf, title.text));
            RoomContentTests.Press(panel, "searchBar");
            AppSession.TypeOnKeys(app.Session.Find<MultiLanguageKeyboardBaseController>(), "bob\n");
            Assert.True(AppSession.Part<TMPro.TextMeshProUGUI>(panel, "searchText").text == "bob" && app.Session.Logged("[AddressBookGlobalSearchListController][Search] Search."));

            var contacts = panel.GetComponentInChildren<AddressBookContactListController>(true);
            var sortMenu = AppSession.Part<GameObject>(contacts, "statusOptionsMenu");
            RoomContentTests.Press(contacts, "statusOptionsButton");
            Assert.True(sortMenu.activeSelf);
            RoomContentTests.Press(contacts, "statusOptionsMenuNameButton");
            Assert.False(sortMenu.activeSelf);
            Assert.Equal("Name", AppSession.Part<TMPro.TextMeshProUGUI>(contacts, "statusOptionsMenuText").text);
            var requestTab = AppSession.Part<CommonComponent.HoverInteractable>(contacts, "requestTabButton");
            var requestMark = AppSession.Part<UnityEngine.UI.Image>(contacts, "requestTabInformationIcon");
            requestTab.firstHandHoverEnterEvents.Invoke(CommonComponent.Hand.RIGHT, new CommonComponent.InputInfo());
            Assert.Equal(new Color32(73, 200, 232, 255), (Color32)requestMark.color);
            requestTab.lastHandHoverExitEvents.Invoke(CommonComponent.Hand.RIGHT, new CommonComponent.InputInfo());
            Assert.Equal(new Color32(147, 147, 147, 255), (Color32)requestMark.color);
            C(panel, "CloseButtonPress");
            Assert.False(panel.gameObject.activeSelf);
        }

        // In the room on a headset, a friend request that another account sends through the community service is
        // pushed to the app, joins the received requests and shows its notification.
        [Fact]
        public void PushedFriendRequestShowsItsNotificationInTheRoom()
        {
            using var app = SignedInOnAHeadset();
            app.IntoRoom();
            FriendGraphSession bobsClient = FriendGraphManager.Instance.CreateSession("bob-id", "bob-token");
            IUserRelationship alice = Assert.Single(Get<IUsers>(app, (ok, fail) => bobsClient.SearchUsers("alice", 0, 10, Now, ok, fail)).Data);
            Do(app, (ok, fail) => bobsClient.SendFriendRequest(alice, Now, ok, fail));

            app.Session.RunUntil(() => NotificationTexts().Contains("Bob sent you a friend request."), "no friend request notification");
            Assert.Equal("Bob", Assert.Single(VRMeetingAddressBookDataManager.instance.ReceivedFriendRequestList).Name);
            FriendGraphManager.Instance.DestorySession("bob-id");
        }

        // As a guest in Bob's office on a headset, the owner's coming back and another guest's leaving each show their
        // notification.
        [Fact]
        public void ParticipantsComingAndGoingShowTheirNotifications()
        {
            using var app = new CommunicateApp("VIVE Focus 3");
            app.Backend.AddAccount("bob-id", "bob-token", "Bob");
            app.Backend.AddRoom("office-bob", "pw", creator: "bob-id", isPersonalOffice: true);
            app.Session.EnterLobby();
            app.Session.JoinRoom("office-bob", "pw");

            AppSession.OtherPlayerJoins("bob-id", "Bob");
            app.Session.RunUntil(() => NotificationTexts().Contains("Bob, the owner of the space, is back."), "no notification of the owner's coming back");
            var carol = AppSession.OtherPlayerJoins("carol-id", "Carol");
            Photon.Pun.PhotonNetwork.NetworkingClient.LeaveOtherPlayer(carol);
            app.Session.RunUntil(() => NotificationTexts().Contains("Carol left the space."), "no notification of the guest's leaving");
        }

        // On a PC, in my office the dashboard's refresh offers my org's buildings (its list's refresh reads them again) and
        // the one I pick, its "don't show again" ticked, takes me in through its door; there my profile's switch-building button lists the org's buildings with their players now (its refresh reads them again, its org button
        // opens the org choice), and the one I pick, whose room its host has locked, shows the locked room's notification (its
        // door checks the room on the backend).
        [Fact]
        public void ABuildingPickedWhoseRoomIsLockedShowsItsNotification()
        {
            using var app = new CommunicateApp(null);
            var backend = app.Backend;
            backend.AddAccount("bob-id", "bob-token", "Bob");
            backend.AddRoom("office-alice", "pw", creator: "alice-id", isPersonalOffice: true).CustomScene = "PersonalOffice";
            string head = backend.AddRoom("head-1", "pw-h", creator: "bob-id").Token, locked = backend.AddRoom("hq-1", "pw-q", creator: "bob-id").Token;
            backend.LockRoom(locked);
            foreach (var (token, name, id) in new[] { (head, "Head office", "head-1"), (locked, "HQ", "hq-1") })
            {
                backend.AddOrgMeeting(token, "org-1", "container", name, id);
                backend.AddOmcBuilding(new Newtonsoft.Json.Linq.JObject { ["building_id"] = token, ["name"] = name, ["building_ccu"] = 20 });
                backend.AddOmcSpace(new Newtonsoft.Json.Linq.JObject { ["space_id"] = token, ["name"] = name, ["photon_ccu"] = 20 });
            }
            backend.AddOmcMember("alice-id", "org-1", "Acme", head, locked);
            backend.GetRoom("hq-1").Present.Add("bob-id");
            app.Session.EnterLobby();
            app.Session.JoinRoom("office-alice", "pw");

            C(app.Session.Find<VRMeeting.Altatro.Dashboard.AltatroDashboardController>(), "ClickRefresh");
            C(app.Session.Find<VRMeeting.Altatro.VFB.UI.VfbNewSelectContainerUiController>(), "RefreshBtnClick");
            VRMeeting.Altatro.VFB.UI.VfbSingleSelectItemController building = null;
            app.Session.RunUntil(() => (building = UnityEngine.Object.FindObjectsOfType<VRMeeting.Altatro.VFB.UI.VfbSingleSelectItemController>()
                .FirstOrDefault(i => (i.GetData() as VRMeeting.Data.OrgMeetingAndTypeModel)?.name == "Head office")) != null, "my buildings are not offered");
            C(building, "ItemClick");
            VerseHomeUI.ViverseHomeDialog enter = null;
            app.Session.RunUntil(() => (enter = UnityEngine.Object.FindObjectsOfType<VerseHomeUI.ViverseHomeDialog>()
                .FirstOrDefault(d => d.contentKey == "STRING_Map_EnterRoomConfirmDialog_Content")) != null, "no dialog to enter the building");
            C(enter, "CheckBoxClicked");
            RoomContentTests.Press(enter, "nextBtn");
            Assert.True(VRMeeting.Dialog.VRMeetingDialogManager.instance.GetDontShowAgain("SelectAndEnterContainerVFB", out _));
            // online in the building with its devices
            app.Session.RunUntil(() => CommonComponent.ManagerComponent<VRMeetingJoinRoomManager>.Instance.LastJoinedFileRoomData?.token == head, "not in the building");
            Assert.True(app.Session.Logged("OnRetrieveMultipleOrgMeetingsRequestComplete] GetUserBuildings complete"), "the list's refresh did not read my orgs' buildings");

            C(app.Session.Find<VRMeeting.NoneVR.UICanvas.ViewerInRoomControlBarController>(), "selfProfileButton");
            C(app.Session.Find<VRMeeting.UsersProfile.UserProfilePanelController>(), "SwitchBuildBtnClick");
            VRMeeting.Altatro.VFB.OMC.SwitchBuildingItemController hq = null;
            void Listed() => app.Session.RunUntil(() => (hq = UnityEngine.Object.FindObjectsOfType<VRMeeting.Altatro.VFB.OMC.SwitchBuildingItemController>()
                .FirstOrDefault(i => i.DisplayName == "HQ")) != null, "the org's buildings are not listed");
            Listed();
            Assert.Equal("1/20", AppSession.Part<TMPro.TextMeshProUGUI>(hq, "ccuText").text);
            // the panel's refresh reads the org's buildings again, its org button opens the org choice
            var panel = UnityEngine.Object.FindObjectOfType<VRMeeting.UsersProfile.SwitchBuildingPanelController>();
            int asked = app.Backend.Requests.Count;
            C(panel, "RefreshBtnClick");
            app.Session.RunUntil(() => !AppSession.Part<GameObject>(panel, "loadingObj").activeSelf && app.Backend.Requests.Count > asked, "the buildings were not read again");
            Listed();
            // its list's scroll bar, at its end as the list is made: up twice and down once leave it a step from the end
            var bar = panel.GetComponentInChildren<VRMeeting.NewLobby.SingleContentRectScrollBarHelper>();
            Assert.Equal(1f, bar.GetScrollValue());
            C(bar, "ScrollUpBtnClick");
            C(bar, "ScrollUpBtnClick");
            C(bar, "ScrollDownBtnClick");
            Assert.Equal(0.9f, bar.GetScrollValue(), 3);
            C(panel, "OpenSelectOrgBtnClick");
            Assert.True(AppSession.Part<VRMeeting.UsersProfile.UI.SelectOrgDialogCtrl>(panel, "selectOrgDialogCtrl").IsOpen);
            hq.GetComponent<VRMeeting.Menu.InteractionMenu.InteractButton>().OnPressedUpEvent.Invoke();
            C(AppSession.Part<VRMeeting.UsersProfile.UI.SwitchBuildingDialogCtrl>(hq, "switchBuildingDialogCtrl"), "ConfirmBtnClick");
            app.Session.RunUntil(() => NotificationTexts().Contains("<b></b>Locked"), "no locked room notification");
            Assert.Contains(app.Backend.Requests, r => r.Path.EndsWith("lockstatus/retrievemeetingroomlockstatus"));
        }

        // The texts of the notifications the room shows now.
        private static string[] NotificationTexts() =>
            VRMeeting.Notification.VRMeetingNotificationManager.instance.NotificationGroupTransform.GetComponentsInChildren<TMPro.TMP_Text>().Select(t => t.text).ToArray();

        // In the room on a headset the Photon voice chat starts; the sync menu's mute and unmute buttons (the menu opened
        // with the controller's menu button) change the mic, and while the host Bob keeps it locked (his lock sent through the
        // room) the user's unmute leaves it muted until he releases it or makes the user co-host.
        [Fact]
        public void VoiceChatStartsInTheRoomAndTheUsersMuteAndTheHostLockDriveTheMic()
        {
            using var app = new CommunicateApp("VIVE Focus 3");
            app.IntoRoom();
            var voice = VRMeetingVoiceChatManager.instance;
            app.Session.RunUntil(() => voice.IsJoinedVoiceChatSession(), "the voice chat did not join the room");
            Assert.False(voice.IsLocalPlayerMute());
            Assert.True(PunVoiceClient.Instance.PrimaryRecorder.TransmitEnabled);

            var menu = SyncMenuAndDialogTests.OpenSyncMenu(app.Session);
            SyncMenuAndDialogTests.Press(menu, "muteButtonObject");
            Assert.True(voice.IsLocalPlayerMute());
            Assert.Equal((false, true), (AppSession.Part<GameObject>(menu, "muteButtonObject").activeSelf, AppSession.Part<GameObject>(menu, "unmuteButtonObject").activeSelf));
            SyncMenuAndDialogTests.Press(menu, "unmuteButtonObject");
            Assert.False(voice.IsLocalPlayerMute());

            var bob = AppSession.OtherPlayerJoins("bob-id", "Bob");
            void HostLock(bool mute) => FromPlayer(bob, VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageHostControlMute,
                new VRMeetingMultiplayerHostControlMuteUserMessage("bob-id", 1, "alice-id", mute));
            HostLock(true);
            app.Session.RunUntil(() => voice.IsLocalPlayerMute(), "the host's lock did not mute the mic");
            SyncMenuAndDialogTests.Press(menu, "unmuteButtonObject");
            Assert.True(voice.IsLocalPlayerMute());
            HostLock(false);
            app.Session.RunUntil(() => !voice.IsLocalPlayerMute(), "the host's release did not unmute the mic");
            Assert.True(PunVoiceClient.Instance.PrimaryRecorder.TransmitEnabled);
            // locked again, then made co-host by him: the user's mic is released
            HostLock(true);
            app.Session.RunUntil(() => voice.IsLocalPlayerMute(), "the host's lock did not mute the mic");
            FromPlayer(bob, VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageHostControlAssignCoHost,
                new VRMeetingMultiplayerHostControlAssignCoHostMessage("bob-id", 1, app.Backend.GetRoom("room-1").HostCode));
            app.Session.RunUntil(() => !voice.IsLocalPlayerMute(), "made co-host, the user's mic stays locked");
        }

        // In the room the viewer's emoji button (in the react panel its control bar's react toggle opens) shows my emoji over me, and
        // the toggle closes the panel with its buttons; another player's emoji, sent by that player's client through the room, shows over theirs.
        [Fact]
        public void EmojiShowsOverMeAndAnotherPlayersOverTheirs()
        {
            using var app = new CommunicateApp(null);
            app.IntoRoom();
            var controlBar = UnityEngine.Object.FindObjectOfType<VRMeeting.NoneVR.UICanvas.ViewerInRoomControlBarController>();
            AppSession.Part<UnityEngine.UI.Toggle>(controlBar, "reactToggle").isOn = true;
            Assert.True(AppSession.Part<GameObject>(controlBar, "reactPanelObject").activeSelf);
            C(controlBar, "Happy");
            EmojiSpawner mine = UnityEngine.Object.FindObjectsOfType<EmojiSpawner>().Single(s => s.UserId == "alice-id");
            Assert.Equal((EmojiType.Happy, true), (mine.CurrentEmojiType, mine.IsSelf));
            // the toggle closes the panel with its emoji buttons; pressed again at once it keeps the panel shut, a moment later it opens it
            var toggle = AppSession.Part<UnityEngine.UI.Toggle>(controlBar, "reactToggle");
            toggle.isOn = !toggle.isOn;
            Assert.False(AppSession.Part<GameObject>(controlBar, "Happy").activeInHierarchy);
            toggle.isOn = !toggle.isOn;
            Assert.False(AppSession.Part<GameObject>(controlBar, "reactPanelObject").activeSelf);
            EngineHost.RunFrames(30);
            toggle.isOn = !toggle.isOn;
            Assert.True(AppSession.Part<GameObject>(controlBar, "Happy").activeInHierarchy);

            var bob = AppSession.OtherPlayerJoins("bob-id", "Bob");
            FromPlayer(bob, VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageSpawnEmojiOneShot,
                new VRMeetingMultiplayerSpawnEmojiOneShotMessage("bob-id", 1, EmojiType.ThumbsUp, 0));
            app.Session.RunUntil(() => UnityEngine.Object.FindObjectsOfType<EmojiSpawner>().Any(s => s.UserId == "bob-id"), "Bob's emoji did not show");
            EmojiSpawner bobs = UnityEngine.Object.FindObjectsOfType<EmojiSpawner>().Single(s => s.UserId == "bob-id");
            Assert.Equal((EmojiType.ThumbsUp, false), (bobs.CurrentEmojiType, bobs.IsSelf));
        }

        // In the room the user invites another player to private talk from the roles panel (the control bar's users
        // button, the player's row and the dialog's confirm, whose buttons show only while it is open); the other player's client
        // accepts through the room, which starts the talk; the private talk menu sits on the room canvas, its hold and resume
        // buttons hold it and take it up again, its minimum button shows its small view, and its cancel button ends it.
        [Fact]
        public void PrivateTalkInviteAcceptedStartsTheTalkAndClosingEndsIt()
        {
            using var app = new CommunicateApp(null);
            app.IntoRoom();
            var bob = AppSession.OtherPlayerJoins("bob-id", "Bob");
            // The room scene's private talk manager.
            var privateTalk = UnityEngine.Object.FindObjectOfType<VRMeeting.PrivateTalk.VRMeetingPrivateTalkManager>();
            Assert.NotNull(privateTalk);

            C(UnityEngine.Object.FindObjectOfType<VRMeeting.NoneVR.UICanvas.ViewerInRoomControlBarController>(), "inRoomUsersButton");
            VRMeeting.HostControl.UI.RolesAndPermissionsUserItemCtrl row = null;
            app.Session.RunUntil(() => (row = UnityEngine.Object.FindObjectsOfType<VRMeeting.HostControl.UI.RolesAndPermissionsUserItemCtrl>()
                .FirstOrDefault(i => i.CurrentUserId == "bob-id")) != null, "Bob is not listed in the roles panel");
            var dialog = AppSession.Part<VRMeeting.HostControl.UI.DontShowAgainDialogCtrl>(row, "privateTalkDialogCtrl");
            Func<bool[]> shown = () => new[] { dialog.IsOpened, AppSession.Part<GameObject>(dialog, "ConfirmBtnClick").activeInHierarchy,
                AppSession.Part<GameObject>(dialog, "CancelBtnClick").activeInHierarchy };
            Assert.Equal(new[] { false, false, false }, shown());
            RoomContentTests.Press(row, "userItemBtn");
            Assert.Equal(new[] { true, true, true }, shown());
            C(dialog, "ConfirmBtnClick");
            Assert.Equal(new[] { false, false, false }, shown());
            Assert.False(privateTalk.IsPrivateTalking());
            FromPlayer(bob, VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessagePrivateTalkResponse,
                new VRMeeting.PrivateTalk.VRMeetingPrivateTalkResponseMessage("bob-id", 1, true));
            app.Session.RunUntil(() => privateTalk.IsPrivateTalking(), "the private talk did not start");
            Assert.Contains("bob-id", privateTalk.PrivateTalkUserList);

            // the menu's hold and resume buttons hold the talk and take it up again; its minimum button shows its small view
            var menu = UnityEngine.Object.FindObjectOfType<VRMeeting.NoneVR.ViewerPrivateTalkMenuController>();
            Assert.NotNull(menu.GetComponentInParent<VRMeeting.NoneVR.UICanvas.OnlineRoomStateCanvasController>());
            C(menu, "HoldButtonClicked");
            Assert.True(menu.IsHolding);
            Assert.Equal("HoldPrivateTalk", menu.Status.ToString());
            C(menu, "ResumeButtonClicked");
            Assert.Equal("StartPrivateTalk", menu.Status.ToString());
            C(menu, "MinimumButtonClick");
            Assert.True(AppSession.Part<GameObject>(menu, "minimumViewRoot").activeSelf);
            C(menu, "CancelButtonClicked");
            EngineHost.RunFrames(1);
            Assert.False(privateTalk.IsPrivateTalking());
        }

        // Another player's invite to private talk shows the menu with its accept button only (the hold button is the
        // talk's); the accept answers the other player's client, whose establishing starts the talk, which shows the hold button.
        [Fact]
        public void PrivateTalkInviteReceivedIsAcceptedWithTheMenusAcceptButton()
        {
            using var app = new CommunicateApp(null);
            app.IntoRoom();
            var bob = AppSession.OtherPlayerJoins("bob-id", "Bob");
            FromPlayer(bob, VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessagePrivateTalkInvite, new VRMeeting.PrivateTalk.VRMeetingPrivateTalkInviteMessage("bob-id", 1));
            VRMeeting.NoneVR.ViewerPrivateTalkMenuController menu = null;
            app.Session.RunUntil(() => (menu = UnityEngine.Object.FindObjectOfType<VRMeeting.NoneVR.ViewerPrivateTalkMenuController>()) != null, "no private talk menu");
            Func<string, bool> shown = button => AppSession.Part<GameObject>(menu, button).activeInHierarchy;
            Assert.Equal(("ReceivedInvite", true, false), (menu.Status.ToString(), shown("ConfirmButtonClicked"), shown("HoldButtonClicked")));

            var sent = Photon.Pun.PhotonNetwork.NetworkingClient.SentRpcs;
            int mark = sent.Count;
            C(menu, "ConfirmButtonClicked");
            Assert.Contains(sent.Skip(mark), rpc => rpc.Key == bob.ActorNumber
                && Equals(rpc.Value[1], (int)VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessagePrivateTalkResponse));
            FromPlayer(bob, VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessagePrivateTalkEstablish, new VRMeeting.PrivateTalk.VRMeetingPrivateTalkEstablishMessage("bob-id", 2, 1));
            app.Session.RunUntil(() => UnityEngine.Object.FindObjectOfType<VRMeeting.PrivateTalk.VRMeetingPrivateTalkManager>().IsPrivateTalking(), "the private talk did not start");
            Assert.Equal(("StartPrivateTalk", false, true), (menu.Status.ToString(), shown("ConfirmButtonClicked"), shown("HoldButtonClicked")));
        }

        // In the room joined from the lobby my avatar is built; another player joins and its client sends where its
        // head and hands are, which builds its avatar. Physics is plain here, so the hands never touch: the high five goes
        // on from the other player's side (its hand touched mine, it asks my hand's speed) and my client answers it.
        [Fact]
        public void AvatarsInTheRoomAndAnotherPlayersHighFiveGetsMyAnswer()
        {
            using var app = new CommunicateApp("VIVE Focus 3");
            var bob = BobsAvatarInTheRoom(app);

            var sent = Photon.Pun.PhotonNetwork.NetworkingClient.SentRpcs;
            int mark = sent.Count;
            FromPlayer(bob, VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageCheckHighFiveSpeed,
                new VRMeetingMultiplayerCheckHighFiveSpeedMessage("bob-id", 1, 1f, 0f, 0f, true));
            app.Session.RunUntil(() => sent.Skip(mark).Any(rpc => rpc.Key == bob.ActorNumber
                && Equals(rpc.Value[1], (int)VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageTriggerHighFive)), "my client did not answer Bob's high five");
        }

        // In the room joined from the lobby my avatar is built; Bob joins and his client sends where his head and hands are.
        private static Photon.Realtime.Player BobsAvatarInTheRoom(CommunicateApp app)
        {
            app.IntoRoom();
            app.Session.RunUntil(() => VRMeetingAvatarManager.instance.SelfAvatar?.IsAvatarLoaded == true, "my avatar was not built");
            var bob = AppSession.OtherPlayerJoins("bob-id", "Bob");
            CommonComponent.TransformData At(float x, float y) => new CommonComponent.TransformData(new Vector3(x, y, 1), Quaternion.identity, Vector3.one);
            app.Session.RunUntil(() =>
            {
                Photon.Pun.PhotonNetwork.NetworkingClient.RaiseEventFrom(bob, (byte)CommonComponent.Multiplayer.NetworkMessageId.MULTIPLAYER_SYNC_PLAYER_TRANSFORM,
                    new CommonComponent.Multiplayer.MultiplayerSyncPlayerTransformMessage("bob-id", At(0, 0), At(0, 1.6f), At(0.3f, 1.8f), At(-0.3f, 1.8f)).PackDataToBytes());
                return VRMeetingAvatarManager.instance.OtherPlayersAvatars.TryGetValue("bob-id", out var avatar) && avatar.IsAvatarLoaded;
            }, "Bob's avatar was not built");
            return bob;
        }

        // Bob's client puts his voice in the room; each line he says reaches my client, the speech service recognises it
        // and the language service finds its sentiment, which Bob's face shows: a happy line smiles, a negative one is sad.
        [Fact]
        public void TheEmotionInAnotherPlayersVoiceShowsOnHisFace()
        {
            using var app = new CommunicateApp("VIVE Focus 3");
            var bob = BobsAvatarInTheRoom(app);
            Photon.Pun.PhotonNetwork.NetworkingClient.InstantiateFrom(bob, "PhotonVoice");
            EngineHost.RunFrames(2);
            PunVoiceClient.Instance.RemoteVoiceFrom(bob);
            EngineHost.RunFrames(60);
            var face = VRMeetingAvatarManager.instance.OtherPlayersAvatars["bob-id"].avatarController.HeadSkinnedMesh;
            void Says(string line, float sentiment, string shape)
            {
                app.Backend.RecogniseSpeech(line);
                app.Backend.SetSentiment(line, sentiment);
                PunVoiceClient.Instance.SpeakFrom(bob, 1.5f);
                int index = face.sharedMesh.GetBlendShapeIndex(shape);
                app.Session.RunUntil(() => face.GetBlendShapeWeight(index) > 50f, "Bob's face does not show " + shape, 20000);
            }
            Says("I am so happy today", 0.9f, "FacialExpression.Smile");
            Says("this meeting is a disaster", -0.8f, "FacialExpression.Sad");
        }

        // Another client's player sends a message of the room's messages to this client, as its multiplayer manager does.
        internal static void FromPlayer<T>(Photon.Realtime.Player player, VRMeetingMultiplayerMessageId id, T message)
        {
            var network = UnityEngine.Object.FindObjectOfType<CommonComponent.PhotonNetworkManager>();
            Photon.Pun.PhotonNetwork.NetworkingClient.RpcFrom(player, network.photonView.ViewID, "RpcSynMessage",
                (int)CommonComponent.NetworkTargets.SPECIFIC_PLAYER, (int)id, CommonComponent.SerializationHelper<T>.SerializeToBytes(message));
        }
    }
}
