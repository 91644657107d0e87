namespace VRMeeting.NewLobby
{
    // Category of a device registered to the user account.
    public enum DeviceRegisteredCategory
    {
        /// <summary>
        /// The number is given explicitly, so adding members cannot shift it.
        /// </summary>
        VIVE = 0,
    }
}
