/*
 * Works out the Unity scene name for a logical VRMeeting scene and passes it to the inherited
 * sceneTransitionManager. GoToScene chooses between a scene from the asset-bundle manager and a
 * built-in name taken from a serialized config through GetNameOfScene. The bundle scene is picked
 * by the current room's UGC scene id, or by the low visual-quality setting when there is no such
 * id. GoToScene, GetNameOfScene and GetKeyOfScene each reset the current config fields to the PC
 * config with no low-poly config before reading them.
 */
using CommonComponent;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.SceneManagement;
using VRMeeting;
using VRMeeting.Scenes;
using VRMeeting.sceneAssetBundle;

namespace VRMeeting
{
    public class VRMeetingSceneManager : LevelManager
    {
        private string currentSceneName;
        private static VRMeetingSceneManager sceneManager;

        /// <summary>
        /// Returns the static field when it is set; otherwise it searches the scene on every call
        /// and may return null. The ?? operator checks plain C# null, not Unity's destroyed-object
        /// state.
        /// </summary>
        public static VRMeetingSceneManager instance
        {
            get { return sceneManager ?? FindObjectOfType(typeof(VRMeetingSceneManager)) as VRMeetingSceneManager; }
        }

        /// <summary>
        /// These config assets are assigned in the Inspector; this class reads only the PC config.
        /// </summary>
        [SerializeField]
        private VRMeetingSceneConfig pcSceneConfig;
        [SerializeField]
        private VRMeetingSceneConfig mobileSceneConfig;
        [SerializeField]
        private VRMeetingSceneConfig viewerMobileSceneConfig;
        [SerializeField]
        private VRMeetingSceneConfig mobileLowPolySceneConfig;
        [SerializeField]
        private VRMeetingSceneConfig viewerMobileLowPolySceneConfig;
        private VRMeetingSceneConfig currentSceneConfig;
        private VRMeetingSceneConfig currentLowPolySceneConfig;

        public VRMeetingLogoManager LogoManager
        {
            get { return logoManager; }
        }

        private VRMeetingLogoManager logoManager = new VRMeetingLogoManager();

        /// <summary>
        /// After resolving the name, the transition always runs with the given callback, load mode
        /// and loading-scene callback, even when the name is empty.
        /// </summary>
        public void GoToScene(VRMeetingScene scene, System.Action callback = null, LoadSceneMode loadSceneMode = LoadSceneMode.Single, System.Action loadingSceneLoadedCallback = null)
        {
            currentSceneConfig = pcSceneConfig;
            currentLowPolySceneConfig = null;

            if (VRMeetingScenesAssetBundleManager.Instance.IsGoToAssetScene)
            {
                // A ugcSceneId greater than 0 selects a user-generated scene from the bundle
                // manager. Missing session data, missing room data or an id of 0 falls through to
                // the default bundle scene.
                if (null != VRMeetingDataManager.instance.SessionData && VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null &&
                    VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.ugcSceneId > 0)
                {
                    // There's ugcSceneId, load it
                    Debug.Log("[VRMeetingSceneManager::GoToScene] There's ugcSceneId : " + VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.ugcSceneId);
                    currentSceneName = VRMeetingScenesAssetBundleManager.Instance.GetCurrentLoadSceneName(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.ugcSceneId);
                }
                else
                {
                    VisualQuality tempVisualQuality = PDSSettingsUtils.GetVisualQuality();
                    // Only Low counts as low poly; every other quality level asks the bundle
                    // manager for the normal default scene.
                    bool tempLowPoly = tempVisualQuality == VisualQuality.Low ? true : false;
                    currentSceneName = VRMeetingScenesAssetBundleManager.Instance.GetCurrentLoadSceneName(0, tempLowPoly);
                    if (string.IsNullOrEmpty(currentSceneName))
                    {
                        // Use build-in scene
                        currentSceneName = GetNameOfScene(scene, scene == VRMeetingScene.RoomScene ? VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.customScene : null);
                        Debug.Log("[VRMeetingSceneManager::GoToScene]: Build in Scene: " + currentSceneName);
                    }
                }
            }
            else
            {
                // Use build-in scene
                currentSceneName = GetNameOfScene(scene, scene == VRMeetingScene.RoomScene ? VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.customScene : null);
                Debug.Log("[VRMeetingSceneManager::GoToScene]: Not asset scene: " + currentSceneName);
            }
            
            Debug.Log("[VRMeetingSceneManager::GoToScene]: currentSceneName: " + currentSceneName);
            
            // An empty name is only logged as an error; the transition below is still called with
            // it.
            if (string.IsNullOrEmpty(currentSceneName))
            {
                Debug.LogError("[VRMeetingSceneManager::GoToScene]: VRMeetingScenesAssetBundleManager: Get current custom scene name error");
            }
            
            sceneTransitionManager.GoToScene(currentSceneName, callback, loadSceneMode, loadingSceneLoadedCallback);
        }

