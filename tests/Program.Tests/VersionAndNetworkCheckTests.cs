using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Backend;
using CommonComponent;
using UnityEngine;
using VerseHomeUI;
using VRMeeting;
using VRMeeting.Dialog;
using VRMeeting.Events;
using VRMeeting.Events.Bulletin;
using VRMeeting.Events.WebRequest;
using VRMeeting.NewLobby.DressingRoom;
using VRMeeting.NewLobby.Events.UI;
using Xunit;
using Version = VRMeeting.Version;

namespace Program.Tests
{
    public class VersionAndNetworkCheckTests : IDisposable
    {
        // A fresh scene in viewer mode (no headset) whose web requests go to the backend stand-in.
        private static BackendServer OpenScene()
        {
            EngineHost.Reset();
            var backend = new BackendServer();
            backend.Start();
            backend.WriteServerConfig(Application.persistentDataPath);
            Assert.True(VRSystem.instance.IsNonVRMode);
            VRMeetingJoinRoomManager.CurrentRoomType = JoinRoomType.UnKnow;
            DressingRoomController.IsUserInDressingRoom = false;
            return backend;
        }

        private static T Add<T>() where T : Component
        {
            return new GameObject(typeof(T).Name).AddComponent<T>();
        }

        // Runs frames at a pace that lets the backend answer.
        private static bool RunUntil(Func<bool> condition, int maxFrames = 3000)
        {
            return EngineHost.RunUntil(() =>
            {
                Thread.Sleep(1);
                return condition();
            }, maxFrames);
        }

        // Listeners of this test, taken off the app's event bus when it ends.
        private readonly List<Action> stopListening = new List<Action>();

        public void Dispose()
        {
            stopListening.ForEach(stop => stop());
        }

        private List<T> Listen<T>()
        {
            var seen = new List<T>();
            Callback<T> callback = e => seen.Add(e);
            EventBus.StartListeningEvent(callback);
            stopListening.Add(() => EventBus.StopListeningEvent(callback));
            return seen;
        }

        private static string AppVersionPlus(int major, int minor)
        {
            return (Version.majorVersion + major) + "." + (Version.minorVersion + minor);
        }

        private static int CountRequests(BackendServer backend, string api)
        {
            return backend.Requests.Count(r => r.Path.EndsWith(api));
        }

        // Job 5: LoadPersonalResource asks for the versions; a lowest allowed version above the app's blocks it:
        // once the user is in the lobby (home), the forced-update overlay opens.
        [Fact]
        public void RequiredNewerVersionOpensTheForcedUpdateOverlayInTheLobby()
        {
            using (var backend = OpenScene())
            {
                backend.SetVersionMetaInfo(AppVersionPlus(1, 0), AppVersionPlus(1, 0));
                var versions = Add<VRMeetingVersionControlManager>();
                var checkedEvents = Listen<ViverseBusinessVersionCheckedEvent>();
                var overlays = Listen<NewLobbyVersionCheckEvent>();
                EngineHost.RunFrame();

                VRMeetingVersionControlManager.instance.GetViverseVersion();
                Assert.True(RunUntil(() => checkedEvents.Count == 1), "no version answer");
                Assert.Equal(AppVersionPlus(1, 0), checkedEvents[0].versionMetaInfo.ClinetVersion);
                Assert.Equal(1, CountRequests(backend, "bulletin/getversionmetainfo"));
                Assert.False(versions.IsMajorVersionValid);
                Assert.False(versions.IsViverseHomeVersionVaild);
                Assert.Equal(AppVersionPlus(1, 0), versions.LatestVersion);

                // Not shown before the user is in the lobby.
                EngineHost.RunFrames(200);
                Assert.Empty(overlays);

                VRMeetingJoinRoomManager.CurrentRoomType = JoinRoomType.MyHome;
                EngineHost.RunFrames(100);
                var overlay = Assert.Single(overlays);
                Assert.Equal(VersionCheckOverlayDisplayType.ClientVersion, overlay.overlayDisplayType);
                Assert.Equal(VersionCheckOverlayDisplayMethod.Open, overlay.overlayDisplayMethod);
                Assert.Equal(VersionCheckOverlayTarget.ViewerOnly, overlay.overlayTarget);
            }
        }

