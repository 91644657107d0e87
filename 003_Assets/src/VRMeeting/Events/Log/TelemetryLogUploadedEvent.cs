/*
 * Telemetry copy of a log upload report: an int number and the room id, both readonly once
 * constructed.
 */
namespace VRMeeting.Events.Log
{
    public class TelemetryLogUploadedEvent
    {
        public readonly int ticketNumber;
        public readonly string roomId;

        public TelemetryLogUploadedEvent(int ticketNumber, string roomId)
        {
            this.ticketNumber = ticketNumber;
            this.roomId = roomId;
        }
    }
}
