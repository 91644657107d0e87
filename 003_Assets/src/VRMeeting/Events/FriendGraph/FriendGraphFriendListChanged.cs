using System.Collections.Generic;
using FriendGraph;

namespace VRMeeting.Events.FriendGraph
{
    public class FriendGraphFriendListChanged
    {
        public List<IUserRelationship> removedFriends;
        public List<IUserRelationship> newFriends;

        public FriendGraphFriendListChanged(List<IUserRelationship> removed, List<IUserRelationship> added)
        {
            // Null lists become empty lists, so handlers can iterate both without a null check.
            removedFriends = removed ?? new List<IUserRelationship>();
            newFriends = added ?? new List<IUserRelationship>();
        }
    }
}
