using System.Collections.Generic;

namespace VRMeeting.Events.FriendGraph
{
    // Members were removed from a friend group.
    public class FriendGraphFriendGroupMemberRemoved
    {
        public string groupIri;
        public List<string> members;

        /// <summary>
        /// members is the caller's list; later edits to it show through here.
        /// </summary>
        public FriendGraphFriendGroupMemberRemoved(string groupIri, List<string> members)
        {
            this.groupIri = groupIri;
            this.members = members;
        }
    }
}
