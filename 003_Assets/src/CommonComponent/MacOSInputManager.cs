/*
 * Maps mouse buttons and the scroll wheel onto controller-style queries for the macOS build of the
 * shared input layer. The left, right and middle buttons stand for TRIGGER, APPLICATION_MENU and
 * GRIP. The touch pad is the middle button or any wheel movement. The availableButtons table
 * decides which of these answer, with GRIP and APPLICATION_MENU off until UpdateAvailableButton
 * enables them. Every query honours IsDisableInput and the per-hand InputEnabled flag of the
 * managers set through SetPlatformControllerManagers. Button, touch and axis queries give nothing
 * for LEFT.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.XR;

namespace CommonComponent
{
    /// <summary> The implementation of InputManager on Mac. </summary> 
    public class MacOSInputManager : IInputManager
    {
        /// <summary>
        /// These are cached by SetPlatformControllerManagers and read for InputEnabled on LEFT or
        /// RIGHT requests. Each stays null if the supplied manager is of another type.
        /// </summary>
        MacOSControllerManager macOSLeftControllerManager;
        MacOSControllerManager macOSRightControllerManager;

        //can't get trigger value, thus always return 0. 
        
        // Record the source of buttons, true for being supported on this deivce, false for being not supported.
        Dictionary<ButtonId, bool> availableButtons = new Dictionary<ButtonId, bool>()
        {
            {ButtonId.TRIGGER, true},
            {ButtonId.GRIP, false},
            {ButtonId.TOUCH_PAD, true},
            {ButtonId.APPLICATION_MENU, false}
        };

        //The value of Mouse ScrollWheel
        private float ScrollAxisY => Input.GetAxis("Mouse ScrollWheel");

        //The value of Vector2
        private Vector2 ScrollAxisXY => new Vector2(0.0f, ScrollAxisY);
        

        /// <summary>
        /// A button missing from the table counts as unavailable instead of throwing.
        /// </summary>
        bool IsAvailableButton(ButtonId theButtonId)
        {
            return availableButtons.ContainsKey(theButtonId) && availableButtons[theButtonId];
        }

        /// <summary>
        /// Only keys already present change, and unknown ones are logged. Enabling GRIP makes the
        /// middle button report as both GRIP and TOUCH_PAD, since both use mouse button 2.
        /// </summary>
        public void UpdateAvailableButton(ButtonId theButtonId, bool value)
        {
            if (availableButtons.ContainsKey(theButtonId))
            {
                availableButtons[theButtonId] = value;
            }
            else
			{
                Debug.LogError("[MacOSInputManager::UpdateAvailableButton] The button not support. Button:" + theButtonId.ToString());
            }
        }

        #region Override Methods
        protected override bool IsLeftControllerReady()
        {
            return true;
        }

        protected override bool IsRightControllerReady()
        {
            return true;
        }

        /// <summary>
        /// The as casts give null for non-macOS managers, after which a LEFT or RIGHT query would
        /// throw when it reads InputEnabled. This must run before queries.
        /// </summary>
        protected override void SetPlatformControllerManagers(IControllerManager leftControllerManager, IControllerManager rightControllerManager)
        {
            macOSLeftControllerManager = leftControllerManager as MacOSControllerManager;
            macOSRightControllerManager = rightControllerManager as MacOSControllerManager;
        }

        // Emulate press down events.
        public override bool GetPressDown(ButtonId buttonId, Hand handId)
        {
            // Press-down edges come from GetMouseButtonDown: button 1 for APPLICATION_MENU, 0 for
            // TRIGGER, 2 for GRIP, and 2 or a nonzero wheel value for TOUCH_PAD. A disabled button
            // breaks out to return false.
            if (IsDisableInput)
            {
                return false;
            }
           
            // && binds tighter than ||, so only LEFT or RIGHT read a manager, and other hand
            // values skip both.
            if(handId == Hand.LEFT && !macOSLeftControllerManager.InputEnabled || handId == Hand.RIGHT && !macOSRightControllerManager.InputEnabled)
            {
                return false;
            }
            
            switch (handId)
            {
                // LEFT breaks out to the final return false, so it never reports a press.
                case Hand.LEFT:
                    break;

                case Hand.RIGHT:
                default:     // default for Hand.BOTH
                    if (IsAvailableButton(buttonId))
                    {
                        if (buttonId == ButtonId.APPLICATION_MENU)
                        {
                            return Input.GetMouseButtonDown(1);
                           
                        }
                        else if (buttonId == ButtonId.TRIGGER)
                        {
                            return Input.GetMouseButtonDown(0);                            
                        }
                        else if (buttonId == ButtonId.GRIP)
                        {
                           return Input.GetMouseButtonDown(2);                           
                        }
                        else if (buttonId == ButtonId.TOUCH_PAD)
                        {
                            // The wheel has no down or up edge, so any frame with a nonzero
                            // ScrollAxisY counts as a touch-pad press-down. For example, a scroll
                            // value of 0.1 makes this true for that frame only.
                            return Input.GetMouseButtonDown(2) || ScrollAxisY != 0;                            
                        }
                    }
                    break;
            }
            return false;
        }

        // Emulate press events.
        public override bool GetPress(ButtonId buttonId, Hand handId)
        {
            // Uses the same mapping as GetPressDown, but with held state from GetMouseButton, so
            // it stays true in every frame the button is down.
            if (IsDisableInput)
            {
                return false;
            }
          
            if (handId == Hand.LEFT && !macOSLeftControllerManager.InputEnabled || handId == Hand.RIGHT && !macOSRightControllerManager.InputEnabled)
            {
                return false;
            }

            switch (handId)
            {
                case Hand.LEFT:                    
                    break;

                case Hand.RIGHT:
                default:     // default for Hand.BOTH
                    if (IsAvailableButton(buttonId))
                    {
                        if (buttonId == ButtonId.APPLICATION_MENU)
                        {
                            return Input.GetMouseButton(1);
                        }
                        else if (buttonId == ButtonId.TRIGGER)
                        {
                            return Input.GetMouseButton(0);                            
                        }
                        else if (buttonId == ButtonId.GRIP)
                        {
                            return Input.GetMouseButton(2);                            
                        }
                        else if (buttonId == ButtonId.TOUCH_PAD)
                        {
                            // A moving wheel counts as held only in frames where it reports a
                            // nonzero value.
                            return Input.GetMouseButton(2) || ScrollAxisY != 0;                            
                        }
                    }
                    break;
            }
            return false;
        }

        // Emulate press up events.
        public override bool GetPressUp(ButtonId buttonId, Hand handId)
        {
            // Release edges come from GetMouseButtonUp, with the same button mapping.
            if (IsDisableInput)
            {
                return false;
            }
          
            if (handId == Hand.LEFT && !macOSLeftControllerManager.InputEnabled || handId == Hand.RIGHT && !macOSRightControllerManager.InputEnabled)
            {
                return false;
            }

            switch (handId)
            {
                case Hand.LEFT:                
                    break;

                case Hand.RIGHT:
                default:     // default for Hand.BOTH
                    if (IsAvailableButton(buttonId))
                    {
                        if (buttonId == ButtonId.APPLICATION_MENU)
                        {
                            return Input.GetMouseButtonUp(1);
                        }
                        else if (buttonId == ButtonId.TRIGGER)
                        {
                            return Input.GetMouseButtonUp(0);                            
                        }
                        else if (buttonId == ButtonId.GRIP)
                        {
                            return Input.GetMouseButtonUp(2);                            
                        }
                        else if (buttonId == ButtonId.TOUCH_PAD)
                        {
                            // Scroll also counts as release. A frame with nonzero scroll therefore
                            // makes GetPressDown, GetPress and GetPressUp all true together for
                            // TOUCH_PAD.
                            return Input.GetMouseButtonUp(2) || ScrollAxisY != 0;                            
                        }
                    }
                    break;
            }

            return false;
        }

        // Emulate touch up action.
        public override bool GetTouchUp(ButtonId buttonId, Hand handId)
        {
            if (IsDisableInput)
            {
                return false;
            }

            if (handId == Hand.LEFT && !macOSLeftControllerManager.InputEnabled || handId == Hand.RIGHT && !macOSRightControllerManager.InputEnabled)
            {
                return false;
            }

            switch (handId)
            {
                case Hand.LEFT:  
                    break;

                case Hand.RIGHT:
                default:     // default for Hand.BOTH
                    // Touch state for the touch pad is wheel movement alone. GetTouchUp, GetTouch
                    // and GetTouchDown give the same value in a frame: true only for TOUCH_PAD on
                    // a non-LEFT hand with a nonzero ScrollAxisY.
                    return IsAvailableButton(buttonId) && buttonId == ButtonId.TOUCH_PAD && ScrollAxisY != 0;                    
            }
            return false;
        }

        // Emulate touch action.
        public override bool GetTouch(ButtonId buttonId, Hand handId)
        {
            if (IsDisableInput)
            {
                return false;
            }

            if (handId == Hand.LEFT && !macOSLeftControllerManager.InputEnabled || handId == Hand.RIGHT && !macOSRightControllerManager.InputEnabled)
            {
                return false;
            }

            switch (handId)
            {
                case Hand.LEFT:                   
                    break;

                case Hand.RIGHT:
                default:     // default for Hand.BOTH
                    return IsAvailableButton(buttonId) && buttonId == ButtonId.TOUCH_PAD && ScrollAxisY != 0;                    
            }
            return false;
        }

        // Emulate touch down action.
        public override bool GetTouchDown(ButtonId buttonId, Hand handId)
        {
            if (IsDisableInput)
            {
                return false;
            }

            if (handId == Hand.LEFT && !macOSLeftControllerManager.InputEnabled || handId == Hand.RIGHT && !macOSRightControllerManager.InputEnabled)
            {
                return false;
            }

            switch (handId)
            {
                case Hand.LEFT:
                    break;

                case Hand.RIGHT:
                default:     // default for Hand.BOTH
                    return IsAvailableButton(buttonId) && buttonId == ButtonId.TOUCH_PAD && ScrollAxisY != 0;                    
            }
            return false;
        }

        // Emulate getting direction for the trackpad.
        // ----------------------------------------------------
        //      LEFT                   RIGHT                |
        //
        //       UP                     UP                  |
        //                                                  |
        //     RIGHT   DOWN          LEFT  DOWN              |
        //
        // ----------------------------------------------------
        public override TouchPadDirection GetTouchPadDirection(Hand handId)
        {
            // This is one combined gate for disabled input or a disabled hand. Unlike the button
            // queries, LEFT passes it when its manager is enabled, so the wheel checks below can
            // give UP or DOWN for LEFT as well.
            if (IsDisableInput || handId == Hand.LEFT && !macOSLeftControllerManager.InputEnabled || handId == Hand.RIGHT && !macOSRightControllerManager.InputEnabled)
            {
                return TouchPadDirection.NONE;
            }

            // The wheel decides first, with no button check. A scroll value of 0.1 gives UP, and
            // -0.1 gives DOWN.
            float axis = ScrollAxisY;
            if (axis > 0)
            {
                return TouchPadDirection.UP;
            }
            else if (axis < 0)
            {
                return TouchPadDirection.DOWN;
            }

            // This is reached only when the wheel is still, so it needs the middle button to go
            // down this frame with TOUCH_PAD available. LEFT always stops here.
            if (!GetPressDown(ButtonId.TOUCH_PAD, handId))
            {
                return TouchPadDirection.NONE;
            }

            if (handId == Hand.LEFT && !macOSLeftControllerManager.InputEnabled || handId == Hand.RIGHT && !macOSRightControllerManager.InputEnabled)
            {
                // no controller input on LEFT controller
                return TouchPadDirection.NONE;
            }

            // get the position of touchpad
            // N/A
            Vector2 position = GetTouchPadAxis(handId);

            // calculate the direction
            if (position.x > 0 && position.y > 0)
            {
                // Position comes from ScrollAxisXY, whose x is always 0 and whose y is 0 on this
                // path. It is therefore (0, 0), no quadrant matches, and the final branch returns
                // NONE.
                if (Mathf.Abs(position.x) > Mathf.Abs(position.y))
                {
                    return TouchPadDirection.RIGHT;
                }
                else
                {
                    return TouchPadDirection.UP;
                }
            }
            else if (position.x > 0 && position.y < 0)
            {
                if (Mathf.Abs(position.x) > Mathf.Abs(position.y))
                {
                    return TouchPadDirection.RIGHT;
                }
                else
                {
                    return TouchPadDirection.DOWN;
                }
            }
            else if (position.x < 0 && position.y > 0)
            {
                if (Mathf.Abs(position.x) > Mathf.Abs(position.y))
                {
                    return TouchPadDirection.LEFT;
                }
                else
                {
                    return TouchPadDirection.UP;
                }
            }
            else if (position.x < 0 && position.y < 0)
            {
                if (Mathf.Abs(position.x) > Mathf.Abs(position.y))
                {
                    return TouchPadDirection.LEFT;
                }
                else
                {
                    return TouchPadDirection.DOWN;
                }
            }
            else
            {
                return TouchPadDirection.NONE;
            }
        }

        // Function to get axis values for touchpad in X and Y directions without check on Press button.
        // Using function */GetTouchPadAxis()/* is a more preferred way to use.
        // N/A
        public override Vector2 GetTouchPadAxisWithoutPressCheck(Hand handId)
        {
            // LEFT gets the zero vector, and other hands get (0, ScrollAxisY). For example, a
            // scroll value of -0.1 gives (0, -0.1).
            switch (handId)
            {
                case Hand.LEFT:                   
                    return Vector2.zero;
                    
                case Hand.RIGHT:
                default:     // default for Hand.BOTH
                    return ScrollAxisXY;
            }
        }

        // Function to get axis values for touchpad in X and Y directions.
        // The value is within range X[-1, 1], Y[-1, 1].
        public override Vector2 GetTouchPadAxis(Hand handId)
        {
            // The press check does not change the answer: for each hand, both paths give the same
            // vector as GetTouchPadAxisWithoutPressCheck.
            if (!GetPress(ButtonId.TOUCH_PAD, handId))
            {
                switch (handId)
                {
                    case Hand.LEFT:                   
                        return Vector2.zero;
                        
                    case Hand.RIGHT:
                    default:     // default for Hand.BOTH
                        return ScrollAxisXY;
                }
            }

            return GetTouchPadAxisWithoutPressCheck(handId);
        }

        // Function to get trigger value (0~1)
        public override float GetTriggerValue(Hand handId)
        {
            if (IsDisableInput)
            {
                return 0.0f;
            }

            if (handId == Hand.LEFT && !macOSLeftControllerManager.InputEnabled || handId == Hand.RIGHT && !macOSRightControllerManager.InputEnabled)
            {
                return 0.0f;
            }

            switch (handId)
            {
                case Hand.LEFT:
                    break;

                case Hand.RIGHT:
                default:     // default for Hand.BOTH
                    return 0.0f;
            }
            return 0.0f;
        }
        #endregion

        // Update the detected devices (controllers, trackers, etc.) for this platform.
        protected override void UpdateVRDevices()
        {            
        }

        ButtonId MapButton(ulong buttonMask)
        {            
            return ButtonId.TRIGGER;
        }

        ulong MapButtonInverse(ButtonId buttonId)
        {           
            return 0;
        }

    }  // class MacOSInputManager
}  //namespace CommonComponent
