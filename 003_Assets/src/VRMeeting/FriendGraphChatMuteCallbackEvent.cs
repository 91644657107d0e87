/*
 * Pairs a chat with a message string, both stored by the constructor without any null check.
 */
namespace VRMeeting
{
    using FriendGraph;
    
    public class FriendGraphChatMuteCallbackEvent
    {
        public IChat theChat;
        public string theMessage;

        public FriendGraphChatMuteCallbackEvent(IChat chat, string message)
        {
            theChat = chat;
            theMessage = message;
        }
    }
}
