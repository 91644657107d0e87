/*
 * Message carrying one SelteRen.WebViewContentHandler.WebViewData record in a writable Data field.
 */
using UnityEngine;

namespace VRMeeting.Events.WebView{
    public class WebViewBookmarkDataAddEvent{
        public SelteRen.WebViewContentHandler.WebViewData Data;

        public WebViewBookmarkDataAddEvent(SelteRen.WebViewContentHandler.WebViewData data){
            Data = data;
        }
    }
}
