/*
 * Message carrying the timed-out request's API string, set from inApi, as one readonly field.
 */
namespace VRMeeting.Events.WebRequest{
    public class WebRequestTimeoutErrorWithoutPopupEvent{
        public readonly string requestApi;

        public WebRequestTimeoutErrorWithoutPopupEvent(string inApi){
            requestApi = inApi;
        }
    }
}
