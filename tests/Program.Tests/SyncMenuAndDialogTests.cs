using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Backend;
using CommonComponent;
using Photon.Pun;
using SmartLocalization;
using UnityEngine;
using VerseHomeUI;
using VRMeeting;
using VRMeeting.Dialog;
using VRMeeting.Events.AppEvents;
using VRMeeting.Events.HostControl;
using VRMeeting.Events.PDS.UI.Panel;
using VRMeeting.Events.UI;
using VRMeeting.Menu;
using VRMeeting.Menu.InteractionMenu;
using VRMeeting.Multiplayer;
using VRMeeting.PDS.UI.Panel;
using VRMeeting.Session;
using VRMeeting.SyncMenu;
using VRMeeting.SyncMenu.Panel;
using Xunit;

namespace Program.Tests
{
    // The in-room sync menu, the dialogs and the error pop-ups.
    public class SyncMenuAndDialogTests
    {
        // From the start to the account choice, where the app waits for the platform's account.
        internal static IStateManager Boot(BackendServer backend)
        {
            // The engine and the network state are reset so nothing from an earlier test carries
            // into this boot.
            EngineHost.Reset();
            PhotonNetwork.ApplicationQuit();
            backend.Start();
            // The server config is written before the boot scene is created, so the boot finds it.
            backend.WriteServerConfig(Application.persistentDataPath);
            var stateManager = Start.Boot.CreateBootScene(TextWriter.Null);
            // No platform account is given here, so the app stops at the account choice. 20000 is
            // the limit passed to RunUntilWaiting.
            Assert.Equal("SelectAccountState", Start.Boot.RunUntilWaiting(stateManager, 20000));
            return stateManager;
        }

        // From the start into a meeting room: the app started with the account signed in on the platform (on the headset named, in
        // viewer mode without one), the lobby reached, and the room's ID and password typed into the lobby's login menu; the online
        // room creates its devices one a frame.
        internal static AppSession EnterRoom(BackendServer backend, string headset = null)
        {
            var session = AppSession.Boot(backend, "alice-id", "Alice", headset: headset);
            // The room is added before the lobby is entered, so the join finds it.
            backend.AddRoom("room-1", "pw", "alice-id");
            session.EnterLobby();
            session.JoinRoom("room-1", "pw");
            session.RunUntil(() => UnityEngine.Object.FindObjectOfType<PDSSyncMenuPocDevice>() != null, "no sync menu device");
            // The devices are created one per frame, so the frames run here are meant to cover all
            // of them before the state check.
            EngineHost.RunFrames(150);
            Assert.Equal((int)VRMeetingStateEnum.OnlineRoomState, session.StateManager.GetCurStateId());
            return session;
        }

        // On a headset the user presses the right controller's menu button: the sync menu opens once no second press follows.
        internal static PDSSyncMenuController OpenSyncMenu(AppSession session)
        {
            // The button is held for two frames and then released. The menu opens only once no
            // second press follows, which is why the menu is then waited for.
            VRSystem.instance.RightControllerManager.SetButtonPressed(ButtonId.APPLICATION_MENU, true);
            EngineHost.RunFrames(2);
            VRSystem.instance.RightControllerManager.SetButtonPressed(ButtonId.APPLICATION_MENU, false);
            PDSSyncMenuController menu = null;
            session.RunUntil(() => (menu = UnityEngine.Object.FindObjectOfType<PDSSyncMenuController>()) != null, "the sync menu did not open");
            // Frames run for the menu to finish opening before it is used.
            EngineHost.RunFrames(30);
            return menu;
        }

        // A button of the sync menu pressed (its part of that name).
        internal static void Press(PDSSyncMenuController menu, string button)
        {
            AppSession.Part<InteractButton>(menu, button).OnPressDown(Hand.RIGHT, new InputInfo());
        }

