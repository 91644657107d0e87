using VRMeeting.Users;

namespace VRMeeting.Events.FriendGraph
{
    // The current user's status was changed (by another device).
    public class FriendGraphSelfOnlineStatusChanged
    {
        /// <summary>
        /// onlineStatus and statusType are set independently; nothing here keeps them consistent.
        /// </summary>
        public string onlineStatus;
        public UserStatus statusType;

        public FriendGraphSelfOnlineStatusChanged(string onlineStatus, UserStatus statusType)
        {
            this.onlineStatus = onlineStatus;
            this.statusType = statusType;
        }
    }
}
