/*
 * Message with no fields; receivers can act only on its type.
 */
using UnityEngine;

namespace VRMeeting.Events.WebView{
    public class ReceivedVideoWebViewMessageEvent{
        public ReceivedVideoWebViewMessageEvent(){
        }
    }
}
