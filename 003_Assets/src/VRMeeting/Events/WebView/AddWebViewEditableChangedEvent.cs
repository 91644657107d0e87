/*
 * Message pairing a web view id with a UnityAction that takes a string and two bools;
 * RemoveWebViewEditableChangedEvent carries the same two fields.
 */
using UnityEngine.Events;

namespace VRMeeting.Events.WebView{
    public class AddWebViewEditableChangedEvent{
        public readonly string webviewId = "";
        public readonly UnityAction<string, bool, bool> editiableEvent;

        public AddWebViewEditableChangedEvent(string webviewId, UnityAction<string, bool, bool> editiableEvent){
            this.webviewId = webviewId;
            this.editiableEvent = editiableEvent;
        }
    }
}
