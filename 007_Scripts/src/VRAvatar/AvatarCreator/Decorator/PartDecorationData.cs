using System;

namespace VRAvatar.AvatarCreator.Decorator
{
    /// <summary>
    /// Decoration of one part of an NFT avatar, read from the asset's deco settings json
    /// </summary>
    [Serializable]
    public class PartDecorationData
    {
    }
}
