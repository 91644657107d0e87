using System;
using System.Collections.Generic;
using System.IO;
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
using VRMeeting.Events.SyncMenu;
using VRMeeting.Events.UI;
using VRMeeting.Menu;
using VRMeeting.Multiplayer;
using VRMeeting.PDS.UI.Panel;
using VRMeeting.Session;
using VRMeeting.SyncMenu;
using VRMeeting.SyncMenu.CentralFunction;
using VRMeeting.SyncMenu.Panel;
using Xunit;

namespace Program.Tests
{
    // Job 56: the in-room sync menu, the dialogs and the error pop-ups.
    public class SyncMenuAndDialogTests
    {
        // From the start to the account choice, where the app waits for the platform's account.
        internal static IStateManager Boot(BackendServer backend)
        {
            EngineHost.Reset();
            PhotonNetwork.ApplicationQuit();
            backend.Start();
            backend.WriteServerConfig(Application.persistentDataPath);
            var stateManager = Start.Boot.CreateBootScene(TextWriter.Null);
            Assert.Equal("SelectAccountState", Start.Boot.RunUntilWaiting(stateManager, 20000));
            return stateManager;
        }

        // From the start into a meeting room: the app started with the account signed in on the platform, the lobby reached,
        // and the room's ID and password typed into the lobby's login menu; the online room creates its devices one a frame.
        internal static AppSession EnterRoom(BackendServer backend)
        {
            var session = AppSession.Boot(backend, "alice-id", "Alice");
            backend.AddRoom("room-1", "pw", "alice-id");
            session.EnterLobby();
            session.JoinRoom("room-1", "pw");
            session.RunUntil(() => UnityEngine.Object.FindObjectOfType<PDSSyncMenuPocDevice>() != null, "no sync menu device");
            EngineHost.RunFrames(150);
            Assert.Equal((int)VRMeetingStateEnum.OnlineRoomState, session.StateManager.GetCurStateId());
            return session;
        }

        // Leaving the room with the sync menu's leave button: the app goes back to the lobby and nothing of the room stays.
        internal static void LeaveRoom(AppSession session)
        {
            EventBus.TriggerEvent(new PDSOpenSyncMenuEvent(Hand.RIGHT));
            EngineHost.RunFrames(30);
            UnityEngine.Object.FindObjectOfType<PDSLeaveMeetingFunction>().LeaveCurrentMeeting();
            session.RunUntil("DetermineNextRoomState");
        }

        private static string Text(string key)
        {
            return LanguageManager.Instance.GetTextValue(key) ?? "";
        }

        // The sync menu device is created in the room; the menu opens on the hand's request and each wing button raises its
        // panel's event; the window stack opens the panels the events name.
        [Fact]
        public void SyncMenuButtonsOpenTheirPanels()
        {
            using (var session = EnterRoom(new BackendServer()))
            {
                var raised = new List<string>();
                Callback<PDSOpenFileBrowserPanelEvent> file = e => raised.Add("file");
                Callback<PDSOpenWebBrowserPanelEvent> web = e => raised.Add("web");
                Callback<PDSOpenVirtualDesktopPanelEvent> desktop = e => raised.Add("desktop");
                Callback<PDSOpenWhiteboardPanelEvent> whiteboard = e => raised.Add("whiteboard");
                Callback<OpenRolesAndPermissionPanelEvent> host = e => raised.Add("host");
                EventBus.StartListeningEvent(file);
                EventBus.StartListeningEvent(web);
                EventBus.StartListeningEvent(desktop);
                EventBus.StartListeningEvent(whiteboard);
                EventBus.StartListeningEvent(host);

                EventBus.TriggerEvent(new PDSOpenSyncMenuEvent(Hand.RIGHT));
                EngineHost.RunFrames(30);
                Assert.NotNull(UnityEngine.Object.FindObjectOfType<PDSSyncMenuController>());
                UnityEngine.Object.FindObjectOfType<PDSFilePanelButtonMenuController>().SelectionOnPanelButton(Hand.RIGHT, new InputInfo());
                UnityEngine.Object.FindObjectOfType<PDSWebPanelButtonMenuController>().SelectionOnPanelButton(Hand.RIGHT, new InputInfo());
                UnityEngine.Object.FindObjectOfType<PDSDesktopViewerPanelButtonMenuController>().SelectionOnPanelButton(Hand.RIGHT, new InputInfo());
                UnityEngine.Object.FindObjectOfType<PDSWhiteboardPanelButtonMenuController>().SelectionOnPanelButton(Hand.RIGHT, new InputInfo());
                UnityEngine.Object.FindObjectOfType<PDSHostControlPanelButtonMenuController>().SelectionOnPanelButton(Hand.RIGHT, new InputInfo());
                EngineHost.RunFrames(5);
                EventBus.StopListeningEvent(file);
                EventBus.StopListeningEvent(web);
                EventBus.StopListeningEvent(desktop);
                EventBus.StopListeningEvent(whiteboard);
                EventBus.StopListeningEvent(host);

                Assert.Equal(new[] { "file", "web", "desktop", "whiteboard", "host" }, raised);
                Assert.NotNull(UnityEngine.Object.FindObjectOfType<PDSPanelFileBrowserController>());
                Assert.NotNull(UnityEngine.Object.FindObjectOfType<PDSPanelWebBrowserController>());
                Assert.NotNull(UnityEngine.Object.FindObjectOfType<PDSPanelVirtualDesktopController>());
                Assert.NotNull(UnityEngine.Object.FindObjectOfType<PDSPanelWhiteboardController>());

                // Pressing the file button again closes its panel.
                UnityEngine.Object.FindObjectOfType<PDSFilePanelButtonMenuController>().SelectionOnPanelButton(Hand.RIGHT, new InputInfo());
                EngineHost.RunFrames(5);
                Assert.Null(UnityEngine.Object.FindObjectOfType<PDSPanelFileBrowserController>());
                LeaveRoom(session);
            }
        }

