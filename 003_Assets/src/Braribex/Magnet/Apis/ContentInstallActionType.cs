namespace Braribex.Magnet.Apis
{
    // Install actions on a content.
    public enum ContentInstallActionType
    {
        /// <summary>
        /// Zero value. SetContentInstallAction passes any value to the hook unchecked.
        /// </summary>
        CancelInstallation,
        CancelUpdate,
        Install,
        PauseInstallation,
        PauseUpdate,
        Remove,
        Update
    }
}
