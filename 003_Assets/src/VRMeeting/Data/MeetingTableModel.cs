namespace VRMeeting.Data
{
    /// <summary>
    /// One shared table of a meeting room: its owner, shape, size and seats.
    /// </summary>
    [System.Serializable]
    public class MeetingTableModel
    {
        public int TableIndex;
        public string UserGuid;
        public int Shape;
        public int Size;
        /// <summary>
        /// Sort with SeatIndexComparer to get the seats in SeatIndex order.
        /// </summary>
        public MeetingSeatModel[] Seats;
    }
}
