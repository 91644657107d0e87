using System;
using System.IO;
using System.Linq;
using Backend;
using CommonComponent;
using UnityEngine;
using UnityEngine.UI;
using VRAvatar;
using VRAvatar.AvatarCreator;
using VRAvatar.AvatarData;
using VRAvatar.MachineLearning;
using VRMeeting;
using VRMeeting.Menu;
using Xunit;

namespace Program.Tests
{
    // The app started with the account signed in on the platform; the account's avatar is listed and generated
    // from its VRM file; the user picks, customises or enters the code of an avatar and confirms it, which saves it as the
    // account's avatar in use; the user calibrates; the self avatar follows the tracked head and hands; the generated avatar
    // is exported to VRM and imported back.
    public class AvatarTests : IDisposable
    {
        private readonly BackendServer backend = new BackendServer();
        private AppSession session, previous;

        public void Dispose()
        {
            previous?.Dispose();
            session?.Dispose();
        }

        // Alice's saved VRM avatar 7 (a man in a blazer with a tie, of the first colour) on the backend, the app started with
        // her account (a returning user) signed in on the platform, with this headset (null: none); it signs in by itself and
        // runs to the avatar setup.
        private void BootToAvatarSetup(string headset = null, bool hasAvatar = true)
        {
            // a fresh start has the controllers' input on (viewer mode turns it off for the whole app)
            IInputManager.DisableInput(false);
            if (hasAvatar)
            {
                backend.AddAccount("alice-id", null, "Alice");
                backend.AddAvatar("alice-id", 7, "{\"gender\":1,\"upperBodyStyle\":\"upperbody_male_id_2\",\"lowerBodyStyle\":\"lowerbody_male_id_0\"}", (int)AvatarType.Vrm);
                backend.SetAvatarFile(7, "vrm", AvatarResources.HumanoidVrm("Alice"));
            }
            session = AppSession.Boot(backend, "alice-id", "Alice", headset: headset);
            session.RunUntil("AvatarSetupState");
        }

        // Once the avatar in use is saved, the app started again with the same account and backend (with the account's data as
        // the app left it), run to the avatar setup: the avatar record its self avatar is built from.
        private VRAvatarData SavedAndBuiltAgain(string headset = null)
        {
            session.RunUntil(() => backend.Requests.Any(r => r.Method == "PUT" && r.Path.EndsWith("avatars/active/7")), "the avatar was not saved");
            previous = session;
            session = AppSession.Boot(backend, "alice-id", "Alice", agreed: false, headset: headset);
            session.RunUntil("AvatarSetupState");
            SelfAvatarController();
            return VRMeetingAvatarManager.instance.SelfAvatar.NewGenAvatarData;
        }

        // The self avatar's controller, once generated and initialized (its elbow IK's runner ready).
        private VRAvatarController SelfAvatarController()
        {
            MachineLearningRunner runner = null;
            session.RunUntil(() => VRMeetingAvatarManager.instance.SelfAvatar?.avatarController != null
                && (runner = UnityEngine.Object.FindObjectOfType<MachineLearningRunner>()) != null && runner.IsInitialized, "the self avatar was not generated");
            EngineHost.RunFrames(30);
            return VRMeetingAvatarManager.instance.SelfAvatar.avatarController;
        }

        // The menu the app opens in the state, once it shows.
        private T Menu<T>(string state) where T : Component
        {
            T menu = null;
            session.RunUntil(state);
            session.RunUntil(() => (menu = UnityEngine.Object.FindObjectOfType<T>()) != null, "no menu in " + state);
            EngineHost.RunFrames(2);
            return menu;
        }

        // The user presses the menu's button ("list/item": an item's button in its list).
        private static void Press(Component menu, string button)
        {
            string[] path = button.Split('/');
            Transform part = AppSession.Part<Transform>(menu, path[0]);
            (path.Length > 1 ? part.Find(path[1]) : part).GetComponent<Button>().onClick.Invoke();
        }

        // The items whose buttons under the holder (named with their index) show their selected marks.
        private static int[] Marked(Transform holder, string button, int count) =>
            Enumerable.Range(0, count).Where(i => holder.Find(button + i)?.Find("Selected")?.gameObject.activeSelf == true).ToArray();

