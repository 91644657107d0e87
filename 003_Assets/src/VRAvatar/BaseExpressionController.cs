/*
 * Abstract component base for expression controllers, with setup, per-update and teardown hooks
 * and an externally assigned avatar controller.
 */
using UnityEngine;

namespace VRAvatar
{
    public abstract class BaseExpressionController : MonoBehaviour
    {
        public VRAvatarController AvatarController { get; set; }

        public abstract void Initialize();
        public abstract void UpdateController();
        public abstract void Deinitialize();
    }
}
