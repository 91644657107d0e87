/*
 * Resizes and re-proportions a humanoid avatar so that its headset height matches a target, then
 * can stretch the arms toward a target length. It does this by blending two neighbouring
 * calibration bone samples and rewriting the bones' local offsets. Awake caches the Animator and
 * the head-to-headset offset, and Update calls Calibrate every frame. Calibrate runs
 * AdjustAvatarHeight and then CalibrateArmLength. AdjustAvatarHeight gets two samples and their
 * weights from FindInterpolationData, and it also recomputes the arm length that
 * CalibrateArmLength divides by, so the height pass must run first. The write-only setters let
 * another component drive the targets and flags.
 */
using UnityEngine;
using VRAvatar;

namespace VRAvatarDevelop.Calibration
{
    public class AvatarCalibrationTest : MonoBehaviour
    {
        [SerializeField]
        private VRAvatarController avatarController;

        private Animator avatarAnimator;
        private GameObject avatarObject;

        /// <summary>
        /// Offset from the head bone to the headset, taken from the avatar data in Awake. Its y
        /// part, scaled by the avatar's y scale, is subtracted from head bone heights both when
        /// choosing samples and when setting the avatar height.
        /// </summary>
        [SerializeField]
        private Vector3 headToHmdPosition;

        [SerializeField]
        private AvatarCalibrationData calibrationData;

        [SerializeField]
        private bool doCalibrateHeight = false;

        [SerializeField]
        private bool doCalibrateArmLength = false;

        /// <summary>
        /// Sum of the left arm segments' x offsets. Every AdjustAvatarHeight call rewrites it, and
        /// CalibrateArmLength uses it as the denominator of its ratio.
        /// </summary>
        [SerializeField]
        private float defaultArmLength = 0.0f;

        /// <summary>
        /// Write-only setters, so another component can push targets and flags; Calibrate picks
        /// them up on the next Update.
        /// </summary>
        public float CalibratedHeight { set => calibratedHeight = value; }
        public float CalibratedArmLength { set => calibratedArmLength = value; }
        public bool DoCalibrateHeight { set => doCalibrateHeight = value; }
        public bool DoCalibrateArmLength { set => doCalibrateArmLength = value; }

        /// <summary>
        /// Target headset height, compared against each sample's head bone height minus the scaled
        /// headset y offset.
        /// </summary>
        [SerializeField]
        private float calibratedHeight = 1.7f;

        [SerializeField]
        private float calibratedArmLength = 0.8f;

        private void Awake()
        {
            // Requires avatarController to be assigned and its object to carry an Animator;
            // GetBoneTransform returns bones only for a humanoid avatar.
            avatarObject = avatarController.gameObject;
            avatarAnimator = avatarObject.GetComponent<Animator>();

            // LookRotation with forward and up is the identity rotation, so the offset is used as
            // stored.
            var rot = Quaternion.LookRotation(Vector3.forward, Vector3.up);
            headToHmdPosition = rot * avatarController.AvatarData.HeadToHmdPosition;

            Debug.LogError("HeadToHmdPosition: " + headToHmdPosition);
        }

        private void Update()
        {
            // Calibration is reapplied every frame, so while the flags are on, any bone offsets
            // changed elsewhere are overwritten.
            Calibrate();
        }

        private void Calibrate()
        {
            if (doCalibrateHeight)
            {
                // The arm pass runs only after the height pass in the same frame, because it
                // relies on the defaultArmLength that the height pass has just recomputed.
                AdjustAvatarHeight(calibratedHeight);
                if (doCalibrateArmLength)
                {
                    CalibrateArmLength(calibratedArmLength);
                }
            }
        }

