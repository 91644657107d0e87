/*
 * Message carrying whether a web view is enabled, its id, its Transform in the scene and its URL,
 * all fixed at construction; the constructor always replaces the default of true for isEnabled and
 * the empty id.
 */
using UnityEngine;

namespace VRMeeting.Events.WebView{
    public class WebViewActiveEvent{
        public readonly bool isEnabled = true;
        public readonly string webviewId = "";
        public readonly Transform webViewTransform;
        public readonly string url;

        public WebViewActiveEvent(bool isEnabled, string webviewId, Transform webViewTransform, string url){
            this.isEnabled = isEnabled;
            this.webviewId = webviewId;
            this.webViewTransform = webViewTransform;
            this.url = url;
        }
    }
}
