/*
 * Debug viewer pages; None is -1, so General starts at 0.
 */
namespace VRMeeting.NoneVR.UICanvas.CommonDebugViewer
{
    public enum CommonDebugPage
    {
        None = -1,
        General,
        Audio,
        Streaming
    }
}
