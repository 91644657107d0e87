/*
 * Builds avatar GameObjects from VRAvatarData and calls back with the resulting AvatarBase.
 * GenerateAvatar picks a route from the data type. VRM types go through AvatarVRMImporter, reading
 * either in-memory bytes or a local .vrm file. Hand-made full-body avatars are instantiated from a
 * prefab held by the local asset provider. Every successful route finishes in
 * SetupAvatarController, which attaches and configures the controller matching the requested
 * control type. The asset providers must be injected with InitializeAssetProvider before a
 * hand-made avatar is generated.
 */
using UnityEngine;
using VRAvatar.AvatarCreator.AssetProvider;
using System.Collections.Generic;
using System;
using System.Linq;

using VRAvatar.AvatarCreator.Decorator;
using VRAvatar.AvatarData;
using VRAvatar.Npc;
using System.IO;
using VRAvatar.VRMAvatar;

namespace VRAvatar.AvatarCreator.Generator
{
    public class AvatarGenerator : MonoBehaviour
    {
        private static readonly string TAG = typeof(AvatarGenerator).FullName;
        private const AssetSource defaultAssetSource = AssetSource.Local;
        /// <summary>
        /// These three providers stay null until InitializeAssetProvider runs, and
        /// GetCorrespondingAssetProvider returns them exactly as stored.
        /// </summary>
        private AvatarAssetProvider localAssetProvider;
        private AvatarAssetProvider assetBundleAssetProvider;
        private AvatarAssetProvider nftAssetProvider;

        private AvatarDecorator avatarDecorator;

        /// <summary>
        /// Screen-height thresholds for the head LODGroup: LOD slot i uses entry i, except that the
        /// last slot built is always given 0.001.
        /// </summary>
        private float[] lodScreenRelativeTransitionHeight = { 0.3f, 0.2f, 0.1f, 0.001f };

        /// <summary>
        /// Any argument may be null. Passing null only fails later, when that provider is fetched
        /// and used.
        /// </summary>
        public void InitializeAssetProvider(AvatarAssetProvider localAssetProvider, AvatarAssetProvider assetBundleAssetProvider, AvatarAssetProvider nftAssetProvider)
        {
            this.localAssetProvider = localAssetProvider;
            this.assetBundleAssetProvider = assetBundleAssetProvider;
            this.nftAssetProvider = nftAssetProvider;
        }

        public void InitializeDecorator(AvatarDecorator avatarDecorator)
        {
            this.avatarDecorator = avatarDecorator;
        }

        /// <summary>
        /// Any AssetSource value not listed here falls back to the local provider, the same as
        /// AssetSource.Local.
        /// </summary>
        private AvatarAssetProvider GetCorrespondingAssetProvider(AssetSource assetSource)
        {
            switch (assetSource)
            {
                case AssetSource.Local:
                    return localAssetProvider;
                case AssetSource.AssetBundle:
                    return assetBundleAssetProvider;
                case AssetSource.Nft:
                    return nftAssetProvider;
                default:
                    return localAssetProvider;
            }
        }

        /// <param name="avatarData">The avatar data corresponding to the avatar,</param>
        /// <param name="generateLod">The type of lod that makes the model.</param>
        /// <param name="successCallback">The action that after the generation success.</param>
        /// <param name="failedCallback">The action that after the generation failed.</param>
        /// <param name="avatarControlType">The control type of generated avatar</param>
        public void GenerateAvatar(VRAvatarData avatarData, AvatarGenerateLod generateLod, Action<AvatarBase> successCallback = null, Action <string> failedCallback = null
            , AvatarControlType avatarControlType = AvatarControlType.VrControl)
        {
            // The data type alone chooses the route; generateLod is passed along, but the VRM and
            // hand-made routes both record GeneratedLod as None.
            AvatarType avatarType = avatarData.DataType;

            switch (avatarType)
            {
                case AvatarType.HandMadeAvatarFullBody:
                    GenerateHandMadeFullBodyAvatar(avatarData, generateLod, successCallback, failedCallback, avatarControlType);
                    break;
                case AvatarType.Vrm:
                case AvatarType.Stylized:
                case AvatarType.Realistic:
                case AvatarType.NftVrm:
                case AvatarType.CartoonFullBodyVrm:
                case AvatarType.Realistic2Vrm:
                case AvatarType.Cartoon2Vrm:
                    GenerateVrmAvatar(avatarData, generateLod, successCallback, failedCallback, avatarControlType);
                    break;
                default:
                    // Unsupported types only log here, so neither successCallback nor
                    // failedCallback is invoked and the caller gets no result.
                    Debug.LogError($"[{nameof(AvatarGenerator)}::{nameof(GenerateAvatar)}] The type of avatar is not supported: {avatarData.DataType.ToString()}");
                    break;
            }
        }

