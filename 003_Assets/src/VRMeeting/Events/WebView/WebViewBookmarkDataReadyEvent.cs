/*
 * Message with no fields, so its type alone is the signal.
 */
using UnityEngine;

namespace VRMeeting.Events.WebView{
    public class WebViewBookmarkDataReadyEvent{
        public WebViewBookmarkDataReadyEvent(){
        }
    }
}