        /// <summary>
        /// Each blended value is boneData1 times weight1 plus boneData2 times weight2. Each bone's
        /// local offset keeps its current direction and takes the blended length.
        /// </summary>
        public void AdjustAvatarHeight(float targetHmdHeight)
        {
            var hips = avatarAnimator.GetBoneTransform(HumanBodyBones.Hips);

            var spine1 = avatarAnimator.GetBoneTransform(HumanBodyBones.Spine);
            var spine2 = avatarAnimator.GetBoneTransform(HumanBodyBones.Chest);
            var chest = avatarAnimator.GetBoneTransform(HumanBodyBones.UpperChest);

            var leftLowerLeg = avatarAnimator.GetBoneTransform(HumanBodyBones.LeftLowerLeg);
            var rightLowerLeg = avatarAnimator.GetBoneTransform(HumanBodyBones.RightLowerLeg);
            var leftFoot = avatarAnimator.GetBoneTransform(HumanBodyBones.LeftFoot);
            var rightFoot = avatarAnimator.GetBoneTransform(HumanBodyBones.RightFoot);

            var leftShoulder = avatarAnimator.GetBoneTransform(HumanBodyBones.LeftShoulder);
            var rightShoulder = avatarAnimator.GetBoneTransform(HumanBodyBones.RightShoulder);
            var leftUpperArm = avatarAnimator.GetBoneTransform(HumanBodyBones.LeftUpperArm);
            var rightUpperArm = avatarAnimator.GetBoneTransform(HumanBodyBones.RightUpperArm);
            var leftLowerArm = avatarAnimator.GetBoneTransform(HumanBodyBones.LeftLowerArm);
            var rightLowerArm = avatarAnimator.GetBoneTransform(HumanBodyBones.RightLowerArm);
            var leftHand = avatarAnimator.GetBoneTransform(HumanBodyBones.LeftHand);
            var rightHand = avatarAnimator.GetBoneTransform(HumanBodyBones.RightHand);

            // The hand's parent is treated as its own segment between the lower arm and the hand,
            // with its own blended length.
            var leftLowerArmAside = leftHand.parent;
            var rightLowerArmAside = rightHand.parent;

            AvatarCalibrationData.BoneData boneData1 = null, boneData2 = null;
            float weight1 = 0.0f, weight2 = 0.0f;
            FindInterpolationData(targetHmdHeight, out boneData1, out boneData2, out weight1, out weight2);

            float heightOffset = 0.0f;
            // Example: weights 0.25 and 0.75 with scales 1.0 and 1.2 give 1.15 on that axis.
            avatarObject.transform.localScale = boneData1.AvatarScale * weight1 + boneData2.AvatarScale * weight2;
            float headBoneHeight = boneData1.HeadBoneHeight * weight1 + boneData2.HeadBoneHeight * weight2;
            // Uses the same head-height-minus-scaled-offset formula as FindInterpolationData, but
            // with the blended scale that was just applied.
            avatarController.AvatarData.Height = (headBoneHeight) - headToHmdPosition.y *
                                                 avatarObject.transform.localScale.y;

            float splineLength1 = boneData1.HipsToSpineLength * weight1 + boneData2.HipsToSpineLength * weight2;
            spine1.localPosition = spine1.localPosition.normalized * splineLength1;

            float splineLength2 = boneData1.SpineLength * weight1 + boneData2.SpineLength * weight2;
            spine2.localPosition = spine2.localPosition.normalized * splineLength2;

            float chestLength = boneData1.ChestLength * weight1 + boneData2.ChestLength * weight2;
            chest.localPosition = chest.localPosition.normalized * chestLength;

            float upperChestLength = boneData1.UpperChestLength * weight1 + boneData2.UpperChestLength * weight2;
            leftShoulder.localPosition = leftShoulder.localPosition.normalized * upperChestLength;
            rightShoulder.localPosition = rightShoulder.localPosition.normalized * upperChestLength;

            float shoulderLength = boneData1.ShoulderLength * weight1 + boneData2.ShoulderLength * weight2;
            leftUpperArm.localPosition = leftUpperArm.localPosition.normalized * shoulderLength;
            rightUpperArm.localPosition = rightUpperArm.localPosition.normalized * shoulderLength;

            float upperArmLength = boneData1.UpperArmLength * weight1 + boneData2.UpperArmLength * weight2;
            leftLowerArm.localPosition = leftLowerArm.localPosition.normalized * upperArmLength;
            rightLowerArm.localPosition = rightLowerArm.localPosition.normalized * upperArmLength;

            var lowerArmAsideLength1 = boneData1.LowerArmLength1 * weight1 + boneData2.LowerArmLength1 * weight2;
            leftLowerArmAside.localPosition =
                leftLowerArmAside.localPosition.normalized * lowerArmAsideLength1;
            rightLowerArmAside.localPosition =
                rightLowerArmAside.localPosition.normalized * lowerArmAsideLength1;

            var lowerArmLength2 = boneData1.LowerArmLength2 * weight1 + boneData2.LowerArmLength2 * weight2;
            leftHand.localPosition = leftHand.localPosition.normalized * lowerArmLength2;
            rightHand.localPosition = rightHand.localPosition.normalized * lowerArmLength2;

            // The old lengths are averaged over both legs before being overwritten, so the change
            // in length can be added to the hips.
            float upperLeg1 = (leftLowerLeg.localPosition.magnitude + rightLowerLeg.localPosition.magnitude) * 0.5f;
            float upperLegLength = boneData1.UpperLegLength * weight1 + boneData2.UpperLegLength * weight2;
            leftLowerLeg.localPosition = leftLowerLeg.localPosition.normalized * upperLegLength;
            rightLowerLeg.localPosition = rightLowerLeg.localPosition.normalized * upperLegLength;
            heightOffset += (upperLegLength - upperLeg1);

            float lowerLeg1 = (leftFoot.localPosition.magnitude + rightFoot.localPosition.magnitude) * 0.5f;
            float lowerLegLength = boneData1.LowerLegLength * weight1 + boneData2.LowerLegLength * weight2;
            leftFoot.localPosition = leftFoot.localPosition.normalized * lowerLegLength;
            rightFoot.localPosition = rightFoot.localPosition.normalized * lowerLegLength;
            heightOffset += (lowerLegLength - lowerLeg1);

            // The hips rise by the total leg length change. For example, an upper leg going from
            // 0.40 to 0.42 and a lower leg from 0.40 to 0.41 lift them by 0.03. On later calls
            // with the same target, the measured and blended lengths already match, so the offset
            // is 0.
            hips.localPosition = hips.localPosition + new Vector3(0.0f, heightOffset, 0.0f);

            // Only the x parts of the left chain are summed, so the result can be negative;
            // CalibrateArmLength takes its absolute value.
            defaultArmLength = leftLowerArm.localPosition.x + leftLowerArmAside.localPosition.x +
                               leftHand.localPosition.x;
        }

