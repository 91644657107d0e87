namespace Braribex.Magnet.Apis
{
    // Result of changing the content download folder.
    public enum ContentDownloadRootUpdateStatus
    {
        /// <summary>
        /// Zero value, so a result built after a failure reports Unknown.
        /// </summary>
        Unknown,
        UpdateSuccess,
        InvalidPathFormat,
        InvalidPathCharacter,
        InvalidPathPermission,
        PathTooLong
    }
}
