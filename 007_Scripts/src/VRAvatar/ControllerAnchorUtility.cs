/*
 * Supplies the position and rotation offsets from each hand to a controller anchor, taken from
 * fixed tables by avatar type and, for some types, by gender. Each left-hand entry mirrors its
 * right-hand partner: the x position is negated, and yaw 80 replaces 100 with the pitch negated.
 * The static lookup does not use the instance's avatarController.
 */
using RootMotion;
using UnityEngine;

namespace VRAvatar
{
    public class ControllerAnchorUtility : MonoBehaviour
    {
        /// <summary>
        /// Offsets are in metres, and the rotations are Euler angles in degrees (x, y, z).
        /// </summary>
        private static readonly Vector3 RightHandToAnchorPositionVrmMale = new Vector3(0.055f, 0.025f, -0.22f);
        private static readonly Quaternion RightHandToAnchorRotationVrmMale = Quaternion.Euler(-30f, 100f, 18f);
        private static readonly Vector3 RightHandToAnchorPositionVrmFemale = new Vector3(0.06f, 0.005f, -0.19f);
        private static readonly Quaternion RightHandToAnchorRotationVrmFemale = Quaternion.Euler(0f, 100f, 21f);
        private static readonly Vector3 RightHandToAnchorPositionVrm = new Vector3(0.06f, 0.018f, -0.22f);
        private static readonly Quaternion RightHandToAnchorRotationVrm = Quaternion.Euler(0f, 100f, 21f);

        private static readonly Vector3 LeftHandToAnchorPositionVrmMale = new Vector3(-0.055f, 0.025f, -0.22f);
        private static readonly Quaternion LeftHandToAnchorRotationVrmMale = Quaternion.Euler(30f, 80f, 18f);
        private static readonly Vector3 LeftHandToAnchorPositionVrmFemale = new Vector3(-0.06f, 0.005f, -0.19f);
        private static readonly Quaternion LeftHandToAnchorRotationVrmFemale = Quaternion.Euler(0f, 80f, 21f);
        private static readonly Vector3 LeftHandToAnchorPositionVrm = new Vector3(-0.06f, 0.018f, -0.22f);
        private static readonly Quaternion LeftHandToAnchorRotationVrm = Quaternion.Euler(0f, 80f, 21f);

        private VRAvatarController avatarController;

        public VRAvatarController AvatarController
        {
            get
            {
                return avatarController;
            }
            set
            {
                avatarController = value;
            }
        }

        /// <summary>
        /// Four types use gendered values, and any gender other than Male gets the female set. Vrm
        /// and Realistic2Vrm share one ungendered set. Any other type gets a zero offset and
        /// identity rotation, so the anchor sits on the hand. Every branch assigns all four fields,
        /// which the struct needs before it can be returned without being constructed.
        /// </summary>
        public static HandToAnchorValues GetHandToAnchorValues(AvatarCreator.AvatarType avatarType, AvatarCreator.AvatarGender gender)
        {
            HandToAnchorValues handToAnchorValues;
            if (avatarType == AvatarCreator.AvatarType.CartoonFullBodyVrm
                || avatarType == AvatarCreator.AvatarType.Realistic
                || avatarType == AvatarCreator.AvatarType.CartoonVrm
                || avatarType == AvatarCreator.AvatarType.Cartoon2Vrm)
            {
                if (gender == AvatarCreator.AvatarGender.Male)
                {
                    handToAnchorValues.leftHandToAnchorPosition = LeftHandToAnchorPositionVrmMale;
                    handToAnchorValues.leftHandToAnchorRotation = LeftHandToAnchorRotationVrmMale;

                    handToAnchorValues.rightHandToAnchorPosition = RightHandToAnchorPositionVrmMale;
                    handToAnchorValues.rightHandToAnchorRotation = RightHandToAnchorRotationVrmMale;
                }
                else
                {
                    handToAnchorValues.leftHandToAnchorPosition = LeftHandToAnchorPositionVrmFemale;
                    handToAnchorValues.leftHandToAnchorRotation = LeftHandToAnchorRotationVrmFemale;

                    handToAnchorValues.rightHandToAnchorPosition = RightHandToAnchorPositionVrmFemale;
                    handToAnchorValues.rightHandToAnchorRotation = RightHandToAnchorRotationVrmFemale;
                }
            }
            else if(avatarType == AvatarCreator.AvatarType.Vrm
                || avatarType == AvatarCreator.AvatarType.Realistic2Vrm)
            {
                handToAnchorValues.leftHandToAnchorPosition = LeftHandToAnchorPositionVrm;
                handToAnchorValues.leftHandToAnchorRotation = LeftHandToAnchorRotationVrm;

                handToAnchorValues.rightHandToAnchorPosition = RightHandToAnchorPositionVrm;
                handToAnchorValues.rightHandToAnchorRotation = RightHandToAnchorRotationVrm;
            }
            else
            {
                handToAnchorValues.leftHandToAnchorPosition = Vector3.zero;
                handToAnchorValues.leftHandToAnchorRotation = Quaternion.identity;

                handToAnchorValues.rightHandToAnchorPosition = Vector3.zero;
                handToAnchorValues.rightHandToAnchorRotation = Quaternion.identity;
            }

            return handToAnchorValues;
        }
    }
}