        /// <summary>
        /// Multiplies only the x part of the three segment offsets of both arms by a single ratio;
        /// the y and z parts are left unchanged.
        /// </summary>
        public void CalibrateArmLength(float targetLength)
        {
            var leftLowerArm = avatarAnimator.GetBoneTransform(HumanBodyBones.LeftLowerArm);
            var rightLowerArm = avatarAnimator.GetBoneTransform(HumanBodyBones.RightLowerArm);
            var leftHand = avatarAnimator.GetBoneTransform(HumanBodyBones.LeftHand);
            var rightHand = avatarAnimator.GetBoneTransform(HumanBodyBones.RightHand);

            var leftLowerArmAside = leftHand.parent;
            var rightLowerArmAside = rightHand.parent;

            float maxRatio = 1.1f;
            float minRatio = 0.9f;
            // Example: a target of 0.8 over a default of 0.7 gives about 1.14, clamped to 1.1;
            // over a default of 1.0 it gives 0.8, clamped to 0.9. A default of 0 gives infinity,
            // which the clamp turns into 1.1.
            float lengthRatio = targetLength / Mathf.Abs(defaultArmLength);
            lengthRatio = Mathf.Max(minRatio, Mathf.Min(maxRatio, lengthRatio));

            Debug.LogError("LengthRatio: " + lengthRatio);
            leftLowerArm.transform.localPosition = new Vector3(
                leftLowerArm.transform.localPosition.x * lengthRatio,
                leftLowerArm.transform.localPosition.y,
                leftLowerArm.transform.localPosition.z);

            rightLowerArm.transform.localPosition = new Vector3(
                rightLowerArm.transform.localPosition.x * lengthRatio,
                rightLowerArm.transform.localPosition.y,
                rightLowerArm.transform.localPosition.z);

            leftLowerArmAside.transform.localPosition = new Vector3(
                leftLowerArmAside.transform.localPosition.x * lengthRatio,
                leftLowerArmAside.transform.localPosition.y,
                leftLowerArmAside.transform.localPosition.z);

            rightLowerArmAside.transform.localPosition = new Vector3(
                rightLowerArmAside.transform.localPosition.x * lengthRatio,
                rightLowerArmAside.transform.localPosition.y,
                rightLowerArmAside.transform.localPosition.z);

            leftHand.transform.localPosition = new Vector3(
                leftHand.transform.localPosition.x * lengthRatio,
                leftHand.transform.localPosition.y,
                leftHand.transform.localPosition.z);

            rightHand.transform.localPosition = new Vector3(
                rightHand.transform.localPosition.x * lengthRatio,
                rightHand.transform.localPosition.y,
                rightHand.transform.localPosition.z);
        }

