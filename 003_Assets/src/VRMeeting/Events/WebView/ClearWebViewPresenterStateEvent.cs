/*
 * Message with no fields; it is the counterpart by name of SaveWebViewPresenterStateEvent.
 */
using UnityEngine;

namespace VRMeeting.Events.WebView{
    public class ClearWebViewPresenterStateEvent{
        public ClearWebViewPresenterStateEvent(){
        }
    }
}
