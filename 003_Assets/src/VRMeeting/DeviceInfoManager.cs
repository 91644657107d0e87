using CommonComponent;
using UnityEngine;

namespace VRMeeting
{
    /// <summary>
    /// What the device tells about itself: network reachability and the permissions the app holds.
    /// Lives on the manager object.
    /// </summary>
    public class DeviceInfoManager : MonoBehaviour
    {
        /// <summary>
        /// Resolved through ManagerComponent on every access; this class keeps no static reference
        /// of its own.
        /// </summary>
        public static DeviceInfoManager instance
        {
            get { return ManagerComponent<DeviceInfoManager>.Instance; }
        }

        // Desktop platforms grant screen capture; a mobile build sets what the user answered.
        [SerializeField]
        private bool hasScreenCaptureGranted = true;

        /// <summary>
        /// Whether the device has a network route to the internet (Wi-Fi or LAN; carrier data counts as connected too).
        /// </summary>
        public bool GetWifiIsInternetConnected()
        {
            // Reports that a network route exists, not that any server answers; no request is
            // sent.
            return Application.internetReachability != NetworkReachability.NotReachable;
        }

        /// <summary>
        /// Whether the user allowed the app to capture the screen.
        /// </summary>
        public bool GetPermissionHasScreenCaptureGranted()
        {
            return hasScreenCaptureGranted;
        }
    }
}
