namespace VRMeeting.NoneVR
{
    public enum AgendaRoomStatus
    {
        Expire = 0,
        InProgress,
        NotStarted,
        // The user's own home (not a meeting): nothing to join or download.
        Home,
        /// <summary>
        /// Kept at 999, well clear of the statuses counted up from 0.
        /// </summary>
        NotDefine = 999
    }
}
