using CommonComponent;
using VRMeeting.Events.MultiLanguageKeyboard;

namespace VRMeeting.Menu
{
    /// <summary>
    /// Keyboard shown on top of the viewer (VOT); the switch button goes back to the English keyboard.
    /// </summary>
    public class VOTKeyboardController : MultiLanguageKeyboardBaseController
    {
        // Shown while the speech recognizer hears a voice
        [UnityEngine.SerializeField] private UnityEngine.GameObject detectVoiceIndicator = null;

        public override void OnSwitchVOTBtnClicked()
        {
            UnityEngine.Debug.LogFormat("[VOTKeyboardController] : Switch back to English keyboard button clicked.");
            // The event carries the cursor, privacy, dirty flag and field display state, so the
            // English keyboard resumes where this one left off.
            EventBus.TriggerEvent(new SwitchKeyboardLanguageEvent(KeyboardLanguageType.VOT, KeyboardLanguageType.ENG, GetCursorPosition(), keyboardMenuView.IsPrivate(), IsDirty, IsShowPrivateText(), keyboardMenuView.IsWhiteSpaceBtnEnabled(), IsShowInputTextField()));
        }

        // Stopping the speech input also goes back to the English keyboard.
        public void OnSwitchENGBtnClicked()
        {
            OnSwitchVOTBtnClicked();
        }

        /// <summary>
        /// Put the recognized text into the input field, cursor at its end.
        /// </summary>
        public void OnRecognizeVOTText(string text)
        {
            if (text == null)
            {
                text = string.Empty;
            }
            // Text longer than maxStringLength is cut. For example, a 120-character result with a
            // limit of 100 keeps the first 100 characters.
            if (text.Length > maxStringLength)
            {
                text = text.Substring(0, maxStringLength);
            }
            CurrentInputString = text;
            inputStringChangedCallback?.Invoke(currentInputString);
            // The text is marked dirty even when it is empty, so the switch event reports it as
            // edited.
            IsDirty = true;
        }

        public void SetIsDetectVoice(bool value)
        {
            if (detectVoiceIndicator != null)
            {
                detectVoiceIndicator.SetActive(value);
            }
        }

        public bool IsCusorAtBegin()
        {
            return cursorIndex == 0;
        }
    }
}
