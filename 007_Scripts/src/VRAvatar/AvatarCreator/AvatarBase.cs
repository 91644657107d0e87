using System.Collections.Generic;
using UnityEngine;

namespace VRAvatar.AvatarCreator
{
    /// <summary>
    /// Root component of a generated avatar: type, gender, model roots of each part and the transforms to cull for the own camera
    /// </summary>
    public class AvatarBase : MonoBehaviour
    {
        [SerializeField]
        private AvatarType type = AvatarType.Unknown;

        [SerializeField]
        private AvatarGender gender = AvatarGender.NotDefined;

        [SerializeField]
        private Transform modelRoot;

        [SerializeField]
        private Transform headModelRoot;

        [SerializeField]
        private Transform jawModelRoot;

        [SerializeField]
        private Renderer leftEyeRenderer;

        [SerializeField]
        private Renderer rightEyeRenderer;

        [SerializeField]
        private Transform leftEyeBone;

        [SerializeField]
        private Transform rightEyeBone;

        [SerializeField]
        private Transform headBone;

        [SerializeField]
        private Transform leftHandBone;

        [SerializeField]
        private Transform rightHandBone;

        // Height of the chair armrests above the hands of this avatar's sitting pose
        [SerializeField]
        private float armrestHeightOffset = 0f;

        private AvatarGenerateLod generatedLod = AvatarGenerateLod.None;
        /// <summary>
        /// Transforms are kept at most once and never null; AddCullingTransform is the only writer.
        /// </summary>
        private readonly List<Transform> cullingTransforms = new List<Transform>();
        private readonly List<Texture> allTexturesOnAvatar = new List<Texture>();
        private readonly Dictionary<AvatarPartsType, Transform> partsModelRoots = new Dictionary<AvatarPartsType, Transform>();

        public AvatarType Type { get { return type; } set { type = value; } }
        public AvatarGender Gender { get { return gender; } set { gender = value; } }
        public AvatarGenerateLod GeneratedLod { get { return generatedLod; } set { generatedLod = value; } }

        public Transform ModelRoot { get { return modelRoot; } }
        public Transform HeadModelRoot { get { return headModelRoot; } }
        public Transform JawModelRoot { get { return jawModelRoot; } }
        public Renderer LeftEyeRenderer { get { return leftEyeRenderer; } }
        public Renderer RightEyeRenderer { get { return rightEyeRenderer; } }
        public Transform LeftEyeBone { get { return leftEyeBone; } }
        public Transform RightEyeBone { get { return rightEyeBone; } }
        public Transform LeftHandBone { get { return leftHandBone; } }
        public Transform RightHandBone { get { return rightHandBone; } }

        /// <summary>
        /// Head bone of the humanoid rig (found from the animator the first time)
        /// </summary>
        public Transform HeadBone
        {
            get
            {
                // A serialized head bone wins. Otherwise the bone is taken from the first humanoid
                // animator. With no humanoid animator the property returns null and looks again on
                // the next access.
                if (headBone == null)
                {
                    Animator animator = GetComponentInChildren<Animator>();
                    if (animator != null && animator.isHuman)
                    {
                        headBone = animator.GetBoneTransform(HumanBodyBones.Head);
                    }
                }
                return headBone;
            }
        }
        public float ArmrestHeightOffset { get { return armrestHeightOffset; } set { armrestHeightOffset = value; } }

        /// <summary>
        /// Textures created for this avatar; released with the avatar
        /// </summary>
        public List<Texture> AllTexturesOnAvatar { get { return allTexturesOnAvatar; } }

        /// <summary>
        /// Returns a new array on each call, so callers can't change the list through it, and every
        /// access allocates.
        /// </summary>
        public Transform[] CullingTransforms { get { return cullingTransforms.ToArray(); } }

        public void AddCullingTransform(Transform target)
        {
            // Null and already-listed targets are ignored, so adding the same transform twice has
            // no effect.
            if (target != null && !cullingTransforms.Contains(target))
            {
                cullingTransforms.Add(target);
            }
        }

        public void SetModelRootForAvatarParts(AvatarPartsType partsType, Transform root)
        {
            // A null root removes the entry, so GetAvatarPartsModelRoot falls back to the head
            // root, the named child or modelRoot.
            if (root == null)
            {
                partsModelRoots.Remove(partsType);
                return;
            }
            partsModelRoots[partsType] = root;
        }

        /// <summary>
        /// Lookup order: explicit part root, then headModelRoot for Head, then a direct child of
        /// modelRoot named after the part, then modelRoot itself. The result is null only when
        /// modelRoot is null.
        /// </summary>
        public Transform GetAvatarPartsModelRoot(AvatarPartsType partsType)
        {
            Transform root;
            if (partsModelRoots.TryGetValue(partsType, out root) && root != null)
            {
                return root;
            }
            if (partsType == AvatarPartsType.Head && headModelRoot != null)
            {
                return headModelRoot;
            }
            if (modelRoot != null)
            {
                // Find matches the name ToString prints. Values with several names (UpperBody,
                // Upperbody, UpperBodyEquipment are all 20) print as one of them, so only that
                // spelling is found.
                Transform child = modelRoot.Find(partsType.ToString());
                if (child != null)
                {
                    return child;
                }
            }
            return modelRoot;
        }

        /// <summary>
        /// Fill the model roots and eye references from the humanoid bones (used by avatars that aren't made by the creator, e.g. VRM)
        /// </summary>
        public void SetupReferencesByHumanBodyBones()
        {
            Animator animator = GetComponentInChildren<Animator>();
            // modelRoot falls back to this transform even for non-humanoid rigs, so
            // GetAvatarPartsModelRoot has a root to fall back to.
            if (modelRoot == null)
            {
                modelRoot = transform;
            }
            if (animator == null || !animator.isHuman)
            {
                return;
            }
            Transform head = animator.GetBoneTransform(HumanBodyBones.Head);
            if (headModelRoot == null)
            {
                headModelRoot = head;
            }
            if (jawModelRoot == null)
            {
                jawModelRoot = animator.GetBoneTransform(HumanBodyBones.Jaw);
            }
            // Unlike the other references, the eye bones are always overwritten. They become null
            // when the rig maps no eye bones, and then the eye renderers are left as they are.
            leftEyeBone = animator.GetBoneTransform(HumanBodyBones.LeftEye);
            rightEyeBone = animator.GetBoneTransform(HumanBodyBones.RightEye);
            if (leftHandBone == null)
            {
                leftHandBone = animator.GetBoneTransform(HumanBodyBones.LeftHand);
            }
            if (rightHandBone == null)
            {
                rightHandBone = animator.GetBoneTransform(HumanBodyBones.RightHand);
            }
            if (leftEyeBone != null && leftEyeRenderer == null)
            {
                leftEyeRenderer = leftEyeBone.GetComponentInChildren<Renderer>();
            }
            if (rightEyeBone != null && rightEyeRenderer == null)
            {
                rightEyeRenderer = rightEyeBone.GetComponentInChildren<Renderer>();
            }
            // The head is culled for the own camera so the user doesn't see the inside of their
            // own head.
            if (head != null)
            {
                AddCullingTransform(head);
            }
        }
    }
}
