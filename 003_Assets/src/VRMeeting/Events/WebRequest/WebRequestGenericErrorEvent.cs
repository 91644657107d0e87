/*
 * Message carrying the failing request's API string, set from inApi.
 */
namespace VRMeeting.Events.WebRequest{
    public class WebRequestGenericErrorEvent{
        public readonly string requestApi;

        public WebRequestGenericErrorEvent(string inApi){
            requestApi = inApi;
        }
    }
}
