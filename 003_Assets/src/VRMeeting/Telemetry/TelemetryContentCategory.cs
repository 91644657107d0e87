/*
 * Content categories reported to telemetry, from File (0) to VideoStream (5).
 */
namespace VRMeeting.Telemetry
{
    public enum TelemetryContentCategory
    {
        File,
        WebVideo,
        WebNonVideo,
        VirtualDesktop,
        Whiteboard,
        VideoStream
    }
}
