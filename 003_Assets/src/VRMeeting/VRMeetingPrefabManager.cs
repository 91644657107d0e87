using System;
using UnityEngine;

namespace VRMeeting
{
    // All the prefabs the states and the room instantiate, in four loading sets.
    public class VRMeetingPrefabManager : MonoBehaviour
    {
        private static VRMeetingPrefabManager prefabManager;

        /// <summary>
        /// Readonly, so each set object lasts as long as this component; only its contents can
        /// change.
        /// </summary>
        public readonly VRMeetingPrefabAssetsManager InitPrefab = new VRMeetingPrefabAssetsManager();
        public readonly VRMeetingPrefabAssetsManager CommonPrefab = new VRMeetingPrefabAssetsManager();
        public readonly VRMeetingPrefabAssetsManager LobbyPrefab = new VRMeetingPrefabAssetsManager();
        public readonly VRMeetingPrefabAssetsManager InMeetingPrefab = new VRMeetingPrefabAssetsManager();

        private bool isInitPrefabLoaded = false;
        private bool isCommonPrefabLoaded = false;
        private bool isLobbyPrefabLoaded = false;
        private bool isInMeetingPrefabLoaded = false;

        public static VRMeetingPrefabManager instance
        {
            get
            {
                // Unity's overloaded bool check, so an instance that has been destroyed also
                // counts as missing and is looked up or created again.
                if (!prefabManager)
                {
                    prefabManager = FindObjectOfType(typeof(VRMeetingPrefabManager)) as VRMeetingPrefabManager;

                    if (!prefabManager)
                    {
                        Debug.LogWarning("[VRMeetingPrefabManager] No VRMeetingPrefabManager in the scene, create one.");
                        // Only reached when no instance is loaded. AddComponent runs the new
                        // component's Awake at once, which registers it and marks the init, common
                        // and lobby sets loaded.
                        GameObject go = new GameObject(typeof(VRMeetingPrefabManager).Name);
                        prefabManager = go.AddComponent<VRMeetingPrefabManager>();
                    }
                }
                return prefabManager;
            }
        }

        public bool IsInitPrefabLoaded { get { return isInitPrefabLoaded; } }
        public bool IsCommonPrefabLoaded { get { return isCommonPrefabLoaded; } }
        public bool IsLobbyPrefabLoaded { get { return isLobbyPrefabLoaded; } }
        public bool IsInMeetingPrefabLoaded { get { return isInMeetingPrefabLoaded; } }

        // The categories that older code reaches without the loading set.
        public VRMeetingPrefabAssetsManager.PrefabsCategory.MenuPrefabs MenuPrefabsCategory { get { return CommonPrefab.MenuPrefabsCategory; } }
        public VRMeetingPrefabAssetsManager.PrefabsCategory.NewLobbyMenuPrefabs NewLobbyMenuPrefabsCategory { get { return LobbyPrefab.NewLobbyMenuPrefabsCategory; } }
        /// <summary>
        /// None of these getters check the loaded flags.
        /// </summary>
        public VRMeetingPrefabAssetsManager.PrefabsCategory.DevicePrefabs DevicePrefabsCategory { get { return InMeetingPrefab.DevicePrefabsCategory; } }
        public VRMeetingPrefabAssetsManager.PrefabsCategory.PDSStackUiPrefabs PDSStackUiPrefabsCategory { get { return InMeetingPrefab.PDSStackUiPrefabsCategory; } }
        public VRMeetingPrefabAssetsManager.PrefabsCategory.PDSFloatingUiPrefabs PDSFloatingUiPrefabsCategory { get { return InMeetingPrefab.PDSFloatingUiPrefabsCategory; } }
        public VRMeetingPrefabAssetsManager.PrefabsCategory.ToolPrefabs ToolPrefabsCategory { get { return InMeetingPrefab.ToolPrefabsCategory; } }
        public VRMeetingPrefabAssetsManager.PrefabsCategory.IndicatorPrefabs IndicatorPrefabsCategory { get { return InMeetingPrefab.IndicatorPrefabsCategory; } }
        public VRMeetingPrefabAssetsManager.PrefabsCategory.HandTrackingPrefabs HandTrackingPrefabsCategory { get { return InMeetingPrefab.HandTrackingPrefabsCategory; } }
        public VRMeetingPrefabAssetsManager.PrefabsCategory.PropPrefabs PropPrefabsCategory { get { return InMeetingPrefab.PropPrefabsCategory; } }

        private void Awake()
        {
            // The first instance to wake keeps the static slot. A later one still runs its own
            // loads below, but the instance property never returns it.
            if (prefabManager == null)
            {
                prefabManager = this;
            }

            // The boot scene holds the init, common and lobby prefabs from the start.
            LoadInitPrefab();
            LoadCommonPrefab();
            LoadLobbyPrefab();
        }

        public void LoadInitPrefab(Action loadingCompleteCallback = null)
        {
            // Loading only sets the flag, so the callback always runs synchronously before this
            // method returns.
            isInitPrefabLoaded = true;
            loadingCompleteCallback?.Invoke();
        }

        public void LoadCommonPrefab(Action loadingCompleteCallback = null)
        {
            isCommonPrefabLoaded = true;
            loadingCompleteCallback?.Invoke();
        }

        public void LoadLobbyPrefab(Action loadingCompleteCallback = null)
        {
            isLobbyPrefabLoaded = true;
            loadingCompleteCallback?.Invoke();
        }

        public void LoadInMeetingPrefab(Action loadingCompleteCallback = null)
        {
            Debug.Log("[VRMeetingPrefabManager][LoadInMeetingPrefab]");
            isInMeetingPrefabLoaded = true;
            loadingCompleteCallback?.Invoke();
        }

        /// <summary>
        /// Only the flag is cleared; the set and its categories stay reachable. Init and common
        /// have no unload.
        /// </summary>
        public void UnloadLobbyPrefab()
        {
            isLobbyPrefabLoaded = false;
        }

        public void UnloadInMeetingPrefab()
        {
            isInMeetingPrefabLoaded = false;
        }
    }
}
