/*
 * Drives a face SkinnedMeshRenderer from an array of facial tracking weights. Start finds the head
 * bone through the avatar's Animator and builds a name-to-index table of every blend shape on the
 * renderer's shared mesh. UpdateBlendshape then walks the 52 names of BlendshapeDef in order,
 * reads the matching array slot and writes it to the shape of the same name if the mesh has one.
 * The enum order therefore fixes the layout of the incoming array, and UpdateBlendshape relies on
 * Start having filled the table.
 */
using System.Collections.Generic;
using UnityEngine;

//臉部動捕Blendshape類別
namespace VRAvatar
{
    /// <summary>
    /// 臉部動捕BlendShape對應類別
    /// </summary>
    public class FacialTrackingBlendshapeHandler : MonoBehaviour
    {
        /// <summary>
        /// Declaration order matters: each member's integer value, from neutral at 0 to
        /// noseSneerRight at 51, is the index read from the weights array, and its ToString text is
        /// the blend shape name looked up on the mesh.
        /// </summary>
        public enum BlendshapeDef
        {
            neutral,
            browDownLeft,
            browDownRight,
            browInnerUp,
            browOuterUpLeft,
            browOuterUpRight,
            cheekPuff,
            cheekSquintLeft,
            cheekSquintRight,
            eyeBlinkLeft,
            eyeBlinkRight,
            eyeLookDownLeft,
            eyeLookDownRight,
            eyeLookInLeft,
            eyeLookInRight,
            eyeLookOutLeft,
            eyeLookOutRight,
            eyeLookUpLeft,
            eyeLookUpRight,
            eyeSquintLeft,
            eyeSquintRight,
            eyeWideLeft,
            eyeWideRight,
            jawForward,
            jawLeft,
            jawOpen,
            jawRight,
            mouthClose,
            mouthDimpleLeft,
            mouthDimpleRight,
            mouthFrownLeft,
            mouthFrownRight,
            mouthFunnel,
            mouthLeft,
            mouthLowerDownLeft,
            mouthLowerDownRight,
            mouthPressLeft,
            mouthPressRight,
            mouthPucker,
            mouthRight,
            mouthRollLower,
            mouthRollUpper,
            mouthShrugLower,
            mouthShrugUpper,
            mouthSmileLeft,
            mouthSmileRight,
            mouthStretchLeft,
            mouthStretchRight,
            mouthUpperUpLeft,
            mouthUpperUpRight,
            noseSneerLeft,
            noseSneerRight,
        }

        [SerializeField]
        private VRAvatarController avatarController;
        [SerializeField]
        private SkinnedMeshRenderer renderer;

        [SerializeField]
        private Transform headBone;
        public Transform HeadBone { get { return headBone; } }

        [SerializeField]
        private bool headForwardInversed = false;
        public bool HeadForwardInversed { get => headForwardInversed; }

        private Dictionary<string, int> blendshapeTable = new Dictionary<string, int>();

        private void Start()
        {
            // Overwrites any head bone assigned in the Inspector with the Animator's humanoid head
            // bone, so avatarController and its Animator must be set before Start runs.
            headBone = avatarController.Animator.GetBoneTransform(HumanBodyBones.Head);

            int count = renderer.sharedMesh.blendShapeCount;

            for (int i = 0; i < count; i++)
            {
                string name = renderer.sharedMesh.GetBlendShapeName(i);
                // Dictionary.Add throws if the mesh has two blend shapes with the same name, which
                // stops the rest of the table from being filled.
                blendshapeTable.Add(name, i);
            }
        }

        /// <summary>
        /// 更新BlendShape
        /// </summary>
        /// <param name="blendshapeValues">BlendShape權重數量</param>
        public void UpdateBlendshape(float[] blendshapeValues)
        {
            // Runs 52 times, so blendshapeValues needs at least 52 elements or indexing throws.
            for (int count = 0; count < (int)BlendshapeDef.noseSneerRight + 1; count++)
            {
                string name = ((BlendshapeDef)count).ToString();
                // Input weights are scaled by 100 into Unity's blend shape range, e.g. 0.35
                // becomes 35.
                float value = blendshapeValues[count] * 100f;

                // Names the mesh lacks are skipped silently, so a model can support any subset of
                // the definitions.
                if (blendshapeTable.ContainsKey(name))
                {
                    int idx = blendshapeTable[name];
                    renderer.SetBlendShapeWeight(idx, value);
                }
            }
        }
    }
}
