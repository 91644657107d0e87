using FriendGraph.Business;

namespace VRMeeting.Events.FriendGraph.Business
{
    // A business chat was fetched or changed.
    public class BusinessFriendGraphChatUpdateEvent
    {
        public IBusinessChat targetChat;
        public long requestTime;

        /// <summary>
        /// targetChat is kept by reference; requestTime is stored exactly as given.
        /// </summary>
        public BusinessFriendGraphChatUpdateEvent(IBusinessChat targetChat, long requestTime)
        {
            this.targetChat = targetChat;
            this.requestTime = requestTime;
        }
    }
}
