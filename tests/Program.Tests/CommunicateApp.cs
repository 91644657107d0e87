using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Backend;
using CommonComponent;
using Photon.Pun;
using UnityEngine;
using VRMeeting;
using VRMeeting.Events.AppEvents;
using VRMeeting.Multiplayer;
using VRMeeting.Session;
using Xunit;

namespace Program.Tests
{
    // The app as a user runs it for the voice, address book and chat tests: the boot scene on the backend stand-in
    // (whose server setting also names its community service), the sign-in, and the way into a room.
    internal sealed class CommunicateApp : IDisposable
    {
        public readonly BackendServer Backend = new BackendServer();
        private readonly List<string> log = new List<string>();
        private readonly List<string> states = new List<string>();
        private readonly Callback<GoingToEnterAppStateEvent> onEnter;
        private readonly Photon.Pun.ServerSettings photonSettings = PhotonNetwork.PhotonServerSettings;

        // Boots the app, on a headset when one is named (viewer mode otherwise), until it waits for the account choice.
        public CommunicateApp(string headset)
        {
            EngineHost.Reset();
            EventManager.CleanupEvents();
            PhotonNetwork.ApplicationQuit();
            PhotonNetwork.PhotonServerSettings = new Photon.Pun.ServerSettings();
            photonSettings.AppSettings.CopyTo(PhotonNetwork.PhotonServerSettings.AppSettings);
            // A fresh process: the app's static switches as it starts.
            AddressBookUtils.IsSupportFriendGraph = true;
            AddressBookUtils.IsSupportBusinessCommunity = true;
            VRSystem.ConnectedHeadSetName = headset;
            Application.logMessageReceivedThreaded += OnLog;
            Backend.Start();
            Backend.WriteServerConfig(Application.persistentDataPath);
            File.WriteAllText(Path.Combine(Application.persistentDataPath, ViveRegisterApp.SETTING_FILENAME),
                "{\"userApiDomain\":\"" + Backend.UserApiDomain + "\"}");
            ViveRegisterApp.Reload();
            var stateManager = Start.Boot.CreateBootScene(TextWriter.Null);
            onEnter = e => states.Add(Start.Boot.StateName(e.stateToEnter));
            EventBus.StartListeningEvent(onEnter);
            Assert.True("SelectAccountState" == Start.Boot.RunUntilWaiting(stateManager, 20000), Trace());
        }

        public void Dispose()
        {
            EventBus.StopListeningEvent(onEnter);
            // The app quits, and Photon's settings are as this run found them.
            PhotonNetwork.ApplicationQuit();
            PhotonNetwork.PhotonServerSettings = photonSettings;
            Application.logMessageReceivedThreaded -= OnLog;
            VRSystem.ConnectedHeadSetName = null;
            FriendGraph.Constants.HTTPS_PROTOCAL = "https://";
            FriendGraph.Constants.WS_PROTOCAL = "wss";
            Backend.Dispose();
            File.Delete(Path.Combine(Application.persistentDataPath, ViveRegisterApp.SETTING_FILENAME));
            ViveRegisterApp.Reload();
        }

        private void OnLog(string message, string stack, LogType type)
        {
            lock (log) log.Add(type + ": " + message + (type == LogType.Exception ? stack : ""));
        }

        public bool Logged(string text)
        {
            lock (log) return log.Any(l => l.Contains(text));
        }

        public string Trace()
        {
            lock (log)
            {
                var distinct = log.Distinct().ToList();
                return string.Join(", ", states) + "\n" + string.Join("\n", distinct.Skip(Math.Max(0, distinct.Count - 60)));
            }
        }

        public void RunUntil(Func<bool> condition, string what, int frames = 3000)
        {
            Assert.True(EngineHost.RunUntil(() => condition() || Pause(), frames), what + "\n" + Trace());
        }

        private static bool Pause()
        {
            Thread.Sleep(1);
            return false;
        }

        // The account the platform signs in (as the sign-in leaves it: the account handler and the user's profile), then
        // the app loads the account's data.
        public void SignIn(string accountId, string token, string name)
        {
            (Backend.GetAccount(accountId) ?? Backend.AddAccount(accountId, token, name)).AgreeLegal = true;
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
            EventBus.TriggerEvent(new VRMeeting.ViverseHome.Events.ExternalTellemexLoginUserCallbackEvent());
            RunUntil(() => states.Contains("LoadPersonalResourceState"), "the account data state did not move on", 8000);
        }

        // Into the room the user picked, over the local multiplayer server, until the online room has made its devices.
        public void IntoRoom()
        {
            VRMeetingDataManager.instance.SessionData.CreateMeetingRoomData("room-1", "pw", MultiplayerServer.LocalYellowZoneServer);
            VRMeetingDataManager.instance.SessionData.SetFileRoomData(new FileRoomData { roomId = "room-1", token = "tok", maxNumberCanJoin = 8, customScene = "" });
            VRMeetingPrefabManager.instance.LoadInMeetingPrefab();
            EventBus.TriggerEvent(new StateToChangeEvent(VRMeetingStateEnum.ServerConnectionState));
            RunUntil(() => states.Contains("OnlineRoomState") && Logged("[VRMeetingOnlineRoomState][OnCreateDevicesComplete]"),
                "the app did not get into the room", 3000);
        }
    }
}
