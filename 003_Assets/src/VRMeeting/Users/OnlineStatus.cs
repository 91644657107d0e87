namespace VRMeeting.Users
{
    /// <summary>
    /// Online status values of a user as the friend graph service sends them.
    /// </summary>
    public static class OnlineStatus
    {
        /// <summary>
        /// These are compile-time constants, so each value is copied into any assembly that
        /// references it when that assembly is built.
        /// </summary>
        public const string Online = VRMeeting.Events.FriendGraph.UserStatusUtils.ONLINE;
        public const string Offline = VRMeeting.Events.FriendGraph.UserStatusUtils.OFFLINE;
        public const string BeRightBack = VRMeeting.Events.FriendGraph.UserStatusUtils.BE_RIGHT_BACK;
        public const string Busy = VRMeeting.Events.FriendGraph.UserStatusUtils.BUSY;
        public const string DoNotDisturb = VRMeeting.Events.FriendGraph.UserStatusUtils.DO_NOT_DISTURB;
    }
}
