/*
 * Defines the lip sync driver contract: a settable owning avatar controller plus Initialize,
 * UpdateController, SetIsMute and Deinitialize hooks that subclasses implement.
 */
using UnityEngine;

namespace VRAvatar
{
    /// <summary>
    /// 所有Lip Sync控制器的基底抽象類別
    /// </summary>
    public abstract class BaseLipSyncController : MonoBehaviour
    {
        public VRAvatarController AvatarController { get; set; }
        public abstract void Initialize();
        public abstract void UpdateController();
        public abstract void SetIsMute(bool isMute);
        public abstract void Deinitialize();
    }
}
