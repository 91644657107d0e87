using CommonComponent;
using VRMeeting.Events.MultiLanguageKeyboard;

namespace VRMeeting.Menu
{
    /// <summary>
    /// Symbols keyboard: goes back to the language keyboard it was opened from.
    /// </summary>
    public class SymbolsKeyboardController : MultiLanguageKeyboardBaseController
    {
        /// <summary>
        /// Stays ENG until the opener sets the keyboard to go back to.
        /// </summary>
        private KeyboardLanguageType goBackKeyboardType = KeyboardLanguageType.ENG;

        public void SetGoBackKeyboardType(KeyboardLanguageType keyboardType)
        {
            goBackKeyboardType = keyboardType;
        }

        public void OnGoBackBtnClicked()
        {
            UnityEngine.Debug.LogFormat("[SymbolsKeyboardController] : Go back to {0} keyboard button clicked.", goBackKeyboardType);
            // Passes the cursor position, privacy, dirty, text visibility, space key and field
            // flags, so the language keyboard resumes in the same state.
            EventBus.TriggerEvent(new SwitchKeyboardLanguageEvent(KeyboardLanguageType.SYMBOLS, goBackKeyboardType, GetCursorPosition(), keyboardMenuView.IsPrivate(), IsDirty, IsShowPrivateText(), keyboardMenuView.IsWhiteSpaceBtnEnabled(), IsShowInputTextField()));
        }
    }
}
