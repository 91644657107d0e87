/*
 * Defines the IK driver contract: a settable owning avatar controller plus Initialize,
 * UpdateController and Deinitialize hooks for subclasses.
 */
using UnityEngine;

namespace VRAvatar
{
    /// <summary>
    /// 所有IK控制器基底抽象類別
    /// </summary>
    public abstract class BaseIKController : MonoBehaviour
    {
        public VRAvatarController AvatarController { get; set; }

        public abstract void Initialize();
        public abstract void UpdateController();
        public abstract void Deinitialize();
    }
}
