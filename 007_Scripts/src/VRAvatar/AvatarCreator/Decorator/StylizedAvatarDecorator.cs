using UnityEngine;
using VRAvatar.AvatarData;

namespace VRAvatar.AvatarCreator.Decorator
{
    /// <summary>
    /// Stylized avatars: hair and glasses are rigid meshes that follow the head bone
    /// </summary>
    public class StylizedAvatarDecorator : AvatarDecoratorByType
    {
        public override Transform LoadHair(string assetId, AvatarBase avatarBase, int gender, AvatarGenerateLod generateLod,
            AvatarType type, AvatarPartsType partsType, AvatarAssetProvider assetProvider)
        {
            return LoadHeadPart(assetId, avatarBase, gender, type, partsType, assetProvider);
        }

        public override Transform LoadGlasses(string assetId, AvatarBase avatarBase, int gender, AvatarGenerateLod generateLod,
            AvatarType type, AvatarPartsType partsType, AvatarAssetProvider assetProvider)
        {
            return LoadHeadPart(assetId, avatarBase, gender, type, partsType, assetProvider);
        }

        /// <summary>
        /// generateLod is not passed here: head parts are always loaded with AvatarLod.None.
        /// </summary>
        private Transform LoadHeadPart(string assetId, AvatarBase avatarBase, int gender, AvatarType type, AvatarPartsType partsType, AvatarAssetProvider assetProvider)
        {
            if (string.IsNullOrEmpty(assetId) || avatarBase == null || assetProvider == null)
            {
                return null;
            }
            GameObject asset = assetProvider.LoadAvatarPartsModelAsset(assetId, (AvatarGender)gender, type, partsType, AvatarLod.None);
            if (asset == null)
            {
                Debug.LogError("[StylizedAvatarDecorator::LoadHeadPart] no asset " + assetId + " for " + partsType);
                return null;
            }
            GameObject part = Instantiate(asset);
            // The part follows the head bone. With no Animator or no humanoid head bone it falls
            // back to ModelRoot, so it is still parented under the avatar.
            Animator animator = avatarBase.GetComponentInChildren<Animator>();
            Transform head = animator != null ? animator.GetBoneTransform(HumanBodyBones.Head) : null;
            // false keeps the prefab's local pose, so its authored offset ends up relative to the
            // head or ModelRoot.
            part.transform.SetParent(head != null ? head : avatarBase.ModelRoot, false);

            // A provider may name a child that holds the renderers. That child, not the instance
            // root, is registered with the avatar and returned.
            Transform renderersRoot = assetProvider.GetAvatarPartsRenderersRoot(part);
            Transform root = renderersRoot != null ? renderersRoot : part.transform;
            avatarBase.SetModelRootForAvatarParts(partsType, root);
            return root;
        }
    }
}
