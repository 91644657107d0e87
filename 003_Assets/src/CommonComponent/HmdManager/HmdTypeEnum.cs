namespace CommonComponent.HmdManager
{
    /// <summary> Which kind of HMD manager drives the camera rig. </summary>
    public enum HmdTypeEnum
    {
        /// <summary>
        /// Zero, so unset fields and defaults read as None.
        /// </summary>
        None = 0,
        PC,
        MacOS,
        IOS,
    }
}
