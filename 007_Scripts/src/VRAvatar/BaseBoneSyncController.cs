using UnityEngine;

namespace VRAvatar
{
    /// <summary>
    /// 所有骨架同步控制器的基底抽象類別
    /// </summary>
    public abstract class BaseBoneSyncController : MonoBehaviour
    {
        public VRAvatarController AvatarController { get; set; }

        public abstract void Initialize();
        /// <summary>
        /// The array one side gets is what the other side applies, so both must use the same bone
        /// order.
        /// </summary>
        public abstract BoneTransformData[] GetBoneTransforms();
        public abstract void ApplyBoneTransforms(BoneTransformData[] boneTransformDatas);
        public abstract void Deinitialize();
    }
}
