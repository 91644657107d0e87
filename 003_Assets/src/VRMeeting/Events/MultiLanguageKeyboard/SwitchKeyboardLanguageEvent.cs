using VRMeeting.Menu;

namespace VRMeeting.Events.MultiLanguageKeyboard
{
    // Asks the keyboard to swap the current language keyboard for another one, keeping the input state.
    public class SwitchKeyboardLanguageEvent
    {
        public readonly KeyboardLanguageType currentUsedKeyboard;
        public readonly KeyboardLanguageType targetLanguageKeyboard;
        /// <summary>
        /// Being a uint, it can never be negative; its range against the text length is not checked
        /// here.
        /// </summary>
        public readonly uint cursorIndex;
        public readonly bool isPrivate;
        public readonly bool isInputDirty;
        public readonly bool isShowPrivateText;
        public readonly bool isWhiteSpaceButtonEnabled;
        public readonly bool isShowInputTextField;

        /// <summary>
        /// All fields are read-only, so every handler gets the same snapshot of the old keyboard's
        /// state and none can alter it for the others.
        /// </summary>
        public SwitchKeyboardLanguageEvent(KeyboardLanguageType currentUsedKeyboard, KeyboardLanguageType targetLanguageKeyboard, uint cursorIndex,
            bool isPrivate, bool isInputDirty, bool isShowPrivateText, bool isWhiteSpaceButtonEnabled, bool isShowInputTextField)
        {
            this.currentUsedKeyboard = currentUsedKeyboard;
            this.targetLanguageKeyboard = targetLanguageKeyboard;
            this.cursorIndex = cursorIndex;
            this.isPrivate = isPrivate;
            this.isInputDirty = isInputDirty;
            this.isShowPrivateText = isShowPrivateText;
            this.isWhiteSpaceButtonEnabled = isWhiteSpaceButtonEnabled;
            this.isShowInputTextField = isShowInputTextField;
        }
    }
}
