using System;
using System.Collections.Generic;
using System.Linq;
using Backend;
using Newtonsoft.Json.Linq;
using CommonComponent;
using Photon.Pun;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting;
using VRMeeting.Altatro.Calendar;
using VRMeeting.AssembleGroup.UI;
using VRMeeting.HostControl;
using VRMeeting.HostControl.UI;
using VRMeeting.Multiplayer;
using VRMeeting.NoneVR.UICanvas;
using VRMeeting.Session;
using Xunit;

namespace Program.Tests
{
    public class MeetingPlatformTests : IDisposable
    {
        private AppSession session;
        private BackendServer backend;

        public void Dispose()
        {
            session?.Dispose();
            // the next test reads the language tables again
            SmartLocalization.LanguageManager.ResetInstance();
        }

        // Into the room: the app started with the account signed in on the platform (Alice unless another is named), the
        // lobby reached, the backend's room joined with the code given (the host code makes the user its host) by typing it
        // into the lobby's login menu (a personal office through its own state, as the login menu goes on).
        private void EnterRoom(string roomId, string code, Action<BackendServer> given = null, string accountId = "alice-id")
        {
            // The display name is the account id without "-id", so "bob-id" becomes "bob".
            session = AppSession.Boot(new BackendServer(), accountId, accountId.Replace("-id", ""));
            backend = session.Backend;
            // Every room is created by alice-id, so Alice's account is added when the session is
            // booted as another user.
            if (backend.GetAccount("alice-id") == null)
            {
                backend.AddAccount("alice-id", "alice-token", "Alice");
            }
            // Every room gets the host code "host-1". Ids starting with "office" make personal
            // offices.
            backend.AddRoom(roomId, "pw", creator: "alice-id", hostCode: "host-1", isPersonalOffice: roomId.StartsWith("office"));
            // given runs after the room exists and before the lobby, so what it adds is in place
            // when the app joins.
            given?.Invoke(backend);
            session.EnterLobby();
            session.JoinRoom(roomId, code);
        }

        // The texts of the app's messages of that id sent to the other players since the mark.
        private static List<string> SentSince(int mark, VRMeetingMultiplayerMessageId id)
        {
            // Each sent entry holds the message id at index 1 and the payload bytes at index 2.
            // Entries with two values or fewer have no payload and are skipped.
            var sent = PhotonNetwork.NetworkingClient.SentRpcs;
            // Only entries from mark on are read. With mark 5 and 8 sent, GetRange(5, 3) gives the
            // last three.
            return sent.GetRange(mark, sent.Count - mark).Where(rpc => rpc.Value.Length > 2 && Equals(rpc.Value[1], (int)id))
                .Select(rpc => System.Text.Encoding.UTF8.GetString((byte[])rpc.Value[2])).ToList();
        }

        /// <summary>
        /// Read anew on each use, so after a join it gives the token of the room the app is in.
        /// </summary>
        private string RoomToken => VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;

        private static ViewerInRoomControlBarController ControlBar => UnityEngine.Object.FindObjectOfType<ViewerInRoomControlBarController>();

        // The roles and permissions panel, opened with the control bar's users button, once it lists that many users.
        private RolesAndPermissionsPanelController OpenRolesPanel(int users)
        {
            Click(ControlBar, "inRoomUsersButton");
            RolesAndPermissionsPanelController panel = null;
            // Rows are counted inactive ones included, because the panel may exist before all its
            // rows do.
            session.RunUntil(() => (panel = UnityEngine.Object.FindObjectOfType<RolesAndPermissionsPanelController>()) != null
                && panel.GetComponentsInChildren<RolesAndPermissionsUserItemCtrl>(true).Length >= users, "the roles panel lists no users");
            return panel;
        }

        private static RolesAndPermissionsUserItemCtrl Row(Component panel, string userId)
        {
            // Null when the user has no row, as after they leave.
            return panel.GetComponentsInChildren<RolesAndPermissionsUserItemCtrl>(true).FirstOrDefault(item => item.CurrentUserId == userId);
        }

        // A button of a user's row menu pressed: the row's "more" button, then the menu's button.
        private static void PressRowMenu(RolesAndPermissionsPanelController panel, string userId, string button)
        {
            RoomContentTests.Press(Row(panel, userId), "moreBtn");
            RoomContentTests.Press(Row(panel, userId), button);
            // Two frames let the menu's action open what it opens.
            EngineHost.RunFrames(2);
        }

        // A user's lock dialog, opened from the user's row menu.
        private static IndividualControlDialogCtrl OpenLockDialog(RolesAndPermissionsPanelController panel, string userId)
        {
            PressRowMenu(panel, userId, "openDialogBtn");
            // The lock dialog is a part of the panel, not a new object, so it is read from the
            // panel.
            return AppSession.Part<IndividualControlDialogCtrl>(panel, "individualControlDialogCtrl");
        }

        // The switch of the lock button of that command among the holder's lock buttons (a user's dialog or the room's).
        private static Button LockSwitch(Component holder, HostControlCommand command)
        {
            // Lock buttons are children named after the command, such as "LockUseMic", each with
            // its own switch.
            return AppSession.Part<Button>(AppSession.Part<Transform>(holder, command.ToString()), "switchBtn");
        }

        // Another player in the room who is an account of the backend.
        private void BobJoins()
        {
            // The account is added on the backend before the player joins the room.
            backend.AddAccount("bob-id", "bob-token", "Bob");
            AppSession.OtherPlayerJoins("bob-id", "Bob");
        }

        // The host opens the roles panel from the control bar, opens Bob's lock dialog and presses its mic lock: Bob's
        // client gets the mute message and the backend keeps it, and Bob's row shows its lock icon alone (none before, none once
        // pressed again); the room's mic lock mutes everyone and is kept as the room's.
        [Fact]
        public void HostLocksAParticipantsMicAndMutesTheRoomFromTheRolesPanel()
        {
            EnterRoom("room-1", "host-1");
            BobJoins();
            // The mark is taken before the panel opens, so every message from here on counts.
            int mark = PhotonNetwork.NetworkingClient.SentRpcs.Count;
            var panel = OpenRolesPanel(2);
            // The row's lock icons are its children whose names end in "Icon"; no lock means none.
            Func<string[]> icons = () => AppSession.Part<IndividualLockStateCtrl>(Row(panel, "bob-id"), "lockStateCtrl").GetComponentsInChildren<Transform>()
                .Where(part => part.name.EndsWith("Icon")).Select(part => part.name).ToArray();
            Assert.Empty(icons());

            var dialog = OpenLockDialog(panel, "bob-id");
            Assert.True(dialog.IsOpened);
            LockSwitch(dialog, HostControlCommand.LockUseMic).onClick.Invoke();
            session.RunUntil(() => backend.GetUserLock(RoomToken, "bob-id", "mute"), "Bob's mic lock is not kept");
            // Only the mute lock is kept; the teleport lock stays off.
            Assert.False(backend.GetUserLock(RoomToken, "bob-id", "lockTeleport"));
            Assert.Contains(SentSince(mark, VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageHostControlMute), m => m.Contains("bob-id"));
            session.RunUntil(() => icons().Length > 0, "Bob's row shows no lock");
            Assert.Equal(new[] { "muteIcon" }, icons());
            LockSwitch(dialog, HostControlCommand.LockUseMic).onClick.Invoke();
            session.RunUntil(() => !backend.GetUserLock(RoomToken, "bob-id", "mute"), "Bob's mic lock is not taken off");
            // Five frames let the row drop its icon after the backend has taken the lock off.
            EngineHost.RunFrames(5);
            Assert.Empty(icons());

            LockSwitch(AppSession.Part<Transform>(panel, "lockBtnRoot"), HostControlCommand.LockUseMic).onClick.Invoke();
            // The host control data is null until the room's lock is stored; once stored it parses
            // as HostControlStatusData.
            session.RunUntil(() => backend.GetHostControlData(RoomToken) != null
                && JsonUtility.FromJson<HostControlStatusData>(backend.GetHostControlData(RoomToken)).IsRoomMute, "the room's mute is not kept");
            // The room-wide mute names "all" (quoted) in place of a user id.
            Assert.Contains(SentSince(mark, VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageHostControlMute), m => m.Contains("\"all\""));
        }

        // The host opens the roles panel from the control bar, whose participant's row shows its menu only while its
        // more button has it open (for a member: lock dialog, assign co-owner and kick), picks "assign co-owner" there and confirms
        // in that dialog: the participant is asked to become co-owner (a Photon message to that player). Once the participant's
        // client takes it (its player info, now a host's), the row's menu offers "remove co-owner" (and kick) alone, which asks the
        // participant to step down.
        [Fact]
        public void HostAssignsAndRemovesACoOwnerFromTheRolesPanel()
        {
            EnterRoom("room-1", "host-1", b => b.AddOrgMeeting(b.GetRoom("room-1").Token, "org-1", "dynamic", "Atrium"));
            // Bob's display name is his id here; the rows below look him up by id anyway.
            var bob = AppSession.OtherPlayerJoins("bob-id", "bob-id");
            var panel = OpenRolesPanel(2);
            // The mark is taken after the panel is open, so only the assign and unassign messages
            // are counted below.
            int mark = PhotonNetwork.NetworkingClient.SentRpcs.Count;

            Assert.True(AppSession.Part<GameObject>(Row(panel, "bob-id"), "moreBtn").activeInHierarchy);
            Func<bool[]> menu = () => new[] { "openDialogBtn", "assignCoOwnerBtn", "removeCoOwnerBtn", "kickUserBtn" }
                .Select(button => AppSession.Part<GameObject>(Row(panel, "bob-id"), button).activeInHierarchy).ToArray();
            // The order is lock dialog, assign, remove, kick. All are hidden until "more" opens
            // the menu, and a second "more" hides them again.
            Assert.Equal(new[] { false, false, false, false }, menu());
            RoomContentTests.Press(Row(panel, "bob-id"), "moreBtn");
            Assert.Equal(new[] { true, true, false, true }, menu());
            RoomContentTests.Press(Row(panel, "bob-id"), "moreBtn");
            Assert.Equal(new[] { false, false, false, false }, menu());
            PressRowMenu(panel, "bob-id", "assignCoOwnerBtn");
            Click(AppSession.Part<CommonDialogCtrl>(panel, "assignCoOwnerDialogCtrl"), "ConfirmBtnClick");

            // The Key is the target actor, so the message must be addressed to Bob's player alone.
            Assert.Contains(PhotonNetwork.NetworkingClient.SentRpcs.Skip(mark), rpc => rpc.Key == bob.ActorNumber
                && Equals(rpc.Value[1], (int)VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageHostControlAssignCoHost));

            // Bob's client takes it and publishes his player info
            bob.SetCustomProperties(PhotonNetworkUtility.CreatePlayerDiffProperties(PhotonNetworkUtility.GetPlayerInfoFromPhotonPlayer(bob), new PlayerInfo
                { playerId = "bob-id", playerName = "bob-id", customData = new Dictionary<int, object> { { VRMeetingMultiplayerManager.PlayerInfoIsHostKey, true } } }));
            // The row changes role only once Bob's player info says he is a host, not when the
            // message is sent.
            session.RunUntil(() => Row(panel, "bob-id").Role == UserRoles.CoOwner, "Bob is not shown as co-owner");
            RoomContentTests.Press(Row(panel, "bob-id"), "moreBtn");
            // For a co-owner the lock dialog and "assign" are gone; "remove" and "kick" are left.
            Assert.Equal(new[] { false, false, true, true }, menu());
            RoomContentTests.Press(Row(panel, "bob-id"), "removeCoOwnerBtn");
            // Two frames let the remove dialog open before it is confirmed.
            EngineHost.RunFrames(2);
            Click(AppSession.Part<CommonDialogCtrl>(panel, "removeCoOwnerDialogCtrl"), "ConfirmBtnClick");
            Assert.Contains(PhotonNetwork.NetworkingClient.SentRpcs.Skip(mark), rpc => rpc.Key == bob.ActorNumber
                && Equals(rpc.Value[1], (int)VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageHostControlUnAssignCoHost));
        }