        /// <summary>
        /// Assumes BoneDataList has at least one entry and that its derived headset height rises
        /// with the index. Returns the two samples that bracket the target, with linear weights
        /// that sum to 1.
        /// </summary>
        private void FindInterpolationData(
            float targetHmdHeight,
            out AvatarCalibrationData.BoneData boneData1,
            out AvatarCalibrationData.BoneData boneData2,
            out float weight1,
            out float weight2)
        {
            float minValue = calibrationData.BoneDataList[0].HeadBoneHeight -
                             headToHmdPosition.y * calibrationData.BoneDataList[0].AvatarScale.y;
            float maxValue =
                calibrationData.BoneDataList[calibrationData.BoneDataList.Length - 1].HeadBoneHeight
                - headToHmdPosition.y *
                calibrationData.BoneDataList[calibrationData.BoneDataList.Length - 1].AvatarScale.y;

            // A target outside the range clamps to the first or last sample alone: both outputs
            // point at that sample and weight2 is 0.
            if (targetHmdHeight <= minValue)
            {
                boneData1 = boneData2 = calibrationData.BoneDataList[0];
                weight1 = 1.0f;
                weight2 = 0.0f;
                return;
            }
            else if (targetHmdHeight >= maxValue)
            {
                boneData1 = boneData2 = calibrationData.BoneDataList[calibrationData.BoneDataList.Length - 1];
                weight1 = 1.0f;
                weight2 = 0.0f;
                return;
            }

            for (int index = 0; index < calibrationData.BoneDataList.Length - 1; ++index)
            {
                var minBoneData = calibrationData.BoneDataList[index];
                var maxBoneData = calibrationData.BoneDataList[index + 1];

                float minValue2 = minBoneData.HeadBoneHeight - headToHmdPosition.y * minBoneData.AvatarScale.y;
                float maxValue2 = maxBoneData.HeadBoneHeight - headToHmdPosition.y * maxBoneData.AvatarScale.y;

                // The first bracketing pair wins, so a target equal to a shared boundary picks the
                // lower pair.
                if (targetHmdHeight >= minValue2 && targetHmdHeight <= maxValue2)
                {
                    boneData1 = calibrationData.BoneDataList[index];
                    boneData2 = calibrationData.BoneDataList[index + 1];
                    // Example: min 1.5, max 1.7 and target 1.65 give weight1 0.25 and weight2
                    // 0.75, leaning toward the upper sample.
                    weight1 = (maxValue2 - targetHmdHeight) / (maxValue2 - minValue2);
                    weight2 = 1.0f - weight1;
                    return;
                }
            }

            // Reached only when no adjacent pair brackets the target, as when the list is not
            // ascending; the outputs are then null with zero weights.
            boneData1 = null;
            boneData2 = null;
            weight1 = 0.0f;
            weight2 = 0.0f;
        }
    }
}
