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
using VRMeeting.Menu;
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
            EngineHost.Reset();
            EventManager.CleanupEvents();
            VRSystem.ConnectedHeadSetName = headset;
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
            LanguageManager.Instance.ChangeLanguage("en-US");
        }
    }
}
