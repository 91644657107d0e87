namespace Braribex.Magnet.Apis
{
    // Where a content comes from.
    public enum ContentSourceType
    {
        /// <summary>
        /// Unknown is member zero, so it is the default of an unset field.
        /// </summary>
        Unknown,
        Tellemex,
        Steam
    }
}
