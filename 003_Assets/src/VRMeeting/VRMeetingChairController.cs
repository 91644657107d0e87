/*
 * Keeps a seated avatar's chair under its pelvis each frame, and adds armrests that follow the
 * forearms while the avatar sits idle. Initialize must run before Update does useful work: it
 * records the resting horizontal offset, caches the bones and moves to a sibling chair's position.
 * Update then places the chair slot, eases the local z offset toward the idle or resting value,
 * corrects seat height through SetHeight, and creates or removes armrests. Each enabled instance
 * is listed in the static ChairControllerList.
 */
using UnityEngine;
using VRAvatar.AvatarCreator;
using VRAvatar;
using System.Collections.Generic;
using VRMeeting.Events;

namespace VRMeeting
{
    public class VRMeetingChairController : VRAvatarChairController
    {
        [SerializeField] Transform chairTransform;
        [SerializeField] GameObject leftArmrestPrefab;
        [SerializeField] GameObject rightArmrestPrefab;
        [SerializeField] GameObject leftArmrestDisappearPrefab;
        [SerializeField] GameObject rightArmrestDisappearPrefab;
        private AvatarBase avatarBase;
        Transform leftForearmTransform, leftHandTransform, rightForearmTransform, rightHandTransform;
        Transform pelvisTransform;
        GameObject leftArmrestObj, rightArmrestObj;
        string chairLayerName = "Avatar";

        /// <summary>
        /// Local z offset used while IsSitIdle holds; at other times the chair returns to
        /// originChairOffsetHorizontal.
        /// </summary>
        public float idleChairOffsetHorizontal;
        private float originChairOffsetHorizontal;
        /// <summary>
        /// Idle sitting means pose state id 4 with the state blend at least 90% done, so the idle
        /// offset and armrests wait until the sit transition is nearly complete.
        /// </summary>
        private bool IsSitIdle => PoseModifier.GetCurStateId() == 4 && PoseModifier.StateLerpProgress >= 0.9f;
        private bool IsPlayingEmojiAnim => PoseModifier.AnimationController != null && PoseModifier.AnimationController.IsPlayingEmojiAnim;

        private float TargetChairOffsetHorizontal
        {
            get
            {
                if (!IsSitIdle)
                {
                    return originChairOffsetHorizontal;
                }
                return idleChairOffsetHorizontal;
            }
        }
        public Vector3 Position => chairTransform.position;

        public static List<VRMeetingChairController> ChairControllerList = new List<VRMeetingChairController>();

        /// <summary>
        /// Puts the visible chair height units above this object's own position, so only the
        /// chair's vertical offset is set here.
        /// </summary>
        public override void SetHeight(float height)
        {
            Vector3 nextPos = transform.position;
            nextPos += Vector3.up * height;
            chairTransform.position = nextPos;
        }

        public override void Initialize()
        {
            // Read before any Update eases z, because this value becomes the target whenever the
            // avatar is not sitting idle.
            originChairOffsetHorizontal = transform.localPosition.z;
            avatarBase = PoseModifier.GetComponent<AvatarBase>();
            GetBoneTransforms();
            InitChairPosition();

            if (PoseModifier.ChairContainer != null && PoseModifier.ChairContainer.ChairObj != null)
            {
                LayerUtils.SetLayerRecursively(PoseModifier.ChairContainer.ChairObj.transform, chairLayerName);
            }
        }

        private void OnEnable()
        {
            ChairControllerList.Add(this);
        }

        private void OnDisable()
        {
            ChairControllerList.Remove(this);
        }

        private static readonly float SmallDistThreshold = 0.005f;
        private void Update()
        {
            // Nothing moves until GetBoneTransforms has found all five bones.
            if (IsBoneMissing() || PoseModifier == null)
            {
                return;
            }
            UpdateChairSlotTransform();
            Vector3 localPos = transform.localPosition;

            // Each frame closes 10% of the remaining gap: z at 0 with target 0.2 becomes 0.02,
            // then 0.038, and so on, then snaps once within 0.005 so it stops creeping.
            if (Mathf.Abs(localPos.z - TargetChairOffsetHorizontal) < SmallDistThreshold)
            {
                localPos.z = TargetChairOffsetHorizontal;
            }
            else
            {
                localPos.z = Mathf.Lerp(localPos.z, TargetChairOffsetHorizontal, 0.1f);
            }

            transform.localPosition = localPos;

            UpdateChairSeatHeight();

            // Armrests exist only in the idle seated pose outside emoji animations; they are built
            // lazily and reused across frames.
            if (IsSitIdle && !IsPlayingEmojiAnim)
            {
                if (leftArmrestObj == null)
                {
                    leftArmrestObj = CreateArmrest(leftArmrestPrefab);
                }
                if (rightArmrestObj == null)
                {
                    rightArmrestObj = CreateArmrest(rightArmrestPrefab);
                }
                // Each armrest sits halfway between forearm and hand horizontally, at hand height
                // plus the avatar's armrest offset.
                Vector3 leftArmrestPosition = (leftForearmTransform.position + leftHandTransform.position) / 2;
                leftArmrestPosition.y = leftHandTransform.position.y + avatarBase.ArmrestHeightOffset;
                Vector3 rightArmrestPosition = (rightForearmTransform.position + rightHandTransform.position) / 2;
                rightArmrestPosition.y = rightHandTransform.position.y + avatarBase.ArmrestHeightOffset;
                if (leftArmrestObj != null)
                {
                    leftArmrestObj.transform.position = leftArmrestPosition;
                }
                if (rightArmrestObj != null)
                {
                    rightArmrestObj.transform.position = rightArmrestPosition;
                }
            }
            else
            {
                // The ref parameter clears the field, so the next idle period builds fresh
                // armrests.
                if (leftArmrestObj != null)
                {
                    DestroyArmrestAndSpawnVFX(ref leftArmrestObj, leftArmrestDisappearPrefab);
                }
                if (rightArmrestObj != null)
                {
                    DestroyArmrestAndSpawnVFX(ref rightArmrestObj, rightArmrestDisappearPrefab);
                }
            }
        }