        // A player who is a co-owner as they join (their player info carries their host state) shows as co-owner in the
        // host's roles panel, whose row menu offers "remove co-owner".
        [Fact]
        public void APlayerWhoJoinsAsCoOwnerShowsAsCoOwnerInTheRolesPanel()
        {
            EnterRoom("room-1", "host-1");
            backend.AddAccount("bob-id", "bob-token", "Bob");
            // Bob's first properties already carry the host key, so no later change makes him
            // co-owner.
            PhotonNetwork.NetworkingClient.JoinOtherPlayer("bob-id", "Bob", PhotonNetworkUtility.CreatePlayerProperties(new PlayerInfo
                { playerId = "bob-id", playerName = "Bob", customData = new Dictionary<int, object> { { VRMeetingMultiplayerManager.PlayerInfoIsHostKey, true } } }));
            EngineHost.RunFrames(2);
            var panel = OpenRolesPanel(2);

            Assert.Equal(UserRoles.CoOwner, Row(panel, "bob-id").Role);
            RoomContentTests.Press(Row(panel, "bob-id"), "moreBtn");
            Assert.True(AppSession.Part<GameObject>(Row(panel, "bob-id"), "removeCoOwnerBtn").activeInHierarchy);
        }

        // The host picks "kick" in a participant's row menu and confirms: that player is told to leave; the panel's
        // remove-all button, confirmed, tells the room's guests to leave; its clear-objects button, confirmed, clears the room's
        // contents on the backend and tells the room, and both pictures leave the host's screen: the host's own, published with its
        // window's publish button, and Bob's, which shows once Bob's client tells the room he published it.
        [Fact]
        public void HostKicksRemovesGuestsAndClearsObjectsFromTheRolesPanel()
        {
            EnterRoom("room-1", "host-1", b => b.AddFile("alice-id", "photo.jpg", "image", 2000));
            var mine = RoomContentTests.Open<VRMeeting.PDS.UI.Panel.PDSFileDisplayerForPic, VRMeeting.PDS.UI.ContentWindow.PDSContentWindowPicMenuController>(session, "photo.jpg", "image", d => RoomContentTests.Press(d, "openBtn"));
            // The mark is taken after the picture is open and before it is published.
            int mark = PhotonNetwork.NetworkingClient.SentRpcs.Count;
            RoomContentTests.Press(mine, "publishBtn");
            // A longer wait than the default: publishing goes through the backend before the room
            // is told.
            session.RunUntil(() => SentSince(mark, VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessagePublishNewContentWindow).Count > 0, "my picture does not reach the room", 20000);
            Assert.Contains(backend.GetPublishedWindows(RoomToken), w => w.Type == "pic" && w.Data.Contains("photo.jpg"));

            var bob = AppSession.OtherPlayerJoins("bob-id", "bob-id");
            // Bob's window is on the backend before his message, so the app finds it when it reads
            // the room's windows.
            backend.AddPublishedWindow(RoomToken, "bob-id", "pic", "{}");
            PhotonNetwork.NetworkingClient.RpcFrom(bob, UnityEngine.Object.FindObjectOfType<PhotonNetworkManager>().photonView.ViewID, "RpcSynMessage",
                (int)NetworkTargets.OTHERS, (int)VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessagePublishNewContentWindow,
                SerializationHelper<VRMeetingMultiplayerPublishNewContentWindowMessage>.SerializeToBytes(new VRMeetingMultiplayerPublishNewContentWindowMessage("bob-id", 1, "")));
            VRMeeting.PDS.UI.ContentWindow.PDSContentWindowPicMenuController bobs = null;
            session.RunUntil(() => (bobs = UnityEngine.Object.FindObjectsOfType<VRMeeting.PDS.UI.ContentWindow.PDSContentWindowPicMenuController>()
                .FirstOrDefault(w => w.MyPublishedContentWindowData?.ownerId == "bob-id")) != null, "Bob's picture is not shown");

            var panel = OpenRolesPanel(2);
            // The kick dialog is read once. The remove-all confirm below goes through the same
            // dialog.
            var kickDialog = AppSession.Part<KickUserDialogCtrl>(panel, "kickUserDialogCtrl");
            PressRowMenu(panel, "bob-id", "kickUserBtn");
            Click(kickDialog, "ConfirmBtnClick");
            Assert.Contains(PhotonNetwork.NetworkingClient.SentRpcs.Skip(mark), rpc => rpc.Key == bob.ActorNumber
                && Equals(rpc.Value[1], (int)VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageHostControlKickSingleGuest));

            RoomContentTests.Press(panel, "removeAllBtn");
            Click(kickDialog, "ConfirmBtnClick");
            Assert.NotEmpty(SentSince(mark, VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageHostControlRemoveAllGuests));

            Click(panel, "ClearObjectBtnClick");
            Click(AppSession.Part<ClearObjectDialogCtrl>(panel, "clearObjectDialogCtrl"), "ConfirmBtnClick");
            session.RunUntil(() => SentSince(mark, VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageClearAll).Count > 0, "the room is not told");
            Assert.Empty(backend.GetPublishedWindows(RoomToken));
            // Unity's == reports a destroyed object as null, so both windows must have been
            // destroyed.
            session.RunUntil(() => mine == null && bobs == null, "the pictures stay on my screen");
        }

        // In the viewer: the room holds my picture, published on an earlier visit; I publish a PDF with its
        // window's publish button, and Bob publishes his picture (his client tells the room). The control bar's content window
        // button lists each window with its type's icon, its owner and its title, and neither the list nor the room's window
        // data throws. An item's view button shows Bob's picture in the list's content view (the panel's arrow the next one,
        // its minimize none); its close button unshares mine.
        [Fact]
        public void ContentWindowListShowsEachPublishedWindowsTypeOwnerAndTitle()
        {
            // session is already set when given runs, so the log is marked after boot and before
            // the room is entered.
            int mark = 0;
            EnterRoom("room-1", "host-1", b =>
            {
                mark = session.LogLines().Count;
                b.AddFile("alice-id", "spec.pdf", "document", 1000);
                // My picture is on the backend before the room is entered, as if published on an
                // earlier visit.
                b.AddPublishedWindow(b.GetRoom("room-1").Token, "alice-id", "pic", new JObject { ["name"] = "photo.jpg", ["s3Key"] = "alice-id/photo.jpg" }.ToString());
            });
            var pdf = RoomContentTests.Open<VRMeeting.PDS.UI.Panel.PDSFileDisplayerForPdf, VRMeeting.PDS.UI.ContentWindow.PDSContentWindowPdfMenuController>(session, "spec.pdf", "document", d => RoomContentTests.Press(d, "openBtn"));
            RoomContentTests.Press(pdf, "publishBtn");
            session.RunUntil(() => pdf.IsPublished, "my PDF is not published", 20000);
            backend.AddAccount("bob-id", "bob-token", "Bob");
            var bob = AppSession.OtherPlayerJoins("bob-id", "Bob");
            backend.AddPublishedWindow(RoomToken, "bob-id", "pic", new JObject { ["name"] = "beach.jpg", ["s3Key"] = "bob-id/beach.jpg" }.ToString());
            PhotonNetwork.NetworkingClient.RpcFrom(bob, UnityEngine.Object.FindObjectOfType<PhotonNetworkManager>().photonView.ViewID, "RpcSynMessage",
                (int)NetworkTargets.OTHERS, (int)VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessagePublishNewContentWindow,
                SerializationHelper<VRMeetingMultiplayerPublishNewContentWindowMessage>.SerializeToBytes(new VRMeetingMultiplayerPublishNewContentWindowMessage("bob-id", 1, "")));

            Click(ControlBar, "contentWindowButton");
            string[] items = null;
            // Each item becomes "icon | owner | title", for example "Picture | Bob | beach.jpg".
            // Items are sorted so the order does not depend on the scene.
            session.RunUntil(() => (items = UnityEngine.Object.FindObjectsOfType<ViewerContentWindowItemController>().Select(item => string.Join(" | ",
                AppSession.Part<Image>(item, "contentIconImage").sprite?.name, AppSession.Part<TMPro.TextMeshProUGUI>(item, "contentWindowNameText").text,
                AppSession.Part<TMPro.TextMeshProUGUI>(item, "contentWindowDescriptionText").text)).OrderBy(item => item).ToArray()).Length == 3
                && items.All(item => !item.EndsWith(" | ")), "the list has no item of each window", 2000);
            Assert.Equal(new[] { "Pdf | alice (me) | spec.pdf", "Picture | alice (me) | photo.jpg", "Picture | Bob | beach.jpg" }, items);
            // && binds tighter than ||, so this fails on an exception line naming
            // ViewerContentWindow or on any line reporting the window data exception.
            Assert.DoesNotContain(session.LogLines(mark), line => line.StartsWith("Exception") && line.Contains("ViewerContentWindow") || line.Contains("getcontentwindowsdata, exception"));

            var list = UnityEngine.Object.FindObjectOfType<ViewerContentWindowPanelController>();
            ViewerContentWindowItemController Item(string title) => UnityEngine.Object.FindObjectsOfType<ViewerContentWindowItemController>()
                .Single(item => AppSession.Part<TMPro.TextMeshProUGUI>(item, "contentWindowDescriptionText").text == title);
            Click(Item("beach.jpg"), "viewShareButtonObject");
            Assert.True(list.IsContentViewUiVisible);
            Assert.Equal(Item("beach.jpg").ItemId, list.SelectedItemId);
            // the panel's arrow shows the next window in place of Bob's; its minimize hides the panel's content view
            Click(list, "rightArrowButton");
            // Items are looked up again by title after the arrow, as the list's state has changed.
            Assert.NotEqual(Item("beach.jpg").ItemId, list.SelectedItemId);
            // Bob's picture is shown again so the content view is open for minimize to hide.
            Click(Item("beach.jpg"), "viewShareButtonObject");
            Click(list, "minimizeButton");
            Assert.False(list.IsContentViewUiVisible);
            Click(Item("photo.jpg"), "closeShareButtonObject");
            // Closing my item must take my picture off the backend, not just off the list.
            session.RunUntil(() => !backend.GetPublishedWindows(RoomToken).Any(w => w.Data.Contains("photo.jpg")), "my picture is still shared", 2000);
        }

