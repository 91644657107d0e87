/*
 * Keeps a chain of hair bones following a target bone. Initialize runs in Awake and records where
 * each hair bone sits in the target bone's local space. Each Update turns that point back into
 * world space as the target moves, then rotates the bone's grandparent and then its parent toward
 * it. Every listed bone needs a parent and a grandparent. Update does nothing if Initialize found
 * no target or an empty chain.
 */
using UnityEngine;

public class HairBoneFixer : MonoBehaviour
{
    // 目标的曲线毛发的骨骼，例如这条毛发末端，要移动到目标位置
    public Transform targetBone;
    // 带毛发的骨骼链，依次例如 b_Hair004, b_Hair005, b_Hair006, b_Hair007
    public Transform[] hairBones;

    /// 一些预先计算的的变量，用于减少计算量
    private Vector3[] hairLocalPositions;

    void Awake()
    {
        Initialize();
    }

    void Update()
    {
        if (hairLocalPositions != null)
        {
            for (int i = 0; i < hairBones.Length; ++i)
            {
                // 目标向量
                var targetDir = targetBone.TransformPoint(hairLocalPositions[i]);

                // 第i根骨骼的父级 
                var bone = hairBones[i].parent;
                // 第i根骨骼的父级的父级
                var parentBone = bone.parent;

                // 调整该骨骼的父级的旋转值
                var rotA = Quaternion.FromToRotation(bone.position - parentBone.position, targetDir - parentBone.position);
                // Pre-multiplying applies the swing in world space, so the grandparent's direction
                // toward the parent turns onto the target point while the rest of its orientation
                // follows.
                parentBone.rotation = rotA * parentBone.rotation;

                // 调整骨骼的旋转值
                var rotB = Quaternion.FromToRotation(hairBones[i].position - bone.position, targetDir - parentBone.position);
                bone.rotation = rotB * bone.rotation;
            }
        }
    }

    /// <summary>
    /// 预计算那些在位置已经确定情况下不用重复求得的变量
    /// 如果碰到BLHead的位置移动了 需要重新调用该方法（应该不会有这种情况）
    /// </summary>
    public void Initialize()
    {
        if (targetBone != null && hairBones != null && hairBones.Length != 0)
        {
            hairLocalPositions = new Vector3[hairBones.Length];
            for (int i = 0; i < hairBones.Length; ++i)
            {
                hairLocalPositions[i] = targetBone.InverseTransformPoint(hairBones[i].position);
            }
        }
    }
}
