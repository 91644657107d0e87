/*
 * Resolves avatar asset ids and fixed paths to prefabs, textures, sprites and decoration data
 * under Unity's Resources folder, overriding the empty defaults of AvatarAssetProvider. Id lookups
 * go through four JSON id-to-path maps, each read from a text asset on first use and cached in a
 * field. Part model, texture and icon loaders resolve an id in a fixed chain. The id's base folder
 * comes from the deco map or, failing that, the nft map. Nft ids add a gender subfolder read from
 * that folder's gender_deco_id_path file. The folder's deco_settings file then names the final
 * resource relative to that folder. Some missing entries throw and others return null, depending
 * on the method.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using VRAvatar.AvatarData;
using VRAvatar.AvatarCreator.Decorator;
using VRAvatar.SimpleJSON;
using Newtonsoft.Json;

namespace VRAvatar.AvatarCreator.AssetProvider
{
    /// <summary>
    /// Avatar local asset provider is dynamic loading the every assets of body parts deco data by the asset path through assets loader.
    /// Asset settings is a JSON file, which tells you what im used and the relative path of the texture.
    /// For performance reasons, we recommended you to use addreassable and asset bundle
    /// </summary>
    public class AvatarLocalAssetProvider : AvatarAssetProvider
    {
        /// <summary>
        /// The male avatar head lod1 prefab path.
        /// </summary>
        const string MaleAvatarHeadLod1PrefabPath = "AvatarPrefabs/Head/Male/OblaRaMale_Head_Prefab_WithIK_LOD1";

        /// <summary>
        /// The male avatar head lod2 prefab path.
        /// </summary>
        const string MaleAvatarHeadLod2PrefabPath = "AvatarPrefabs/Head/Male/OblaRaMale_Head_Prefab_WithIK_LOD2";

        /// <summary>
        /// The male avatar head lod3 prefab path.
        /// </summary>
        const string MaleAvatarHeadLod3PrefabPath = "AvatarPrefabs/Head/Male/OblaRaMale_Head_Prefab_WithIK_LOD3";

        /// <summary>
        /// The female avatar head lod1 prefab path.
        /// </summary>
        const string FemaleAvatarHeadLod1PrefabPath = "AvatarPrefabs/Head/Female/OblaRaFemale_Head_Prefab_WithIK_LOD1";

        /// <summary>
        /// The female avatar head lod2 prefab path.
        /// </summary>
        const string FemaleAvatarHeadLod2PrefabPath = "AvatarPrefabs/Head/Female/OblaRaFemale_Head_Prefab_WithIK_LOD2";

        /// <summary>
        /// The female avatar head lod3 prefab path.
        /// </summary>
        const string FemaleAvatarHeadLod3PrefabPath = "AvatarPrefabs/Head/Female/OblaRaFemale_Head_Prefab_WithIK_LOD3";

        /// <summary>
        /// The hand made avatar identifier path record path.
        /// </summary>
        const string HandMadeAvatarIdPathRecordPath = "AvatarHandMadePrefabs/avatar_handmade_id_path";

        /// <summary>
        /// The deco asset identifier path record path.
        /// </summary>
        const string DecoAssetIdPathRecordPath = "AvatarPrefabs/avatar_deco_id_path";

        /// <summary>
        /// The texture identifier path record path.
        /// </summary>
        const string TextureIdPathRecordPath = "AvatarTextures/avatar_texture_id_path";

        /// <summary>
        /// The npc deco asset identifier path record path.
        /// </summary>
        const string NftDecoAssetIdPathRecordPath = "AvatarPrefabs/avatar_nft_deco_id_path";

        /// <summary>
        /// The primary eyeball color mask texture path.
        /// </summary>
        const string EyeballAlbedoTexturePath = "AvatarTextures/Eyeball/EyeballWhite";

        /// <summary>
        /// The default eyeball color mask texture path.
        /// </summary>
        const string EyeballColorMaskTexturePath = "AvatarTextures/Eyeball/EyeballMask";

        /// <summary>
        /// The default lip color mask texture path.
        /// </summary>
        const string LipColorMaskTexturePath = "AvatarTextures/Lip/LipMask";

        /// <summary>
        /// The default oral color mask texture path.
        /// </summary>
        const string OralColorMaskTexturePath = "AvatarTextures/Oral/OralMask";

        /// <summary>
        /// The handmade avatar identifier path map.
        /// </summary>
        private JSONObject handMadeAvatarAssetIdPathMap = null;

        /// <summary>
        /// The asset identifier path map.
        /// </summary>
        private JSONObject decoAssetIdPathMap = null;

        /// <summary>
        /// The texture identifier path map.
        /// </summary>
        private JSONObject textureIdPathMap = null;

        /// <summary>
        /// The nft deco asset identifier path map.
        /// </summary>
        private JSONObject nftDecoAssetIdPathMap = null;

        /// <summary>
        /// Gets the handmade avatar identifier path map.
        /// </summary>
        /// <value>The hand made avatar asset identifier path map.</value>
        private JSONObject HandMadeAvatarAssetIdPathMap
        {
            get
            {
                // Lazy load: the map is parsed only on first access and reused afterwards. If
                // parsing yields null, the field stays null and the next access loads and parses
                // the file again.
                if (handMadeAvatarAssetIdPathMap == null)
                {
                    // Resources.Load returns null when the text asset is absent, so reading .text
                    // here throws instead of leaving the map null.
                    string jsonFileContent = Resources.Load<TextAsset>(HandMadeAvatarIdPathRecordPath).text;
                    handMadeAvatarAssetIdPathMap = JSON.Parse(jsonFileContent).AsObject;
                }
                return handMadeAvatarAssetIdPathMap;
            }
        }

        /// <summary>
        /// Gets the deco asset identifier path map.
        /// </summary>
        /// <value>The asset identifier path map.</value>
        private JSONObject DecoAssetIdPathMap
        {
            get
            {
                // Same lazy pattern as the handmade map. This deco map is shared by the part
                // model, texture and icon loaders, so its first reader pays the load cost.
                if (decoAssetIdPathMap == null)
                {
                    string jsonFileContent = Resources.Load<TextAsset>(DecoAssetIdPathRecordPath).text;
                    decoAssetIdPathMap = JSON.Parse(jsonFileContent).AsObject;
                }
                return decoAssetIdPathMap;
            }
        }

        /// <summary>
        /// Gets the texture identifier path map.
        /// </summary>
        /// <value>The texture identifier path map.</value>
        private JSONObject TextureIdPathMap
        {
            get
            {
                // Same lazy pattern. This map is read only by LoadAvatarTextureAsset, so it is not
                // loaded until a plain texture id is requested.
                if (textureIdPathMap == null)
                {
                    string jsonFileContent = Resources.Load<TextAsset>(TextureIdPathRecordPath).text;
                    textureIdPathMap = JSON.Parse(jsonFileContent).AsObject;
                }
                return textureIdPathMap;
            }
        }

        /// <summary>
        /// Gets the nft deco asset identifier path map.
        /// </summary>
        /// <value>The nft deco asset identifier path map.</value>
        private JSONObject NftDecoAssetIdPathMap
        {
            get
            {
                // Same lazy pattern. The model and texture loaders read this nft map together with
                // the deco map, so both get loaded on their first call even when the id is found
                // in the deco map.
                if (nftDecoAssetIdPathMap == null)
                {
                    string jsonFileContent = Resources.Load<TextAsset>(NftDecoAssetIdPathRecordPath).text;
                    nftDecoAssetIdPathMap = JSON.Parse(jsonFileContent).AsObject;
                }
                return nftDecoAssetIdPathMap;
            }
        }

        /// <summary>
        /// Loads the hand made avatar asset from resources by asset path.
        /// </summary>
        /// <param name="handMadeAvatarId">Hand made avatar identifier.</param>
        /// <returns>The hand made avatar asset.</returns>
        public override GameObject LoadHandMadeAvatarAsset(string handMadeAvatarId)
        {
            Debug.Log("[AvatarPrefebAssetProvider::LoadHandMadeAvatarAsset] Hand made avatar id: " + handMadeAvatarId);

            // Returns before the map is touched, so an empty id never triggers loading the
            // handmade map file.
            if (string.IsNullOrEmpty(handMadeAvatarId))
            {
                return null;
            }

            //Check if empty or null
            JSONObject handMadeAvatarIdPathMap = HandMadeAvatarAssetIdPathMap;
            if (handMadeAvatarIdPathMap == null)
            {
                throw new NullReferenceException("HandMadeAvatarAssetIdPathMap is null.");
            }
            // An unknown id throws rather than returning null, so callers must only pass ids
            // listed in the handmade map.
            if (handMadeAvatarIdPathMap.HasKey(handMadeAvatarId) == false)
            {
                throw new System.Collections.Generic.KeyNotFoundException("Key " + handMadeAvatarId + " not in HandMadeAvatarAssetIdPathMap");
            }
            // The map value is a path under Resources, used unchanged as the prefab path. An empty
            // value yields null below.
            string prefabPath = (string)handMadeAvatarIdPathMap[handMadeAvatarId];
            if (string.IsNullOrEmpty(prefabPath))
            {
                return null;
            }

            Debug.Log("[AvatarPrefebAssetProvider::LoadHandMadeAvatarAsset] Path: " + prefabPath);
            GameObject res = Resources.Load<GameObject>(prefabPath);
            return res;
        }

        /// <summary>
        /// Loads the avatar head asset from resources by asset path.
        /// </summary>
        /// <param name="gender">Gender.</param>
        /// <param name="type">Avatar type.</param>
        /// <param name="lod">Lod.</param>
        /// <returns>The avatar head asset.</returns>
        public override GameObject LoadAvatarHeadAsset(AvatarGender gender, AvatarType type, AvatarLod lod)
        {
            Debug.Log("[AvatarPrefebAssetProvider::LoadAvatarHeadAsset] Gender: " + gender.ToString() + ", Type: " + type.ToString() + ", Lod: " + lod.ToString());

            string prefabPath = string.Empty;
            // Stylized and Realistic share the same head prefabs. Any other avatar type, or a
            // NotDefined gender, matches neither branch and leaves the path empty.
            if (gender == AvatarGender.Male && (type == AvatarType.Stylized || type == AvatarType.Realistic))
            {
                // Only Lod1 to Lod3 have a case. AvatarLod.None leaves the path empty, unlike
                // LoadAvatarPartsModelAsset, which treats None as Lod1.
                switch (lod)
                {
                    case AvatarLod.Lod1:
                        prefabPath = MaleAvatarHeadLod1PrefabPath;
                        break;
                    case AvatarLod.Lod2:
                        prefabPath = MaleAvatarHeadLod2PrefabPath;
                        break;
                    case AvatarLod.Lod3:
                        prefabPath = MaleAvatarHeadLod3PrefabPath;
                        break;
                }
            }
            else if (gender == AvatarGender.Female && (type == AvatarType.Stylized || type == AvatarType.Realistic))
            {

                switch (lod)
                {
                    case AvatarLod.Lod1:
                        prefabPath = FemaleAvatarHeadLod1PrefabPath;
                        break;
                    case AvatarLod.Lod2:
                        prefabPath = FemaleAvatarHeadLod2PrefabPath;
                        break;
                    case AvatarLod.Lod3:
                        prefabPath = FemaleAvatarHeadLod3PrefabPath;
                        break;
                }
            }

            Debug.Log("[AvatarPrefebAssetProvider::LoadAvatarHeadAsset] Path: " + prefabPath);
            // The result is null when no prefab exists at the path. No exception is thrown here.
            GameObject res = Resources.Load<GameObject>(prefabPath);
            return res;
        }

        /// <summary>
        /// Gets the default asset identifier.
        /// </summary>
        /// <returns>The default asset identifier.</returns>
        /// <param name="gender">Gender.</param>
        /// <param name="avatarType">Avatar type.</param>
        /// <param name="partsType">Parts type.</param>
        private string GetDefaultAssetId(AvatarGender gender, AvatarType avatarType, AvatarPartsType partsType)
        {
            // Only hand parts have a default id, chosen by gender: Male gives the male hands id,
            // and Female or NotDefined give the female one. Every other part type gets an empty id
            // back.
            if (partsType == AvatarPartsType.Hand)
            {
                return (gender == AvatarGender.Male) ? "hands_male_id_0" : "hands_female_id_0";
            }
            else
            {
                return "";
            }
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
        public override GameObject LoadAvatarPartsModelAsset(string assetId, AvatarGender gender, AvatarType avatarType, AvatarPartsType partsType, AvatarLod lod)
        {
            // A missing id is replaced with the part's default before the lookup. An empty id for
            // a non-hand part therefore still goes on to the map lookup.
            if (string.IsNullOrEmpty(assetId))
            {
                assetId = GetDefaultAssetId(gender, avatarType, partsType);
            }

            string assetPath;

            //Check if path null
            JSONObject decoAssetIdPathMap = DecoAssetIdPathMap;
            JSONObject nftDecoAssetIdPathMap = NftDecoAssetIdPathMap;

            // The deco map is checked first. An id present in both maps resolves as a plain deco
            // asset, and the nft gender step is skipped.
            if (decoAssetIdPathMap != null && decoAssetIdPathMap.HasKey(assetId))
            {
                assetPath = (string)decoAssetIdPathMap[assetId];
                if (string.IsNullOrEmpty(assetPath))
                {
                    return null;
                }
            }
            else if (nftDecoAssetIdPathMap != null && nftDecoAssetIdPathMap.HasKey(assetId))
            {
                // Nft entries point at a folder that holds separate male and female variants of
                // the asset.
                assetPath = (string)nftDecoAssetIdPathMap[assetId];
                if (string.IsNullOrEmpty(assetPath))
                {
                    return null;
                }

                // The file name is appended with no separator, so the map value must already end
                // with one. For example, a value of P/ loads P/gender_deco_id_path.
                TextAsset genderDecoFile = Resources.Load<TextAsset>(assetPath + "gender_deco_id_path");
                if (genderDecoFile == null)
                {
                    Debug.LogError("[AvatarLocalAssetProvider::LoadAvatarPartsModelAsset] gender_deco_id_path file does not exist in: " + assetPath);
                    return null;
                }

                JSONObject genderMetadata = JSON.Parse(genderDecoFile.text).AsObject;

                // Anything other than Male, including NotDefined, selects the female variant.
                string genderIdPath = gender == AvatarGender.Male ? "MaleAssetPath" : "FemaleAssetPath";

                if (genderMetadata.HasKey(genderIdPath) == false)
                {
                    return null;
                }

                string genderSubPath = (string)genderMetadata[genderIdPath];
                if (string.IsNullOrEmpty(genderSubPath))
                {
                    return null;
                }
                else
                {
                    // The gender subpath is appended, so later files are read from P + G. For
                    // example, P/deco_settings becomes P/G/deco_settings when G is G/.
                    assetPath += genderSubPath;
                }
            }
            else
            {
                // An id in neither map throws here. For a non-hand part with no id, this is the
                // outcome, because its default id is empty.
                throw new System.Collections.Generic.KeyNotFoundException("Key " + assetId + " not in PrefabIdPathMap");
            }

            if (string.IsNullOrEmpty(assetPath))
            {
                return null;
            }

            // deco_settings sits directly in the resolved folder, so the folder path again needs a
            // trailing separator.
            TextAsset decoSettingFile = Resources.Load<TextAsset>(assetPath + "deco_settings");
            if (decoSettingFile == null)
            {
                Debug.LogError("deco_settings file does not exist in: " + assetPath);
                return null;
            }

            JSONObject assetSetting = JSON.Parse(decoSettingFile.text).AsObject;

            string lodPrefabPath = "";
            // AvatarLod.None falls back to the Lod1 key. Any LOD value outside these cases leaves
            // the key empty, and then HasKey decides the result.
            switch (lod)
            {
                case AvatarLod.Lod1:
                case AvatarLod.None:
                    lodPrefabPath = "ModelLod1Path";
                    break;
                case AvatarLod.Lod2:
                    lodPrefabPath = "ModelLod2Path";
                    break;
                case AvatarLod.Lod3:
                    lodPrefabPath = "ModelLod3Path";
                    break;
            }

            if (assetSetting == null)
            {
                throw new NullReferenceException("assetSettings is null.");
            }
            // The exception message names the asset id, not the missing LOD key, so check
            // deco_settings for the ModelLodNPath entry when this fires.
            if (assetSetting.HasKey(lodPrefabPath) == false)
            {
                throw new System.Collections.Generic.KeyNotFoundException("Key " + assetId + " not in asset settings");
            }

            // The settings value is relative to the resolved folder. For example, P/G/ plus a
            // value of model_lod2 loads P/G/model_lod2.
            string resPath = assetPath + (string)assetSetting[lodPrefabPath];
            if (string.IsNullOrEmpty(resPath))
            {
                return null;
            }
            GameObject res = Resources.Load<GameObject>(resPath);
            return res;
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
        public override Texture2D LoadAvatarPartsTextureAsset(string assetId, AvatarGender gender, AvatarType avatarType, AvatarPartsType partsType, AvatarBodyPartTextureType textureType, int textureIndex = -1)
        {
            // Id resolution up to deco_settings mirrors LoadAvatarPartsModelAsset: the default id,
            // deco map first, then nft map with a gender folder, and the same throws and nulls.
            if (string.IsNullOrEmpty(assetId))
            {
                assetId = GetDefaultAssetId(gender, avatarType, partsType);
            }

            string assetPath;

            //Check if path null
            JSONObject decoAssetIdPathMap = DecoAssetIdPathMap;
            JSONObject nftDecoAssetIdPathMap = NftDecoAssetIdPathMap;

            if (decoAssetIdPathMap != null && decoAssetIdPathMap.HasKey(assetId))
            {
                assetPath = (string)decoAssetIdPathMap[assetId];
                if (string.IsNullOrEmpty(assetPath))
                {
                    return null;
                }
            }
            else if (nftDecoAssetIdPathMap != null && nftDecoAssetIdPathMap.HasKey(assetId))
            {
                assetPath = (string)nftDecoAssetIdPathMap[assetId];
                if (string.IsNullOrEmpty(assetPath))
                {
                    return null;
                }

                TextAsset genderDecoFile = Resources.Load<TextAsset>(assetPath + "gender_deco_id_path");
                if (genderDecoFile == null)
                {
                    Debug.LogError("[AvatarLocalAssetProvider::LoadAvatarPartsTextureAsset] gender_deco_settings file does not exist in: " + assetPath);
                    return null;
                }

                JSONObject genderMetadata = JSON.Parse(genderDecoFile.text).AsObject;

                string genderIdPath = gender == AvatarGender.Male ? "MaleAssetPath" : "FemaleAssetPath";

                if (genderMetadata.HasKey(genderIdPath) == false)
                {
                    return null;
                }

                string genderSubPath = (string)genderMetadata[genderIdPath];
                if (string.IsNullOrEmpty(genderSubPath))
                {
                    return null;
                }
                else
                {
                    assetPath += genderSubPath;
                }
            }
            else
            {
                // As in the model loader, an id found in neither map throws. A missing texture
                // entry further down only returns null.
                throw new System.Collections.Generic.KeyNotFoundException("Key " + assetId + " not in PrefabIdPathMap");
            }

            if (string.IsNullOrEmpty(assetPath))
            {
                return null;
            }

            TextAsset decoSettingFile = Resources.Load<TextAsset>(assetPath + "deco_settings");
            if (decoSettingFile == null)
            {
                Debug.LogError("deco_settings file does not exist in: " + assetPath);
                return null;
            }
            JSONObject assetSetting = JSON.Parse(decoSettingFile.text).AsObject;

            string texturePath = "";
            // Maps the texture type to a key in deco_settings. Any other type leaves the key
            // empty, and the HasKey check below decides the result.
            switch (textureType)
            {
                case AvatarBodyPartTextureType.AlbedoMap:
                    texturePath = "AlbedoMapPath";
                    break;
                case AvatarBodyPartTextureType.SkinMask:
                    texturePath = "SkinMaskPath";
                    break;
                case AvatarBodyPartTextureType.ColorMask:
                    // Index 1 uses the unnumbered key, so a part's first color mask is
                    // ColorMaskPath. Index 2 gives ColorMask2Path and index 3 gives
                    // ColorMask3Path.
                    if (textureIndex == 1)
                    {
                        texturePath = "ColorMaskPath";
                    }
                    else
                    {
                        // With the default index of -1, the key becomes ColorMask-1Path.
                        texturePath = "ColorMask" + textureIndex + "Path";
                    }
                    break;
                case AvatarBodyPartTextureType.PatternAlbedoMap:
                    // Pattern keys are always numbered. Index 0 gives PatternAlbedoMap0Path, and
                    // the default -1 gives PatternAlbedoMap-1Path.
                    texturePath = "PatternAlbedoMap" + textureIndex.ToString() + "Path";
                    break;
            }

            // A missing texture entry returns null instead of throwing, unlike a missing LOD entry
            // in the model loader. Parts may therefore omit texture kinds they do not use.
            if (assetSetting == null || assetSetting.HasKey(texturePath) == false)
            {
                return null;
            }

            string resPath = assetPath + (string)assetSetting[texturePath];
            if (string.IsNullOrEmpty(resPath))
            {
                return null;
            }

            Texture2D res = Resources.Load<Texture2D>(resPath);
            if (res != null)
            {
                // The loaded texture is renamed to its relative settings value, so callers see
                // that value as its name rather than the Resources object's own name.
                res.name = (string)assetSetting[texturePath];
            }
            return res;
        }

        /// <summary>
        /// Loads the avatar texture asset from resources by asset path.
        /// </summary>
        /// <param name="assetId">Asset identifier.</param>
        /// <returns>The avatar texture asset.</returns>
        public override Texture2D LoadAvatarTextureAsset(string assetId)
        {
            //Check if empty or null
            JSONObject textureIdPathMap = TextureIdPathMap;
            // Unlike the part loaders, this loader uses only the texture map. There is no
            // deco_settings or gender step.
            if (textureIdPathMap == null)
            {
                throw new NullReferenceException("TextureIdPathMap is null.");
            }
            // An empty or unknown id returns null here, whereas the handmade and icon loaders
            // throw on an unknown id.
            if (string.IsNullOrEmpty(assetId) || textureIdPathMap.HasKey(assetId) == false)
            {
                return null;
            }
            string texturePath = (string)textureIdPathMap[assetId];

            // The map value is used directly as the Resources path for the texture.
            if (string.IsNullOrEmpty(texturePath) == false)
            {
                return Resources.Load<Texture2D>(texturePath);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// This method will return the root of renderers from avatar parts
        /// </summary>
        /// <param name="partsGo">avatar parts</param>
        /// <returns>Root of renderer</returns>
        public override Transform GetAvatarPartsRenderersRoot(GameObject partsGo)
        {
            // The parts object must carry a ModelPrefabStructureMarker. Its rendererRoot field is
            // returned as is, so the marker's setup decides which transform is used.
            VRAvatar.Model.ModelPrefabStructureMarker marker = partsGo.GetComponent<VRAvatar.Model.ModelPrefabStructureMarker>();
            return marker.rendererRoot;
        }

        /// <summary>
        /// Loads the PrimaryEyeball Albedo texture asset.
        /// </summary>
        /// <returns>The avatar parts texture asset.</returns>
        public override Texture2D LoadEyeballAlbedoTexture()
        {
            // These four loaders use fixed paths with no id lookup, so every part shares the same
            // eyeball, lip and oral textures.
            return Resources.Load<Texture2D>(EyeballAlbedoTexturePath);
        }

        /// <summary>
        /// Loads the DefaultEyeballColorMaskTexture asset.
        /// </summary>
        /// <returns>The avatar parts texture asset.</returns>
        public override Texture2D LoadEyeballColorMaskTexture()
        {
            return Resources.Load<Texture2D>(EyeballColorMaskTexturePath);
        }

        /// <summary>
        /// Loads the DefaultLipColorMaskTexture asset.
        /// </summary>
        /// <returns>The avatar parts texture asset.</returns>
        public override Texture2D LoadLipColorMaskTexture()
        {
            return Resources.Load<Texture2D>(LipColorMaskTexturePath);
        }

        /// <summary>
        /// Loads the DefaultOralColorMaskTexture asset.
        /// </summary>
        /// <returns>The avatar parts texture asset.</returns>
        public override Texture2D LoadOralColorMaskTexture()
        {
            return Resources.Load<Texture2D>(OralColorMaskTexturePath);
        }

        /// <summary>
        /// Loads the avatar parts icon from resources by asset path.
        /// </summary>
        /// <param name="assetId">Asset identifier.</param>
        /// <returns>The avatar icon texture asset</returns>
        public override Sprite LoadAvatarPartsIcon(string assetId, string iconCustomizationString = "")
        {
            // An empty id returns null before the deco map is loaded.
            if (string.IsNullOrEmpty(assetId))
            {
                return null;
            }

            //Check if empty or null
            JSONObject decoIdPathMap = DecoAssetIdPathMap;
            // Only the deco map is searched. Nft ids are not in it and throw below, so they need
            // LoadNftAvatarPartsIcon instead.
            if (decoIdPathMap == null)
            {
                throw new NullReferenceException("DecoAssetIdPathMap is null.");
            }
            if (decoIdPathMap.HasKey(assetId) == false)
            {
                throw new System.Collections.Generic.KeyNotFoundException("Key " + assetId + " not in DecoAssetIdPathMap");
            }

            string assetPath = (string)decoIdPathMap[assetId];
            if (string.IsNullOrEmpty(assetPath))
            {
                return null;
            }

            // deco_settings is read from the mapped folder directly, with no gender subfolder.
            TextAsset decoSettingFile = Resources.Load<TextAsset>(assetPath + "deco_settings");
            if (decoSettingFile == null)
            {
                Debug.LogError("deco_settings file does not exist in: " + assetPath);
                return null;
            }

            JSONObject assetSetting = JSON.Parse(decoSettingFile.text).AsObject;
            string iconPath = "";
            // A customization string picks a variant key. For example, the string red gives
            // IconPath_red, while an empty string gives IconPath.
            if (string.IsNullOrEmpty(iconCustomizationString))
            {
                iconPath = "IconPath";
            }
            else
            {
                iconPath = "IconPath_" + iconCustomizationString;
            }

            // A missing icon entry returns null, so an unknown customization variant yields no
            // sprite rather than the default icon.
            if (assetSetting == null || assetSetting.HasKey(iconPath) == false)
            {
                return null;
            }

            // The icon path is relative to the asset folder, in the same way as model and texture
            // paths.
            string resPath = assetPath + (string)assetSetting[iconPath];

            if (string.IsNullOrEmpty(resPath))
            {
                return null;
            }

            Sprite res = Resources.Load<Sprite>(resPath);

            return res;
        }

        /// <summary>
        /// Loads the NFT avatar parts icon from resources by asset path.
        /// </summary>
        /// <param name="assetId">Asset identifier.</param>
        /// <param name="gender">Gender.</param>
        /// <param name="iconCustomizationString">Icon customization string.</param>
        /// <returns>Icon sprite.</returns>
        public override Sprite LoadNftAvatarPartsIcon(string assetId, AvatarGender gender, string iconCustomizationString = "")
        {
            if (string.IsNullOrEmpty(assetId))
            {
                return null;
            }

            // Nft icons follow the same folder chain as the nft branch of the part loaders, but
            // here the nft map is required, and a missing key throws.
            JSONObject nftDecoIdPathMap = NftDecoAssetIdPathMap;
            if (nftDecoIdPathMap == null)
            {
                throw new NullReferenceException("NftDecoAssetIdPathMap is null.");
            }
            if (nftDecoIdPathMap.HasKey(assetId) == false)
            {
                throw new System.Collections.Generic.KeyNotFoundException("Key " + assetId + " not in NftDecoAssetIdPathMap");
            }

            string assetPath = (string)nftDecoIdPathMap[assetId];

            // The path is logged before the empty check, so an empty mapping still appears in the
            // log.
            Debug.Log("[AvatarLocalAssetProvider::LoadNftAvatarPartsIcon] assetPath: " + assetPath);

            if (string.IsNullOrEmpty(assetPath))
            {
                return null;
            }

            TextAsset genderDecoFile = Resources.Load<TextAsset>(assetPath + "gender_deco_id_path");
            if (genderDecoFile == null)
            {
                Debug.LogError("[AvatarLocalAssetProvider::LoadNftAvatarPartsIcon] gender_deco_settings file does not exist in: " + assetPath);
                return null;
            }

            JSONObject genderAssetSettings = JSON.Parse(genderDecoFile.text).AsObject;
            // This throws when the gender file parses to no object. The model and texture loaders
            // have no such check.
            if (genderAssetSettings == null)
            {
                throw new NullReferenceException("genderAssetSettings is null.");
            }

            // Anything other than Male, including NotDefined, selects the female variant.
            string genderKey = gender == AvatarGender.Male ? "MaleAssetPath" : "FemaleAssetPath";

            Debug.Log("[AvatarLocalAssetProvider::LoadNftAvatarPartsIcon] genderKey: " + genderKey);

            // A missing gender key throws here, whereas the model and texture loaders return null
            // in the same case.
            if (genderAssetSettings.HasKey(genderKey) == false)
            {
                throw new System.Collections.Generic.KeyNotFoundException("Key " + genderKey + " not in NftPrefabIdPathMap");
            }

            string genderAssetPath = (string)genderAssetSettings[genderKey];

            Debug.Log("[AvatarLocalAssetProvider::LoadNftAvatarPartsIcon] genderAssetPath: " + genderAssetPath);

            if (string.IsNullOrEmpty(genderAssetPath))
            {
                return null;
            }

            // deco_settings is read from the gender variant's folder, so icons come from the male
            // or female variant rather than the shared folder.
            TextAsset decoSettingFile = Resources.Load<TextAsset>(assetPath + genderAssetPath + "deco_settings");
            if (decoSettingFile == null)
            {
                Debug.LogError("[AvatarLocalAssetProvider::LoadNftAvatarPartsIcon] deco_settings file does not exist in: " + assetPath + genderAssetPath);
                return null;
            }

            JSONObject assetSetting = JSON.Parse(decoSettingFile.text).AsObject;
            string iconPath = "";
            if (string.IsNullOrEmpty(iconCustomizationString))
            {
                iconPath = "IconPath";
            }
            else
            {
                iconPath = "IconPath_" + iconCustomizationString;
            }

            if (assetSetting == null || assetSetting.HasKey(iconPath) == false)
            {
                return null;
            }

            // The sprite path joins all three parts. For example, P/ plus G/ plus icon loads
            // P/G/icon.
            string resPath = assetPath + genderAssetPath + (string)assetSetting[iconPath];

            Debug.Log("[AvatarLocalAssetProvider::LoadNftAvatarPartsIcon] resPath: " + resPath);

            if (string.IsNullOrEmpty(resPath))
            {
                Debug.LogError("[AvatarLocalAssetProvider::LoadNftAvatarPartsIcon] resPath is null or empty.");
                return null;
            }

            Sprite res = Resources.Load<Sprite>(resPath);

            return res;
        }

        /// <summary>
        /// Loads the NFT part decoration data.
        /// </summary>
        /// <param name="assetId">Asset identifier.</param>
        /// <param name="gender">Gender.</param>
        /// <returns>Decoration data.</returns>
        public override PartDecorationData[] LoadNftPartDecorationData(string assetId, AvatarGender gender)
        {
            // An empty id returns null before the nft map is loaded.
            if (string.IsNullOrEmpty(assetId))
            {
                return null;
            }

            JSONObject nftDecoIdPathMap = NftDecoAssetIdPathMap;
            if (nftDecoIdPathMap == null)
            {
                throw new NullReferenceException("NftDecoAssetIdPathMap is null.");
            }
            // Only nft ids are accepted. An id known only to the deco map throws here.
            if (nftDecoIdPathMap.HasKey(assetId) == false)
            {
                throw new System.Collections.Generic.KeyNotFoundException("Key " + assetId + " not in NftPrefabIdPathMap");
            }

            string assetPath = (string)nftDecoIdPathMap[assetId];

            Debug.Log("[AvatarLocalAssetProvider::LoadNftPartDecorationData] assetPath: " + assetPath);

            if (string.IsNullOrEmpty(assetPath))
            {
                return null;
            }

            TextAsset genderDecoFile = Resources.Load<TextAsset>(assetPath + "gender_deco_id_path");
            if (genderDecoFile == null)
            {
                Debug.LogError("[AvatarLocalAssetProvider::LoadNftPartDecorationData] gender_deco_settings file does not exist in: " + assetPath);
                return null;
            }

            // Unlike LoadNftAvatarPartsIcon, there is no null check on the parsed gender file
            // before HasKey is called on it.
            JSONObject genderAssetSettings = JSON.Parse(genderDecoFile.text).AsObject;
            string genderKey = gender == AvatarGender.Male ? "MaleAssetPath" : "FemaleAssetPath";

            Debug.Log("[AvatarLocalAssetProvider::LoadNftPartDecorationData] genderKey: " + genderKey);

            // A missing gender key throws, matching LoadNftAvatarPartsIcon.
            if (genderAssetSettings.HasKey(genderKey) == false)
            {
                throw new System.Collections.Generic.KeyNotFoundException("Key " + genderKey + " not in NftPrefabIdPathMap");
            }

            string genderAssetPath = (string)genderAssetSettings[genderKey];

            Debug.Log("[AvatarLocalAssetProvider::LoadNftPartDecorationData] genderAssetPath: " + genderAssetPath);

            if (string.IsNullOrEmpty(genderAssetPath))
            {
                return null;
            }

            // Settings come from the gender variant folder, so the male and female variants can
            // carry different decoration data.
            TextAsset decoSettingFile = Resources.Load<TextAsset>(assetPath + genderAssetPath + "deco_settings");
            if (decoSettingFile == null)
            {
                Debug.LogError("[AvatarLocalAssetProvider::LoadNftPartDecorationData] deco_settings file does not exist in: " + assetPath + genderAssetPath);
                return null;
            }

            JSONObject assetSetting = JSON.Parse(decoSettingFile.text).AsObject;
            // A missing DecoData entry is logged and returns null instead of throwing.
            if (assetSetting == null || assetSetting.HasKey("DecoData") == false)
            {
                Debug.LogError("[AvatarLocalAssetProvider::LoadNftPartDecorationData] No DecoData key.");
                return null;
            }

            // The DecoData value names a JSON text asset relative to the variant folder. For
            // example, P/ plus G/ plus deco gives P/G/deco.
            string decoDataPath = assetPath + genderAssetPath + (string)assetSetting["DecoData"];

            Debug.Log("[AvatarLocalAssetProvider::LoadNftAvatarPartsIcon] decoDataPath: " + decoDataPath);

            if (string.IsNullOrEmpty(decoDataPath))
            {
                Debug.LogError("[AvatarLocalAssetProvider::LoadNftPartDecorationData] decoDataPath is null or empty.");
                return null;
            }

            // The text asset is deserialized with Newtonsoft Json.NET into PartDecorationData
            // entries. The Resources.Load result is not checked, so a missing file fails when
            // .text is read.
            return JsonConvert.DeserializeObject<PartDecorationData[]>(Resources.Load<TextAsset>(decoDataPath).text);
        }
    }
}
