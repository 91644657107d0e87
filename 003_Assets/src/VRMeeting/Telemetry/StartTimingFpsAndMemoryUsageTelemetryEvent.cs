namespace VRMeeting.Telemetry
{
    // Raised when the room session starts timing fps and memory usage for telemetry.
    public class StartTimingFpsAndMemoryUsageTelemetryEvent
    {
    }
}