        // The user looks at the calibration menu's target at this head height and pulls the right trigger.
        private void MeasureHeight(CalibrationMenuController menu, float headHeight)
        {
            Transform head = VRSystem.instance.HmdManager.CameraHeadObj.transform;
            head.localPosition = new Vector3(0f, headHeight, 0f);
            head.LookAt(AppSession.Part<Transform>(menu, "lookAtTarget"));
            EngineHost.RunFrames(2);
            VRSystem.instance.RightControllerManager.SetButtonPressed(ButtonId.TRIGGER, true);
            EngineHost.RunFrames(2);
            VRSystem.instance.RightControllerManager.SetButtonPressed(ButtonId.TRIGGER, false);
            EngineHost.RunFrames(150);
        }

        // From the avatar setup on a headset: the user recalibrates, standing then sitting, and gets the head menu.
        private AvatarHeadSelectionMenuController RecalibrateToTheHeadMenu()
        {
            SelfAvatarController();
            Press(Menu<AvatarSelectionMenuController>("AvatarSetupState"), "RecalibrateButton");
            var calibration = Menu<CalibrationMenuController>("CalibrationState");
            MeasureHeight(calibration, 1.8f);
            MeasureHeight(calibration, 1.3f);
            return Menu<AvatarHeadSelectionMenuController>("AvatarHeadSelectionState");
        }

        // A wrong token: the account signs in again on another device as the app starts, so the backend refuses the
        // app's token; the app's avatar list is refused (401) and the creator reports the failure.
        [Fact]
        public void WrongTokenGetsTheListsError()
        {
            backend.AddAccount("alice-id", null, "Alice");
            session = AppSession.Boot(backend, "alice-id", "Alice");
            string token = Tellemex.User.GetAccessToken();
            backend.SignInElsewhere("alice-id", "other-device-token");
            session.RunUntil(() => session.Logged("OnDownloadAvatarProfileFailed] Error: DownloadAvatarList failed! status: GeneralError"), "no avatar list error", 3000);
            Assert.Contains(backend.Requests, r => r.Path.EndsWith("avatars") && r.AuthKey == token);
        }

        // A new user without a saved avatar gets the app's default avatar (the VRM that ships with the app).
        [Fact]
        public void NewUserGetsTheDefaultAvatar()
        {
            BootToAvatarSetup(hasAvatar: false);
            var avatar = SelfAvatarController().gameObject;
            Assert.Equal(AvatarType.Vrm, avatar.GetComponent<AvatarBase>().Type);
            Assert.NotNull(avatar.GetComponent<Animator>().GetBoneTransform(HumanBodyBones.Head));
        }

        // An account whose avatar file is a plain glTF model (no VRM in it) gets the app's default avatar.
        [Fact]
        public void AvatarFileThatIsNoVrmGivesTheDefaultAvatar()
        {
            var glb = new UniGLTF.ExportingGltfData(Newtonsoft.Json.Linq.JObject.Parse("{\"asset\":{\"version\":\"2.0\"}}")).ToGlbBytes();
            backend.AddAccount("alice-id", null, "Alice");
            backend.AddAvatar("alice-id", 9, "{\"gender\":1}", (int)AvatarType.Vrm);
            backend.SetAvatarFile(9, "vrm", glb);
            BootToAvatarSetup(hasAvatar: false);
            var avatar = SelfAvatarController().gameObject;
            Assert.NotNull(avatar.GetComponent<Animator>().GetBoneTransform(HumanBodyBones.Head));
        }

