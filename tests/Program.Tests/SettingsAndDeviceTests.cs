using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Backend;
using CommonComponent;
using UnityEngine;
using VRMeeting;
using VRMeeting.Events.AppEvents;
using SmartLocalization;
using VRMeeting.Menu.Emoji;
using VRMeeting.Events.Emoji;
using VRMeeting.Events.WebRequest;
using VRMeeting.Menu;
using VRMeeting.Multiplayer;
using VRMeeting.Session;
using VRMeeting.NewLobby;
using Xunit;

namespace Program.Tests
{
    // Settings, tutorials, logs and telemetry, mixed reality and the controllers, from the start.
    public class SettingsAndDeviceTests : IDisposable
    {
        private BackendServer backend;
        private IStateManager stateManager;
        private readonly List<string> log = new List<string>();
        private readonly List<Action> stopListening = new List<Action>();

        public void Dispose()
        {
            stopListening.ForEach(stop => stop());
            Application.logMessageReceivedThreaded -= OnLog;
            VRSystem.ConnectedHeadSetName = null;
            backend?.Dispose();
        }

        private void OnLog(string message, string stack, LogType type)
        {
            lock (log) log.Add(type + ": " + message + (type == LogType.Exception ? "\n" + stack : ""));
        }

        private string Trace()
        {
            lock (log) return string.Join("\n", log.Skip(Math.Max(0, log.Count - 120)));
        }

        private void Listen<T>(Action<T> handler)
        {
            var callback = new Callback<T>(handler);
            EventBus.StartListeningEvent(callback);
            stopListening.Add(() => EventBus.StopListeningEvent(callback));
        }

        private static void Trigger<T>(T e) => EventBus.TriggerEvent(e);

        private void RunUntil(Func<bool> condition, string what, int frames = 3000)
        {
            Assert.True(EngineHost.RunUntil(() => { Thread.Sleep(1); return condition(); }, frames), what + "\n" + Trace());
        }

        // The start's boot scene against the backend stand-in, run until the app waits for the account choice.
        private void Boot(string headset = null)
        {
            VRSystem.ConnectedHeadSetName = headset;
            Photon.Pun.PhotonNetwork.ApplicationQuit();
            EngineHost.Reset();
            EventManager.CleanupEvents();
            // A fresh start reads the language tables that ship with the app (an earlier test may have set its own).
            LanguageManager.ResetInstance();
            Application.logMessageReceivedThreaded += OnLog;
            backend ??= new BackendServer();
            backend.Start();
            backend.WriteServerConfig(Application.persistentDataPath);
            stateManager = Start.Boot.CreateBootScene(TextWriter.Null);
            Assert.Equal("SelectAccountState", Start.Boot.RunUntilWaiting(stateManager, 20000));
        }

        // Into the lobby's landing.
        private void IntoLobby()
        {
            Trigger(new StateToChangeEvent(VRMeetingStateEnum.NewLobbyLandingState));
            RunUntil(() => stateManager.GetCurStateId() == (int)VRMeetingStateEnum.NewLobbyLandingState, "not in the lobby");
            EngineHost.RunFrames(30);
        }

        // Into a room of the given custom scene (development path: the room data as the lobby sets it, then the server
        // connection from the wait state), run until the room's devices are made.
        private void IntoRoom(string customScene = "", string creator = null)
        {
            VRMeetingDataManager.instance.SessionData.CreateMeetingRoomData("room-1", "pw", MultiplayerServer.LocalYellowZoneServer);
            VRMeetingDataManager.instance.SessionData.SetFileRoomData(new FileRoomData { roomId = "room-1", token = "tok", maxNumberCanJoin = 8, customScene = customScene, creator = creator });
            Trigger(new StateToChangeEvent(VRMeetingStateEnum.WaitState));
            RunUntil(() => stateManager.GetCurStateId() == (int)VRMeetingStateEnum.OnlineRoomState, "not in the room", 3000);
            EngineHost.RunFrames(120);
        }

        // Job 55: in a VR room the controllers' hints show; with emoji on the right hand, the right grip runs the emoji
        // command (its option menu opens) and the opened menu turns the hand's laser pointer on with its beam.
        [Fact]
        public void RightGripOpensTheEmojiMenuAndThePointerShowsItsBeamInAVRRoom()
        {
            IInputManager.DisableInput(false);
            Boot("VIVE Focus 3");
            IntoRoom();
            Assert.True(VRMeetingControllerHintManager.instance.IsShowingRightHint, Trace());
            Trigger(new EnableSelfEmojiEvent(Hand.RIGHT, true));
            EngineHost.RunFrames(5);
            int logged = log.Count;

            VRSystem.instance.RightControllerManager.SetButtonPressed(ButtonId.GRIP, true);
            EngineHost.RunFrames(3);
            VRSystem.instance.RightControllerManager.SetButtonPressed(ButtonId.GRIP, false);
            EngineHost.RunFrames(10);

            Assert.True(UnityEngine.Object.FindObjectOfType<EmojiOptionMenuController>().gameObject.activeInHierarchy, Trace());
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<CommonComponent.HandTracking.BeamOmni3>());
            Assert.False(log.Skip(logged).Any(l => l.StartsWith("Exception")), Trace());
        }

