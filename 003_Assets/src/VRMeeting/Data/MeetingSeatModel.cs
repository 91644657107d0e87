namespace VRMeeting.Data
{
    /// <summary>
    /// One seat of a shared table and the user sitting there (empty when free).
    /// </summary>
    [System.Serializable]
    public class MeetingSeatModel
    {
        /// <summary>
        /// SeatIndexComparer orders a table's seats by this value.
        /// </summary>
        public int SeatIndex;
        public string UserGuid;
    }
}
