namespace Braribex.Magnet.Apis
{
    // Running state of a content.
    public enum ContentRunningStatus
    {
        /// <summary>
        /// Unknown is member zero, so it is the default of an unset field.
        /// </summary>
        Unknown,
        NotSupported,
        NotInstalled,
        NotRunning,
        Running
    }
}