        // A wedge of the sync menu pressed: the right controller's press on its view's hit target (the panel's or tool's button,
        // or the name of another, a tool's option button), which its laser reaches only while the target is on.
        internal static void PressWedge(Component wedge, string hitTarget = null)
        {
            // Inactive children are searched as well, so a target that is off is still found. The
            // collider check then reports it by name. With no name given, the target is the child
            // whose name ends in "ButtonCollider".
            HoverInteractable hit = wedge.GetComponentsInChildren<HoverInteractable>(true)
                .First(h => hitTarget == null ? h.name.EndsWith("ButtonCollider") : h.name == hitTarget);
            Assert.True(hit.GetComponent<Collider>().enabled, wedge.name + "'s hit target is off");
            hit.buttonPressDownEvents.Invoke(Hand.RIGHT, new InputInfo());
        }

        // The sync menu's hit target of that name (a wedge's, or its expansion area's), which the laser reaches only while it is on.
        private static HoverInteractable HitTarget(PDSSyncMenuController menu, string name)
        {
            // FirstOrDefault together with the assert gives a readable failure instead of an
            // exception when the target is missing.
            HoverInteractable hit = menu.GetComponentsInChildren<HoverInteractable>(true).FirstOrDefault(h => h.name == name);
            Assert.True(hit != null && hit.gameObject.activeInHierarchy, "the sync menu's " + name + " is off");
            return hit;
        }

        // The marks of that name (selectedBoard, prohibitedMark) that the wedges show.
        private static bool[] Marks(IEnumerable<Component> wedges, string mark)
        {
            // activeSelf reads the mark's own flag, whatever its parents show.
            return wedges.Select(wedge => AppSession.Part<GameObject>(wedge, mark).activeSelf).ToArray();
        }

        // Leaving the room: on a headset the sync menu's leave button, in viewer mode the control bar's quit button and the
        // dialog's confirm; the app goes back to the lobby and nothing of the room stays.
        internal static void LeaveRoom(AppSession session)
        {
            if (VRSystem.instance.IsNonVRMode)
            {
                MeetingPlatformTests.Click(UnityEngine.Object.FindObjectOfType<VRMeeting.NoneVR.UICanvas.ViewerInRoomControlBarController>(), "quitButton");
                VRMeeting.NoneVR.UICanvas.CommonMessageDlgCanvasController dialog = null;
                session.RunUntil(() => (dialog = UnityEngine.Object.FindObjectsOfType<VRMeeting.NoneVR.UICanvas.CommonMessageDlgCanvasController>()
                    .FirstOrDefault(d => d.DialogGoal == VRMeeting.NoneVR.UICanvas.CommonMessageDlgCanvasController.DlgGoal.NonVrInRoomQuit)) != null, "no leave dialog");
                RoomContentTests.Press(dialog, "confirmBtn");
            }
            else
            {
                Press(OpenSyncMenu(session), "leaveBtn");
            }
            // Both ways of leaving end at DetermineNextRoomState.
            session.RunUntil("DetermineNextRoomState");
        }

        private static string Text(string key)
        {
            // A missing key becomes an empty string.
            return LanguageManager.Instance.GetTextValue(key) ?? "";
        }

