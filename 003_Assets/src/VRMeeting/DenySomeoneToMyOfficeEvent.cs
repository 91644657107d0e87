/*
 * Wraps one User, stored unchecked in a public field.
 */
namespace VRMeeting
{
    using Users;

    public class DenySomeoneToMyOfficeEvent
    {
        public User theUser;

        public DenySomeoneToMyOfficeEvent(User user)
        {
            theUser = user;
        }
    }
}
