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
using VRMeeting.Events.WebRequest;
using VRMeeting.Menu;
using VRMeeting.Multiplayer;
using VRMeeting.Session;
using VRMeeting.NoneVR;
using VRMeeting.NoneVR.Tutorial;
using VRMeeting.NoneVR.UICanvas;
using Xunit;

namespace Program.Tests
{
    // Settings, tutorials, logs and telemetry, mixed reality and the controllers, from the start.
    public class SettingsAndDeviceTests : IDisposable
    {
        /// <summary>
        /// The backend is made on the first Boot and kept through restarts, so a restart finds the
        /// account's data that the app saved.
        /// </summary>
        private BackendServer backend;
        /// <summary>
        /// previous is the session from before the last restart. Dispose ends both, the older one
        /// first.
        /// </summary>
        private AppSession session, previous;

        public void Dispose()
        {
            Photon.Pun.PhotonNetwork.ApplicationQuit();
            EngineHost.RunFrames(10);
            previous?.Dispose();
            session?.Dispose();
        }

        // The app started with the account signed in on the platform (with the headset that it reports, the device's
        // language given, and what the backend is given before the sign-in), run to the lobby.
        private void Boot(string headset = null, string accountId = "mia-id", SystemLanguage deviceLanguage = SystemLanguage.English, Action<BackendServer> given = null)
        {
            // A fresh start reads the language tables that ship with the app (an earlier test may have set its own).
            LanguageManager.ResetInstance();
            // a restart: the app starts again while the backend runs on, with the account's data as the app left it
            previous = session;
            // ??= keeps the same backend across restarts.
            backend ??= new BackendServer();
            // Only the first start passes agreed as true; a restart relies on the earlier start's.
            session = AppSession.Boot(backend, accountId, "Mia", agreed: previous == null, headset: headset);
            // The device's language is set before the lobby, because a start reads it when no
            // language is saved.
            Application.systemLanguage = deviceLanguage;
            // The given setup reaches the backend before the sign-in.
            given?.Invoke(backend);
            // With no account, the app stays where the start left it.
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
            // 120 frames let the room load before a test acts in it.
            EngineHost.RunFrames(120);
        }

        // In a VR room the controllers' hints show, the touchpad's for its teleport command, which the touchpad runs;
        // with emoji taken into the right hand (the sync menu's emoji button), the right grip runs the emoji command (its
        // option menu opens) and the opened menu turns the hand's laser pointer on with its beam; an option's button changes
        // the emoji in the hand, and only that option shows its mark.
        [Fact]
        public void RightGripOpensTheEmojiMenuAndThePointerShowsItsBeamInAVRRoom()
        {
            // Input is turned on because these tests drive the controllers' buttons.
            IInputManager.DisableInput(false);
            Boot("VIVE Focus 3");
            IntoRoom();
            // Only lines logged after this count are checked for exceptions at the end.
            int logged = session.LogLines().Count;
            Assert.True(VRMeetingControllerHintManager.instance.IsShowingRightHint, session.Trace());
            // the touchpad's hint names the command bound to it, the teleport, and pressing the touchpad runs it
            var hint = (VRMeeting.Events.ControllerHint.VrMeetingControllerHint)VRSystem.instance.RightControllerManager.CalloutHint;
            Assert.Equal("Teleport", hint.GetHintText(ButtonId.TOUCH_PAD));
            VRSystem.instance.RightControllerManager.SetButtonPressed(ButtonId.TOUCH_PAD, true);
            // Frames after the press and after the release let the input system see both.
            EngineHost.RunFrames(3);
            VRSystem.instance.RightControllerManager.SetButtonPressed(ButtonId.TOUCH_PAD, false);
            EngineHost.RunFrames(3);
            Assert.Contains(session.LogLines(), l => l.Contains("[TeleporterIdleState][ShowTeleportVisualization]"));
            SyncMenuAndDialogTests.PressWedge(SyncMenuAndDialogTests.OpenSyncMenu(session).GetComponentInChildren<VRMeeting.SyncMenu.Tool.PDSEmoteButtonMenuController>());
            EngineHost.RunFrames(5);

            VRSystem.instance.RightControllerManager.SetButtonPressed(ButtonId.GRIP, true);
            EngineHost.RunFrames(3);
            VRSystem.instance.RightControllerManager.SetButtonPressed(ButtonId.GRIP, false);
            EngineHost.RunFrames(10);

            Assert.True(UnityEngine.Object.FindObjectOfType<EmojiOptionMenuController>().gameObject.activeInHierarchy, session.Trace());
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<CommonComponent.HandTracking.BeamOmni3>());
            // an option's button changes the emoji in the hand, which its mark shows (another's not): the right trigger spawns that emoji
            var options = UnityEngine.Object.FindObjectOfType<EmojiOptionMenuController>();
            AppSession.Part<UnityEngine.UI.Button>(options, "ThumbsUp").onClick.Invoke();
            Assert.Equal((true, false), (AppSession.Part<GameObject>(AppSession.Part<Transform>(options, "ThumbsUp"), "selectedMark").activeSelf,
                AppSession.Part<GameObject>(AppSession.Part<Transform>(options, "Sad"), "selectedMark").activeSelf));
            VRSystem.instance.RightControllerManager.SetButtonPressed(ButtonId.TRIGGER, true);
            EngineHost.RunFrames(3);
            // Exactly one spawner may belong to the user's right hand, and it must hold the emoji
            // that was picked.
            Assert.Equal(VRMeeting.Emoji.EmojiType.ThumbsUp, UnityEngine.Object.FindObjectsOfType<VRMeeting.Emoji.EmojiSpawner>().Single(s => s.IsSelf && s.HandId == Hand.RIGHT).CurrentEmojiType);
            Assert.False(session.LogLines(logged).Any(l => l.StartsWith("Exception")), session.Trace());
        }

