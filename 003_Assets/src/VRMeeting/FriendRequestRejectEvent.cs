/*
 * Carries a single user relationship, assigned by the constructor with no validation.
 */
namespace VRMeeting
{
    using FriendGraph;

    public class FriendRequestRejectEvent
    {
        public IUserRelationship theUser;

        public FriendRequestRejectEvent(IUserRelationship user)
        {
            theUser = user;
        }
    }
}
