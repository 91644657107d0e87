using CommonComponent;
using VRMeeting.Events.MultiLanguageKeyboard;

namespace VRMeeting.Menu
{
    /// <summary>
    /// English keyboard with umlauts and accented letters.
    /// </summary>
    public class UmlautKeyboardController : MultiLanguageKeyboardBaseController
    {
        public void OnGoBackBtnClicked()
        {
            UnityEngine.Debug.LogFormat("[UmlautKeyboardController] : Go back to English keyboard button clicked.");
            // Passes cursor position, privacy, dirty flag and field visibility across, so the
            // English keyboard continues the same input. The first two arguments are the languages
            // switched from and to.
            EventBus.TriggerEvent(new SwitchKeyboardLanguageEvent(KeyboardLanguageType.UMLAUTS, KeyboardLanguageType.ENG, GetCursorPosition(), keyboardMenuView.IsPrivate(), IsDirty, IsShowPrivateText(), keyboardMenuView.IsWhiteSpaceBtnEnabled(), IsShowInputTextField()));
        }

        public void OnCaplocksBtnClicked()
        {
            OnUpperLowerSwitchEnter();
        }
    }
}
