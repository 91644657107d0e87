/*
 * Message carrying text to type into the web view with the given id.
 */
namespace VRMeeting.Events.WebView{
    public class WebViewTypeTextEvent{
        public readonly string webviewId = "";
        public readonly string text = "";

        public WebViewTypeTextEvent(string webviewId, string text){
            this.webviewId = webviewId;
            this.text = text;
        }
    }
}
