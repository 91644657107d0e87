using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
using VRMeeting.NoneVR;
using VRMeeting.NoneVR.UICanvas;
using Xunit;

namespace Program.Tests
{
    // Settings, tutorials, logs and telemetry, mixed reality and the controllers, from the start.
    public class SettingsAndDeviceTests : IDisposable
    {
        private BackendServer backend;
        private AppSession session, previous;

        public void Dispose()
        {
            Photon.Pun.PhotonNetwork.ApplicationQuit();
            EngineHost.RunFrames(10);
            previous?.Dispose();
            session?.Dispose();
        }

        private static void Trigger<T>(T e) => EventBus.TriggerEvent(e);

        // The app started with the account signed in on the platform (with the headset that it reports, the device's
        // language given), run to the lobby.
        private void Boot(string headset = null, string accountId = "mia-id", SystemLanguage deviceLanguage = SystemLanguage.English)
        {
            // A fresh start reads the language tables that ship with the app (an earlier test may have set its own).
            LanguageManager.ResetInstance();
            // a restart: the app starts again while the backend runs on, with the account's data as the app left it
            previous = session;
            backend ??= new BackendServer();
            session = AppSession.Boot(backend, accountId, "Mia", agreed: previous == null, headset: headset);
            Application.systemLanguage = deviceLanguage;
            if (accountId != null)
            {
                session.EnterLobby();
            }
        }

        // Into the user's room of the given custom scene: its ID and password typed into the lobby's login menu.
        private void IntoRoom(string customScene = "")
        {
            backend.AddRoom("room-1", "pw", "mia-id", customScene: customScene);
            session.JoinRoom("room-1", "pw");
            EngineHost.RunFrames(120);
        }

        // Job 55: in a VR room the controllers' hints show, the touchpad's for its teleport command, which the touchpad runs;
        // with emoji on the right hand, the right grip runs the emoji command (its option menu opens) and the opened menu
        // turns the hand's laser pointer on with its beam.
        [Fact]
        public void RightGripOpensTheEmojiMenuAndThePointerShowsItsBeamInAVRRoom()
        {
            IInputManager.DisableInput(false);
            Boot("VIVE Focus 3");
            IntoRoom();
            int logged = session.LogLines().Count;
            Assert.True(VRMeetingControllerHintManager.instance.IsShowingRightHint, session.Trace());
            // the touchpad's hint names the command bound to it, the teleport, and pressing the touchpad runs it
            var hint = (VRMeeting.Events.ControllerHint.VrMeetingControllerHint)VRSystem.instance.RightControllerManager.CalloutHint;
            Assert.Equal("Teleport", hint.GetHintText(ButtonId.TOUCH_PAD));
            VRSystem.instance.RightControllerManager.SetButtonPressed(ButtonId.TOUCH_PAD, true);
            EngineHost.RunFrames(3);
            VRSystem.instance.RightControllerManager.SetButtonPressed(ButtonId.TOUCH_PAD, false);
            EngineHost.RunFrames(3);
            Assert.Contains(session.LogLines(), l => l.Contains("[TeleporterIdleState][ShowTeleportVisualization]"));
            Trigger(new EnableSelfEmojiEvent(Hand.RIGHT, true));
            EngineHost.RunFrames(5);

            VRSystem.instance.RightControllerManager.SetButtonPressed(ButtonId.GRIP, true);
            EngineHost.RunFrames(3);
            VRSystem.instance.RightControllerManager.SetButtonPressed(ButtonId.GRIP, false);
            EngineHost.RunFrames(10);

            Assert.True(UnityEngine.Object.FindObjectOfType<EmojiOptionMenuController>().gameObject.activeInHierarchy, session.Trace());
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<CommonComponent.HandTracking.BeamOmni3>());
            Assert.False(session.LogLines(logged).Any(l => l.StartsWith("Exception")), session.Trace());
        }

        // Job 57: offline, the failed network check leaves the open login menu with its login button off (and no throw).
        [Fact]
        public void FailedNetworkCheckTurnsTheOpenLoginMenusButtonOff()
        {
            Boot(accountId: null);
            session.RunUntil("SelectAccountState");
            VRMeetingUserLoginManager.instance.OpenLoginMenu();
            EngineHost.RunFrames(2);
            var failed = new List<NetworkCheckingEvent>();
            session.Listen<NetworkCheckingEvent>(e => failed.Add(e));
            backend.SetHealthy(false);
            int logged = session.LogLines().Count;

            VRMeetingNetworkCheckingManager.instance.StartChecking();
            session.RunUntil(() => failed.Count > 0, "no check result", 20000);
            EngineHost.RunFrames(2);

            Assert.False(failed[0].IsSuccess);
            Assert.False(session.LogLines(logged).Any(l => l.StartsWith("Exception")), session.Trace());
            var loginMenu = UnityEngine.Object.FindObjectOfType<VRMeeting.Menu.TellemexUserLoginMenuView>();
            Assert.False(loginMenu.GetComponentsInChildren<CustomVRButton>(true).Any(b => b.IsEnable));
        }

