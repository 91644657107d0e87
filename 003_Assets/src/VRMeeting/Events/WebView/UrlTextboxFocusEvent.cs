/*
 * Message carrying the focus state, the current URL and two callbacks: one receives the changed
 * input string, and the other receives key presses.
 */
using System;
using VRMeeting.Menu;

namespace VRMeeting.Events.WebView{
    public class UrlTextboxFocusEvent{
        public readonly bool isFocus;
        public readonly string url;
        public readonly Action<string> inputStringChangedCb;
        /// <summary>
        /// KeyType is the enum nested in MultiLanguageKeyboardBaseController, so this handler
        /// receives the kind of key along with its string.
        /// </summary>
        public readonly Action<MultiLanguageKeyboardBaseController.KeyType, string> keyPressCb;

        public UrlTextboxFocusEvent(bool isFocus, string url, Action<string> inputStringChangedCb, Action<MultiLanguageKeyboardBaseController.KeyType, string> keyPressCb){
            this.isFocus = isFocus;
            this.url = url;
            this.inputStringChangedCb = inputStringChangedCb;
            this.keyPressCb = keyPressCb;
        }
    }
}