        // A lock pressed twice by mistake is taken off again: the participant is unmuted on the backend.
        [Fact]
        public void ALockPressedTwiceIsTakenOffAgain()
        {
            EnterRoom("room-1", "host-1");
            BobJoins();
            // The mic switch is read once and pressed twice, as a user pressing again would.
            var mic = LockSwitch(OpenLockDialog(OpenRolesPanel(2), "bob-id"), HostControlCommand.LockUseMic);

            mic.onClick.Invoke();
            session.RunUntil(() => backend.GetUserLock(RoomToken, "bob-id", "mute"), "Bob's mic lock is not kept");
            mic.onClick.Invoke();
            session.RunUntil(() => !backend.GetUserLock(RoomToken, "bob-id", "mute"), "Bob's mic lock is not taken off");
        }

        // A participant who joined with the room's code (not the host's) gets no lock controls: no lock dialog for other users
        // (no more button on their rows) and no room locks.
        [Fact]
        public void AParticipantGetsNoLockControls()
        {
            EnterRoom("room-1", "pw");
            BobJoins();
            var panel = OpenRolesPanel(2);

            // The room's own code makes me a participant, not a host.
            Assert.False(VRMeetingDataManager.instance.UsersData.Me.IsHost);
            // btnRoot is off in itself, not just hidden by a parent.
            Assert.False(AppSession.Part<GameObject>(Row(panel, "bob-id"), "btnRoot").activeSelf);
            Assert.False(AppSession.Part<GameObject>(Row(panel, "bob-id"), "moreBtn").activeInHierarchy);
            Assert.False(AppSession.Part<Transform>(AppSession.Part<Transform>(panel, "lockBtnRoot"), "LockUseMic").gameObject.activeSelf);
        }

        // In a plain room (no org meeting) the viewer's control bar's users button opens the roles panel, which lists me
        // as the host and a joining player as a member; the player's leaving takes their row and their open lock dialog away;
        // the control bar's profile button opens my profile.
        [Fact]
        public void TheRolesPanelListsThePlayersOfAPlainRoom()
        {
            EnterRoom("room-1", "host-1");
            BobJoins();
            var panel = OpenRolesPanel(2);

            Assert.Equal(UserRoles.CoOwner, Row(panel, "alice-id").Role);
            Assert.Equal(UserRoles.Member, Row(panel, "bob-id").Role);
            var dialog = OpenLockDialog(panel, "bob-id");
            // Bob's player is found by user id in the room's players and leaves as another client
            // would.
            PhotonNetwork.NetworkingClient.LeaveOtherPlayer(PhotonNetwork.CurrentRoom.Players.Values.First(p => p.UserId == "bob-id"));
            // Row returns null once Bob's row is gone; his open lock dialog must also close.
            session.RunUntil(() => Row(panel, "bob-id") == null && !dialog.IsOpened, "Bob's row stays");

            Click(ControlBar, "selfProfileButton");
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<VRMeeting.UsersProfile.UserProfilePanelController>());
        }

        // On a headset: the sync menu's host control wedge opens the roles panel, whose search field opens the VR
        // keyboard: its caps lock shows the upper case keys, its symbols key the symbols keyboard, whose go back returns to the
        // letters; the name typed (its cursor arrow back before the last letter) and searched leaves only Bob's row; the placed
        // objects button closes the panel. With Pinyin turned on in the settings' language page, the search field opened again,
        // the keyboard's language button shows the Pinyin keyboard: the Pinyin typed is a candidate (its word list is blank), pressed it is typed;
        // the keyboard's close key hides the keyboard.
        [Fact]
        public void RolesPanelsSearchFieldTypesOnTheVrKeyboard()
        {
            // BobJoins uses the backend field, so the field is set in the same expression that
            // boots the session.
            session = SyncMenuAndDialogTests.EnterRoom(backend = new BackendServer(), "VIVE Focus 3");
            BobJoins();
            // Pinyin is turned on in the settings before the panel opens; it is used only after
            // the first search.
            SyncMenuAndDialogTests.Press(SyncMenuAndDialogTests.OpenSyncMenu(session), "settingButton");
            RoomContentTests.Press(session.Find<VRMeeting.Menu.PDSGlobalSettingsMenuController>(), "languageSettingsButton");
            Click(session.Find<VRMeeting.Menu.PDSLanguageSettingsMenuController>(), "KeyboardPinyinPressed");
            SyncMenuAndDialogTests.PressWedge(SyncMenuAndDialogTests.OpenSyncMenu(session).GetComponentInChildren<VRMeeting.SyncMenu.Panel.PDSHostControlPanelButtonMenuController>());
            var panel = session.Find<RolesAndPermissionsPanelController>();
            Click(panel, "SearchTextFieldPress");
            var letters = session.Find<VRMeeting.Menu.ENKeyboardController>();
            Click(letters, "CaplocksBtnClicked");
            Assert.True(AppSession.Part<GameObject>(letters, "upperCaseKeysRoot").activeSelf);
            Click(letters, "SymbolBtnClicked");
            var symbols = session.Find<VRMeeting.Menu.SymbolsKeyboardController>();
            Assert.False(letters.gameObject.activeSelf);
            Click(symbols, "GoBackBtnClicked");
            Assert.True(letters.gameObject.activeInHierarchy);
            // the voice button shows the voice keyboard in its place, and pressed again the letters
            var keyboard = session.Find<VRMeeting.Menu.KeyboardControlBtnController>();
            RoomContentTests.Press(keyboard, "voiceBtn");
            Assert.True(session.Find<VRMeeting.Menu.VOTKeyboardController>().gameObject.activeInHierarchy);
            Assert.False(letters.gameObject.activeInHierarchy);
            RoomContentTests.Press(keyboard, "voiceBtn");
            Assert.True(letters.gameObject.activeInHierarchy);
            // "bb", cursor back one, "o": the field holds "bob", as the search result and the
            // later "bobni" confirm.
            AppSession.TypeOnKeys(letters, "bb");
            RoomContentTests.Press(letters, "leftArrowBtnObj");
            AppSession.TypeOnKeys(letters, "o");
            RoomContentTests.Press(panel, "searchBtn");
            session.RunUntil(() => panel.GetComponentsInChildren<RolesAndPermissionsUserItemCtrl>().Select(r => r.CurrentUserId).SequenceEqual(new[] { "bob-id" }), "Bob not found");
            Click(panel, "SearchTextFieldPress");
            RoomContentTests.Press(keyboard, "changeLanguageBtn");
            var pinyin = session.Find<VRMeeting.Menu.CHSKeyboardController>();
            // With a blank word list the only candidate for "ni" is "ni" itself.
            AppSession.TypeOnKeys(pinyin, "ni");
            var candidate = AppSession.Part<TMPro.TextMeshProUGUI>(pinyin, "SelectText0");
            Assert.True(candidate.text == "ni" && candidate.gameObject.activeInHierarchy);
            Click(pinyin, "SelectText0");
            // The candidate picked is added after the "bob" already typed.
            Assert.Equal("bobni", pinyin.GetCurrentText());
            Assert.False(candidate.gameObject.activeSelf);
            RoomContentTests.Press(keyboard, "closeBtn");
            Assert.False(keyboard.gameObject.activeInHierarchy);

            Click(panel, "PlacedObjectBtnClick");
            // The panel may be destroyed (null by Unity's ==) or just inactive.
            session.RunUntil(() => panel == null || !panel.gameObject.activeInHierarchy, "the roles panel stays open");
        }

        // The room's portal device reads the portal destinations (deep links by UI tag) from the backend and
        // hands them to the room's portal posters.
        [Fact]
        public void PortalDestinationsAreReadAndHandedToThePosters()
        {
            VRMeeting.Altatro.Portal.AltatroHomeDeeplinkSettingsModel settings = null;
            // listened for once the app has started (its start takes the listeners off), before it enters the room
            EnterRoom("room-1", "host-1", b =>
            {
                b.AddDeeplinkSetting("PortalAtrium", "Atrium", "viverse://room/atrium");
                session.Listen<VRMeeting.Altatro.Events.AltatroRequestUpdateDeeplinkSettingsEvent>(e => settings = e.settings);
            });
            // The trace is the assert message, so a timeout shows what the app did.
            Assert.True(EngineHost.RunUntil(() => settings != null, 6000), session.Trace());
            var atrium = settings.FindByUiTag("PortalAtrium");
            Assert.NotNull(atrium);
            Assert.Equal("Atrium", atrium.Title);
            Assert.Equal("viverse://room/atrium", atrium.Uri);
        }

