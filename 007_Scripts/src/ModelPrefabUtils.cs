/*
 * Rebinds skinned mesh renderers onto another skeleton by matching bone names. DoSetup records
 * each renderer's current bone names and puts the given material in its first slot. PrecacheRig
 * then flattens the target rig, and EquipSkin swaps in the rig transforms that have those names.
 * Names must be cached before EquipSkin runs, because it replaces the bones array.
 */
using UnityEngine;
using System.Collections.Generic;

public static class ModelPrefabUtils
{
    [System.Serializable]
    public class BoneDefintion
    {
        public int index;
        public string name;
        public Transform gameObject;
    }
    
    [System.Serializable]
    public class SkeletonSkin
    {
        public SkinnedMeshRenderer smr;
        [SerializeField]
        public List<string> skeleton = new List<string>();

        /// <summary>
        /// Rebuilds the name list from the renderer's current bones in bone-index order, so
        /// EquipSkin can keep that order.
        /// </summary>
        public void PrecacheBones()
        {
            skeleton = new List<string>();
            foreach (var b in smr.bones)
            {
                skeleton.Add(b.name);
            }
        }
    }

    public static void DoSetup(Transform rootBone, Transform skinMeshRoot, List<SkeletonSkin> LODParts, Material mainMat, bool setAsFirstSibling = false)
    {
        for (int i = 0; i < LODParts.Count; i++)
        {
            LODParts[i].PrecacheBones();
            var mats = LODParts[i].smr.sharedMaterials;
            // Only slot 0 is replaced; any further material slots stay as they were.
            mats[0] = mainMat;
            LODParts[i].smr.sharedMaterials = mats;
        }

        var rigDefinition = PrecacheRig(rootBone);
        EquipSkin(rootBone, skinMeshRoot, rigDefinition, LODParts, setAsFirstSibling);
    }

    /// <summary>
    /// Wraps each renderer in a SkeletonSkin with an empty name list; the other overload fills it.
    /// </summary>
    public static void DoSetup(Transform rootBone, Transform skinMeshRoot, List<SkinnedMeshRenderer> smrList, Material mainMat, bool setAsFirstSibling = false)
    {
        var LODParts = new List<SkeletonSkin>();
        for (int i = 0; i < smrList.Count; i++)
        {
            var part = new SkeletonSkin();
            part.smr = smrList[i];
            LODParts.Add(part);
        }

        DoSetup(rootBone, skinMeshRoot, LODParts, mainMat, setAsFirstSibling);
    }

    public static List<BoneDefintion> PrecacheRig(Transform rootBone)
    {
        var list = new List<BoneDefintion>();
        // The result starts with rootBone itself, and each entry's index equals its list position,
        // which EquipSkin relies on when it reads rigDefinition[match.index].
        var boneTransforms = rootBone.GetComponentsInChildren<Transform>();
        for (int i = 0; i < boneTransforms.Length; i++)
        {
            var entry = new BoneDefintion()
            {
                index = i,
                name = boneTransforms[i].name,
                gameObject = boneTransforms[i]
            } ;
            list.Add(entry);
        }
        return list;
    }
    public static void EquipSkin(Transform rootBone, Transform skinMeshRoot, List<BoneDefintion> rigDefinition, List<SkeletonSkin> LODParts, bool setAsFirstSibling = false)
    {
        for (int i = 0; i < LODParts.Count; i++)
        {
            var smrpart = LODParts[i];
            var bones = new List<Transform>();
            foreach (var bone in smrpart.skeleton)
            {
                // Matches by name only; with duplicate names the first transform in rig order
                // wins.
                var match = rigDefinition.Find(d => bone == d.name);
                if (match == null)
                {
                    Debug.LogError("can't find " + bone);
                    // A null keeps the slot, so later bones stay at the indices the mesh's bone
                    // weights expect.
                    bones.Add(null);
                }
                else
                {
                    bones.Add(rigDefinition[match.index].gameObject.transform);
                }
                
            }
            smrpart.smr.bones = bones.ToArray();
            smrpart.smr.rootBone = rootBone;
            if (skinMeshRoot != null)
            {
                smrpart.smr.transform.SetParent(skinMeshRoot);
            }
            else
            {
                // Without a skinMeshRoot, the renderer becomes a sibling of rootBone, or a scene
                // root if rootBone has no parent.
                smrpart.smr.transform.SetParent(rootBone.parent);
            }

            if (setAsFirstSibling)
            {
                smrpart.smr.transform.SetAsFirstSibling();
            }
        }
    }
}
