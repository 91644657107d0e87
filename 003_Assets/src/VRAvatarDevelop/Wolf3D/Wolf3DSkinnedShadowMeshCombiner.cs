/*
 * Builds one shadow-only skinned mesh on combinedTransform from those skinned mesh renderers whose
 * object names contain a body-part keyword. For each selected renderer, it merges bones by name
 * into a shared list and remaps that renderer's bone weights to the shared indices. It also bakes
 * the renderer's current pose into a mesh placed in combinedTransform's space. Bind poses are
 * taken from the bones' current transforms, matching the baked pose, and the baked meshes are
 * merged into a single submesh.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VRAvatarDevelop.Wolf3D
{
    public class Wolf3DSkinnedShadowMeshCombiner
    {
        /// <summary>
        /// Matched as case-sensitive substrings of the renderer object's name, so any name
        /// containing one of these words is combined.
        /// </summary>
        private static readonly string[] PartsToCombineKeywords =
            { "Hair", "UpperBody", "LowerBody", "Foot", "Hand", "Head" };

        private static bool NeedToCombine(string _name)
        {
            for (var i = 0; i < PartsToCombineKeywords.Length; ++i)
            {
                if (_name.Contains(PartsToCombineKeywords[i]))
                {
                    return true;
                }
            }

            return false;
        }

        public static void CombineMeshes(
            SkinnedMeshRenderer[] skinnedMeshRenderers,
            Transform combinedBoneRoot,
            Transform combinedTransform)
        {
            var combinedInstanceCount = 0;
            foreach (var partsSMR in skinnedMeshRenderers)
            {
                combinedInstanceCount += partsSMR.sharedMesh.subMeshCount;
            }

            var combinedInstanceList = new List<CombineInstance>();
            var combinedBoneList = new List<Transform>();
            var combinedBoneWeights = new List<BoneWeight>();
            var combinedBoneTable = new Dictionary<string, Transform>();
            var combinedBoneIndexTable = new Dictionary<string, int>();
            var boneOriIndexToNewIndexHash = new Dictionary<int, int>();

            // Maps an index in the current renderer's bones array to the shared list; an index
            // with no mapping is logged and falls back to 0, the first shared bone.
            int GetBoneWeight(int boneWeightIndex)
            {
                if (boneOriIndexToNewIndexHash.ContainsKey(boneWeightIndex))
                {
                    return boneOriIndexToNewIndexHash[boneWeightIndex];
                }

                Debug.LogError("Wolf3DSkinnedShadowMeshCombiner: CombineMeshes, bone index not found: " +
                               boneWeightIndex);
                return 0;
            }

            for (var meshSrcIndex = 0; meshSrcIndex < skinnedMeshRenderers.Length; meshSrcIndex++)
            {
                var smr = skinnedMeshRenderers[meshSrcIndex];
                if (NeedToCombine(smr.gameObject.name))
                {
                    var smrBones = smr.bones;
                    // Cleared for each renderer because source bone indices are local to that
                    // renderer's bones array.
                    boneOriIndexToNewIndexHash.Clear();
                    for (var boneIndex = 0; boneIndex < smrBones.Length; boneIndex++)
                    {
                        var boneTransform = smrBones[boneIndex];
                        // The first transform seen with a given name is kept, and a later bone
                        // with the same name reuses its index. Example: bones Hips and Spine map
                        // to 0 and 1; then Spine and Neck from the next renderer map to 1 and 2.
                        if (!combinedBoneTable.TryGetValue(boneTransform.name, out _))
                        {
                            combinedBoneTable.Add(boneTransform.name, boneTransform);
                            combinedBoneIndexTable.Add(boneTransform.name, combinedBoneList.Count);
                            boneOriIndexToNewIndexHash.Add(boneIndex, combinedBoneList.Count);
                            combinedBoneList.Add(boneTransform);
                        }
                        else if (combinedBoneIndexTable.TryGetValue(boneTransform.name, out var boneIndexVal))
                        {
                            boneOriIndexToNewIndexHash.Add(boneIndex, boneIndexVal);
                        }
                        else
                        {
                            Debug.LogError("Fatal error, the bone: " + boneTransform.name +
                                           " has no index hash but it has transform hash.");
                        }
                    }

                    // Weights are appended in renderer order and then vertex order, the same order
                    // in which CombineMeshes stacks the baked vertices, so each weight stays with
                    // its vertex.
                    foreach (var boneWeightOld in smr.sharedMesh.boneWeights)
                    {
                        var boneWeightNew = boneWeightOld;
                        boneWeightNew.boneIndex0 = GetBoneWeight(boneWeightOld.boneIndex0);
                        boneWeightNew.boneIndex1 = GetBoneWeight(boneWeightOld.boneIndex1);
                        boneWeightNew.boneIndex2 = GetBoneWeight(boneWeightOld.boneIndex2);
                        boneWeightNew.boneIndex3 = GetBoneWeight(boneWeightOld.boneIndex3);
                        combinedBoneWeights.Add(boneWeightNew);
                    }

                    {
                        var combineInstance = new CombineInstance();
                        combineInstance.mesh = new Mesh();
                        // BakeMesh captures the renderer's current deformed shape, and the matrix
                        // moves it from the renderer's space into combinedTransform's local space.
                        smr.BakeMesh(combineInstance.mesh);
                        combineInstance.transform =
                            combinedTransform.worldToLocalMatrix * smr.transform.localToWorldMatrix;
                        combinedInstanceList.Add(combineInstance);
                    }
                }
            }

            var bindPoseList = new List<Matrix4x4>();
            for (var i = 0; i < combinedBoneList.Count; ++i)
            {
                // Each bind pose is the bone's current world-to-local matrix times the combined
                // object's local-to-world matrix, which is the pose the meshes were baked in.
                bindPoseList.Add(combinedBoneList[i].worldToLocalMatrix * combinedTransform.localToWorldMatrix);
            }

            var _skinnedMeshRender = combinedTransform.gameObject.AddComponent<SkinnedMeshRenderer>();
            var _mesh = new Mesh();

            // The two true arguments merge all instances into one submesh and apply each
            // instance's matrix.
            _mesh.CombineMeshes(combinedInstanceList.ToArray(), true, true);
            _skinnedMeshRender.sharedMesh = _mesh;
            _skinnedMeshRender.bones = combinedBoneList.ToArray();
            _skinnedMeshRender.rootBone = combinedBoneRoot;
            // The weights index combinedBoneList and the bind poses follow its order, so all three
            // must be built from the same list.
            _skinnedMeshRender.sharedMesh.boneWeights = combinedBoneWeights.ToArray();
            _skinnedMeshRender.sharedMesh.bindposes = bindPoseList.ToArray();
            _skinnedMeshRender.sharedMesh.RecalculateBounds();

            var _material = new Material((Shader.Find("ClothingShader")));
            _skinnedMeshRender.material = _material;
            _skinnedMeshRender.quality = SkinQuality.Auto;

            _skinnedMeshRender.motionVectorGenerationMode = MotionVectorGenerationMode.ForceNoMotion;
            // Draws only into shadow maps: the mesh itself is not visible, receives no shadows and
            // writes no motion vectors.
            _skinnedMeshRender.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.ShadowsOnly;
            _skinnedMeshRender.receiveShadows = false;
        }
    }
}
