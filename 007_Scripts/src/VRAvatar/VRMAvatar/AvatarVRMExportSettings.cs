using UnityEngine;

namespace VRAvatar.VRMAvatar
{
    /// <summary>
    /// What to export as VRM: the avatar root and the meta information written into the file
    /// </summary>
    [CreateAssetMenu(fileName = "AvatarVRMExportSettings", menuName = "VRAvatar/AvatarVRMExportSettings")]
    public class AvatarVRMExportSettings : ScriptableObject
    {
        [Header("Avatar")]
        public GameObject Root;

        /// <summary>
        /// Copied into the root's VRMMeta on each export, replacing the values it held.
        /// </summary>
        [Header("Meta")]
        public string Title = "Avatar";
        public string Version = "1.0";
        public string Author = "";
        public string ContactInformation = "";
        public string Reference = "";
    }
}
