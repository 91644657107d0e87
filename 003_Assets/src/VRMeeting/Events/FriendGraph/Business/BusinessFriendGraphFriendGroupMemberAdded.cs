using System.Collections.Generic;

namespace VRMeeting.Events.FriendGraph.Business
{
    // Members were added to a business friend group.
    public class BusinessFriendGraphFriendGroupMemberAdded
    {
        public string groupIri;
        public List<string> members;

        /// <summary>
        /// The list is kept by reference, so later edits by the raiser show here.
        /// </summary>
        public BusinessFriendGraphFriendGroupMemberAdded(string groupIri, List<string> members)
        {
            this.groupIri = groupIri;
            this.members = members;
        }
    }
}