        // Part 002: the wrapper's available memory is the device's answer (here this machine's), not the 0 of no answer; the
        // temperature is the battery's, which the device reports in tenths of a degree.
        [Fact]
        public void DeviceStatusGivesTheDevicesAvailableMemoryAndBatteryTemperature()
        {
            // 0 is what the wrapper gives when the device does not answer, so the lower bound is
            // 1.
            Assert.InRange(MemoryStatusWrapper.AvailMemSize, 1, int.MaxValue);
            var device = AndroidJavaObject.Bridge;
            // Only the battery's temperature extra is answered, with 312 tenths, that is 31.2 °C;
            // every other call goes to the bridge that was there before.
            AndroidJavaObject.Bridge = (cls, method, args) => method == "getIntExtra" && Equals(args[0], "temperature") ? 312 : device(cls, method, args);
            try
            {
                Assert.Equal(31.2f, AndroidTemperature.Get());
            }
            finally
            {
                // The bridge is static and later tests use it, so it is put back even when the
                // assertion fails.
                AndroidJavaObject.Bridge = device;
            }
        }

        // In a viewer room the guided tutorial opens at the entry and leads through its sections (welcome, menu, tools,
        // map, calendar, complete), each page's button pressed as it shows (its skip and its text show only on a page that offers
        // it; a page gone shows neither its OK nor its cancel); it
        // is kept as taught only once the last is done; the settings help page's Tutorial button starts it again.
        [Fact]
        public void ViewerTutorialLeadsThroughItsSectionsInAViewerRoom()
        {
            Boot();
            IntoRoom();
            int pages = 0, skips = 0;
            ViewerVfbTutorialPanelGeneralController page;
            // Exactly one page may be visible at a time, since SingleOrDefault throws on two. The
            // loop ends when none is.
            while ((page = UnityEngine.Object.FindObjectsOfType<ViewerVfbTutorialPanelGeneralController>().SingleOrDefault(p => p.IsUiVisible)) != null)
            {
                // The tutorial is not kept as taught while any page is still to be done.
                Assert.False(VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.viewerModeActionTutorial);
                Assert.True(AppSession.Part<GameObject>(page, "ConfirmButtonClick").activeInHierarchy);
                bool skip = AppSession.Part<GameObject>(page, "cancelButtonRoot").activeSelf;
                // The skip button and its text both follow the cancel root: shown together or
                // hidden together.
                Assert.Equal((skip, skip), (AppSession.Part<GameObject>(page, "CancelButtonClick").activeInHierarchy, AppSession.Part<GameObject>(page, "cancelButtonText").activeInHierarchy));
                skips += skip ? 1 : 0;
                MeetingPlatformTests.Click(page, "ConfirmButtonClick");
                pages++;
                session.RunUntil(() => !page.IsUiVisible, "the page stayed");
                Assert.False(AppSession.Part<GameObject>(page, "ConfirmButtonClick").activeInHierarchy || AppSession.Part<GameObject>(page, "CancelButtonClick").activeInHierarchy);
                // The 40 frames give the next page time to show; if it is later than that, the
                // loop ends early and the count below fails.
                EngineHost.RunFrames(40);
            }
            // The tutorial has 21 pages, 5 of which offer a skip.
            Assert.Equal((21, 5), (pages, skips));
            Assert.True(session.Logged("[ViewerVfbTutorial::Complete_Start] Confirm click"), session.Trace());
            // ?? "" covers an account whose personal data has not been saved yet.
            session.RunUntil(() => (backend.GetPersonalData("mia-id") ?? "").Contains("\"viewerModeActionTutorial\":true"), "the tutorial was not kept as taught");

            MeetingPlatformTests.Click(OpenRoomSettingsPage<PDSHelpSettingsMenuController>("helpSettingsButton"), "TutorialClick");
            session.RunUntil(() => UnityEngine.Object.FindObjectsOfType<ViewerVfbTutorialPanelGeneralController>().Any(p => p.IsUiVisible), "the tutorial did not start again");
        }

        // In a VR room the survival guide runs to its end as the user takes its steps: its opening dialog confirmed,
        // the sync menu opened with the controller's menu button (its wedges highlighted), a tool and a panel picked there;
        // the guide is then kept as passed in the account's saved data on the server. The settings help page's guided tutorial
        // button (the sync menu's settings) sets it to run again and turns itself off.
        [Fact]
        public void SurvivalGuideRunsToItsEndInAVRRoom()
        {
            IInputManager.DisableInput(false);
            Boot("VIVE Focus 3");
            IntoRoom();
            session.RunUntil(() => UnityEngine.Object.FindObjectOfType<CommonConfirmMessageMenuController>() != null, "no survival guide dialog");
            // Only lines logged from the dialog on are checked.
            int logged = session.LogLines().Count;

            AppSession.Part<UnityEngine.UI.Button>(UnityEngine.Object.FindObjectOfType<CommonConfirmMessageMenuController>(), "ConfirmButtonClicked").onClick.Invoke();
            session.RunUntil(() => session.Logged("[TutorialDevice::StartCurrentTutorial] Survival Guide - Sync Menu Button Tutorial"), "the guide did not go on");
            var menu = SyncMenuAndDialogTests.OpenSyncMenu(session);
            session.RunUntil(() => session.Logged("[TutorialDevice::StartCurrentTutorial] Survival Guide - Sync Menu Tutorial"), "the sync menu step did not start");
            SyncMenuAndDialogTests.PressWedge(menu.GetComponentInChildren<VRMeeting.SyncMenu.Tool.PDSLaserPenButtonMenuController>());
            SyncMenuAndDialogTests.PressWedge(menu.GetComponentInChildren<VRMeeting.SyncMenu.Panel.PDSFilePanelButtonMenuController>());

            session.RunUntil(() => (backend.GetPersonalData("mia-id") ?? "").Contains("\"SurvivalGuideTutorialPassed\":true"), "the guide was not kept as passed");
            Assert.Contains(session.LogLines(logged), l => l.Contains("[TutorialDevice::StopCurrentTutorial] Survival Guide - Sync Menu Tutorial"));
            Assert.False(session.LogLines(logged).Any(l => l.StartsWith("Exception")), session.Trace());

            SyncMenuAndDialogTests.Press(SyncMenuAndDialogTests.OpenSyncMenu(session), "settingButton");
            session.RunUntil(() => FindObjectOfType<PDSGlobalSettingsMenuController>() != null, "the settings did not open");
            // The page button is pressed directly with the right hand.
            AppSession.Part<VRMeeting.Menu.InteractionMenu.InteractButton>(FindObjectOfType<PDSGlobalSettingsMenuController>(), "helpSettingsButton").OnPressDown(Hand.RIGHT, new InputInfo());
            EngineHost.RunFrames(2);
            var guided = AppSession.Part<VRMeeting.Menu.InteractionMenu.InteractButton>(FindObjectOfType<PDSHelpSettingsMenuController>(), "guidedTutorialButton");
            Assert.True(guided.IsEnable);
            guided.OnPressDown(Hand.RIGHT, new InputInfo());
            // The button turns itself off once it has been pressed.
            Assert.False(guided.IsEnable);
            Assert.False(PDSSettingsUtils.GetSurvivalGuideTutorialPassed());
        }

