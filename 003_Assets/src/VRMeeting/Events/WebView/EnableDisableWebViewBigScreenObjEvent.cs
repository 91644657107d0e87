/*
 * Message carrying whether the big-screen web view object is enabled.
 */
namespace VRMeeting.Events.WebView{
    public class EnableDisableWebViewBigScreenObjEvent{
        public readonly bool isEnabled = true;

        public EnableDisableWebViewBigScreenObjEvent(bool isEnabled){
            this.isEnabled = isEnabled;
        }
    }
}