        // The account's VRM avatar is listed and generated in the avatar setup (a humanoid with its bones); the menu's
        // palette shows its colours (and no other swatch); a colour picked in the palette is applied to it and to another avatar picked after it, and the user's confirming saves it on the backend (its
        // record updated, then set as the avatar in use): the next start builds it with that colour, its choice shows it
        // (marked in the palette, worn by the self avatar), and a plain confirm there keeps it in the saved record.
        [Fact]
        public void AccountsAvatarIsGeneratedColouredAndSavedOnConfirm()
        {
            BootToAvatarSetup();
            var controller = SelfAvatarController();
            var animator = controller.GetComponent<Animator>();
            Assert.Equal("7", VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarId);
            Assert.Equal("LeftLowerArm", animator.GetBoneTransform(HumanBodyBones.LeftLowerArm).name);
            Assert.Equal(AvatarType.Vrm, controller.GetComponent<AvatarBase>().Type);

            var menu = Menu<AvatarSelectionMenuController>("AvatarSetupState");
            var swatches = menu.GetComponentsInChildren<Image>();
            Assert.Equal(new AvatarSelectionMenuModel().AvatarClothColors.Select(ColorUtility.ToHtmlStringRGB), swatches.Select(image => ColorUtility.ToHtmlStringRGB(image.color)));
            AppSession.Part<Transform>(menu, "colorPaletteRoot").GetChild(5).GetComponent<Button>().onClick.Invoke();
            Assert.Equal(new AvatarSelectionMenuModel().AvatarClothColors[5], controller.ClothColor);
            Press(menu, "AvatarSelected5");
            Assert.Equal(new AvatarSelectionMenuModel().AvatarClothColors[5], SelfAvatarController().ClothColor);

            Press(menu, "ConfirmButton");
            var built = SavedAndBuiltAgain();
            string chosen = ColorUtility.ToHtmlStringRGB(new AvatarSelectionMenuModel().AvatarClothColors[5]);
            Assert.Equal((7L, AvatarType.Vrm), (built.Id, built.DataType));
            Assert.Equal(chosen, built.ModelData.CustomizationData.upperBodyColor);
            var again = Menu<AvatarSelectionMenuController>("AvatarSetupState");
            var marked = AppSession.Part<Transform>(again, "colorPaletteRoot").Cast<Transform>().Single(button => button.Find("Selected").gameObject.activeSelf);
            Assert.Equal(chosen, ColorUtility.ToHtmlStringRGB(new AvatarSelectionMenuModel().AvatarClothColors[marked.GetSiblingIndex()]));
            Assert.Equal(chosen, ColorUtility.ToHtmlStringRGB(VRMeetingAvatarManager.instance.SelfAvatar.avatarController.ClothColor));

            int saves = backend.Requests.Count(r => r.Method == "PUT" && r.Path.EndsWith("avatars/active/7"));
            Press(again, "ConfirmButton");
            session.RunUntil(() => backend.Requests.Count(r => r.Method == "PUT" && r.Path.EndsWith("avatars/active/7")) > saves, "the avatar was not saved again");
            var saved = backend.GetAccount("alice-id").Avatars.Single(a => a.Id == 7);
            Assert.Equal(chosen, (string)Newtonsoft.Json.Linq.JObject.Parse(saved.Data)["upperBodyColor"]);
        }

        // The avatar the user picks in the avatar setup becomes the self avatar (generated anew for it), and the
        // confirm saves the pick with the account's avatar in use: the next start builds that avatar with the picked index.
        [Fact]
        public void PickedAvatarIsSavedAndTheNextStartBuildsIt()
        {
            BootToAvatarSetup();
            var first = SelfAvatarController();
            var menu = Menu<AvatarSelectionMenuController>("AvatarSetupState");

            Press(menu, "AvatarSelected5");

            session.RunUntil(() => VRMeetingAvatarManager.instance.SelfAvatar?.avatarController is VRAvatarController c && c != first, "the picked avatar was not generated");
            Press(menu, "ConfirmButton");
            session.RunUntil("WaitLoginState");
            var built = SavedAndBuiltAgain();
            Assert.Equal((7L, 5), (built.Id, built.ModelData.AvatarIndex));
            Assert.Equal(5, VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarIndex);
        }

        // Customising on a headset: after recalibrating, the user picks a head, a blazer without a tie (among the male
        // outfits, the female ones hidden), each marked alone in its menu, its third
        // colour, a shirt colour and a thinner body, and confirms the avatar; the choices are applied and saved with the avatar,
        // which is the account's avatar in use, and the app moves on to the lobby; the next start builds it so.
        [Fact]
        public void HeadOutfitAndColourChoicesAreSavedWithTheAvatar()
        {
            BootToAvatarSetup("Valve Index");
            var head = RecalibrateToTheHeadMenu();
            Press(head, "AvatarHeadButton4");
            Assert.Equal(new[] { 4 }, Marked(head.transform, "AvatarHeadButton", 8));
            SelfAvatarController();
            Press(head, "ConfirmButton");

            var outfit = Menu<AvatarOutfitSelectionMenuController>("AvatarOutfitSelectionState");
            Press(outfit, "maleOptionsRoot/OutfitTypeSelected" + (int)AvatarOutfitSelectionMenuController.SelectableOutfitType.BlazerWithoutTie);
            Assert.Equal(new[] { (int)AvatarOutfitSelectionMenuController.SelectableOutfitType.BlazerWithoutTie }, Marked(AppSession.Part<Transform>(outfit, "maleOptionsRoot"), "OutfitTypeSelected", 4));
            Assert.False(AppSession.Part<GameObject>(outfit, "femaleOptionsRoot").activeSelf);
            Press(outfit, "ConfirmButton");

            var colour = Menu<AvatarColorSelectionMenuController>("AvatarColorSelectionState");
            Press(colour, colour.CurrentOutfitType + "/Color2");
            Press(colour, "shirtColorItems/Color4");
            AppSession.Part<Slider>(colour, "ThinFatSlider").value = 0.25f;
            Assert.Equal(new AvatarSelectionMenuModel().AvatarClothColors[4], VRMeetingAvatarManager.instance.SelfAvatar.avatarController.ClothColor);
            Press(colour, "ConfirmButton");

            var confirm = Menu<AvatarConfirmController>("AvatarConfirmState");
            EngineHost.RunFrames(40);
            AppSession.Part<Button>(confirm, "continueButton").onClick.Invoke();
            session.RunUntil("WaitLoginState");
            string exceptions = string.Join("\n", session.LogLines().Where(line => line.Contains("Exception: ")));
            Assert.True(exceptions.Length == 0, exceptions);

            var built = SavedAndBuiltAgain("Valve Index");
            var data = built.ModelData.CustomizationData;
            Assert.Equal((7L, 4), (built.Id, built.ModelData.AvatarIndex));
            Assert.Equal(("upperbody_male_id_5", "lowerbody_male_id_2"), (data.upperBodyStyle, data.lowerBodyStyle));
            Assert.Equal(("1F2A44", 0.25f), (data.upperBodyColor, data.bodyTypeFatRate));
        }

