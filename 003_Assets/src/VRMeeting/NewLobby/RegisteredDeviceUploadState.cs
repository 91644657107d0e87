namespace VRMeeting.NewLobby
{
    // Result of registering the current device; the values are the account helper result codes.
    public enum RegisteredDeviceUploadState
    {
        /// <summary>
        /// Because these values are the helper's result codes, renumbering them breaks the mapping.
        /// </summary>
        SuccessUpdateDB = 1,
        FailUpdateDB = 2,
        NetworkError = 3,
    }
}
