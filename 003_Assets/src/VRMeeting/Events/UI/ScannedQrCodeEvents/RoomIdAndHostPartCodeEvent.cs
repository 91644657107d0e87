namespace VRMeeting.Events.UI.ScannedQrCodeEvents
{
    // What a scanned meeting QR code held: the room ID and the host or participant code; error is set when the scan failed.
    public class RoomIdAndHostPartCodeEvent
    {
        public readonly string roomId;
        public readonly string hostCode;
        public readonly string participantCode;
        public readonly string error;

        /// <summary>
        /// Each value is stored as given, so any of them may be null or empty. Nothing here ties
        /// error to the other fields.
        /// </summary>
        public RoomIdAndHostPartCodeEvent(string roomId, string hostCode, string participantCode, string error)
        {
            this.roomId = roomId;
            this.hostCode = hostCode;
            this.participantCode = participantCode;
            this.error = error;
        }
    }
}
