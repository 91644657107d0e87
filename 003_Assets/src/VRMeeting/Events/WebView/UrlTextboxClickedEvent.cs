/*
 * Message carrying the URL of the clicked text box.
 */
namespace VRMeeting.Events.WebView{
    public class UrlTextboxClickedEvent{
        public readonly string url;

        public UrlTextboxClickedEvent(string url){
            this.url = url;
        }
    }
}