        // With an MR headset the user's room of an AR scene is an MR room with all its devices, whose MR guide runs:
        // its explore dialog's button pressed, the next step attaches samples to the room's wall and desk, asking the AR
        // manager for the room's planes (the headset found none here, so it places nothing and the guide waits there); the dialog
        // that the step shows beside a placed sample (its prefab's) confirms with its button.
        [Fact]
        public void MRHeadsetMakesTheUsersARRoomAnMRRoomWhoseGuideRuns()
        {
            IInputManager.DisableInput(false);
            Boot("VIVE Eyra");
            IntoRoom("ARPersonal_Office");

            Assert.Equal(VRHeadSetDevice.Eyra, VRSystem.instance.CurrentHeadSetDevice);
            Assert.Equal(JoinRoomType.MR, VRMeetingJoinRoomManager.CurrentRoomType);
            Assert.NotNull(FindObjectOfType<VRMeeting.UserRole.UserRoleDevice>());
            VRMeeting.Tutorial.MixedReality.MRExploreDialogController dialog = null;
            session.RunUntil(() => (dialog = FindObjectOfType<VRMeeting.Tutorial.MixedReality.MRExploreDialogController>()) != null, "no MR guide");
            Assert.Equal("Explore the mixed reality space", AppSession.Part<TMPro.TextMeshProUGUI>(dialog, "titleText").text);
            int logged = session.LogLines().Count;

            AppSession.Part<UnityEngine.UI.Button>(dialog, "ButtonClicked").onClick.Invoke();
            // The attach step logs that it found no planes; it places nothing and the guide stays
            // at that step.
            session.RunUntil(() => session.LogLines(logged).Any(l => l.Contains("scenePlanes number is 0. Do nothing.")), "the attach step did not ask for the room's planes");

            Assert.Contains(session.LogLines(logged), l => l.Contains("[TutorialDevice::StartCurrentTutorial] MR - MR Attach Object Tutorial"));
            Assert.True(VRMeetingDataManager.instance.PersonalSavedData.TotalData.MRTutorialPassed);
            Assert.False(session.LogLines(logged).Any(l => l.StartsWith("Exception")), session.Trace());

            // With no plane there is no placed sample, so the step's dialog is made straight from
            // its prefab to check its confirm button.
            var attach = UnityEngine.Object.Instantiate(PrefabTemplates.Get("MixedRealityAttachObjectTutorial.dialogPrefab"))
                .GetComponent<VRMeeting.Tutorial.MixedReality.MRDialogController>();
            bool confirmed = false;
            attach.ConfirmButtonClickedCallback = () => confirmed = true;
            AppSession.Part<UnityEngine.UI.Button>(attach, "ConfirmButtonClicked").onClick.Invoke();
            Assert.True(confirmed);
        }

        // A headset without mixed reality in the user's AR room: the room has no guide (nothing made of no prefab) but all
        // its devices after it.
        [Fact]
        public void NonMRHeadsetEntersTheUsersARRoomWithItsDevicesAndNoGuide()
        {
            Boot("VIVE Focus 3");
            // The count is taken before entering the room, so the check below covers the room's
            // entry.
            int logged = session.LogLines().Count;
            IntoRoom("ARPersonal_Office");

            Assert.NotNull(FindObjectOfType<VRMeeting.UserRole.UserRoleDevice>());
            Assert.Null(FindObjectOfType<VRMeeting.Tutorial.TutorialDevice>());
            Assert.DoesNotContain(session.LogLines(logged), l => l.Contains("The Object you want to instantiate is null"));
        }

        // In the lobby the user opens the options menu's settings and picks a language and a visual quality there:
        // both are applied (the language's texts loaded, the engine's quality level) and saved to the server with the
        // account's data, so a restart with the same account has them again.
        [Fact]
        public void LobbySettingsButtonOpensTheSettingsWhoseLanguageAndVisualQualityAreAppliedAndKept()
        {
            Boot();
            int logged = session.LogLines().Count;
            PressLobbyOption(OptionsMenuButtons.Settings);
            var settings = FindObjectOfType<WaitLoginStateSettingCanvasController>();
            Assert.True(settings.gameObject.activeInHierarchy, session.Trace());
            var language = FindObjectOfType<LanguageSelectionStateCanvasController>();

            AppSession.Part<UnityEngine.UI.Button>(language, "JaJpSelected").onClick.Invoke();
            AppSession.Part<UnityEngine.UI.Button>(settings, "VQBtnLow").onClick.Invoke();
            // a dialog's "don't show again", kept earlier, is forgotten by the clear dialogs button
            PDSSettingsUtils.SaveDialogSettings("LeaveRoom", false);
            AppSession.Part<UnityEngine.UI.Button>(settings, "ClearDialogsButtonClick").onClick.Invoke();
            Assert.True(PDSSettingsUtils.GetDialogSettings("LeaveRoom", out _));
            EngineHost.RunFrames(5);

            Assert.Equal("ja-JP", LanguageManager.Instance.LoadedLanguage);
            Assert.Equal((int)VisualQuality.Low, QualitySettings.GetQualityLevel());
            Assert.False(session.LogLines(logged).Any(l => l.StartsWith("Exception")), session.Trace());
            // each change saves the account's whole settings: the last save holds both
            session.RunUntil(() => (backend.GetPersonalData("mia-id") ?? "").Contains("ja-JP") && backend.GetPersonalData("mia-id").Contains("\"visualQuality\":0"),
                "the settings were not saved to the server");
            // its send log button opens the send-log page in its place
            AppSession.Part<UnityEngine.UI.Button>(FindObjectOfType<WaitLoginStateCanvasController>(), "SendLogUIBtnClick").onClick.Invoke();
            Assert.True(FindObjectOfType<SendLogCanvasController>().gameObject.activeInHierarchy, session.Trace());
            Assert.False(settings.gameObject.activeInHierarchy);
            // whose send, canceled while sending, goes back to the settings
            var sendLog = FindObjectOfType<SendLogCanvasController>();
            AppSession.Part<UnityEngine.UI.Button>(sendLog, "SendLogSendBtnClick").onClick.Invoke();
            AppSession.Part<UnityEngine.UI.Button>(sendLog, "CancelSendingLogButtonClick").onClick.Invoke();
            Assert.False(sendLog.gameObject.activeInHierarchy);
            Assert.True(settings.gameObject.activeInHierarchy);
            // whose back button goes back to the login canvas, from which a room is joined
            AppSession.Part<UnityEngine.UI.Button>(settings, "SettingUiBackButtonClick").onClick.Invoke();
            Assert.True(FindObjectOfType<WaitLoginStateLoginCanvasController>().gameObject.activeInHierarchy);
            // A room is joined before the restart, so the settings are read back after the app has
            // been in a room.
            IntoRoom();

            // A restart with the same account and backend.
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
            // GetFloat returns false when the mixer has no exposed parameter of that name.
            Assert.True(group.audioMixer.GetFloat(VRMeetingAudioMixerManager.EnvironmentSoundMasterGroupName + "_Volume", out float db));
            return db;
        }