        // Job 57: offline, the failed network check leaves the open login menu with its login button off (and no throw).
        [Fact]
        public void FailedNetworkCheckTurnsTheOpenLoginMenusButtonOff()
        {
            Boot();
            VRMeetingUserLoginManager.instance.OpenLoginMenu();
            EngineHost.RunFrames(2);
            var failed = new List<NetworkCheckingEvent>();
            Listen<NetworkCheckingEvent>(e => failed.Add(e));
            backend.SetHealthy(false);
            int logged = log.Count;

            VRMeetingNetworkCheckingManager.instance.StartChecking();
            RunUntil(() => failed.Count > 0, "no check result", 20000);
            EngineHost.RunFrames(2);

            Assert.False(failed[0].IsSuccess);
            Assert.False(log.Skip(logged).Any(l => l.StartsWith("Exception")), Trace());
            var loginMenu = UnityEngine.Object.FindObjectOfType<VRMeeting.Menu.TellemexUserLoginMenuView>();
            Assert.False(loginMenu.GetComponentsInChildren<CustomVRButton>(true).Any(b => b.IsEnable));
        }

        // Part 002: the wrapper's available memory is the device's answer (here this machine's), not the 0 of no answer.
        [Fact]
        public void MemoryStatusGivesTheDevicesAvailableMemory()
        {
            Assert.InRange(MemoryStatusWrapper.AvailMemSize, 1, int.MaxValue);
        }

        // Job 50: in a room (viewer mode) the survival guide runs its steps: its opening dialog shows and, once started,
        // the next step runs.
        [Fact]
        public void SurvivalGuideOpensAndGoesOnToItsNextStepInARoom()
        {
            Boot();
            IntoRoom();
            RunUntil(() => UnityEngine.Object.FindObjectOfType<CommonConfirmMessageMenuController>() != null, "no survival guide dialog");
            int logged = log.Count;

            UnityEngine.Object.FindObjectOfType<CommonConfirmMessageMenuController>().OnConfirmButtonClicked();
            EngineHost.RunFrames(10);

            Assert.Contains(log.Skip(logged), l => l.Contains("[TutorialDevice::StartCurrentTutorial] Survival Guide - Sync Menu Button Tutorial"));
            Assert.False(log.Skip(logged).Any(l => l.StartsWith("Exception")), Trace());
        }

        // Job 54: with an MR headset the user's room of an AR scene is an MR room: its MR tutorial and all its devices are made.
        [Fact]
        public void MRHeadsetMakesTheUsersARRoomAnMRRoomWithItsTutorialAndDevices()
        {
            Boot("VIVE Eyra");
            IntoRoom("ARPersonal_Office", "mia-id");

            Assert.Equal(VRHeadSetDevice.Eyra, VRSystem.instance.CurrentHeadSetDevice);
            Assert.Equal(JoinRoomType.MR, VRMeetingJoinRoomManager.CurrentRoomType);
            var tutorial = UnityEngine.Object.FindObjectOfType<VRMeeting.Tutorial.TutorialDevice>();
            Assert.StartsWith("tutorialDeviceSurvivalGuideForMRPrefab", tutorial.name);
            // The devices made after the tutorial's: the last ones of the room.
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<VRMeeting.UserRole.UserRoleDevice>());
            Assert.Contains(log, l => l.Contains("[VRMeetingNetworkCheckingManager][StartCheckMultipleLogin]"));
        }

        // The environment sound's volume on the boot scene's mixer (its master group's exposed volume).
        private static float EnvironmentSoundVolumeDb()
        {
            var group = VRMeetingAudioMixerManager.instance.GetMixerGroup(VRMeetingAudioMixerManager.EnvironmentSoundGroupName);
            Assert.True(group.audioMixer.GetFloat(VRMeetingAudioMixerManager.EnvironmentSoundMasterGroupName + "_Volume", out float db));
            return db;
        }

        // Job 49: the lobby's settings button opens the settings menu with its pages; a language picked on the language
        // page is loaded and saved, an unknown one is not loaded; a visual quality picked on the general page is set and saved; the environment sound volume set on the audio page
        // reaches the mixer and is applied again after a restart.
        [Fact]
        public void LobbySettingsButtonOpensTheMenuWhoseLanguageAndVolumeAreApplied()
        {
            Boot();
            IntoLobby();

            Trigger(new NewLobbyBtnClickedEvent(NewLobbyLandingBtnType.SettingBtn));
            EngineHost.RunFrames(5);
            Assert.True(PDSSettingsMenuHelper.IsSettingsMenuExist(), Trace());
            var menu = UnityEngine.Object.FindObjectOfType<PDSGlobalSettingsMenuController>();
            Assert.False(log.Any(l => l.StartsWith("Exception")), Trace());

            menu.OnLanguageSettingPressed();
            var language = UnityEngine.Object.FindObjectOfType<PDSLanguageSettingsMenuController>();
            Assert.True(language.gameObject.activeInHierarchy);
            language.OnJaJpSelected();
            Assert.Equal("ja-JP", LanguageManager.Instance.LoadedLanguage);
            Assert.Equal("ja-JP", PDSSettingsUtils.GetLanguage());
            language.OnRuRuSelected();
            Assert.Equal("ja-JP", LanguageManager.Instance.LoadedLanguage);

            menu.OnGeneralSettingPressed();
            UnityEngine.Object.FindObjectOfType<PDSGeneralSettingsMenuController>().OnVisualQualityChanged((int)VisualQuality.Low);
            Assert.Equal((int)VisualQuality.Low, QualitySettings.GetQualityLevel());
            Assert.Equal(VisualQuality.Low, PDSSettingsUtils.GetVisualQuality());

            menu.OnAudioSettingPressed();
            var audio = UnityEngine.Object.FindObjectOfType<PDSAudioSettingsMenuController>();
            Assert.False(language.gameObject.activeInHierarchy);
            audio.OnSliderValueChanged(20f);
            float db = EnvironmentSoundVolumeDb();
            Assert.Equal(20 * Mathf.Log10(0.2f), db, 3);

            Boot();
            Assert.Equal(db, EnvironmentSoundVolumeDb(), 3);
        }
    }
}
