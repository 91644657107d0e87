using UnityEngine;

namespace VRMeeting
{
    // Debug switches and the spectator camera used by the screen capturer.
    public class VRMeetingDebugManager : MonoBehaviour
    {
        private static VRMeetingDebugManager debugManager;

        public bool ShowDebugInformation = false;
        public bool UseRtspStreaming = false;

        // The camera the spectator view renders from, set by the screen capturer.
        public Camera SpectatorCamera;

        private GameObject spectatorCameraPrefab;
        private GameObject spectatorCameraVisualizationPrefab;
        private GameObject screenCaptureCameraPrefab;

        /// <summary>
        /// Creates a manager on a new GameObject when the scene has none, so this never returns
        /// null.
        /// </summary>
        public static VRMeetingDebugManager instance
        {
            get
            {
                if (!debugManager)
                {
                    debugManager = FindObjectOfType(typeof(VRMeetingDebugManager)) as VRMeetingDebugManager;

                    if (!debugManager)
                    {
                        Debug.LogWarning("[VRMeetingDebugManager] No VRMeetingDebugManager in the scene, create one.");
                        GameObject go = new GameObject(typeof(VRMeetingDebugManager).Name);
                        debugManager = go.AddComponent<VRMeetingDebugManager>();
                    }
                }
                return debugManager;
            }
        }

        /// <summary>
        /// Each prefab is looked up once and cached; if the lookup returns null, it is tried again
        /// on the next access.
        /// </summary>
        public GameObject SpectatorCameraPrefab
        {
            get
            {
                if (spectatorCameraPrefab == null)
                {
                    spectatorCameraPrefab = PrefabTemplates.Get("VRMeetingDebugManager.SpectatorCamera", "Camera");
                }
                return spectatorCameraPrefab;
            }
        }

        public GameObject SpectatorCameraVisualizationPrefab
        {
            get
            {
                if (spectatorCameraVisualizationPrefab == null)
                {
                    spectatorCameraVisualizationPrefab = PrefabTemplates.Get("VRMeetingDebugManager.SpectatorCameraVisualization");
                }
                return spectatorCameraVisualizationPrefab;
            }
        }

        public GameObject ScreenCaptureCameraPrefab
        {
            get
            {
                if (screenCaptureCameraPrefab == null)
                {
                    screenCaptureCameraPrefab = PrefabTemplates.Get("VRMeetingDebugManager.ScreenCaptureCamera", "Camera");
                }
                return screenCaptureCameraPrefab;
            }
        }
    }
}
