using VRMeeting.Users;

namespace VRMeeting.Events.FriendGraph
{
    // The online status strings of the friend graph service and the app's UserStatus.
    public static class UserStatusUtils
    {
        public const string ONLINE = "online";
        public const string BE_RIGHT_BACK = "be-right-back";
        public const string IDLE = "idle";
        public const string BUSY = "busy";
        public const string DO_NOT_DISTURB = "do-not-disturb";
        public const string OFFLINE = "offline";

        /// <summary>
        /// IDLE is never produced; statuses not listed, Offline included, are written as "offline".
        /// </summary>
        public static string GetStatusString(UserStatus status)
        {
            switch (status)
            {
                case UserStatus.Online:
                    return ONLINE;
                case UserStatus.BeRightBack:
                    return BE_RIGHT_BACK;
                case UserStatus.Busy:
                    return BUSY;
                case UserStatus.DoNotDisturb:
                    return DO_NOT_DISTURB;
                default:
                    return OFFLINE;
            }
        }

        public static UserStatus GetStatusType(string status)
        {
            // Null or empty means Offline rather than an exception.
            if (string.IsNullOrEmpty(status))
            {
                return UserStatus.Offline;
            }

            // Matching ignores case: "BUSY" gives Busy. "idle" also maps to BeRightBack, which is
            // written back as "be-right-back"; unknown strings give Offline.
            switch (status.ToLowerInvariant())
            {
                case ONLINE:
                    return UserStatus.Online;
                case BE_RIGHT_BACK:
                case IDLE:
                    return UserStatus.BeRightBack;
                case BUSY:
                    return UserStatus.Busy;
                case DO_NOT_DISTURB:
                    return UserStatus.DoNotDisturb;
                default:
                    return UserStatus.Offline;
            }
        }
    }
}
