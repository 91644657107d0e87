using TMPro;

namespace VRMeeting.Menu
{
    /// <summary>
    /// Keyboard that types straight into a given input field: the field's text follows the keyboard's input.
    /// </summary>
    public class TargetInputFieldKeyboardController : MultiLanguageKeyboardBaseController
    {
        private TMP_InputField targetInputField;

        public TMP_InputField TargetInputField
        {
            get { return targetInputField; }
            set
            {
                targetInputField = value;
                if (targetInputField != null)
                {
                    // A null field text is treated as empty, and the cursor is placed after the
                    // last character.
                    SetInputStringAndCursorIndex(targetInputField.text ?? "", (uint)(targetInputField.text ?? "").Length);
                }
            }
        }

        public override void OnCurrentInputChanged()
        {
            base.OnCurrentInputChanged();
            // Writes only when the text differs, so the field is not reassigned with the same text
            // on every change.
            if (targetInputField != null && targetInputField.text != currentInputString)
            {
                targetInputField.text = currentInputString;
            }
        }
    }
}
