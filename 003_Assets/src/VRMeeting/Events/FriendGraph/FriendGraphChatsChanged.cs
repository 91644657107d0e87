using System.Collections.Generic;
using FriendGraph;

namespace VRMeeting.Events.FriendGraph
{
    // Chats left or hidden (removedChats) and chats added (newChats).
    public class FriendGraphChatsChanged
    {
        public List<IChat> removedChats;
        public List<IChat> newChats;

        /// <summary>
        /// Both lists are the caller's instances; neither is copied or checked for null.
        /// </summary>
        public FriendGraphChatsChanged(List<IChat> removedChats, List<IChat> newChats)
        {
            this.removedChats = removedChats;
            this.newChats = newChats;
        }
    }
}
