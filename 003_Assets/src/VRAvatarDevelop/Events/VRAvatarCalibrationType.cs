namespace VRAvatarDevelop.Events
{
    /// <summary>
    /// How the test avatar is fitted to the user: the camera rig is scaled, or the avatar is
    /// </summary>
    public enum VRAvatarCalibrationType
    {
        /// <summary>
        /// The first value, 0, so a new field of this type starts with camera rig scaling.
        /// </summary>
        CameraRigScale,
        AvatarScale,
    }
}
