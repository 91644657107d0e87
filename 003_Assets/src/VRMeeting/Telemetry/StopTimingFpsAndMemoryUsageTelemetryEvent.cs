namespace VRMeeting.Telemetry
{
    // Raised when the room session stops timing fps and memory usage for telemetry.
    public class StopTimingFpsAndMemoryUsageTelemetryEvent
    {
    }
}
