/*
 * After each IK solve, twists the bone between each wrist and forearm to follow part of the
 * wrist's roll. It then puts the wrist's world rotation back so the hand itself does not move.
 * Initialize takes each hand's parent and grandparent as the twist and forearm bones and records a
 * baseline angle. It subscribes to the solver's post-update only when both arms pass the check.
 * That path needs a VRAvatarIK on the same GameObject. The controller's HandMode chooses which
 * arms are adjusted on each update.
 */
using RootMotion.FinalIK;
using UnityEngine;

namespace VRAvatar
{
    public class VRAvatarWristBoneAdjuster : MonoBehaviour
    {
        /// <summary>
        /// subForeArm is the wrist's parent and foreArm is its parent. originAngle is the projected
        /// angle measured at initialization.
        /// </summary>
        public struct ArmTransformData
        {
            public Transform wrist;
            public Transform subForeArm;
            public Transform foreArm;

            public float originAngle;
        }

        private VRAvatarController avatarController;

        private Animator animator;

        private VRAvatarIK ik;

        private ArmTransformData leftArmTransforms;

        private ArmTransformData rightArmTransforms;

        public void Initialize(VRAvatarController avatarController)
        {
            this.avatarController = avatarController;

            animator = avatarController.GetComponent<Animator>();

            // && short-circuits, so if the left arm fails the right is never read and no handler
            // is attached.
            if (GetArmTransforms(HumanBodyBones.LeftHand, HumanBodyBones.LeftLowerArm, ref leftArmTransforms)
               && GetArmTransforms(HumanBodyBones.RightHand, HumanBodyBones.RightLowerArm, ref rightArmTransforms))
            {
                ik = gameObject.GetComponent<VRAvatarIK>();

                ik.solver.OnPostUpdate += OnIKPostUpdate;
            }
        }

        private bool GetArmTransforms(HumanBodyBones wristbone, HumanBodyBones foreArmbone, ref ArmTransformData armTransforms)
        {
            armTransforms.wrist = animator.GetBoneTransform(wristbone);
            armTransforms.subForeArm = armTransforms.wrist.parent;

            armTransforms.foreArm = armTransforms.subForeArm.parent;

            armTransforms.originAngle = FindProjectedAngle(ref armTransforms);

            // True only when exactly one bone sits between the hand and the animator's lower-arm
            // bone.
            return armTransforms.foreArm == animator.GetBoneTransform(foreArmbone);
        }

        /// <summary>
        /// Places a thin 0.01×1×0.01 cube at the twist bone's origin, aligned to it, to show how it
        /// turns.
        /// </summary>
        private void AddDebugHintObject(ref ArmTransformData armTransforms)
        {
            var obj = GameObject.CreatePrimitive(PrimitiveType.Cube);
            obj.transform.localScale = new Vector3(0.01f, 1, 0.01f);

            obj.transform.parent = armTransforms.subForeArm.transform;

            obj.transform.localPosition = Vector3.zero;
            obj.transform.localRotation = Quaternion.identity;
        }

        private float FindProjectedAngle(ref ArmTransformData armTransforms)
        {
            // Removes the part of the wrist's forward vector along the forearm's right axis, then
            // measures the angle from the forearm's forward vector about that axis.
            var dir = RootMotion.V3Tools.ExtractHorizontal(armTransforms.wrist.forward, armTransforms.foreArm.right, 1);

            return SignedAngle(armTransforms.foreArm.forward, dir, armTransforms.foreArm.right);
        }

        private void OnIKPostUpdateOfHand(ref ArmTransformData armTransforms)
        {
            var originWristRotation = armTransforms.wrist.rotation;
            var angle = FindProjectedAngle(ref armTransforms);

            // The twist is 70% of the current angle minus the baseline, clamped to ±90° about
            // local x, with y and z zeroed. For example, angle 60 and baseline 10 give 42−10 =
            // 32°.
            armTransforms.subForeArm.localRotation = Quaternion.Euler(
                    Mathf.Clamp(angle * 0.7f - armTransforms.originAngle, -90, 90),
                    0,
                    0);

            // Rotating the parent would carry the hand with it, so the saved world rotation is put
            // back.
            armTransforms.wrist.rotation = originWristRotation;
        }

        private void OnIKPostUpdate()
        {
            // HandMode None adjusts both arms, Left only the left and Right only the right.
            if (avatarController.HandMode == HandMode.None || avatarController.HandMode == HandMode.Left)
            {
                OnIKPostUpdateOfHand(ref leftArmTransforms);
            }

            if (avatarController.HandMode == HandMode.None || avatarController.HandMode == HandMode.Right)
            {
                OnIKPostUpdateOfHand(ref rightArmTransforms);
            }
        }

        /// <summary>
        /// Vector3.Angle gives 0–180°, and the sign comes from the side of the normal that from×to
        /// points to. Mathf.Sign returns 1 for zero, so parallel vectors count as positive.
        /// </summary>
        float SignedAngle(Vector3 from, Vector3 to, Vector3 normal)
        {
            var angle = Vector3.Angle(from, to);
            var sign = Mathf.Sign(Vector3.Dot(normal, Vector3.Cross(from, to)));

            return angle * sign;
        }
    }
}
