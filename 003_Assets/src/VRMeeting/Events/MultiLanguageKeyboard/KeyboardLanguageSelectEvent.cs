using VRMeeting.Menu;

namespace VRMeeting.Events.MultiLanguageKeyboard
{
    public class KeyboardLanguageSelectEvent
    {
        /// <summary>
        /// Only the target is sent, unlike SwitchKeyboardLanguageEvent, which also carries the
        /// input state.
        /// </summary>
        public readonly KeyboardLanguageType targetLanguageKeyboard;

        public KeyboardLanguageSelectEvent(KeyboardLanguageType targetLanguageKeyboard)
        {
            this.targetLanguageKeyboard = targetLanguageKeyboard;
        }
    }
}
