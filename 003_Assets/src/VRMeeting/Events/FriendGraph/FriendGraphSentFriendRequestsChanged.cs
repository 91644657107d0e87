using System.Collections.Generic;

namespace VRMeeting.Events.FriendGraph
{
    // Iris of the sent friend requests added and removed since the last refresh.
    public class FriendGraphSentFriendRequestsChanged
    {
        public List<string> addedIris;
        public List<string> removedIris;

        /// <summary>
        /// Added comes first and removed second, the reverse of
        /// FriendGraphSentFriendRequestChanged; swapping arguments swaps the meaning.
        /// </summary>
        public FriendGraphSentFriendRequestsChanged(List<string> addedIris, List<string> removedIris)
        {
            this.addedIris = addedIris;
            this.removedIris = removedIris;
        }
    }
}