        // In the room the control bar's settings button opens the settings menu, whose page button opens the page.
        private T OpenRoomSettingsPage<T>(string pageButton) where T : Component
        {
            MeetingPlatformTests.Click(FindObjectOfType<ViewerInRoomControlBarController>(), "settingsButton");
            EngineHost.RunFrames(5);
            Assert.True(PDSSettingsMenuHelper.IsSettingsMenuExist(), session.Trace());
            AppSession.Part<VRMeeting.Menu.InteractionMenu.InteractButton>(FindObjectOfType<PDSGlobalSettingsMenuController>(), pageButton)
                .OnPressDown(Hand.RIGHT, new InputInfo());
            EngineHost.RunFrames(2);
            var page = FindObjectOfType<T>();
            Assert.True(page.gameObject.activeInHierarchy, session.Trace());
            return page;
        }

        // In the room the settings menu's language page picks Japanese in its drop-down: the room shows its texts in
        // Japanese (the settings menu's title, the placed-objects panel's group title), and the choice is saved with the account.
        // Its headset settings button opens the system's language settings; its live caption position edit closes the menu.
        // In a room of the user's org, whose admin console has captions on, its other drop-downs each take their pick (the sticky
        // note's language kept on the backend), which the page shown again reads.
        [Fact]
        public void RoomSettingsLanguagePagePicksJapaneseAndTheRoomShowsItsTextsInIt()
        {
            Boot(given: b =>
            {
                b.SetOrg("mia-id", "org-1");
                // The room is made as one of the org's meetings, so captions are available in it.
                b.AddOrgMeeting(b.AddRoom("room-1", "pw", "mia-id").Token, "org-1", "persistent", "Atrium");
                b.SetAIUsage("org-1", 0, 1);
            });
            session.JoinRoom("room-1", "pw");
            session.RunUntil(() => CaptionManager.instance.IsCaptionAvailable(), "captions are not available");
            var language = OpenRoomSettingsPage<PDSLanguageSettingsMenuController>("languageSettingsButton");
            Assert.Equal(new[] { "Simple", "Detail" }, language.captionModeDropDown.dropDown.options.Select(o => o.text));
            var dropDown = language.languageDropDown.dropDown;

            // The option is picked by its shown name, which stays the same whatever the current
            // language is.
            dropDown.value = dropDown.options.FindIndex(o => o.text == "日本語");
            EngineHost.RunFrames(2);

            Assert.Equal("ja-JP", LanguageManager.Instance.LoadedLanguage);
            Assert.Equal("設定", AppSession.Part<TMPro.TextMeshProUGUI>(FindObjectOfType<PDSGlobalSettingsMenuController>(), "titleGlobalSettingsText").text);
            var placed = RoomContentTests.OpenPlacedObjectsPanel(session);
            // "(0)" is the count of public objects, and none is placed.
            Assert.Equal("すべての公開オブジェクト (0)", AppSession.Part<TMPro.TextMeshProUGUI>(placed, "panelListGroupTitleText_Public").text);
            session.RunUntil(() => (backend.GetPersonalData("mia-id") ?? "").Contains("ja-JP"), "the language was not saved to the server");

            // the keyboard's Zhuyin switch adds its layout (checked), the Pinyin switch its own
            MeetingPlatformTests.Click(language, "KeyboardZhuyinPressed");
            MeetingPlatformTests.Click(language, "KeyboardPinyinPressed");
            // The two layouts are flags that are OR'd together; the mask leaves out any other
            // layout that is on.
            int layouts = (int)VRMeeting.SavedData.KeyboardLanguageType.ChineseZhuyin | (int)VRMeeting.SavedData.KeyboardLanguageType.ChinesePinyin;
            Assert.Equal(layouts, PDSSettingsUtils.GetKeyboardLanguage() & layouts);
            Assert.True(AppSession.Part<GameObject>(language, "ZhuyinCheckboxChecked").activeSelf);
            // the headset's language settings open in the system's launcher; the live caption's position edit closes the menu
            MeetingPlatformTests.Click(language, "DeviceLanguageSettingButtonPress");
            Assert.True(session.Logged("[AndroidIntentUtils][LaunchLauncherScene] DeepLink.LanguageSettings"));
            // the speaking, sticky note and caption languages, the caption mode and font size (their last: detailed, extra large),
            // each picked in its drop-down
            VRMeeting.SyncUiObj.PDSUGUIDropDownHelper[] DropDowns() => new[] { language.speakingLanguageDropDown, language.stickyNoteLanguageDropDown,
                language.captionLanguageDropDown, language.captionModeDropDown, language.captionFontSizeDropDown };
            // null means the drop-down's last option, which for the caption mode and font size is
            // Detail and extra large.
            string[] picks = { "Deutsch", "한국어", "Español", null, null };
            // ^1 is the last option.
            string Picked(int i) => picks[i] ?? DropDowns()[i].dropDown.options[^1].text;
            for (int i = 0; i < picks.Length; i++)
            {
                Assert.True(DropDowns()[i].gameObject.activeInHierarchy, session.Trace());
                // The drop-downs are looked up again for each pick.
                DropDowns()[i].dropDown.value = DropDowns()[i].dropDown.options.FindIndex(o => o.text == Picked(i));
            }
            EngineHost.RunFrames(2);
            // The sticky note's language is kept on the backend as "ko_KR".
            session.RunUntil(() => backend.GetPersonalData("mia-id").Contains("ko_KR"), "the sticky note language was not saved to the server");
            RoomContentTests.Press(language, "liveCaptionsEditPositionButton");
            EngineHost.RunFrames(2);
            // Unity's == counts a destroyed page as null, and a hidden one passes too.
            Assert.True(language == null || !language.gameObject.activeInHierarchy, session.Trace());
            // the page shown again reads each pick, the caption modes named in Japanese
            language = OpenRoomSettingsPage<PDSLanguageSettingsMenuController>("languageSettingsButton");
            // The page shown again must read each pick, the caption mode's pick included, even
            // though its name is now in Japanese.
            Assert.Equal(Enumerable.Range(0, picks.Length).Select(Picked), DropDowns().Select(d => d.dropDown.options[d.dropDown.value].text));
            Assert.Equal(new[] { "シンプル", "詳細" }, language.captionModeDropDown.dropDown.options.Select(o => o.text));
        }

