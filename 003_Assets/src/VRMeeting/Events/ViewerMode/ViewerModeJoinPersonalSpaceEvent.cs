/*
 * Message for joining a personal space; isSelfSpace defaults to true, and id, pwd and token
 * default to empty strings when omitted, with all four readonly.
 */
namespace VRMeeting.Events.ViewerMode{
    public class ViewerModeJoinPersonalSpaceEvent{
        public readonly bool isSelfSpace = true;
        public readonly string id, pwd, token;

        public ViewerModeJoinPersonalSpaceEvent(bool isSelfSpace = true, string id = "", string pwd = "", string token = ""){
            this.isSelfSpace = isSelfSpace;
            this.id = id;
            this.pwd = pwd;
            this.token = token;
        }
    }
}
