namespace VRAvatar.State
{
    /// <summary>
    /// One controller only (right hand mode): the left hand stays where it rests beside the pelvis
    /// </summary>
    public class VRAvatarLeftHandFreezeState : VRAvatarBasePoseState
    {
        public override bool IsApplyLeftArmConstraint { get { return false; } }

        protected override void OnEnterState()
        {
            SetPose(PoseType.StandDefault);
            // The left hand transform is replaced before the frozen position is set. OnExitState
            // undoes the replacement.
            PoseModifier.ReplaceLeftHandTransform();
            PoseModifier.SetLeftHandFreezedPosition();
        }

        protected override void OnUpdateState()
        {
            // Set again every frame, not only on entry, because the body keeps moving under the
            // hand.
            PoseModifier.SetLeftHandFreezedPosition();
            SetArmWeights(1f, 1f);
        }

        protected override void OnExitState()
        {
            // Undoes the ReplaceLeftHandTransform done in OnEnterState.
            PoseModifier.RestoreOriginTransforms();
        }
    }
}
