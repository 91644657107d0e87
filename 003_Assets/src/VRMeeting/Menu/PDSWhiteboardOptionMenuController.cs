using System;
using CommonComponent;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Events.Whiteboard;

namespace VRMeeting.Menu
{
    /// <summary>
    /// The option menu of the whiteboard pen: pen color, eraser on/off, close.
    /// </summary>
    public class PDSWhiteboardOptionMenuController : MonoBehaviour
    {
        /// <summary>
        /// One pen color button. Its color must equal the pen color exactly for the selected mark
        /// to show.
        /// </summary>
        [Serializable]
        public class ColorButton
        {
            public Button button;
            public Color color = Color.black;
            public GameObject selectedMark;
        }

        [SerializeField] private ColorButton[] colorButtons = new ColorButton[0];
        [SerializeField] private Toggle eraserToggle = null;
        [SerializeField] private Button closeButton = null;

        private bool isEraserOn;

        /// <summary> Shows whether the eraser is on (set by the device; the toggle raises the event). </summary>
        public bool IsEraserOn
        {
            get { return isEraserOn; }
            set
            {
                isEraserOn = value;
                if (eraserToggle != null)
                {
                    // Set without notify, so a change coming from the device does not raise the
                    // eraser event back.
                    eraserToggle.SetIsOnWithoutNotify(value);
                }
            }
        }

        private void Awake()
        {
            foreach (ColorButton colorButton in colorButtons)
            {
                if (colorButton != null && colorButton.button != null)
                {
                    // Each listener is bound to its own button's entry.
                    ColorButton selected = colorButton;
                    colorButton.button.onClick.AddListener(() => OnColorSelected(selected));
                }
            }
            if (eraserToggle != null)
            {
                eraserToggle.onValueChanged.AddListener(OnEraserToggled);
            }
            if (closeButton != null)
            {
                closeButton.onClick.AddListener(OnCloseClicked);
            }
        }

        /// <summary> Marks the pen color in use. </summary>
        public void InitialMenuStatus(Color currentColor)
        {
            foreach (ColorButton colorButton in colorButtons)
            {
                if (colorButton != null && colorButton.selectedMark != null)
                {
                    // Exact Color equality. A pen color that matches no button hides every mark.
                    colorButton.selectedMark.SetActive(colorButton.color == currentColor);
                }
            }
        }

        /// <summary> Hides the menu; onClosed is called after. </summary>
        public void Close(Action onClosed)
        {
            // The menu is already inactive when onClosed runs.
            gameObject.SetActive(false);
            onClosed?.Invoke();
        }

        private void OnColorSelected(ColorButton colorButton)
        {
            InitialMenuStatus(colorButton.color);
            EventBus.TriggerEvent(new SelectWhiteboardPenColorEvent(colorButton.color));
            // Picking a color turns the eraser off in both the toggle and the listeners of the
            // event.
            if (isEraserOn)
            {
                IsEraserOn = false;
                EventBus.TriggerEvent(new WhiteboardEraserEnableEvent(false));
            }
        }

        private void OnEraserToggled(bool isOn)
        {
            // Only the field is set, because the toggle already shows the new value.
            isEraserOn = isOn;
            EventBus.TriggerEvent(new WhiteboardEraserEnableEvent(isOn));
        }

        private void OnCloseClicked()
        {
            // This does not hide the menu itself; it only raises the event with false.
            EventBus.TriggerEvent(new PDSWhiteboardOptionMenuEnableEvent(false));
        }
    }
}
