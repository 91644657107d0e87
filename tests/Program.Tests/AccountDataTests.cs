using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Backend;
using CommonComponent;
using CommonComponent.BI;
using FriendGraph;
using FriendGraphService;
using Newtonsoft.Json.Linq;
using UnityEngine;
using VRMeeting;
using VRMeeting.BI;
using VRMeeting.Dialog;
using VRMeeting.Events.AppEvents;
using VRMeeting.Events.BusinessProfile;
using VRMeeting.Events.WebRequest;
using VRMeeting.Menu;
using VRMeeting.ViverseHome.Events;
using Xunit;

namespace Program.Tests
{
    public class AccountDataTests : IDisposable
    {
        private BackendServer backend;
        private IStateManager stateManager;
        private readonly List<string> log = new List<string>();

        // The meeting backend, with the app's server and account settings pointing at it.
        private BackendServer StartBackend()
        {
            EngineHost.Reset();
            // A fresh app: no listeners left on the app's event table by the scenes of earlier tests.
            EventManager.CleanupEvents();
            Application.logMessageReceivedThreaded += OnLog;
            backend = new BackendServer();
            backend.Start();
            backend.WriteServerConfig(Application.persistentDataPath);
            backend.WriteAccountConfig(Application.persistentDataPath);
            ViveRegisterApp.Reload();
            Tellemex.User.SignOut();
            return backend;
        }

        private void OnLog(string message, string stack, LogType type)
        {
            lock (log) log.Add(type + ": " + message);
        }

        private string Trace()
        {
            string requests = backend == null ? "" : string.Join("\n", backend.Requests.Select(r => r.Method + " " + r.Path));
            lock (log) return requests + "\n" + string.Join("\n", log.Skip(Math.Max(0, log.Count - 150)));
        }

        public void Dispose()
        {
            FriendGraph.Constants.HTTPS_PROTOCAL = "https://";
            FriendGraph.Constants.WS_PROTOCAL = "wss";
            Application.logMessageReceivedThreaded -= OnLog;
            Tellemex.User.SignOut();
            backend?.Dispose();
            File.Delete(Path.Combine(Application.persistentDataPath, ViveRegisterApp.SETTING_FILENAME));
            ViveRegisterApp.Reload();
        }

        private static void Listen<T>(Callback<T> callback) => EventBus.StartListeningEvent(callback);

        private static void StopListening<T>(Callback<T> callback) => EventBus.StopListeningEvent(callback);

        private static bool Pause()
        {
            Thread.Sleep(1);
            return false;
        }

        private void RunUntil(Func<bool> condition, string what, int frames = 3000)
        {
            Assert.True(EngineHost.RunUntil(() => condition() || Pause(), frames), what + "\n" + Trace());
        }

        // A returning account signed in on the platform, then the boot scene: the app signs it in by itself, loads its
        // data and is run until it waits for the avatar choice. The scene's objects can be set up before the app runs.
        private void BootSignedIn(string accountId, string name, Action setUpScene = null)
        {
            Start.Boot.SignInOnPlatform(backend, accountId, name);
            Start.Boot.UsedTheAppBefore(backend, accountId);
            stateManager = Start.Boot.CreateBootScene(TextWriter.Null);
            setUpScene?.Invoke();
            RunUntil(() => Entered(stateManager, VRMeetingStateEnum.AvatarSetupState), "not signed in");
        }

        private static bool Entered(IStateManager stateManager, VRMeetingStateEnum state)
        {
            return stateManager.GetCurStateId() == (int)state;
        }

        // The boot scene's friend graph manager talks to the local community service: its business host on the host
        // type the app uses, over plain http and ws.
        private static void UseCommunityServer(CommunityServer community)
        {
            FriendGraph.Constants.HTTPS_PROTOCAL = "http://";
            FriendGraph.Constants.WS_PROTOCAL = "ws";
            FriendGraph.Model.Utility.SetHost(FriendGraph.Model.Configs.BE_ServiceType.CommunityBusiness, FriendGraph.Model.Configs.BE_HostType.Production, community.Host);
        }

