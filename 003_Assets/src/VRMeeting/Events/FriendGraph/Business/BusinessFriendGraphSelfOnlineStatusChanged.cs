using VRMeeting.Users;

namespace VRMeeting.Events.FriendGraph.Business
{
    // The current user's business status was changed (by another device).
    public class BusinessFriendGraphSelfOnlineStatusChanged
    {
        /// <summary>
        /// onlineStatus is the raw string and statusType the typed value; this class does not keep
        /// them in sync.
        /// </summary>
        public string onlineStatus;
        public UserStatus statusType;

        public BusinessFriendGraphSelfOnlineStatusChanged(string onlineStatus, UserStatus statusType)
        {
            this.onlineStatus = onlineStatus;
            this.statusType = statusType;
        }
    }
}
