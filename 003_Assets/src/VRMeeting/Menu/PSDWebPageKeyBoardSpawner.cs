using SelteRen;

namespace VRMeeting.Menu
{
    /// <summary>
    /// Keyboard spawner of the web page content window: pops the in-room keyboard up when an editable
    /// field of the window's web views gets the focus, and types the keys into the active web view.
    /// </summary>
    public class PSDWebPageKeyBoardSpawner : WebViewKeyBoardSpawner
    {
        private WebViewKeyboardSpawnerImpl keyboardSpawnerImpl = null;

        /// <summary>
        /// Made on first use, whichever of OnEnable, OnDisable or the overrides runs first.
        /// </summary>
        private WebViewKeyboardSpawnerImpl KeyboardSpawnerImpl
        {
            get
            {
                if (null == keyboardSpawnerImpl)
                {
                    keyboardSpawnerImpl = new WebViewKeyboardSpawnerImpl(this);
                }
                return keyboardSpawnerImpl;
            }
        }

        private void OnEnable()
        {
            KeyboardSpawnerImpl.OnEnable();
        }

        private void OnDisable()
        {
            KeyboardSpawnerImpl.OnDisable();
        }

        public override void SetWebViewEditable(WebView webView)
        {
            KeyboardSpawnerImpl.SetWebViewEditable(webView);
        }

        public override void CloseInRoomKeyboard()
        {
            // The base close runs first, then the helper is told the keyboard is closed.
            base.CloseInRoomKeyboard();
            KeyboardSpawnerImpl.SetKeyboardToCloseState();
        }
    }
}
