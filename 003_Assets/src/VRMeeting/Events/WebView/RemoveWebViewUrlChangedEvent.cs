/*
 * Message pairing a web view id with a two-string UnityAction, the same shape as
 * AddWebViewUrlChangedEvent, so one delegate can travel in both.
 */
using UnityEngine.Events;

namespace VRMeeting.Events.WebView{
    public class RemoveWebViewUrlChangedEvent{
        public readonly string webviewId = "";
        public readonly UnityAction<string, string> urlChangedEvent;

        public RemoveWebViewUrlChangedEvent(string webviewId, UnityAction<string, string> urlChangedEvent){
            this.webviewId = webviewId;
            this.urlChangedEvent = urlChangedEvent;
        }
    }
}
