/*
 * Reports an uploaded log with an int number and the room id string, both readonly after
 * construction.
 */
namespace VRMeeting.Events.Log
{
    public class LogUploadedEvent
    {
        public readonly int ticketNumber;
        public readonly string roomId;

        public LogUploadedEvent(int ticketNumber, string roomId)
        {
            this.ticketNumber = ticketNumber;
            this.roomId = roomId;
        }
    }
}
