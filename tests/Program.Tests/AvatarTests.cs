using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Backend;
using CommonComponent;
using Newtonsoft.Json.Linq;
using UnityEngine;
using VRAvatar;
using VRAvatar.AvatarCreator;
using VRAvatar.MachineLearning;
using VRMeeting;
using VRMeeting.Events.AppEvents;
using VRMeeting.Events.UerLoginEvent;
using VRMeeting.ViverseHome.Events;
using Xunit;

namespace Program.Tests
{
    // Jobs 11 and 13: the account's avatar is listed, generated from its VRM file, saved and set as the one in use;
    // its controller runs the elbow IK each frame from the head and hands.
    public class AvatarTests : IDisposable
    {
        private BackendServer backend;
        private readonly List<string> log = new List<string>();

        private void OnLog(string message, string stack, LogType type)
        {
            lock (log) log.Add(type + ": " + message + (type == LogType.Exception ? "\n" + stack : ""));
        }

        private string Trace()
        {
            string requests = backend == null ? "" : string.Join("\n", backend.Requests.Select(r => r.Method + " " + r.Path));
            lock (log) return requests + "\n" + string.Join("\n", log.Where(l => !l.StartsWith("Log:") && !l.Contains("google") && !l.Contains("getipdata")
                && !l.Contains("LaserPointer") && !l.Contains("websocket")).TakeLast(40));
        }

        public void Dispose()
        {
            Application.logMessageReceivedThreaded -= OnLog;
            backend?.Dispose();
        }

        private static bool Pause()
        {
            Thread.Sleep(2);
            return false;
        }

        // The backend with Alice's account (her consents given before) and her saved VRM avatar, the app booted and
        // signed in, up to the avatar setup.
        private IStateManager BootToAvatarSetup(bool hasAvatar = true)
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
            if (hasAvatar)
            {
                backend.AddAvatar("alice-id", 7, "{\"gender\":1}", (int)AvatarType.Vrm);
                backend.SetAvatarFile(7, "vrm", Start.AvatarResources.HumanoidVrm("Alice"));
            }

            var stateManager = Start.Boot.CreateBootScene(TextWriter.Null);
            Start.Boot.RunUntilWaiting(stateManager, 5000);
            SignIn(stateManager, "alice-id", "alice-token", "Alice");
            Assert.True(EngineHost.RunUntil(() => stateManager.GetCurStateId() == (int)VRMeetingStateEnum.AvatarSetupState || Pause(), 3000), Trace());
            return stateManager;
        }

        // The account sign-in, as the platform completes it (the token in the account handler and the user's profile).
        private static void SignIn(IStateManager stateManager, string accountId, string token, string name)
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
            EventBus.TriggerEvent(new ExternalTellemexLoginUserCallbackEvent());
            EngineHost.RunUntil(() => stateManager.GetCurStateId() == (int)VRMeetingStateEnum.CheckAndWaitTellemexState || Pause(), 8000);
            EngineHost.RunFrames(3);
            EventBus.TriggerEvent(new SigninSuccessEvent());
        }

        // The self avatar's controller, once generated and initialized.
        private VRAvatarController SelfAvatarController()
        {
            MachineLearningRunner runner = null;
            Assert.True(EngineHost.RunUntil(() => (runner = UnityEngine.Object.FindObjectOfType<MachineLearningRunner>()) != null && runner.IsInitialized
                || Pause(), 3000), Trace());
            EngineHost.RunFrames(30);
            return UnityEngine.Object.FindObjectOfType<VRAvatarController>();
        }

        // A wrong token: the avatar list is refused (401) and the creator reports the failure; nothing is generated.
        [Fact]
        public void WrongTokenGetsTheListsError()
        {
            BootToAvatarSetup();
            SelfAvatarController();
            VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken = "wrong-token";
            string error = null;
            VRMeetingAvatarCreatorManager.instance.DownloadAvatarList(() => error = "", e => error = e);
            Assert.True(EngineHost.RunUntil(() => error != null || Pause(), 3000), Trace());
            Assert.StartsWith("DownloadAvatarList failed! status: GeneralError", error);
            Assert.Contains(backend.Requests, r => r.Path.EndsWith("avatars") && r.AuthKey == "wrong-token");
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
            Assert.True(EngineHost.RunUntil(() => saved != null || Pause(), 3000), Trace());
            Assert.True(saved, Trace());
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
            var runner = UnityEngine.Object.FindObjectOfType<MachineLearningRunner>();
            runner.LeftElbow.transform.position = runner.RightElbow.transform.position = new Vector3(9f, 9f, 9f);
            EngineHost.RunFrames(3);

            Vector3 head = controller.FinalHmd.position;
            Vector3 left = runner.LeftElbow.transform.position, right = runner.RightElbow.transform.position;
            Assert.Equal(head, runner.Hmd.transform.position);
            Assert.True(left.x < head.x && right.x > head.x, left + " " + right + " " + head + "\n" + Trace());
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
            Assert.True(export.IsReadyToExport, Trace());

            export.BindAvatar();
            GameObject imported = null;
            Assert.True(EngineHost.RunUntil(() => (imported = UnityEngine.Object.FindObjectsOfType<VRM.VRMMeta>()
                .Select(m => m.gameObject).FirstOrDefault(m => m.transform.position == new Vector3(0.5f, 0f, 0f))) != null || Pause(), 600), Trace());
            Assert.True(export.IsVRMAvatarExist);
            Transform hand = imported.GetComponent<Animator>().GetBoneTransform(HumanBodyBones.LeftHand);
            Assert.Equal("LeftHand", hand.name);
            Assert.True(hand.IsChildOf(imported.transform));

            var import = (VRAvatar.VRMAvatar.TestRuntimeImportVRM)Start.SceneObjects.Create(typeof(VRAvatar.VRMAvatar.TestRuntimeImportVRM));
            string bad = Path.Combine(Application.persistentDataPath, "bad.vrm");
            File.WriteAllText(bad, "not a glb");
            EngineHost.RunFrames(1);
            import.ImportAvatar(bad);
            Assert.True(EngineHost.RunUntil(() => Logged("Import VRM file failed!") || Pause(), 300), Trace());
        }

        // Job 12: from the avatar setup the user recalibrates: with the tracked head at 1.85 m the standing height
        // measured when the user presses the trigger is 1.85 m, then seated at 1.3 m the sitting height is 1.3 m; both
        // are saved to the backend when the state is left.
        [Fact]
        public void StandingHeightFollowsTheHead()
        {
            var stateManager = BootToAvatarSetup();
            SelfAvatarController();
            UnityEngine.Object.FindObjectOfType<VRMeeting.Menu.AvatarSelectionMenuController>().OnRecalibrateButtonClicked();
            VRMeeting.Menu.CalibrationMenuController menu = null;
            Assert.True(EngineHost.RunUntil(() => (menu = UnityEngine.Object.FindObjectOfType<VRMeeting.Menu.CalibrationMenuController>()) != null, 30), Trace());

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
            Assert.NotEqual((int)VRMeetingStateEnum.CalibrationState, stateManager.GetCurStateId());
            Assert.True(EngineHost.RunUntil(() => backend.Requests.Any(r => r.Path.EndsWith("setpersonaldata") && r.Body.Contains("1.85")) || Pause(), 300), Trace());
        }

        private bool Logged(string text)
        {
            lock (log) return log.Any(l => l.Contains(text));
        }

    }
}
