/*
 * Message pairing a web view id with a string-and-two-bool UnityAction, the same shape as
 * AddWebViewEditableChangedEvent, so one delegate can travel in both.
 */
using UnityEngine.Events;

namespace VRMeeting.Events.WebView{
    public class RemoveWebViewEditableChangedEvent{
        public readonly string webviewId = "";
        public readonly UnityAction<string, bool, bool> editiableEvent;

        public RemoveWebViewEditableChangedEvent(string webviewId, UnityAction<string, bool, bool> editiableEvent){
            this.webviewId = webviewId;
            this.editiableEvent = editiableEvent;
        }
    }
}
