/*
 * Message object carrying a new user name as one readonly string.
 */
namespace VRMeeting.Events.UserName {
    public class UpdateUserNameEvent{
        public readonly string userName;

        public UpdateUserNameEvent(string userName){
            this.userName = userName;
        }
    }
}