        // The colour menu shows the colours of the avatar's outfit type, and its item the outfit in that colour; a shirt
        // pattern replaces the shirt's colour and a shirt colour the pattern; the outfit menu keeps the outfit's colour when
        // the user changes the outfit's type.
        [Fact]
        public void OutfitKeepsItsColourAndShirtColourAndPatternReplaceEachOther()
        {
            BootToAvatarSetup("Valve Index");
            Press(RecalibrateToTheHeadMenu(), "ColorSelectionButton");
            var colour = Menu<AvatarColorSelectionMenuController>("AvatarColorSelectionState");
            var avatarInfo = VRMeetingDataManager.instance.UsersData.Me.AvatarInfo;
            Assert.Equal(AvatarColorSelectionMenuController.OutfitType.MaleBlazerWithTie, colour.CurrentOutfitType);
            Press(colour, colour.CurrentOutfitType + "/Color1");
            Assert.Equal(("upperbody_male_id_4", "lowerbody_male_id_1"), (avatarInfo.CurrentUsedAvatarData.upperBodyStyle, avatarInfo.CurrentUsedAvatarData.lowerBodyStyle));
            Press(colour, "shirtPatternItems/Pattern2");
            Assert.Equal("upperbody_pattern_id_2", avatarInfo.CurrentUsedAvatarData.upperBodyPatternStyle);
            Press(colour, "shirtColorItems/Color0");
            Assert.Equal(("2B2B2B", ""), (avatarInfo.CurrentUsedAvatarData.upperBodyColor, avatarInfo.CurrentUsedAvatarData.upperBodyPatternStyle));

            Press(colour, "OutfitSelectionButton");
            Press(Menu<AvatarOutfitSelectionMenuController>("AvatarOutfitSelectionState"),
                "OutfitTypeSelected" + (int)AvatarOutfitSelectionMenuController.SelectableOutfitType.BlazerWithoutTie);
            Assert.Equal(("upperbody_male_id_3", "lowerbody_male_id_1"), (avatarInfo.CurrentUsedAvatarData.upperBodyStyle, avatarInfo.CurrentUsedAvatarData.lowerBodyStyle));
        }

