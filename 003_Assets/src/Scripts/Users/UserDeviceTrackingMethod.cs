namespace VRMeeting.Users
{
    public enum UserDeviceTrackingMethod
    {
        Unknown = 0,
        Track6Dof,
        _6DoFControllerTracking,
        _3DoFHMDTracking
    }
}
