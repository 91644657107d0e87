using System.Collections.Generic;

namespace VRMeeting.Events.FriendGraph
{
    // Iris of the received friend requests added and removed since the last refresh.
    public class FriendGraphReceivedFriendRequestsChanged
    {
        public List<string> addedIris;
        public List<string> removedIris;

        /// <summary>
        /// Added comes first and removed second, the reverse of
        /// FriendGraphReceivedFriendRequestChanged; lists may be null.
        /// </summary>
        public FriendGraphReceivedFriendRequestsChanged(List<string> addedIris, List<string> removedIris)
        {
            this.addedIris = addedIris;
            this.removedIris = removedIris;
        }
    }
}
