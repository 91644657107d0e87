using UnityEngine;

namespace VRAvatar.State
{
    /// <summary>
    /// Base of the body pose states: blends into the pose over a short time (LerpProgress 0 to 1)
    /// </summary>
    public abstract class VRAvatarBasePoseState : BaseState
    {
        protected const float DefaultLerpDuration = 0.5f;

        protected float lerpDuration = DefaultLerpDuration;
        private float enterTime;

        /// <summary>
        /// Null unless the manager running this state is a VRAvatarPoseModifier. AvatarController
        /// and IK are then null too.
        /// </summary>
        protected VRAvatarPoseModifier PoseModifier { get { return stateManager as VRAvatarPoseModifier; } }
        protected VRAvatarController AvatarController { get { return PoseModifier != null ? PoseModifier.AvatarController : null; } }
        protected VRAvatarIK IK { get { return PoseModifier != null ? PoseModifier.IK : null; } }

        public float LerpProgress { get; private set; }

        /// <summary>Whether the left arm is kept out of the body in this pose</summary>
        public virtual bool IsApplyLeftArmConstraint { get { return true; } }

        /// <summary>Whether the right arm is kept out of the body in this pose</summary>
        public virtual bool IsApplyRightArmConstraint { get { return true; } }

        public override void EnterState()
        {
            // Time.time is scaled time, so a time scale of 0 holds the blend where it is.
            enterTime = Time.time;
            // A duration of 0 or less skips the blend, and progress stays at 1.
            LerpProgress = lerpDuration > 0f ? 0f : 1f;
            OnEnterState();
        }

        public override void UpdateState()
        {
            if (lerpDuration > 0f)
            {
                // Example: a duration of 0.5 with 0.25 s since entry gives 0.5. From 0.5 s on it
                // stays at 1.
                LerpProgress = Mathf.Clamp01((Time.time - enterTime) / lerpDuration);
            }
            OnUpdateState();
        }

        public override void ExitState()
        {
            OnExitState();
        }

        protected abstract void OnEnterState();
        protected virtual void OnUpdateState() { }
        protected virtual void OnExitState() { }

        protected void SetPose(PoseType pose)
        {
            // Without a pose modifier or an animation controller the pose is left unchanged.
            if (PoseModifier != null && PoseModifier.AnimationController != null)
            {
                PoseModifier.AnimationController.Pose = pose;
            }
        }

        /// <summary>
        /// Arm IK weights: 1 follows the controllers, 0 leaves the arms to the animation
        /// </summary>
        protected void SetArmWeights(float leftWeight, float rightWeight)
        {
            if (IK == null)
            {
                return;
            }
            // Here the position weight and rotation weight of an arm always move together.
            IK.solver.leftArm.positionWeight = leftWeight;
            IK.solver.leftArm.rotationWeight = leftWeight;
            IK.solver.rightArm.positionWeight = rightWeight;
            IK.solver.rightArm.rotationWeight = rightWeight;
        }
    }
}
