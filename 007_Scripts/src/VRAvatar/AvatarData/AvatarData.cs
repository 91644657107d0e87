using System;
using UnityEngine;
using VRAvatar.SimpleJSON;
using Newtonsoft.Json;
using VRAvatar.AvatarCreator;
using SYS_VERSION = VRAvatar.AvatarData.AvatarKitVersionManager;
using VRAvatar.MachineLearning;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace VRAvatar.AvatarData
{
    /// <summary>
    /// Define the type of an uploaded avatar file
    /// </summary>
    public enum AvatarUploadFileType
    {
        /// <summary>
        /// The numbers are explicit, so each member keeps its value if members are reordered or
        /// added.
        /// </summary>
        snapshot = 0,
        headicon = 1,
        model = 2,
        binary = 3,
        size = 4,
    }

    /// <summary>
    /// Service used to download data from a url
    /// </summary>
    public interface IDownloadService
    {
        /// <summary>
        /// Only the URL and the two result callbacks are required. The timeout defaults to 20, and
        /// the header and progress callbacks default to null, so implementations must cope with
        /// those being absent.
        /// </summary>
        void DownloadFromUrl(string inUrl, Action<byte[], string> downloadSuccess, Action<string> downloadFailed, int inTimeout = 20, Action<object> responseHeaderCallback = null, Action<float> progressCallback = null);
    }

    #region AssetBundle related

    /// <summary>
    /// Base provider in which every member returns null. Subclasses such as
    /// AvatarLocalAssetProvider override what they support, and anything not overridden gives the
    /// caller null rather than an error.
    /// </summary>
    public class AvatarAssetProvider
    {
        /// <summary>
        /// Loads the hand made avatar asset from resources by asset path.
        /// </summary>
        /// <param name="handMadeAvatarId">Hand made avatar identifier.</param>
        /// <returns>The hand made avatar asset.</returns>
        public virtual GameObject LoadHandMadeAvatarAsset(string handMadeAvatarId)
        {
            return null;
        }

        /// <summary>
        /// Loads the avatar head asset from resources by asset path.
        /// </summary>
        /// <param name="gender">Gender.</param>
        /// <param name="type">Avatar type.</param>
        /// <param name="lod">Lod.</param>
        /// <returns>The avatar head asset.</returns>
        public virtual GameObject LoadAvatarHeadAsset(AvatarGender gender, AvatarType type, AvatarLod lod)
        {
            return null;
        }

        /// <summary>
        /// Loads the avatar parts model asset from resources by asset path.
        /// </summary>
        /// <param name="assetId">Asset identifier.</param>
        /// <param name="gender">Gender.</param>
        /// <param name="avatarType">Avatar type.</param>
        /// <param name="partsType">Parts type.</param>
        /// <param name="lod">Lod.</param>
        /// <returns>The avatar parts model asset.</returns>
        public virtual GameObject LoadAvatarPartsModelAsset(string assetId, AvatarGender gender, AvatarType avatarType, AvatarPartsType partsType, AvatarLod lod)
        {
            return null;
        }

        /// <summary>
        /// Loads the avatar parts texture asset from resources by asset path.
        /// </summary>
        /// <param name="assetId">Asset identifier.</param>
        /// <param name="gender">Gender.</param>
        /// <param name="avatarType">Avatar type.</param>
        /// <param name="partsType">Parts type.</param>
        /// <param name="textureType">Texture type.</param>
        /// <param name="textureIndex">Texture index.</param>
        /// <returns>The avatar parts texture asset.</returns>
        public virtual Texture2D LoadAvatarPartsTextureAsset(string assetId, AvatarGender gender, AvatarType avatarType, AvatarPartsType partsType, AvatarBodyPartTextureType textureType, int textureIndex = -1)
        {
            // Default parameter values are bound from the static type of the call, so callers
            // holding this base type get -1 whatever a subclass declares.
            return null;
        }
        /// <summary>
        /// Loads the avatar texture asset from resources by asset path.
        /// </summary>
        /// <param name="assetId">Asset identifier.</param>
        /// <returns>The avatar texture asset.</returns>
        public virtual Texture2D LoadAvatarTextureAsset(string assetId)
        {
            return null;
        }

        /// <summary>
        /// This method will return the root of renderers from avatar parts
        /// </summary>
        /// <param name="partsGo">avatar parts</param>
        /// <returns>Root of renderer</returns>
        public virtual Transform GetAvatarPartsRenderersRoot(GameObject partsGo)
        {
            return null;
        }

        /// <summary>
        /// Loads the PrimaryEyeball Albedo texture asset.
        /// </summary>
        /// <returns>The avatar parts texture asset.</returns>
        public virtual Texture2D LoadEyeballAlbedoTexture()
        {
            return null;
        }

        /// <summary>
        /// Loads the DefaultEyeballColorMaskTexture asset.
        /// </summary>
        /// <returns>The avatar parts texture asset.</returns>
        public virtual Texture2D LoadEyeballColorMaskTexture()
        {
            return null;
        }

        /// <summary>
        /// Loads the DefaultLipColorMaskTexture asset.
        /// </summary>
        /// <returns>The avatar parts texture asset.</returns>
        public virtual Texture2D LoadLipColorMaskTexture()
        {
            return null;
        }

        /// <summary>
        /// Loads the DefaultOralColorMaskTexture asset.
        /// </summary>
        /// <returns>The avatar parts texture asset.</returns>
        public virtual Texture2D LoadOralColorMaskTexture()
        {
            return null;
        }

        /// <summary>
        /// Loads the avatar parts icon from resources by asset path.
        /// </summary>
        /// <param name="assetId">Asset identifier.</param>
        /// <returns>The avatar icon texture asset</returns>
        public virtual Sprite LoadAvatarPartsIcon(string assetId)
        {
            // This one-argument overload is separate from the two-argument one. A subclass that
            // overrides only the other overload still leaves calls passing just an id landing here
            // and returning null.
            return null;
        }

        /// <summary>
        /// Loads the avatar parts icon from resources by asset path.
        /// </summary>
        /// <param name="assetId">Asset identifier.</param>
        /// <returns>The avatar icon texture asset</returns>
        public virtual Sprite LoadAvatarPartsIcon(string assetId, string iconCustomizationString)
        {
            return null;
        }

        /// <summary>
        /// Loads the NFT avatar parts icon from resources by asset path.
        /// </summary>
        /// <param name="assetId">Asset identifier.</param>
        /// <param name="gender">Gender.</param>
        /// <param name="iconCustomizationString">Icon customization string.</param>
        /// <returns>Icon sprite.</returns>
        public virtual Sprite LoadNftAvatarPartsIcon(string assetId, AvatarGender gender, string iconCustomizationString = "")
        {
            // An empty customization string is the default, which the local provider maps to the
            // plain "IconPath" key.
            return null;
        }

        /// <summary>
        /// Loads the NFT part decoration data.
        /// </summary>
        /// <param name="assetId">Asset identifier.</param>
        /// <param name="gender">Gender.</param>
        /// <returns>Decoration data.</returns>
        public virtual VRAvatar.AvatarCreator.Decorator.PartDecorationData[] LoadNftPartDecorationData(string assetId, AvatarGender gender)
        {
            // Returns null, like every member here, until a subclass supplies decoration data.
            return null;
        }
    }

    #endregion
}
