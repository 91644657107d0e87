using System;
using CommonComponent;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Events.Draw3D;
using VRMeeting.Events.UI;

namespace VRMeeting.Menu
{
    /// <summary>
    /// The option menu of the 3D drawing pen: pen color, eraser on/off, erase my lines, close.
    /// </summary>
    public class PDSDrawingOptionMenuController : MonoBehaviour
    {
        /// <summary>
        /// One selectable pen color: the button that picks it, the color it sends, and the mark
        /// shown while that color is in use.
        /// </summary>
        [Serializable]
        public class ColorButton
        {
            public Button button;
            public Color color = Color.white;
            public GameObject selectedMark;
        }

        [SerializeField] private ColorButton[] colorButtons = new ColorButton[0];
        [SerializeField] private Toggle eraserToggle = null;
        [SerializeField] private Button clearMyLinesButton = null;
        [SerializeField] private Button closeButton = null;

        private bool isEraserOn;

        /// <summary> Shows whether the eraser is on (set by the device; the toggle raises the event). </summary>
        public bool IsEraserOn
        {
            get { return isEraserOn; }
            set
            {
                // The backing field is updated first, so OnColorSelected sees the new state even
                // when no toggle is assigned.
                isEraserOn = value;
                if (eraserToggle != null)
                {
                    // Silent set, so the toggle's onValueChanged does not call OnEraserToggled and
                    // raise a second eraser event.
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
                    // Each listener captures its own entry, so every button reports its own color.
                    ColorButton selected = colorButton;
                    colorButton.button.onClick.AddListener(() => OnColorSelected(selected));
                }
            }
            if (eraserToggle != null)
            {
                eraserToggle.onValueChanged.AddListener(OnEraserToggled);
            }
            if (clearMyLinesButton != null)
            {
                clearMyLinesButton.onClick.AddListener(OnClearMyLinesClicked);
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
                    // Colors are compared with Color's == operator. If no button matches
                    // currentColor, no mark is shown.
                    colorButton.selectedMark.SetActive(colorButton.color == currentColor);
                }
            }
        }

        public void Close()
        {
            gameObject.SetActive(false);
        }

        private void OnColorSelected(ColorButton colorButton)
        {
            InitialMenuStatus(colorButton.color);
            EventBus.TriggerEvent(new PDSSelectDrawingColorEvent(colorButton.color));
            // Picking a color also turns the eraser off. The property only updates the toggle
            // silently, so the eraser event has to be raised here.
            if (isEraserOn)
            {
                IsEraserOn = false;
                EventBus.TriggerEvent(new PDSDraw3DEraserEnableEvent(false));
            }
        }

        private void OnEraserToggled(bool isOn)
        {
            // The field is written directly because the toggle already shows isOn.
            isEraserOn = isOn;
            EventBus.TriggerEvent(new PDSDraw3DEraserEnableEvent(isOn));
        }

        private void OnClearMyLinesClicked()
        {
            EventBus.TriggerEvent(new ClearDrawingLineEvent(false));
        }

        private void OnCloseClicked()
        {
            EventBus.TriggerEvent(new PDSDraw3DOptionMenuEnableEvent(false));
        }
    }
}
