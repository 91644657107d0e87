/*
 * Pairs a chat with a message string; both fields stay public and can be reassigned after
 * construction.
 */
namespace VRMeeting
{
    using FriendGraph;

    public class FriendGraphChatUnmuteCallbackEvent
    {
        public IChat theChat;
        public string theMessage;

        public FriendGraphChatUnmuteCallbackEvent(IChat chat, string message)
        {
            theChat = chat;
            theMessage = message;
        }
    }
}
