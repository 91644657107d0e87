namespace Braribex.Magnet.Apis
{
    /// <summary>
    /// Identifier for describing the ownership information for an internal content.
    /// </summary>
    public class ContentOwnershipInfo
    {
        /// <summary>
        /// Gets or sets the content branch identifier.
        /// The identifier will be lowercased, because the content branch ID is always in lowercase in VIVE Store
        /// server, and UserCenter does lowercase conversion.
        /// </summary>
        public string Branch { get; set; }

        /// <summary>
        /// Gets or sets the content identifier.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the Unix timestamp in milliseconds for when the ownership is created.
        /// </summary>
        public long OwnershipCreateTimeInMilli { get; set; }

        /// <summary>
        /// Gets or sets the Unix timestamp in milliseconds for when the ownership is ended, will be <c>0</c> if the
        /// ownership is not ended.
        /// </summary>
        public long OwnershipEndTimeInMilli { get; set; }
        
        /// <summary>
        /// Gets or sets the Unix timestamp in milliseconds for when the ownership is expire, will be <c>0</c> if the
        /// ownership is not expired, favorite or wishlisted.
        /// </summary>
        public long OwnershipExpiryTimeInMilli { get; set; }

        /// <summary>
        /// Gets or sets the type of the user content ownership.
        /// </summary>
        public ContentOwnershipType OwnershipType { get; set; }
    }
}
