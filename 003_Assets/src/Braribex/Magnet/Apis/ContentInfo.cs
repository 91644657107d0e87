namespace Braribex.Magnet.Apis
{
    /// <summary>
    /// Identifier for describing the static information of internal content.
    /// </summary>
    public class ContentInfo
    {
        /// <summary>
        /// Gets or sets the content branch identifier.
        /// The identifier will be lowercased, because VIVE Store server does lowercase conversion in the products API.
        /// </summary>
        public string Branch { get; set; }

        /// <summary>
        /// Gets or sets the content identifier.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the content install status.
        /// </summary>
        public ContentInstallStatus InstallStatus { get; set; }

        /// <summary>
        /// Gets or sets the Unix timestamp in milliseconds for when the content was last updated.
        /// </summary>
        public long LastUpdateTimeInMilli { get; set; }

        /// <summary>
        /// Gets or sets the source type where the content is from.
        /// </summary>
        public ContentSourceType SourceType { get; set; }

        /// <summary>
        /// Gets or sets whether a content update is available in the cache. Will always be true if the content
        /// is not installed.
        /// </summary>
        public bool UpdateAvailable { get; set; }
    }
}
