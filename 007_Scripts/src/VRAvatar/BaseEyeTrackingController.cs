using UnityEngine;

namespace VRAvatar
{
    /// <summary>
    /// 所有眼動追蹤控制器的基底抽象類別
    /// </summary>
    public abstract class BaseEyeTrackingController : MonoBehaviour
    {
        public VRAvatarController AvatarController { get; set; }

        /// <summary>
        /// Subclasses read the avatar through AvatarController, which this class never assigns
        /// itself.
        /// </summary>
        public abstract void Initialize();
        public abstract void UpdateController();
        public abstract void Deinitialize();
    }
}
