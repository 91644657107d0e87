namespace VRAvatar.State
{
    /// <summary>
    /// A hand IK emoji while standing. It holds the standing idle pose.
    /// </summary>
    public class VRAvatarStandHandIKState : VRAvatarHandIKPoseState
    {
        protected override PoseType Pose { get { return PoseType.StandIdle; } }
    }
}