        // A dialogue button pressed by the user: as with the UI's click dispatch, an exception in the handler is logged.
        private static void Click(Action handler)
        {
            try
            {
                handler();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        // The account signed in on the platform, the app booted; runs the app (it signs in by itself) through the
        // account-data state until it enters the next state. The states entered after the account choice are returned.
        private List<int> LoadAccountData(string accountId, string name, Action answerDialogs = null,
            Func<bool> stopped = null)
        {
            var entered = new List<int>();
            Callback<GoingToEnterAppStateEvent> onEnter = e => entered.Add(e.stateToEnter);
            Listen(onEnter);
            try
            {
                Start.Boot.SignInOnPlatform(backend, accountId, name);
                stateManager = Start.Boot.CreateBootScene(TextWriter.Null);
                RunUntil(() =>
                {
                    answerDialogs?.Invoke();
                    return entered.Contains((int)VRMeetingStateEnum.CheckAndWaitTellemexState) || (stopped != null && stopped());
                }, "the account data state did not move on", 8000);
            }
            finally
            {
                StopListening(onEnter);
            }
            return entered.SkipWhile(s => s != (int)VRMeetingStateEnum.SelectAccountState).Skip(1).ToList();
        }

        // Job 4: after sign-in the app loads the account's data: paid type, device registration, maintenance, saved data,
        // the consents the account gave before (saved legal agreement, usage tracking answer on the admin console), avatar
        // profile and business community; then it moves on to CheckAndWaitTellemex.
        [Fact]
        public void SignedInAccountLoadsItsDataAndMovesOn()
        {
            var server = StartBackend();
            var account = server.AddAccount("alice-id", "alice-token", "Alice");
            account.AgreeLegal = true;
            account.DataCollect["application_usage_tracking"] = 1;
            var saved = new VRMeeting.SavedData.Data.TotalData { HasLoginedAccount = true, AgreeLegalInformation = true };
            server.SetPersonalData("alice-id", Newtonsoft.Json.JsonConvert.SerializeObject(saved));
            using var community = new CommunityServer();
            community.Start();
            UseCommunityServer(community);

            var entered = LoadAccountData("alice-id", "Alice");

            Assert.Equal((int)VRMeetingStateEnum.LoadPersonalResourceState, entered.First());
            Assert.Single(server.GetAccount("alice-id").Devices);
            // The business build takes every signed-in account as Enterprise without asking (as the code says).
            Assert.Equal(ESyncPaidType.Enterprise, VRMeetingDataManager.instance.UsersData.Me.UserPaidType);
            // The usage tracking answer comes from the admin console's record.
            Assert.True(VRMeetingDataManager.instance.UsersData.Me.HasSetApplicationUsageTracking);
            Assert.Equal(1, VRMeetingDataManager.instance.UsersData.Me.ApplicationUsageTrackingSetting);
            Assert.True(VRMeetingDataManager.instance.PersonalSavedData.TotalData.AgreeLegalInformation);
            Assert.Contains(server.Requests, r => r.Path.EndsWith("avatars") && r.AuthKey == Tellemex.User.GetAccessToken());
            Assert.All(server.Requests.Where(r => r.Path.Contains("user/")), r => Assert.Equal(Tellemex.User.GetAccessToken(), r.AuthKey));
            Assert.DoesNotContain(server.Requests, r => r.Path.EndsWith("user/set_data_collect"));
        }

        // A new account has agreed to nothing yet: the state shows the legal dialogue and then the usage tracking
        // agreement; the user agrees to both and the answers reach the backend before the app moves on.
        [Fact]
        public void NewAccountAgreesToTheLegalTermsAndUsageTrackingAndMovesOn()
        {
            var server = StartBackend();
            server.AddAccount("bob-id", "bob-token", "Bob");
            using var community = new CommunityServer();
            community.Start();
            UseCommunityServer(community);
            bool legalShown = false, trackingShown = false;

            LoadAccountData("bob-id", "Bob", () =>
            {
                var legal = UnityEngine.Object.FindObjectOfType<OmniLegalDialogueController>();
                if (legal != null && !legalShown)
                {
                    legalShown = true;
                    Click(legal.OnAgreeButtonClicked);
                }
                var tracking = UnityEngine.Object.FindObjectOfType<OmniUsageTrackingController>();
                if (tracking != null && !trackingShown)
                {
                    trackingShown = true;
                    tracking.OnAgreeToggleChanged(true);
                    Click(tracking.OnContinueButtonClicked);
                }
            });

            Assert.True(legalShown && trackingShown, Trace());
            var account = server.GetAccount("bob-id");
            Assert.True(account.AgreeLegal);
            Assert.Equal(1, account.DataCollect["application_usage_tracking"]);
            Assert.Equal(1, VRMeetingDataManager.instance.UsersData.Me.ApplicationUsageTrackingSetting);
            // The agreement is saved with the account's data (the save may still be on its way).
            RunUntil(() => server.GetPersonalData("bob-id") is string text
                && Newtonsoft.Json.JsonConvert.DeserializeObject<VRMeeting.SavedData.Data.TotalData>(text).AgreeLegalInformation, "agreement not saved");
        }

        // Disagreeing with the legal terms signs the account out and takes the device registered at the start of the
        // state off the account; the account data is not taken further. (The app would then quit, but the sign-out
        // menu it builds first has no menu controller on its prefab here.)
        [Fact]
        public void DisagreeingWithTheLegalTermsSignsTheAccountOut()
        {
            var server = StartBackend();
            server.AddAccount("carol-id", "carol-token", "Carol");
            using var community = new CommunityServer();
            community.Start();
            UseCommunityServer(community);
            bool legalShown = false;

            var entered = LoadAccountData("carol-id", "Carol", () =>
            {
                var legal = UnityEngine.Object.FindObjectOfType<OmniLegalDialogueController>();
                if (legal != null && !legalShown)
                {
                    legalShown = true;
                    Click(legal.OnDisagreeButtonClicked);
                }
            }, () => legalShown && string.IsNullOrEmpty(SocialManager.instance.GetAccessToken()) && server.GetAccount("carol-id").Devices.Count == 0);

            Assert.Contains(server.Requests, r => r.Method == "POST" && r.Path.EndsWith("user/device") && r.AuthKey == Tellemex.User.GetAccessToken());
            Assert.Contains(server.Requests, r => r.Method == "DELETE" && r.Path.Contains("user/device/") && r.AuthKey == Tellemex.User.GetAccessToken());
            Assert.DoesNotContain((int)VRMeetingStateEnum.CheckAndWaitTellemexState, entered);
            Assert.True(Entered(stateManager, VRMeetingStateEnum.LoadPersonalResourceState), Trace());
            Assert.False(server.GetAccount("carol-id").AgreeLegal);
        }

        // Job 51: a Free account asks the backend for its remaining usage with its token and the answer is published
        // (the code then leaves the usage unlimited: it overwrites the backend's seconds with int.MaxValue).
        [Fact]
        public void FreeUserGetsItsRemainingUsageFromTheBackend()
        {
            var server = StartBackend();
            server.AddAccount("bob-id", "bob-token", "Bob");
            server.SetRemainingUsage("bob-id", 600);
            BootSignedIn("bob-id", "Bob");
            VRMeetingDataManager.instance.UsersData.Me.UserPaidType = ESyncPaidType.Free;

            BProfileGetRemainingTimeEvent remaining = null;
            Callback<BProfileGetRemainingTimeEvent> onRemaining = e => remaining = e;
            Listen(onRemaining);
            try
            {
                VRMeetingFreeUserUsageManager.Instance.UpdateUserRemainingTime();
                RunUntil(() => remaining != null, "no remaining time");
            }
            finally
            {
                StopListening(onRemaining);
            }

            var request = Assert.Single(server.Requests, r => r.Path.EndsWith("freeuserusage/getuserremainginusage"));
            Assert.Equal(Tellemex.User.GetAccessToken(), request.AuthKey);
            Assert.True(VRMeetingFreeUserUsageManager.Instance.GetUserRemainingTime(out int minutes));
            Assert.Equal(int.MaxValue / 60, minutes);
            Assert.Equal(minutes, remaining.remainMinutes);
        }

        // A paid account has no usage limit, so nothing is asked.
        [Fact]
        public void PaidUserIsNotAskedForUsage()
        {
            var server = StartBackend();
            server.AddAccount("carol-id", "carol-token", "Carol");
            BootSignedIn("carol-id", "Carol");
            VRMeetingDataManager.instance.UsersData.Me.UserPaidType = ESyncPaidType.Personal;

            VRMeetingFreeUserUsageManager.Instance.UpdateUserRemainingTime();
            EngineHost.RunFrames(30);

            Assert.DoesNotContain(server.Requests, r => r.Path.EndsWith("freeuserusage/getuserremainginusage"));
        }

        // The backend refuses the usage request: the manager tries three times and then reports the error.
        [Fact]
        public void RefusedUsageRequestIsRetriedThenReported()
        {
            var server = StartBackend();
            server.AddAccount("bob-id", "bob-token", "Bob");
            BootSignedIn("bob-id", "Bob");
            // The account signs in again elsewhere: the app's token is stale.
            server.SignInElsewhere("bob-id", "bob-new-token");
            VRMeetingDataManager.instance.UsersData.Me.UserPaidType = ESyncPaidType.Free;

            bool failed = false;
            Callback<WebRequestGetRemainingTimeErrorEvent> onError = e => failed = true;
            Listen(onError);
            try
            {
                VRMeetingFreeUserUsageManager.Instance.UpdateUserRemainingTime();
                RunUntil(() => failed, "no error reported", 6000);
            }
            finally
            {
                StopListening(onError);
            }

            Assert.Equal(3, server.Requests.Count(r => r.Path.EndsWith("freeuserusage/getuserremainginusage")));
            Assert.False(VRMeetingFreeUserUsageManager.Instance.GetUserRemainingTime(out _));
        }

        // The upsell dialog opens through the dialog manager as the upgrade dialog.
        [Fact]
        public void UpsellOpensTheUpgradeDialog()
        {
            StartBackend();
            BootSignedIn("alice-id", "Alice");
            var upsell = new GameObject("Upsell").AddComponent<VRMeetingUpsellDialogHandler>();

            upsell.PopupDialog();
            EngineHost.RunFrames(5);

            Assert.True(VRMeetingDialogManager.instance.IsDialogOpened(VRMeetingDialogManager.DialogIdUpgrade), Trace());
        }

        // Job 53: the boot scene's BI manager records the app's events (its start, its going to the background); a record
        // carries the account only when the user agreed to usage tracking.
        [Fact]
        public void BIDataPointsCarryTheAccountOnlyWithUsageTrackingConsent()
        {
            StartBackend();
            BootSignedIn("erin-id", "Erin");
            var bi = VRMeetingBIManager.instance;
            Assert.True(bi.IsInit, Trace());
            File.Delete(bi.LogFilePath);

            // The app goes to the background (the host pauses it) without, then with the consent.
            VRMeetingDataManager.instance.UsersData.Me.ApplicationUsageTrackingSetting = 0;
            EngineHost.Pause(true);
            VRMeetingDataManager.instance.UsersData.Me.ApplicationUsageTrackingSetting = 1;
            EngineHost.Pause(true);

            var points = File.ReadAllLines(bi.LogFilePath).Select(JObject.Parse).ToList();
            // The app's start, recorded before the sign-in, goes out with the first pause.
            Assert.Equal(new[] { "App start", "App pause", "App pause" }, points.Select(p => (string)p["ev"]));
            Assert.Null(points[1]["account_id"]);
            Assert.Equal("erin-id", (string)points[2]["account_id"]);
        }
    }
}
