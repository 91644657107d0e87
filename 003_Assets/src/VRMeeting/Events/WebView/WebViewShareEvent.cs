/*
 * Message carrying a web view id, URL, content provider and live flag; the constructor takes
 * isLive last, although the field is declared first, so argument order differs from field order.
 */
namespace VRMeeting.Events.WebView{
    public class WebViewShareEvent{
        public readonly bool isLive;
        public readonly string webviewId = "";
        public readonly string url = "";
        public readonly string contentProvider = "";

        public WebViewShareEvent(string webviewId, string url, string contentProvider, bool isLive){
            this.webviewId = webviewId;
            this.url = url;
            this.contentProvider = contentProvider;
            this.isLive = isLive;
        }
    }
}
