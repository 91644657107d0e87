/*
 * Message carrying a success flag and an optional message, null when omitted; both fields stay
 * writable.
 */
namespace VRMeeting.Events.WebRequest{
    public class NetworkCheckingEvent{
        public string Message;

        public bool IsSuccess = true;

        public NetworkCheckingEvent(bool IsSuccess, string msg = null){
            this.IsSuccess = IsSuccess;
            Message = msg;
        }
    }
}
