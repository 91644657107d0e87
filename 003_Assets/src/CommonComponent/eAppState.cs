namespace CommonComponent
{
    // The install state of an app in the headset's store.
    public enum eAppState
    {
        /// <summary>
        /// UNKNOWN is 0, so an unset eAppState reads as UNKNOWN.
        /// </summary>
        UNKNOWN = 0,
        NOT_INSTALLED,
        DOWNLOADING,
        DOWNLOADED,
        INSTALLING,
        INSTALLED
    }
}
