namespace VRAvatar.State
{
    /// <summary>
    /// A pose state whose hand IK an emoji callback can drive
    /// </summary>
    public interface IAvatarIKState
    {
        VRAvatarIK AvatarIK { get; }
        float LeftHandPosWeight { get; set; }
        float RightHandPosWeight { get; set; }
        /// <summary>
        /// The hand IK states drop the callback when they exit, so it must be set again for each
        /// run.
        /// </summary>
        void SetStateCallback(IAvatarIKStateCallback stateCallback);
    }
}
