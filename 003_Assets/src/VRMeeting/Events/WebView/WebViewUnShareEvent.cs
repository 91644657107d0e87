/*
 * Message carrying the id of the web view to stop sharing.
 */
namespace VRMeeting.Events.WebView{
    public class WebViewUnShareEvent{
        public readonly string webviewId = "";

        public WebViewUnShareEvent(string webviewId){
            this.webviewId = webviewId;
        }
    }
}
