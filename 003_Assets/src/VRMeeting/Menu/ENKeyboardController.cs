/*
 * Drives a direct-entry keyboard with no composition step, so characters go straight into the base
 * controller's input string. Its buttons and the language-select event each raise a
 * SwitchKeyboardLanguageEvent carrying the cursor position, privacy, dirty and visibility state to
 * the target keyboard.
 */
using UnityEngine;
using VRMeeting.Events.MultiLanguageKeyboard;
using CommonComponent;

namespace VRMeeting.Menu
{
    public class ENKeyboardController : MultiLanguageKeyboardBaseController
    {
        /// <summary>
        /// Hides the candidate bar, since this keyboard has no candidates; the language-select
        /// listener is active only while the keyboard is enabled.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            keyboardMenuView.HideSelectTextBar();
            EventBus.StartListeningEvent<KeyboardLanguageSelectEvent>(OnLanguageSelectIconClicked);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            EventBus.StopListeningEvent<KeyboardLanguageSelectEvent>(OnLanguageSelectIconClicked);
        }

        public override void OnSwitchVOTBtnClicked()
        {
            UnityEngine.Debug.LogFormat("[ENKeyboardController] : Switch to symbol keyboard button clicked.");
            // The cursor position is passed unchanged because there is no pending text to
            // subtract.
            EventBus.TriggerEvent(new SwitchKeyboardLanguageEvent(KeyboardLanguageType.ENG,KeyboardLanguageType.VOT, GetCursorPosition(), keyboardMenuView.IsPrivate(),IsDirty,IsShowPrivateText(), keyboardMenuView.IsWhiteSpaceBtnEnabled(),IsShowInputTextField()));
        }

        public void OnSymbolBtnClicked()
        {
            UnityEngine.Debug.LogFormat("[ENKeyboardController] : Switch to symbol keyboard button clicked.");
            EventBus.TriggerEvent(new SwitchKeyboardLanguageEvent(KeyboardLanguageType.ENG,KeyboardLanguageType.SYMBOLS, GetCursorPosition(), keyboardMenuView.IsPrivate(), IsDirty, IsShowPrivateText(),keyboardMenuView.IsWhiteSpaceBtnEnabled(),IsShowInputTextField()));
        }

        public void OnUmlautBtnClicked()
        {
            UnityEngine.Debug.LogFormat("[ENKeyboardController] : Switch to umlaut keyboard button clicked.");
            EventBus.TriggerEvent(new SwitchKeyboardLanguageEvent(KeyboardLanguageType.ENG,KeyboardLanguageType.UMLAUTS, GetCursorPosition(), keyboardMenuView.IsPrivate(), IsDirty, IsShowPrivateText(), keyboardMenuView.IsWhiteSpaceBtnEnabled(),IsShowInputTextField()));
        }

        public void SetWhiteBoardBtnEnabled(bool enabled)
        {
            keyboardMenuView.SetWhiteSpaceBtnEnabled(enabled);
        }

        public void OnCaplocksBtnClicked()
        {
            // The case toggle is handled entirely by the base controller.
            OnUpperLowerSwitchEnter();
        }

        private void OnLanguageSelectIconClicked(KeyboardLanguageSelectEvent theEvent)
        {
             UnityEngine.Debug.LogFormat("[ENKeyboardController] : OnLanguageSelectIconClicked -> {0}", theEvent.targetLanguageKeyboard.ToString());
            EventBus.TriggerEvent(new SwitchKeyboardLanguageEvent(KeyboardLanguageType.ENG, theEvent.targetLanguageKeyboard, GetCursorPosition(), keyboardMenuView.IsPrivate(), IsDirty, IsShowPrivateText(), keyboardMenuView.IsWhiteSpaceBtnEnabled(),IsShowInputTextField()));
        }
    }
}
