/*
 * Message carrying the API string whose retry succeeded, set from inApi.
 */
namespace VRMeeting.Events.WebRequest
{
    public class WebRequestExecuteRetrySuccessEvent{
        public readonly string api;

        public WebRequestExecuteRetrySuccessEvent(string inApi){
            api = inApi;
        }
    }
}
