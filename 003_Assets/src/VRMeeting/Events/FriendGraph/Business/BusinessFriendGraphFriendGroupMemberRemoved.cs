using System.Collections.Generic;

namespace VRMeeting.Events.FriendGraph.Business
{
    // Members were removed from a business friend group.
    public class BusinessFriendGraphFriendGroupMemberRemoved
    {
        public string groupIri;
        public List<string> members;

        /// <summary>
        /// The list is kept by reference, so later edits by the raiser show here.
        /// </summary>
        public BusinessFriendGraphFriendGroupMemberRemoved(string groupIri, List<string> members)
        {
            this.groupIri = groupIri;
            this.members = members;
        }
    }
}
