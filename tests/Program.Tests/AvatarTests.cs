using System;
using System.IO;
using System.Linq;
using Backend;
using CommonComponent;
using UnityEngine;
using VRAvatar;
using VRAvatar.AvatarCreator;
using VRAvatar.MachineLearning;
using VRMeeting;
using Xunit;

namespace Program.Tests
{
    // Jobs 11-14: the app started with the account signed in on the platform; the account's avatar is listed, generated
    // from its VRM file, saved and set as the one in use; the user calibrates; the self avatar's controller runs the elbow
    // IK each frame from the head and hands; the generated avatar is exported to VRM and imported back.
    public class AvatarTests : IDisposable
    {
        private readonly BackendServer backend = new BackendServer();
        private AppSession session;

        public void Dispose()
        {
            session?.Dispose();
        }

        // Alice's saved VRM avatar on the backend, the app started with her account (a returning user) signed in on the
        // platform; it signs in by itself and runs to the avatar setup.
        private void BootToAvatarSetup(bool hasAvatar = true, string headset = null)
        {
            if (hasAvatar)
            {
                backend.AddAccount("alice-id", null, "Alice");
                backend.AddAvatar("alice-id", 7, "{\"gender\":1}", (int)AvatarType.Vrm);
                backend.SetAvatarFile(7, "vrm", VRMeeting.AvatarResources.HumanoidVrm("Alice"));
            }
            session = AppSession.Boot(backend, "alice-id", "Alice", headset: headset);
            session.RunUntil("AvatarSetupState");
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

        // Job 11: the account's VRM avatar is listed and generated in the avatar setup (a humanoid with its bones);
        // saving it updates the backend's record and makes it the avatar in use.
        [Fact]
        public void AccountsVrmAvatarIsGeneratedAndSaved()
        {
            BootToAvatarSetup();
            var avatar = SelfAvatarController().gameObject;

            var animator = avatar.GetComponent<Animator>();
            Assert.Equal("alice-id", VRMeetingDataManager.instance.UsersData.Me.Profile.Id);
            Assert.Equal("7", VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarId);
            Assert.Equal("LeftLowerArm", animator.GetBoneTransform(HumanBodyBones.LeftLowerArm).name);
            Assert.Equal(AvatarType.Vrm, avatar.GetComponent<AvatarBase>().Type);

            bool? saved = null;
            VRMeetingAvatarCreatorManager.instance.UploadCurrentAvatarData(
                data => VRMeetingAvatarCreatorManager.instance.UploadCurrentAvatarAsActivated(() => saved = true, e => saved = false),
                e => saved = false);
            session.RunUntil(() => saved != null, "the avatar was not saved", 6000);
            Assert.True(saved, session.Trace());
            Assert.Contains(backend.Requests, r => r.Method == "PATCH" && r.Path.EndsWith("avatars/7"));
            Assert.Equal(7, backend.GetAccount("alice-id").CurrentAvatarId);
            Assert.Contains("\"dataType\":\"Vrm\"", backend.Requests.Last(r => r.Method == "PATCH").Body);
        }

        // Job 13: the self avatar's controller runs the machine-learning elbow IK each frame: the elbows come from the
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

        // Job 14: in the VRM test scene the export test binds the generated avatar, exports it to a VRM file and
        // imports the file again: the imported model has the avatar's humanoid bones. A file that isn't a VRM gives
        // the importer's error.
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
            string bad = Path.Combine(Application.persistentDataPath, "bad.vrm");
            File.WriteAllText(bad, "not a glb");
            EngineHost.RunFrames(1);
            import.ImportAvatar(bad);
            session.RunUntil(() => session.Logged("Import VRM file failed!"), "no import error", 600);
        }

