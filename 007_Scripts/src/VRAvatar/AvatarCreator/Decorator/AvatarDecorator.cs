/*
 * Builds and dresses an avatar at runtime: part models are loaded from one of three asset
 * providers, their LOD meshes merged and rebound to the avatar skeleton, and their renderers added
 * to the avatar's LODGroup. Each part then gets a texture composited on the GPU from albedo, skin
 * mask, color masks, patterns and colors, and all part materials use AvatarShader.
 * GenerateAllParts runs hand, upper body, lower body, feet, glasses and hair, then body blend
 * shapes, yielding a frame between steps. InitializeAssetProvider and InitAvatarTypeDecorator must
 * run first, because most methods read the provider fields and hair and glasses look up the
 * per-type decorator dictionary. The two eyeball textures are cached on this component and reused
 * by every SetEyesColor call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using VRAvatar.AvatarCreator.AssetProvider;
using VRAvatar.AvatarData;
using UnityEngine;

namespace VRAvatar.AvatarCreator.Decorator
{
    public class AvatarDecorator : MonoBehaviour
    {
        /// <summary>
        /// Read only by the icon and decoration-data loaders at the end of the class, so those
        /// always go through the local provider whatever source the avatar was built from.
        /// </summary>
        private const AssetSource defaultAssetSource = AssetSource.Local;

        /// <summary>
        /// Filled by InitAvatarTypeDecorator with one entry per AvatarType. SetHair, SetGlasses and
        /// SetHairColor index it by avatarBase.Type, so an avatar whose type has no entry makes
        /// those calls throw KeyNotFoundException.
        /// </summary>
        private Dictionary<AvatarType, AvatarDecoratorByType> avatarDecoratorByTypeDict = new Dictionary<AvatarType, AvatarDecoratorByType>();
        /// <summary>
        /// All three providers stay null until InitializeAssetProvider is called;
        /// GetCorrespondingAssetProvider hands them out unchecked, and only a few callers test the
        /// result for null.
        /// </summary>
        private AvatarAssetProvider localAssetProvider;
        private AvatarAssetProvider assetBundleAssetProvider;
        private AvatarAssetProvider nftAssetProvider;

        /// <summary>
        /// Loaded lazily on the first SetEyesColor call and kept for this component's lifetime, so
        /// later eye color changes only regenerate the tinted texture.
        /// </summary>
        private Texture2D eyeballAlbedoTexture;
        private Texture2D eyeballColorMask;

        /// <summary>
        /// The head shape name is looked up as is. The three body shape names are prefixed per
        /// part, so the upper body looks for "Upper.BodyType_Fat" and the lower body for
        /// "Lower.BodyType_Fat".
        /// </summary>
        private readonly string headFatThinBlendshapeName = "Wolf3D.Face_Chubby";
        private readonly string bodyTypeFatBlendshapeName = "BodyType_Fat";
        private readonly string bodyTypeSkinnyBlendshapeName = "BodyType_Skinny";
        private readonly string bodyTypeStrongBlendshapeName = "BodyType_Strong";

        /// <summary>
        /// Only stores the references. Calling it again swaps providers for later calls but does
        /// not touch parts already built.
        /// </summary>
        public void InitializeAssetProvider(AvatarAssetProvider localAssetProvider, AvatarAssetProvider assetBundleAssetProvider, AvatarAssetProvider nftAssetProvider)
        {
            this.localAssetProvider = localAssetProvider;
            this.assetBundleAssetProvider = assetBundleAssetProvider;
            this.nftAssetProvider = nftAssetProvider;
        }

        /// <summary>
        /// Adds one decorator component per avatar type to this GameObject. A second call adds
        /// another RealisticAvatarDecorator and then throws ArgumentException from Dictionary.Add,
        /// because the key already exists.
        /// </summary>
        public void InitAvatarTypeDecorator()
        {
            RealisticAvatarDecorator realisticAvatarDecorator = this.gameObject.AddComponent<RealisticAvatarDecorator>();
            avatarDecoratorByTypeDict.Add(AvatarType.Realistic, realisticAvatarDecorator);
            StylizedAvatarDecorator stylizedAvatarDecorator = this.gameObject.AddComponent<StylizedAvatarDecorator>();
            avatarDecoratorByTypeDict.Add(AvatarType.Stylized, stylizedAvatarDecorator);
        }

        /// <summary>
        /// Get the correct AvatarAssetProvider in current state.
        /// </summary>
        /// <returns>A AvatarAssetProvider.</returns>
        public AvatarAssetProvider GetCorrespondingAssetProvider(AssetSource assetSource)
        {
            // Maps the requested source to its stored provider. The result may be null if
            // InitializeAssetProvider was never called or was given null for that source.
            switch (assetSource)
            {
                case AssetSource.Local:
                    return localAssetProvider;
                case AssetSource.AssetBundle:
                    return assetBundleAssetProvider;
                case AssetSource.Nft:
                    return nftAssetProvider;
                default:
                    break;
            }

            // Any AssetSource value not handled by the switch falls back to the local provider
            // rather than failing.
            return localAssetProvider;
        }
        /// <summary>
        /// Generate avatar parts
        /// </summary>
        /// <param name="assetId">Avatar parts asset ID</param>
        /// <param name="avatarBase">Current AvatarBase</param>
        /// <param name="gender">Avatar gender</param>
        /// <param name="generateLod">Generate LOD type of avatar parts</param>
        /// <param name="type">Avatar type</param>
        /// <param name="partsType">Avatar parts type</param>
        /// <param name="assetProvider">Asset Provider</param>
        /// <returns>Renderers root game object</returns>
        public Transform GenerateAvatarPartsById(
            string assetId, 
            AvatarBase avatarBase, 
            AvatarGender gender, 
            AvatarGenerateLod generateLod, 
            AvatarType type,
            AvatarPartsType partsType,
            AvatarAssetProvider assetProvider)
        {

            // Collects one instantiated model per requested LOD level, in the order Lod1, Lod2,
            // Lod3, so the first entry becomes the merge target below.
            List<GameObject> lodModels = new List<GameObject>();

            // The first child of HeadModelRoot must carry a SkinnedMeshRenderer. It is passed to
            // RebindBoneToTarget together with ModelRoot when the new part's renderers are
            // rebound.
            SkinnedMeshRenderer hipBoneSkinnedMeshRenderer = avatarBase.HeadModelRoot.GetChild(0).GetComponent<SkinnedMeshRenderer>();

            // generateLod is a flag set, so each level is tested on its own. For example,
            // Lod1|Lod3 loads two models and skips Lod2. A level whose asset comes back null is
            // skipped with no error.
            if ((generateLod & AvatarGenerateLod.Lod1) != 0)
            {
                GameObject lod1Asset = assetProvider.LoadAvatarPartsModelAsset(assetId, gender, type, partsType, AvatarLod.Lod1);
                if (lod1Asset != null)
                {
                    GameObject lod1 = UnityEngine.Object.Instantiate(lod1Asset);
                    lodModels.Add(lod1);
                    Debug.Log("[AvatarDecorator::GenerateAvatarPartsById] Load LOD1");
                }
            }

            if ((generateLod & AvatarGenerateLod.Lod2) != 0)
            {
                GameObject lod2Asset = assetProvider.LoadAvatarPartsModelAsset(assetId, gender, type, partsType, AvatarLod.Lod2);
                if (lod2Asset != null)
                {
                    GameObject lod2 = UnityEngine.Object.Instantiate(lod2Asset);
                    lodModels.Add(lod2);
                    Debug.Log("[AvatarDecorator::GenerateAvatarPartsById] Load LOD2");
                }
            }

            if ((generateLod & AvatarGenerateLod.Lod3) != 0)
            {
                GameObject lod3Asset = assetProvider.LoadAvatarPartsModelAsset(assetId, gender, type, partsType, AvatarLod.Lod3);
                if (lod3Asset != null)
                {
                    GameObject lod3 = UnityEngine.Object.Instantiate(lod3Asset);
                    lodModels.Add(lod3);
                    Debug.Log("[AvatarDecorator::GenerateAvatarPartsById] Load LOD3");
                }
            }

            // Only when no LOD flag is set at all is the single AvatarLod.None model loaded. If
            // flags were set but every LOD load returned null, there is no fallback to None and
            // the method returns null below.
            if (generateLod == 0)
            {
                GameObject noneLodAsset = assetProvider.LoadAvatarPartsModelAsset(assetId, gender, type, partsType, AvatarLod.None);
                if (noneLodAsset != null)
                {
                    GameObject noneLod = UnityEngine.Object.Instantiate(noneLodAsset);
                    lodModels.Add(noneLod);
                    Debug.Log("[AvatarDecorator::GenerateAvatarPartsById] Load None");
                }
            }

            // Nothing loaded means no part. Every caller checks for null before coloring, so a
            // missing asset leaves the part unbuilt rather than throwing here.
            if (lodModels.Count == 0)
            {
                return null;
            }
            else if (lodModels.Count > 1)
            {
                // The first SkinnedMeshRenderer of the first LOD model receives the mesh data of
                // every other loaded LOD through MergeMeshLod. Each merged instance is then
                // destroyed, and Object.Destroy takes effect at the end of the frame. With Lod1
                // and Lod2 loaded, Lod2's renderer is merged into Lod1's and the Lod2 instance is
                // destroyed.
                SkinnedMeshRenderer smr1 = lodModels[0].transform.GetComponentsInChildren<SkinnedMeshRenderer>()[0];
                for (int i = 1; i < lodModels.Count; ++i)
                {
                    GameObject n = lodModels[i];
                    SkinnedMeshRenderer smr2 = n.transform.GetComponentsInChildren<SkinnedMeshRenderer>()[0];
                    AvatarCreatorUtils.MergeMeshLod(smr1, smr2);
                    UnityEngine.Object.Destroy(n);
                }
            }

            // The provider decides which transform inside the merged model holds the renderers.
            // That transform is what gets rebound, registered and returned.
            Transform rendererRoot = assetProvider.GetAvatarPartsRenderersRoot(lodModels[0]);

            AvatarCreatorUtils.RebindBoneToTarget(avatarBase.ModelRoot, hipBoneSkinnedMeshRenderer, rendererRoot);

            // Destroy removes the instantiated model and its children at the end of the frame. The
            // returned rendererRoot survives only if it is no longer under this model by then.
            UnityEngine.Object.Destroy(lodModels[0].gameObject);

            // Records the part root on the avatar and adds its renderers to the avatar's LOD
            // levels. Hair and glasses, which are loaded by the per-type decorators, call this
            // separately.
            AddRenderersToLODGroup(avatarBase, partsType, rendererRoot);

            return rendererRoot;
        }

        /// <summary>
        /// Registers rendererRoot as the part's root, then appends one renderer to every LOD level
        /// of the LODGroup on ModelRoot. Level i takes child i of rendererRoot, or the last child
        /// when there are fewer children than levels. With three levels and two children, LOD0 gets
        /// child 0 while LOD1 and LOD2 both get child 1. rendererRoot must have at least one child,
        /// and the existing renderers of each level are kept.
        /// </summary>
        private void AddRenderersToLODGroup(AvatarBase avatarBase, AvatarPartsType partsType, Transform rendererRoot)
        {
            avatarBase.SetModelRootForAvatarParts(partsType, rendererRoot);

            // Assign renderer to LODGroup
            LODGroup lodGroup = avatarBase.ModelRoot.gameObject.GetComponent<LODGroup>();
            // GetLODs returns a copy of the LOD array, so the edits below only take effect through
            // the SetLODs call after the loop.
            LOD[] lods = lodGroup.GetLODs();
            for (int lodIndex = 0; lodIndex < lods.Length; ++lodIndex)
            {
                List<Renderer> rendererLod = new List<Renderer>(lods[lodIndex].renderers);
                Transform lodRoot = lodIndex < rendererRoot.childCount ? rendererRoot.GetChild(lodIndex) : rendererRoot.GetChild(rendererRoot.childCount - 1);
                rendererLod.Add(lodRoot.GetComponent<Renderer>());
                lods[lodIndex].renderers = rendererLod.ToArray();
            }

            lodGroup.SetLODs(lods);
        }

        /// <summary>
        /// Remove AvatarParts
        /// </summary>
        /// <param name="avatarBase">The avatar object</param>
        /// <param name="partsType">Parts type that need to remove</param>
        private void RemoveAvatarParts(AvatarBase avatarBase, AvatarPartsType partsType)
        {
            // Clears whatever root is registered for the part type by passing null. SetHair and
            // SetGlasses call this before loading a replacement.
            avatarBase.SetModelRootForAvatarParts(partsType, null);
        }
        
        /// <summary>
        /// A coroutine: each part is built in its own frame through the yield return null between
        /// steps. Every Set call resolves its provider again from assetSource. Blend shapes are
        /// applied last because they read the UpperBody and LowerBody roots that SetUpperbody and
        /// SetLowerbody register. finishCallback may be null.
        /// </summary>
        public IEnumerator GenerateAllParts(VRAvatarData avatarData, AvatarBase avatarBase, AvatarGenerateLod generateLod, AssetSource assetSource, Action<AvatarBase> finishCallback)
        {
            AvatarAssetProvider assetProvider = GetCorrespondingAssetProvider(assetSource);
            AvatarType type = avatarBase.Type;
            VRAvatarModelData modelData = avatarData.ModelData.CustomizationData;
            AvatarGender gender = (AvatarGender)modelData.gender;

            SetHand(avatarBase, modelData, assetSource);
            yield return null;

            SetUpperbody(avatarBase, modelData, assetSource);
            yield return null;

            SetLowerbody(avatarBase, modelData, assetSource);
            yield return null;

            SetFeet(avatarBase, modelData, assetSource);
            yield return null;

            SetGlasses(avatarBase, modelData, assetSource);
            yield return null;

            SetHair(avatarBase, modelData, assetSource);
            yield return null;

            SetFatThinAndMuscleRateFromData(avatarBase, modelData);
            yield return null;

            finishCallback?.Invoke(avatarBase);
        }

        /// <summary>
        /// Always uses the local provider, whatever source built the rest of the avatar, and
        /// returns early with an error log if that provider is missing.
        /// </summary>
        public void SetEyesColor(AvatarBase avatarBase, VRAvatarModelData avatarModelData)
        {
            Renderer avatarLeftEyeIengine = avatarBase.LeftEyeRenderer;
            Renderer avatarRightEyeIengine = avatarBase.RightEyeRenderer;

            AvatarAssetProvider assetProvider = GetCorrespondingAssetProvider(AssetSource.Local);
            if (assetProvider == null) 
            {
                Debug.LogError("[AvatarDecorator::SetEyesColor] Local AvatarAssetProvider not found!");
                return;
            }

            // The eye color from the model data tints the cached albedo through the cached mask. A
            // new eyeball texture is generated on every call.
            Color eyeColor = AvatarCreatorUtils.GetColor(avatarModelData.eyeColor);
            if (this.eyeballAlbedoTexture == null)
            {
                this.eyeballAlbedoTexture = assetProvider.LoadEyeballAlbedoTexture();
            }
            if (this.eyeballColorMask == null)
            {
                this.eyeballColorMask = assetProvider.LoadEyeballColorMaskTexture();
            }
            
            Texture2D eyeTexture = AvatarTextureUtils.GenerateEyeBallTexture(this.eyeballAlbedoTexture, this.eyeballColorMask, eyeColor);

            // On failure the eyes keep their previous texture and nothing is added to
            // AllTexturesOnAvatar.
            if(eyeTexture == null)
            {
                Debug.LogError("[AvatarDecorator::SetEyesColor] GenerateEyeBallTexture failed!");
                return;
            }

            eyeTexture.name = "AvatarEyeBallTexture";

            // Both eyes share one generated texture object. Reading Renderer.material gives each
            // renderer its own material instance. The same texture is added to AllTexturesOnAvatar
            // twice, once per eye.
            avatarLeftEyeIengine.material.mainTexture = eyeTexture;
            avatarRightEyeIengine.material.mainTexture = eyeTexture;
            avatarBase.AllTexturesOnAvatar.Add(avatarLeftEyeIengine.material.mainTexture);
            avatarBase.AllTexturesOnAvatar.Add(avatarRightEyeIengine.material.mainTexture);
            avatarLeftEyeIengine.material.shader = AvatarCreatorUtils.AvatarShader;
            avatarRightEyeIengine.material.shader = AvatarCreatorUtils.AvatarShader;
        }

        /// <summary>
        /// Builds the upper body model from upperBodyStyle at the LOD set stored on the avatar,
        /// then colors all of its renderers. If no model loaded, nothing is colored.
        /// </summary>
        public void SetUpperbody(AvatarBase avatarBase, VRAvatarModelData modelData, AssetSource assetSource = AssetSource.Local)
        {
            AvatarAssetProvider assetProvider = GetCorrespondingAssetProvider(assetSource);
            Transform upperbodyRendersRoot = GenerateAvatarPartsById(modelData.upperBodyStyle, avatarBase, (AvatarGender)modelData.gender, avatarBase.GeneratedLod, avatarBase.Type, AvatarPartsType.UpperBody, assetProvider);

            if (upperbodyRendersRoot != null)
            {
                Renderer[] upperbodyRenderers = upperbodyRendersRoot.GetComponentsInChildren<Renderer>();
                SetUpperbodyColor(avatarBase, modelData, upperbodyRenderers, assetSource);
            }
        }

        /// <summary>
        /// Composites one upper body texture and assigns it to the given renderers. SetSkinColor
        /// also calls this with renderers found by name, to recolor without rebuilding the model.
        /// Only Stylized and Realistic avatars are accepted.
        /// </summary>
        private void SetUpperbodyColor(AvatarBase avatarBase, VRAvatarModelData avatarModelData, Renderer[] upperbodyRenderers, AssetSource assetSource = AssetSource.Local)
        {
            if (avatarBase.Type != AvatarType.Stylized && avatarBase.Type != AvatarType.Realistic)
            {
                Debug.LogError("[AvatarDecorator::SetUpperbodyColor] SetUpperbodyColor does not support the type of avatar: " + avatarBase.Type.ToString());
                return;
            }
            string upperbodyId = avatarModelData.upperBodyStyle;
            string upperbodyColorString = avatarModelData.upperBodyColor;
            string upperbodyColor2String = avatarModelData.upperBodyColor2;
            string upperbodyPatternStyle = avatarModelData.upperBodyPatternStyle;
            string upperbodyPatternStyle2 = avatarModelData.upperBodyPatternStyle2;

            string skinString = avatarModelData.skinColor;

            // Four source maps are loaded for the style id: albedo, skin mask, and color masks 1
            // and 2. Color mask 3 and pattern 3 are never loaded and stay null, and color 3 stays
            // white.
            AvatarAssetProvider assetProvider = GetCorrespondingAssetProvider(assetSource);

            // Real textures
            Texture2D upperbodyTexture = assetProvider.LoadAvatarPartsTextureAsset(upperbodyId, (AvatarGender)avatarModelData.gender, avatarBase.Type, AvatarPartsType.UpperBody, AvatarBodyPartTextureType.AlbedoMap);
            Texture2D upperbodySkinTexture = assetProvider.LoadAvatarPartsTextureAsset(upperbodyId, (AvatarGender)avatarModelData.gender, avatarBase.Type, AvatarPartsType.UpperBody, AvatarBodyPartTextureType.SkinMask);
            Texture2D upperbodyColorMask1Texture = assetProvider.LoadAvatarPartsTextureAsset(upperbodyId, (AvatarGender)avatarModelData.gender, avatarBase.Type, AvatarPartsType.UpperBody, AvatarBodyPartTextureType.ColorMask, 1);
            Texture2D upperbodyColorMask2Texture = assetProvider.LoadAvatarPartsTextureAsset(upperbodyId, (AvatarGender)avatarModelData.gender, avatarBase.Type, AvatarPartsType.UpperBody, AvatarBodyPartTextureType.ColorMask, 2);

            Texture2D upperbodyColorMask3Texture = null;
            Texture2D upperbodyPatternTexture = null;
            Texture2D upperbodyPatternTexture2 = null;
            Texture2D upperbodyPatternTexture3 = null;

            Color upperbodyColor = AvatarCreatorUtils.GetColor(upperbodyColorString);
            Color upperbodyColor2 = AvatarCreatorUtils.GetColor(upperbodyColor2String);
            Color upperbodyColor3 = Color.white;
            Color skinColor = AvatarCreatorUtils.GetColor(skinString);

            // The pattern string chooses one of two modes. If it contains "upperbody_pattern_id",
            // it and upperBodyPatternStyle2 are loaded as pattern textures, and the two colors
            // from the data are kept.
            if (!String.IsNullOrEmpty(upperbodyPatternStyle) && upperbodyPatternStyle.Contains("upperbody_pattern_id")) // Texture case
            {
                upperbodyPatternTexture = assetProvider.LoadAvatarTextureAsset(upperbodyPatternStyle);
                upperbodyPatternTexture2 = assetProvider.LoadAvatarTextureAsset(upperbodyPatternStyle2);
            }
            else if (!String.IsNullOrEmpty(upperbodyPatternStyle)) // Mesh case
            {
                // Any other non-empty pattern is parsed as an integer index, so for example "3"
                // loads PatternAlbedoMap number 3 for this style. A non-numeric string makes
                // Int32.Parse throw FormatException, and the call aborts before any texture is
                // assigned.
                int patternId = Int32.Parse(upperbodyPatternStyle);

                upperbodyTexture = assetProvider.LoadAvatarPartsTextureAsset(upperbodyId, (AvatarGender)avatarModelData.gender, avatarBase.Type, AvatarPartsType.UpperBody, AvatarBodyPartTextureType.PatternAlbedoMap, patternId);

                // White
                upperbodyColor = Color.white;
                // In the pattern-albedo mode the colors are forced to white, so the color masks
                // leave the pattern albedo untinted.
                upperbodyColor2 = Color.white;
                upperbodyColor3 = Color.white; 
            }

            // Only textures that actually loaded are renamed. Any slot may be null here, and
            // GenerateBodyPartTexture receives those nulls as they are.
            if (upperbodyTexture != null) { upperbodyTexture.name = "SourceUpperBodyAlbedoTexture"; }
            if (upperbodySkinTexture != null) { upperbodySkinTexture.name = "SourceUpperBodySkinTexture"; }
            if (upperbodyColorMask1Texture != null) { upperbodyColorMask1Texture.name = "SourceUpperBodyColorTexture1"; }
            if (upperbodyColorMask2Texture != null) { upperbodyColorMask2Texture.name = "SourceUpperBodyColorTexture2"; }
            if (upperbodyColorMask3Texture != null) { upperbodyColorMask3Texture.name = "SourceUpperBodyColorTexture3"; }
            if (upperbodyPatternTexture != null) { upperbodyPatternTexture.name = "SourceUpperBodyPatternTexture1"; }
            if (upperbodyPatternTexture2 != null) { upperbodyPatternTexture2.name = "SourceUpperBodyPatternTexture2"; }
            if (upperbodyPatternTexture3 != null) { upperbodyPatternTexture3.name = "SourceUpperBodyPatternTexture3"; }

            // New texture
            Texture2D upperbodyAvatarTexture = AvatarTextureUtilsComputeShader.GenerateBodyPartTexture(
                upperbodyTexture, 
                upperbodySkinTexture, 
                upperbodyColorMask1Texture, 
                upperbodyPatternTexture, 
                upperbodyColor, 
                upperbodyColorMask2Texture, 
                upperbodyPatternTexture2, 
                upperbodyColor2, 
                upperbodyColorMask3Texture, 
                upperbodyPatternTexture3, 
                upperbodyColor3, 
                skinColor);

            // If generation fails, the renderers keep their old texture, but the source textures
            // below are still unloaded.
            if (upperbodyAvatarTexture != null)
            {
                upperbodyAvatarTexture.name = "AvatarUpperbodyTexture";

                // Assign Material
                for (int j = 0; j < upperbodyRenderers.Length; j++)
                {
                    // Every renderer of the part shares the one generated texture.
                    // AllTexturesOnAvatar gets one entry per renderer, so the same texture can
                    // appear several times in it.
                    upperbodyRenderers[j].material.mainTexture = upperbodyAvatarTexture;
                    upperbodyRenderers[j].material.shader = AvatarCreatorUtils.AvatarShader;
                    avatarBase.AllTexturesOnAvatar.Add(upperbodyRenderers[j].material.mainTexture);
                }
            }

            // Release useless textures after processing final part texture.
            if (upperbodyTexture != null) { Resources.UnloadAsset(upperbodyTexture); }
            // The sources are unloaded only after compositing, because GenerateBodyPartTexture
            // reads them. The generated texture is the one the renderers keep.
            if (upperbodySkinTexture != null) { Resources.UnloadAsset(upperbodySkinTexture); }
            if (upperbodyColorMask1Texture != null) { Resources.UnloadAsset(upperbodyColorMask1Texture); }
            if (upperbodyColorMask2Texture != null) { Resources.UnloadAsset(upperbodyColorMask2Texture); }
            if (upperbodyColorMask3Texture != null) { Resources.UnloadAsset(upperbodyColorMask3Texture); }
            if (upperbodyPatternTexture != null) { Resources.UnloadAsset(upperbodyPatternTexture); }
            if (upperbodyPatternTexture2 != null) { Resources.UnloadAsset(upperbodyPatternTexture2); }
            if (upperbodyPatternTexture3 != null) { Resources.UnloadAsset(upperbodyPatternTexture3); }
        }
        
        /// <summary>
        /// Same flow as SetUpperbody for lowerBodyStyle: build the model, then color every renderer
        /// under its root.
        /// </summary>
        public void SetLowerbody(AvatarBase avatarBase, VRAvatarModelData modelData, AssetSource assetSource = AssetSource.Local)
        {
            AvatarAssetProvider assetProvider = GetCorrespondingAssetProvider(assetSource);

            Transform lowerbodyRendersRoot = GenerateAvatarPartsById(modelData.lowerBodyStyle, avatarBase, (AvatarGender)modelData.gender, avatarBase.GeneratedLod, avatarBase.Type, AvatarPartsType.LowerBody, assetProvider);

            if (lowerbodyRendersRoot != null)
            {
                Renderer[] lowerbodyRenderers = lowerbodyRendersRoot.GetComponentsInChildren<Renderer>();

                SetLowerbodyColor(avatarBase, modelData, lowerbodyRenderers, assetSource);
            }
        }

        /// <summary>
        /// Lower body compositing uses a single data color and at most one pattern. Color slots 2
        /// and 3 stay white, and pattern slots 2 and 3 stay null in both modes.
        /// </summary>
        private void SetLowerbodyColor(AvatarBase avatarBase, VRAvatarModelData avatarModelData, Renderer[] lowerbodyRenderers, AssetSource assetSource = AssetSource.Local)
        {
            if (avatarBase.Type != AvatarType.Stylized && avatarBase.Type != AvatarType.Realistic)
            {
                Debug.LogError("[AvatarDecorator::SetLowerbodyColor] SetLowerbodyColor does not support the type of avatar: " + avatarBase.Type.ToString());
                return;
            }
            string lowerbodyId = avatarModelData.lowerBodyStyle;
            string lowerbodyColorString = avatarModelData.lowerBodyColor;
            string lowerbodyPatternStyle = avatarModelData.lowerBodyPatternStyle;
            string skinString = avatarModelData.skinColor;

            AvatarAssetProvider assetProvider = GetCorrespondingAssetProvider(assetSource);

            // Real textures
            Texture2D lowerbodyTexture = assetProvider.LoadAvatarPartsTextureAsset(lowerbodyId, (AvatarGender)avatarModelData.gender, avatarBase.Type, AvatarPartsType.LowerBody, AvatarBodyPartTextureType.AlbedoMap);
            Texture2D lowerbodySkinTexture = assetProvider.LoadAvatarPartsTextureAsset(lowerbodyId, (AvatarGender)avatarModelData.gender, avatarBase.Type, AvatarPartsType.LowerBody, AvatarBodyPartTextureType.SkinMask);
            Texture2D lowerbodyColorMask1Texture = assetProvider.LoadAvatarPartsTextureAsset(lowerbodyId, (AvatarGender)avatarModelData.gender, avatarBase.Type, AvatarPartsType.LowerBody, AvatarBodyPartTextureType.ColorMask, 1);
            Texture2D lowerbodyColorMask2Texture = assetProvider.LoadAvatarPartsTextureAsset(lowerbodyId, (AvatarGender)avatarModelData.gender, avatarBase.Type, AvatarPartsType.LowerBody, AvatarBodyPartTextureType.ColorMask, 2);

            Texture2D lowerbodyColorMask3Texture = null;
            Texture2D lowerbodyPatternTexture = null;
            Texture2D lowerbodyPatternTexture2 = null;
            Texture2D lowerbodyPatternTexture3 = null;

            Color lowerbodyColor = AvatarCreatorUtils.GetColor(lowerbodyColorString);
            Color lowerbodyColor2 = Color.white;
            Color lowerbodyColor3 = Color.white;
            Color skinColor = AvatarCreatorUtils.GetColor(skinString);

            // A pattern string containing "lowerbody_pattern_id" is loaded as pattern texture 1.
            // Any other non-empty value is parsed as an integer PatternAlbedoMap index, and a
            // non-numeric value throws FormatException.
            if (!String.IsNullOrEmpty(lowerbodyPatternStyle) && lowerbodyPatternStyle.Contains("lowerbody_pattern_id")) // Texture case
            {
                lowerbodyPatternTexture = assetProvider.LoadAvatarTextureAsset(lowerbodyPatternStyle);
            }
            else if (!String.IsNullOrEmpty(lowerbodyPatternStyle)) // Mesh case
            {
                int patternId = Int32.Parse(lowerbodyPatternStyle);

                lowerbodyTexture = assetProvider.LoadAvatarPartsTextureAsset(lowerbodyId, (AvatarGender)avatarModelData.gender, avatarBase.Type, AvatarPartsType.LowerBody, AvatarBodyPartTextureType.PatternAlbedoMap, patternId);
                // White
                lowerbodyColor = Color.white;
                lowerbodyColor2 = Color.white;
                lowerbodyColor3 = Color.white; 
            }

            // Renames only the source textures that loaded; null slots are passed on unchanged.
            if (lowerbodyTexture != null) { lowerbodyTexture.name = "SourceLowerBodyAlbedoTexture"; }
            if (lowerbodySkinTexture != null) { lowerbodySkinTexture.name = "SourceLowerBodySkinTexture"; }
            if (lowerbodyColorMask1Texture != null) { lowerbodyColorMask1Texture.name = "SourceLowerBodyColorTexture1"; }
            if (lowerbodyColorMask2Texture != null) { lowerbodyColorMask2Texture.name = "SourceLowerBodyColorTexture2"; }
            if (lowerbodyColorMask3Texture != null) { lowerbodyColorMask3Texture.name = "SourceLowerBodyColorTexture3"; }
            if (lowerbodyPatternTexture != null) { lowerbodyPatternTexture.name = "SourceLowerBodyPatternTexture1"; }
            if (lowerbodyPatternTexture2 != null) { lowerbodyPatternTexture2.name = "SourceLowerBodyPatternTexture2"; }
            if (lowerbodyPatternTexture3 != null) { lowerbodyPatternTexture3.name = "SourceLowerBodyPatternTexture3"; }

            // New texture
            Texture2D lowerAvatarTexture = AvatarTextureUtilsComputeShader.GenerateBodyPartTexture(
                lowerbodyTexture, 
                lowerbodySkinTexture, 
                lowerbodyColorMask1Texture, 
                lowerbodyPatternTexture, 
                lowerbodyColor, 
                lowerbodyColorMask2Texture, 
                lowerbodyPatternTexture2, 
                lowerbodyColor2, 
                lowerbodyColorMask3Texture, 
                lowerbodyPatternTexture3, 
                lowerbodyColor3, 
                skinColor);

            // Failure leaves the renderers with their current texture. All renderers otherwise
            // share the new texture, each adding one entry to AllTexturesOnAvatar.
            if (lowerAvatarTexture != null)
            {
                lowerAvatarTexture.name = "AvatarLowerbodyTexture";

                // Assign Material
                for (int j = 0; j < lowerbodyRenderers.Length; j++)
                {
                    lowerbodyRenderers[j].material.mainTexture = lowerAvatarTexture;
                    lowerbodyRenderers[j].material.shader = AvatarCreatorUtils.AvatarShader;
                    avatarBase.AllTexturesOnAvatar.Add(lowerbodyRenderers[j].material.mainTexture);
                }
            }

            // Release useless textures after processing final part texture.
            if (lowerbodyTexture != null) { Resources.UnloadAsset(lowerbodyTexture); }
            // Releases the loaded sources after compositing; the unload happens whether or not
            // generation succeeded.
            if (lowerbodySkinTexture != null) { Resources.UnloadAsset(lowerbodySkinTexture); }
            if (lowerbodyColorMask1Texture != null) { Resources.UnloadAsset(lowerbodyColorMask1Texture); }
            if (lowerbodyColorMask2Texture != null) { Resources.UnloadAsset(lowerbodyColorMask2Texture); }
            if (lowerbodyColorMask3Texture != null) { Resources.UnloadAsset(lowerbodyColorMask3Texture); }
            if (lowerbodyPatternTexture != null) { Resources.UnloadAsset(lowerbodyPatternTexture); }
            if (lowerbodyPatternTexture2 != null) { Resources.UnloadAsset(lowerbodyPatternTexture2); }
            if (lowerbodyPatternTexture3 != null) { Resources.UnloadAsset(lowerbodyPatternTexture3); }
        }

        /// <summary>
        /// Hands have no style: the asset id is an empty string, so the provider selects the model
        /// only by gender, avatar type and LOD.
        /// </summary>
        public void SetHand(AvatarBase avatarBase, VRAvatarModelData modelData, AssetSource assetSource = AssetSource.Local)
        {
            AvatarAssetProvider assetProvider = GetCorrespondingAssetProvider(assetSource);
            Transform handRendersRoot = GenerateAvatarPartsById("", avatarBase, (AvatarGender)modelData.gender, avatarBase.GeneratedLod, avatarBase.Type, AvatarPartsType.Hand, assetProvider);

            if (handRendersRoot != null)
            {
                Renderer[] customHandRenderers = handRendersRoot.GetComponentsInChildren<Renderer>();

                SetHandColor(avatarBase, modelData, customHandRenderers, assetSource);
            }
        }

        /// <summary>
        /// Hands take no clothing color or pattern. All three colors are white and every pattern
        /// and mask-3 slot is null, so only the skin color from the data changes the result.
        /// </summary>
        private void SetHandColor(AvatarBase avatarBase, VRAvatarModelData avatarModelData, Renderer[] handRenderers, AssetSource assetSource = AssetSource.Local)
        {
            if (avatarBase.Type != AvatarType.Stylized && avatarBase.Type != AvatarType.Realistic)
            {
                Debug.LogError("[AvatarDecorator::SetHandColor] SetHandColor does not support the type of avatar: " + avatarBase.Type.ToString());
                return;
            }
            string handId = "";
            string skinString = avatarModelData.skinColor;

            var assetProvider = GetCorrespondingAssetProvider(assetSource);

            // Loaded with the same empty id as the hand model, so the texture set depends only on
            // gender and avatar type.
            Texture2D handTexture = assetProvider.LoadAvatarPartsTextureAsset(handId, (AvatarGender)avatarModelData.gender, avatarBase.Type, AvatarPartsType.Hand, AvatarBodyPartTextureType.AlbedoMap);
            Texture2D handSkinTexture = assetProvider.LoadAvatarPartsTextureAsset(handId, (AvatarGender)avatarModelData.gender, avatarBase.Type, AvatarPartsType.Hand, AvatarBodyPartTextureType.SkinMask);
            Texture2D handColorMask1Texture = assetProvider.LoadAvatarPartsTextureAsset(handId, (AvatarGender)avatarModelData.gender, avatarBase.Type, AvatarPartsType.Hand, AvatarBodyPartTextureType.ColorMask, 1);
            Texture2D handColorMask2Texture = assetProvider.LoadAvatarPartsTextureAsset(handId, (AvatarGender)avatarModelData.gender, avatarBase.Type, AvatarPartsType.Hand, AvatarBodyPartTextureType.ColorMask, 2);
            
            Texture2D handColorMask3Texture = null;
            Texture2D handPatternTexture = null;
            Texture2D handPatternTexture2 = null;
            Texture2D handPatternTexture3 = null;
            
            Color handColor = Color.white;
            Color handColor2 = Color.white;
            Color handColor3 = Color.white;
            Color skinColor = AvatarCreatorUtils.GetColor(skinString);
            // With white colors, the color masks do not change the hand albedo, and the skin mask
            // takes skinColor.
            Texture2D handAvatarTexture = AvatarTextureUtilsComputeShader.GenerateBodyPartTexture(
                handTexture,
                handSkinTexture,
                handColorMask1Texture,
                handPatternTexture,
                handColor,
                handColorMask2Texture,
                handPatternTexture2,
                handColor2,
                handColorMask3Texture,
                handPatternTexture3,
                handColor3,
                skinColor);

            // The renderers are updated only when compositing succeeds. The sources below are
            // unloaded in either case.
            if (handAvatarTexture != null)
            {
                handAvatarTexture.name = "AvatarHandTexture";

                // Assign Material
                for (int j = 0; j < handRenderers.Length; j++)
                {
                    handRenderers[j].material.mainTexture = handAvatarTexture;
                    handRenderers[j].material.shader = AvatarCreatorUtils.AvatarShader;
                    avatarBase.AllTexturesOnAvatar.Add(handRenderers[j].material.mainTexture);
                }
            }

            // Release useless textures after processing final part texture.
            if (handTexture != null) { Resources.UnloadAsset(handTexture); }
            // Pattern and mask-3 slots are always null here, so only the four loaded maps are
            // actually released.
            if (handSkinTexture != null) { Resources.UnloadAsset(handSkinTexture); }
            if (handColorMask1Texture != null) { Resources.UnloadAsset(handColorMask1Texture); }
            if (handColorMask2Texture != null) { Resources.UnloadAsset(handColorMask2Texture); }
            if (handColorMask3Texture != null) { Resources.UnloadAsset(handColorMask3Texture); }
            if (handPatternTexture != null) { Resources.UnloadAsset(handPatternTexture); }
            if (handPatternTexture2 != null) { Resources.UnloadAsset(handPatternTexture2); }
            if (handPatternTexture3 != null) { Resources.UnloadAsset(handPatternTexture3); }
        }

        /// <summary>
        /// Builds the feet model from feetStyle with the avatar's stored LOD set, then colors every
        /// renderer under the returned root.
        /// </summary>
        public void SetFeet(AvatarBase avatarBase, VRAvatarModelData modelData, AssetSource assetSource = AssetSource.Local)
        {
            AvatarAssetProvider assetProvider = GetCorrespondingAssetProvider(assetSource);
            Transform feetRendersRoot = GenerateAvatarPartsById(modelData.feetStyle, avatarBase, (AvatarGender)modelData.gender, avatarBase.GeneratedLod, avatarBase.Type, AvatarPartsType.Feet, assetProvider);

            if (feetRendersRoot != null)
            {
                Renderer[] feetRenderers = feetRendersRoot.GetComponentsInChildren<Renderer>();
                SetFeetColor(avatarBase, modelData, feetRenderers, assetSource);
            }
        }

        /// <summary>
        /// Feet follow the lower body scheme: one data color, colors 2 and 3 white, and at most one
        /// pattern texture.
        /// </summary>
        private void SetFeetColor(AvatarBase avatarBase, VRAvatarModelData avatarModelData, Renderer[] feetRenderers, AssetSource assetSource = AssetSource.Local)
        {
            if (avatarBase.Type != AvatarType.Stylized && avatarBase.Type != AvatarType.Realistic)
            {
                Debug.LogError("[AvatarDecorator::SetFeetColor] SetFeetColor does not support the type of avatar: " + avatarBase.Type.ToString());
                return;
            }
            string feetId = avatarModelData.feetStyle;
            string feetColorString = avatarModelData.feetColor;
            string feetPatternStyle = avatarModelData.feetPatternStyle;
            string skinString = avatarModelData.skinColor;

            AvatarAssetProvider assetProvider = GetCorrespondingAssetProvider(assetSource);

            // Real textures
            Texture2D feetTexture = assetProvider.LoadAvatarPartsTextureAsset(feetId, (AvatarGender)avatarModelData.gender, avatarBase.Type, AvatarPartsType.Feet, AvatarBodyPartTextureType.AlbedoMap);
            Texture2D feetSkinTexture = assetProvider.LoadAvatarPartsTextureAsset(feetId, (AvatarGender)avatarModelData.gender, avatarBase.Type, AvatarPartsType.Feet, AvatarBodyPartTextureType.SkinMask);
            Texture2D feetColorMask1Texture = assetProvider.LoadAvatarPartsTextureAsset(feetId, (AvatarGender)avatarModelData.gender, avatarBase.Type, AvatarPartsType.Feet, AvatarBodyPartTextureType.ColorMask, 1);
            Texture2D feetColorMask2Texture = assetProvider.LoadAvatarPartsTextureAsset(feetId, (AvatarGender)avatarModelData.gender, avatarBase.Type, AvatarPartsType.Feet, AvatarBodyPartTextureType.ColorMask, 2);

            Texture2D feetColorMask3Texture = null;
            Texture2D feetPatternTexture = null;
            Texture2D feetPatternTexture2 = null;
            Texture2D feetPatternTexture3 = null;

            Color feetColor = AvatarCreatorUtils.GetColor(feetColorString);
            Color feetColor2 = Color.white;
            Color feetColor3 = Color.white;
            Color skinColor = AvatarCreatorUtils.GetColor(skinString);

            // The texture mode is chosen by the substring "feet_pattern_id". Patterns 2 and 3 are
            // explicitly null in this branch.
            if (!String.IsNullOrEmpty(feetPatternStyle) && feetPatternStyle.Contains("feet_pattern_id")) // Texture case
            {
                feetPatternTexture = assetProvider.LoadAvatarTextureAsset(feetPatternStyle);
                feetPatternTexture2 = null;
                feetPatternTexture3 = null;
            }
            else if (!String.IsNullOrEmpty(feetPatternStyle)) // Mesh case
            {
                // The pattern-albedo mode parses the pattern as an integer index, so "2" loads
                // PatternAlbedoMap 2. A non-numeric value throws FormatException before any
                // texture is applied. The feet color is forced to white.
                int patternId = Int32.Parse(feetPatternStyle);
                feetTexture = assetProvider.LoadAvatarPartsTextureAsset(feetId, (AvatarGender)avatarModelData.gender, avatarBase.Type, AvatarPartsType.Feet, AvatarBodyPartTextureType.PatternAlbedoMap, patternId);
                // White
                feetColor = Color.white;
                feetColor2 = Color.white;
                feetColor3 = Color.white;
            }

            // Unlike the upper and lower body, the feet source textures are not renamed before
            // compositing.
            Texture2D feetAvatarTexture = AvatarTextureUtilsComputeShader.GenerateBodyPartTexture(
                feetTexture, 
                feetSkinTexture, 
                feetColorMask1Texture, 
                feetPatternTexture, 
                feetColor, 
                feetColorMask2Texture, 
                feetPatternTexture2, 
                feetColor2, 
                feetColorMask3Texture, 
                feetPatternTexture3, 
                feetColor3, 
                skinColor);

            // On failure the feet keep their current texture. On success all feet renderers share
            // the new one.
            if (feetAvatarTexture != null)
            {
                feetAvatarTexture.name = "AvatarFeetTexture";

                // Assign Material
                for (int j = 0; j < feetRenderers.Length; j++)
                {
                    feetRenderers[j].material.mainTexture = feetAvatarTexture;
                    feetRenderers[j].material.shader = AvatarCreatorUtils.AvatarShader;
                    avatarBase.AllTexturesOnAvatar.Add(feetRenderers[j].material.mainTexture);
                }
            }

            // Release useless textures after processing final part texture.
            if (feetTexture != null) { Resources.UnloadAsset(feetTexture); }
            // The sources are released after compositing, whatever its result.
            if (feetSkinTexture != null) { Resources.UnloadAsset(feetSkinTexture); }
            if (feetColorMask1Texture != null) { Resources.UnloadAsset(feetColorMask1Texture); }
            if (feetColorMask2Texture != null) { Resources.UnloadAsset(feetColorMask2Texture); }
            if (feetColorMask3Texture != null) { Resources.UnloadAsset(feetColorMask3Texture); }
            if (feetPatternTexture != null) { Resources.UnloadAsset(feetPatternTexture); }
            if (feetPatternTexture2 != null) { Resources.UnloadAsset(feetPatternTexture2); }
            if (feetPatternTexture3 != null) { Resources.UnloadAsset(feetPatternTexture3); }
        }

        /// <summary>
        /// Hair is removed first, and then the per-type decorator for avatarBase.Type loads the new
        /// one. The gender goes through as the raw model data value, not cast to AvatarGender as in
        /// the body-part paths.
        /// </summary>
        public void SetHair(AvatarBase avatarBase, VRAvatarModelData modelData, AssetSource assetSource = AssetSource.Local)
        {
            RemoveAvatarParts(avatarBase, AvatarPartsType.Hair);

            AvatarDecoratorByType avatarDecoratorByType = avatarDecoratorByTypeDict[avatarBase.Type];

            AvatarAssetProvider assetProvider = GetCorrespondingAssetProvider(assetSource);
            // Loading goes through the per-type decorator rather than GenerateAvatarPartsById, so
            // LOD registration is not done during loading and is done explicitly below.
            Transform hairRendersRoot = avatarDecoratorByType.LoadHair(
                modelData.hairStyle, 
                avatarBase, 
                modelData.gender, 
                avatarBase.GeneratedLod, 
                avatarBase.Type, 
                AvatarPartsType.Hair, 
                assetProvider);

            if (hairRendersRoot != null)
            {
                // The hair root is added to the avatar's culling set before its renderers are
                // colored and registered for LOD.
                avatarBase.AddCullingTransform(hairRendersRoot); // For Stylized avatar

                Renderer[] hairRenderers = hairRendersRoot.GetComponentsInChildren<Renderer>();

                SetHairColor(avatarBase, modelData, hairRenderers, assetSource);

                // Must follow loading: this records the hair root on the avatar and appends its
                // renderers to each LOD level, using the last child for levels beyond the child
                // count.
                AddRenderersToLODGroup(avatarBase, AvatarPartsType.Hair, hairRendersRoot);
            }
        }

        /// <summary>
        /// Recolors the hair renderers from hairStyle and hairColor. It returns early, leaving the
        /// loaded texture, when the per-type decorator reports that the style is not color
        /// modifiable.
        /// </summary>
        private void SetHairColor(AvatarBase avatarBase, VRAvatarModelData avatarModelData, Renderer[] hairRenderers, AssetSource assetSource = AssetSource.Local)
        {
            // Each guard logs and returns without changing any renderer, so a failure here never
            // removes the existing hair texture.
            if (avatarBase == null)
            {
                Debug.LogError("[AvatarDecorator::SetHairColor] avatarBase is null");
                return;
            }
            if (hairRenderers == null)
            {
                Debug.LogError("[AvatarDecorator::SetHairColor] hairRenderers is null");
                return;
            }
            if (avatarBase.Type != AvatarType.Stylized && avatarBase.Type != AvatarType.Realistic)
            {
                Debug.LogError("[AvatarDecorator::SetHairColor] SetHairColor does not support the type of avatar: " + avatarBase.Type.ToString());
                return;
            }
            string hairIdString = avatarModelData.hairStyle;
            Debug.Log("[AvatarDecorator::SetHairColor] hairIdString: " + hairIdString);
            // The dictionary is indexed again by type. After the type check above, this throws
            // only if InitAvatarTypeDecorator did not add that type.
            if (!avatarDecoratorByTypeDict[avatarBase.Type].IsColorModifiableHair(hairIdString))
            {
                Debug.Log("Not color modifiable hair: " + hairIdString);
                return;
            }
            string hairColorString = avatarModelData.hairColor;
            Debug.Log("[AvatarDecorator::SetHairColor] hairColorString: " + hairColorString);
            
            AvatarAssetProvider assetProvider = GetCorrespondingAssetProvider(assetSource);
            if (assetProvider == null)
            {
                Debug.LogError("[AvatarDecorator::SetHairColor] assetProvider is null");
                return;
            }

            // Only albedo and color mask 1 are used for hair. There is no skin mask, no pattern,
            // and the second and third slots are null with white colors.
            Texture2D sourceHairTexture = assetProvider.LoadAvatarPartsTextureAsset(hairIdString, (AvatarGender)avatarModelData.gender, avatarBase.Type, AvatarPartsType.Hair, AvatarBodyPartTextureType.AlbedoMap);
            Texture2D sourceHairColorMask1Texture = assetProvider.LoadAvatarPartsTextureAsset(hairIdString, (AvatarGender)avatarModelData.gender, avatarBase.Type, AvatarPartsType.Hair, AvatarBodyPartTextureType.ColorMask, 1);

            Color hairColor = AvatarCreatorUtils.GetColor(hairColorString);

            // Only hairColor tints mask 1. The skin color slot is white because no skin mask is
            // passed.
            Texture2D hairAvatarTexture = AvatarTextureUtilsComputeShader.GenerateBodyPartTexture(
                sourceHairTexture,
                null,   // No skin texture
                sourceHairColorMask1Texture, 
                null,   // No pattern texture
                hairColor, 
                null,   // No mask2
                null,   // No pattern2
                Color.white, // No color2
                null,   // No mask3
                null,   // No pattern3
                Color.white, // No color3
                Color.white // No skin color
            );

            // All hair renderers share the generated texture, and each adds one entry to
            // AllTexturesOnAvatar.
            if (hairAvatarTexture != null)
            {
                hairAvatarTexture.name = "AvatarHairTexture";

                for (int j = 0; j < hairRenderers.Length; j++)
                {
                    hairRenderers[j].material.mainTexture = hairAvatarTexture;
                    hairRenderers[j].material.shader = AvatarCreatorUtils.AvatarShader;
                    avatarBase.AllTexturesOnAvatar.Add(hairRenderers[j].material.mainTexture);
                }
            }

            // Release useless textures after processing final part texture.
            if (sourceHairTexture != null) { Resources.UnloadAsset(sourceHairTexture); }
            // Both sources are released after compositing, whether or not generation succeeded.
            if (sourceHairColorMask1Texture != null) { Resources.UnloadAsset(sourceHairColorMask1Texture); }
        }

        public void SetGlasses(AvatarBase avatarBase, VRAvatarModelData modelData, AssetSource assetSource = AssetSource.Local)
        {
            // The old glasses are removed before the per-type decorator loads the glasses style.
            // No texture is composited for glasses.
            RemoveAvatarParts(avatarBase, AvatarPartsType.Glasses);

            AvatarDecoratorByType avatarDecoratorByType = avatarDecoratorByTypeDict[avatarBase.Type];

            AvatarAssetProvider assetProvider = GetCorrespondingAssetProvider(assetSource);
            Transform glassesRendersRoot = avatarDecoratorByType.LoadGlasses(
                modelData.glassesStyle, 
                avatarBase, 
                modelData.gender, 
                avatarBase.GeneratedLod, 
                avatarBase.Type, 
                AvatarPartsType.Glasses, 
                assetProvider);

            // When nothing loads, the glasses stay removed and the LODGroup is not changed.
            if (glassesRendersRoot != null)
            {
                avatarBase.AddCullingTransform(glassesRendersRoot); // For Stylized avatar

                AddRenderersToLODGroup(avatarBase, AvatarPartsType.Glasses, glassesRendersRoot);
            }
        }

        /// <summary>
        /// Sets the fat, thin and muscle rate from data.
        /// </summary>
        /// <param name="avatarBase">Avatar base.</param>
        /// <param name="modelData">Model data.</param>
        public void SetFatThinAndMuscleRateFromData(
            AvatarBase avatarBase,
            VRAvatarModelData modelData)
        {
            // bodyTypeFatRate is a signed value split into two weights. 25 gives fat 25 and thin
            // 0; -40 gives fat 0 and thin 40; 0 gives 0 for both. UpperBody and LowerBody roots
            // must already be registered on the avatar, since their renderers are read below
            // without a null check.
            float fatValue = modelData.bodyTypeFatRate >= 0 ? modelData.bodyTypeFatRate : 0;
            float thinValue = modelData.bodyTypeFatRate <= 0 ? -modelData.bodyTypeFatRate : 0;
            float muscleValue = modelData.bodyTypeMuscleRate;

            Debug.Log(
                "[AvatarDecorator::SetFatThinAndMuscleRateFromData] fatValue:" + fatValue.ToString() + 
                " thinValue:" + thinValue.ToString() +
                " muscleValue:" + muscleValue.ToString());
            // Only Stylized avatars get the head shape, and it takes the fat weight only; the thin
            // weight is never applied to the head.
            if (avatarBase.Type == AvatarType.Stylized)
            {
                SkinnedMeshRenderer[] headSkinnedMeshRenderers = avatarBase.HeadModelRoot.GetComponentsInChildren<SkinnedMeshRenderer>();
                for (int i = 0; i < headSkinnedMeshRenderers.Length; i++)
                {
                    // A mesh without the named blend shape returns -1 and is skipped, so parts
                    // lacking a shape are ignored silently.
                    int headButIndex = headSkinnedMeshRenderers[i].sharedMesh.GetBlendShapeIndex(this.headFatThinBlendshapeName);
                    if (headButIndex != -1)
                    {
                        headSkinnedMeshRenderers[i].SetBlendShapeWeight(headButIndex, fatValue);
                    }
                }
            }

            // Upper
            SkinnedMeshRenderer[] upperSkinnedMeshRenderers = avatarBase.GetAvatarPartsModelRoot(AvatarPartsType.UpperBody).GetComponentsInChildren<SkinnedMeshRenderer>();
            // Upper body renderers get the "Upper."-prefixed fat, skinny and strong shapes. Each
            // is set only if that mesh has it.
            for (int i = 0; i < upperSkinnedMeshRenderers.Length; i++)
            {
                int fatBlendShapeIndex = upperSkinnedMeshRenderers[i].sharedMesh.GetBlendShapeIndex("Upper." + this.bodyTypeFatBlendshapeName);
                if (fatBlendShapeIndex != -1)
                {
                    upperSkinnedMeshRenderers[i].SetBlendShapeWeight(fatBlendShapeIndex, fatValue);
                }

                int skinnyBlendShapeIndex = upperSkinnedMeshRenderers[i].sharedMesh.GetBlendShapeIndex("Upper." + this.bodyTypeSkinnyBlendshapeName);
                if (skinnyBlendShapeIndex != -1)
                {
                    upperSkinnedMeshRenderers[i].SetBlendShapeWeight(skinnyBlendShapeIndex, thinValue);
                }

                int muscleBlendShapeIndex = upperSkinnedMeshRenderers[i].sharedMesh.GetBlendShapeIndex("Upper." + this.bodyTypeStrongBlendshapeName);
                if (muscleBlendShapeIndex != -1)
                {
                    upperSkinnedMeshRenderers[i].SetBlendShapeWeight(muscleBlendShapeIndex, muscleValue);
                }
            }

            // Lower
            SkinnedMeshRenderer[] lowerSkinnedMeshRenderers = avatarBase.GetAvatarPartsModelRoot(AvatarPartsType.LowerBody).GetComponentsInChildren<SkinnedMeshRenderer>();
            // The same three weights go to the "Lower."-prefixed shapes on the lower body
            // renderers.
            for (int i = 0; i < lowerSkinnedMeshRenderers.Length; i++)
            {
                int fatBlendShapeIndex = lowerSkinnedMeshRenderers[i].sharedMesh.GetBlendShapeIndex("Lower." + this.bodyTypeFatBlendshapeName);
                if (fatBlendShapeIndex != -1)
                {
                    lowerSkinnedMeshRenderers[i].SetBlendShapeWeight(fatBlendShapeIndex, fatValue);
                }

                int skinnyBlendShapeIndex = lowerSkinnedMeshRenderers[i].sharedMesh.GetBlendShapeIndex("Lower." + this.bodyTypeSkinnyBlendshapeName);
                if (skinnyBlendShapeIndex != -1)
                {
                    lowerSkinnedMeshRenderers[i].SetBlendShapeWeight(skinnyBlendShapeIndex, thinValue);
                }

                int muscleBlendShapeIndex = lowerSkinnedMeshRenderers[i].sharedMesh.GetBlendShapeIndex("Lower." + this.bodyTypeStrongBlendshapeName);
                if (muscleBlendShapeIndex != -1)
                {
                    lowerSkinnedMeshRenderers[i].SetBlendShapeWeight(muscleBlendShapeIndex, muscleValue);
                }
            }
        }
        
        /// <summary>
        /// Sets the fat thin rate.
        /// </summary>
        /// <param name="avatarBase">Avatar base.</param>
        /// <param name="fatThinValue">Fat thin value.</param>
        public void SetFatThinRate(
            AvatarBase avatarBase,
            float fatThinValue)
        {
            // Uses the same signed split as SetFatThinAndMuscleRateFromData. For example, -15
            // yields fat 0 and thin 15. Muscle weights are left as they are.
            float fatValue = fatThinValue >= 0 ? fatThinValue : 0;
            float thinValue = fatThinValue <= 0 ? -fatThinValue : 0;

            Debug.Log(
                "[AvatarDecorator::SetFatThinRate] fatValue:" + fatValue.ToString() + 
                " thinValue:" + thinValue.ToString());

            // Unlike SetFatThinAndMuscleRateFromData, the head shape is applied here for every
            // avatar type whose head mesh has it.
            SkinnedMeshRenderer[] headSkinnedMeshRenderers = avatarBase.HeadModelRoot.GetComponentsInChildren<SkinnedMeshRenderer>();
            for (int i = 0; i < headSkinnedMeshRenderers.Length; i++)
            {
                int headButIndex = headSkinnedMeshRenderers[i].sharedMesh.GetBlendShapeIndex(this.headFatThinBlendshapeName);
                if (headButIndex != -1)
                {
                    headSkinnedMeshRenderers[i].SetBlendShapeWeight(headButIndex, fatValue);
                }
            }

            // Upper
            SkinnedMeshRenderer[] upperSkinnedMeshRenderers = avatarBase.GetAvatarPartsModelRoot(AvatarPartsType.UpperBody).GetComponentsInChildren<SkinnedMeshRenderer>();
            for (int i = 0; i < upperSkinnedMeshRenderers.Length; i++)
            {
                int fatBlendShapeIndex = upperSkinnedMeshRenderers[i].sharedMesh.GetBlendShapeIndex("Upper." + this.bodyTypeFatBlendshapeName);
                if (fatBlendShapeIndex != -1)
                {
                    upperSkinnedMeshRenderers[i].SetBlendShapeWeight(fatBlendShapeIndex, fatValue);
                }

                int skinnyBlendShapeIndex = upperSkinnedMeshRenderers[i].sharedMesh.GetBlendShapeIndex("Upper." + this.bodyTypeSkinnyBlendshapeName);
                if (skinnyBlendShapeIndex != -1)
                {
                    upperSkinnedMeshRenderers[i].SetBlendShapeWeight(skinnyBlendShapeIndex, thinValue);
                }
            }

            // Lower
            SkinnedMeshRenderer[] lowerSkinnedMeshRenderers = avatarBase.GetAvatarPartsModelRoot(AvatarPartsType.LowerBody).GetComponentsInChildren<SkinnedMeshRenderer>();
            // Lower body renderers get only the fat and skinny shapes. Missing shapes are skipped.
            for (int i = 0; i < lowerSkinnedMeshRenderers.Length; i++)
            {
                int fatBlendShapeIndex = lowerSkinnedMeshRenderers[i].sharedMesh.GetBlendShapeIndex("Lower." + this.bodyTypeFatBlendshapeName);
                if (fatBlendShapeIndex != -1)
                {
                    lowerSkinnedMeshRenderers[i].SetBlendShapeWeight(fatBlendShapeIndex, fatValue);
                }

                int skinnyBlendShapeIndex = lowerSkinnedMeshRenderers[i].sharedMesh.GetBlendShapeIndex("Lower." + this.bodyTypeSkinnyBlendshapeName);
                if (skinnyBlendShapeIndex != -1)
                {
                    lowerSkinnedMeshRenderers[i].SetBlendShapeWeight(skinnyBlendShapeIndex, thinValue);
                }
            }
        }

        /// <summary>
        /// Sets the muscle rate.
        /// </summary>
        /// <param name="avatarBase">Avatar base.</param>
        /// <param name="muscleValue">Muscle value.</param>
        public void SetMuscleRate(
            AvatarBase avatarBase,
            float muscleValue)
        {
            // Sets only the strong shapes on the upper and lower body, passing muscleValue
            // unchanged. Head and fat or thin weights are not touched.
            Debug.Log(
                "[AvatarDecorator::SetMuscleRate] muscleValue:" + muscleValue.ToString());

            // Upper
            SkinnedMeshRenderer[] upperSkinnedMeshRenderers = avatarBase.GetAvatarPartsModelRoot(AvatarPartsType.UpperBody).GetComponentsInChildren<SkinnedMeshRenderer>();
            for (int i = 0; i < upperSkinnedMeshRenderers.Length; i++)
            {
                int muscleBlendShapeIndex = upperSkinnedMeshRenderers[i].sharedMesh.GetBlendShapeIndex("Upper." + this.bodyTypeStrongBlendshapeName);
                if (muscleBlendShapeIndex != -1)
                {
                    upperSkinnedMeshRenderers[i].SetBlendShapeWeight(muscleBlendShapeIndex, muscleValue);
                }
            }

            // Lower
            SkinnedMeshRenderer[] lowerSkinnedMeshRenderers = avatarBase.GetAvatarPartsModelRoot(AvatarPartsType.LowerBody).GetComponentsInChildren<SkinnedMeshRenderer>();
            // Lower body strong shape, looked up with the "Lower." prefix. Meshes without it are
            // skipped.
            for (int i = 0; i < lowerSkinnedMeshRenderers.Length; i++)
            {
                int muscleBlendShapeIndex = lowerSkinnedMeshRenderers[i].sharedMesh.GetBlendShapeIndex("Lower." + this.bodyTypeStrongBlendshapeName);
                if (muscleBlendShapeIndex != -1)
                {
                    lowerSkinnedMeshRenderers[i].SetBlendShapeWeight(muscleBlendShapeIndex, muscleValue);
                }
            }
        }

        /// <summary>
        /// Sets the color of the hair.
        /// </summary>
        /// <param name="avatarBase">Avatar base.</param>
        /// <param name="modelData">Model data.</param>
        /// <param name="hairRoot">Hair root.</param>
        public void SetHairColor(AvatarBase avatarBase, VRAvatarModelData modelData, Transform hairRoot)
        {
            // Public entry for recoloring hair that is already built. It gathers the renderers
            // under hairRoot and uses the default local source.
            Renderer[] customHairRenderers = hairRoot.GetComponentsInChildren<Renderer>();

            SetHairColor(avatarBase, modelData, customHairRenderers);
        }

        private void SetRealisticAvatarFaceColor(AvatarBase avatarBase, VRAvatarModelData modelData)
        {
            // Passing true includes inactive children, so hidden face meshes are tinted as well.
            SkinnedMeshRenderer[] faceSkinnedMeshRenderers = avatarBase.HeadModelRoot.GetComponentsInChildren<SkinnedMeshRenderer>(true);

            // Get skin color
            Color color = AvatarModelUtils.GetUnityColor(modelData.skinTone);

            // The realistic face is tinted through material.color with the skin tone converted by
            // AvatarModelUtils.GetUnityColor, and no texture is generated. Each renderer gets its
            // own material instance.
            for (int i = 0; i < faceSkinnedMeshRenderers.Length; i++)
            {
                faceSkinnedMeshRenderers[i].material.color = color;
                faceSkinnedMeshRenderers[i].material.shader = AvatarCreatorUtils.AvatarShader;
            }

            // Jaw renderers only get the avatar shader; their color is left unchanged.
            SkinnedMeshRenderer[] jawSkinnedRenderers = avatarBase.JawModelRoot.GetComponentsInChildren<SkinnedMeshRenderer>(true);
            foreach (var jawRenderer in jawSkinnedRenderers)
            {
                jawRenderer.material.shader = AvatarCreatorUtils.AvatarShader;
            }
        }

        /// <summary>
        /// Stylized faces get a composited texture through SetFacialDecoration, and its bool result
        /// is ignored. Realistic faces are tinted only. Other types are left unchanged.
        /// </summary>
        private void SetFaceColor(AvatarBase avatarBase, VRAvatarModelData modelData)
        {
            var type = avatarBase.Type;
            switch(type) 
            {
                case AvatarType.Stylized:
                    SetFacialDecoration(avatarBase, modelData);
                    break;
                case AvatarType.Realistic:
                    SetRealisticAvatarFaceColor(avatarBase, modelData);
                    break;
            }
        }

        public void SetSkinColor(AvatarBase avatarBase, VRAvatarModelData modelData)
        {
            // Recolors an avatar that is already built without reloading any model. The face goes
            // first, then each body part found by its fixed child name under ModelRoot, using the
            // local source.
            SetFaceColor(avatarBase, modelData);

            // The child "Hand" is required, because there is no null check for Find here. The
            // other three parts are optional and skipped when their child is missing.
            Renderer[] handRenderers = avatarBase.ModelRoot.Find("Hand").GetComponentsInChildren<Renderer>();
            SetHandColor(avatarBase, modelData, handRenderers);

            Transform upperbodyRoot = avatarBase.ModelRoot.Find("UpperBody");
            if (upperbodyRoot != null)
            {
                Renderer[] upperbodyRenderers = upperbodyRoot.GetComponentsInChildren<Renderer>();
                SetUpperbodyColor(avatarBase, modelData, upperbodyRenderers);
            }

            Transform lowerbodyRoot = avatarBase.ModelRoot.Find("LowerBody");
            if (lowerbodyRoot != null)
            {
                Renderer[] lowerbodyRenderers = lowerbodyRoot.GetComponentsInChildren<Renderer>();
                SetLowerbodyColor(avatarBase, modelData, lowerbodyRenderers);
            }

            Transform feetRoot = avatarBase.ModelRoot.Find("Feet");
            if (feetRoot != null)
            {
                Renderer[] feetRenderers = feetRoot.GetComponentsInChildren<Renderer>();
                SetFeetColor(avatarBase, modelData, feetRenderers);
            }
        }

        /// <summary>
        /// Realistic path for the face texture: the texture named by faceTexture is assigned and
        /// tinted with the skin tone on every face mesh, including inactive ones.
        /// </summary>
        private void SetRealisticAvatarFaceTexture(AvatarBase avatarBase, VRAvatarModelData modelData)
        {
            SkinnedMeshRenderer[] faceSkinnedMeshRenderers = avatarBase.HeadModelRoot.GetComponentsInChildren<SkinnedMeshRenderer>(true);

            // Get skin color
            Color color = AvatarModelUtils.GetUnityColor(modelData.skinTone);

            // Get material by texture string
            Texture2D texture = AvatarCreatorUtils.GetTexture(modelData.faceTexture);
            // Every face renderer receives the same texture object, with its own material instance
            // carrying the tint.
            for (int i = 0; i < faceSkinnedMeshRenderers.Length; i++)
            {
                faceSkinnedMeshRenderers[i].material.mainTexture = texture;
                faceSkinnedMeshRenderers[i].material.color = color;
                faceSkinnedMeshRenderers[i].material.shader = AvatarCreatorUtils.AvatarShader;
            }

            SkinnedMeshRenderer[] jawSkinnedRenderers = avatarBase.JawModelRoot.GetComponentsInChildren<SkinnedMeshRenderer>(true);
            foreach (var jawRenderer in jawSkinnedRenderers)
            {
                jawRenderer.material.shader = AvatarCreatorUtils.AvatarShader;
            }
        }
        /// <summary>
        /// Same dispatch as SetFaceColor. For Stylized both methods end in SetFacialDecoration,
        /// which rebuilds the whole face texture.
        /// </summary>
        public void SetFaceTexture(AvatarBase avatarBase, VRAvatarModelData modelData)
        {
            var type = avatarBase.Type;
            switch(type) 
            {
                case AvatarType.Stylized:
                    SetFacialDecoration(avatarBase, modelData);
                    break;
                case AvatarType.Realistic:
                    SetRealisticAvatarFaceTexture(avatarBase, modelData);
                    break;
            }
        }

        /// <summary>
        /// Always asks the local provider. Any exception, including a null provider, is swallowed
        /// and returned as null, so callers must treat null as "no icon".
        /// </summary>
        public Sprite LoadAvatarPartsIcon(string assetId, string iconCustomizationString = "")
        {
            var assetProvider = GetCorrespondingAssetProvider(defaultAssetSource);
            try
            {
                return assetProvider.LoadAvatarPartsIcon(assetId, iconCustomizationString);
            }
            catch (Exception)
            {
                return null;
            }
        }
        
        /// <summary>
        /// Same pattern as LoadAvatarPartsIcon for NFT parts: local provider, and null on any
        /// exception.
        /// </summary>
        public Sprite LoadNftAvatarPartsIcon(string assetId, AvatarGender gender, string iconCustomizationString = "")
        {
            var assetProvider = GetCorrespondingAssetProvider(defaultAssetSource);
            try
            {
                return assetProvider.LoadNftAvatarPartsIcon(assetId, gender, iconCustomizationString);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns null instead of throwing when the provider or the lookup fails.
        /// </summary>
        public PartDecorationData[] LoadNftAvatarPartsDecoData(string assetId, AvatarGender gender)
        {
            var assetProvider = GetCorrespondingAssetProvider(defaultAssetSource);
            try
            {
                return assetProvider.LoadNftPartDecorationData(assetId, gender);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Stylized only: composites a single face texture from the raw face image, skin color,
        /// beard, eyebrow, makeup and lip mask, and assigns it to every active head renderer. It
        /// returns false on every failure path and true once the texture is applied.
        /// </summary>
        public bool SetFacialDecoration(AvatarBase avatarBase, VRAvatarModelData avatarModelData, AssetSource assetSource = AssetSource.Local)
        {
            if (avatarBase.Type != AvatarType.Stylized)
            {
                Debug.LogError("[AvatarDecorator::SetFacialDecoration] SetFacialDecoration does not support the type of avatar: " + avatarBase.Type.ToString());
                return false;
            }

            // Called without the include-inactive flag, so only active head renderers are updated,
            // unlike the realistic face paths.
            Renderer[] headRenderers = avatarBase.HeadModelRoot.GetComponentsInChildren<Renderer>();

            string beardId = avatarModelData.beardStyle;
            string beardColorString = avatarModelData.beardColor;
            string makeupId = avatarModelData.makeupStyle;
            string makeupColorString = avatarModelData.makeupColor;
            string eyebrowId = avatarModelData.eyebrowStyle;
            string eyebrowColorString = avatarModelData.eyebrowColor;
            string lipsColorString = avatarModelData.lipsColor;
            string hairColorString = avatarModelData.hairColor;

            AvatarAssetProvider assetProvider = GetCorrespondingAssetProvider(assetSource);
            if (assetProvider == null)
            {
                Debug.LogError("[AvatarDecorator::SetFacialDecoration] AvatarAssetProvider not found! AssetSource:" + assetSource.ToString());
                return false;
            }

            // The lip color mask always comes from the local provider, even when the other
            // decorations come from assetSource, so both providers must exist.
            AvatarAssetProvider localAssetProvider = GetCorrespondingAssetProvider(AssetSource.Local);
            if (localAssetProvider == null)
            {
                Debug.LogError("[AvatarDecorator::SetFacialDecoration] Local AvatarAssetProvider not found!");
                return false;
            }

            Texture2D beardTexture = assetProvider.LoadAvatarTextureAsset(beardId);
            Color beardColor = AvatarCreatorUtils.GetColor(beardColorString);
            Texture2D eyebrowTexture = assetProvider.LoadAvatarTextureAsset(eyebrowId);
            Color eyebrowColor = AvatarCreatorUtils.GetColor(eyebrowColorString);
            Texture2D makeupStyleTexture = assetProvider.LoadAvatarTextureAsset(makeupId);
            Color makeupColor = AvatarCreatorUtils.GetColor(makeupColorString);
            Texture2D lipColorMaskTexture = localAssetProvider.LoadLipColorMaskTexture();
            Color lipColor = AvatarCreatorUtils.GetColor(lipsColorString);
            Color hairColor = AvatarCreatorUtils.GetColor(hairColorString);

            // The face texture string is checked only after the beard, eyebrow, makeup and lip
            // textures have been loaded.
            if (string.IsNullOrEmpty(avatarModelData.faceTexture))
            {
                Debug.LogError("[AvatarDecorator::SetFacialDecoration] face texture is null or empty!!");
                return false;
            }

            // Sometimes a raw face texture becomes a 1px x 1px image for an unknown reason.
            // We prevent generation of a tiny texture.
            Texture2D rawFaceTexture = AvatarCreatorUtils.GetTexture(avatarModelData.faceTexture);
            // Retries at most 10 times while both sides are under 30 pixels. A 1x1 result is
            // retried, while 20x40 is accepted because its height reaches 30. If all retries fail,
            // the last small texture is used anyway.
            int retryCount = 0;
            for (retryCount = 0; retryCount < 10; retryCount++)
            {
                if (rawFaceTexture.width >= 30 || rawFaceTexture.height >= 30)
                {
                    break;
                }

                Debug.LogError("[AvatarDecorator::SetFacialDecoration] face texture is too small. Retry. Size: " + rawFaceTexture.width + " x " + rawFaceTexture.height);
                // Each rejected texture is destroyed before fetching again, so only one raw face
                // texture exists at a time.
                Destroy(rawFaceTexture);
                rawFaceTexture = AvatarCreatorUtils.GetTexture(avatarModelData.faceTexture);
            }

            // Skin color comes from skinTone through AvatarCreatorUtils.GetColor, not the
            // AvatarModelUtils conversion used by the realistic path.
            Color skinColor = AvatarCreatorUtils.GetColor(avatarModelData.skinTone);
            // The hair color sent to GenerateFaceTexture is overwritten with the skin color at
            // zero alpha, so the hairColor value read from the data does not reach the composite.
            hairColor = skinColor;
            hairColor.a = 0;
            Texture2D faceTexture = AvatarTextureUtilsComputeShader.GenerateFaceTexture(
                rawFaceTexture,
                skinColor,
                beardTexture,
                beardColor,
                eyebrowTexture,
                eyebrowColor,
                makeupStyleTexture,
                makeupColor,
                lipColorMaskTexture,
                lipColor,
                hairColor);

            // The raw face texture is destroyed right after compositing, because only the
            // generated faceTexture is kept.
            Destroy(rawFaceTexture);

            // Sources are unloaded before the null check on the result, so they are released even
            // when generation fails.
            Resources.UnloadAsset(beardTexture);
            Resources.UnloadAsset(eyebrowTexture);
            Resources.UnloadAsset(makeupStyleTexture);
            Resources.UnloadAsset(lipColorMaskTexture);

            if (faceTexture == null)
            {
                Debug.LogError("[AvatarDecorator::SetFacialDecoration] GenerateFaceTexture failed!");
                return false;
            }
            // Assign Material
            for (int j = 0; j < headRenderers.Length; j++)
            {
                // Every active head renderer gets the composited texture and the avatar shader.
                // Unlike the body parts, the face texture is not added to AllTexturesOnAvatar.
                headRenderers[j].material.mainTexture = faceTexture;
                headRenderers[j].material.shader = AvatarCreatorUtils.AvatarShader;
            }

            return true;
        }

        /// <summary>
        /// Sets the beard directly as shader properties on each given head renderer, instead of
        /// baking it into the face texture as SetFacialDecoration does.
        /// </summary>
        public void SetBeard(AvatarBase avatarBase, VRAvatarModelData avatarModelData, Renderer[] headRenderers, AssetSource assetSource = AssetSource.Local)
        {
            if (avatarBase.Type != AvatarType.Stylized)
            {
                Debug.LogError("[AvatarDecorator::SetBeard] Set beard does not support the type of avatar: " + avatarBase.Type.ToString());
                return;
            }
            string beardId = avatarModelData.beardStyle;
            string beardColorString = avatarModelData.beardColor;

            AvatarAssetProvider assetProvider = GetCorrespondingAssetProvider(assetSource);

            // The beard texture is loaded once and shared by all renderers. It is not unloaded
            // here, because the materials keep referencing it.
            Texture2D beardTexture = assetProvider.LoadAvatarTextureAsset(beardId);
            for (int j = 0; j < headRenderers.Length; j++)
            {
                headRenderers[j].material.SetTexture("_BeardTex", beardTexture);
                headRenderers[j].material.SetColor("_BeardColor", AvatarCreatorUtils.GetColor(beardColorString));
            }
        }

        /// <summary>
        /// Makeup is applied through the "_MakeupTex" and "_MakeupColor" material properties on
        /// each given renderer. Stylized only.
        /// </summary>
        public void SetMakeup(AvatarBase avatarBase, VRAvatarModelData avatarModelData, Renderer[] headRenderers, AssetSource assetSource = AssetSource.Local)
        {
            if (avatarBase.Type != AvatarType.Stylized)
            {
                Debug.LogError("[AvatarDecorator::SetMakeup] Set makeup does not support the type of avatar: " + avatarBase.Type.ToString());
                return;
            }
            string makeupId = avatarModelData.makeupStyle;
            string makeupColorString = avatarModelData.makeupColor;
            AvatarAssetProvider assetProvider = GetCorrespondingAssetProvider(assetSource);

            Texture2D makeupStyleTexture = assetProvider.LoadAvatarTextureAsset(makeupId);
            for (int j = 0; j < headRenderers.Length; j++)
            {
                headRenderers[j].material.SetTexture("_MakeupTex", makeupStyleTexture);
                headRenderers[j].material.SetColor("_MakeupColor", AvatarCreatorUtils.GetColor(makeupColorString));
            }
        }

        /// <summary>
        /// Eyebrows are applied through the "_EyebrowTex" and "_EyebrowColor" properties. The
        /// texture is loaded once from the chosen provider and shared.
        /// </summary>
        public void SetEyebrow(AvatarBase avatarBase, VRAvatarModelData avatarModelData, Renderer[] headRenderers, AssetSource assetSource = AssetSource.Local)
        {
            if (avatarBase.Type != AvatarType.Stylized)
            {
                Debug.LogError("[AvatarDecorator::SetEyebrow] Set eyebrow does not support the type of avatar: " + avatarBase.Type.ToString());
                return;
            }
            string eyebrowId = avatarModelData.eyebrowStyle;
            string eyebrowColorString = avatarModelData.eyebrowColor;
            AvatarAssetProvider assetProvider = GetCorrespondingAssetProvider(assetSource);

            Texture2D eyebrowTexture = assetProvider.LoadAvatarTextureAsset(eyebrowId);
            for (int j = 0; j < headRenderers.Length; j++)
            {
                headRenderers[j].material.SetTexture("_EyebrowTex", eyebrowTexture);
                headRenderers[j].material.SetColor("_EyebrowColor", AvatarCreatorUtils.GetColor(eyebrowColorString));
            }
        }

        /// <summary>
        /// Sets only the "_LipColor" property. No texture is loaded, and no provider is needed.
        /// </summary>
        public void SetLipsColor(AvatarBase avatarBase, VRAvatarModelData avatarModelData, Renderer[] headRenderers)
        {
            if (avatarBase.Type != AvatarType.Stylized)
            {
                Debug.LogError("[AvatarDecorator::SetLipsColor] Set lips does not support the type of avatar: " + avatarBase.Type.ToString());
                return;
            }
            string lipsColorString = avatarModelData.lipsColor;
            Color lipsColor = AvatarCreatorUtils.GetColor(lipsColorString);

            for (int j = 0; j < headRenderers.Length; j++)
            {
                headRenderers[j].material.SetColor("_LipColor", lipsColor);
            }
        }
    }
}
