namespace VRAvatar
{
    /// <summary>
    /// Watches the solved arms of the avatar for poses a body can't take
    /// </summary>
    public class ArmPoseAbnormalDetector
    {
    }
}
