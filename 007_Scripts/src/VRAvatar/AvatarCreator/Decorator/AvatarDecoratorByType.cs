using UnityEngine;
using VRAvatar.AvatarData;

namespace VRAvatar.AvatarCreator.Decorator
{
    /// <summary>
    /// The parts whose loading differs by avatar type (hair, glasses)
    /// </summary>
    public abstract class AvatarDecoratorByType : MonoBehaviour
    {
        /// <summary>
        /// Looked up on every access rather than cached; the AvatarDecorator must be on this same
        /// GameObject, otherwise this is null.
        /// </summary>
        protected AvatarDecorator Decorator
        {
            get { return GetComponent<AvatarDecorator>(); }
        }

        /// <summary>
        /// Implementations return null when no part was loaded, so callers must check the result.
        /// </summary>
        public abstract Transform LoadHair(string assetId, AvatarBase avatarBase, int gender, AvatarGenerateLod generateLod,
            AvatarType type, AvatarPartsType partsType, AvatarAssetProvider assetProvider);

        public abstract Transform LoadGlasses(string assetId, AvatarBase avatarBase, int gender, AvatarGenerateLod generateLod,
            AvatarType type, AvatarPartsType partsType, AvatarAssetProvider assetProvider);

        /// <summary>
        /// Whether the hair's color can be changed: a chosen hair style has a color mask; no hair has nothing to color
        /// </summary>
        public virtual bool IsColorModifiableHair(string hairId)
        {
            return !string.IsNullOrEmpty(hairId);
        }
    }
}