        // A newer recommended version gives the minor-update overlay, unless the user put it off today.
        [Fact]
        public void RecommendedNewerVersionOpensTheMinorUpdateOverlayUnlessPutOffToday()
        {
            using (var backend = OpenScene())
            {
                backend.SetVersionMetaInfo(AppVersionPlus(0, 1), AppVersionPlus(0, 0));
                var versions = Add<VRMeetingVersionControlManager>();
                var checkedEvents = Listen<ViverseBusinessVersionCheckedEvent>();
                var overlays = Listen<NewLobbyVersionCheckEvent>();
                VRMeetingJoinRoomManager.CurrentRoomType = JoinRoomType.MyHome;
                EngineHost.RunFrame();

                versions.GetViverseVersion();
                Assert.True(RunUntil(() => checkedEvents.Count == 1), "no version answer");
                Assert.True(versions.IsMajorVersionValid);
                Assert.False(versions.IsMinorVersionValid);
                EngineHost.RunFrames(100);
                var overlay = Assert.Single(overlays);
                Assert.Equal(VersionCheckOverlayDisplayType.ServerVersion, overlay.overlayDisplayType);

                // "Maybe later" saves today's date; entering a meeting room then shows nothing.
                VRMeetingDataManager.instance.PersonalSavedData.TotalData.VersionCheckLaterDate = DateTime.Now.ToString("yyyy/MM/dd");
                versions.CheckToShowMinorDialog();
                Assert.Single(overlays);
                Assert.False(versions.IsCheckingVersion);

                // The day after, it shows again.
                VRMeetingDataManager.instance.PersonalSavedData.TotalData.VersionCheckLaterDate = DateTime.Now.AddDays(-1).ToString("yyyy/MM/dd");
                versions.CheckToShowMinorDialog();
                Assert.Equal(2, overlays.Count);
            }
        }

        // "Don't ask again" silences the minor update, never the forced one.
        [Fact]
        public void DontAskAgainSilencesOnlyTheMinorUpdate()
        {
            using (var backend = OpenScene())
            {
                var versions = Add<VRMeetingVersionControlManager>();
                var checkedEvents = Listen<ViverseBusinessVersionCheckedEvent>();
                var overlays = Listen<NewLobbyVersionCheckEvent>();
                VRMeetingJoinRoomManager.CurrentRoomType = JoinRoomType.MyHome;
                PDSSettingsUtils.SaveAlwaysAskVersionCheck(false, false);
                EngineHost.RunFrame();

                backend.SetVersionMetaInfo(AppVersionPlus(0, 1), AppVersionPlus(0, 0));
                versions.GetViverseVersion();
                Assert.True(RunUntil(() => checkedEvents.Count == 1), "no version answer");
                EngineHost.RunFrames(100);
                Assert.Empty(overlays);

                backend.SetVersionMetaInfo(AppVersionPlus(0, 1), AppVersionPlus(0, 1));
                versions.GetViverseVersion();
                Assert.True(RunUntil(() => checkedEvents.Count == 2), "no version answer");
                EngineHost.RunFrames(100);
                Assert.Equal(VersionCheckOverlayDisplayType.ClientVersion, Assert.Single(overlays).overlayDisplayType);
            }
        }

        // Up to date, or no answer from the server: no overlay.
        [Fact]
        public void CurrentVersionOrNoAnswerOpensNoOverlay()
        {
            using (var backend = OpenScene())
            {
                backend.SetVersionMetaInfo(AppVersionPlus(0, 0), AppVersionPlus(0, 0));
                var versions = Add<VRMeetingVersionControlManager>();
                var checkedEvents = Listen<ViverseBusinessVersionCheckedEvent>();
                var overlays = Listen<NewLobbyVersionCheckEvent>();
                VRMeetingJoinRoomManager.CurrentRoomType = JoinRoomType.MyHome;
                EngineHost.RunFrame();

                versions.GetViverseVersion();
                Assert.True(RunUntil(() => checkedEvents.Count == 1), "no version answer");
                Assert.True(versions.IsViverseHomeVersionVaild);
                Assert.False(versions.IsCheckingVersion);

                backend.Dispose();
                versions.GetViverseVersion();
                Assert.True(RunUntil(() => versions.IsGotVersion), "no failure");
                Assert.Equal("", versions.LatestVersion);
                Assert.Single(checkedEvents);
                EngineHost.RunFrames(100);
                Assert.Empty(overlays);
            }
        }

