/*
 * Message carrying a web view owner's id and name; the constructor always replaces the
 * empty-string initializers.
 */
using UnityEngine;

namespace VRMeeting.Events.WebView{
    public class SaveWebViewPresenterStateEvent{
        public readonly string webviewOwnerId = "";
        public readonly string webviewOwnerName = "";

        public SaveWebViewPresenterStateEvent(string webviewOwnerId, string webviewOwnerName){
            this.webviewOwnerId = webviewOwnerId;
            this.webviewOwnerName = webviewOwnerName;
        }
    }
}
