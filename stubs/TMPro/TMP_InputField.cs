// Stand-in for TextMesh Pro's TMPro.TMP_InputField.
using System;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    /// Holds the text and raises the field's events; typing comes from whoever sets text (the app's own keyboards).
    public class TMP_InputField : Selectable, IPointerClickHandler, ISubmitHandler, ICancelHandler
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public enum InputType { Standard, AutoCorrect, Password }
        public enum CharacterValidation { None, Digit, Integer, Decimal, Alphanumeric, Name, Regex, EmailAddress, CustomValidator }
        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }

        [Serializable] public class OnValidateInput : UnityEvent<string, int, char> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SelectionEvent : UnityEvent<string> { }
        [Serializable] public class TextSelectionEvent : UnityEvent<string, int, int> { }

        [SerializeField] protected string m_Text = string.Empty;
        private int m_CharacterLimit;
        private ContentType m_ContentType;
        private string m_OriginalText = string.Empty;
        private bool m_WasCanceled;

        public TMP_Text textComponent { get; set; }
        public Graphic placeholder { get; set; }
        public RectTransform textViewport { get; set; }
        public Scrollbar verticalScrollbar { get; set; }
        public TMP_FontAsset fontAsset { get; set; }
        public float pointSize { get; set; } = 14f;
        public InputType inputType { get; set; }
        public CharacterValidation characterValidation { get; set; }
        public LineType lineType { get; set; }
        public int lineLimit { get; set; }
        public bool readOnly { get; set; }
        public bool richText { get; set; } = true;
        public bool isRichTextEditingAllowed { get; set; }
        public bool onFocusSelectAll { get; set; } = true;
        public bool resetOnDeActivation { get; set; } = true;
        public bool restoreOriginalTextOnEscape { get; set; } = true;
        public bool shouldHideMobileInput { get; set; }
        public bool shouldHideSoftKeyboard { get; set; }
        public bool shouldActivateOnSelect { get; set; } = true;
        public char asteriskChar { get; set; } = '*';
        public Color caretColor { get; set; } = new Color(50f / 255f, 50f / 255f, 50f / 255f, 1f);
        public bool customCaretColor { get; set; }
        public Color selectionColor { get; set; } = new Color(168f / 255f, 206f / 255f, 255f / 255f, 192f / 255f);
        public int caretWidth { get; set; } = 1;
        public float caretBlinkRate { get; set; } = 0.85f;
        public bool isFocused { get; private set; }
        public bool wasCanceled => m_WasCanceled;
        public bool multiLine => lineType != LineType.SingleLine;
        public Func<string, int, char, char> onValidateInput { get; set; }

        private int m_Caret, m_Anchor, m_Focus;
        public int caretPosition { get => m_Caret; set { m_Caret = m_Anchor = m_Focus = Math.Clamp(value, 0, m_Text.Length); } }
        public int stringPosition { get => caretPosition; set => caretPosition = value; }
        public int selectionAnchorPosition { get => m_Anchor; set => m_Anchor = Math.Clamp(value, 0, m_Text.Length); }
        public int selectionFocusPosition { get => m_Focus; set => m_Focus = Math.Clamp(value, 0, m_Text.Length); }
        public int selectionStringAnchorPosition { get => selectionAnchorPosition; set => selectionAnchorPosition = value; }
        public int selectionStringFocusPosition { get => selectionFocusPosition; set => selectionFocusPosition = value; }

        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public SubmitEvent onSubmit { get; set; } = new SubmitEvent();
        public SelectionEvent onSelect { get; set; } = new SelectionEvent();
        public SelectionEvent onDeselect { get; set; } = new SelectionEvent();
        public TextSelectionEvent onTextSelection { get; set; } = new TextSelectionEvent();
        public TextSelectionEvent onEndTextSelection { get; set; } = new TextSelectionEvent();
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();

        public int characterLimit
        {
            get => m_CharacterLimit;
            set { m_CharacterLimit = Math.Max(0, value); if (m_CharacterLimit > 0 && m_Text.Length > m_CharacterLimit) text = m_Text; }
        }

        public ContentType contentType
        {
            get => m_ContentType;
            set
            {
                m_ContentType = value;
                switch (value)
                {
                    case ContentType.Standard: case ContentType.Autocorrected: characterValidation = CharacterValidation.None; break;
                    case ContentType.IntegerNumber: lineType = LineType.SingleLine; characterValidation = CharacterValidation.Integer; break;
                    case ContentType.DecimalNumber: lineType = LineType.SingleLine; characterValidation = CharacterValidation.Decimal; break;
                    case ContentType.Alphanumeric: lineType = LineType.SingleLine; characterValidation = CharacterValidation.Alphanumeric; break;
                    case ContentType.Name: lineType = LineType.SingleLine; characterValidation = CharacterValidation.Name; break;
                    case ContentType.EmailAddress: lineType = LineType.SingleLine; characterValidation = CharacterValidation.EmailAddress; break;
                    case ContentType.Password: lineType = LineType.SingleLine; inputType = InputType.Password; characterValidation = CharacterValidation.None; break;
                    case ContentType.Pin: lineType = LineType.SingleLine; inputType = InputType.Password; characterValidation = CharacterValidation.Digit; break;
                }
            }
        }

        public string text { get => m_Text; set => SetText(value, true); }
        public void SetTextWithoutNotify(string input) => SetText(input, false);

        protected void SetText(string value, bool sendCallback)
        {
            value ??= string.Empty;
            if (lineType == LineType.SingleLine) value = value.Replace("\0", string.Empty).Replace("\n", string.Empty).Replace("\r", string.Empty);
            if (characterValidation != CharacterValidation.None)
            {
                var sb = new StringBuilder(value.Length);
                foreach (char c in value)
                    if (IsValid(sb.ToString(), sb.Length, c)) sb.Append(c);
                value = sb.ToString();
            }
            if (m_CharacterLimit > 0 && value.Length > m_CharacterLimit) value = value.Substring(0, m_CharacterLimit);
            if (m_Text == value) return;
            m_Text = value;
            m_Caret = Math.Min(m_Caret, m_Text.Length);
            m_Anchor = Math.Min(m_Anchor, m_Text.Length);
            m_Focus = Math.Min(m_Focus, m_Text.Length);
            UpdateLabel();
            if (sendCallback) onValueChanged.Invoke(m_Text);
        }

        private bool IsValid(string text, int pos, char ch)
        {
            switch (characterValidation)
            {
                case CharacterValidation.Digit: return char.IsDigit(ch);
                case CharacterValidation.Integer: return char.IsDigit(ch) || (ch == '-' && pos == 0 && !text.Contains("-"));
                case CharacterValidation.Decimal:
                    return char.IsDigit(ch) || (ch == '-' && pos == 0 && !text.Contains("-")) || ((ch == '.' || ch == ',') && !text.Contains(".") && !text.Contains(","));
                case CharacterValidation.Alphanumeric: return char.IsLetterOrDigit(ch);
                case CharacterValidation.Name: return char.IsLetter(ch) || ch == ' ' || ch == '\'' || ch == '-';
                case CharacterValidation.EmailAddress: return !char.IsWhiteSpace(ch) && ch != '"' && ch != '(' && ch != ')' && ch != ',' && ch != ':' && ch != ';' && ch != '<' && ch != '>' && ch != '[' && ch != ']' && ch != '\\';
                case CharacterValidation.CustomValidator: return onValidateInput == null || onValidateInput(text, pos, ch) != '\0';
                default: return true;
            }
        }

        public void ForceLabelUpdate() => UpdateLabel();

        private void UpdateLabel()
        {
            if (textComponent != null)
                textComponent.text = inputType == InputType.Password ? new string(asteriskChar, m_Text.Length) : m_Text;
            if (placeholder != null) placeholder.enabled = m_Text.Length == 0;
        }

        public void ActivateInputField()
        {
            if (isFocused || !IsActive() || !IsInteractable()) return;
            isFocused = true;
            m_WasCanceled = false;
            m_OriginalText = m_Text;
            if (onFocusSelectAll) { m_Anchor = 0; m_Focus = m_Caret = m_Text.Length; }
            else caretPosition = m_Text.Length;
            onSelect.Invoke(m_Text);
        }

        public void DeactivateInputField(bool clearSelection = false)
        {
            if (!isFocused) return;
            isFocused = false;
            if (clearSelection) m_Anchor = m_Focus = m_Caret;
            if (!m_WasCanceled) onEndEdit.Invoke(m_Text);
        }

        public void MoveTextEnd(bool shift) { m_Caret = m_Focus = m_Text.Length; if (!shift) m_Anchor = m_Caret; }
        public void MoveTextStart(bool shift) { m_Caret = m_Focus = 0; if (!shift) m_Anchor = 0; }
        public void MoveToEndOfLine(bool shift, bool ctrl) => MoveTextEnd(shift);
        public void MoveToStartOfLine(bool shift, bool ctrl) => MoveTextStart(shift);
        public void Rebuild(CanvasUpdate update) { }
        public void SetGlobalPointSize(float pointSize) => this.pointSize = pointSize;
        public void SetGlobalFontAsset(TMP_FontAsset fontAsset) => this.fontAsset = fontAsset;

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            if (shouldActivateOnSelect) ActivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            base.OnDeselect(eventData);
            onDeselect.Invoke(m_Text);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
            ActivateInputField();
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            if (!isFocused) { ActivateInputField(); return; }
            onSubmit.Invoke(m_Text);
            DeactivateInputField();
        }

        public virtual void OnCancel(BaseEventData eventData)
        {
            if (!isFocused) return;
            if (restoreOriginalTextOnEscape) text = m_OriginalText;
            m_WasCanceled = true;
            DeactivateInputField();
            m_WasCanceled = false;
        }

        public string GetSelectedText()
        {
            int start = Math.Min(m_Anchor, m_Focus), end = Math.Max(m_Anchor, m_Focus);
            return m_Text.Substring(start, end - start);
        }
    }
}
