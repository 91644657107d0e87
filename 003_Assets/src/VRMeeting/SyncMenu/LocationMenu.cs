/*
 * Wi-Fi check results and location kinds for the sync menu; WifiResultType values are positions 0
 * to 5, so the member order fixes each value.
 */
namespace VRMeeting.SyncMenu
{
    // place order follow API interface
    public enum WifiResultType
    {
        WifiNotEnable,
        SSIDNotConnected,
        InternetConnected,
        InternetNotConnected,
        AuthNeeded,
        Unknown,
    }

    public enum LocationType
    {
        SyncMeeting,
        MyPersonalOfficeNonEyra,
        MyPersonalOfficeEyra,
        OtherPersonalOffice,
        MyARPersonal
    }
}