        /// <summary>
        /// Three routes share one identical completion callback: NPC control, which requires
        /// BinaryData; other control types that have BinaryData; and other control types without
        /// it, which load a local .vrm file. The precondition failures on the NPC route and the
        /// file route invoke failedCallback and then throw, so callers must handle both.
        /// </summary>
        private void GenerateVrmAvatar(VRAvatarData avatarData, AvatarGenerateLod generateLod, Action<AvatarBase> successCallback = null, Action<string> failedCallback = null
            , AvatarControlType avatarControlType = AvatarControlType.VrControl)
        {
            AvatarVRMImporter avatarVRMImporter = new AvatarVRMImporter();

            // Only the file route assigns this path. The lambdas capture the variable itself, so
            // the deletion step sees whatever value it holds when the import completes.
            string vrmFile = string.Empty;
            if (avatarControlType == AvatarControlType.NpcControl)
            {
                Debug.Log($"[{nameof(AvatarGenerator)}::{nameof(GenerateVrmAvatar)}] Load Npc avatar");
                // The NPC route cannot fall back to a local file, so missing bytes are reported to
                // failedCallback and also thrown.
                if (avatarData.BinaryData == null)
                {
                    Debug.LogError($"[{nameof(AvatarGenerator)}::{nameof(GenerateVrmAvatar)}] Binary data is null");
                    failedCallback?.Invoke("Binary data is null");
                    throw new Exception("Binary data is null");
                }

                // The same completion logic as in the other two branches: clean up the file, tag
                // the model, register culling transforms and attach the controller. A change made
                // here must be repeated in both copies below.
                avatarVRMImporter.ImportAvatar(avatarData.BinaryData, (model, meshList) =>
                {
                    // delete vrm file after avatar creation is finished
                    if (!AvatarCreatorManager.VrmCachingEnabled)
                    {
                        // A failed delete is reported through failedCallback, but execution
                        // continues, so successCallback still fires afterwards and the caller can
                        // receive both callbacks.
                        try
                        {
                            Debug.Log($"[{nameof(AvatarGenerator)}::OnLoaded] Delete vrm avatar: {vrmFile}");
                            if (File.Exists(vrmFile)) File.Delete(vrmFile);
                        }
                        catch (IOException ex)
                        {
                            Debug.LogError($"[{TAG}] Delete vrm avatar file failed! throw exception: {ex.Message}");
                            failedCallback?.Invoke($"Delete vrm avatar file failed! throw exception: {ex.Message}");
                        }
                    }

                    // The imported model has no AvatarBase yet. Type must be set before
                    // SetupAvatarController, because that method switches on avatarBase.Type.
                    var avatarBase = model.AddComponent<AvatarBase>();
                    avatarBase.Type = avatarData.DataType;

                    // Only these three types carry a customization gender; the integer in
                    // CustomizationData.gender is cast straight to AvatarGender without a range
                    // check.
                    if (avatarData.DataType == AvatarType.CartoonFullBodyVrm ||
                        avatarData.DataType == AvatarType.Realistic2Vrm ||
                        avatarData.DataType == AvatarType.Cartoon2Vrm)
                    {
                        AvatarGender avatarGender = (AvatarGender)avatarData.ModelData.CustomizationData.gender;
                        avatarBase.Gender = avatarGender;
                    }
                    avatarBase.GeneratedLod = AvatarGenerateLod.None;
                    avatarBase.SetupReferencesByHumanBodyBones();

                    // NOTE: since the vrm has many renderers, we need to put them under section of culling renderers.
                    foreach (var mesh in meshList)
                    {
                        // Every mesh returned by the importer is registered for culling. This has
                        // to happen before SetupAvatarController, which copies
                        // avatarBase.CullingTransforms into the controller.
                        avatarBase.AddCullingTransform(mesh.transform);
                    }

                    // The configured AvatarBase is handed to successCallback only after the
                    // controller is attached and configured.
                    SetupAvatarController(avatarBase, avatarControlType);

                    successCallback?.Invoke(avatarBase);
                    return;
                }, failedCallback);
            }
            else
            {
                // For VR or no-control avatars, bytes already held in memory take precedence over
                // any file on disk.
                if (avatarData.BinaryData != null)
                {
                    Debug.Log($"[{nameof(AvatarGenerator)}::{nameof(GenerateVrmAvatar)}] Load Npc avatar with existing binary data.");
                    // Identical to the NPC completion callback above. Here vrmFile is still
                    // unassigned, so the deletion step has no file path to work with.
                    avatarVRMImporter.ImportAvatar(avatarData.BinaryData, (model, meshList) =>
                    {
                        // delete vrm file after avatar creation is finished
                        if (!AvatarCreatorManager.VrmCachingEnabled)
                        {
                            try
                            {
                                Debug.Log($"[{nameof(AvatarGenerator)}::OnLoaded] Delete vrm avatar: {vrmFile}");
                                if (File.Exists(vrmFile)) File.Delete(vrmFile);
                            }
                            catch (IOException ex)
                            {
                                Debug.LogError($"[{TAG}] Delete vrm avatar file failed! throw exception: {ex.Message}");
                                failedCallback?.Invoke($"Delete vrm avatar file failed! throw exception: {ex.Message}");
                            }
                        }

                        var avatarBase = model.AddComponent<AvatarBase>();
                        avatarBase.Type = avatarData.DataType;

                        if (avatarData.DataType == AvatarType.CartoonFullBodyVrm ||
                        avatarData.DataType == AvatarType.Realistic2Vrm ||
                        avatarData.DataType == AvatarType.Cartoon2Vrm)
                        {
                            AvatarGender avatarGender = (AvatarGender)avatarData.ModelData.CustomizationData.gender;
                            avatarBase.Gender = avatarGender;
                        }

                        avatarBase.GeneratedLod = AvatarGenerateLod.None;
                        avatarBase.SetupReferencesByHumanBodyBones();

                        // NOTE: since the vrm has many renderers, we need to put them under section of culling renderers.
                        foreach (var mesh in meshList)
                        {
                            avatarBase.AddCullingTransform(mesh.transform);
                        }

                        SetupAvatarController(avatarBase, avatarControlType);

                        successCallback?.Invoke(avatarBase);
                        return;
                    }, failedCallback);
                }
                else
                {
                    /// Get Local Vrm File Path
                    var vrmAvatarBinaryDataHelper = new VrmAvatarBinaryDataHelper(avatarData);
                    // The directory and the file name both come from VrmAvatarBinaryDataHelper for
                    // this avatar's data, so the path is derived from avatarData rather than
                    // passed in.
                    vrmFile = Path.Combine(vrmAvatarBinaryDataHelper.GetBinaryDataLocalDirectory(), vrmAvatarBinaryDataHelper.GetVrmFileName());

                    Debug.Log($"[{nameof(AvatarGenerator)}::{nameof(GenerateVrmAvatar)}] Path: {vrmFile}");

                    // A missing file is reported to failedCallback and then thrown, matching the
                    // NPC route's handling of missing bytes.
                    if (!File.Exists(vrmFile))
                    {
                        Debug.LogError($"[{nameof(AvatarGenerator)}::{nameof(GenerateVrmAvatar)}] Path not exists: {vrmFile}");
                        failedCallback?.Invoke("File not exists");
                        throw new Exception("File not exists");
                    }

                    // This is the only route where vrmFile names a real file. Unless
                    // VrmCachingEnabled is set, the callback deletes that file once the model has
                    // loaded, so the next generation has to obtain it again.
                    avatarVRMImporter.ImportAvatar(vrmFile, (model, meshList) =>
                    {
                        // delete vrm file after avatar creation is finished
                        if (!AvatarCreatorManager.VrmCachingEnabled)
                        {
                            try
                            {
                                Debug.Log($"[{nameof(AvatarGenerator)}::OnLoaded] Delete vrm avatar: {vrmFile}");
                                if (File.Exists(vrmFile)) File.Delete(vrmFile);
                            }
                            catch (IOException ex)
                            {
                                Debug.LogError($"[{TAG}] Delete vrm avatar file failed! throw exception: {ex.Message}");
                                failedCallback?.Invoke($"Delete vrm avatar file failed! throw exception: {ex.Message}");
                            }
                        }

                        var avatarBase = model.AddComponent<AvatarBase>();
                        avatarBase.Type = avatarData.DataType;

                        if (avatarData.DataType == AvatarType.CartoonFullBodyVrm ||
                        avatarData.DataType == AvatarType.Realistic2Vrm ||
                        avatarData.DataType == AvatarType.Cartoon2Vrm)
                        {
                            AvatarGender avatarGender = (AvatarGender)avatarData.ModelData.CustomizationData.gender;
                            avatarBase.Gender = avatarGender;
                        }

                        avatarBase.GeneratedLod = AvatarGenerateLod.None;
                        avatarBase.SetupReferencesByHumanBodyBones();

                        // NOTE: since the vrm has many renderers, we need to put them under section of culling renderers.
                        foreach (var mesh in meshList)
                        {
                            avatarBase.AddCullingTransform(mesh.transform);
                        }

                        SetupAvatarController(avatarBase, avatarControlType);

                        successCallback?.Invoke(avatarBase);
                        return;
                    }, failedCallback);
                }
            }
        }