        // On a headset in the room the right controller's menu button opens the sync menu; each wing button raises its
        // panel's event and the window stack opens the panels the events name; each wedge has its own label and highlight, which
        // shows a panel's wedge selected while its panel is open and a tool's wedge prohibited while the host locks the tool.
        [Fact]
        public void SyncMenuButtonsOpenTheirPanels()
        {
            using (var session = EnterRoom(new BackendServer(), "VIVE Focus 3"))
            {
                var raised = new List<string>();
                session.Listen<PDSOpenFileBrowserPanelEvent>(e => raised.Add("file"));
                session.Listen<PDSOpenWebBrowserPanelEvent>(e => raised.Add("web"));
                session.Listen<PDSOpenVirtualDesktopPanelEvent>(e => raised.Add("desktop"));
                session.Listen<PDSOpenWhiteboardPanelEvent>(e => raised.Add("whiteboard"));
                session.Listen<OpenRolesAndPermissionPanelEvent>(e => raised.Add("host"));

                var menu = OpenSyncMenu(session);
                var wedges = new Component[] { menu.GetComponentInChildren<PDSFilePanelButtonMenuController>(), menu.GetComponentInChildren<PDSWebPanelButtonMenuController>(),
                    menu.GetComponentInChildren<PDSDesktopViewerPanelButtonMenuController>(), menu.GetComponentInChildren<PDSWhiteboardPanelButtonMenuController>(),
                    menu.GetComponentInChildren<PDSHostControlPanelButtonMenuController>() };
                var tools = menu.GetComponentsInChildren<VRMeeting.SyncMenu.Tool.PDSIToolButtonMenuController>();
                var all = wedges.Concat(tools).ToArray();
                // A new bool array is all false, so every selected and prohibited mark must be off
                // when the menu opens.
                Assert.Equal(new bool[2 * all.Length], Marks(all, "selectedBoard").Concat(Marks(all, "prohibitedMark")));
                // at opening the web, whiteboard, comment and camera wedges show their names
                var labels = new[] { (wedges[1], "panelLabel"), (wedges[3], "panelLabel"),
                    (menu.GetComponentInChildren<VRMeeting.SyncMenu.Tool.PDSCommentButtonMenuController>(), "toolLabel"), (menu.GetComponentInChildren<VRMeeting.SyncMenu.Tool.PDSCameraButtonMenuController>(), "toolLabel") };
                Assert.Equal(new[] { "Web", "Whiteboard", "Comment", "Camera" }, labels.Select(l => AppSession.Part<TMPro.TextMeshProUGUI>(l.Item1, l.Item2).text));

                // The file and web panels are opened together, and both wedges show selected at
                // once.
                PressWedge(wedges[0]);
                PressWedge(wedges[1]);
                EngineHost.RunFrames(5);
                Assert.NotNull(UnityEngine.Object.FindObjectOfType<PDSPanelFileBrowserController>());
                Assert.Equal(new[] { true, true, false, false, false }, Marks(wedges, "selectedBoard"));

                // Pressing the file button again closes its panel and takes its wedge's highlight off, the web wedge's stays.
                PressWedge(wedges[0]);
                EngineHost.RunFrames(5);
                Assert.Null(UnityEngine.Object.FindObjectOfType<PDSPanelFileBrowserController>());
                Assert.Equal(new[] { false, true, false, false, false }, Marks(wedges, "selectedBoard"));

                // The first two wedges are skipped: web is already open, and file was pressed
                // again above.
                foreach (var wedge in wedges.Skip(2)) PressWedge(wedge);
                EngineHost.RunFrames(5);
                // "file" appears twice because the file wedge was pressed twice, once to open and
                // once to close.
                Assert.Equal(new[] { "file", "web", "file", "desktop", "whiteboard", "host" }, raised);
                Assert.NotNull(UnityEngine.Object.FindObjectOfType<PDSPanelWebBrowserController>());
                Assert.NotNull(UnityEngine.Object.FindObjectOfType<PDSPanelVirtualDesktopController>());
                Assert.NotNull(UnityEngine.Object.FindObjectOfType<PDSPanelWhiteboardController>());

                // The wedges that name themselves show their own labels.
                Assert.Equal(new[] { "Files", "Desktop", "Host controls" }, new[] { wedges[0], wedges[2], wedges[4] }.Select(w => AppSession.Part<TMPro.TextMeshProUGUI>(w, "panelLabel").text));

                // The host Bob locks Alice's laser pen: only the laser pen's wedge shows prohibited.
                var bob = AppSession.OtherPlayerJoins("bob-id", "Bob");
                RoomCommunicationTests.FromPlayer(bob, VRMeeting.Multiplayer.VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageHostControlLockLaser,
                    new VRMeeting.Multiplayer.VRMeetingMultiplayerHostControlLockLaserRoomMessage("bob-id", 1, "alice-id", true));
                EngineHost.RunFrames(10);
                // Only the laser pen's tool wedge is prohibited; every other tool's mark stays
                // off.
                Assert.Equal(tools.Select(tool => tool is VRMeeting.SyncMenu.Tool.PDSLaserPenButtonMenuController), Marks(tools, "prohibitedMark"));
                LeaveRoom(session);
            }
        }

