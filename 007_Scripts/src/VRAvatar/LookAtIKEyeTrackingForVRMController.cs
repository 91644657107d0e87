/*
 * Aims VRM's look-at each LateUpdate at a point between a default spot one unit ahead of the head
 * and the avatar's eye focus position. Initialize sets up LookAtIK like the other controllers,
 * turns off VRMLookAtHead's own updating and widens the bone applier's horizontal ranges when
 * present.
 */
using RootMotion.FinalIK;
using UnityEngine;
using VRM;

namespace VRAvatar
{
    public class LookAtIKEyeTrackingForVRMController : BaseEyeTrackingController
    {
        private LookAtIK lookAtIK;
        private VRMLookAtHead lookAtHead;
        private Transform head;

        public override void Initialize()
        {
            lookAtIK = AvatarController.GetComponent<LookAtIK>();

            // set initial lookAtIK values
            lookAtIK.solver.bodyWeight = 0f;
            lookAtIK.solver.headWeight = 0.6f;
            lookAtIK.solver.IKPositionWeight = 0f;

            var spine = new Transform[] { AvatarController.Animator.GetBoneTransform(HumanBodyBones.Chest) };
            var eyes = new Transform[]
            {
                AvatarController.Animator.GetBoneTransform(HumanBodyBones.LeftEye),
                AvatarController.Animator.GetBoneTransform(HumanBodyBones.RightEye)
            };
            head = AvatarController.Animator.GetBoneTransform(HumanBodyBones.Head);

            lookAtIK.solver.SetChain(spine, head, eyes, transform);

            lookAtHead = AvatarController.GetComponent<VRMLookAtHead>();
            // With UpdateType.None, the look direction comes only from the LookWorldPosition call
            // in LateUpdate.
            lookAtHead.UpdateType = UpdateType.None;

            var vrmLookAtBoneApplyer = AvatarController.GetComponent<VRMLookAtBoneApplyer>();
            if (vrmLookAtBoneApplyer != null)
            {
                vrmLookAtBoneApplyer.HorizontalOuter.CurveYRangeDegree = 45f;
                vrmLookAtBoneApplyer.HorizontalInner.CurveYRangeDegree = 30f;
            }
        }

        /// <summary>
        /// Does nothing until Initialize has found a VRMLookAtHead.
        /// </summary>
        private void LateUpdate()
        {
            if (lookAtHead == null)
            {
                return;
            }

            var focusWeight = AvatarController.EyeFocusWeight;

            var focusDefaultPos = head.position + transform.forward * 1f;
            var focusPos = AvatarController.EyeFocusPosition;
            // Weight 0 looks at the default point, 1 at EyeFocusPosition, and 0.5 halfway between
            // them.
            var lookAtWorldPos = Vector3.Lerp(focusDefaultPos, focusPos, focusWeight);

            // The returned yaw and pitch are not used here.
            lookAtHead.LookWorldPosition(lookAtWorldPos, out var x, out var y);
        }

        public override void UpdateController()
        {
        }

        public override void Deinitialize()
        {
            lookAtIK.solver.IKPositionWeight = 0f;
        }
    }
}
