namespace Braribex.Magnet.Apis
{
    // Kind of a head mounted display.
    public enum HeadMountedDisplayType
    {
        /// <summary>
        /// The only named member, and value 0, the default.
        /// </summary>
        Unknown
    }
}
