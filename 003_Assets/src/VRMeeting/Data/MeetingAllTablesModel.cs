namespace VRMeeting.Data
{
    /// <summary>
    /// All tables of a meeting room, as the backend answers the get tables request.
    /// </summary>
    [System.Serializable]
    public class MeetingAllTablesModel
    {
        /// <summary>
        /// Kept in the order received; the seats inside each table are ordered separately with
        /// SeatIndexComparer.
        /// </summary>
        public MeetingTableModel[] Tables;
    }
}