        /// <summary>
        /// Each case reads the matching name from currentSceneConfig unless the low-quality
        /// condition holds and a low-poly config is set. For LobbyScene a Hubble headset also
        /// counts toward that condition. An enum value with no case returns string.Empty.
        /// </summary>
        public string GetNameOfScene(VRMeetingScene scene, [CanBeNull] string roomSceneKey = null)
        {
            currentSceneConfig = pcSceneConfig;
            currentLowPolySceneConfig = null;

            VisualQuality tempVisualQuality = PDSSettingsUtils.GetVisualQuality();
            switch (scene)
            {
                case VRMeetingScene.InitializationScene:
                    return tempVisualQuality == VisualQuality.Low && currentLowPolySceneConfig != null ? currentLowPolySceneConfig.InitSceneName : currentSceneConfig.InitSceneName;
                case VRMeetingScene.UserLoginScene:
                    return tempVisualQuality == VisualQuality.Low && currentLowPolySceneConfig != null ? currentLowPolySceneConfig.UserLoginSceneName : currentSceneConfig.UserLoginSceneName;
                case VRMeetingScene.LogoScene:
                    return tempVisualQuality == VisualQuality.Low && currentLowPolySceneConfig != null ? currentLowPolySceneConfig.LogoSceneName : currentSceneConfig.LogoSceneName;
                case VRMeetingScene.LobbyScene:
                    return (VRSystem.instance.CurrentHeadSetDevice == VRHeadSetDevice.Hubble || tempVisualQuality == VisualQuality.Low) && currentLowPolySceneConfig != null ? currentLowPolySceneConfig.VfbLobbySceneName : currentSceneConfig.VfbLobbySceneName;
                case VRMeetingScene.RoomScene:
                    return tempVisualQuality == VisualQuality.Low && currentLowPolySceneConfig != null ? currentLowPolySceneConfig.RoomSceneName(roomSceneKey) : currentSceneConfig.RoomSceneName(roomSceneKey);
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Logs the path of every scene in the build settings, for indices 0 through
        /// sceneCountInBuildSettings minus 1.
        /// </summary>
        void Awake()
        {
            Debug.Log("[VRMeetingSceneManager::Awake] Scenes in build:");

            for (int i = 0, length = SceneManager.sceneCountInBuildSettings; i < length; i++)
            {
                Debug.Log(SceneUtility.GetScenePathByBuildIndex(i));
            }
        }
        
        /// <summary>
        /// Does the reverse of the room-scene lookup: the scene name is passed to the PC config's
        /// RoomSceneKey, and its result is returned.
        /// </summary>
        public string GetKeyOfScene(string sceneName)
        {
            currentSceneConfig = pcSceneConfig;
            currentLowPolySceneConfig = null;
            
            return currentSceneConfig.RoomSceneKey(sceneName);
        }
    }
}
