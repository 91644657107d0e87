namespace Braribex.Magnet.Apis
{
    // Media type of a content preview.
    public enum ContentMediaType
    {
        /// <summary>
        /// Unknown is member zero, so it is the default of an unset field.
        /// </summary>
        Unknown,
        Image,
        VideoMp4,
        VideoWebm
    }
}
