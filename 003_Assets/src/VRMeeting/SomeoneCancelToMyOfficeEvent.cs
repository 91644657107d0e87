/*
 * Wraps a single User in a public field, set unchecked at construction.
 */
namespace VRMeeting
{
    using Users;

    public class SomeoneCancelToMyOfficeEvent
    {
        public User theUser;

        public SomeoneCancelToMyOfficeEvent(User user)
        {
            theUser = user;
        }
    }
}