        // Job 14: the VRM test scene's avatar loader loads avatar 123 from the file the app keeps of it once downloaded (VRM
        // caching on): Alice's avatar 123, updated at time 0, is downloaded and kept, and the loader generates a humanoid of it.
        [Fact]
        public void TestLoaderGeneratesTheAvatarTheAppKept()
        {
            backend.AddAccount("alice-id", null, "Alice");
            backend.AddAvatar("alice-id", 123, "{\"gender\":1}", (int)AvatarType.Vrm).UpdateTime = 0;
            backend.SetAvatarFile(123, "vrm", VRMeeting.AvatarResources.HumanoidVrm("Alice"));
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

        // Job 12: from the avatar setup the user recalibrates: with the tracked head at 1.85 m the standing height
        // measured when the user presses the trigger is 1.85 m, then seated at 1.3 m the sitting height is 1.3 m; both
        // are saved to the backend when the state is left.
        [Fact]
        public void StandingHeightFollowsTheHead()
        {
            BootToAvatarSetup();
            SelfAvatarController();
            UnityEngine.Object.FindObjectOfType<VRMeeting.Menu.AvatarSelectionMenuController>().OnRecalibrateButtonClicked();
            VRMeeting.Menu.CalibrationMenuController menu = null;
            Assert.True(EngineHost.RunUntil(() => (menu = UnityEngine.Object.FindObjectOfType<VRMeeting.Menu.CalibrationMenuController>()) != null, 30), session.Trace());

            VRSystem.instance.HmdManager.CameraHeadObj.transform.localPosition = new Vector3(0f, 1.85f, 0f);
            EngineHost.RunFrames(2);
            menu.OnMeasuringStandingHeightCallback();
            menu.OnStandingPoseConfirmedCallback();
            VRSystem.instance.HmdManager.CameraHeadObj.transform.localPosition = new Vector3(0f, 1.3f, 0f);
            EngineHost.RunFrames(2);
            menu.OnMeasuringSittingHeightCallback();
            menu.OnSittingPoseConfirmedCallback();
            EngineHost.RunFrames(2);

            var personal = VRMeetingDataManager.instance.PersonalSavedData.CurrentData.personalData;
            Assert.Equal(1.85f, personal.standingHeight, 3);
            Assert.Equal(1.3f, personal.sittingHeight, 3);
            Assert.NotEqual((int)VRMeetingStateEnum.CalibrationState, session.StateManager.GetCurStateId());
            session.RunUntil(() => backend.Requests.Any(r => r.Path.EndsWith("setpersonaldata") && r.Body.Contains("1.85")), "the heights were not saved", 600);
        }

        // Job 11: on a headset, after recalibrating, the user goes through the head, outfit and colour menus and confirms the
        // avatar in the confirmation menu (its mirror and name card shown); each menu is closed as its state is left and
        // the app moves on to the lobby.
        [Fact]
        public void HeadOutfitAndColourMenusLeadToTheAvatarConfirmation()
        {
            BootToAvatarSetup(headset: "Valve Index");
            SelfAvatarController();
            UnityEngine.Object.FindObjectOfType<VRMeeting.Menu.AvatarSelectionMenuController>().OnRecalibrateButtonClicked();
            VRMeeting.Menu.CalibrationMenuController calibration = null;
            session.RunUntil(() => (calibration = UnityEngine.Object.FindObjectOfType<VRMeeting.Menu.CalibrationMenuController>()) != null, "no calibration menu");
            calibration.OnMeasuringStandingHeightCallback();
            calibration.OnStandingPoseConfirmedCallback();
            calibration.OnSittingPoseConfirmedCallback?.Invoke();

            var head = Menu<VRMeeting.Menu.AvatarHeadSelectionMenuController>("AvatarHeadSelectionState");
            head.OnConfirmButtonClicked();
            var outfit = Menu<VRMeeting.Menu.AvatarOutfitSelectionMenuController>("AvatarOutfitSelectionState");
            outfit.OnConfirmButtonClicked();
            var colour = Menu<VRMeeting.Menu.AvatarColorSelectionMenuController>("AvatarColorSelectionState");
            colour.OnConfirmButtonClicked();

            VRMeeting.Menu.AvatarConfirmController confirm = null;
            session.RunUntil(() => (confirm = UnityEngine.Object.FindObjectOfType<VRMeeting.Menu.AvatarConfirmController>()) != null, "no avatar confirmation menu");
            EngineHost.RunFrames(40);
            confirm.OnContinueClicked();
            session.RunUntil("WaitLoginState");
            Assert.Null(UnityEngine.Object.FindObjectOfType<VRMeeting.Menu.AvatarColorSelectionMenuController>());
            Assert.False(session.Logged("Exception: "), session.Trace());
        }

        private T Menu<T>(string state) where T : UnityEngine.Object
        {
            T menu = null;
            session.RunUntil(state);
            session.RunUntil(() => (menu = UnityEngine.Object.FindObjectOfType<T>()) != null, "no menu in " + state);
            EngineHost.RunFrames(2);
            return menu;
        }
    }
}
