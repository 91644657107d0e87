namespace Braribex.Magnet.Apis
{
    /// <summary>
    /// Identifier for describing the usage information of an internal content.
    /// </summary>
    public class ContentUsageInfo
    {
        /// <summary>
        /// Gets or sets the content branch identifier.
        /// The identifier will be lowercased, because so far the content ID is branch-specific
        /// and the content does lowercase conversion.
        /// </summary>
        public string Branch { get; set; }

        /// <summary>
        /// Gets or sets the content identifier.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the Unix timestamp in milliseconds for when the content was last touched.
        /// </summary>
        public long LastTouchTimeInMilli { get; set; }
    }
}