        // Avatar code: from the head menu the user goes to the avatar app's code, makes avatar 8 in the app, types
        // the code the app gives for it on the VR keyboard that the menu opens (closed on its close key and opened again from the
        // code field, which gives it the digits typed before) and confirms; the code is registered on the
        // backend, avatar 8 becomes the account's avatar in use and the self avatar in the lobby.
        [Fact]
        public void TypedAvatarCodeMakesItsAvatarTheSelfAvatar()
        {
            BootToAvatarSetup("Valve Index");
            Press(RecalibrateToTheHeadMenu(), "UseAppButton");
            backend.AddAvatar("alice-id", 8, "{\"gender\":0}", (int)AvatarType.Vrm, current: false);
            backend.SetAvatarFile(8, "vrm", AvatarResources.HumanoidVrm("Alice from the app"));
            backend.AddAvatarCode("482913", 8);

            var code = Menu<WaitForEnterAvatarCodeMenuController>("WaitForEnterAvatarCodeState");
            // no cancel button in the plain start; the keyboard's close key closes the keyboard, the code field pressed gets it back
            Assert.False(AppSession.Part<Button>(code, "cancelButton").gameObject.activeInHierarchy);
            var keyboard = session.Find<MultiLanguageKeyboardBaseController>();
            var confirm = AppSession.Part<Button>(code, "confirmButton");
            AppSession.TypeOnKeys(keyboard, "48");
            RoomContentTests.Press(code.GetComponentInChildren<KeyboardControlBtnController>(), "closeBtn");
            Assert.False(keyboard.gameObject.activeInHierarchy);
            Press(code, "CodeInputClick");
            Assert.True(keyboard.gameObject.activeInHierarchy);
            // the keyboard shows the digits the field holds; erased on its back key, a confirm sends nothing
            Assert.Equal("48", keyboard.GetCurrentText());
            AppSession.TypeOnKeys(keyboard, "\b\b");
            confirm.onClick.Invoke();
            EngineHost.RunFrames(30);
            Assert.DoesNotContain(backend.Requests, r => r.Path.EndsWith("registeravatarkeyjson"));
            AppSession.TypeOnKeys(keyboard, "482913");
            confirm.onClick.Invoke();

            session.RunUntil("WaitLoginState");
            Assert.Equal(8, backend.GetAccount("alice-id").CurrentAvatarId);
            session.RunUntil(() => VRMeetingAvatarManager.instance.SelfAvatar?.avatarController != null, "no self avatar in the lobby");
            Assert.Equal(8, VRMeetingAvatarManager.instance.SelfAvatar.NewGenAvatarData.Id);
            Assert.Equal(0, VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.CustomizedAvatarData.gender);
        }

        // An empty code sends nothing; a code the avatar app never gave is refused and its error shows in the menu, which
        // stays; skipping to the preset avatars takes the first preset avatar into the lobby.
        [Fact]
        public void WrongAvatarCodeShowsTheErrorAndSkippingTakesThePresetAvatar()
        {
            BootToAvatarSetup("Valve Index");
            Press(RecalibrateToTheHeadMenu(), "UseAppButton");
            var code = Menu<WaitForEnterAvatarCodeMenuController>("WaitForEnterAvatarCodeState");
            var confirm = AppSession.Part<Button>(code, "confirmButton");
            confirm.onClick.Invoke();
            EngineHost.RunFrames(30);
            Assert.DoesNotContain(backend.Requests, r => r.Path.EndsWith("registeravatarkeyjson"));

            AppSession.Part<InputField>(code, "codeInputField").text = "000000";
            confirm.onClick.Invoke();
            var error = AppSession.Part<Text>(code, "errorMessageText");
            session.RunUntil(() => error.gameObject.activeSelf, "no error shown");
            Assert.Contains("Invalid avatar code", error.text);
            Assert.Equal(7, backend.GetAccount("alice-id").CurrentAvatarId);

            AppSession.Part<Button>(code, "skipButton").onClick.Invoke();
            session.RunUntil("WaitLoginState");
            Assert.Equal(0, VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarIndex);
            Assert.Equal(0, VRMeetingAvatarCreatorManager.instance.CurrentAvatarData.ModelData.AvatarIndex);
        }

        // The self avatar's controller runs the machine-learning elbow IK each frame: the elbows come from the
        // tracked head and hands through the pose normalizer and the model, left of the head on the left and right on
        // the right, below the head.
        [Fact]
        public void SelfAvatarsElbowIkRunsEachFrame()
        {
            BootToAvatarSetup();
            var controller = SelfAvatarController();
            var runner = UnityEngine.Object.FindObjectsOfType<MachineLearningRunner>().Single(r => r.LeftElbow.transform == controller.LeftElbow);
            runner.LeftElbow.transform.position = runner.RightElbow.transform.position = new Vector3(9f, 9f, 9f);
            EngineHost.RunFrames(3);

            Vector3 head = controller.FinalHmd.position;
            Vector3 left = runner.LeftElbow.transform.position, right = runner.RightElbow.transform.position;
            Assert.Equal(head, runner.Hmd.transform.position);
            Assert.True(left.x < head.x && right.x > head.x, left + " " + right + " " + head + "\n" + session.Trace());
            Assert.True(left.y < head.y && right.y < head.y, left + " " + right + " " + head);
        }

