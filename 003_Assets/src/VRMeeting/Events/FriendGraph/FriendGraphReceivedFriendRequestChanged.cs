using System.Collections.Generic;
using FriendGraph;

namespace VRMeeting.Events.FriendGraph
{
    // Received friend requests removed and added.
    public class FriendGraphReceivedFriendRequestChanged
    {
        public List<IUserRelationship> removedRequests;
        public List<IUserRelationship> newRequests;

        /// <summary>
        /// Unlike FriendGraphFriendListChanged, null lists stay null here, so handlers must check
        /// both lists.
        /// </summary>
        public FriendGraphReceivedFriendRequestChanged(List<IUserRelationship> removedRequests, List<IUserRelationship> newRequests)
        {
            this.removedRequests = removedRequests;
            this.newRequests = newRequests;
        }
    }
}