        private void GenerateHandMadeFullBodyAvatar(VRAvatarData avatarData, AvatarGenerateLod generateLod, System.Action<AvatarBase> successCallback = null,
            Action<string> failedCallback = null, AvatarControlType avatarControlType = AvatarControlType.VrControl)
        {
            // Hand-made avatars are always read from the local provider, whatever source the data
            // names.
            var targetAssetProvider = GetCorrespondingAssetProvider(AssetSource.Local);
            var avatarIndex = avatarData.ModelData.AvatarIndex.ToString();

            // The asset key is the avatar index as a decimal string, for example index 3 becomes
            // "3".
            var avatarObject = targetAssetProvider.LoadHandMadeAvatarAsset(avatarIndex);

            // A missing asset is reported only through failedCallback; no exception is thrown on
            // this route.
            if (avatarObject == null)
            {
                failedCallback?.Invoke($"{avatarIndex} generate failed");
                return;
            }
            // The prefab must already carry an AvatarBase, because the instance's component is
            // used directly and no component is added.
            var avatarBase = UnityEngine.Object.Instantiate(avatarObject).GetComponent<AvatarBase>();
            avatarBase.Type = AvatarType.HandMadeAvatarFullBody;
            avatarBase.GeneratedLod = AvatarGenerateLod.None;
            // Type is set first so that SetupAvatarController picks the non-VRM defaults for this
            // avatar.
            SetupAvatarController(avatarBase, avatarControlType);

            successCallback?.Invoke(avatarBase);
        }