        // The room's space signage: its button opens the file panel, which lists the user's pictures; the one picked
        // shows on the signage and is saved for the room on the backend.
        [Fact]
        public void SignageButtonPutsAPickedPictureOnTheSignage()
        {
            EnterRoom("room-1", "host-1", b => b.AddFile("alice-id", "photo.jpg", "image", 2000, RoomContentTests.Picture(40, 60)));
            VRMeeting.SpaceSignage.SpaceSignageController signage = null;
            session.RunUntil(() => (signage = UnityEngine.Object.FindObjectOfType<VRMeeting.SpaceSignage.SpaceSignageController>()) != null, "no signage in the room");

            Click(signage, "ClickSpaceSignageBtn");
            Button photo = null;
            session.RunUntil(() => (photo = UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.GetComponentInChildren<Text>()?.text == "photo.jpg")) != null, "the file panel lists no picture");
            photo.onClick.Invoke();
            session.RunUntil(() => AppSession.Part<GameObject>(signage, "preViewImageObj").activeSelf, "the picture does not show on the signage");
            Assert.Contains(backend.Requests, r => r.Path.EndsWith("spacesignage/addsignageobject") && r.Body.Contains("photo.jpg"));
        }

        // The room's org meeting (its org and type) is read for the room's token as the room opens, and a notification
        // tells the user the space's name.
        [Fact]
        public void OrgMeetingTypeIsReadForTheRoomsToken()
        {
            // The org meeting is keyed by room-1's token, which exists only once the room has been
            // added.
            EnterRoom("room-1", "host-1", b => b.AddOrgMeeting(b.GetRoom("room-1").Token, "org-1", "persistent", "Atrium"));

            var vfb = ManagerComponent<VRMeetingViverseForBusinessManager>.Instance;
            // The org meeting data is null until read, so the wait ends once it arrives.
            Assert.True(EngineHost.RunUntil(() => vfb.GetOrgMeetingData(RoomToken) != null, 6000), session.Trace());
            Assert.Equal("org-1", vfb.GetOrgMeetingData(RoomToken).orgId);
            Assert.Equal("Atrium", vfb.GetOrgMeetingData(RoomToken).name);
            Assert.True(vfb.IsMeetingOrgTypePersistent(RoomToken));
            Assert.False(vfb.IsMeetingOrgTypeDynamic(RoomToken));
            // Only 600 here, as the notification comes after the data already waited for.
            Assert.True(EngineHost.RunUntil(() => UnityEngine.Object.FindObjectsOfType<VRMeeting.Notification.ViewerOmniCommonNotificationView>()
                .Any(v => AppSession.Part<TMPro.TextMeshProUGUI>(v, "messageText").text == "You are now in Atrium."), 600), session.Trace());
        }

        // In the org's space that the admin console lists me as the owner of, the roles panel's option menu opens the
        // assemble-group panel, which lists Bob by his admin-console name; "select all" picks him and "assemble" asks to go on (the
        // empty scene has no floor to place him on), and once confirmed the panel opened again shows him being assembled. Before,
        // "deselect" and "clear all" each take the pick off again.
        [Fact]
        public void HostAssemblesAGroupFromTheRolesPanel()
        {
            EnterRoom("room-1", "host-1", b =>
            {
                string token = b.GetRoom("room-1").Token;
                b.AddOrgMeeting(token, "org-1", "persistent", "Atrium");
                b.AddOmcSpace(new JObject { ["space_id"] = token, ["name"] = "Atrium", ["ownerList"] = new JArray(new JObject { ["acc_id"] = "alice-id", ["name"] = "Alice" }) });
            });
            BobJoins();
            var assemble = OpenAssemblePanel();
            var bob = assemble.GetComponentsInChildren<AssembleGroupUserItemController>(true).Single(item => item.UserId == "bob-id");
            Assert.Equal("Bob", bob.Username);

            Click(assemble, "SelectAllBtnClick");
            Assert.True(bob.IsSelected);
            Click(assemble, "DeselectBtnClick");
            Assert.False(bob.IsSelected);
            Click(assemble, "SelectAllBtnClick");
            Click(assemble, "ClearAllBtnClick");
            Assert.False(bob.IsSelected);
            Click(assemble, "SelectAllBtnClick");
            Click(assemble, "AssembleBtnClick");
            var limitedSpace = AppSession.Part<AssembleGroupPopupDialogController>(assemble, "limitedSpaceDialogController");
            Click(limitedSpace, "ConfirmBtnClick");
            Assert.True(EngineHost.RunUntil(() => UnityEngine.Object.FindObjectOfType<AssembleGroupPanelController>() == null, 100));

            assemble = OpenAssemblePanel();
            Assert.True(assemble.GetComponentsInChildren<AssembleGroupUserItemController>(true).Single(item => item.UserId == "bob-id").IsAssembleGrouping);
        }

        // The assemble-group panel, from the roles panel's option menu once it shows, listing the room's users.
        private AssembleGroupPanelController OpenAssemblePanel()
        {
            var roles = OpenRolesPanel(2);
            session.RunUntil(() => AppSession.Part<GameObject>(roles, "optionMenuBtnRootObj").activeSelf, "no option menu for the space's owner");
            Click(roles, "OptionMenuClick");
            Click(roles, "AssembleGroupBtnClick");
            AssembleGroupPanelController panel = null;
            session.RunUntil(() => (panel = UnityEngine.Object.FindObjectOfType<AssembleGroupPanelController>()) != null
                && panel.GetComponentsInChildren<AssembleGroupUserItemController>(true).Any(), "the assemble-group panel lists no users");
            return panel;
        }

        // The host Bob summons me through the room: after the summon's count-down my avatar stands at the place it names.
        [Fact]
        public void HostsSummonMovesMeToThePlaceItNames()
        {
            EnterRoom("room-1", "pw");
            BobJoins();
            var target = new Vector3(3f, 0f, -2f);
            // One array entry per summoned user for each coordinate and rotation; rotations are
            // zero.
            var summon = new VRMeetingMultiplayerGroupTeleportSummonUserMessage("bob-id", 1, new[] { "alice-id" },
                new[] { target.x }, new[] { target.y }, new[] { target.z }, new[] { 0f }, new[] { 0f }, new[] { 0f }, false);

            PhotonNetwork.NetworkingClient.RpcFrom(PhotonNetwork.CurrentRoom.Players.Values.First(p => p.UserId == "bob-id"), 1, "RpcSynMessage",
                (int)CommonComponent.NetworkTargets.OTHERS, (int)VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageGroupTeleportSummon,
                SerializationHelper<VRMeetingMultiplayerGroupTeleportSummonUserMessage>.SerializeToBytes(summon));

            Transform head = CommonComponent.VRSystem.instance.HmdManager.CameraHeadObj.transform;
            // Within 1 cm of the target, once the count-down has run.
            Assert.True(EngineHost.RunUntil(() => Vector3.Distance(head.position, target) < 0.01f, 900), session.Trace());
        }

        // The texts of the app's notifications raised as the room is entered (listened for once the app has started, as its
        // start takes the listeners off) and then until one holding the awaited text comes (6 s at most).
        private List<string> NoticesOnEntering(Action<BackendServer> given, string awaited)
        {
            var notices = new List<string>();
            EnterRoom("room-1", "host-1", b =>
            {
                given(b);
                // notices is locked on every access, as both the listener and the test touch it.
                session.Listen<VRMeeting.Altatro.VFB.Events.CreateOmniCommonNotificationEvent>(e => { lock (notices) notices.Add(e.message); });
            });
            // RunUntil's result is ignored: the notices are returned whether or not the awaited
            // one came, and each test asserts on them itself.
            EngineHost.RunUntil(() => { lock (notices) return notices.Any(n => n.Contains(awaited)); }, 6000);
            lock (notices) return notices.ToList();
        }

        // A dynamic session of the room that Alice created, with its reminder set a quarter of an hour before the start.
        private static void GivenSession(BackendServer b, string topic, long start, long end)
        {
            string token = b.GetRoom("room-1").Token;
            b.AddOrgMeeting(token, "org-1", "dynamic", "Atrium");
            b.AddDynamicSession("alice-id", new JObject
            {
                ["token"] = token, ["roomId"] = "room-1", ["topic"] = topic, ["startTimestamp"] = start, ["endTimestamp"] = end, ["remindBeforeStart"] = 900,
            });
        }

        // In the org's room, my session that starts in five minutes fires its reminder with its topic and its minutes,
        // and the control bar's calendar button opens the calendar, which shows it and my session that runs into the next day.
        [Fact]
        public void SessionReminderFiresAndTheCalendarShowsIt()
        {
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            var notices = NoticesOnEntering(b =>
            {
                // Start in 300 s and end at 2100 s: five minutes off, lasting half an hour. The
                // notice should name "5".
                GivenSession(b, "Design review", now + 300, now + 2100);
                b.AddDynamicSession("alice-id", new JObject
                {
                    ["token"] = b.GetRoom("room-1").Token, ["roomId"] = "room-1", ["topic"] = "Offsite", ["startTimestamp"] = now + 3600, ["endTimestamp"] = now + 3600 + 86400,
                });
            }, "Design review");
            Assert.Contains(notices, n => n.Contains("Design review") && n.Contains("5"));

            var titles = OpenCalendar();
            Assert.Contains(titles, title => title.Contains("Design review"));
            Assert.Contains(titles, title => title.Contains("Offsite"));

            // its own buttons: next shows the next week's days, the day view today's with my session, previous the day before, the
            // month view this month's days
            var calendar = UnityEngine.Object.FindObjectOfType<AltatroCalendarController>();
            var firstDay = AppSession.Part<TMPro.TMP_Text>(calendar, "dateDay1");
            DateTime week = calendar.NowStartDate;
            // The next week holds no "Design review", and its first day is seven days on from the
            // calendar's week.
            Assert.Empty(ShowDates(calendar, () => Click(calendar, "ClickChangeDateNextBtn")).Where(title => title.Contains("Design review")));
            Assert.Equal(week.AddDays(7).Day.ToString(), firstDay.text);
            Assert.Contains(ShowDates(calendar, () => AppSession.Part<VRMeeting.Menu.InteractionMenu.InteractButton>(calendar, "typeTodayBtn").pressedEvent.Invoke()), title => title.Contains("Design review"));
            // The day view's first date is today.
            Assert.Equal(DateTime.Today.Day.ToString(), firstDay.text);
            ShowDates(calendar, () => Click(calendar, "ClickChangeDatePreBtn"));
            Assert.Equal(DateTime.Today.AddDays(-1).Day.ToString(), firstDay.text);
            // the small month calendar that its month button opens: a day pressed there shows that day
            Click(calendar, "ClickOpenMonthlyCalendarBtn");
            var small = calendar.GetComponentInChildren<AltatroCalendarMonthlySmallController>();
            // (its month title, the calendar's, and its days inside it, which close with it)
            Assert.Contains(small.GetComponentsInChildren<TMPro.TMP_Text>(), title => title.text == AppSession.Part<TMPro.TMP_Text>(calendar, "yearMonth").text);
            // Today's day in the small calendar, matched by its date.
            var today = small.GetComponentsInChildren<VRMeeting.Altatro.VFB.UI.VfbSingleCalendarDayController>().First(day => day.TheDateTime == DateTime.Today);
            ShowDates(calendar, () => today.Button.pressedEvent.Invoke());
            Assert.Equal(DateTime.Today.Day.ToString(), firstDay.text);
            // Pressing a day closes the small calendar, and its days with it.
            Assert.False(today.gameObject.activeInHierarchy);
            ShowDates(calendar, () => AppSession.Part<VRMeeting.Menu.InteractionMenu.InteractButton>(calendar, "typeMonthlyBtn").pressedEvent.Invoke());
            Assert.Contains(calendar.GetComponentsInChildren<AltatroCalendarMonthlyItemView>(), day => day.dateTime == DateTime.Today);
        }

        // The calendar's button pressed: the titles of the sessions it shows once it has loaded its dates.
        private List<string> ShowDates(AltatroCalendarController calendar, Action press)
        {
            press();
            session.RunUntil(() => !AppSession.Part<GameObject>(calendar, "loadingCycle").activeSelf, "the calendar does not load");
            // Only active items are read, so sessions on hidden days are left out.
            return calendar.GetComponentsInChildren<CalendarItemData>().Select(item => AppSession.Part<TMPro.TMP_Text>(item, "Title").text).ToList();
        }

        // The calendar opened with the control bar's calendar button: the titles of the sessions it shows once it has loaded them.
        private List<string> OpenCalendar()
        {
            var calendar = UnityEngine.Object.FindObjectOfType<AltatroCalendarController>();
            Click(ControlBar, "calendarButton");
            session.RunUntil(() => !AppSession.Part<GameObject>(calendar, "loadingCycle").activeSelf, "the calendar does not load");
            // Inactive items count too, as a freshly loaded calendar may not have shown them yet.
            return calendar.GetComponentsInChildren<CalendarItemData>(true).Select(item => AppSession.Part<TMPro.TMP_Text>(item, "Title").text).ToList();
        }

        // On a headset: in my office the dashboard's join button opens the dialog for a session's ID and code; its settings
        // button opens the settings menu; my session listed on it opens the session's info, whose join takes me into its room.
        [Fact]
        public void DashboardOpensTheJoinSessionDialogAndTheSettings()
        {
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            session = AppSession.Boot(backend = new BackendServer(), "alice-id", "Alice", headset: "VIVE Focus 3");
            // The office room's scene is set on the object the backend returns.
            backend.AddRoom("office-alice", "pw", creator: "alice-id", isPersonalOffice: true).CustomScene = "PersonalOffice";
            string atrium = backend.AddRoom("room-2", "pw2", creator: "alice-id", hostCode: "host-2").Token;
            backend.AddOrgMeeting(atrium, "org-1", "dynamic", "Atrium", "room-2");
            backend.AddOmcSpace(new JObject { ["space_id"] = atrium, ["name"] = "Atrium", ["photon_ccu"] = 20 });
            backend.AddDynamicSession("alice-id", new JObject
            {
                ["token"] = atrium, ["roomId"] = "room-2", ["partCode"] = "pw2", ["topic"] = "Standup", ["startTimestamp"] = now - 60, ["endTimestamp"] = now + 300,
            });
            session.EnterLobby();
            session.JoinRoom("office-alice", "pw");
            var dashboard = session.Find<VRMeeting.Altatro.Dashboard.AltatroDashboardController>();

            Click(dashboard, "ClickJoinSessionInputBtn");
            var join = AppSession.Part<AltatroCalendarInputJoinSessionController>(dashboard, "inputJoinDialogue");
            Assert.True(join.gameObject.activeInHierarchy);
            Assert.Equal("Join a session", AppSession.Part<TMPro.TextMeshProUGUI>(join, "titleText").text);
            RoomContentTests.Press(dashboard, "settingBtnVR");
            Assert.NotNull(session.Find<VRMeeting.Menu.PDSGlobalSettingsMenuController>());

            CalendarItemData item = null;
            // The dashboard lists the session only after reading it, so the item is waited for.
            session.RunUntil(() => (item = dashboard.GetComponentsInChildren<CalendarItemData>().FirstOrDefault(i => i.dynamicSessionData.topic == "Standup")) != null, "the session is not listed");
            item.GetComponent<VRMeeting.Menu.InteractionMenu.InteractButton>().pressedEvent.Invoke();
            var info = session.Find<VRMeeting.Altatro.VFB.UI.VfbDynamicSessionInfoUiController>();
            AppSession.Part<VRMeeting.Menu.InteractionMenu.InteractButton>(info, "joinSessionBtn").pressedEvent.Invoke();
            session.RunUntil(() => ManagerComponent<VRMeetingJoinRoomManager>.Instance.LastJoinedFileRoomData?.roomId == "room-2", "the session's room is not joined");
        }

        // In my office the dashboard's refresh reads my org and its spaces; in the calendar that the control bar opens the
        // create button opens the create-session ui with the calendar's slot, I type its topic, pick tomorrow on its date bar's
        // calendar, 10:00 to 11:00 in its time lists, the org's dynamic space in my building (with its capacity) and two members of my org, and create
        // it: the backend adds the session at that time with them and me in it, and the calendar opened again shows it.
        [Fact]
        public void SessionCreatedInTheCalendarIsAddedOnTheBackendAndListed()
        {
            EnterRoom("office-alice", "pw", b =>
            {
                // The office room's scene is set before the lobby so the office opens with its
                // dashboard.
                b.GetRoom("office-alice").CustomScene = "PersonalOffice";
                b.AddOmcBuilding(new JObject { ["building_id"] = "bldg-1", ["name"] = "Head office" });
                foreach (string member in new[] { "alice", "bob", "carol" })
                {
                    // Alice's account already exists, as EnterRoom added it.
                    if (member != "alice") b.AddAccount(member + "-id", member + "-token", member);
                    b.AddOmcMember(member + "-id", "org-1", "Acme", "bldg-1");
                    b.SetOrg(member + "-id", "org-1");
                }
                string atrium = b.AddRoom("room-2", "pw2").Token;
                b.AddOrgMeeting(atrium, "org-1", "dynamic", "Atrium", "room-2", "", "bldg-1");
                b.AddOmcSpace(new JObject { ["space_id"] = atrium, ["name"] = "Atrium", ["photon_ccu"] = 20 });
                // The building itself is a "container" org meeting keyed by its id, not by a room
                // token.
                b.AddOrgMeeting("bldg-1", "org-1", "container", "Head office");
            });
            Assert.True(EngineHost.RunUntil(() => UnityEngine.Object.FindObjectOfType<VRMeeting.Altatro.Dashboard.AltatroDashboardController>() != null, 1200), session.Trace());
            Click(UnityEngine.Object.FindObjectOfType<VRMeeting.Altatro.Dashboard.AltatroDashboardController>(), "ClickRefresh");
            // Only Atrium is dynamic, so one dynamic meeting once the refresh is done.
            Assert.True(EngineHost.RunUntil(() => ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.DynamicMeetings.Count == 1, 3000), session.Trace());

            // No session exists yet, so the calendar starts empty.
            Assert.Empty(OpenCalendar());
            var calendar = UnityEngine.Object.FindObjectOfType<AltatroCalendarController>();
            Assert.True(AppSession.Part<GameObject>(calendar, "createSessionBtn").activeSelf);
            Click(calendar, "ClickCreateSession");
            EngineHost.RunFrames(5);
            var ui = UnityEngine.Object.FindObjectOfType<VRMeeting.Altatro.VFB.UI.VfbDynamicSessionUiController>();
            var view = UnityEngine.Object.FindObjectOfType<VRMeeting.Altatro.VFB.UI.VfbDynamicSessionUiView>();
            // The slot defaults to today's local date in the view's yyyy/MM/dd form.
            Assert.Equal(DateTime.Now.ToString("yyyy/MM/dd"), AppSession.Part<TMPro.TMP_Text>(view, "multiDayStartDateText").text);
            // The reminder defaults to 15 × 60 = 900 seconds.
            Assert.Equal(15 * 60, view.GetReminderSelectedTime());
            // the viewer's keyboard: the default topic taken back key by key, the new one typed and entered
            Click(ui, "SessionTopicInputBarClick");
            var keyboard = UnityEngine.Object.FindObjectOfType<VRMeeting.Menu.MultiLanguageKeyboardBaseController>();
            // One backspace per character of the default topic clears it; "\n" enters the new one.
            AppSession.TypeOnKeys(keyboard, new string('\b', view.GetTopicText().Length) + "design review\n");
            Click(view, "SingleDayTabClick");
            Click(ui, "DateBarClick");
            // its calendar's next month shows that month's days, its previous month this month's again
            var dates = UnityEngine.Object.FindObjectOfType<VRMeeting.Altatro.VFB.UI.VfbCalendarController>();
            // The 1st of this month plus one month plus 20 days is the 21st of next month, a day
            // every month has.
            DateTime nextMonth = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(1).AddDays(20);
            Click(dates, "NextMonthBtnClick");
            Assert.Contains(UnityEngine.Object.FindObjectsOfType<VRMeeting.Altatro.VFB.UI.VfbSingleCalendarDayController>(), day => day.TheDateTime == nextMonth);
            Click(dates, "PrevMonthBtnClick");
            // Tomorrow is the local date. Its 10:00 and 11:00 go through DateTimeOffset to Unix
            // seconds, as the backend's times are compared below.
            DateTime tomorrow = DateTime.Today.AddDays(1);
            AppSession.Part<VRMeeting.Menu.InteractionMenu.InteractButton>(UnityEngine.Object.FindObjectsOfType<VRMeeting.Altatro.VFB.UI.VfbSingleCalendarDayController>()
                .First(day => day.TheDateTime == tomorrow), "button").pressedEvent.Invoke();
            PickTime(ui, "StartTimeBtnClick", "10:00");
            PickTime(ui, "EndTimeBtnClick", "11:00");
            Click(ui, "ChooseSpaceBtnClick");
            var spaces = UnityEngine.Object.FindObjectOfType<VRMeeting.Altatro.VFB.UI.VfbChooseDynamicSpaceUiController>();
            VRMeeting.Altatro.VFB.UI.VfbSingleSpaceItemController atrium = null;
            Assert.True(EngineHost.RunUntil(() => (atrium = UnityEngine.Object.FindObjectsOfType<VRMeeting.Altatro.VFB.UI.VfbSingleSpaceItemController>(true)
                .FirstOrDefault(item => item.Data?.name == "Atrium")) != null, 3000), session.Trace());
            // The capacity text ends with the space's photon_ccu.
            Assert.EndsWith(": 20", AppSession.Part<TMPro.TextMeshProUGUI>(atrium, "capacity").text);
            // the building picked in the spaces' drop-down shows its spaces
            Click(spaces, "DropDownListForContainerClick");
            var building = UnityEngine.Object.FindObjectsOfType<VRMeeting.Altatro.VFB.UI.VfbDropDownItemView>()
                .FirstOrDefault(item => (item.GetData() as VRMeeting.Altatro.VFB.UI.OrgMeetingTokenAndName)?.token == "bldg-1");
            Assert.True(building != null, session.Trace());
            Click(building, "DropDownItemBtnClick");
            // With the building picked, Atrium is the only space shown.
            Assert.Same(atrium, Assert.Single(UnityEngine.Object.FindObjectsOfType<VRMeeting.Altatro.VFB.UI.VfbSingleSpaceItemController>()));
            Click(atrium, "SingleSpaceItemClick");
            // the view's own next
            AppSession.Part<VRMeeting.Menu.InteractionMenu.InteractButton>(view, "nextBtn").OnPressDown(Hand.RIGHT, new InputInfo());
            foreach (string member in new[] { "bob-id", "carol-id" })
            {
                VRMeeting.Altatro.VFB.UI.VfbOrgMemberItemController item = null;
                session.RunUntil(() => (item = UnityEngine.Object.FindObjectsOfType<VRMeeting.Altatro.VFB.UI.VfbOrgMemberItemController>()
                    .FirstOrDefault(i => i.GetOrgMemberData()?.acc_id == member)) != null, "no member " + member);
                AppSession.Part<VRMeeting.Menu.InteractionMenu.InteractButton>(item, "checkBoxBtn").pressedEvent.Invoke();
            }
            Click(UnityEngine.Object.FindObjectOfType<VRMeeting.Altatro.VFB.VfbInviteParticipantPanelController>(), "CreateSessionButtonPress");
            // Exactly one session on the backend once the create goes through.
            Assert.True(EngineHost.RunUntil(() => backend.GetDynamicSessions().Length == 1, 3000), session.Trace());
            var added = backend.GetDynamicSessions()[0];
            Assert.Equal("design review", (string)added["topic"]);
            Assert.Equal(new DateTimeOffset(tomorrow.AddHours(10)).ToUnixTimeSeconds(), (long)added["sessionStartTime"]);
            Assert.Equal(new DateTimeOffset(tomorrow.AddHours(11)).ToUnixTimeSeconds(), (long)added["sessionEndTime"]);

            RequestRecord registered = null;
            // The invited members are sent in one registration request, which follows the create.
            session.RunUntil(() => (registered = backend.Requests.FirstOrDefault(r => r.Path.EndsWith("/registeruservalidation"))) != null, "no one is registered");
            Assert.Contains("bob-id", registered.Body);
            Assert.Contains("carol-id", registered.Body);
            // the calendar opened again, on its day view and the next day
            OpenCalendar();
            ShowDates(calendar, () => AppSession.Part<VRMeeting.Menu.InteractionMenu.InteractButton>(calendar, "typeTodayBtn").pressedEvent.Invoke());
            // The new session is tomorrow, so it shows on the day after today's view.
            Assert.Contains(ShowDates(calendar, () => Click(calendar, "ClickChangeDateNextBtn")), title => title.Contains("design review"));
        }

        // The create-session ui's time button pressed and the time of that name picked in its list.
        private static void PickTime(Component ui, string button, string time)
        {
            Click(ui, button);
            // The time items carry DateTime data; the one whose HH:mm matches is picked.
            Click(UnityEngine.Object.FindObjectsOfType<VRMeeting.Altatro.VFB.UI.VfbDropDownItemView>().First(item => item.GetData() is DateTime t && t.ToString("HH:mm") == time),
                "DropDownItemBtnClick");
        }

        // In the calendar, my session running in the org's other room pressed opens its info, whose join takes me into
        // that room; there my session of later today pressed, its info's edit, the edit ui's delete and the delete dialog's delete
        // take it off the backend and mail its invitees of it.
        [Fact]
        public void ASessionPressedInTheCalendarOpensItsInfoToJoinOrDeleteIt()
        {
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            EnterRoom("room-1", "host-1", b =>
            {
                GivenSession(b, "Design review", now + 600, now + 1200);
                string atrium = b.AddRoom("room-2", "pw2", creator: "alice-id", hostCode: "host-2").Token;
                b.AddOrgMeeting(atrium, "org-1", "dynamic", "Atrium", "room-2");
                b.AddOmcSpace(new JObject { ["space_id"] = atrium, ["name"] = "Atrium", ["photon_ccu"] = 20 });
                b.AddDynamicSession("alice-id", new JObject
                {
                    ["token"] = atrium, ["roomId"] = "room-2", ["partCode"] = "pw2", ["customScene"] = "Atrium", ["topic"] = "Standup", ["startTimestamp"] = now - 60, ["endTimestamp"] = now + 300,
                });
                // The preview is 64 by 36, so a texture 64 wide is the backend's picture.
                b.SetScenePreview("Atrium", RoomContentTests.Picture(64, 36));
            });
            OpenCalendar();
            var info = PressSession("Standup");
            // the space's picture, as the backend holds it for the session's scene
            session.RunUntil(() => AppSession.Part<RawImage>(info, "img").texture?.width == 64, "the space's picture is not shown");
            AppSession.Part<VRMeeting.Menu.InteractionMenu.InteractButton>(info, "joinSessionBtn").pressedEvent.Invoke();
            session.RunUntil(() => ManagerComponent<VRMeetingJoinRoomManager>.Instance.LastJoinedFileRoomData?.roomId == "room-2", "the session's room is not joined");

            OpenCalendar();
            info = PressSession("Design review");
            // its participants: a row with my name
            session.RunUntil(() => info.GetComponentsInChildren<VRMeeting.Altatro.VFB.UI.VfbOrgMemberItemController>().Any(row => AppSession.Part<TMPro.TMP_Text>(row, "nameText").text == "alice"), "no participant row");
            AppSession.Part<VRMeeting.Menu.InteractionMenu.InteractButton>(info, "editSessionBtn").pressedEvent.Invoke();
            EngineHost.RunFrames(5);
            var ui = UnityEngine.Object.FindObjectOfType<VRMeeting.Altatro.VFB.UI.VfbDynamicSessionUiController>();
            Click(ui, "DeleteBtnClick");
            // the delete dialog's cancel closes it, and the session stays
            var delete = session.Find<VRMeeting.Altatro.VFB.UI.VfbDynamicSessionDeleteUiDialog>();
            Click(delete, "CancelBtnClick");
            Assert.False(delete.gameObject.activeInHierarchy);
            // Cancel sends no remove request.
            Assert.DoesNotContain(backend.Requests, r => r.Path.EndsWith("/removedynamicsession"));
            Click(ui, "DeleteBtnClick");
            Click(session.Find<VRMeeting.Altatro.VFB.UI.VfbDynamicSessionDeleteUiDialog>(), "DeleteBtnClick");
            // The backend marks the session removed instead of dropping it, so it is still found
            // by topic.
            session.RunUntil(() => backend.GetDynamicSessions().Single(s => (string)s["topic"] == "Design review")["removed"].Value<bool>(), "the session is not removed");
            string removed = backend.GetDynamicSessions().Single(s => (string)s["topic"] == "Design review")["id"].ToString();
            // The removal mail must name the removed session's id.
            session.RunUntil(() => backend.GetSentMails().Any(m => (string)m["action_type"] == "remove" && (string)m["session_id"] == removed), "its invitees are not mailed of its removal");
            session.RunUntil(() => session.Logged("[OnDeleteBtnClick] UnRegisterUserValidation complete"), "I am not unregistered from the removed session");
        }

        // The calendar's join button opens the join-by-code panel; my session's ID typed with a wrong code is refused,
        // with its code it takes me into the session's room, where I am found registered to it.
        [Fact]
        public void JoiningBySessionCodeRefusesAWrongCodeAndJoinsWithTheRightOne()
        {
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            EnterRoom("room-1", "host-1", b =>
            {
                b.AddOrgMeeting(b.GetRoom("room-1").Token, "org-1", "dynamic", "Hall");
                string atrium = b.AddRoom("room-2", "pw2", creator: "alice-id", hostCode: "host-2").Token;
                b.AddOrgMeeting(atrium, "org-1", "dynamic", "Atrium", "room-2");
                b.AddOmcSpace(new JObject { ["space_id"] = atrium, ["name"] = "Atrium", ["photon_ccu"] = 20 });
                b.AddDynamicSession("alice-id", new JObject
                {
                    ["token"] = atrium, ["roomId"] = "room-2", ["hostCode"] = "host-2", ["partCode"] = "pw2", ["customScene"] = "Atrium",
                    ["topic"] = "Standup", ["startTimestamp"] = now - 60, ["endTimestamp"] = now + 300,
                });
            });
            // The session's ID and code are the ones the backend gave the only session it holds.
            var standup = backend.GetDynamicSessions().Single();
            OpenCalendar();
            Click(UnityEngine.Object.FindObjectOfType<AltatroCalendarController>(), "ClickJoinSessionInputBtn");
            var panel = session.Find<AltatroCalendarInputJoinSessionController>();
            Type(panel, "ClickSessionIDInput", (string)standup["sessionId"]);
            Type(panel, "ClickSessionCodeInput", "0000");
            Click(panel, "ClickJoinSessionBtn");
            // The error text shows for the wrong code, and the panel stays open for the next try.
            session.RunUntil(() => AppSession.Part<GameObject>(panel, "errorText").activeSelf, "the wrong code is not refused");

            Type(panel, "ClickSessionCodeInput", (string)standup["sessionCode"]);
            Click(panel, "ClickJoinSessionBtn");
            session.RunUntil(() => ManagerComponent<VRMeetingJoinRoomManager>.Instance.LastJoinedFileRoomData?.roomId == "room-2", "the session's room is not joined");
            // there I am found registered to the running session, which stays the one I am in
            session.RunUntil(() => session.Logged("RetrieveUserValidationOfDynamicSessionComplete] User is invited"), "my registration to the session is not confirmed");
            // Once joined, the current dynamic session is the running one, compared by id.
            Assert.Equal((long)standup["id"], VRMeetingDataManager.instance.SessionData.CurrentVfbDynamicSessionData?.id);
        }

        // In my office, my org's meetings read by the dashboard's refresh, Bob's session in a space of the org's head office starts
        // in 40 minutes; joined by its ID and code on the dashboard I am told it hasn't started while I am a member of the branch only, and
        // once the admin console holds me as the head office's member too the same join takes me into its room.
        [Fact]
        public void JoiningBySessionCodeBeforeItsStartLetsTheBuildingsMembersIn()
        {
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            EnterRoom("office-alice", "pw", b =>
            {
                b.GetRoom("office-alice").CustomScene = "PersonalOffice";
                b.AddAccount("bob-id", "bob-token", "Bob");
                b.AddOmcBuilding(new JObject { ["building_id"] = "bldg-1", ["name"] = "Head office" });
                b.AddOmcBuilding(new JObject { ["building_id"] = "bldg-2", ["name"] = "Branch" });
                b.AddOmcMember("alice-id", "org-1", "Acme", "bldg-2");
                b.SetOrg("alice-id", "org-1");
                string atrium = b.AddRoom("room-2", "pw2", creator: "bob-id", hostCode: "host-2").Token;
                b.AddOrgMeeting(atrium, "org-1", "dynamic", "Atrium", "room-2", "", "bldg-1");
                b.AddOmcSpace(new JObject { ["space_id"] = atrium, ["name"] = "Atrium", ["photon_ccu"] = 20 });
                b.AddDynamicSession("bob-id", new JObject
                {
                    ["token"] = atrium, ["roomId"] = "room-2", ["hostCode"] = "host-2", ["partCode"] = "pw2", ["customScene"] = "Atrium",
                    ["topic"] = "Planning", ["startTimestamp"] = now + 2400, ["endTimestamp"] = now + 4800,
                });
            });
            // Read from the backend for the ID and code it gave the session.
            var planning = backend.GetDynamicSessions().Single();
            VRMeeting.Altatro.Dashboard.AltatroDashboardController dashboard = null;
            session.RunUntil(() => (dashboard = UnityEngine.Object.FindObjectOfType<VRMeeting.Altatro.Dashboard.AltatroDashboardController>()) != null, "no dashboard");
            Click(dashboard, "ClickRefresh");
            session.RunUntil(() => ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.DynamicMeetings.Count == 1, "the org's meetings are not read");
            // Non-member first, then member. The join steps are the same both times, and only the
            // second gets into the room.
            foreach (bool member in new[] { false, true })
            {
                // Alice is now listed in both the branch and the head office.
                if (member) backend.AddOmcMember("alice-id", "org-1", "Acme", "bldg-2", "bldg-1");
                Click(dashboard, "ClickJoinSessionInputBtn");
                var panel = AppSession.Part<AltatroCalendarInputJoinSessionController>(dashboard, "inputJoinDialogue");
                Type(panel, "ClickSessionIDInput", (string)planning["sessionId"]);
                Type(panel, "ClickSessionCodeInput", (string)planning["sessionCode"]);
                Click(panel, "ClickJoinSessionBtn");
                if (!member) session.RunUntil(() => UnityEngine.Object.FindObjectsOfType<VRMeeting.Notification.ViewerOmniCommonNotificationView>()
                    .Any(v => AppSession.Part<TMPro.TextMeshProUGUI>(v, "messageText").text == "This session hasn't started yet."), "I am not told it hasn't started");
            }
            session.RunUntil(() => ManagerComponent<VRMeetingJoinRoomManager>.Instance.LastJoinedFileRoomData?.roomId == "room-2", "the session's room is not joined");
        }

        // The panel's field pressed, what it holds taken back on the viewer's keyboard and the text typed on its keys (its caps lock
        // pressed where a letter's case is not the one it shows).
        private static void Type(Component panel, string field, string text)
        {
            Click(panel, field);
            var keyboard = UnityEngine.Object.FindObjectOfType<VRMeeting.Menu.MultiLanguageKeyboardBaseController>();
            // Eight backspaces clear up to eight characters left in the field.
            AppSession.TypeOnKeys(keyboard, new string('\b', 8));
            foreach (char c in text)
            {
                // Caps lock is pressed only when a letter's case differs from the keys shown;
                // digits and symbols skip it.
                if (char.IsLetter(c) && char.IsUpper(c) != AppSession.Part<GameObject>(keyboard, "upperCaseKeysRoot").activeSelf) Click(keyboard, "CaplocksBtnClicked");
                AppSession.TypeOnKeys(keyboard, c.ToString());
            }
            AppSession.TypeOnKeys(keyboard, "\n");
        }

        // The calendar's session of that topic pressed: the session's info that it opens.
        private VRMeeting.Altatro.VFB.UI.VfbDynamicSessionInfoUiController PressSession(string topic)
        {
            var item = UnityEngine.Object.FindObjectOfType<AltatroCalendarController>().GetComponentsInChildren<CalendarItemData>().First(i => i.dynamicSessionData.topic == topic);
            item.GetComponent<VRMeeting.Menu.InteractionMenu.InteractButton>().pressedEvent.Invoke();
            return session.Find<VRMeeting.Altatro.VFB.UI.VfbDynamicSessionInfoUiController>();
        }

        // The button of that name that the owner's prefab wires, pressed (a control bar's, or one named after its handler); two
        // frames go by.
        internal static void Click(Component owner, string button)
        {
            AppSession.Part<Button>(owner, button).onClick.Invoke();
            // Two frames let the handler's result show.
            EngineHost.RunFrames(2);
        }

        // The reminder of a session that has ended is taken off the backend and shows nothing.
        [Fact]
        public void ReminderOfAnEndedSessionIsRemovedAndShowsNothing()
        {
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            // The session ended an hour ago.
            EnterRoom("room-1", "host-1", b => GivenSession(b, "Old review", now - 7200, now - 3600));

            Assert.True(EngineHost.RunUntil(() => backend.Requests.Any(r => r.Path.EndsWith("vfbdynamicsessionreminder/removemyreminder")), 6000), session.Trace());
            // The ended reminder is removed without reading its session.
            Assert.DoesNotContain(backend.Requests, r => r.Path.EndsWith("vfbdynamicsession/retrievedynamicsessionbyid"));
        }

        // Reminders are an org's: in a room that is no org meeting, the reminder device asks for none.
        [Fact]
        public void RoomWithoutAnOrgMeetingAsksForNoReminders()
        {
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            EnterRoom("room-1", "host-1", b => b.AddDynamicSession("alice-id", new JObject
            {
                ["token"] = b.GetRoom("room-1").Token, ["topic"] = "Design review", ["startTimestamp"] = now + 300, ["endTimestamp"] = now + 2100, ["remindBeforeStart"] = 900,
            }));

            Assert.True(EngineHost.RunUntil(() => UnityEngine.Object.FindObjectOfType<VRMeeting.Altatro.DynamicSessionReminderDevice>() != null, 3000), session.Trace());
            // Waiting the whole 3000 must end without the request.
            Assert.False(EngineHost.RunUntil(() => backend.Requests.Any(r => r.Path.EndsWith("vfbdynamicsessionreminder/retrievemyreminders")), 3000));
        }

        // Entering my own personal office makes me its owner; the viewer walks there on the keys, and the roles
        // panel lists me.
        [Fact]
        public void EnteringMyOwnOfficeMakesMeItsOwner()
        {
            EnterRoom("office-alice", "pw");

            Assert.True(VRMeetingDataManager.instance.UsersData.Me.IsRoomOwner);
            Assert.Equal(RoomUserRole.Owner, VRMeetingMultiplayerManager.instance.CurrentRoomUserRole);
            Assert.True(AppFlowUtils.IsLastOfficeOwner);
            int moves = 0;
            session.Listen<VRMeeting.Events.ViewerMode.ViewerModeAvatarMoveEvent>(e => moves++);
            Input.SetKey(KeyCode.W, true);
            EngineHost.RunFrames(10);
            Input.SetKey(KeyCode.W, false);
            // One move event per frame while W is held: ten frames, ten moves.
            Assert.Equal(10, moves);
            // The office holds only me, so one row is enough.
            Assert.NotNull(Row(OpenRolesPanel(1), "alice-id"));
        }

        // Bob, who is no member of the org's building, enters its room as a guest: the admin console records his entry
        // once.
        [Fact]
        public void AGuestEnteringAnOrgsBuildingIsRecordedOnce()
        {
            // Booted as bob-id; Alice, the room's creator, is added by EnterRoom.
            EnterRoom("room-1", "pw", b => b.AddOrgMeeting(b.GetRoom("room-1").Token, "org-1", "container", "Head office"), "bob-id");

            session.RunUntil(() => backend.GuestEntered(RoomToken, "bob-id"), "the guest's entry is not recorded");
            Assert.True(VRMeetingDataManager.instance.UsersData.Me.IsGuest);
            // A hundred more frames, and still a single entry request.
            EngineHost.RunFrames(100);
            Assert.Single(backend.Requests, r => r.Path.Contains("set_guest_entry_time"));
        }

        // Another user enters my office as a guest; the app keeps it as the last office they were a guest in.
        [Fact]
        public void AnotherUserEntersMyOfficeAsAGuest()
        {
            // Booted as Bob into an office Alice created.
            EnterRoom("office-alice", "pw", accountId: "bob-id");

            Assert.False(VRMeetingDataManager.instance.UsersData.Me.IsRoomOwner);
            Assert.Equal(RoomUserRole.Guest, VRMeetingMultiplayerManager.instance.CurrentRoomUserRole);
            Assert.False(AppFlowUtils.IsLastOfficeOwner);
            Assert.Equal(backend.GetRoom("office-alice").Token, AppFlowUtils.LastOfficeToken);
        }

        // In the viewer lobby: its personal office list lists the offices I was invited to; picking one fills its room ID
        // and password, picking another unticks the first, and the agenda's join (the one shown beside the list) enters that office.
        [Fact]
        public void TheViewerLobbysOfficeListJoinsAnOfficeIWasInvitedTo()
        {
            session = AppSession.Boot(new BackendServer(), "bob-id", "Bob");
            session.Backend.AddRoom("office-alice", "pw", creator: "alice-id", isPersonalOffice: true).Invited.Add("bob-id");
            session.Backend.AddRoom("office-carol", "pw2", creator: "carol-id", isPersonalOffice: true).Invited.Add("bob-id");
            session.EnterLobby();

            VRMeeting.NoneVR.ViewerPersonalOfficeRoomItemController[] offices = null;
            session.RunUntil(() => (offices = UnityEngine.Object.FindObjectsOfType<VRMeeting.NoneVR.ViewerPersonalOfficeRoomItemController>().OrderBy(o => o.RoomId).ToArray()).Length == 2, "the offices are not listed");
            // Ticking the second office unticks the first.
            AppSession.Part<Toggle>(offices[0], "itemToggle").isOn = true;
            AppSession.Part<Toggle>(offices[1], "itemToggle").isOn = true;
            Assert.False(offices[0].IsToggleOn);
            Assert.True(offices[1].IsToggleOn);
            var login = session.Find<WaitLoginStateLoginCanvasController>();
            // The login fields hold the last office picked.
            Assert.Equal(("office-carol", "pw2"), (login.roomIdInputField.text, login.passwordField.text));
            AppSession.Part<Button>(session.Find<VRMeeting.NoneVR.ViewerAgendaController>(), "joinButton").onClick.Invoke();
            session.RunUntil("OnlineRoomState");
            Assert.Contains("bob-id", session.Backend.GetRoom("office-carol").Present);
        }

        // In the viewer lobby: picking an office I was invited to, then my own office, and the join enters mine, as its owner.
        [Fact]
        public void TheViewerLobbysSelfOfficeEntersMyOffice()
        {
            session = AppSession.Boot(new BackendServer(), "alice-id", "Alice");
            session.Backend.AddRoom("office-bob", "pw0", creator: "bob-id", isPersonalOffice: true).Invited.Add("alice-id");
            session.Backend.AddRoom("office-alice", "pw", creator: "alice-id", hostCode: "host-1", isPersonalOffice: true);
            session.EnterLobby();

            VRMeeting.NoneVR.ViewerPersonalOfficeRoomItemController office = null;
            session.RunUntil(() => (office = UnityEngine.Object.FindObjectOfType<VRMeeting.NoneVR.ViewerPersonalOfficeRoomItemController>()) != null, "the office is not listed");
            AppSession.Part<Toggle>(office, "itemToggle").isOn = true;
            var self = session.Find<VRMeeting.NoneVR.ViewerSelfOfficeController>();
            AppSession.Part<Toggle>(self, "itemToggle").isOn = true;
            Assert.True(AppSession.Part<Toggle>(self, "itemToggle").isOn);
            AppSession.Part<Button>(session.Find<VRMeeting.NoneVR.ViewerAgendaController>(), "joinButton").onClick.Invoke();
            session.RunUntil("OnlineRoomState");
            Assert.Contains("alice-id", session.Backend.GetRoom("office-alice").Present);
            Assert.True(VRMeetingDataManager.instance.UsersData.Me.IsRoomOwner);
        }

        // In the viewer lobby: picking my own office, then an office I was invited to, and the join enters the invited one.
        [Fact]
        public void TheViewerLobbysOfficeListJoinsAnInvitedOfficePickedAfterMyOwn()
        {
            session = AppSession.Boot(new BackendServer(), "bob-id", "Bob");
            session.Backend.AddRoom("office-bob", "pw0", creator: "bob-id", hostCode: "host-0", isPersonalOffice: true);
            session.Backend.AddRoom("office-alice", "pw", creator: "alice-id", isPersonalOffice: true).Invited.Add("bob-id");
            session.EnterLobby();

            VRMeeting.NoneVR.ViewerPersonalOfficeRoomItemController office = null;
            session.RunUntil(() => (office = UnityEngine.Object.FindObjectOfType<VRMeeting.NoneVR.ViewerPersonalOfficeRoomItemController>()) != null, "the office is not listed");
            AppSession.Part<Toggle>(session.Find<VRMeeting.NoneVR.ViewerSelfOfficeController>(), "itemToggle").isOn = true;
            AppSession.Part<Toggle>(office, "itemToggle").isOn = true;
            Assert.True(office.IsToggleOn);
            AppSession.Part<Button>(session.Find<VRMeeting.NoneVR.ViewerAgendaController>(), "joinButton").onClick.Invoke();
            session.RunUntil("OnlineRoomState");
            Assert.Contains("bob-id", session.Backend.GetRoom("office-alice").Present);
            Assert.DoesNotContain("bob-id", session.Backend.GetRoom("office-bob").Present);
        }

        // In the viewer lobby: the agenda lists today's meetings I hold or was invited to, not another's; one I am invited to
        // after it opened shows on its refresh; picking my own, then the invited one, fills its room ID and password, and the agenda's join enters it.
        [Fact]
        public void TheViewerLobbysAgendaJoinsAMeetingIWasInvitedTo()
        {
            session = AppSession.Boot(new BackendServer(), "bob-id", "Bob");
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            session.Backend.AddRoom("meeting-bob", "pw0", creator: "bob-id", hostCode: "host-0", startTime: now - 600, endTime: now + 3600);
            session.Backend.AddRoom("meeting-carol", "pw2", creator: "carol-id", startTime: now - 600, endTime: now + 3600);
            session.EnterLobby();

            Func<VRMeeting.NoneVR.ViewerAgendaRoomItemController[]> listed = () => UnityEngine.Object.FindObjectsOfType<VRMeeting.NoneVR.ViewerAgendaRoomItemController>().OrderBy(m => m.RoomId).ToArray();
            session.RunUntil(() => listed().Length > 0, "the meetings are not listed");
            // meeting-alice is added after the list first shows, so only the refresh can list it.
            // carol's meeting, not shared with Bob, stays off the list.
            session.Backend.AddRoom("meeting-alice", "pw", creator: "alice-id", hostCode: "host-1", startTime: now - 600, endTime: now + 3600).Invited.Add("bob-id");
            var agenda = session.Find<VRMeeting.NoneVR.ViewerAgendaController>();
            AppSession.Part<Button>(agenda, "refreshButton").onClick.Invoke();
            session.RunUntil(() => listed().Length > 1, "the refresh lists no new meeting");
            var meetings = listed();
            // Sorted by room id, so [0] is Alice's meeting and [1] is Bob's.
            Assert.Equal(new[] { "meeting-alice", "meeting-bob" }, meetings.Select(m => m.RoomId));
            AppSession.Part<Toggle>(meetings[1], "itemToggle").isOn = true;
            AppSession.Part<Toggle>(meetings[0], "itemToggle").isOn = true;
            Assert.False(meetings[1].IsToggleOn);
            var login = session.Find<WaitLoginStateLoginCanvasController>();
            Assert.Equal(("meeting-alice", "pw"), (login.roomIdInputField.text, login.passwordField.text));
            AppSession.Part<Button>(agenda, "joinButton").onClick.Invoke();
            session.RunUntil("OnlineRoomState");
            Assert.Contains("bob-id", session.Backend.GetRoom("meeting-alice").Present);
        }

        // In the viewer lobby: a user with no office of his own, invited to another's, picks his own office and the join:
        // the backend lists him no office, so he enters none.
        [Fact]
        public void TheViewerLobbysSelfOfficeEntersNoOfficeForAUserWithoutOne()
        {
            session = AppSession.Boot(new BackendServer(), "dave-id", "Dave");
            session.Backend.AddRoom("office-bob", "pw", creator: "bob-id", hostCode: "host-1", isPersonalOffice: true).Invited.Add("dave-id");
            session.EnterLobby();

            AppSession.Part<Toggle>(session.Find<VRMeeting.NoneVR.ViewerSelfOfficeController>(), "itemToggle").isOn = true;
            var join = AppSession.Part<Button>(session.Find<VRMeeting.NoneVR.ViewerAgendaController>(), "joinButton");
            join.onClick.Invoke();
            session.RunUntil(() => session.Logged("OnGetSelfPersonalOffice] Fail. List is empty."), "the empty list is not logged");
            // A hundred frames give any join time to start; the button is still off after them.
            EngineHost.RunFrames(100);
            Assert.False(join.interactable);
            Assert.DoesNotContain("dave-id", session.Backend.GetRoom("office-bob").Present);
            Assert.DoesNotContain("OnlineRoomState", session.States);
        }
    }
}