        // Maintenance: inside its window the notice is shown and loading waits for the user's confirm; outside it goes on.
        [Fact]
        public void MaintenanceNoticeHoldsTheLoadUntilConfirmedOnlyInsideItsWindow()
        {
            using (var backend = OpenScene())
            {
                // The boot scene's dialog manager with its dialog prefab.
                var dialogs = Add<VRMeetingDialogManager>();
                var prefab = new GameObject("ViverseHomeDialog");
                prefab.SetActive(false);
                prefab.AddComponent<ViverseHomeDialog>();
                typeof(VRMeetingDialogManager).GetField("viverseHomeDialoguePrefab", BindingFlags.Instance | BindingFlags.NonPublic)
                    .SetValue(dialogs, prefab);
                var versions = Add<VRMeetingVersionControlManager>();
                var notices = Listen<ReceiveBulletinBoardInfoEvent>();
                EngineHost.RunFrame();

                long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                backend.SetMaintenance("Maintenance", "Back at noon", now - 7200, now - 3600);
                int loaded = 0;
                versions.RequestViverseBusinessMaintenance(() => loaded++);
                Assert.True(RunUntil(() => loaded == 1), "the load did not go on");
                Assert.Empty(notices);

                backend.SetMaintenance("Maintenance", "Back at noon", now - 60, now + 3600);
                versions.RequestViverseBusinessMaintenance(() => loaded++);
                Assert.True(RunUntil(() => notices.Count == 1), "no notice");
                Assert.Equal((true, "Maintenance", "Back at noon"), (notices[0].isSuccess, notices[0].title, notices[0].info));
                EngineHost.RunFrames(30);
                Assert.Equal(1, loaded);

                var dialog = UnityEngine.Object.FindObjectsOfType<ViverseHomeDialog>(true).Single(d => d.gameObject != prefab);
                dialog.OnClickConfirm();
                Assert.Equal(2, loaded);
            }
        }

        // Job 57: CheckAndWaitTellemex starts the network check; when it fails the warning event is raised.
        [Fact]
        public void FailedNetworkCheckRaisesTheWarning()
        {
            using (var backend = OpenScene())
            {
                // The outside site is out of reach here; if it is reached, the unhealthy server fails the check instead.
                backend.SetHealthy(false);
                var checking = Add<VRMeetingNetworkCheckingManager>();
                var results = Listen<NetworkCheckingEvent>();
                EngineHost.RunFrame();

                VRMeetingNetworkCheckingManager.instance.StartChecking();
                Assert.True(RunUntil(() => results.Count > 0, 20000), "no check result");
                Assert.False(results[0].IsSuccess);
                Assert.False(string.IsNullOrEmpty(results[0].Message));
                Assert.True(checking.IsCheckedFailed());
            }
        }

        // In a room the login is checked every 15 s; once the account signs in elsewhere the multiple-login
        // error is raised and the checks stop.
        [Fact]
        public void SigningInElsewhereRaisesTheMultipleLoginErrorAndEndsTheChecks()
        {
            using (var backend = OpenScene())
            {
                backend.AddAccount("alice-id", "alice-token", "Alice");
                VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken = "alice-token";
                var checking = Add<VRMeetingNetworkCheckingManager>();
                var errors = Listen<WebRequestMultipleDeviceLoginErrorEvent>();
                EngineHost.RunFrame();

                checking.StartCheckMultipleLogin();
                Assert.True(RunUntil(() => CountRequests(backend, "multiplelogincheck/checkvalidlogin") == 2, 4000), "no login checks");
                Assert.All(backend.Requests.Where(r => r.Path.EndsWith("checkvalidlogin")), r => Assert.Equal("alice-token", r.AuthKey));
                Assert.Empty(errors);

                backend.SignInElsewhere("alice-id", "alice-token-2");
                Assert.True(RunUntil(() => errors.Count == 1, 4000), "no multiple-login error");
                Assert.True(WebRequestManager.Instance.IsUnAuthorized);
                int sent = CountRequests(backend, "multiplelogincheck/checkvalidlogin");
                EngineHost.RunFrames(2000);
                Assert.Equal(sent, CountRequests(backend, "multiplelogincheck/checkvalidlogin"));
            }
        }

        // While the app reconnects, requests are held back, but the login check still goes out.
        [Fact]
        public void LoginCheckStillGoesOutWhileReconnecting()
        {
            using (var backend = OpenScene())
            {
                backend.AddAccount("alice-id", "alice-token", "Alice");
                VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken = "alice-token";
                var checking = Add<VRMeetingNetworkCheckingManager>();
                EngineHost.RunFrame();
                WebRequestManager.Instance.ServiceMode = WebRequestManager.Mode.ConnectingMode;

                string healthError = null;
                new VrMeetingWebServiceHelper().CheckHealthRequest(s => { }, e => healthError = e);
                Assert.Equal("ConnectingMode", healthError);

                checking.StartCheckMultipleLogin();
                Assert.True(RunUntil(() => CountRequests(backend, "multiplelogincheck/checkvalidlogin") == 1, 2000), "no login check");
                Assert.Equal(0, CountRequests(backend, "health_vsync_meetingareaselector"));
                checking.StopCheckMultipleLogin();
            }
        }
    }
}