        // Tracked hands: on a VIVE Focus 3 (6DoF controllers) the avatar's left hand follows the left controller
        // as it moves up and across.
        [Fact]
        public void LeftHandFollowsTheLeftControllerOnAFocus3()
        {
            BootToAvatarSetup("VIVE Focus 3");
            var controller = SelfAvatarController();
            VRSystem.instance.HmdManager.CameraHeadObj.transform.localPosition = new Vector3(0f, 1.7f, 0f);
            Transform leftController = VRSystem.instance.LeftControllerManager.ControllerObj.transform;
            leftController.localPosition = new Vector3(-0.3f, 1.1f, 0.3f);
            EngineHost.RunFrames(30);
            Vector3 before = controller.LeftHand.position;

            leftController.localPosition = new Vector3(-0.1f, 1.4f, 0.3f);
            EngineHost.RunFrames(30);

            Vector3 moved = controller.LeftHand.position - before;
            Assert.True(moved.x > 0.1f && moved.y > 0.2f, "the left hand moved " + moved + " in " + controller.AvatarPoseState);
        }

        // In the VRM test scene the export test binds the generated avatar, exports it to a VRM file and
        // imports the file again: the imported model has the avatar's humanoid bones. A VRM file that can't be read
        // gives the importer's error.
        [Fact]
        public void GeneratedAvatarIsExportedToVrmAndImportedBack()
        {
            BootToAvatarSetup();
            SelfAvatarController();
            var export = (VRAvatar.VRMAvatar.TestRuntimeExportVRM)Start.SceneObjects.Create(typeof(VRAvatar.VRMAvatar.TestRuntimeExportVRM));
            EngineHost.RunFrames(2);
            Assert.True(export.IsReadyToExport, session.Trace());

            export.BindAvatar();
            GameObject imported = null;
            session.RunUntil(() => (imported = UnityEngine.Object.FindObjectsOfType<VRM.VRMMeta>()
                .Select(m => m.gameObject).FirstOrDefault(m => m.transform.position == new Vector3(0.5f, 0f, 0f))) != null, "no imported avatar", 1200);
            Assert.True(export.IsVRMAvatarExist);
            Transform hand = imported.GetComponent<Animator>().GetBoneTransform(HumanBodyBones.LeftHand);
            Assert.Equal("LeftHand", hand.name);
            Assert.True(hand.IsChildOf(imported.transform));

            var import = (VRAvatar.VRMAvatar.TestRuntimeImportVRM)Start.SceneObjects.Create(typeof(VRAvatar.VRMAvatar.TestRuntimeImportVRM));
            EngineHost.RunFrames(1);
            import.ImportAvatar(Path.Combine(Application.persistentDataPath, "no-such-avatar.vrm"));
            session.RunUntil(() => session.Logged("Import VRM file failed!"), "no import error", 600);
        }

        // The VRM test scene's avatar loader loads avatar 123 from the file the app keeps of it once downloaded (VRM
        // caching on): Alice's avatar 123, updated at time 0, is downloaded and kept, and the loader generates a humanoid of it.
        [Fact]
        public void TestLoaderGeneratesTheAvatarTheAppKept()
        {
            backend.AddAccount("alice-id", null, "Alice");
            backend.AddAvatar("alice-id", 123, "{\"gender\":1}", (int)AvatarType.Vrm).UpdateTime = 0;
            backend.SetAvatarFile(123, "vrm", AvatarResources.HumanoidVrm("Alice"));
            AvatarCreatorManager.VrmCachingEnabled = true;
            try
            {
                session = AppSession.Boot(backend, "alice-id", "Alice");
                SelfAvatarController();
                Start.SceneObjects.Create(typeof(AvatarTestLoader));
                session.RunUntil(() => session.Logged("[AvatarTestLoader] Avatar generate success!"), "the loader generated no avatar", 600);
            }
            finally
            {
                AvatarCreatorManager.VrmCachingEnabled = false;
            }
        }

