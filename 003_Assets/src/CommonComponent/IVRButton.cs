using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace CommonComponent
{
    /// <summary>
    /// The base of the 3D UI buttons: normal, hovered, pressed and disabled looks, the text color of each,
    /// and the pressed and pressed-up events.
    /// </summary>
    public abstract class IVRButton : IVRWidget
    {
        public enum ButtonState
        {
            /// <summary>
            /// Normal is 0, the default for a new value.
            /// </summary>
            Normal = 0,
            Hovered,
            Pressed,
            Disabled,
        }

        /// <summary> Which kind of text component carries the button's label. </summary>
        public enum TextMeshType
        {
            None = 0,
            TextMesh,
            TextMeshPro,
            TextMeshProUGUI,
        }

        /// <summary>
        /// When false, hover and press are ignored and Start gives the text the disabled color.
        /// </summary>
        [SerializeField] protected bool isEnable = true;
        [SerializeField] protected bool isBackButton = false;
        /// <summary> Localization key of the hint shown at the button (empty: none). </summary>
        [SerializeField] protected string hintStringKey = string.Empty;

        [SerializeField] protected TextMeshProUGUI buttonText;
        [SerializeField] protected Color normalTextColor = Color.white;
        [SerializeField] protected Color hoveredTextColor = Color.white;
        [SerializeField] protected Color pressedTextColor = Color.white;
        [SerializeField] protected Color disabledTextColor = Color.gray;

        /// <summary> Raised when the button is pressed down. </summary>
        public UnityEvent pressedEvent = new UnityEvent();
        /// <summary>
        /// Returns the same event as pressedEvent; listeners added through either are raised
        /// together.
        /// </summary>
        public UnityEvent OnPressedEvent { get { return pressedEvent; } }

        /// <summary> Raised when the button is let go (a click). </summary>
        public UnityEvent OnPressedUpEvent = new UnityEvent();

        /// <summary>
        /// The hand of the last press down. A release by the other hand is not a click.
        /// </summary>
        protected Hand pressHand = Hand.RIGHT;
        public Hand PressHand { get { return pressHand; } }

        // The label found under the button (see GetTextMeshComponent).
        protected TextMeshType textMeshType = TextMeshType.None;
        protected TextMeshPro buttonTextMeshPro;
        protected TextMeshProUGUI buttonTextMeshProUGUI;
        protected TextMesh buttonTextMesh;

        protected abstract void ChangeButtonAppearance(ButtonState buttonState);

        protected override void Start()
        {
            base.Start();
            // Sets the first text color from isEnable, since hover and press never run while the
            // button is disabled.
            ChangeTextColor(isEnable ? normalTextColor : disabledTextColor);
        }

        protected virtual void ChangeTextColor(Color newColor)
        {
            if (buttonText != null)
            {
                buttonText.color = newColor;
            }

            // The label is searched only once. If none is found the type stays None, and the
            // search runs again on the next call.
            if (textMeshType == TextMeshType.None)
            {
                GetTextMeshComponent();
            }
            switch (textMeshType)
            {
                case TextMeshType.TextMeshPro:
                    buttonTextMeshPro.color = newColor;
                    break;
                case TextMeshType.TextMeshProUGUI:
                    // Skipped when it is the assigned buttonText, which is already colored above.
                    if (buttonTextMeshProUGUI != buttonText)
                    {
                        buttonTextMeshProUGUI.color = newColor;
                    }
                    break;
                case TextMeshType.TextMesh:
                    buttonTextMesh.color = newColor;
                    break;
            }
        }

        /// <summary>
        /// Finds the button's label: the assigned text first, else the first TextMeshPro, TextMeshProUGUI
        /// or TextMesh under the button.
        /// </summary>
        protected void GetTextMeshComponent()
        {
            // An assigned buttonText wins over anything found under the button.
            if (buttonText != null)
            {
                buttonTextMeshProUGUI = buttonText;
                textMeshType = TextMeshType.TextMeshProUGUI;
                return;
            }

            // includeInactive is true, so a label on a hidden child is found too. TextMeshPro is
            // tried before TextMeshProUGUI, and TextMesh last.
            buttonTextMeshPro = GetComponentInChildren<TextMeshPro>(true);
            if (buttonTextMeshPro != null)
            {
                textMeshType = TextMeshType.TextMeshPro;
                return;
            }

            buttonTextMeshProUGUI = GetComponentInChildren<TextMeshProUGUI>(true);
            if (buttonTextMeshProUGUI != null)
            {
                textMeshType = TextMeshType.TextMeshProUGUI;
                return;
            }

            buttonTextMesh = GetComponentInChildren<TextMesh>(true);
            if (buttonTextMesh != null)
            {
                textMeshType = TextMeshType.TextMesh;
            }
        }

        public override void OnFirstHandHoverEnter(Hand hand, InputInfo info)
        {
            // A disabled button keeps its disabled look and raises nothing.
            if (!isEnable)
            {
                return;
            }
            ChangeTextColor(hoveredTextColor);
            ChangeButtonAppearance(ButtonState.Hovered);
            // The base hover handling runs after the look has changed.
            base.OnFirstHandHoverEnter(hand, info);
        }

        public override void OnLastHandHoverExit(Hand hand, InputInfo info)
        {
            if (!isEnable)
            {
                return;
            }
            ChangeTextColor(normalTextColor);
            ChangeButtonAppearance(ButtonState.Normal);
            base.OnLastHandHoverExit(hand, info);
        }

        public virtual void OnPressDown(Hand hand, InputInfo info)
        {
            if (!isEnable)
            {
                return;
            }
            // Recorded so that only a release by this same hand counts as a click.
            pressHand = hand;
            ChangeTextColor(pressedTextColor);
            ChangeButtonAppearance(ButtonState.Pressed);
            // Raised on press down, before any release.
            pressedEvent.Invoke();
        }

        public virtual void OnPressUp(Hand hand, InputInfo info)
        {
            if (!isEnable || hand != pressHand)
            {
                return;
            }
            // hoveringHandCount comes from the base widget. If a hand still hovers, the button
            // goes back to the hovered look, otherwise to normal.
            bool stillHovered = hoveringHandCount > 0;
            ChangeTextColor(stillHovered ? hoveredTextColor : normalTextColor);
            ChangeButtonAppearance(stillHovered ? ButtonState.Hovered : ButtonState.Normal);
            OnPressedUpEvent.Invoke();
        }
    }
}
