namespace VRAvatar.State
{
    /// <summary>
    /// Emoji with hand IK (e.g. clapping): the emoji callback moves the hand targets and weights
    /// </summary>
    public abstract class VRAvatarHandIKPoseState : VRAvatarBasePoseState, IAvatarIKState
    {
        private IAvatarIKStateCallback stateCallback;

        /// <summary>
        /// Null when the state is not run by a pose modifier.
        /// </summary>
        public VRAvatarIK AvatarIK { get { return IK; } }

        public float LeftHandPosWeight
        {
            // Without IK the weight reads 0 and writes are dropped. Only the position weights are
            // exposed; rotation weights keep whatever value they last had.
            get { return IK != null ? IK.solver.leftArm.positionWeight : 0f; }
            set { if (IK != null) { IK.solver.leftArm.positionWeight = value; } }
        }

        public float RightHandPosWeight
        {
            get { return IK != null ? IK.solver.rightArm.positionWeight : 0f; }
            set { if (IK != null) { IK.solver.rightArm.positionWeight = value; } }
        }

        /// <summary>
        /// Both arm constraints are off, so the callback can move the hands anywhere.
        /// </summary>
        public override bool IsApplyLeftArmConstraint { get { return false; } }
        public override bool IsApplyRightArmConstraint { get { return false; } }

        protected abstract PoseType Pose { get; }

        public void SetStateCallback(IAvatarIKStateCallback stateCallback)
        {
            this.stateCallback = stateCallback;
        }

        protected override void OnEnterState()
        {
            SetPose(Pose);
            PoseModifier.RestoreOriginTransforms();
            // With no callback the state only holds its pose.
            stateCallback?.OnEnterState(this);
        }

        protected override void OnUpdateState()
        {
            stateCallback?.OnUpdateState(this);
        }

        protected override void OnExitState()
        {
            stateCallback?.OnExitState(this);
            // Cleared on exit, so a later entry runs without a callback unless SetStateCallback is
            // called again.
            stateCallback = null;
        }
    }
}