        private void GenerateBodyCustomizableAvatar(VRAvatarData avatarData, AvatarGenerateLod generateLod, Action<AvatarBase> successCallback = null,
            Action<string> failedCallback = null, AvatarControlType avatarControlType = AvatarControlType.VrControl)
        {
            // Only logs an error: no avatar is built and neither callback is invoked.
            Debug.LogError($"[{TAG}] Does not support body customizable avatar anymore.");
        }

        /// <summary>
        /// Coroutine that loads up to three head LOD variants, keeps the first as the avatar, and
        /// merges the others into a single LODGroup on its ModelRoot before calling
        /// completedCallback. At least one of the Lod1–Lod3 flags must be set in generateLod; with
        /// none set, allLodAvatar is empty and allLodAvatar[0] throws. The loaded instances are
        /// deactivated on load, and none of them is reactivated here.
        /// </summary>
        private System.Collections.IEnumerator GenerateBodyCustomizableAvatarBaseHead(AvatarGender gender, AvatarGenerateLod generateLod, AvatarType type, 
            AvatarControlType avatarControlType = AvatarControlType.VrControl, Action<AvatarBase> completedCallback = null)
        {
            var assetSource = AssetSource.Local;
            var assetProvider = GetCorrespondingAssetProvider(assetSource);

            List<AvatarBase> allLodAvatar = new List<AvatarBase>();

            bool baseLodIsLoaded = false;

            // generateLod is a bit flag set, so each LOD is tested independently. For example,
            // Lod1|Lod3 loads two variants, and the Lod3 variant becomes slot 1.
            if ((generateLod & AvatarGenerateLod.Lod1) != AvatarGenerateLod.None)
            {
                var lod1Avatar = UnityEngine.Object.Instantiate(assetProvider.LoadAvatarHeadAsset(gender, type, AvatarLod.Lod1));
                lod1Avatar.SetActive(false);
                // The first loaded variant keeps its VRAvatarController unless control is
                // NoVrControl; each later variant loses its controller, because only the first
                // survives.
                if (baseLodIsLoaded || avatarControlType == AvatarControlType.NoVrControl)
                {
                    UnityEngine.Object.Destroy(lod1Avatar.GetComponent<VRAvatarController>());
                }

                allLodAvatar.Add(lod1Avatar.GetComponent<AvatarBase>());
                baseLodIsLoaded = true;
                Debug.Log($"[{TAG}::{nameof(GenerateAvatar)}] Load LOD1");
            }

            // Yielding null resumes on the next frame, so each variant is instantiated in a
            // separate frame.
            yield return null;

            if ((generateLod & AvatarGenerateLod.Lod2) != AvatarGenerateLod.None)
            {
                var lod2Avatar = UnityEngine.Object.Instantiate(assetProvider.LoadAvatarHeadAsset(gender, type, AvatarLod.Lod2));
                lod2Avatar.SetActive(false);
                if (baseLodIsLoaded || avatarControlType == AvatarControlType.NoVrControl)
                {
                    UnityEngine.Object.Destroy(lod2Avatar.GetComponent<VRAvatarController>());
                }

                allLodAvatar.Add(lod2Avatar.GetComponent<AvatarBase>());
                baseLodIsLoaded = true;
                Debug.Log($"[{TAG}::{nameof(GenerateAvatar)}] Load LOD2");
            }

            yield return null;

            if ((generateLod & AvatarGenerateLod.Lod3) != AvatarGenerateLod.None)
            {
                var lod3Avatar = UnityEngine.Object.Instantiate(assetProvider.LoadAvatarHeadAsset(gender, type, AvatarLod.Lod3));
                lod3Avatar.SetActive(false);
                if (baseLodIsLoaded || avatarControlType == AvatarControlType.NoVrControl)
                {
                    UnityEngine.Object.Destroy(lod3Avatar.GetComponent<VRAvatarController>());
                }

                allLodAvatar.Add(lod3Avatar.GetComponent<AvatarBase>());
                baseLodIsLoaded = true;
                Debug.Log($"[{TAG}::{nameof(GenerateAvatar)}] Load LOD3");
            }

            yield return null;

            // The first loaded variant, which may be Lod2 or Lod3 if Lod1 was not requested,
            // becomes the base avatar that all others merge into.
            var targetAvatarBase = allLodAvatar[0];
            targetAvatarBase.GeneratedLod = generateLod;
            targetAvatarBase.Type = type;

            var lodGroup = targetAvatarBase.ModelRoot.gameObject.AddComponent<LODGroup>();

            // One LOD slot per loaded variant. LOD is a struct, so the slots below are filled by
            // writing into array elements in place.
            LOD[] lods = new LOD[allLodAvatar.Count];

            // Any LODGroup already on the head or jaw roots is removed, so the new group on
            // ModelRoot is the only one governing these renderers.
            var previousHeadLODGroup = targetAvatarBase.HeadModelRoot.GetComponent<LODGroup>();
            if (previousHeadLODGroup != null)
            {
                UnityEngine.Object.Destroy(previousHeadLODGroup);
            }

            var previousJawLODGroup = targetAvatarBase.JawModelRoot.GetComponent<LODGroup>();
            if (previousJawLODGroup != null)
            {
                UnityEngine.Object.Destroy(previousJawLODGroup);
            }

            // The first child of each root is taken as that root's skinned mesh; the LOD merge
            // relies on this child layout.
            var lod0HeadMesh = targetAvatarBase.HeadModelRoot.GetChild(0).GetComponent<SkinnedMeshRenderer>();
            var lod0JawMesh = targetAvatarBase.JawModelRoot.GetChild(0).GetComponent<SkinnedMeshRenderer>();

            var leftEyeRenderer = targetAvatarBase.LeftEyeRenderer;
            var rightEyeRenderer = targetAvatarBase.RightEyeRenderer;

            List<Renderer> avatarRenderers = new List<Renderer>();
            avatarRenderers.Add(lod0HeadMesh);
            avatarRenderers.Add(lod0JawMesh);
            avatarRenderers.Add(leftEyeRenderer);
            avatarRenderers.Add(rightEyeRenderer);

            // Slot 0 draws the base head and jaw plus both eye renderers, switching away below 0.3
            // of screen height.
            lods[0].renderers = avatarRenderers.ToArray();
            lods[0].screenRelativeTransitionHeight = lodScreenRelativeTransitionHeight[0];

            // Each later variant contributes its own head and jaw meshes, while the base eye
            // renderers are shared, so the eyes render at every level.
            for (int i = 1; i < allLodAvatar.Count; i++)
            {
                var lodAvatarBase = allLodAvatar[i];
                var lodHeadMesh = lodAvatarBase.HeadModelRoot.GetChild(0).GetComponent<SkinnedMeshRenderer>();
                // The base mesh and this variant's mesh are passed to
                // AvatarCreatorUtils.MergeMeshLod before the variant's GameObject is destroyed
                // below.
                AvatarCreatorUtils.MergeMeshLod(lod0HeadMesh, lodHeadMesh);

                var lodJawMesh = lodAvatarBase.JawModelRoot.GetChild(0).GetComponent<SkinnedMeshRenderer>();
                AvatarCreatorUtils.MergeMeshLod(lod0JawMesh, lodJawMesh);

                List<Renderer> avatarLODRenderers = new List<Renderer>();
                avatarLODRenderers.Add(lodHeadMesh);
                avatarLODRenderers.Add(lodJawMesh);
                avatarLODRenderers.Add(leftEyeRenderer);
                avatarLODRenderers.Add(rightEyeRenderer);

                lods[i].renderers = avatarLODRenderers.ToArray();
                // With three variants the heights are 0.3, 0.2, 0.001; with two they are 0.3,
                // 0.001. The last slot always gets 0.001.
                lods[i].screenRelativeTransitionHeight = (i == allLodAvatar.Count - 1) ? 0.001f : lodScreenRelativeTransitionHeight[i]; // lowest LOD

                // NOTE: we don't need additional lod avatar however we need to merge the base mesh of other lods into one,
                //       remove them after mesh merge is finished
                Destroy(allLodAvatar[i].gameObject);
            }

            // SetLODs runs only after every slot has been filled.
            lodGroup.SetLODs(lods);

            // Head, jaw and both eyes are registered as culling transforms on the base avatar.
            targetAvatarBase.AddCullingTransform(targetAvatarBase.HeadModelRoot);
            targetAvatarBase.AddCullingTransform(targetAvatarBase.JawModelRoot);
            targetAvatarBase.AddCullingTransform(targetAvatarBase.LeftEyeRenderer.transform);
            targetAvatarBase.AddCullingTransform(targetAvatarBase.RightEyeRenderer.transform);

            // Each eye renderer is reparented onto its eye bone with a zero local pose, so it
            // follows the bone.
            targetAvatarBase.LeftEyeRenderer.transform.SetParent(targetAvatarBase.LeftEyeBone);
            targetAvatarBase.LeftEyeRenderer.transform.localPosition = Vector3.zero;
            targetAvatarBase.LeftEyeRenderer.transform.localRotation = Quaternion.identity;

            targetAvatarBase.RightEyeRenderer.transform.SetParent(targetAvatarBase.RightEyeBone);
            targetAvatarBase.RightEyeRenderer.transform.localPosition = Vector3.zero;
            targetAvatarBase.RightEyeRenderer.transform.localRotation = Quaternion.identity;

            // allLodAvatar[0] is the same object as targetAvatarBase; the destroyed variants are
            // only in later indices.
            completedCallback?.Invoke(allLodAvatar[0]);
        }

