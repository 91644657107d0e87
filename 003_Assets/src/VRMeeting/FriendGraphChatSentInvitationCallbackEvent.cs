/*
 * Pairs a chat with a message key string; the constructor assigns both arguments straight to
 * public fields.
 */
namespace VRMeeting
{
    using FriendGraph;

    public class FriendGraphChatSentInvitationCallbackEvent
    {
        public IChat theChat;
        public string theMessageKey;

        public FriendGraphChatSentInvitationCallbackEvent(IChat chat, string messageKey)
        {
            theChat = chat;
            theMessageKey = messageKey;
        }
    }
}
