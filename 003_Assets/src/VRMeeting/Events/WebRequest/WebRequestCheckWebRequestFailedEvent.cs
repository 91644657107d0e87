/*
 * Message with no fields; receivers can act only on its type.
 */
namespace VRMeeting.Events.WebRequest{
    public class WebRequestCheckWebRequestFailedEvent{
        public WebRequestCheckWebRequestFailedEvent(){
        }
    }
}
