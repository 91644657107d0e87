/*
 * Message with no fields, so its type alone is the signal.
 */
namespace VRMeeting.Events.WebRequest{
    public class WebRequestMultipleDeviceLoginErrorEvent{
        public WebRequestMultipleDeviceLoginErrorEvent(){
        }
    }
}
