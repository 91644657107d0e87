/*
 * Message carrying a SelteRen.WebView and an isCreate flag: true for creation, false otherwise.
 */
namespace VRMeeting.Events.WebView{
    public class WebViewWindowStatusEvent{
        public readonly bool isCreate;
        public readonly SelteRen.WebView webView;

        public WebViewWindowStatusEvent(bool isCreate, SelteRen.WebView webView){
            this.isCreate = isCreate;
            this.webView = webView;
        }
    }
}
