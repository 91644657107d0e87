/*
 * Switches between two menu devices, each created at most once while it exists. The main menu
 * device comes from the prefab manager, and the sync menu device comes from a serialized prefab.
 * Each switch destroys one device and creates the other. Two further methods set a static
 * auto-hide flag that PDSSyncMenuPocDevice reads for all its instances.
 */
using UnityEngine;
using VRMeeting.SyncMenu;
using VRMeeting.SyncMenu.Tool;

namespace VRMeeting.SyncMenu
{
    public class PDSSyncMenuFunctions : MonoBehaviour
    {
        [SerializeField]
        private GameObject syncMenuDevicePrefab;
        private GameObject syncMenuDevice = null;
        private GameObject mainMenuDevice = null;

        private void CreateMainMenuDevice()
        {
            if (mainMenuDevice != null)
            {
                return;
            }
            GameObject prefab = VRMeetingPrefabManager.instance.DevicePrefabsCategory.mainMenuDevicePrefab;
            mainMenuDevice = Instantiate(prefab);
        }

        /// <summary>
        /// Destroy takes effect at the end of the frame. The field is not cleared, but afterwards
        /// it compares equal to null, so a later Create instantiates a fresh copy.
        /// </summary>
        private void DestroyMainMenuDevice()
        {
            if (mainMenuDevice != null)
            {
                Destroy(mainMenuDevice);
            }
        }

        private void CreateSyncMenuDevice()
        {
            if (syncMenuDevice != null)
            {
                return;
            }

            syncMenuDevice = Instantiate(syncMenuDevicePrefab);
        }

        private void DestroySyncMenuDevice()
        {
            if (syncMenuDevice != null)
            {
                Destroy(syncMenuDevice);
            }
        }

        /// <summary>
        /// The main device is destroyed first, then the sync device is created if one is not
        /// already present.
        /// </summary>
        public void SwitchToSyncMenu()
        {
            DestroyMainMenuDevice();
            CreateSyncMenuDevice();
        }

        public void SwitchToGenie()
        {
            CreateMainMenuDevice();
            DestroySyncMenuDevice();
        }

        /// <summary>
        /// The flag is static, so this affects every PDSSyncMenuPocDevice rather than one instance.
        /// </summary>
        public void SetAutoHideSyncMenu()
        {
            PDSSyncMenuPocDevice.AutoHideSyncMenu = true;
        }

        public void SetDoNotHideSyncMenu()
        {
            PDSSyncMenuPocDevice.AutoHideSyncMenu = false;
        }
    }

}
