/*
 * Pairs a business user with a callback name string; the constructor stores both arguments without
 * validating either.
 */
namespace VRMeeting
{
    using FriendGraph.Business;

    public class BusinessFriendInviteCallbackEvent
    {
        public IBusinessUser theUser;
        public string theCallbackName;

        public BusinessFriendInviteCallbackEvent(IBusinessUser user, string callbackName)
        {
            theUser = user;
            theCallbackName = callbackName;
        }
    }
}
