using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Backend;
using CommonComponent;
using CommonComponent.BI;
using CommonComponent.LogManager;
using FriendGraph;
using FriendGraphService;
using Newtonsoft.Json.Linq;
using UnityEngine;
using VRMeeting;
using VRMeeting.BI;
using VRMeeting.Dialog;
using VRMeeting.Events.AppEvents;
using VRMeeting.Events.BusinessProfile;
using VRMeeting.Events.Log;
using VRMeeting.Events.WebRequest;
using VRMeeting.LogUpload;
using VRMeeting.Menu;
using VRMeeting.ViverseHome.Events;
using Xunit;

namespace Program.Tests
{
    public class AccountDataTests : IDisposable
    {
        private BackendServer backend;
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
            File.WriteAllText(Path.Combine(Application.persistentDataPath, ViveRegisterApp.SETTING_FILENAME),
                "{\"userApiDomain\":\"" + backend.UserApiDomain + "\"}");
            ViveRegisterApp.Reload();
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
            backend?.Dispose();
            File.Delete(Path.Combine(Application.persistentDataPath, ViveRegisterApp.SETTING_FILENAME));
            ViveRegisterApp.Reload();
        }

        private static void Trigger<T>(T e) => EventBus.TriggerEvent(e);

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

        // The boot scene, run until the app waits for the user to pick an account.
        private IStateManager BootToAccountChoice()
        {
            var stateManager = Start.Boot.CreateBootScene(TextWriter.Null);
            Assert.NotNull(stateManager);
            Assert.True("SelectAccountState" == Start.Boot.RunUntilWaiting(stateManager, 5000), Trace());
            return stateManager;
        }

        // What the account sign-in leaves behind: the account's token in the account handler and in the user's profile.
        internal static void SignIn(string accountId, string token, string name)
        {
            var handler = (IAccountHandler)typeof(SocialManager).GetField("m_accountHanlder", BindingFlags.Instance | BindingFlags.NonPublic)
                .GetValue(SocialManager.instance);
            void Set(string field, object value) =>
                typeof(IAccountHandler).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(handler, value);
            Set("m_CurrentAccessToken", token);
            Set("m_CurrentAccountId", accountId);
            Set("m_CurrentUserId", accountId);
            Set("m_currentLoginType", eLoginType.bySSO);
            var profile = VRMeetingDataManager.instance.UsersData.Me.Profile;
            profile.TellemexToken = token;
            profile.Id = accountId;
            profile.TellemexId = accountId;
            profile.Name = name;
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

        private static T GetField<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
        }