        // In a room without captions the language page hides its caption options (the caption language, mode and font
        // size) and shows the speaking and sticky note languages.
        [Fact]
        public void RoomSettingsLanguagePageHidesTheCaptionOptionsInARoomWithoutCaptions()
        {
            Boot();
            IntoRoom();
            var language = OpenRoomSettingsPage<PDSLanguageSettingsMenuController>("languageSettingsButton");

            Assert.False(CaptionManager.instance.IsCaptionAvailable());
            Assert.All(new[] { language.captionLanguageDropDown, language.captionModeDropDown, language.captionFontSizeDropDown },
                helper => Assert.False(helper.gameObject.activeInHierarchy));
            Assert.True(language.speakingLanguageDropDown.gameObject.activeInHierarchy && language.stickyNoteLanguageDropDown.gameObject.activeInHierarchy);
        }

        // The settings menu's input page: its buttons of the settings that are on (asking on a different height, facial
        // and hand tracking) each turn theirs off, and the choices are saved with the account's data.
        [Fact]
        public void RoomSettingsInputPageButtonsTurnItsSettingsOffAndSaveThem()
        {
            Boot();
            IntoRoom();
            var input = OpenRoomSettingsPage<PDSInputSettingsMenuController>("inputSettingsButton");

            // Each setting here starts on, so one press of each button turns it off.
            foreach (string button in new[] { "alwaysAskWhenDetectDifferentHeightButtonPressed", "facialTrackingButtonPressed", "handTrackingButtonPressed" })
                AppSession.Part<VRMeeting.Menu.InteractionMenu.InteractButton>(input, button).OnPressDown(Hand.RIGHT, new InputInfo());
            EngineHost.RunFrames(2);

            Assert.False(PDSSettingsUtils.GetAlwaysAskWhenDetectDifferentHeight());
            Assert.False(PDSSettingsUtils.GetFacialTracking());
            Assert.False(PDSSettingsUtils.GetHandTracking());
            // The button stays shown after it has been pressed.
            Assert.True(AppSession.Part<GameObject>(input, "handTrackingButton").activeSelf);
            session.RunUntil(() => (backend.GetPersonalData("mia-id") ?? "").Contains("\"handTracking\":false")
                && backend.GetPersonalData("mia-id").Contains("\"facialTracking\":false"), "the input settings were not saved");
        }

        // The settings menu's general page picks the high visual quality in its drop-down (whose button opens and closes
        // its list): the engine's quality level
        // is set and the choice is saved with the account's data; so is hiding the name cards, picked in theirs. Its switches:
        // asking before leaving (on), the chair reminder, hand tracking and the Pod each turn off by their pressed buttons, the
        // name card's "always" button shows the cards again.
        [Fact]
        public void RoomSettingsGeneralPagePicksAVisualQualityAndSetsIt()
        {
            Boot();
            IntoRoom();
            var general = OpenRoomSettingsPage<PDSGeneralSettingsMenuController>("generalSettingsButton");
            var dropDown = general.visualQualityDropDown.dropDown;
            // the drop-down's button opens its list and closes it again
            RoomContentTests.Press(general.visualQualityDropDown, "effectButton");
            Assert.True(dropDown.IsExpanded);
            RoomContentTests.Press(general.visualQualityDropDown, "effectButton");
            Assert.False(dropDown.IsExpanded);

            dropDown.value = dropDown.options.FindIndex(o => o.text == "High");
            // "Hide" stores AlwaysHide, which is saved as nameplateCard 2; the High quality is
            // saved as visualQuality 2.
            general.nameCardDropDown.dropDown.value = general.nameCardDropDown.dropDown.options.FindIndex(o => o.text == "Hide");
            EngineHost.RunFrames(2);

            Assert.Equal((int)VisualQuality.High, QualitySettings.GetQualityLevel());
            Assert.Equal(VisualQuality.High, PDSSettingsUtils.GetVisualQuality());
            Assert.Equal(NameCardController.VisibilityMode.AlwaysHide, PDSSettingsUtils.GetNameplateCard());
            session.RunUntil(() => (backend.GetPersonalData("mia-id") ?? "").Contains("\"visualQuality\":2")
                && backend.GetPersonalData("mia-id").Contains("\"nameplateCard\":2"), "the visual quality and name card were not saved");

            // The name card's "always" button sets AlwaysShow, which is saved as nameplateCard 0.
            foreach (string button in new[] { "alwaysAskWhenLeaveMeetingButtonPressed", "virtualChairSafetyReminderButtonPressed", "nameplateCardAlwaysDisplayButton",
                "handTrackingButtonPressed", "podButtonPressed" })
                AppSession.Part<VRMeeting.Menu.InteractionMenu.InteractButton>(general, button).OnPressDown(Hand.RIGHT, new InputInfo());
            EngineHost.RunFrames(2);

            Assert.False(PDSSettingsUtils.GetAlwaysAskWhenLeaveMeeting());
            Assert.False(PDSSettingsUtils.GetAlwaysAskChairDisclaimer());
            Assert.True(AppSession.Part<GameObject>(general, "alwaysAskWhenLeaveMeetingButton").activeSelf);
            Assert.True(AppSession.Part<GameObject>(general, "handTrackingButton").activeSelf && AppSession.Part<GameObject>(general, "podButton").activeSelf);
            Assert.Equal(NameCardController.VisibilityMode.AlwaysShow, PDSSettingsUtils.GetNameplateCard());
            session.RunUntil(() => backend.GetPersonalData("mia-id").Contains("\"nameplateCard\":0") && backend.GetPersonalData("mia-id").Contains("\"handTracking\":false")
                && backend.GetPersonalData("mia-id").Contains("\"pod\":false"), "the name card, hand tracking and Pod were not saved");
        }

