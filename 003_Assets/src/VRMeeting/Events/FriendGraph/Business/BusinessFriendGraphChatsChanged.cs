using System.Collections.Generic;
using FriendGraph.Business;

namespace VRMeeting.Events.FriendGraph.Business
{
    // Business chats removed and added.
    public class BusinessFriendGraphChatsChanged
    {
        public List<IBusinessChat> removedChats;
        public List<IBusinessChat> newChats;

        /// <summary>
        /// The lists are shared with the raiser, not copied, and nothing here checks them for null.
        /// </summary>
        public BusinessFriendGraphChatsChanged(List<IBusinessChat> removedChats, List<IBusinessChat> newChats)
        {
            this.removedChats = removedChats;
            this.newChats = newChats;
        }
    }
}
