// The start: does what Unity's boot scene does. It creates the boot scene's root objects with their real
// components (the scene singletons that the first states reach, then the app's state manager), points the
// app at the local stand-in of the meeting backend, and runs the frames, printing each state as the app
// enters it, until a state waits for the user.
using System;
using CommonComponent;
using UnityEngine;

namespace Start
{
    internal static class Boot
    {
        // The boot scene's singletons, created in this order before the state manager wakes up.
        private static readonly string[] SceneSingletons =
        {
            "VRMeeting.VRMeetingSceneManager",
            "VRMeeting.VRMeetingScreenFaderManager",
            "VRMeeting.VRMeetingAppLifeCycleManager",
            "VRMeeting.VRMeetingUserLoginManager",
            "CommonComponent.SocialManager",
            "VRMeeting.VRMeetingAvatarManager",
            "VRMeeting.VRMeetingAudioLoader",
            "VRMeeting.VRMeetingAudioMixerManager",
            "VRMeeting.CaptionManager",
            "CommonComponent.LogManager.LogManager",
            "VRMeeting.VRMeetingNetworkCheckingManager",
            "VRMeeting.Dialog.VRMeetingDialogManager",
            "VRMeeting.VRMeetingControllerLaserPointerManager",
            "VRMeeting.VRMeetingControllerHotKeyManager",
            "CommonComponent.NetworkManager",
            "VRMeeting.Multiplayer.VRMeetingMultiplayerManager",
            "VRMeeting.VRMeetingDataManager",
            "VRMeeting.VRMeetingPrefabManager",
        };

        // A state that holds this many frames (10 s of app time) is waiting for the user.
        private const int IdleFrames = 600;

        private static int Main(string[] args)
        {
            int maxFrames = args.Length > 0 ? int.Parse(args[0]) : 36000;
            var app = typeof(IStateManager).Assembly;
            using (var backend = new Backend.BackendServer())
            {
                backend.Start();
                backend.WriteServerConfig(Application.persistentDataPath);

                new GameObject("Manager").tag = "Manager";
                foreach (var name in SceneSingletons)
                {
                    var type = app.GetType(name);
                    if (type == null)
                    {
                        Console.WriteLine("boot scene: " + name + " is not in the build");
                        continue;
                    }
                    new GameObject(type.Name).AddComponent(type);
                }
                var stateEnum = app.GetType("VRMeeting.VRMeetingStateEnum");
                var stateManagerType = app.GetType("VRMeeting.VRMeetingStateManager");
                if (stateManagerType == null)
                {
                    Console.WriteLine("boot scene: VRMeeting.VRMeetingStateManager is not in the build, so the app can't start (README: files left out)");
                    return 1;
                }
                var stateManager = (IStateManager)new GameObject("VRMeetingStateManager").AddComponent(stateManagerType);

                int current = -1, held = 0;
                for (int frame = 0; frame < maxFrames && !EngineHost.HasQuit; frame++)
                {
                    EngineHost.RunFrame();
                    int id = stateManager.GetCurStateId();
                    if (id != current)
                    {
                        current = id;
                        held = 0;
                        Console.WriteLine("state: " + Enum.GetName(stateEnum, id));
                    }
                    else if (++held == IdleFrames)
                    {
                        Console.WriteLine("waiting for the user in " + Enum.GetName(stateEnum, id));
                        return 0;
                    }
                }
                Console.WriteLine("stopped after " + maxFrames + " frames in " + Enum.GetName(stateEnum, current));
                return EngineHost.HasQuit ? 0 : 1;
            }
        }
    }
}
