/*
 * Pairs a user relationship with a message key string; the constructor assigns both with no
 * checks.
 */
namespace VRMeeting
{
    using FriendGraph;

    public class InvitationSentResponseEvent
    {
        public IUserRelationship theUser;
        public string theMessageKey;

        public InvitationSentResponseEvent(IUserRelationship user, string messageKey)
        {
            theUser = user;
            theMessageKey = messageKey;
        }
    }
}