        // When the platform has no signed-in account the sign-in fails and its dialog opens with its texts; "Got it" signs
        // out and takes the app on to choosing the next room.
        [Fact]
        public void SignInFailureDialogGotItGoesBackToSigningIn()
        {
            using (var backend = new BackendServer())
            {
                Boot(backend);
                Assert.True(VRMeetingDialogManager.instance.IsDialogOpened("FailedRefreshTokenDialog"));
                var dialog = UnityEngine.Object.FindObjectOfType<ViverseHomeDialog>();
                Assert.Equal(Text("STRING_ErrorHandling_UserLogin_RefreshTokenFailed"), dialog.GetContentText());
                Assert.Equal(Text("STRING_MessageMenu_Btn_GotIt"), dialog.textNext.text);

                var entered = new List<int>();
                Callback<GoingToEnterAppStateEvent> enter = e => entered.Add(e.stateToEnter);
                EventBus.StartListeningEvent(enter);
                dialog.OnClickConfirm();
                EngineHost.RunFrames(5);
                EventBus.StopListeningEvent(enter);

                Assert.False(VRMeetingDialogManager.instance.IsDialogOpened("FailedRefreshTokenDialog"));
                Assert.Equal((int)VRMeetingStateEnum.DetermineNextRoomState, entered[0]);
            }
        }

        // Every dialog type opens with its title and message, and its buttons reach the caller's callbacks.
        [Fact]
        public void EachDialogTypeOpensWithItsTextsAndItsButtonsReachTheirCallbacks()
        {
            using (var backend = new BackendServer())
            {
                Boot(backend);
                var pressed = new List<string>();
                foreach (VRMeetingDialogManager.DialogType type in new[] { VRMeetingDialogManager.DialogType.Confirm,
                    VRMeetingDialogManager.DialogType.ConfirmCancel, VRMeetingDialogManager.DialogType.ConfirmWithCheckBox,
                    VRMeetingDialogManager.DialogType.ConfirmCancelWithCheckBox, VRMeetingDialogManager.DialogType.ConfirmCancelWithCheckBoxOption,
                    VRMeetingDialogManager.DialogType.ViverseConfirm, VRMeetingDialogManager.DialogType.ViverseConfirmCancel,
                    VRMeetingDialogManager.DialogType.ViverseConfirmCancelWithCheckBoxOption, VRMeetingDialogManager.DialogType.ViverseConfirmWithCheckBox })
                {
                    foreach (bool confirm in new[] { true, false })
                    {
                        bool oneButton = type == VRMeetingDialogManager.DialogType.Confirm || type == VRMeetingDialogManager.DialogType.ConfirmWithCheckBox
                            || type == VRMeetingDialogManager.DialogType.ViverseConfirm || type == VRMeetingDialogManager.DialogType.ViverseConfirmWithCheckBox;
                        if (!confirm && oneButton)
                        {
                            continue;
                        }
                        string id = type + (confirm ? "-ok" : "-cancel");
                        VRMeetingDialogManager.instance.OpenDialog(id, VRMeetingDialogManager.DialogPriority.Boundary, type,
                            "STRING_MessageMenu_Title_Warning", "STRING_ErrorHandling_CloudStorageAccessFalse",
                            "STRING_MessageMenu_Btn_OK", "STRING_MessageMenu_Btn_Cancel",
                            () => pressed.Add(id + " confirmed"), () => pressed.Add(id + " canceled"));
                        EngineHost.RunFrames(3);
                        Assert.True(VRMeetingDialogManager.instance.IsDialogOpened(id), id);

                        if (type >= VRMeetingDialogManager.DialogType.ViverseConfirm)
                        {
                            var dialog = Array.Find(UnityEngine.Object.FindObjectsOfType<ViverseHomeDialog>(), d => d.DialogType == type);
                            Assert.Equal(Text("STRING_ErrorHandling_CloudStorageAccessFalse"), dialog.GetContentText());
                            Assert.Equal("STRING_ErrorHandling_CloudStorageAccessFalse", dialog.contentKey);
                            if (confirm) dialog.OnClickConfirm(); else dialog.OnClickCancel();
                        }
                        else
                        {
                            var dialog = UnityEngine.Object.FindObjectOfType<CommonConfirmMessageMenuController>();
                            var view = dialog.GetComponent<CommonConfirmMessageMenuView>();
                            Assert.Equal(Text("STRING_MessageMenu_Title_Warning"), view.GetTitle() ?? "");
                            Assert.Equal("STRING_ErrorHandling_CloudStorageAccessFalse", view.GetMessageKey());
                            if (confirm) dialog.OnConfirmButtonClicked(); else dialog.OnCancelButtonClicked();
                        }
                        EngineHost.RunFrames(3);
                        Assert.False(VRMeetingDialogManager.instance.IsDialogOpened(id), id);
                    }
                }

                Assert.Equal(new[] { "Confirm-ok confirmed", "ConfirmCancel-ok confirmed", "ConfirmCancel-cancel canceled",
                    "ConfirmWithCheckBox-ok confirmed", "ConfirmCancelWithCheckBox-ok confirmed", "ConfirmCancelWithCheckBox-cancel canceled",
                    "ConfirmCancelWithCheckBoxOption-ok confirmed", "ConfirmCancelWithCheckBoxOption-cancel canceled",
                    "ViverseConfirm-ok confirmed", "ViverseConfirmCancel-ok confirmed", "ViverseConfirmCancel-cancel canceled",
                    "ViverseConfirmCancelWithCheckBoxOption-ok confirmed", "ViverseConfirmCancelWithCheckBoxOption-cancel canceled",
                    "ViverseConfirmWithCheckBox-ok confirmed" }, pressed);
            }
        }

