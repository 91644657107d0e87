namespace VRMeeting.Users
{
    /// <summary>
    /// Online status values of a user as the friend graph service sends them.
    /// </summary>
    public static class OnlineStatus
    {
        public const string Online = "online";
        public const string Offline = "offline";
        public const string BeRightBack = "be-right-back";
        public const string Busy = "busy";
        public const string DoNotDisturb = "do-not-disturb";
    }
}
