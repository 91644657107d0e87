using System.Collections.Generic;
using FriendGraph;

namespace VRMeeting.Events.FriendGraph
{
    // Sent friend requests removed and added.
    public class FriendGraphSentFriendRequestChanged
    {
        public List<IUserRelationship> removedRequests;
        public List<IUserRelationship> newRequests;

        /// <summary>
        /// Null lists stay null, unlike FriendGraphFriendListChanged, so handlers check both before
        /// iterating.
        /// </summary>
        public FriendGraphSentFriendRequestChanged(List<IUserRelationship> removedRequests, List<IUserRelationship> newRequests)
        {
            this.removedRequests = removedRequests;
            this.newRequests = newRequests;
        }
    }
}
