using System;
using System.Linq;
using Backend;
using CommonComponent;
using UnityEngine;
using VerseHomeUI;
using VRMeeting;
using VRMeeting.Dialog;
using VRMeeting.Events;
using VRMeeting.Events.WebRequest;
using VRMeeting.Menu;
using VRMeeting.NoneVR;
using VRMeeting.NoneVR.UICanvas;
using Xunit;
using Version = VRMeeting.Version;

namespace Program.Tests
{
    // From the start in viewer mode: the version check's overlay (on the viewer's window), the maintenance
    // notice, the network check and a sign-in of the same account on another device.
    public class VersionAndNetworkCheckTests : IDisposable
    {
        /// <summary>
        /// Each test gets its own instance, so a session never outlives the test that started it.
        /// </summary>
        private AppSession session;

        /// <summary>
        /// The session can still be null when a test fails before it boots, which is why the call
        /// below is null-conditional.
        /// </summary>
        public void Dispose()
        {
            session?.Dispose();
        }

        /// <summary>
        /// A version offset from the app's own, with the minor part kept when the major one moves:
        /// on 3.5, (1, 0) gives "4.5" and (0, 1) gives "3.6".
        /// </summary>
        private static string AppVersionPlus(int major, int minor)
        {
            return (Version.majorVersion + major) + "." + (Version.minorVersion + minor);
        }

        // The app started with Alice signed in; the backend's versions: the recommended one and the lowest one allowed.
        private void Start(string recommended, string lowestAllowed, params string[] args)
        {
            var backend = new BackendServer();
            backend.SetVersionMetaInfo(recommended, lowestAllowed);
            session = AppSession.Boot(backend, "alice-id", "Alice", args: args);
        }

        private GameObject Overlay()
        {
            return AppSession.Part<GameObject>(UnityEngine.Object.FindObjectOfType<VersionCheckCavnasController>(), "uiRootObject");
        }

        // A lowest allowed version above the app's: the viewer's lobby shows its version warning, whose button opens the
        // update overlay, whose link opens the download page.
        [Fact]
        public void RequiredNewerVersionShowsTheLobbysWarningWhoseButtonOpensTheUpdateOverlay()
        {
            // The lowest allowed version is one major step above the app's, so the app's major
            // version counts as invalid, not just out of date.
            Start(AppVersionPlus(1, 0), AppVersionPlus(1, 0));
            session.EnterLobby();
            var lobby = session.Find<WaitLoginStateLoginCanvasController>();
            Assert.False(Overlay().activeSelf);

            Assert.True(AppSession.Part<GameObject>(lobby, "versionWarningBtn").activeSelf, session.Trace());
            AppSession.Part<UnityEngine.UI.Button>(lobby, "versionWarningBtn").onClick.Invoke();

            Assert.True(Overlay().activeSelf);
            Assert.False(VRMeetingVersionControlManager.instance.IsMajorVersionValid);
            // its download link opens the download page
            AppSession.Part<UnityEngine.UI.Button>(UnityEngine.Object.FindObjectOfType<VersionCheckCavnasController>(), "LinkClick").onClick.Invoke();
            Assert.Contains("Log: Application.OpenURL " + UrlUtils.VersionCheckDownloadGeneralLinkVFB, session.LogLines());
        }

        // A newer recommended version: in the room the settings menu's version warning button opens the overlay; "not now"
        // closes it and keeps today's date on the backend (the day it is put off to).
        [Fact]
        public void RecommendedNewerVersionOpensTheOverlayFromTheSettingsAndNotNowPutsItOffToday()
        {
            // Only the recommended version is ahead, by one minor step; the lowest allowed equals
            // the app's, so an update is offered but not required.
            Start(AppVersionPlus(0, 1), AppVersionPlus(0, 0));
            session.Backend.AddRoom("123456789", "4321");
            session.EnterLobby();
            session.JoinRoom("123456789", "4321");

            MeetingPlatformTests.Click(session.Find<ViewerInRoomControlBarController>(), "settingsButton");
            AppSession.Part<VRMeeting.Menu.InteractionMenu.InteractButton>(session.Find<PDSGlobalSettingsMenuController>(), "versionWarningButton").OnPressDown(Hand.RIGHT, new InputInfo());
            Assert.True(Overlay().activeSelf);
            AppSession.Part<UnityEngine.UI.Button>(UnityEngine.Object.FindObjectOfType<VersionCheckCavnasController>(), "cancelBtnObject").onClick.Invoke();

            Assert.False(Overlay().activeSelf);
            // Taken in local time and in this format, as the backend's personal data is searched
            // for this exact text.
            string today = DateTime.Now.ToString("yyyy/MM/dd");
            // The date is saved by a request after the overlay closes, so it is waited for rather
            // than checked at once.
            session.RunUntil(() => session.Backend.GetPersonalData("alice-id").Contains(today), "the date was not kept");
        }

