/*
 * Wraps a user relationship in a public, reassignable field; nothing is validated.
 */
namespace VRMeeting
{
    using FriendGraph;

    public class InvitationSentEvent
    {
        public IUserRelationship theUser;

        public InvitationSentEvent(IUserRelationship user)
        {
            theUser = user;
        }
    }
}
