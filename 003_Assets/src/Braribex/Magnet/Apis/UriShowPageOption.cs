namespace Braribex.Magnet.Apis
{
    /// <summary>
    ///     Options for showing the device runtime URIs by magnet service.
    /// </summary>
    public class UriShowPageOption
    {
        /// <summary>
        ///     Gets or sets the specific device runtime page to be shown.
        /// </summary>
        /// <seealso cref="PageType"/>
        public PageType Page { get; set; }
        
        /// <summary>
        ///     Gets or sets the data to be used in a page. Any invalid data would be ignored.
        /// </summary>
        public string Data { get; set; }
        
        /// <summary>
        ///     Gets or sets the internal data. Any invalid data would be ignored.
        /// </summary>
        public string InternalData { get; set; }
    }
}