        // From my profile in my office on a headset: the dashboard's avatar icon opens the profile panel, whose calibrate
        // button starts a calibration; its cancel ends it unsaved; started again and the standing height measured at 1.85 m,
        // the skip of the sitting height ends it, saving the standing height; started again, standing at 1.66 m then sitting at
        // 1.17 m, both heights are saved.
        [Fact]
        public void ProfileCalibrationIsCanceledOrItsSittingHeightSkipped()
        {
            BootToAvatarSetup("Valve Index");
            backend.AddRoom("office-alice", "pw", creator: "alice-id", isPersonalOffice: true).CustomScene = "PersonalOffice";
            session.EnterLobby();
            session.JoinRoom("office-alice", "pw");
            var dashboard = session.Find<VRMeeting.Altatro.Dashboard.AltatroDashboardController>();
            AppSession.Part<Button>(dashboard, "ClickAvatarIcon").onClick.Invoke();
            var profile = session.Find<VRMeeting.UsersProfile.UserProfilePanelController>();
            var calibrate = AppSession.Part<VRMeeting.Menu.InteractionMenu.InteractButton>(profile, "calibrateBtn");

            int saves = backend.Requests.Count(r => r.Path.EndsWith("setpersonaldata"));
            calibrate.pressedEvent.Invoke();
            var menu = session.Find<CalibrationMenuController>();
            var cancel = AppSession.Part<VRMeeting.Menu.InteractionMenu.InteractButton>(menu, "cancelButton");
            Assert.True(cancel.gameObject.activeInHierarchy);
            cancel.pressedEvent.Invoke();
            session.RunUntil(() => menu == null, "the calibration was not canceled");
            EngineHost.RunFrames(60);
            Assert.Equal(saves, backend.Requests.Count(r => r.Path.EndsWith("setpersonaldata")));

            calibrate.pressedEvent.Invoke();
            menu = session.Find<CalibrationMenuController>();
            MeasureHeight(menu, 1.85f);
            var skip = AppSession.Part<VRMeeting.Menu.InteractionMenu.InteractButton>(menu, "skipButton");
            Assert.True(skip.gameObject.activeInHierarchy);
            // while a hand is on the skip button the trigger measures no height
            var hand = skip.GetComponent<HoverInteractable>();
            hand.firstHandHoverEnterEvents.Invoke(Hand.RIGHT, new InputInfo());
            MeasureHeight(menu, 1.17f);
            Assert.True(skip.gameObject.activeInHierarchy);
            hand.lastHandHoverExitEvents.Invoke(Hand.RIGHT, new InputInfo());
            skip.pressedEvent.Invoke();
            session.RunUntil(() => menu == null, "the sitting height was not skipped");
            session.RunUntil(() => backend.Requests.Any(r => r.Path.EndsWith("setpersonaldata") && r.Body.Contains("1.85")), "the standing height was not saved", 600);

            calibrate.pressedEvent.Invoke();
            menu = session.Find<CalibrationMenuController>();
            MeasureHeight(menu, 1.66f);
            MeasureHeight(menu, 1.17f);
            session.RunUntil(() => backend.Requests.Any(r => r.Path.EndsWith("setpersonaldata") && r.Body.Contains("1.66") && r.Body.Contains("1.17")),
                "the heights were not saved", 600);
        }

        // On a VIVE Focus 3, my heights measured in my profile (standing 1.66 m, sitting 1.17 m): the app coming back from
        // the background asks my posture, whose sit button takes my sitting height wherever my head is and closes the menu.
        [Fact]
        public void ResumedOnAFocusTheAppAsksThePostureWhoseSitTakesTheSittingHeight()
        {
            BootToAvatarSetup("VIVE Focus 3");
            backend.AddRoom("office-alice", "pw", creator: "alice-id", isPersonalOffice: true).CustomScene = "PersonalOffice";
            session.EnterLobby();
            session.JoinRoom("office-alice", "pw");
            AppSession.Part<Button>(session.Find<VRMeeting.Altatro.Dashboard.AltatroDashboardController>(), "ClickAvatarIcon").onClick.Invoke();
            AppSession.Part<VRMeeting.Menu.InteractionMenu.InteractButton>(session.Find<VRMeeting.UsersProfile.UserProfilePanelController>(), "calibrateBtn").pressedEvent.Invoke();
            var menu = session.Find<CalibrationMenuController>();
            MeasureHeight(menu, 1.66f);
            MeasureHeight(menu, 1.17f);
            session.RunUntil(() => menu == null, "the calibration did not end");

            EngineHost.Pause(true);
            EngineHost.Pause(false);
            var posture = session.Find<VRMeeting.Menu.PostureMenuController>();
            VRSystem.instance.HmdManager.CameraHeadObj.transform.localPosition = new Vector3(0f, 1.5f, 0f);
            AppSession.Part<Button>(posture, "sitButton").onClick.Invoke();
            Assert.Equal(1.17f, 1.5f + VRSystem.instance.HeightAdjuster.transform.localPosition.y, 2);
            session.RunUntil(() => posture == null, "the posture menu stayed");
        }

