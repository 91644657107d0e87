/*
 * Which hand holds a tool, if any; None is 0.
 */
namespace VRMeeting.SyncMenu.Tool
{
    public enum ToolOnHand
    {
        None,
        LeftHand,
        RightHand,
    }
}
