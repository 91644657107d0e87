using System.Collections.Generic;
using UnityEngine;

namespace CommonComponent
{
    /// <summary> The implementation of InputManager on PC: the button states that the controllers report. </summary>
    public class PCInputManager : IInputManager
    {
        IControllerManager pcLeftControllerManager;
        IControllerManager pcRightControllerManager;

        // Record the source of buttons, true for being supported on this device, false for being not supported.
        Dictionary<ButtonId, bool> availableButtons = new Dictionary<ButtonId, bool>()
        {
            {ButtonId.TRIGGER, true},
            {ButtonId.GRIP, true},
            {ButtonId.TOUCH_PAD, true},
            {ButtonId.APPLICATION_MENU, true},
            {ButtonId.A, true}
        };

        /// <summary>
        /// A button missing from the table counts as unavailable, the same as one set to false.
        /// </summary>
        bool IsAvailableButton(ButtonId theButtonId)
        {
            return availableButtons.ContainsKey(theButtonId) && availableButtons[theButtonId];
        }

        /// <summary>
        /// This only toggles buttons already in the table; an unknown ButtonId is logged and never
        /// added.
        /// </summary>
        public void UpdateAvailableButton(ButtonId theButtonId, bool value)
        {
            if (availableButtons.ContainsKey(theButtonId))
            {
                availableButtons[theButtonId] = value;
            }
            else
            {
                Debug.LogError("[PCInputManager::UpdateAvailableButton] The button not support. Button:" + theButtonId.ToString());
            }
        }

        // The controller whose input is read for this hand, or null if there is none to read.
        IControllerManager ControllerOf(Hand handId, ButtonId buttonId)
        {
            // The global disable and the per-button availability are checked before any controller
            // is looked up.
            if (IsDisableInput || !IsAvailableButton(buttonId))
            {
                return null;
            }
            // Every hand other than LEFT, including BOTH, maps to the right controller.
            IControllerManager manager = handId == Hand.LEFT ? pcLeftControllerManager : pcRightControllerManager;
            if (manager == null || !manager.InputEnabled)
            {
                return null;
            }
            return manager;
        }

        // Hand.BOTH reads either controller. In viewer mode the left mouse button is the right hand's trigger (as on macOS).
        bool Read(ButtonId buttonId, Hand handId, System.Func<IControllerManager, bool> read, System.Func<int, bool> mouse = null)
        {
            // BOTH asks each hand in turn. Because || short-circuits, the right hand is not read
            // once the left reports true.
            if (handId == Hand.BOTH)
            {
                return Read(buttonId, Hand.LEFT, read, mouse) || Read(buttonId, Hand.RIGHT, read, mouse);
            }
            IControllerManager manager = ControllerOf(handId, buttonId);
            // The mouse fallback needs an input-enabled right controller; with none, even viewer
            // mode returns false. The touch reads pass no mouse, so they never fall back.
            return manager != null && (read(manager)
                || VRSystem.instance.IsNonVRMode && handId == Hand.RIGHT && buttonId == ButtonId.TRIGGER && mouse != null && mouse(0));
        }

        #region Override Methods
        protected override bool IsLeftControllerReady()
        {
            return pcLeftControllerManager != null && pcLeftControllerManager.IsReady();
        }

        protected override bool IsRightControllerReady()
        {
            return pcRightControllerManager != null && pcRightControllerManager.IsReady();
        }

        protected override void SetPlatformControllerManagers(IControllerManager leftControllerManager, IControllerManager rightControllerManager)
        {
            // Either manager may be null; readiness checks and reads then treat that hand as
            // absent.
            pcLeftControllerManager = leftControllerManager;
            pcRightControllerManager = rightControllerManager;
        }

        public override bool GetPressDown(ButtonId buttonId, Hand handId)
        {
            return Read(buttonId, handId, m => m.GetButtonPressDown(buttonId), Input.GetMouseButtonDown);
        }

        public override bool GetPress(ButtonId buttonId, Hand handId)
        {
            return Read(buttonId, handId, m => m.GetButtonPress(buttonId), Input.GetMouseButton);
        }

        public override bool GetPressUp(ButtonId buttonId, Hand handId)
        {
            return Read(buttonId, handId, m => m.GetButtonPressUp(buttonId), Input.GetMouseButtonUp);
        }

        public override bool GetTouchDown(ButtonId buttonId, Hand handId)
        {
            return Read(buttonId, handId, m => m.GetButtonTouchDown(buttonId));
        }

        public override bool GetTouch(ButtonId buttonId, Hand handId)
        {
            return Read(buttonId, handId, m => m.GetButtonTouch(buttonId));
        }

        public override bool GetTouchUp(ButtonId buttonId, Hand handId)
        {
            return Read(buttonId, handId, m => m.GetButtonTouchUp(buttonId));
        }

        // Direction of the pressed touchpad.
        // ----------------------------------------------------
        //        UP
        //   LEFT    RIGHT
        //       DOWN
        // ----------------------------------------------------
        public override TouchPadDirection GetTouchPadDirection(Hand handId)
        {
            // A direction is reported only on the frame the touchpad goes down.
            if (!GetPressDown(ButtonId.TOUCH_PAD, handId))
            {
                return TouchPadDirection.NONE;
            }

            Vector2 position = GetTouchPadAxis(handId);
            // The exact centre gives no direction.
            if (position.x == 0 && position.y == 0)
            {
                return TouchPadDirection.NONE;
            }
            // A tie falls to the vertical axis, e.g. (0.5, -0.5) gives DOWN.
            if (Mathf.Abs(position.x) > Mathf.Abs(position.y))
            {
                return position.x > 0 ? TouchPadDirection.RIGHT : TouchPadDirection.LEFT;
            }
            return position.y > 0 ? TouchPadDirection.UP : TouchPadDirection.DOWN;
        }

        /// <summary>
        /// Unlike ControllerOf, this skips the button-availability table, and BOTH reads the right
        /// controller.
        /// </summary>
        public override Vector2 GetTouchPadAxisWithoutPressCheck(Hand handId)
        {
            if (IsDisableInput)
            {
                return Vector2.zero;
            }
            IControllerManager manager = handId == Hand.LEFT ? pcLeftControllerManager : pcRightControllerManager;
            if (manager == null || !manager.InputEnabled)
            {
                return Vector2.zero;
            }
            return manager.GetTouchPadAxisValue();
        }

        public override Vector2 GetTouchPadAxis(Hand handId)
        {
            // The axis is zero unless the pad is pressed or touched.
            if (!GetPress(ButtonId.TOUCH_PAD, handId) && !GetTouch(ButtonId.TOUCH_PAD, handId))
            {
                return Vector2.zero;
            }
            return GetTouchPadAxisWithoutPressCheck(handId);
        }

        public override float GetTriggerValue(Hand handId)
        {
            // BOTH reads only the right trigger.
            IControllerManager manager = ControllerOf(handId == Hand.BOTH ? Hand.RIGHT : handId, ButtonId.TRIGGER);
            return manager != null ? manager.GetTriggerAxisValue() : 0.0f;
        }
        #endregion

        // The controllers report their state themselves.
        protected override void UpdateVRDevices()
        {
        }
    }  // class PCInputManager
}  //namespace CommonComponent