        // Part 002: the wrapper's available memory is the device's answer (here this machine's), not the 0 of no answer; the
        // temperature is the battery's, which the device reports in tenths of a degree.
        [Fact]
        public void DeviceStatusGivesTheDevicesAvailableMemoryAndBatteryTemperature()
        {
            Assert.InRange(MemoryStatusWrapper.AvailMemSize, 1, int.MaxValue);
            var device = AndroidJavaObject.Bridge;
            AndroidJavaObject.Bridge = (cls, method, args) => method == "getIntExtra" && Equals(args[0], "temperature") ? 312 : device(cls, method, args);
            try
            {
                Assert.Equal(31.2f, AndroidTemperature.Get());
            }
            finally
            {
                AndroidJavaObject.Bridge = device;
            }
        }

        // Job 50: in a VR room the survival guide runs to its end as the user takes its steps: its opening dialog confirmed,
        // the sync menu opened with the controller's menu button (its wedges highlighted), a tool and a panel picked there;
        // the guide is then kept as passed in the account's saved data on the server.
        [Fact]
        public void SurvivalGuideRunsToItsEndInAVRRoom()
        {
            IInputManager.DisableInput(false);
            Boot("VIVE Focus 3");
            IntoRoom();
            session.RunUntil(() => UnityEngine.Object.FindObjectOfType<CommonConfirmMessageMenuController>() != null, "no survival guide dialog");
            int logged = session.LogLines().Count;

            UnityEngine.Object.FindObjectOfType<CommonConfirmMessageMenuController>().OnConfirmButtonClicked();
            session.RunUntil(() => session.Logged("[TutorialDevice::StartCurrentTutorial] Survival Guide - Sync Menu Button Tutorial"), "the guide did not go on");
            var menu = SyncMenuAndDialogTests.OpenSyncMenu(session);
            session.RunUntil(() => session.Logged("[TutorialDevice::StartCurrentTutorial] Survival Guide - Sync Menu Tutorial"), "the sync menu step did not start");
            menu.GetComponentInChildren<VRMeeting.SyncMenu.Tool.PDSLaserPenButtonMenuController>().SelectOnTool(Hand.RIGHT, new InputInfo());
            menu.GetComponentInChildren<VRMeeting.SyncMenu.Panel.PDSFilePanelButtonMenuController>().SelectionOnPanelButton(Hand.RIGHT, new InputInfo());

            session.RunUntil(() => (backend.GetPersonalData("mia-id") ?? "").Contains("\"SurvivalGuideTutorialPassed\":true"), "the guide was not kept as passed");
            Assert.Contains(session.LogLines(logged), l => l.Contains("[TutorialDevice::StopCurrentTutorial] Survival Guide - Sync Menu Tutorial"));
            Assert.False(session.LogLines(logged).Any(l => l.StartsWith("Exception")), session.Trace());
        }

