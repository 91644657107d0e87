/*
 * Message carrying the WebViewData record to remove, in the same writable field shape as the add
 * event.
 */
using UnityEngine;

namespace VRMeeting.Events.WebView{
    public class WebViewBookmarkDataRemoveEvent{
        public SelteRen.WebViewContentHandler.WebViewData Data;

        public WebViewBookmarkDataRemoveEvent(SelteRen.WebViewContentHandler.WebViewData data){
            Data = data;
        }
    }
}
