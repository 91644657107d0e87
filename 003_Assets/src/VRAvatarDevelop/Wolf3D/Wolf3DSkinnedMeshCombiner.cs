/*
 * Builds one skinned mesh from several skinned renderers and gives it a single material whose
 * textures are packed into an atlas. CombineMeshes merges the renderers' bone lists by bone name
 * and remaps every vertex's bone weights onto the merged list. It bakes each source's current pose
 * into a mesh expressed in the target transform's space and moves its UVs into the region set by
 * its combine data. It then merges everything into one sub-mesh with new bind poses. The material
 * and atlas are built only while no material is held; Release destroys them. The source renderers'
 * GameObjects are destroyed at the end.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VRAvatarDevelop.Wolf3D
{
    /// <summary>
    /// A skinned mesh combiner that computes the utilized bones and distributed texture atlas for the combine result dynamically.
    /// </summary>
    public class Wolf3DSkinnedMeshCombiner
    {
        /// <summary>
        /// These references are filled from the texture combiner only so Release can destroy the
        /// generated textures.
        /// </summary>
        private Texture2D albedoMapRef = null;
        private Texture2D normalMapRef = null;
        private Texture2D specularMapRef = null;
        private Texture2D skinMaskMapRef = null;
        private Texture2D shirtMaskMapRef = null;
        private Material combinedMaterial = null;

        /// <summary>
        /// Assigning a non-null material here makes CombineMeshes skip building the atlas and use
        /// it as is.
        /// </summary>
        public Material CombinedMaterial
        {
            get { return combinedMaterial; }
            set { combinedMaterial = value; }
        }

        /// <summary>
        /// Safe to call repeatedly: each object is destroyed once and its field cleared.
        /// </summary>
        public void Release()
        {
            if (combinedMaterial != null)
            {
                UnityEngine.Object.Destroy(combinedMaterial);
                combinedMaterial = null;
            }

            if (albedoMapRef != null)
            {
                UnityEngine.Object.Destroy(albedoMapRef);
                albedoMapRef = null;
            }

            if (normalMapRef != null)
            {
                UnityEngine.Object.Destroy(normalMapRef);
                normalMapRef = null;
            }

            if (specularMapRef != null)
            {
                UnityEngine.Object.Destroy(specularMapRef);
                specularMapRef = null;
            }

            if (skinMaskMapRef != null)
            {
                UnityEngine.Object.Destroy(skinMaskMapRef);
                skinMaskMapRef = null;
            }

            if (shirtMaskMapRef != null)
            {
                UnityEngine.Object.Destroy(shirtMaskMapRef);
                shirtMaskMapRef = null;
            }
        }
        /// <summary>
        /// Combines the given data renderers to a combined mesh, and assign the material composition to the specified combined renderer's material.
        /// </summary>
        public void CombineMeshes(SkinnedMeshCombineData[] skinnedMeshDataList, Transform combinedBoneRoot, Transform combinedTransform, SkinnedMeshRenderer currentCombinedMeshRenderer)
        {
            int combinedSubMeshCount = 0;

            foreach (SkinnedMeshCombineData skinnedMeshData in skinnedMeshDataList)
            {
                combinedSubMeshCount += skinnedMeshData.Renderer.sharedMesh.subMeshCount;
            }

            var meshesToBeCombined = new List<CombineInstance>();
            var utilizedBones = new List<Transform>();
            var utilizedBoneWeights = new List<BoneWeight>();
            var albedoMaps = new List<Texture2D>();
            var normalMaps = new List<Texture2D>();
            var specularMaps = new List<Texture2D>();
            var roughnessValues = new List<float>();
            var metallicValues = new List<float>();
            var skinMasks = new List<Texture2D>();
            var additionalMasks = new List<Texture2D>();
            Texture2D shirtPattern = null;
            Color baseColor = Color.white;
            Color shirtColor = Color.white;
            float patternScale = 1.0f;

            // Bones are merged by name: if the upper body and hand both bind a bone named Spine,
            // the first renderer's Spine transform is kept and shared.
            Dictionary<string, Transform> utilizedBoneNameToTransformHash = new Dictionary<string, Transform>();
            Dictionary<string, int> utilizedBoneNameToIndexHash = new Dictionary<string, int>();
            // Maps a renderer's own bone index to the merged index; cleared for each renderer
            // because those indices are per renderer.
            Dictionary<int, int> sourceBoneIndexToUtilizedBoneIndexHash = new Dictionary<int, int>();

            /// For each data index, record all data needed to combine the meshes.
            for (int i = 0; i < skinnedMeshDataList.Length; i++)
            {
                SkinnedMeshRenderer renderer = skinnedMeshDataList[i].Renderer;

                // Record all referenced bones and compute local : utilized bone pairs.
                Transform[] allUtilizedTransformsOfRenderer = renderer.bones;
                sourceBoneIndexToUtilizedBoneIndexHash.Clear();

                for (int j = 0; j < allUtilizedTransformsOfRenderer.Length; j++)
                {
                    bool isDuplicatedWithOtherUtilizedBone = false;

                    Transform utilizedBone = allUtilizedTransformsOfRenderer[j];
                    // The first renderer to bring a bone name fixes both its transform and its
                    // merged index.
                    if (!utilizedBoneNameToTransformHash.TryGetValue(utilizedBone.name, out Transform utilizedBone2))
                    {
                        utilizedBoneNameToTransformHash.Add(utilizedBone.name, utilizedBone);
                        utilizedBoneNameToIndexHash.Add(utilizedBone.name, utilizedBones.Count);
                        sourceBoneIndexToUtilizedBoneIndexHash.Add(j, utilizedBones.Count);
                        utilizedBones.Add(utilizedBone);
                    }
                    else
                    {
                        if (utilizedBoneNameToIndexHash.TryGetValue(utilizedBone.name, out int existingIndex))
                        {
                            sourceBoneIndexToUtilizedBoneIndexHash.Add(j, existingIndex);
                        }
                        else
                        {
                            Debug.LogError("Fatal error, the bone: " + utilizedBone.name + " has no index hash but it has transform hash.");
                        }
                    }
                }

                /// Re-map each bone weight of the every vertex so each weight is linked to the corresponding utilized bone.
                Mesh sourceSharedMesh = renderer.sharedMesh;
                foreach (BoneWeight sourceBoneWeight in sourceSharedMesh.boneWeights)
                {
                    BoneWeight boneWeight = sourceBoneWeight;
                    // If upper body already put Spine at merged index 3 and the hand's bones are
                    // [Hand, Spine], a hand weight on local index 1 becomes 3. An index outside
                    // the renderer's bones makes the dictionary lookup throw.
                    boneWeight.boneIndex0 = sourceBoneIndexToUtilizedBoneIndexHash[boneWeight.boneIndex0];
                    boneWeight.boneIndex1 = sourceBoneIndexToUtilizedBoneIndexHash[boneWeight.boneIndex1];
                    boneWeight.boneIndex2 = sourceBoneIndexToUtilizedBoneIndexHash[boneWeight.boneIndex2];
                    boneWeight.boneIndex3 = sourceBoneIndexToUtilizedBoneIndexHash[boneWeight.boneIndex3];
                    // Weights are appended renderer by renderer, the same order in which meshes
                    // are added below, so they line up with the combined vertices.
                    utilizedBoneWeights.Add(boneWeight);
                }
                /// Retrieve each texture of the mesh renderer for computing texture with corresponding data.
                Material rendererMaterial = renderer.sharedMaterial;
                // Albedo map
                var albedoMap = rendererMaterial.GetTexture("_MainTex") as Texture2D;
                albedoMaps.Add(albedoMap);
                // Normal map
                var normalMap = rendererMaterial.GetTexture("_BumpMap") as Texture2D;
                normalMaps.Add(normalMap);
                // Specular map
                var specularMap = rendererMaterial.GetTexture("_SpecularTex") as Texture2D;
                specularMaps.Add(specularMap);
                // Skin mask
                var skinMask = rendererMaterial.GetTexture("_maskSkin") as Texture2D;
                skinMasks.Add(skinMask);
                // Additional mask
                var additionalMask = rendererMaterial.GetTexture("_maskAdditional") as Texture2D;
                additionalMasks.Add(additionalMask);
                // Roughness & metallic
                roughnessValues.Add(rendererMaterial.GetFloat("_Roughness"));
                metallicValues.Add(rendererMaterial.GetFloat("_Metallic"));

                // Only the first renderer supplies the shirt pattern, colors and pattern scale for
                // the combined material.
                if (i == 0)
                {
                    // Shirt pattern
                    shirtPattern = rendererMaterial.GetTexture("_shirtPattern") as Texture2D;
                    // Global color
                    baseColor = rendererMaterial.GetColor("_Color");
                    // Shirt color
                    shirtColor = rendererMaterial.GetColor("_shirtColor");
                    // Global scale factor
                    patternScale = rendererMaterial.GetFloat("_patternScale");
                }

                CombineInstance combineInstance = new CombineInstance();
                combineInstance.mesh = new Mesh();
                // BakeMesh captures the renderer's current deformed pose, so the combined mesh
                // starts in that pose, not the original bind pose.
                renderer.BakeMesh(combineInstance.mesh);

                // Maps the baked vertices from the renderer's space through world space into the
                // target transform's space.
                combineInstance.transform = combinedTransform.worldToLocalMatrix * renderer.transform.localToWorldMatrix;
                meshesToBeCombined.Add(combineInstance);
                // Done after adding to the list; the CombineInstance holds the mesh by reference,
                // so the UV change is still picked up by the combine.
                AdjustUv(skinnedMeshDataList[i], combineInstance.mesh);
            }

            var utilizedBindposes = new List<Matrix4x4>();

            for (int i = 0; i < utilizedBones.Count; i++)
            {
                // Using each bone's current world pose as its bind pose matches the baked
                // vertices, which are also in the current pose, relative to the target transform.
                utilizedBindposes.Add(utilizedBones[i].worldToLocalMatrix * combinedTransform.localToWorldMatrix);
            }

            SkinnedMeshRenderer combinedMeshRenderer = currentCombinedMeshRenderer;
            Mesh combinedMesh = new Mesh();
            /// Combine the target mesh and setup other necessary components.
            combinedMesh.CombineMeshes(meshesToBeCombined.ToArray(), true, true);
            combinedMeshRenderer.sharedMesh = combinedMesh;
            combinedMeshRenderer.bones = utilizedBones.ToArray();
            combinedMeshRenderer.rootBone = combinedBoneRoot;
            // Set after combining so the weight count matches the combined vertex count.
            combinedMeshRenderer.sharedMesh.boneWeights = utilizedBoneWeights.ToArray();
            combinedMeshRenderer.sharedMesh.bindposes = utilizedBindposes.ToArray();
            // Bounds are recomputed from the new vertices.
            combinedMeshRenderer.sharedMesh.RecalculateBounds();

            // Apply combined texture
            if (combinedMaterial == null)
            {
                var textureCombiner = new Wolf3DTextureCombinerComputeShader();

                var material = new Material(Shader.Find("ClothingShader"));
                combinedMaterial = material;
                float[] roughness = roughnessValues.ToArray();
                float[] metallic = metallicValues.ToArray();
                // Each pass packs one texture kind from all sources into the same material, using
                // the roughness and metallic values gathered per renderer.
                textureCombiner.CombineTexture(skinnedMeshDataList, albedoMaps.ToArray(), roughness, metallic, material, TextureType.AlbedoMap);
                textureCombiner.CombineTexture(skinnedMeshDataList, normalMaps.ToArray(), roughness, metallic, material, TextureType.NormalMap);
                textureCombiner.CombineTexture(skinnedMeshDataList, specularMaps.ToArray(), roughness, metallic, material, TextureType.SpecularMap);
                textureCombiner.CombineTexture(skinnedMeshDataList, skinMasks.ToArray(), roughness, metallic, material, TextureType.SkinMask);
                textureCombiner.CombineTexture(skinnedMeshDataList, additionalMasks.ToArray(), roughness, metallic, material, TextureType.AdditionalMask);

                // Kept so Release can destroy the generated textures.
                albedoMapRef = textureCombiner.AlbedoMap;
                normalMapRef = textureCombiner.NormalMap;
                specularMapRef = textureCombiner.SpecularMap;
                skinMaskMapRef = textureCombiner.SkinMaskMap;
                shirtMaskMapRef = textureCombiner.ShirtMaskMap;

                material.SetTexture("_shirtPattern", shirtPattern);
                material.SetColor("_Color", baseColor);
                material.SetColor("_shirtColor", shirtColor);
                material.SetFloat("_patternScale", patternScale * 2.0f);
            }

            // Applied whether it was just built or reused from an earlier call.
            combinedMeshRenderer.material = combinedMaterial;
            // Destroy the original components
            for (int i = 0; i < skinnedMeshDataList.Length; i++)
            {
                // Removes the source part objects; Destroy takes effect at the end of the frame.
                UnityEngine.Object.Destroy(skinnedMeshDataList[i].Renderer.gameObject);
            }
        }

        /// <summary>
        /// Wraps each UV into the 0 to 1 range, then scales and shifts it into the source's region
        /// of the atlas.
        /// </summary>
        private void AdjustUv(SkinnedMeshCombineData data, Mesh targetMesh)
        {
            Vector2[] newUVs = targetMesh.uv;

            for (int uvIndex = 0; uvIndex < newUVs.Length; uvIndex++)
            {
                if (newUVs[uvIndex].x < 0)
                {
                    // For values between -1 and 0, Ceil gives 0, so -0.25 becomes 0.75.
                    newUVs[uvIndex].x += Mathf.Ceil(newUVs[uvIndex].x) + 1f;
                }

                if (newUVs[uvIndex].y < 0)
                {
                    newUVs[uvIndex].y += Mathf.Ceil(newUVs[uvIndex].y) + 1f;
                }

                if (newUVs[uvIndex].x > 1)
                {
                    // Values above 1 keep their fractional part: 1.25 becomes 0.25, and exactly 1
                    // is left as is.
                    newUVs[uvIndex].x -= Mathf.Floor(newUVs[uvIndex].x);
                }

                if (newUVs[uvIndex].y > 1)
                {
                    newUVs[uvIndex].y -= Mathf.Floor(newUVs[uvIndex].y);
                }
                // With TextureScaleU 0.5 and TextureTranslateU 0.5, a U of 0.25 becomes 0.625.
                newUVs[uvIndex].x = newUVs[uvIndex].x * data.TextureScaleU + data.TextureTranslateU;
                newUVs[uvIndex].y = newUVs[uvIndex].y * data.TextureScaleV + data.TextureTranslateV;
            }

            // Written back because the uv property hands out a copy of the array.
            targetMesh.uv = newUVs;
        }
    }
}
