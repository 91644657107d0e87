/*
 * Holds one user relationship, stored by the constructor without a null check.
 */
namespace VRMeeting
{
    using FriendGraph;

    public class FriendRequestSentEvent
    {
        public IUserRelationship theUser;

        public FriendRequestSentEvent(IUserRelationship user)
        {
            theUser = user;
        }
    }
}
