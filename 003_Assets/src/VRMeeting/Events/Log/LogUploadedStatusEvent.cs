/*
 * Reports the outcome of a log upload. It holds an int number and a LogManager.UploadLogErrorCode
 * from CommonComponent.LogManager, and both are set once.
 */
using CommonComponent.LogManager;

namespace VRMeeting.Events.Log
{
    public class LogUploadedStatusEvent
    {
        public readonly int ticketNumber;
        public readonly LogManager.UploadLogErrorCode errorCode;

        public LogUploadedStatusEvent(int ticketNumber, LogManager.UploadLogErrorCode errorCode)
        {
            this.ticketNumber = ticketNumber;
            this.errorCode = errorCode;
        }
    }
}