        // The laser entering the sync menu's right wedge opens the wedge, and its leaving the wedge's expansion area closes
        // it; a panel picked in the open wedge leaves the sync menu open until the wedge closes, then the menu hides itself.
        [Fact]
        public void SyncMenuClosesAsItsRightWedgeClosesAfterAPanelIsPicked()
        {
            using (var session = EnterRoom(new BackendServer(), "VIVE Focus 3"))
            {
                var raised = new List<string>();
                session.Listen<VRMeeting.Events.SyncMenu.PDSOpenRightWedgeEvent>(e => raised.Add("open"));
                session.Listen<VRMeeting.Events.SyncMenu.PDSCloseRightWedgeEvent>(e => raised.Add("close"));
                var menu = OpenSyncMenu(session);

                // The laser's first hover entering the right wedge opens it.
                HitTarget(menu, "rightWedgeCollider").firstHandHoverEnterEvents.Invoke(Hand.RIGHT, new InputInfo());
                PressWedge(menu.GetComponentInChildren<PDSWebPanelButtonMenuController>());
                EngineHost.RunFrames(5);
                Assert.NotNull(UnityEngine.Object.FindObjectOfType<PDSPanelWebBrowserController>());
                Assert.NotNull(UnityEngine.Object.FindObjectOfType<PDSSyncMenuController>());

                // The last hover leaving the expansion area closes the wedge, and the menu follows
                // because a panel was picked.
                HitTarget(menu, "rightExpansionHitTarget").lastHandHoverExitEvents.Invoke(Hand.RIGHT, new InputInfo());
                session.RunUntil(() => UnityEngine.Object.FindObjectOfType<PDSSyncMenuController>() == null, "the sync menu stayed open");
                Assert.Equal(new[] { "open", "close" }, raised);
            }
        }

        // On a headset the sync menu's settings button opens the settings menu (and closes the sync menu); its
        // leave button takes the app out of the room and back to the lobby.
        [Fact]
        public void SyncMenuSettingsButtonOpensTheSettingsAndItsLeaveButtonGoesBackToTheLobby()
        {
            using (var session = EnterRoom(new BackendServer(), "VIVE Focus 3"))
            {
                var menu = OpenSyncMenu(session);
                Press(menu, "settingButton");
                session.RunUntil(() => UnityEngine.Object.FindObjectOfType<PDSGlobalSettingsMenuController>() != null, "the settings did not open");
                // The settings open first, then the sync menu goes away.
                session.RunUntil(() => UnityEngine.Object.FindObjectOfType<PDSSyncMenuController>() == null, "the sync menu stayed open");

                // The list is cleared so the check below sees only the states of leaving.
                session.States.Clear();
                LeaveRoom(session);
                session.RunUntil("WaitLoginState");
                Assert.Equal(new[] { "RoomDisconnectionState", "UnloadRoomResourceState", "DetermineNextRoomState", "ReloadLobbySceneState", "WaitLoginState" },
                    session.States);
            }
        }

        // The sync menu's other central buttons reach their functions and close the menu: room info opens the room's
        // information dialog, the minimap button asks for the minimap, the user guide opens its web page, sign out asks to
        // confirm.
        [Fact]
        public void SyncMenuCentralButtonsReachTheirFunctions()
        {
            using (var session = EnterRoom(new BackendServer(), "VIVE Focus 3"))
            {
                var raised = new List<string>();
                session.Listen<VRMeeting.Events.Minimap.OpenMinimapEvent>(e => raised.Add("minimap"));
                session.Listen<VRMeeting.Events.PDS.UI.ContentWindow.PDSCreateWebPageWindowAtFixedPointEvent>(e => raised.Add("user guide"));
                var results = new List<bool>();
                // The menu is opened again for each button, because each press is expected to
                // close it.
                foreach (var (button, result) in new (string, Func<bool>)[] {
                    ("colliderObject", () => VRMeetingDialogManager.instance.IsDialogOpened("RoomInfoForGuestCodeDialogue")),
                    ("mapBtn", () => raised.Contains("minimap")),
                    ("userGuideButton", () => raised.Contains("user guide")),
                    ("signout", () => UnityEngine.Object.FindObjectsOfType<ViverseHomeDialog>().Any(d => d.contentKey == "STRING_MessageMenu_Message_SignOut")) })
                {
                    Press(OpenSyncMenu(session), button);
                    session.RunUntil(() => UnityEngine.Object.FindObjectOfType<PDSSyncMenuController>() == null, button + " left the sync menu open");
                    results.Add(result());
                }
                Assert.Equal(new[] { true, true, true, true }, results);
            }
        }

