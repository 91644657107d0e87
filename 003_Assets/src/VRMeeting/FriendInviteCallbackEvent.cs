/*
 * Pairs a user relationship with a callback name string, each assigned unchecked by the
 * constructor.
 */
namespace VRMeeting
{
    using FriendGraph;

    public class FriendInviteCallbackEvent
    {
        public IUserRelationship theUser;
        public string theCallbackName;

        public FriendInviteCallbackEvent(IUserRelationship user, string callbackName)
        {
            theUser = user;
            theCallbackName = callbackName;
        }
    }
}
