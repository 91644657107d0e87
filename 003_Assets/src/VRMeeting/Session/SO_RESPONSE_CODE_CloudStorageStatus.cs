namespace VRMeeting.Session
{
    /// <summary>
    /// Status codes of the cloud storage access check.
    /// </summary>
    public enum SO_RESPONSE_CODE_CloudStorageStatus
    {
        /// <summary>
        /// Explicit values keep each code the same if members are reordered.
        /// </summary>
        CLOUD_STORAGE_ACCESS_UNKNOWN = 0,
        CLOUD_STORAGE_ACCESS_GRANTED = 1,
        CLOUD_STORAGE_ACCESS_DENIED = 2,
    }
}
