// The start: does what Unity's boot scene does. It creates the boot scene's root objects with their real
// components (the scene singletons that the first states reach, then the app's state manager), points the
// app at the local stand-in of the meeting backend, and runs the frames, printing each state as the app
// enters it, until a state waits for the user.
using System;
using System.Linq;
using System.Reflection;
using CommonComponent;
using UnityEngine;
using VRAvatar.AvatarData;
using VRAvatar.Networking;
using VRMeeting.Events.AppEvents;

namespace Start
{
    internal static class Boot
    {
        // The boot scene's singletons, created in this order before the state manager wakes up.
        private static readonly Type[] SceneSingletons =
        {
            typeof(VRMeeting.VRMeetingSceneManager),
            typeof(VRMeeting.VRMeetingScreenFaderManager),
            typeof(VRMeeting.VRMeetingAppLifeCycleManager),
            typeof(VRMeeting.VRMeetingUserLoginManager),
            typeof(CommonComponent.SocialManager),
            typeof(VRMeeting.VRMeetingAvatarManager),
            typeof(VRMeeting.VRMeetingAudioLoader),
            typeof(VRMeeting.VRMeetingAudioMixerManager),
            typeof(VRMeeting.CaptionManager),
            typeof(CommonComponent.LogManager.LogManager),
            typeof(VRMeeting.VRMeetingNetworkCheckingManager),
            typeof(VRMeeting.Dialog.VRMeetingDialogManager),
            typeof(VRMeeting.VRMeetingControllerLaserPointerManager),
            typeof(VRMeeting.VRMeetingControllerHotKeyManager),
            typeof(VRMeeting.VRMeetingControllerModelManager),
            typeof(CommonComponent.NetworkManager),
            typeof(VRMeeting.Multiplayer.VRMeetingMultiplayerManager),
            typeof(VRMeeting.VRMeetingDataManager),
            typeof(VRMeeting.VRMeetingPrefabManager),
            typeof(VRMeeting.VRMeetingVersionControlManager),
            typeof(VRMeeting.Altatro.BusinessCommunity.VRMeetingVFBCommunityManager),
            typeof(FriendGraph.FriendGraphManager),
            typeof(VRMeeting.AddressBook.VRMeetingAddressBookDataManager),
            typeof(VRMeeting.VRMeetingLegalInfoManager),
            typeof(VRMeeting.VRMeetingAvatarCreatorManager),
        };

        // A state that holds this many frames (10 s of app time) is waiting for the user.
        internal const int IdleFrames = 600;

        // Arguments: [frames] [--account ID [PUBLIC NAME]] [--headset MODEL] [-NewLobby]: the account that the platform has
        // signed in, the headset that it reports (none: the app runs in viewer mode); the app reads its own arguments
        // (-NewLobby, ExtendArgumentUtils) from the command line.
        private static int Main(string[] args)
        {
            int maxFrames = args.Length > 0 && int.TryParse(args[0], out int frames) ? frames : 36000;
            string[] account = Option(args, "--account");
            using (var backend = new Backend.BackendServer())
            {
                backend.Start();
                backend.WriteServerConfig(Application.persistentDataPath);
                backend.WriteAccountConfig(Application.persistentDataPath);
                if (account.Length > 0)
                {
                    SignInOnPlatform(backend, account[0], account.Length > 1 ? account[1] : account[0]);
                    UsedTheAppBefore(backend, account[0]);
                }
                WearHeadset(Option(args, "--headset").FirstOrDefault());
                var stateManager = CreateBootScene(Console.Out);
                string waiting = RunUntilWaiting(stateManager, maxFrames);
                if (waiting != null)
                {
                    Console.WriteLine("waiting for the user in " + waiting);
                    return 0;
                }
                Console.WriteLine("stopped after " + maxFrames + " frames in " + StateName(stateManager.GetCurStateId()));
                return EngineHost.HasQuit ? 0 : 1;
            }
        }