        /// <summary>
        /// Centres the slot under the pelvis at the avatar root's height and turns it to the
        /// avatar's facing.
        /// </summary>
        private void UpdateChairSlotTransform()
        {
            Vector3 centerPos = pelvisTransform.position;
            centerPos.y = PoseModifier.transform.position.y;
            chairSlot.transform.position = centerPos;
            chairSlot.transform.forward = PoseModifier.transform.forward;
        }

        /// <summary>
        /// Keeps seat height within a 0.005 band of pelvis height minus the avatar's margin,
        /// measured from the avatar root. Example: expected 0.45 against current 0.40 differ by
        /// 0.05, so SetHeight(0.445) runs; a gap of 0.003 changes nothing.
        /// </summary>
        private void UpdateChairSeatHeight()
        {
            float expectedChairHeight = pelvisTransform.position.y - PoseModifier.AvatarController.AvatarData.ChairPelvisMargin - PoseModifier.transform.position.y;
            float curChairHeight = chairTransform.position.y;
            float threshold = 0.005f;
            if (expectedChairHeight - curChairHeight > threshold)
            {
                SetHeight(expectedChairHeight - threshold);
            }
            else if (expectedChairHeight - curChairHeight < -threshold)
            {
                SetHeight(expectedChairHeight + threshold);
            }
        }

        private void OnDestroy()
        {
            if (leftArmrestObj != null)
            {
                DestroyArmrestAndSpawnVFX(ref leftArmrestObj, leftArmrestDisappearPrefab);
            }
            if (rightArmrestObj != null)
            {
                DestroyArmrestAndSpawnVFX(ref rightArmrestObj, rightArmrestDisappearPrefab);
            }
        }

        private bool IsBoneMissing()
        {
            return leftForearmTransform == null || leftHandTransform == null || rightForearmTransform == null || rightHandTransform == null || pelvisTransform == null;
        }

        private void GetBoneTransforms()
        {
            if (PoseModifier != null)
            {
                leftForearmTransform = PoseModifier.AvatarController.Animator.GetBoneTransform(HumanBodyBones.LeftLowerArm);
                leftHandTransform = PoseModifier.AvatarController.Animator.GetBoneTransform(HumanBodyBones.LeftHand);
                rightForearmTransform = PoseModifier.AvatarController.Animator.GetBoneTransform(HumanBodyBones.RightLowerArm);
                rightHandTransform = PoseModifier.AvatarController.Animator.GetBoneTransform(HumanBodyBones.RightHand);
                pelvisTransform = PoseModifier.AvatarController.Animator.GetBoneTransform(HumanBodyBones.Hips);
            }
        }

        /// <summary>
        /// Copies the world position of each other controller under the same parent; with several
        /// siblings the last one found wins.
        /// </summary>
        private void InitChairPosition()
        {
            VRMeetingChairController[] siblingChairs = transform.parent.GetComponentsInChildren<VRMeetingChairController>();
            foreach (var sibling in siblingChairs)
            {
                if (sibling != this)
                {
                    transform.position = sibling.transform.position;
                }
            }
        }

        /// <summary>
        /// Builds the armrest as a child with no local rotation and on the chair layer, so it turns
        /// with the chair; returns null when no prefab is assigned.
        /// </summary>
        private GameObject CreateArmrest(GameObject armrestPrefab)
        {
            if (armrestPrefab == null)
            {
                return null;
            }
            var obj = Instantiate(armrestPrefab);
            obj.transform.parent = transform;
            obj.transform.localRotation = Quaternion.identity;
            LayerUtils.SetLayerRecursively(obj.transform, chairLayerName);
            return obj;
        }

        /// <summary>
        /// The effect is skipped when no prefab is set or the avatar controller forces the chair
        /// hidden; a null PoseModifier still allows it. The armrest is destroyed either way and the
        /// caller's field set to null.
        /// </summary>
        private void DestroyArmrestAndSpawnVFX(ref GameObject armrestObj, GameObject armrestDisappearPrefab)
        {
            if (armrestDisappearPrefab != null && (PoseModifier == null || !PoseModifier.AvatarController.IsChairForcedHidden))
            {
                var vfxObj = Instantiate(armrestDisappearPrefab);
                vfxObj.transform.position = armrestObj.transform.position;
                vfxObj.transform.rotation = armrestObj.transform.rotation;
            }
            Destroy(armrestObj);
            armrestObj = null;
        }
    }
}
