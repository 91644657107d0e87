/*
 * Message carrying whether the keyboard is shown for password input.
 */
namespace VRMeeting.Events.WebView{
    public class WebViewKeyboardShowEvent{
        public readonly bool isPassword;

        public WebViewKeyboardShowEvent(bool isPassword){
            this.isPassword = isPassword;
        }
    }
}
