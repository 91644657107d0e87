namespace VRMeeting.Menu
{
    /// <summary>
    /// How the settings menu was opened.
    /// </summary>
    public enum LaunchSettingsMenuMethod
    {
        /// <summary>
        /// Manually is zero, the default when no launch method is set.
        /// </summary>
        Manually = 0,
        NewFeatureDialog,
        ShortcutScreenshotResolution,
        ShortcutLiveCaption,
    }
}
