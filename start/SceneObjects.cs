// The objects of the app's scenes that the code reaches as scene singletons (X.instance through FindObjectOfType), as
// each scene asset would hold them: the boot scene's are created with it and kept across scene loads; a room scene's
// are created when that scene loads and go with it. Each gets the serialized references its scene would give it, in
// their plainest form (see PrefabTemplates.FillSerializedReferences).
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Start
{
    internal static class SceneObjects
    {
        // The boot scene's managers besides the singletons that the first states reach (Boot.SceneSingletons).
        internal static readonly Type[] BootScene =
        {
            typeof(VRMeeting.VRMeetingControllerHintManager),
            typeof(VRMeeting.HandTracking.VRMeetingHandTrackingManager),
            typeof(VRMeeting.VRMeetingErrorHandlingManager),
            typeof(VRMeeting.BackdropUiManager),
            typeof(VRMeeting.BI.VRMeetingBIManager),
            typeof(VRMeeting.AgoraRtm.SyncRTMManager),
            typeof(VRMeeting.AgoraRtm.SyncRTMUserManager),
            typeof(VRMeeting.VRMeetingVoiceChatManager),
            // the device's audio routing, which the viewer settings' audio page reads
            typeof(CommonComponent.NativeAudioManager),
            typeof(VRMeeting.VRMeetingStatisticManager),
            typeof(VRMeeting.VRMeetingMicrophoneManager),
            typeof(VRMeeting.VRMeetingWebProtectManager),
            typeof(VRMeeting.VRMeeting2DMenuManager),
            typeof(VRMeeting.VRMeetingVoiceChatStatistics),
            typeof(VRMeeting.AddressBook.VRMeetingAddressBookAvatarUrlManager),
            typeof(VRAvatar.VRAvatarManager),
            typeof(VRMeeting.AR.VRMeetingARManager),
            // kept across scenes: my personal office, in the lobby scene, and the rooms spawn the avatars through it
            typeof(VRMeeting.VRMeetingAvatarSpawnLocationManager),
            // and the office's viewer canvas and avatar move controller read the 360 video sphere as a room's do
            typeof(JalveVik.Video360SphereManager),
        };

        // A room scene's managers.
        internal static readonly Type[] RoomScene =
        {
            typeof(VRMeeting.Multiplayer.VRMeetingMultiplayerAvatarManager),
            typeof(VRMeeting.PDSBigScreen.VRMeetingPDSBigScreenManager),
            typeof(VRMeeting.Lofi.LofiMusicPlayerDataCenter),
            typeof(VRMeeting.VRMeetingModelPlacingManager),
            typeof(VRMeeting.Sketchfab.SketchfabManager),
            typeof(AssistantManager),
            typeof(VRMeeting.VRMeetingWebViewBookmarkManager),
            typeof(PDSVirtualDesktopManager),
            typeof(VRMeeting.RemoteDesktop.RemoteDesktopManager),
            typeof(VRMeeting.VRMeetingUserSubregionManager),
            typeof(VRMeeting.Notification.VRMeetingNotificationManager),
            typeof(VRMeeting.VRMeetingHighFiveManager),
            typeof(SyncImage.AgoraEngineInstance),
            typeof(VRMeeting.PrivateTalk.VRMeetingPrivateTalkManager),
            typeof(VRMeeting.RoomAppearanceChangeDevice),
            typeof(VRMeeting.Multiplayer.VRMeetingMultiplayerTransformSyncManager),
        };

        // The scenes that are not rooms (VRMeetingSceneConfig's default names, and the transition scene); every other scene the app loads is a room.
        private static readonly string[] NotRooms = { "InitializationScene", "UserLoginScene", "LogoScene", "LobbyScene", "LoadingScene" };

        // The lobby's scenes (the login scene, or with -NewLobby the lobby scene) hold my personal office, a room that the app enters
        // without loading a scene (VRMeetingLoadRoomSceneState): they hold the room scene's managers that its devices reach, all but the
        // two that read the joined room as they wake (in Awake), which a scene loaded before any room can't hold.
        private static readonly string[] LobbyScenes = { "UserLoginScene", "LobbyScene" };
        private static readonly Type[] WakeInARoom = { typeof(VRMeeting.Lofi.LofiMusicPlayerDataCenter), typeof(SyncImage.AgoraEngineInstance) };

        // The network prefabs that Photon instantiates by name from Resources.
        internal static void RegisterResources()
        {
            Resources.Register("PhotonVoice", VRMeeting.PrefabTemplates.Get("PhotonVoice",
                "Photon.Pun.PhotonView", "UnityEngine.AudioSource", "Photon.Voice.Unity.Speaker", "CommonComponent.PhotonVoiceHelper"));
        }

        // Builds a scene's objects as the engine does when the scene loads.
        internal static void Build(Scene scene)
        {
            bool lobby = Array.IndexOf(LobbyScenes, scene.name) >= 0;
            if (lobby || Array.IndexOf(NotRooms, scene.name) < 0)
            {
                foreach (var type in RoomScene)
                {
                    if (!lobby || Array.IndexOf(WakeInARoom, type) < 0)
                    {
                        Create(type);
                    }
                }
            }
        }

        // Creates the object in the active scene; it wakes up once its serialized references are set.
        internal static Component Create(Type type)
        {
            var go = new GameObject(type.Name);
            go.SetActive(false);
            var component = go.AddComponent(type);
            VRMeeting.PrefabTemplates.FillSerializedReferences(go);
            if (component is CommonComponent.VoiceChatManager voiceChat)
            {
                // The scene's voice chat manager talks over Photon.
                voiceChat.voiceChatSolution = CommonComponent.Vad.VoiceChatSolution.Photon;
            }
            go.SetActive(true);
            return component;
        }
    }
}
