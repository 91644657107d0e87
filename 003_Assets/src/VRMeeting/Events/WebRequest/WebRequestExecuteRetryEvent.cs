/*
 * Message carrying a retry counter and the API string being retried, taken from inCounter and
 * inApi.
 */
namespace VRMeeting.Events.WebRequest{
    public class WebRequestExecuteRetryEvent{
        public readonly int retryCounter;
        public readonly string api;

        public WebRequestExecuteRetryEvent(int inCounter, string inApi){
            retryCounter = inCounter;
            api = inApi;
        }
    }
}
