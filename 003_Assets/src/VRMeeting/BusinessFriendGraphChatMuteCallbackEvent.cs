/*
 * Pairs a business chat with a message string; the constructor stores both arguments as given,
 * unchecked.
 */
namespace VRMeeting
{
    using FriendGraph.Business;

    public class BusinessFriendGraphChatMuteCallbackEvent
    {
        public IBusinessChat theChat;
        public string theMessage;

        public BusinessFriendGraphChatMuteCallbackEvent(IBusinessChat chat, string message)
        {
            theChat = chat;
            theMessage = message;
        }
    }
}
