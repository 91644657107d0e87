using UnityEngine;

namespace VRAvatar
{
    /// <summary>
    /// Syncs every humanoid bone of the avatar (full body tracking): the local avatar reads its bones, a remote avatar gets them applied
    /// </summary>
    public class FullBodyBoneSyncController : BaseBoneSyncController
    {
        /// <summary>
        /// LastBone is the count of humanoid bones, so index i is the bone (HumanBodyBones)i on
        /// both the sending and receiving sides.
        /// </summary>
        public const int FullBodyBoneSize = (int)HumanBodyBones.LastBone;

        private Transform[] bones = new Transform[FullBodyBoneSize];
        private bool isInitialized = false;

        public override void Initialize()
        {
            // Without an AvatarController, the Animator on this object is used.
            Animator animator = AvatarController != null ? AvatarController.GetComponent<Animator>() : GetComponent<Animator>();
            for (int i = 0; i < FullBodyBoneSize; i++)
            {
                // GetBoneTransform gives null for bones the avatar doesn't map. Those stay null
                // and are sent as invalid.
                bones[i] = animator != null ? animator.GetBoneTransform((HumanBodyBones)i) : null;
            }
            isInitialized = true;
        }

        public override BoneTransformData[] GetBoneTransforms()
        {
            // A new array on every call, one entry per bone. Before Initialize, every entry is
            // invalid.
            BoneTransformData[] datas = new BoneTransformData[FullBodyBoneSize];
            for (int i = 0; i < FullBodyBoneSize; i++)
            {
                Transform bone = isInitialized ? bones[i] : null;
                datas[i] = new BoneTransformData();
                if (bone == null)
                {
                    continue;
                }
                datas[i].isValid = true;
                datas[i].position = bone.localPosition;
                datas[i].eularAngle = bone.localEulerAngles;
                // Only the x scale is sent, and the receiver applies it on all three axes.
                datas[i].scale = bone.localScale.x;
            }
            return datas;
        }

        public override void ApplyBoneTransforms(BoneTransformData[] boneTransformDatas)
        {
            if (!isInitialized || boneTransformDatas == null)
            {
                return;
            }
            // A shorter array updates only the first bones; entries past the bone count are
            // ignored.
            int count = Mathf.Min(boneTransformDatas.Length, FullBodyBoneSize);
            for (int i = 0; i < count; i++)
            {
                BoneTransformData data = boneTransformDatas[i];
                Transform bone = bones[i];
                if (bone == null || data == null || !data.isValid)
                {
                    continue;
                }
                bone.localPosition = data.position;
                bone.localEulerAngles = data.eularAngle;
                bone.localScale = Vector3.one * data.scale;
            }
        }

        public override void Deinitialize()
        {
            // Drops the bone references. Until Initialize runs again, Apply does nothing and Get
            // returns only invalid entries.
            bones = new Transform[FullBodyBoneSize];
            isInitialized = false;
        }
    }
}
