/*
 * Pairs a business chat with a message string; fields are public and mutable, and the constructor
 * does no checking.
 */
namespace VRMeeting
{
    using FriendGraph.Business;

    public class BusinessFriendGraphChatUnmuteCallbackEvent
    {
        public IBusinessChat theChat;
        public string theMessage;

        public BusinessFriendGraphChatUnmuteCallbackEvent(IBusinessChat chat, string message)
        {
            theChat = chat;
            theMessage = message;
        }
    }
}
