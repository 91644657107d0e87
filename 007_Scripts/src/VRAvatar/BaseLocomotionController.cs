using UnityEngine;

namespace VRAvatar
{
    /// <summary>
    /// 所有移動控制器的基底抽象類別
    /// </summary>
    public abstract class BaseLocomotionController : MonoBehaviour
    {
        public VRAvatarController AvatarController { get; set; }

        /// <summary>
        /// Only these three must be written. AddPlatformMotion is empty unless overridden, so such
        /// a controller ignores platform motion.
        /// </summary>
        public abstract void Initialize();
        public abstract void UpdateController();
        public abstract void Deinitialize();

        /// <summary>
        /// The avatar stands on a moving platform (e.g. a chair that turns): move the body with it
        /// </summary>
        public virtual void AddPlatformMotion(Vector3 deltaPosition, Quaternion deltaRotation, Vector3 platformPivot)
        {
        }
    }
}
