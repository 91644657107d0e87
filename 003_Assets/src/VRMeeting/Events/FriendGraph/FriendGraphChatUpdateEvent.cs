using FriendGraph;

namespace VRMeeting.Events.FriendGraph
{
    // A chat was fetched or changed (name, members...).
    public class FriendGraphChatUpdateEvent
    {
        public IChat targetChat;
        public long requestTime;

        /// <summary>
        /// targetChat is held by reference; requestTime is stored unchanged from the caller.
        /// </summary>
        public FriendGraphChatUpdateEvent(IChat targetChat, long requestTime)
        {
            this.targetChat = targetChat;
            this.requestTime = requestTime;
        }
    }
}
