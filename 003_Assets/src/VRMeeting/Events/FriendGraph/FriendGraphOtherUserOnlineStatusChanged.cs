using FriendGraph;
using VRMeeting.Users;

namespace VRMeeting.Events.FriendGraph
{
    // Another user went online, offline, busy... or moved.
    public class FriendGraphOtherUserOnlineStatusChanged
    {
        public string userIri;
        public UserStatus onlineStatusType;
        /// <summary>
        /// Locations is stored as passed and may be null; check it before indexing.
        /// </summary>
        public IUserLocation[] Locations;

        public FriendGraphOtherUserOnlineStatusChanged(string userIri, UserStatus onlineStatusType, IUserLocation[] locations)
        {
            this.userIri = userIri;
            this.onlineStatusType = onlineStatusType;
            this.Locations = locations;
        }
    }
}
