using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Backend;
using CommonComponent;
using UnityEngine;
using VRMeeting;
using VRMeeting.Events.AppEvents;
using VRMeeting.ViverseHome.Events;
using VRMeeting.Events.UerLoginEvent;
using Xunit;
using Xunit.Abstractions;

namespace Program.Tests
{
    public class AvatarTests : IDisposable
    {
        private BackendServer backend;
        private readonly List<string> log = new List<string>();
        private readonly ITestOutputHelper output;

        public AvatarTests(ITestOutputHelper output)
        {
            this.output = output;
        }

        private void OnLog(string message, string stack, LogType type)
        {
            lock (log) log.Add(type + ": " + message + (type == LogType.Exception ? "\n" + stack : ""));
        }

        public void Dispose()
        {
            Application.logMessageReceivedThreaded -= OnLog;
            backend?.Dispose();
        }

        [Fact]
        public void Explore()
        {
            EngineHost.Reset();
            EventManager.CleanupEvents();
            Application.logMessageReceivedThreaded += OnLog;
            backend = new BackendServer();
            backend.Start();
            backend.WriteServerConfig(Application.persistentDataPath);
            var account = backend.AddAccount("alice-id", "alice-token", "Alice");
            account.AgreeLegal = true;
            account.DataCollect["application_usage_tracking"] = 1;
            var saved = new VRMeeting.SavedData.Data.TotalData { HasLoginedAccount = true, AgreeLegalInformation = true };
            backend.SetPersonalData("alice-id", Newtonsoft.Json.JsonConvert.SerializeObject(saved));
            var states = new List<string>();
            var sm = Start.Boot.CreateBootScene(TextWriter.Null);
            EventBus.StartListeningEvent<GoingToEnterAppStateEvent>(e => states.Add(Start.Boot.StateName(e.stateToEnter)));
            Start.Boot.RunUntilWaiting(sm, 5000);
            AppSignIn("alice-id", "alice-token", "Alice");
            EventBus.TriggerEvent(new ExternalTellemexLoginUserCallbackEvent());
            Start.Boot.RunUntilWaiting(sm, 6000);
            EventBus.TriggerEvent(new SigninSuccessEvent());
            for (int i = 0; i < 2; i++)
            {
                string w = Start.Boot.RunUntilWaiting(sm, 6000);
                output.WriteLine("waiting: " + w);
            }
            output.WriteLine(string.Join(" > ", states));
            output.WriteLine(string.Join("\n", backend.Requests.Select(r => r.Method + " " + r.Path)));
            lock (log) output.WriteLine(string.Join("\n", log.Skip(log.FindIndex(l => l.Contains("OnSigninSuccessEvent"))).Take(400)));
        }

        // The account sign-in: what it leaves behind (the token in the account handler and the user's profile).
        private static void AppSignIn(string accountId, string token, string name)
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
    }
}
