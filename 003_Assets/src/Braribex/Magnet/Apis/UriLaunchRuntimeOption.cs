namespace Braribex.Magnet.Apis
{
    /// <summary>
    ///     Options for launching the device runtime URIs by magnet service.
    /// </summary>
    public class UriLaunchRuntimeOption
    {
        /// <summary>
        ///     Gets or sets whether to show the pre-login hardware setup before login.
        /// </summary>
        public bool HardwareSetup { get; set; }

        /// <summary>
        ///     Gets or sets the internal data. Any invalid data would be ignored.
        /// </summary>
        public string InternalData { get; set; }

        /// <summary>
        ///     Gets or sets the entry type for the login page in device runtime.
        /// </summary>
        /// <seealso cref="LoginEntryType"/>
        public LoginEntryType LoginEntry { get; set; }

        /// <summary>
        ///     Gets or sets whether to enable silent start when launching device runtime.
        /// </summary>
        public bool SilentStart { get; set; }
    }
}