        // On a headset (where the friend graph is on) the sync menu's user status button shows my status, its hint text and its
        // icon; pressing it opens the status menu, which closes the wedges, and pressing it again closes the menu.
        [Fact]
        public void SyncMenuUserStatusButtonShowsMyStatusAndOpensAndClosesTheStatusMenu()
        {
            // The friend graph is turned on before entering the room, so the status button is
            // there.
            AddressBookUtils.IsSupportFriendGraph = true;
            using (var session = EnterRoom(new BackendServer(), "VIVE Focus 3"))
            {
                var menu = OpenSyncMenu(session);
                var status = AppSession.Part<VRMeeting.SyncMenu.CentralFunction.PDSUserStatusFunction>(menu, "userStatusWedgeButton");
                Assert.True(status.gameObject.activeInHierarchy);
                Assert.Equal("Online", AppSession.Part<TMPro.TextMeshProUGUI>(status, "hintText").text);
                Assert.Equal(new[] { true, false, false, false, false }, new[] { "onlineIcon", "beRightBackIcon", "busyIcon", "doNotDisturbIcon", "offlineIcon" }
                    .Select(icon => AppSession.Part<GameObject>(status, icon).activeSelf));
                var statusMenu = AppSession.Part<GameObject>(status, "statusMenuRoot");
                Press(menu, "userStatusWedgeButton");
                Assert.True(statusMenu.activeSelf);
                // This log line shows the wedges closing as the status menu opens.
                Assert.True(session.Logged("[PDSWedgeHandler::OnStatusMenuOpenedEvent][Leave]"));
                Press(menu, "userStatusWedgeButton");
                Assert.False(statusMenu.activeSelf);
                // opened again, a hand on the button and then on the menu keeps it open; the last hand leaving closes it
                Press(menu, "userStatusWedgeButton");
                var onButton = AppSession.Part<HoverInteractable>(menu, "userStatusWedgeButton");
                onButton.firstHandHoverEnterEvents.Invoke(Hand.RIGHT, new InputInfo());
                statusMenu.GetComponent<HoverInteractable>().firstHandHoverEnterEvents.Invoke(Hand.RIGHT, new InputInfo());
                onButton.lastHandHoverExitEvents.Invoke(Hand.RIGHT, new InputInfo());
                EngineHost.RunFrames(2);
                Assert.True(statusMenu.activeSelf);
                statusMenu.GetComponent<HoverInteractable>().lastHandHoverExitEvents.Invoke(Hand.RIGHT, new InputInfo());
                EngineHost.RunFrames(2);
                Assert.False(statusMenu.activeSelf);
            }
        }

        // When the platform has no signed-in account the sign-in fails and its dialog opens with its texts; "Got it" signs
        // out and takes the app on to choosing the next room.
        [Fact]
        public void SignInFailureDialogGotItGoesBackToSigningIn()
        {
            using (var backend = new BackendServer())
            {
                // No platform account is given, so the sign-in fails and its dialog opens.
                Boot(backend);
                Assert.True(VRMeetingDialogManager.instance.IsDialogOpened("FailedRefreshTokenDialog"));
                var dialog = UnityEngine.Object.FindObjectOfType<ViverseHomeDialog>();
                Assert.Equal(Text("STRING_ErrorHandling_UserLogin_RefreshTokenFailed"), dialog.GetContentText());
                Assert.Equal(Text("STRING_MessageMenu_Btn_GotIt"), dialog.textNext.text);

                var entered = new List<int>();
                // The listener is only on around the press, so only the states entered because of
                // "Got it" are recorded.
                Callback<GoingToEnterAppStateEvent> enter = e => entered.Add(e.stateToEnter);
                EventBus.StartListeningEvent(enter);
                RoomContentTests.Press(dialog, "nextBtn");
                EngineHost.RunFrames(5);
                EventBus.StopListeningEvent(enter);

                Assert.False(VRMeetingDialogManager.instance.IsDialogOpened("FailedRefreshTokenDialog"));
                // The first state entered after "Got it" is choosing the next room.
                Assert.Equal((int)VRMeetingStateEnum.DetermineNextRoomState, entered[0]);
            }
        }
    }
}
