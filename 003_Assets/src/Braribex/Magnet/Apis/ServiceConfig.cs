namespace Braribex.Magnet.Apis
{
    /// <summary>
    /// Service configuration
    /// </summary>
    public class ServiceConfig
    {
        /// <summary>
        /// Gets or sets the default base URI for a VIVE account service.
        /// </summary>
        public System.Uri AccountDefaultBaseUri { get; set; }

        /// <summary>
        /// Gets or sets the default base URI for a VIVE Store service.
        /// </summary>
        public System.Uri StoreDefaultBaseUri { get; set; }

        /// <summary>
        /// Gets or sets the default base URI for a VIVE Magnet user event service.
        /// </summary>
        public System.Uri UserEventDefaultBaseUri { get; set; }
    }
}
