/*
 * Message carrying a web view id and the Material shared for it; it answers to
 * GetWebViewMaterialEvent by id.
 */
using UnityEngine;

namespace VRMeeting.Events.WebView
{
    public class WebViewMaterialUpdatedEvent{
        public readonly string webviewId = "";
        public readonly Material shareMaterial;

        public WebViewMaterialUpdatedEvent(string webViewId, Material shareMaterial){
            webviewId = webViewId;
            this.shareMaterial = shareMaterial;
        }
    }
}
