using UnityEngine;
using VRAvatar.AvatarData;

namespace VRAvatar.AvatarCreator.Decorator
{
    /// <summary>
    /// Realistic avatars: hair and glasses are skinned meshes bound to the avatar's skeleton
    /// </summary>
    public class RealisticAvatarDecorator : AvatarDecoratorByType
    {
        public override Transform LoadHair(string assetId, AvatarBase avatarBase, int gender, AvatarGenerateLod generateLod,
            AvatarType type, AvatarPartsType partsType, AvatarAssetProvider assetProvider)
        {
            return LoadSkinnedPart(assetId, avatarBase, gender, generateLod, type, partsType, assetProvider);
        }

        public override Transform LoadGlasses(string assetId, AvatarBase avatarBase, int gender, AvatarGenerateLod generateLod,
            AvatarType type, AvatarPartsType partsType, AvatarAssetProvider assetProvider)
        {
            return LoadSkinnedPart(assetId, avatarBase, gender, generateLod, type, partsType, assetProvider);
        }

        /// <summary>
        /// Hair and glasses both take this path; only partsType tells the decorator which part to
        /// build.
        /// </summary>
        private Transform LoadSkinnedPart(string assetId, AvatarBase avatarBase, int gender, AvatarGenerateLod generateLod,
            AvatarType type, AvatarPartsType partsType, AvatarAssetProvider assetProvider)
        {
            // An empty id means no part is chosen. Without an AvatarDecorator on this object there
            // is nothing to build with, so return null.
            if (string.IsNullOrEmpty(assetId) || Decorator == null)
            {
                return null;
            }
            // The int gender is cast straight to AvatarGender, so its values must match that enum.
            return Decorator.GenerateAvatarPartsById(assetId, avatarBase, (AvatarGender)gender, generateLod, type, partsType, assetProvider);
        }
    }
}
