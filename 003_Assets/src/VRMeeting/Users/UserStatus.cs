namespace VRMeeting.Users
{
    /// <summary>
    /// Online is 0, so a default or uninitialized UserStatus reads as Online.
    /// </summary>
    public enum UserStatus
    {
        Online = 0,
        BeRightBack,
        Busy,
        DoNotDisturb,
        Offline
    }
}
