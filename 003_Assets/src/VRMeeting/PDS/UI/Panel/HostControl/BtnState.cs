/*
 * Host control button states: normal, partly locked or fully locked.
 */
namespace VRMeeting.PDS.UI.Panel.HostControl
{
    public enum BtnState
    {
        Normal,
        PartialLock,
        Locked,
    }
}
