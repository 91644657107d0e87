using FriendGraph.Business;

namespace VRMeeting.Events.FriendGraph.Business
{
    // Start a chat with an org user.
    public class BusinessFriendGraphNewChat
    {
        /// <summary>
        /// The user to open a chat with, stored by reference.
        /// </summary>
        public IBusinessUser targetUser;

        public BusinessFriendGraphNewChat(IBusinessUser targetUser)
        {
            this.targetUser = targetUser;
        }
    }
}
