namespace CommonComponent
{
    /// <summary>
    /// The platform whose native audio routing NativeAudioManager drives.
    /// </summary>
    public enum NativeAudioPlatform
    {
        /// <summary>
        /// Covers every runtime platform NativePlatform does not list.
        /// </summary>
        None,
        Android,
        IOS,
        Windows,
        Mac,
    }
}