        // The values given after an option, up to the next option.
        private static string[] Option(string[] args, string name)
        {
            int at = Array.IndexOf(args, name);
            return at < 0 ? new string[0] : args.Skip(at + 1).TakeWhile(arg => !arg.StartsWith("-")).ToArray();
        }

        // The platform reports the headset worn (its model; null: none), whose device the XR layer loads at start.
        internal static void WearHeadset(string model)
        {
            UnityEngine.XR.XRDevice.Connect(model);
        }

        // The host signs the account in on the platform, which issues its access token; the backend knows the account (the
        // one it was given, or a new one) by that token.
        internal static void SignInOnPlatform(Backend.BackendServer backend, string accountId, string publicName)
        {
            Tellemex.User.SignIn(accountId, publicName);
            var account = backend.GetAccount(accountId) ?? backend.AddAccount(accountId, null, publicName);
            account.Token = Tellemex.User.GetAccessToken();
            backend.Community.AddAccount(accountId, account.Token, account.Name);
        }

        // The account has used the app before: it agreed to the legal terms and to usage tracking, and its saved data is on
        // the backend.
        internal static void UsedTheAppBefore(Backend.BackendServer backend, string accountId)
        {
            var account = backend.GetAccount(accountId);
            account.AgreeLegal = true;
            account.DataCollect["application_usage_tracking"] = 1;
            backend.SetPersonalData(accountId, Newtonsoft.Json.JsonConvert.SerializeObject(
                new VRMeeting.SavedData.Data.TotalData { HasLoginedAccount = true, AgreeLegalInformation = true }));
        }

        internal static string StateName(int id)
        {
            return Enum.GetName(typeof(VRMeeting.VRMeetingStateEnum), id);
        }