        // Job 54: with an MR headset the user's room of an AR scene is an MR room: its MR tutorial and all its devices are made.
        [Fact]
        public void MRHeadsetMakesTheUsersARRoomAnMRRoomWithItsTutorialAndDevices()
        {
            Boot("VIVE Eyra");
            IntoRoom("ARPersonal_Office");

            Assert.Equal(VRHeadSetDevice.Eyra, VRSystem.instance.CurrentHeadSetDevice);
            Assert.Equal(JoinRoomType.MR, VRMeetingJoinRoomManager.CurrentRoomType);
            var tutorial = UnityEngine.Object.FindObjectOfType<VRMeeting.Tutorial.TutorialDevice>();
            Assert.StartsWith("tutorialDeviceSurvivalGuideForMRPrefab", tutorial.name);
            // The devices made after the tutorial's: the last ones of the room.
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<VRMeeting.UserRole.UserRoleDevice>());
            Assert.Contains(session.LogLines(), l => l.Contains("[VRMeetingNetworkCheckingManager][StartCheckMultipleLogin]"));
        }

        // Job 49: in the lobby the user opens the options menu's settings and picks a language and a visual quality there:
        // both are applied (the language's texts loaded, the engine's quality level) and saved to the server with the
        // account's data, so a restart with the same account has them again.
        [Fact]
        public void LobbySettingsButtonOpensTheSettingsWhoseLanguageAndVisualQualityAreAppliedAndKept()
        {
            Boot();
            int logged = session.LogLines().Count;
            FindObjectOfType<LoginOptionsMenuController>().OnButtonClick((int)OptionsMenuButtons.Settings);
            EngineHost.RunFrames(5);
            var settings = FindObjectOfType<WaitLoginStateSettingCanvasController>();
            Assert.True(settings.gameObject.activeInHierarchy, session.Trace());
            var language = FindObjectOfType<LanguageSelectionStateCanvasController>();

            language.OnJaJpSelected();
            settings.OnSetVisualQualityLow();
            EngineHost.RunFrames(5);

            Assert.Equal("ja-JP", LanguageManager.Instance.LoadedLanguage);
            Assert.Equal((int)VisualQuality.Low, QualitySettings.GetQualityLevel());
            Assert.False(session.LogLines(logged).Any(l => l.StartsWith("Exception")), session.Trace());
            // each change saves the account's whole settings: the last save holds both
            session.RunUntil(() => (backend.GetPersonalData("mia-id") ?? "").Contains("ja-JP") && backend.GetPersonalData("mia-id").Contains("\"visualQuality\":0"),
                "the settings were not saved to the server");
            // a room entered in that language: its placed-objects panel counts the objects in the language's texts
            IntoRoom();
            var placed = FindObjectOfType<VRMeeting.PlacedObjects.PlacedObjectsPanelView>();
            Assert.Equal("All public objects (0)", AppSession.Part<TMPro.TextMeshProUGUI>(placed, "panelListGroupTitleText_Public").text);

            Boot();
            Assert.Equal("ja-JP", PDSSettingsUtils.GetLanguage());
            Assert.Equal(VisualQuality.Low, PDSSettingsUtils.GetVisualQuality());
            Assert.Equal("ja-JP", LanguageManager.Instance.LoadedLanguage);
            Assert.Equal((int)VisualQuality.Low, QualitySettings.GetQualityLevel());
        }

        // The environment sound's volume on the boot scene's mixer (its master group's exposed volume).
        private static float EnvironmentSoundVolumeDb()
        {
            var group = VRMeetingAudioMixerManager.instance.GetMixerGroup(VRMeetingAudioMixerManager.EnvironmentSoundGroupName);
            Assert.True(group.audioMixer.GetFloat(VRMeetingAudioMixerManager.EnvironmentSoundMasterGroupName + "_Volume", out float db));
            return db;
        }

        // Job 49: in the room the control bar's settings button opens the settings menu; the environment sound's volume
        // dragged on its audio page reaches the mixer and is saved with the account's data, so a restart applies it again.
        [Fact]
        public void RoomSettingsAudioPageSetsTheEnvironmentSoundVolumeOnTheMixerAndARestartKeepsIt()
        {
            Boot();
            IntoRoom();
            int logged = session.LogLines().Count;
            FindObjectOfType<ViewerInRoomControlBarController>().OnSettingButtonClick();
            EngineHost.RunFrames(5);
            var menu = FindObjectOfType<PDSGlobalSettingsMenuController>();
            Assert.True(PDSSettingsMenuHelper.IsSettingsMenuExist(), session.Trace());
            menu.OnAudioSettingPressed();
            EngineHost.RunFrames(2);
            var audio = FindObjectOfType<PDSAudioSettingsMenuController>();
            Assert.True(audio.gameObject.activeInHierarchy, session.Trace());

            // the user drags the page's volume slider to 20 and lets it go
            menu.GetComponentsInChildren<UnityEngine.UI.Slider>(true).Single(s => s.name == "environmentSoundVolumeSlider").value = 20f;
            audio.OnSliderValueChanged(20f);
            audio.OnSliderValueStopChange();
            EngineHost.RunFrames(2);

            float db = EnvironmentSoundVolumeDb();
            Assert.Equal(20 * Mathf.Log10(0.2f), db, 3);
            Assert.False(session.LogLines(logged).Any(l => l.StartsWith("Exception")), session.Trace());
            session.RunUntil(() => (backend.GetPersonalData("mia-id") ?? "").Contains("\"environmentSoundVolume\":20"), "the volume was not saved to the server");

            Boot();
            Assert.Equal(db, EnvironmentSoundVolumeDb(), 3);
        }

        // Job 49, an unknown language: picked on the lobby's language page (one the app has no texts for) it is not loaded
        // but saved as picked, and the next start falls back to the device's language, saved on the server.
        [Fact]
        public void AnUnknownLanguagePickedInTheLobbyFallsBackToTheDevicesLanguageOnTheNextStart()
        {
            Boot();
            FindObjectOfType<LoginOptionsMenuController>().OnButtonClick((int)OptionsMenuButtons.Settings);
            EngineHost.RunFrames(5);
            var language = FindObjectOfType<LanguageSelectionStateCanvasController>();

            language.OnJaJpSelected();
            language.OnSvSeSelected();
            EngineHost.RunFrames(5);

            Assert.Equal("ja-JP", LanguageManager.Instance.LoadedLanguage);
            session.RunUntil(() => (backend.GetPersonalData("mia-id") ?? "").Contains("\"sv-SE\""), "the picked language was not saved");

            Boot(deviceLanguage: SystemLanguage.French);
            Assert.Equal("fr-FR", PDSSettingsUtils.GetLanguage());
            Assert.Equal("fr-FR", LanguageManager.Instance.LoadedLanguage);
            session.RunUntil(() => backend.GetPersonalData("mia-id").Contains("\"fr-FR\""), "the fallback was not saved");
        }

        private static T FindObjectOfType<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();
    }
}