        // In a viewer room: the room canvas's settings button opens its settings panel, whose help tab shows the help
        // page; the page's reset asks in the panel's dialog, which cancel closes; its audio tab shows the audio page.
        [Fact]
        public void ViewerRoomSettingsPanelHelpPageResetAsksAndCancelCloses()
        {
            Boot();
            IntoRoom();
            var canvas = FindObjectOfType<OnlineRoomStateCanvasController>();
            var panel = FindObjectOfType<ViewerSettingsPanelController>();
            // The panel's root is hidden until the canvas's settings button is pressed.
            Assert.False(AppSession.Part<GameObject>(panel, "uiRoot").activeInHierarchy);

            AppSession.Part<UnityEngine.UI.Button>(canvas, "settingsButton").onClick.Invoke();
            // The tab buttons are named after their category's number.
            AppSession.Part<UnityEngine.UI.Button>(panel, "CategoryClick" + (int)ViewerSettingCategory.Help).onClick.Invoke();
            Assert.True(AppSession.Part<GameObject>(panel, "helpPage").activeInHierarchy);
            AppSession.Part<UnityEngine.UI.Button>(FindObjectOfType<ViewerSettingsHelpPageController>(), "ResetButtonClick").onClick.Invoke();
            Assert.True(AppSession.Part<GameObject>(panel, "commonDialogObject").activeInHierarchy);
            AppSession.Part<UnityEngine.UI.Button>(panel, "CommonCancelButtonClick").onClick.Invoke();

            Assert.False(AppSession.Part<GameObject>(panel, "commonDialogObject").activeInHierarchy);
            Assert.True(AppSession.Part<GameObject>(panel, "uiRoot").activeInHierarchy);
            // its audio tab shows the audio page: the microphone list (with a headset's plugged in, which the user picks: the voice
            // chat records from it) and the AGC switch, whose turning off reaches the voice chat
            Microphone.Plug("Headset Microphone");
            AppSession.Part<UnityEngine.UI.Button>(panel, "CategoryClick" + (int)ViewerSettingCategory.Audio).onClick.Invoke();
            var audio = FindObjectOfType<ViewerSettingsAudioPageController>();
            Assert.Equal(Microphone.devices, AppSession.Part<TMPro.TMP_Dropdown>(audio, "micListDropDown").options.Select(o => o.text));
            // Index 1 is the second entry in the list.
            AppSession.Part<TMPro.TMP_Dropdown>(audio, "micListDropDown").value = 1;
            Assert.Equal("Headset Microphone", Photon.Voice.PUN.PunVoiceClient.Instance.PrimaryRecorder.MicrophoneDevice.Name);
            var agc = AppSession.Part<UnityEngine.UI.Toggle>(audio, "enableAgcToggle");
            Assert.True(agc.isOn);
            agc.isOn = false;
            Assert.False(VRMeetingVoiceChatManager.instance.IsAGCEnabled());
        }

        // In a VR room the sync menu's settings button opens the settings menu; the environment sound's volume
        // dragged on its audio page reaches the mixer and is saved with the account's data, so a restart applies it again;
        // the headset's page's microphone list has the host's second microphone, which the user picks from its drop-down (its button
        // let go after the pick): the voice is recorded from it.
        [Fact]
        public void RoomSettingsAudioPageSetsTheEnvironmentSoundVolumeOnTheMixerAndARestartKeepsIt()
        {
            Boot("VIVE Focus 3");
            IntoRoom();
            int logged = session.LogLines().Count;
            Microphone.Plug("Headset Microphone");
            SyncMenuAndDialogTests.Press(SyncMenuAndDialogTests.OpenSyncMenu(session), "settingButton");
            session.RunUntil(() => FindObjectOfType<PDSGlobalSettingsMenuController>() != null, "the settings did not open");
            AppSession.Part<VRMeeting.Menu.InteractionMenu.InteractButton>(FindObjectOfType<PDSGlobalSettingsMenuController>(), "audioSettingsButton").OnPressDown(Hand.RIGHT, new InputInfo());
            EngineHost.RunFrames(2);
            var audio = FindObjectOfType<PDSAudioSettingsMenuController>();
            Assert.True(Photon.Voice.PUN.PunVoiceClient.Instance.PrimaryRecorder.IsRecording);
            audio.microphoneListDropDown.effectButton.OnPressDown(Hand.RIGHT, new InputInfo());
            // The drop-down's button stays held while its list is open and is let go when the pick
            // is made.
            Assert.True(audio.microphoneListDropDown.effectButton.IsForcePressed);
            audio.microphoneListDropDown.dropDown.value = 1;
            Assert.False(audio.microphoneListDropDown.effectButton.IsForcePressed);
            Assert.Equal("Headset Microphone", CommonComponent.MicrophoneRecording.MicrophoneRecordingManager.MicrophoneDeviceName);
            Assert.True(CommonComponent.MicrophoneRecording.MicrophoneRecordingManager.IsRecording(), session.Trace());

            // the user drags the page's volume slider to 20 and lets it go
            AppSession.Part<UnityEngine.UI.Slider>(audio, "environmentSoundVolumeSlider").value = 20f;
            // The value is set and then the pointer-up is raised, as the let-go of a drag.
            AppSession.Part<UnityEngine.EventSystems.EventTrigger>(audio, "environmentSoundVolumeSlider").OnPointerUp(new UnityEngine.EventSystems.PointerEventData(null));
            EngineHost.RunFrames(2);

            float db = EnvironmentSoundVolumeDb();
            // 20 on the slider is a linear 0.2 on the mixer: 20 × log10(0.2) ≈ −13.979 dB,
            // compared to 3 decimal places.
            Assert.Equal(20 * Mathf.Log10(0.2f), db, 3);
            Assert.False(session.LogLines(logged).Any(l => l.StartsWith("Exception")), session.Trace());
            session.RunUntil(() => (backend.GetPersonalData("mia-id") ?? "").Contains("\"environmentSoundVolume\":20"), "the volume was not saved to the server");

            // A restart without a room; the mixer must get the saved volume again.
            Boot();
            Assert.Equal(db, EnvironmentSoundVolumeDb(), 3);
        }

