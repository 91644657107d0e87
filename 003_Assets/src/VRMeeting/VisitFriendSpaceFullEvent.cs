/*
 * Pairs a user relationship with a message key string; both public fields are set unchecked by the
 * constructor.
 */
namespace VRMeeting
{
    using FriendGraph;

    public class VisitFriendSpaceFullEvent
    {
        public IUserRelationship theUser;
        public string theMessageKey;

        public VisitFriendSpaceFullEvent(IUserRelationship user, string messageKey)
        {
            theUser = user;
            theMessageKey = messageKey;
        }
    }
}
