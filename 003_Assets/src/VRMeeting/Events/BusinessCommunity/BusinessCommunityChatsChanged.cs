using System.Collections.Generic;
using FriendGraph.Business;

namespace VRMeeting.Events.BusinessCommunity
{
    // Raised when business chats were removed or added.
    public class BusinessCommunityChatsChanged
    {
        public readonly List<IBusinessChat> removedChats;
        public readonly List<IBusinessChat> addedChats;

        /// <summary>
        /// Both lists are kept by reference, not copied; readonly fixes only the references, and
        /// the contents can still change.
        /// </summary>
        public BusinessCommunityChatsChanged(List<IBusinessChat> inRemovedChats, List<IBusinessChat> inAddedChats)
        {
            removedChats = inRemovedChats;
            addedChats = inAddedChats;
        }
    }
}