        // Creates the boot scene's objects and the state manager, which starts the app on the first frame.
        // Each state the app enters is written to the log.
        internal static IStateManager CreateBootScene(System.IO.TextWriter log)
        {
            // The prefabs that the app loads from its Resources folder.
            VRMeeting.PrefabResources.Register();
            // The boot scene's objects live on through every scene the app loads after it.
            var root = new GameObject("Manager");
            root.tag = "Manager";
            UnityEngine.Object.DontDestroyOnLoad(root);
            // The business manager sits under the managers' root, where ManagerComponent finds it, with its session uis' handler.
            SceneObjects.Create(typeof(VRMeeting.VRMeetingViverseForBusinessManager)).transform.SetParent(root.transform, false);
            foreach (var type in SceneSingletons)
            {
                // As when a scene loads, an object wakes up once its serialized fields are set.
                var go = new GameObject(type.Name);
                go.SetActive(false);
                var component = go.AddComponent(type);
                UnityEngine.Object.DontDestroyOnLoad(go);
                if (component is VRMeeting.VRMeetingSceneManager)
                {
                    // In the boot scene the scene manager holds the scene-names asset (here in its plainest form: the
                    // default names) and the scene transition component beside it.
                    var config = ScriptableObject.CreateInstance<VRMeeting.Scenes.VRMeetingSceneConfig>();
                    SetField(component, "pcSceneConfig", config);
                    // The scenes built into the app (the build settings): the rooms of other scene keys come as asset bundles.
                    EngineHost.BuildScenes.Clear();
                    EngineHost.BuildScenes.AddRange(new[] { config.InitSceneName, config.UserLoginSceneName, config.LogoSceneName, config.VfbLobbySceneName, config.RoomSceneName("") });
                    SetField(component, "sceneTransitionManager", go.AddComponent<SceneTransitionManager>());
                }
                if (component is NetworkManager networkManager)
                {
                    // In the boot scene the network manager uses Photon for the internet and holds the Photon
                    // manager's prefab, which it instantiates when it starts.
                    networkManager.solutionForInternet = NetworkSolution.PHOTON;
                    SetField(networkManager, "photonNetworkManagerPrefab", VRMeeting.PrefabTemplates.Get("NetworkManager.photonNetworkManagerPrefab",
                        "Photon.Pun.PhotonView", "CommonComponent.ResendMessageHandler", "CommonComponent.PhotonNetworkManager"));
                }
                if (component is VRMeeting.VRMeetingAudioMixerManager)
                {
                    // The audio mixer manager holds the app's mixer (a group under the master for each group the code
                    // names) and the environment sound's mixer.
                    SetField(component, "AudioMxr", new UnityEngine.Audio.AudioMixer("VRMeetingAudioMixer", typeof(VRMeeting.VRMeetingAudioMixerManager)
                        .GetFields().Where(f => f.IsLiteral && f.Name.EndsWith("GroupName")).Select(f => "Master/" + f.GetValue(null)).ToArray()));
                    SetField(component, "EnvironmentSoundAudioMxr", new UnityEngine.Audio.AudioMixer("EnvironmentSoundAudioMixer", "Master"));
                }
                if (component is CommonComponent.LogManager.LogManager)
                {
                    // The log manager holds the app's log parameter, beside it.
                    SetField(component, "logParameter", go.AddComponent<VRMeeting.LogUpload.VRMeetingLogParameter>());
                }
                if (component is FriendGraph.FriendGraphManager)
                {
                    // The friend graph manager holds its Configs asset (the default host types).
                    SetField(component, "_configs", ScriptableObject.CreateInstance<FriendGraph.Model.Configs>());
                }
                if (component is VRMeeting.VRMeetingLegalInfoManager)
                {
                    // The legal info manager holds the legal dialogue and usage tracking agreement prefabs.
                    SetField(component, "viverseBusinessDialoguePrefab", VRMeeting.PrefabTemplates.Get(
                        "VRMeetingLegalInfoManager.viverseBusinessDialoguePrefab", "VRMeeting.OmniLegalDialogueController"));
                    SetField(component, "viverseBusinessUsageTrackingAgreementPrefab", VRMeeting.PrefabTemplates.Get(
                        "VRMeetingLegalInfoManager.viverseBusinessUsageTrackingAgreementPrefab", "VRMeeting.OmniUsageTrackingController"));
                }
                if (component is VRMeeting.VRMeetingAvatarCreatorManager)
                {
                    // The avatar creator holds its avatar data, service and download components. The service's server
                    // settings give every server option the avatar data address of the app's server setting.
                    var settings = ScriptableObject.CreateInstance<ServerUrlSettingsWithSelection>();
                    SetField(settings, "serverUrlSets", Enum.GetValues(typeof(ServerUrlSettingsWithSelection.ServerOption))
                        .Cast<ServerUrlSettingsWithSelection.ServerOption>()
                        .Select(o => new ServerUrlSettingsWithSelection.ServerUrlSet
                            { option = o, avatarDataApiBase = VRMeeting.WebRequestManager.Instance.AccessAvatarDataUrl })
                        .ToArray());
                    var service = go.AddComponent<ViveServerAvatarService>();
                    service.serverUrlSettings = settings;
                    service.webRequestManager = go.AddComponent<VRAvatar.Networking.WebRequestManager>();
                    SetField(component, "avatarDataManager", go.AddComponent<AvatarDataManager>());
                    SetField(component, "serverAvatarService", service);
                    SetField(component, "downloadService", go.AddComponent<ViveDownloadService>());
                    SetField(component, "avatarCreatorManager", go.AddComponent<VRAvatar.AvatarCreator.AvatarCreatorManager>());
                }
                if (component is VRMeeting.VRMeetingControllerModelManager)
                {
                    // The controller model manager holds a blank controller model for each hand of each render model
                    // type, and the head sets' model offsets (none: the models sit at the controller). A model shows the
                    // drawing pen and eraser (each on its own child) in their modes.
                    var models = ScriptableObject.CreateInstance<VRMeeting.ControllerModelSettings>();
                    var model = VRMeeting.PrefabTemplates.Get("ControllerModel", "VRMeeting.ControllerModel",
                        "drawingPen/Draw3D.Draw3DPenVRMeetingControllerModel", "drawingEraser/Draw3D.Draw3DEraserVRMeetingControllerModel").GetComponent<VRMeeting.ControllerModel>();
                    SetField(model, "modeObjects", new System.Collections.Generic.List<VRMeeting.ControllerModel.ModeObject>
                    {
                        new VRMeeting.ControllerModel.ModeObject { mode = VRMeeting.ControllerModel.Mode.DrawingPen, root = model.transform.Find("drawingPen").gameObject },
                        new VRMeeting.ControllerModel.ModeObject { mode = VRMeeting.ControllerModel.Mode.DrawingEraser, root = model.transform.Find("drawingEraser").gameObject },
                    });
                    foreach (VRControllerRenderModelType renderType in Enum.GetValues(typeof(VRControllerRenderModelType)))
                    {
                        models.controllerModelPrefabs.Add(new VRMeeting.ControllerModelSettings.ControllerModelPrefabs { renderModelType = renderType, leftPrefab = model, rightPrefab = model });
                    }
                    SetField(component, "controllerModelSettings", models);
                    SetField(component, "controllerModelHeadSetSettings", ScriptableObject.CreateInstance<VRMeeting.ControllerModelHeadSetSettings>());
                }
                VRMeeting.PrefabTemplates.FillSerializedReferences(go);
                go.SetActive(true);
            }
            // The resources the code loads by path.
            Resources.Register("VRSystem/BeamOmni3", VRMeeting.PrefabTemplates.Get("VRSystem/BeamOmni3", "CommonComponent.HandTracking.BeamOmni3"));
            // Each later scene's objects are created when the app loads that scene.
            SceneObjects.RegisterResources();
            EngineHost.SceneBuilder = SceneObjects.Build;
            // Every state is written as the app enters it, also one that it leaves within the same frame.
            if (log != System.IO.TextWriter.Null)
            {
                EventBus.StartListeningEvent<GoingToEnterAppStateEvent>(e => log.WriteLine("state: " + StateName(e.stateToEnter)));
            }

            var stateManager = (IStateManager)new GameObject("VRMeetingStateManager").AddComponent<VRMeeting.VRMeetingStateManager>();
            UnityEngine.Object.DontDestroyOnLoad(stateManager.gameObject);
            // The further managers, which find the state manager in the scene as they wake; the first state comes next frame.
            foreach (var type in SceneObjects.BootScene)
            {
                UnityEngine.Object.DontDestroyOnLoad(SceneObjects.Create(type).gameObject);
            }
            return stateManager;
        }

        // Sets a serialized field as the scene holds it (declared on the object's class or a base class).
        private static void SetField(object target, string name, object value)
        {
            var type = target.GetType();
            FieldInfo field;
            while ((field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic)) == null)
            {
                type = type.BaseType;
            }
            field.SetValue(target, value);
        }

        // Runs frames until the app holds one state for IdleFrames frames and returns that state's name;
        // null when maxFrames pass first or the app quits.
        internal static string RunUntilWaiting(IStateManager stateManager, int maxFrames)
        {
            int entered = 0;
            Callback<GoingToEnterAppStateEvent> count = e => entered++;
            EventBus.StartListeningEvent(count);
            try
            {
                int current = -1, held = 0, seen = 0;
                for (int frame = 0; frame < maxFrames && !EngineHost.HasQuit; frame++)
                {
                    EngineHost.RunFrame();
                    int id = stateManager.GetCurStateId();
                    if (id != current || entered != seen)
                    {
                        current = id;
                        seen = entered;
                        held = 0;
                    }
                    else if (++held == IdleFrames)
                    {
                        return StateName(id);
                    }
                }
                return null;
            }
            finally
            {
                EventBus.StopListeningEvent(count);
            }
        }
    }
}
