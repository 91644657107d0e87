using UnityEngine;

namespace VRAvatar
{
    /// <summary>
    /// Fits the avatar to the user by changing bone lengths: the legs and spine take the height difference, the upper arms the arm length
    /// </summary>
    public class BoneAdjustedCalibrationController : BaseCalibrationController
    {
        /// <summary>
        /// Height is fitted before arm length. Scaling the spine also scales the arms above it, so
        /// the arm is measured after that change and its ratio corrects for it.
        /// </summary>
        public override void Calibrate(float targetHeight, float targetArmLength)
        {
            if (AvatarController == null)
            {
                return;
            }
            Animator animator = AvatarController.GetComponent<Animator>();
            if (animator == null)
            {
                return;
            }

            // A zero or negative target skips that part. The height is re-read below even when
            // nothing was scaled.
            if (targetHeight > 0f)
            {
                AdjustHeight(animator, targetHeight);
            }
            if (targetArmLength > 0f)
            {
                AdjustArmLength(animator, targetArmLength);
            }
            // Bone scales are multiplied rather than set, so the next Calibrate has to start from
            // the size reached here.
            AvatarController.AvatarData.UpdateAvatarHeightFromCurrentPose();
        }

        private void AdjustHeight(Animator animator, float targetHeight)
        {
            float currentHeight = AvatarController.AvatarData.Height;
            // With no known height there is no ratio to take, and the divisions below would be by
            // zero.
            if (currentHeight <= 0f)
            {
                return;
            }
            Transform hips = animator.GetBoneTransform(HumanBodyBones.Hips);
            Transform root = AvatarController.transform;
            if (hips == null)
            {
                return;
            }
            // legs take the height change in proportion to their part of the height
            float legHeight = hips.position.y - root.position.y;
            float delta = targetHeight - currentHeight;
            // Example: height 1.6, legs 0.8, target 1.8. Delta is 0.2; the legs take 0.2 × 0.5 =
            // 0.1, so legScale is 0.9 / 0.8 = 1.125. The spine takes the other 0.1, so spineScale
            // is also 1.125. Hips at or below the root give a scale of 1.
            float legScale = legHeight > 0f ? (legHeight + delta * (legHeight / currentHeight)) / legHeight : 1f;
            float spineScale = (currentHeight - legHeight) > 0f ? (currentHeight - legHeight + delta * (1f - legHeight / currentHeight)) / (currentHeight - legHeight) : 1f;

            // Scaling an upper leg also scales the lower leg and foot under it, so one factor
            // stretches the whole leg.
            ScaleBone(animator.GetBoneTransform(HumanBodyBones.LeftUpperLeg), legScale);
            ScaleBone(animator.GetBoneTransform(HumanBodyBones.RightUpperLeg), legScale);
            ScaleBone(animator.GetBoneTransform(HumanBodyBones.Spine), spineScale);
            // keep the feet on the ground
            hips.position += Vector3.up * (legHeight * (legScale - 1f));
        }

        private void AdjustArmLength(Animator animator, float targetArmLength)
        {
            Transform leftUpperArm = animator.GetBoneTransform(HumanBodyBones.LeftUpperArm);
            Transform leftHand = animator.GetBoneTransform(HumanBodyBones.LeftHand);
            if (leftUpperArm == null || leftHand == null)
            {
                return;
            }
            // Only the left arm is measured, and both upper arms get its ratio. Scaling the upper
            // arm scales the chain down to the hand, so 0.5 measured against a 0.6 target gives
            // 1.2.
            float currentArmLength = Vector3.Distance(leftUpperArm.position, leftHand.position);
            if (currentArmLength <= 0f)
            {
                return;
            }
            float ratio = targetArmLength / currentArmLength;
            ScaleBone(leftUpperArm, ratio);
            ScaleBone(animator.GetBoneTransform(HumanBodyBones.RightUpperArm), ratio);
        }

        private static void ScaleBone(Transform bone, float ratio)
        {
            // A null bone, or a ratio of zero or less, leaves the bone unchanged.
            if (bone != null && ratio > 0f)
            {
                bone.localScale = bone.localScale * ratio;
            }
        }
    }
}
