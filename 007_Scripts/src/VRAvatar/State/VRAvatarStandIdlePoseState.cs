using UnityEngine;

namespace VRAvatar.State
{
    /// <summary>
    /// Standing without input (controllers away): the idle animation moves the arms
    /// </summary>
    public class VRAvatarStandIdlePoseState : VRAvatarBasePoseState
    {
        private float startLeftWeight;
        private float startRightWeight;

        /// <summary>
        /// Arm constraints are off because the idle animation places the arms, not the controllers.
        /// </summary>
        public override bool IsApplyLeftArmConstraint { get { return false; } }
        public override bool IsApplyRightArmConstraint { get { return false; } }

        protected override void OnEnterState()
        {
            PoseModifier.RestoreOriginTransforms();
            SetPose(PoseType.StandIdle);
            // The blend starts from the current weights. Without IK it starts from 0.
            startLeftWeight = IK != null ? IK.solver.leftArm.positionWeight : 0f;
            startRightWeight = IK != null ? IK.solver.rightArm.positionWeight : 0f;
        }

        protected override void OnUpdateState()
        {
            // Fades the arm IK out so the idle animation drives the arms once LerpProgress reaches
            // 1.
            SetArmWeights(Mathf.Lerp(startLeftWeight, 0f, LerpProgress), Mathf.Lerp(startRightWeight, 0f, LerpProgress));
        }
    }
}