        // My profile in my office on a headset: its edit name button opens the name dialog with the VR keyboard, on which
        // my name is changed (after its close key closed it and the button opened it again) and whose saved name becomes my name (the keyboard closing with it), kept on the server and in my org; its zoom out and zoom in buttons move the avatar's camera; its change avatar button opens the avatar creator.
        [Fact]
        public void ProfilePanelEditsTheNameZoomsAndOpensTheAvatarCreator()
        {
            BootToAvatarSetup("Valve Index");
            backend.AddOmcBuilding(new Newtonsoft.Json.Linq.JObject { ["building_id"] = "bldg-1", ["name"] = "Head office" });
            backend.AddOmcMember("alice-id", "org-1", "Acme", "bldg-1");
            backend.AddRoom("office-alice", "pw", creator: "alice-id", isPersonalOffice: true).CustomScene = "PersonalOffice";
            session.EnterLobby();
            session.JoinRoom("office-alice", "pw");
            // the dashboard's refresh finds me a member of my org
            var dashboard = session.Find<VRMeeting.Altatro.Dashboard.AltatroDashboardController>();
            AppSession.Part<Button>(dashboard, "ClickRefresh").onClick.Invoke();
            session.RunUntil(() => VRMeetingDataManager.instance.UsersData.Me.MyVfbUserInfo != null, "no org member");
            AppSession.Part<Button>(dashboard, "ClickAvatarIcon").onClick.Invoke();
            var profile = session.Find<VRMeeting.UsersProfile.UserProfilePanelController>();

            var editName = profile.GetComponentsInChildren<VRMeeting.Menu.InteractionMenu.InteractButton>().First(b => b.name.EndsWith("EditNameBtn"));
            editName.pressedEvent.Invoke();
            var dialog = session.Find<VRMeeting.UsersProfile.EditNameDialogController>();
            Assert.True(AppSession.Part<GameObject>(dialog, "dialogRoot").activeSelf);
            var keyboard = session.Find<MultiLanguageKeyboardBaseController>();
            // the keyboard's close key closes it; the edit name button pressed again gets it back
            RoomContentTests.Press(dialog.GetComponentInChildren<KeyboardControlBtnController>(), "closeBtn");
            Assert.False(keyboard.gameObject.activeInHierarchy);
            editName.pressedEvent.Invoke();
            Assert.True(keyboard.gameObject.activeInHierarchy);
            AppSession.TypeOnKeys(keyboard, "\bia");
            AppSession.Part<Button>(dialog, "saveButton").onClick.Invoke();
            Assert.Equal("Alicia", VRMeetingDataManager.instance.UsersData.Me.Profile.Name);
            Assert.False(keyboard.gameObject.activeInHierarchy);
            // kept in my personal data on the server, and in my org, whose member I am
            session.RunUntil(() => (backend.GetPersonalData("alice-id") ?? "").Contains("\"userName\":\"Alicia\"") && backend.GetAccount("alice-id").Name == "Alicia",
                "the name was not saved");

            var camera = AppSession.Part<Camera>(profile, "avatarCamera");
            AppSession.Part<Button>(profile, "ZoomOutAvatarBtnClick").onClick.Invoke();
            Assert.Equal(1.2f, camera.orthographicSize, 3);
            AppSession.Part<Button>(profile, "ZoomInAvatarBtnClick").onClick.Invoke();
            Assert.Equal(0.72f, camera.orthographicSize, 3);
            AppSession.Part<Button>(profile, "ChangeAvatarBtnClick").onClick.Invoke();
            Assert.NotNull(session.Find<VRMeeting.UsersProfile.AvatarWebPanelController>());
        }

        // From the avatar setup the user recalibrates: looking at the menu's target with the head at 1.85 m, the
        // trigger measures the standing height, then seated at 1.3 m the sitting height; both are saved to the backend.
        [Fact]
        public void StandingHeightFollowsTheHead()
        {
            BootToAvatarSetup("Valve Index");
            SelfAvatarController();
            Press(Menu<AvatarSelectionMenuController>("AvatarSetupState"), "RecalibrateButton");
            var menu = Menu<CalibrationMenuController>("CalibrationState");

            MeasureHeight(menu, 1.85f);
            MeasureHeight(menu, 1.3f);

            var personal = VRMeetingDataManager.instance.PersonalSavedData.CurrentData.personalData;
            Assert.Equal(1.85f, personal.standingHeight, 3);
            Assert.Equal(1.3f, personal.sittingHeight, 3);
            session.RunUntil("AvatarHeadSelectionState");
            session.RunUntil(() => backend.Requests.Any(r => r.Path.EndsWith("setpersonaldata") && r.Body.Contains("1.85")), "the heights were not saved", 600);
        }
    }
}