        // Up to date: no warning in the lobby.
        [Fact]
        public void UpToDateVersionShowsNoWarning()
        {
            Start(AppVersionPlus(0, 0), AppVersionPlus(0, 0));
            session.EnterLobby();
            Assert.False(AppSession.Part<GameObject>(session.Find<WaitLoginStateLoginCanvasController>(), "versionWarningBtn").activeSelf);
            Assert.True(VRMeetingVersionControlManager.instance.IsViverseHomeVersionVaild);
        }

        // Maintenance: inside its window the notice holds the loading of the account's data until the user confirms it.
        [Fact]
        public void MaintenanceNoticeHoldsTheLoadUntilConfirmed()
        {
            var backend = new BackendServer();
            // The window opened a minute ago and closes in an hour, so the boot falls inside it;
            // the times are Unix seconds.
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            backend.SetMaintenance("Maintenance", "Back at noon", now - 60, now + 3600);
            session = AppSession.Boot(backend, "alice-id", "Alice");
            ViverseHomeDialog notice = session.Find<ViverseHomeDialog>();
            // The frames run without confirming, to show that the boot stays in the loading state
            // while the notice is open.
            EngineHost.RunFrames(100);

            Assert.Equal("LoadPersonalResourceState", session.States.Last());
            RoomContentTests.Press(notice, "nextBtn");
            session.RunUntil("AvatarSetupState");
        }

        // As the app starts the network check runs; a server that is not healthy (or an outside site out of reach)
        // gives the network warning.
        [Fact]
        public void FailedNetworkCheckGivesTheWarning()
        {
            var backend = new BackendServer();
            backend.SetHealthy(false);
            session = AppSession.Boot(backend, "alice-id", "Alice");
            NetworkCheckingEvent result = null;
            session.Listen<NetworkCheckingEvent>(e => result = e);

            // A longer wait than the default, as the result only comes once the check's requests
            // have answered.
            session.RunUntil(() => result != null, "no network check result", 20000);
            Assert.False(result.IsSuccess);
            Assert.False(string.IsNullOrEmpty(result.Message));
            Assert.True(VRMeetingNetworkCheckingManager.instance.IsCheckedFailed());
        }

        // In a room (joined from the new lobby by the room the app was started with) the account signs in on another
        // device: the app leaves the room, the lobby shows the multiple-login error, and its sign-out button signs the
        // account out and goes back to the sign-in.
        [Fact]
        public void SigningInElsewhereShowsTheMultipleLoginErrorWhoseSignOutSignsOut()
        {
            // The arguments start the app in the new lobby and take it straight into this room, so
            // no join is done by hand.
            Start(AppVersionPlus(0, 0), AppVersionPlus(0, 0), "-NewLobby", "-roomid=123456789", "-guestcode=4321");
            session.Backend.AddRoom("123456789", "4321");
            session.EnterLobby("OnlineRoomState");
            // The room data is set only once the join has finished, so the sign-in elsewhere below
            // happens inside the room.
            session.RunUntil(() => ManagerComponent<VRMeetingJoinRoomManager>.Instance.LastJoinedFileRoomData != null, "not in the room");

            session.Backend.SignInElsewhere("alice-id", "alice-token-2");
            session.RunUntil(() => VRMeetingDialogManager.instance.IsDialogOpened(VRMeetingDialogManager.DialogIdMultipleDeviceLogin),
                "no multiple-login error", 20000);
            Assert.Equal("NewLobbyLandingState", session.States.Last());

            // Cleared so that the order check below sees only the states after the sign-out.
            session.States.Clear();
            RoomContentTests.Press(session.Find<ViverseHomeDialog>(), "skipBtn");
            session.RunUntil("CheckSSOState");
            Assert.Equal(new[] { "RoomDisconnectionState", "UnloadRoomResourceState", "DetermineNextRoomState", "LoadUserLoginSceneState" },
                session.States.Take(4));
            // The sign-out reaches the backend as a DELETE on the user's device.
            Assert.Contains(session.Backend.Requests, r => r.Method == "DELETE" && r.Path.Contains("user/device"));
        }
    }
}
