namespace VRMeeting.Users
{
    /// <summary>
    /// The leading underscores are needed because a C# identifier cannot start with a digit.
    /// </summary>
    public enum UserDeviceTrackingMethod
    {
        Unknown = 0,
        _6DoFControllerTracking,
        _3DoFHMDTracking
    }
}