        // The settings menu's privacy page turns do-not-disturb on and usage tracking off (the account agreed to it
        // before): the one is saved with the account's data, the other on the admin console, and a restart has them so.
        [Fact]
        public void RoomSettingsPrivacyPageSavesDoNotDisturbAndUsageTrackingAndARestartKeepsThem()
        {
            Boot();
            IntoRoom();
            int logged = session.LogLines().Count;
            var privacy = OpenRoomSettingsPage<VRMeeting.NewLobby.SettingsMenu.Privacy.PDSPrivacySettingsMenuController>("privacySettingsButton");
            // Usage tracking starts on, which this button shows.
            Assert.True(AppSession.Part<GameObject>(privacy, "applicationUsageTrackingButtonPressed").activeSelf);

            foreach (string button in new[] { "doNotDisturbButton", "applicationUsageTrackingButtonPressed" })
                AppSession.Part<VRMeeting.Menu.InteractionMenu.InteractButton>(privacy, button).OnPressDown(Hand.RIGHT, new InputInfo());
            EngineHost.RunFrames(2);

            Assert.True(AppSession.Part<GameObject>(privacy, "doNotDisturbButtonPressed").activeSelf);
            Assert.False(AppSession.Part<GameObject>(privacy, "applicationUsageTrackingButtonPressed").activeSelf);
            Assert.False(session.LogLines(logged).Any(l => l.StartsWith("Exception")), session.Trace());
            // Usage tracking is kept in the account's data collection on the backend, where 0 is
            // off; do-not-disturb is kept in the personal data.
            session.RunUntil(() => (backend.GetPersonalData("mia-id") ?? "").Contains("\"doNotDisturb\":true")
                && backend.GetAccount("mia-id").DataCollect["application_usage_tracking"] == 0, "the privacy settings were not saved");

            Boot();
            Assert.True(PDSSettingsUtils.GetDoNotDisturb());
            Assert.Equal(0, VRMeetingDataManager.instance.UsersData.Me.ApplicationUsageTrackingSetting);
        }

        // An unknown language: picked on the lobby's language page (one the app has no texts for) it is not loaded
        // but saved as picked, and the next start falls back to the device's language, saved on the server.
        [Fact]
        public void AnUnknownLanguagePickedInTheLobbyFallsBackToTheDevicesLanguageOnTheNextStart()
        {
            Boot();
            PressLobbyOption(OptionsMenuButtons.Settings);
            var language = FindObjectOfType<LanguageSelectionStateCanvasController>();

            // Japanese is loaded first, so that the unknown language's not loading shows as
            // Japanese staying loaded.
            AppSession.Part<UnityEngine.UI.Button>(language, "JaJpSelected").onClick.Invoke();
            AppSession.Part<UnityEngine.UI.Button>(language, "SvSeSelected").onClick.Invoke();
            EngineHost.RunFrames(5);

            Assert.Equal("ja-JP", LanguageManager.Instance.LoadedLanguage);
            session.RunUntil(() => (backend.GetPersonalData("mia-id") ?? "").Contains("\"sv-SE\""), "the picked language was not saved");

            // The restart finds the unknown language saved and falls back to the device's
            // language, French, which it then saves.
            Boot(deviceLanguage: SystemLanguage.French);
            Assert.Equal("fr-FR", PDSSettingsUtils.GetLanguage());
            Assert.Equal("fr-FR", LanguageManager.Instance.LoadedLanguage);
            session.RunUntil(() => backend.GetPersonalData("mia-id").Contains("\"fr-FR\""), "the fallback was not saved");
        }

        // In the viewer lobby the selfie opens the options menu, whose button of the option is pressed.
        private void PressLobbyOption(OptionsMenuButtons option)
        {
            AppSession.Part<UnityEngine.UI.Button>(session.Find<ViewerSelfieController>(), "ItemClick").onClick.Invoke();
            AppSession.Part<UnityEngine.UI.Button>(session.Find<LoginOptionsMenuController>(), "ButtonClick" + (int)option).onClick.Invoke();
            EngineHost.RunFrames(5);
        }

        // In the lobby the options menu's "Send log" opens the send-log page; its send button is pressed.
        private SendLogCanvasController SendLogFromTheLobby()
        {
            PressLobbyOption(OptionsMenuButtons.SendLog);
            var sendLog = FindObjectOfType<SendLogCanvasController>();
            Assert.True(sendLog.gameObject.activeInHierarchy, session.Trace());
            AppSession.Part<UnityEngine.UI.Button>(sendLog, "SendLogSendBtnClick").onClick.Invoke();
            return sendLog;
        }

