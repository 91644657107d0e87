namespace VRMeeting.HostControl
{
    // Host control locks of one user, kept locally by user id.
    public class HostControlIndividualUserData
    {
        /// <summary>
        /// All locks start false, so a new instance stands for a user with nothing locked. Callers
        /// use it as the fallback when a user has no entry.
        /// </summary>
        public bool IsMute { get; set; }
        public bool IsLockTeleport { get; set; }
        public bool IsLockShare { get; set; }
        public bool IsLockToSeat { get; set; }
        public bool IsLockSnapshot { get; set; }
        public bool IsLockDrawingPen { get; set; }
        public bool IsLockEmoji { get; set; }
        public bool IsLockLaserPen { get; set; }
        public bool IsLockAnnotation { get; set; }

        // Sets every lock of the user at once.
        public void SetLockAll(bool isLock)
        {
            // This covers all nine flags. A flag added to this class must be added here too, or
            // lock all will skip it.
            IsMute = isLock;
            IsLockTeleport = isLock;
            IsLockShare = isLock;
            IsLockToSeat = isLock;
            IsLockSnapshot = isLock;
            IsLockDrawingPen = isLock;
            IsLockEmoji = isLock;
            IsLockLaserPen = isLock;
            IsLockAnnotation = isLock;
        }
    }
}
