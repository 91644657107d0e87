namespace Braribex.Magnet.Apis
{
    // Launch state of a content.
    public enum ContentLaunchStatus
    {
        /// <summary>
        /// Zero value, left in launch results built after rejected input or failure.
        /// </summary>
        Unknown,
        LaunchSuccess,
        NotInstalled,
        NotOwned,
        ConcurrentSessionExceeded,
        InstallationIncomplete,
        DecryptionFailed,
        LaunchFailed
    }
}