        /// <summary>
        /// Attaches the controller type required by controlType and configures it from
        /// avatarBase.Type and CullingTransforms, so both must be set before this call.
        /// </summary>
        private void SetupAvatarController(AvatarBase avatarBase, AvatarControlType controlType)
        {
            // May be null, or may come from the prefab or the imported model.
            VRAvatarController avatarController = avatarBase.gameObject.GetComponent<VRAvatarController>();

            // NoVrControl strips any controller and returns early, so none of the configuration
            // below applies.
            if (controlType == AvatarControlType.NoVrControl)
            {
                if (avatarController != null)
                {
                    Destroy(avatarController);
                }
                return;
            }
            
            // NPC control always replaces an existing controller with a fresh NpcAvatarController;
            // the assignment to avatarController means NpcAvatarController can be held as a
            // VRAvatarController.
            if (controlType == AvatarControlType.NpcControl)
            {
                if (avatarController != null)
                {
                    Destroy(avatarController);
                }
                avatarController = avatarBase.gameObject.AddComponent<NpcAvatarController>();
            }
            else if (avatarController == null)
            {
                // Other control types reuse an existing controller and only add one when it is
                // absent.
                avatarController = avatarBase.gameObject.AddComponent<VRAvatarController>();
            }

            // Every VRM-based type gets VRM eye tracking, lip sync and expressions, uniform-scale
            // calibration and the VRM skeleton. All other types, including unlisted ones, get the
            // blend-shape defaults.
            switch (avatarBase.Type)
            {
                case AvatarType.Stylized:
                case AvatarType.Realistic:
                case AvatarType.Vrm:
                case AvatarType.NftVrm:
                case AvatarType.CartoonFullBodyVrm:
                case AvatarType.Realistic2Vrm:
                case AvatarType.Cartoon2Vrm:
                    avatarController.EyeTrackingType = EyeTrackingType.LookAtIKForVRM;
                    avatarController.LipSyncType = LipSyncType.SalsaLipSyncForVRM;
                    avatarController.FacialExpressionType = FacialExpressionType.VRM;
                    avatarController.CalibrationType = CalibrationType.UniformScale;
                    avatarController.AvatarData.AvatarSkeletonType = SkeletonType.Vrm;

                    // the face: the mesh that the VRM's blend shape clips move
                    Transform face = avatarController.GetComponent<VRM.VRMBlendShapeProxy>()?.BlendShapeAvatar.Clips.SelectMany(clip => clip.Values)
                        .Select(binding => avatarController.transform.Find(binding.RelativePath)).FirstOrDefault(t => t != null);
                    // The face is found by flattening every blend-shape clip's bindings and
                    // resolving each RelativePath under the controller, taking the first that
                    // exists. With no VRMBlendShapeProxy the search yields null and
                    // HeadSkinnedMesh is left unchanged.
                    if (face != null)
                    {
                        avatarController.HeadSkinnedMesh = face.GetComponent<SkinnedMeshRenderer>();
                    }

                    // The Head bone is used here despite the variable's name, and GetBoneTransform
                    // returns null when the humanoid rig does not map that bone.
                    var animatorComponent = avatarController.gameObject.GetComponent<Animator>();

                    Transform leftEyeBone = animatorComponent.GetBoneTransform(HumanBodyBones.Head);
                    if (leftEyeBone == null)
                    {
                        // Without a Head bone, a fixed upward offset of 0.1 with no forward
                        // component is used.
                        avatarController.AvatarData.EyeCenterOffset = new Vector3(0, 0.1f, 0);
                    }
                    else
                    {
                        // Height is measured from this generator's own transform. For example, a
                        // head at 1.5 gives a ratio of 1.5 / 1.7 ≈ 0.882 and a shift of 0.1 ×
                        // 0.882 ≈ 0.088.
                        var leftEyePositionY = leftEyeBone.position.y - this.transform.position.y;
                        float maxEyeHeight = 1.7f;
                        float eyeOffsetFromTop = 0.1f;
                        float leftEyeRatio = leftEyePositionY / maxEyeHeight;
                        float eyeShiftY = eyeOffsetFromTop * leftEyeRatio;
                        // Heads below 1.0 get no vertical shift. For example, a head at 0.9 gives
                        // an offset of (0, 0, 0.1).
                        if (leftEyePositionY < 1.0f)
                        {
                            eyeShiftY = 0;
                        }

                        avatarController.AvatarData.EyeCenterOffset = new Vector3(0, eyeShiftY, 0.1f);
                    }
                    break;
                case AvatarType.HandMadeAvatarHead:
                case AvatarType.HandMadeAvatarFullBody:
                case AvatarType.HalfBody:
                default:
                    // Non-VRM avatars keep whatever EyeCenterOffset and skeleton type they already
                    // have; only these four settings change.
                    avatarController.EyeTrackingType = EyeTrackingType.LookAtIK;
                    avatarController.LipSyncType = LipSyncType.SalsaLipSyncV2;
                    avatarController.FacialExpressionType = FacialExpressionType.BlendShape;
                    avatarController.CalibrationType = CalibrationType.AvatarSkeletonAdjustment;
                    break;
            }

            // The head is detected from the avatar's transform only when none has been assigned,
            // so a value already present on the controller is kept.
            if (avatarController.AvatarData.Head == null)
            {
                avatarController.AvatarData.DetectHead(avatarBase.gameObject.transform);
            }

            // A missing algorithm prefab is filled from a Resources asset named
            // "MachineLearningAlgorithm"; an existing assignment is left in place.
            if (avatarController.MachineLearningAlgorithmPrefab == null)
            {
                avatarController.MachineLearningAlgorithmPrefab = Resources.Load<GameObject>("MachineLearningAlgorithm");
            }

            // The culling collection is passed to the controller only when the avatar has one;
            // otherwise the controller keeps its current value.
            if (avatarBase.CullingTransforms != null)
            {
                avatarController.CameraCullingTransforms = avatarBase.CullingTransforms;
            }
        }
    }
}
