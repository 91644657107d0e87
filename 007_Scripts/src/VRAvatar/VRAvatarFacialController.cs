using UnityEngine;

namespace VRAvatar
{
    /// <summary>
    /// 表情控制器的基底抽象類別: expressions shown while the user is silent, stopped while speaking
    /// </summary>
    public abstract class VRAvatarFacialController : MonoBehaviour
    {
        public abstract void Initialize(VRAvatarController avatarController);
        public abstract void Deinitialize();
        public abstract void StartSpeaking();
        public abstract void StopSpeaking();

        /// <summary>
        /// Empty by default, so subclasses with no per-frame work need not override it.
        /// </summary>
        public virtual void UpdateController()
        {
        }
    }
}
