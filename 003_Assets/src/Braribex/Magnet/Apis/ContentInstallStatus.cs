namespace Braribex.Magnet.Apis
{
    // Install state of a content.
    public enum ContentInstallStatus
    {
        /// <summary>
        /// Zero value, so a failure result from GetContentInstallStatus also reads NotInstalled.
        /// </summary>
        NotInstalled,
        Installed,
        Installing,
        InstallFailed,
        InstallPaused,
        InstallPending,
        Removing,
        Updating,
        UpdateFailed,
        UpdatePaused,
        UpdatePending
    }
}
