namespace VRAvatar.State
{
    /// <summary>
    /// A hand IK emoji while sitting. It holds the sitting idle pose.
    /// </summary>
    public class VRAvatarSitHandIKState : VRAvatarHandIKPoseState
    {
        protected override PoseType Pose { get { return PoseType.SitIdle; } }
    }
}
