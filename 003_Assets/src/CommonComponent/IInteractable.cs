using System.Collections.Generic;
using UnityEngine;

namespace CommonComponent
{
    /// <summary>
    /// The base of the objects the controllers interact with: which buttons of each hand act on the object,
    /// and the press events of one hand and of both hands.
    /// </summary>
    public abstract class IInteractable<TButtonPressEvent, TButtonBothPressEvent> : MonoBehaviour
        where TButtonPressEvent : class
        where TButtonBothPressEvent : class
    {
        public HandInfo leftInfo = new HandInfo();
        public HandInfo rightInfo = new HandInfo();

        public TButtonPressEvent buttonPressDownEvents;
        public TButtonPressEvent buttonPressEvents;
        public TButtonPressEvent buttonPressUpEvents;
        public ButtonPressEvent buttonPressNoMatterHoveringEvents;
        public ButtonPressEvent buttonPressUpNoMatterHoveringEvents;

        public TButtonBothPressEvent buttonBothPressDownEvents;
        public TButtonBothPressEvent buttonBothPressEvents;
        public TButtonBothPressEvent buttonBothPressUpEvents;

        /// <summary> The button settings of each hand. </summary>
        protected Dictionary<Hand, HandInfo> handInfo => new Dictionary<Hand, HandInfo>()
        {
            { Hand.LEFT, leftInfo },
            { Hand.RIGHT, rightInfo },
        };

        enum PressPhase { Down, Hold, Up }

        // The buttons the hand uses on this object.
        static List<ButtonId> UsedButtons(HandInfo info)
        {
            // List order has no effect on the result, only which buttons are in it.
            List<ButtonId> buttons = new List<ButtonId>();
            if (info.useTrigger) buttons.Add(ButtonId.TRIGGER);
            if (info.useGrip) buttons.Add(ButtonId.GRIP);
            if (info.useApplicationMenu) buttons.Add(ButtonId.APPLICATION_MENU);
            if (info.useTouchPad) buttons.Add(ButtonId.TOUCH_PAD);
            return buttons;
        }

        bool GetButtons(Hand hand, HandInfo info, PressPhase phase)
        {
            // VRSystem.instance must be set. Only its Input may be null, and then no button counts
            // as pressed.
            if (info == null || !info.enabled || VRSystem.instance.Input == null)
            {
                return false;
            }
            List<ButtonId> buttons = UsedButtons(info);
            if (buttons.Count == 0)
            {
                return false;
            }

            IInputManager input = VRSystem.instance.Input;
            bool anyInPhase = false;
            bool allHeld = true;
            // Example with trigger and grip used under Intersection: trigger pressed down while
            // grip is held gives Down true, but trigger alone gives false. Letting go of the
            // trigger while grip is still held gives Up true.
            foreach (ButtonId button in buttons)
            {
                bool inPhase;
                switch (phase)
                {
                    case PressPhase.Down: inPhase = input.GetPressDown(button, hand); break;
                    case PressPhase.Up: inPhase = input.GetPressUp(button, hand); break;
                    default: inPhase = input.GetPress(button, hand); break;
                }
                anyInPhase |= inPhase;
                // For Intersection a button let go this frame still counts as part of the held set.
                allHeld &= input.GetPress(button, hand) || (phase == PressPhase.Up && inPhase);
            }

            // Union: any used button. Intersection: all used buttons held together.
            return info.pressLogic == ButtonPressLogic.Union ? anyInPhase : (anyInPhase && allHeld);
        }

        protected bool GetLeftControllerButtonPressDown() { return GetButtons(Hand.LEFT, leftInfo, PressPhase.Down); }
        protected bool GetLeftControllerButtonPress() { return GetButtons(Hand.LEFT, leftInfo, PressPhase.Hold); }
        protected bool GetLeftControllerButtonPressUp() { return GetButtons(Hand.LEFT, leftInfo, PressPhase.Up); }
        protected bool GetRightControllerButtonPressDown() { return GetButtons(Hand.RIGHT, rightInfo, PressPhase.Down); }
        protected bool GetRightControllerButtonPress() { return GetButtons(Hand.RIGHT, rightInfo, PressPhase.Hold); }
        protected bool GetRightControllerButtonPressUp() { return GetButtons(Hand.RIGHT, rightInfo, PressPhase.Up); }
    }
}
