/*
 * Message carrying a web view id; WebViewMaterialUpdatedEvent carries that id together with a
 * Material.
 */
using UnityEngine;

namespace VRMeeting.Events.WebView
{
    public class GetWebViewMaterialEvent{
        public readonly string webviewId = "";

        public GetWebViewMaterialEvent(string webViewId){
            webviewId = webViewId;
        }
    }
}
