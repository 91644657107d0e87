using FriendGraph;
using VRMeeting.Users;

namespace VRMeeting.Events.FriendGraph.Business
{
    // Another org user went online, offline, busy... or moved.
    public class BusinessFriendGraphOtherUserOnlineStatusChanged
    {
        public string userIri;
        public UserStatus onlineStatusType;
        /// <summary>
        /// Locations is the array passed in, not a copy; nothing here checks it for null or
        /// emptiness.
        /// </summary>
        public IUserLocation[] Locations;

        public BusinessFriendGraphOtherUserOnlineStatusChanged(string userIri, UserStatus onlineStatusType, IUserLocation[] locations)
        {
            this.userIri = userIri;
            this.onlineStatusType = onlineStatusType;
            this.Locations = locations;
        }
    }
}
