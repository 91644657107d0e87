/*
 * Message carrying a login web-view canvas mode and a login page type, which defaults to
 * NotLoginPage; only the mode stays writable after construction.
 */
using VRMeeting.NoneVR;

namespace VRMeeting.Events.ViewerMode{
    public class ViewerModeUpdateWebViewCanvasModeEvent{
        public ViewerCommonLoginWebViewCanvasMode uiMode;
        public readonly eLoginPageType loginPageType;

        public ViewerModeUpdateWebViewCanvasModeEvent(ViewerCommonLoginWebViewCanvasMode theMode,eLoginPageType loginPageType = eLoginPageType.NotLoginPage){
            uiMode = theMode;
            this.loginPageType = loginPageType;
        }
    }
}
