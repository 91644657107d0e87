using CommonComponent;
using VRMeeting.Events.MultiLanguageKeyboard;

namespace VRMeeting.Menu
{
    /// <summary>
    /// Keyboard shown on top of the viewer (VOT); the switch button goes back to the English keyboard.
    /// </summary>
    public class VOTKeyboardController : MultiLanguageKeyboardBaseController
    {
        public override void OnSwitchVOTBtnClicked()
        {
            UnityEngine.Debug.LogFormat("[VOTKeyboardController] : Switch back to English keyboard button clicked.");
            EventBus.TriggerEvent(new SwitchKeyboardLanguageEvent(KeyboardLanguageType.VOT, KeyboardLanguageType.ENG, GetCursorPosition(), keyboardMenuView.IsPrivate(), IsDirty, IsShowPrivateText(), keyboardMenuView.IsWhiteSpaceBtnEnabled(), IsShowInputTextField()));
        }
    }
}