        // A dialog waits while one of higher priority is shown; when that one is confirmed the waiting dialog of the highest
        // priority opens; asking for an open dialog again (a double click) leaves the one dialog.
        [Fact]
        public void LowerDialogWaitsForTheHigherOneAndAnOpenDialogOpensOnce()
        {
            using (var backend = new BackendServer())
            {
                Boot(backend);
                var pressed = new List<string>();
                VRMeetingDialogManager.instance.OpenDialog("high", VRMeetingDialogManager.DialogPriority.Boundary, VRMeetingDialogManager.DialogType.Confirm,
                    "", "STRING_ErrorHandling_CloudStorageAccessFalse", "STRING_MessageMenu_Btn_OK", "", () => pressed.Add("high"), null);
                VRMeetingDialogManager.instance.OpenDialog("high", VRMeetingDialogManager.DialogPriority.Boundary, VRMeetingDialogManager.DialogType.Confirm,
                    "", "STRING_ErrorHandling_CloudStorageAccessFalse", "STRING_MessageMenu_Btn_OK", "", () => pressed.Add("high again"), null);
                EngineHost.RunFrames(3);
                VRMeetingDialogManager.instance.OpenDialog("info", VRMeetingDialogManager.DialogPriority.Info, VRMeetingDialogManager.DialogType.ConfirmCancel,
                    "", "STRING_ErrorHandling_CloudStorageAccessFalse", "STRING_MessageMenu_Btn_OK", "STRING_MessageMenu_Btn_Cancel", () => pressed.Add("info"), null);
                EngineHost.RunFrames(3);
                Assert.True(VRMeetingDialogManager.instance.IsDialogOpened("high"));
                Assert.False(VRMeetingDialogManager.instance.IsDialogOpened("info"));

                var high = Array.Find(UnityEngine.Object.FindObjectsOfType<CommonConfirmMessageMenuController>(), d => d.gameObject.activeSelf);
                high.OnConfirmButtonClicked();
                EngineHost.RunFrames(3);

                // Of the waiting dialogs the sign-in failure (an error) comes before the information.
                Assert.Equal(new[] { "high" }, pressed);
                Assert.True(VRMeetingDialogManager.instance.IsDialogOpened("FailedRefreshTokenDialog"));
                Assert.False(VRMeetingDialogManager.instance.IsDialogOpened("info"));
            }
        }

        // In the room, a failed file request shows the error handling's dialog with the request's message; "Got it" closes it.
        [Fact]
        public void FileRequestErrorInTheRoomShowsItsDialog()
        {
            using (var session = EnterRoom(new BackendServer()))
            {

                EventBus.TriggerEvent(new FileRequestErrorEvent("STRING_ErrorHandling_CloudStorageAccessFalse"));
                EngineHost.RunFrames(3);

                Assert.True(VRMeetingDialogManager.instance.IsDialogOpened("FileRequestErrorDialog"));
                var dialog = Array.Find(UnityEngine.Object.FindObjectsOfType<ViverseHomeDialog>(), d => d.contentKey == "STRING_ErrorHandling_CloudStorageAccessFalse");
                Assert.NotNull(dialog);
                dialog.OnClickConfirm();
                EngineHost.RunFrames(3);
                Assert.False(VRMeetingDialogManager.instance.IsDialogOpened("FileRequestErrorDialog"));
                LeaveRoom(session);
            }
        }
    }
}