        // Signs in and runs the account-data state until the app enters the next state.
        private List<int> LoadAccountData(string accountId, string token, string name, Action answerDialogs = null,
            Func<bool> stopped = null)
        {
            var entered = new List<int>();
            Callback<GoingToEnterAppStateEvent> onEnter = e => entered.Add(e.stateToEnter);
            Listen(onEnter);
            try
            {
                SignIn(accountId, token, name);
                Trigger(new ExternalTellemexLoginUserCallbackEvent());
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
            return entered;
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
            BootToAccountChoice();
            UseCommunityServer(community);

            var entered = LoadAccountData("alice-id", "alice-token", "Alice");

            Assert.Equal((int)VRMeetingStateEnum.LoadPersonalResourceState, entered.First());
            Assert.Single(server.GetAccount("alice-id").Devices);
            // The business build takes every signed-in account as Enterprise without asking (as the code says).
            Assert.Equal(ESyncPaidType.Enterprise, VRMeetingDataManager.instance.UsersData.Me.UserPaidType);
            // The usage tracking answer comes from the admin console's record.
            Assert.True(VRMeetingDataManager.instance.UsersData.Me.HasSetApplicationUsageTracking);
            Assert.Equal(1, VRMeetingDataManager.instance.UsersData.Me.ApplicationUsageTrackingSetting);
            Assert.True(VRMeetingDataManager.instance.PersonalSavedData.TotalData.AgreeLegalInformation);
            Assert.Contains(server.Requests, r => r.Path.EndsWith("avatars") && r.AuthKey == "alice-token");
            Assert.All(server.Requests.Where(r => r.Path.Contains("user/")), r => Assert.Equal("alice-token", r.AuthKey));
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
            BootToAccountChoice();
            UseCommunityServer(community);
            var legalManager = VRMeetingLegalInfoManager.instance;
            bool legalShown = false, trackingShown = false;

            LoadAccountData("bob-id", "bob-token", "Bob", () =>
            {
                var legal = GetField<OmniLegalDialogueController>(legalManager, "viverseLegalDialogue");
                if (legal != null && !legalShown)
                {
                    legalShown = true;
                    Click(legal.OnAgreeButtonClicked);
                }
                var tracking = GetField<OmniUsageTrackingController>(legalManager, "viverseUsageTrackingController");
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
            var stateManager = BootToAccountChoice();
            UseCommunityServer(community);
            var legalManager = VRMeetingLegalInfoManager.instance;
            bool legalShown = false;

            var entered = LoadAccountData("carol-id", "carol-token", "Carol", () =>
            {
                var legal = GetField<OmniLegalDialogueController>(legalManager, "viverseLegalDialogue");
                if (legal != null && !legalShown)
                {
                    legalShown = true;
                    Click(legal.OnDisagreeButtonClicked);
                }
            }, () => legalShown && string.IsNullOrEmpty(SocialManager.instance.GetAccessToken()) && server.GetAccount("carol-id").Devices.Count == 0);

            Assert.Contains(server.Requests, r => r.Method == "POST" && r.Path.EndsWith("user/device") && r.AuthKey == "carol-token");
            Assert.Contains(server.Requests, r => r.Method == "DELETE" && r.Path.Contains("user/device/") && r.AuthKey == "carol-token");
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
            BootToAccountChoice();
            SignIn("bob-id", "bob-token", "Bob");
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
            Assert.Equal("bob-token", request.AuthKey);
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
            BootToAccountChoice();
            SignIn("carol-id", "carol-token", "Carol");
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
            BootToAccountChoice();
            SignIn("bob-id", "stale-token", "Bob");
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
            BootToAccountChoice();
            var upsell = new GameObject("Upsell").AddComponent<VRMeetingUpsellDialogHandler>();

            upsell.PopupDialog();
            EngineHost.RunFrames(5);

            Assert.True(VRMeetingDialogManager.instance.IsDialogOpened(VRMeetingDialogManager.DialogIdUpgrade), Trace());
        }

        // The boot scene's log manager, set up as in the scene: with the app's log parameter.
        private static LogManager SceneLogManager()
        {
            UnityEngine.Object.Destroy(LogManager.instance.gameObject);
            EngineHost.RunFrame();
            var go = new GameObject("LogManager");
            go.SetActive(false);
            var parameter = go.AddComponent<VRMeetingLogParameter>();
            var manager = go.AddComponent<LogManager>();
            typeof(LogManager).GetField("logParameter", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(manager, parameter);
            go.SetActive(true);
            EngineHost.RunFrame();
            return manager;
        }

        private LogUploadedStatusEvent SendLog(LogManager manager, string text)
        {
            var parameter = ParameterOf(manager);
            if (Directory.Exists(parameter.GetLogFolderPath()))
            {
                Directory.Delete(parameter.GetLogFolderPath(), true);
            }
            Directory.CreateDirectory(parameter.GetLogFolderPath());
            File.WriteAllText(Path.Combine(parameter.GetLogFolderPath(), parameter.GetLogName()), text);

            LogUploadedStatusEvent status = null;
            Callback<LogUploadedStatusEvent> onStatus = e => status = e;
            Listen(onStatus);
            try
            {
                int ticket = manager.UploadCurrentLog(true);
                Assert.True(ticket > 0, Trace());
                RunUntil(() => status != null, "no upload status");
                Assert.Equal(ticket, status.ticketNumber);
            }
            finally
            {
                StopListening(onStatus);
            }
            return status;
        }

        private static ILogParameter ParameterOf(LogManager manager)
        {
            return (ILogParameter)typeof(LogManager).GetField("logParameter", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(manager);
        }

        // Job 53: the logger starts at sign-in, and a log that the user sends reaches the backend's log shipper.
        [Fact]
        public void SignInStartsTheLoggerAndASentLogReachesTheLogShipper()
        {
            var server = StartBackend();
            server.AddAccount("dave-id", "dave-token", "Dave");
            BootToAccountChoice();
            var manager = SceneLogManager();
            SignIn("dave-id", "dave-token", "Dave");
            Trigger(new ExternalTellemexLoginUserCallbackEvent());
            EngineHost.RunFrames(10);

            Assert.Equal(server.LogShipperUrl, UnityLogShipperManager.ServerUrl);
            var status = SendLog(manager, "[LogManager] a session log line");

            Assert.Equal(LogManager.UploadLogErrorCode.Success, status.errorCode);
            var upload = Assert.Single(server.UploadedLogs);
            Assert.Equal("Viverse", upload.Fields["AppName"]);
            Assert.Equal("Lobby_" + status.ticketNumber, upload.Fields["RoomId"]);
            // Each session log file goes as a zip (an earlier test's session in the same folder may add one).
            Assert.NotEmpty(upload.Files);
            Assert.All(upload.Files, file => Assert.Equal(new[] { (byte)'P', (byte)'K' }, new[] { file.Content[0], file.Content[1] }));
        }

        // The log shipper can't be reached: the upload reports a network error.
        [Fact]
        public void LogUploadToAnUnreachableShipperReportsTheError()
        {
            var server = StartBackend();
            BootToAccountChoice();
            var manager = SceneLogManager();
            server.Dispose();

            var status = SendLog(manager, "[LogManager] a line");

            Assert.NotEqual(LogManager.UploadLogErrorCode.Success, status.errorCode);
        }

        // The BI data points carry the account only when the user agreed to usage tracking.
        [Fact]
        public void BIDataPointsCarryTheAccountOnlyWithUsageTrackingConsent()
        {
            StartBackend();
            BootToAccountChoice();
            SignIn("erin-id", "erin-token", "Erin");
            var bi = new GameObject("BI").AddComponent<VRMeetingBIManager>();
            EngineHost.RunFrame();
            Assert.True(bi.IsInit, Trace());
            File.Delete(bi.LogFilePath);

            VRMeetingDataManager.instance.UsersData.Me.ApplicationUsageTrackingSetting = 0;
            bi.SendSignIn();
            VRMeetingDataManager.instance.UsersData.Me.ApplicationUsageTrackingSetting = 1;
            bi.SendSignIn();
            bi.FlushAll();

            var points = File.ReadAllLines(bi.LogFilePath).Select(JObject.Parse).ToList();
            Assert.Equal(2, points.Count);
            Assert.All(points, p => Assert.Equal("Sign in", (string)p["ev"]));
            Assert.Null(points[0]["account_id"]);
            Assert.Equal("erin-id", (string)points[1]["account_id"]);
        }
    }
}
