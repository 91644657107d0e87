using System.Collections.Generic;

namespace VRMeeting.Events.FriendGraph
{
    // Members were added to a friend group.
    public class FriendGraphFriendGroupMemberAdded
    {
        public string groupIri;
        public List<string> members;

        /// <summary>
        /// members is the caller's list; later edits to it show through here.
        /// </summary>
        public FriendGraphFriendGroupMemberAdded(string groupIri, List<string> members)
        {
            this.groupIri = groupIri;
            this.members = members;
        }
    }
}
