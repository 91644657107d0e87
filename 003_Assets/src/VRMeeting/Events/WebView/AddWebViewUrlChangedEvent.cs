/*
 * Message pairing a web view id with a UnityAction that takes two strings;
 * RemoveWebViewUrlChangedEvent carries the same two fields.
 */
using UnityEngine.Events;

namespace VRMeeting.Events.WebView{
    public class AddWebViewUrlChangedEvent{
        public readonly string webviewId = "";
        public readonly UnityAction<string, string> urlChangedEvent;

        public AddWebViewUrlChangedEvent(string webviewId, UnityAction<string, string> urlChangedEvent){
            this.webviewId = webviewId;
            this.urlChangedEvent = urlChangedEvent;
        }
    }
}