        // The lines of the files in an uploaded zip, opened with the log server's password for the upload's path: the
        // MD5 (base64) of the 2nd, 5th and 8th of the last 8 characters of the path's first part.
        private static IEnumerable<string> ZippedLines(byte[] zip, string destPath)
        {
            // The part is the path up to its first directory separator, and it must be at least 8
            // characters long or Substring throws. For "abcdefghij" the last 8 are "cdefghij", and
            // the 2nd, 5th and 8th characters give "dgj".
            string part = destPath.Split(Path.DirectorySeparatorChar)[0];
            string last8 = part.Substring(part.Length - 8);
            byte[] hash = System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes("" + last8[1] + last8[4] + last8[7]));
            // The password is the base64 of the 16-byte MD5, which is 24 characters.
            using var file = new ICSharpCode.SharpZipLib.Zip.ZipFile(new MemoryStream(zip)) { Password = Convert.ToBase64String(hash) };
            return file.Cast<ICSharpCode.SharpZipLib.Zip.ZipEntry>().SelectMany(entry =>
                new StreamReader(file.GetInputStream(entry)).ReadToEnd().Split('\n')).ToList();
        }

        // The lobby's "Send log" uploads the session's log (the file the app's log configuration names): the log
        // shipper that the server setting names receives it zipped, holding the lines the app logged since its start, and
        // the page shows the upload's ticket.
        [Fact]
        public void LobbySendLogUploadsTheSessionsLogToTheLogShipper()
        {
            Boot();

            var sendLog = SendLogFromTheLobby();
            session.RunUntil(() => AppSession.Part<GameObject>(sendLog, "afterSentRootObj").activeSelf, "the log was not sent");

            // Exactly one upload came from this send.
            var upload = Assert.Single(backend.UploadedLogs);
            Assert.Equal("Viverse", upload.Fields["AppName"]);
            // The RoomId is "Lobby_" followed by the ticket that the page shows.
            Assert.Equal("Lobby_" + AppSession.Part<TMPro.TextMeshProUGUI>(sendLog, "afterSentMsgText").text, upload.Fields["RoomId"]);
            var lines = upload.Files.SelectMany(file => ZippedLines(file.Content, upload.Fields["DestPath"])).ToList();
            Assert.Contains(lines, l => l.EndsWith("Trace [VRMeetingStateManager::OnEnteringState] InitAppState"));
            Assert.Contains(lines, l => l.EndsWith("Trace [VRMeetingStateManager::OnEnteringState] WaitLoginState"));
            Assert.Contains(lines, l => l.Contains("[SendLogCanvasController::OnEnable]"));
            // its done goes back to the settings
            AppSession.Part<UnityEngine.UI.Button>(sendLog, "SendLogDoneButtonClick").onClick.Invoke();
            Assert.False(sendLog.gameObject.activeInHierarchy);
            Assert.True(FindObjectOfType<WaitLoginStateSettingCanvasController>().gameObject.activeInHierarchy);
            // sent again from there, the sending page's cancel pressed at once goes back to the settings
            AppSession.Part<UnityEngine.UI.Button>(FindObjectOfType<WaitLoginStateCanvasController>(), "SendLogUIBtnClick").onClick.Invoke();
            AppSession.Part<UnityEngine.UI.Button>(sendLog, "SendLogSendBtnClick").onClick.Invoke();
            AppSession.Part<UnityEngine.UI.Button>(sendLog, "CancelSendingLogButtonClick").onClick.Invoke();
            Assert.True(FindObjectOfType<WaitLoginStateSettingCanvasController>().gameObject.activeInHierarchy);
        }

        // In the room: the settings' help page's Send log opens the upload-log menu, whose record and stop buttons record
        // a voice log (its cancel drops the first), and whose send button uploads the log with the voice log beside it.
        [Fact]
        public void RoomHelpPageSendLogUploadsTheLog()
        {
            Boot();
            IntoRoom();
            var help = OpenRoomSettingsPage<PDSHelpSettingsMenuController>("helpSettingsButton");
            AppSession.Part<UnityEngine.UI.Button>(help, "SendLogPressed").onClick.Invoke();
            EngineHost.RunFrames(2);
            var menu = FindObjectOfType<UploadLogMenuController>();
            // Records a voice log from start to stop and waits until the menu shows that one was
            // recorded.
            void Record()
            {
                AppSession.Part<UnityEngine.UI.Button>(menu, "StartRecordingButtonClicked").onClick.Invoke();
                Assert.True(AppSession.Part<GameObject>(menu, "duringRecordingRoot").activeSelf);
                EngineHost.RunFrames(30);
                AppSession.Part<UnityEngine.UI.Button>(menu, "StopRecordingButtonClicked").onClick.Invoke();
                session.RunUntil(() => AppSession.Part<GameObject>(menu, "afterRecordingRoot").activeSelf, "no voice log recorded");
            }
            Record();
            AppSession.Part<UnityEngine.UI.Button>(menu, "CancelVoiceLogButtonClicked").onClick.Invoke();
            Assert.True(AppSession.Part<GameObject>(menu, "beforeRecordingRoot").activeSelf);
            Record();
            AppSession.Part<UnityEngine.UI.Button>(menu, "SendButtonClicked").onClick.Invoke();
            // (the last run's log, kept when its app quit, may be uploaded beside it)
            session.RunUntil(() => backend.UploadedLogs.Any(upload => upload.Files.SelectMany(file => ZippedLines(file.Content, upload.Fields["DestPath"]))
                .Any(l => l.Contains("[PDSHelpSettingsMenuController::OnSendLogPressed]"))), "the log was not sent", 20000);
            // The voice log is uploaded as its own file.
            Assert.Contains(backend.UploadedLogs.SelectMany(upload => upload.Files), file => file.FileName.Contains("voice_"));
        }

        // In the room the settings' help page's release notes open in the web view dialog, whose close button closes it.
        [Fact]
        public void HelpPagesReleaseNotesOpenInTheWebViewDialogThatItsCloseButtonCloses()
        {
            Boot();
            IntoRoom();
            MeetingPlatformTests.Click(OpenRoomSettingsPage<PDSHelpSettingsMenuController>("helpSettingsButton"), "ReleaseNotePressed");
            var dialog = FindObjectOfType<VRMeetingWebViewDialogController>();
            Assert.True(dialog.gameObject.activeInHierarchy);
            MeetingPlatformTests.Click(dialog, "CloseBtnClicked");
            Assert.False(dialog.gameObject.activeSelf);
        }

        // The log shipper can't be reached: the send-log page shows the network error.
        [Fact]
        public void LobbySendLogToAnUnreachableShipperShowsTheNetworkError()
        {
            Boot();
            // The backend is gone only after the start, so the start itself went through and only
            // the send fails.
            backend.Dispose();

            var sendLog = SendLogFromTheLobby();
            var error = AppSession.Part<TMPro.TextMeshProUGUI>(sendLog, "errorMsgText");
            session.RunUntil(() => error.enabled, "no error shown");

            Assert.Equal("The log could not be sent because of a network error.", error.text);
        }

        /// <summary>
        /// A shorthand for Unity's FindObjectOfType, which finds only active objects.
        /// </summary>
        private static T FindObjectOfType<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();
    }
}
