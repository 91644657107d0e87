/*
 * Wraps one user relationship in a public field set unchecked by the constructor.
 */
namespace VRMeeting
{
    using FriendGraph;

    public class FriendRequestAcceptEvent
    {
        public IUserRelationship theUser;

        public FriendRequestAcceptEvent(IUserRelationship user)
        {
            theUser = user;
        }
    }
}
