/*
 * Turns pointer input into controller-style button queries for the iOS build of the shared input
 * layer. Only the trigger is ever reported, and only for RIGHT or a non-LEFT hand value. It is
 * driven by mouse button 0 and timed by the detectMouseLeftDownFrame counter, which LateUpdate
 * arms on each new press. Every query first honours the base IsDisableInput flag and the per-hand
 * InputEnabled flag of the managers given to SetPlatformControllerManagers, so that call must come
 * first. Touch, touch-pad and trigger-value queries give false, NONE, zero or 0 on every path.
 */
using UnityEngine;
using System.Collections.Generic;

namespace CommonComponent
{
    /// <summary> The implementation of InputManager on IOS. </summary> 
    public class IOSInputManager : IInputManager
    {
        /// <summary>
        /// These managers are cached by SetPlatformControllerManagers. A LEFT or RIGHT query reads
        /// InputEnabled from the matching one. Each stays null if the supplied manager was not an
        /// IOSControllerManager.
        /// </summary>
        IOSControllerManager iOSLeftControllerManager;
        IOSControllerManager iOSRightControllerManager;

        //can't get trigger value, thus always return 0. 
        
        // Record the source of buttons, true for being supported on this deivce, false for being not supported.
        Dictionary<ButtonId, bool> availableButtons = new Dictionary<ButtonId, bool>()
        {
            {ButtonId.TRIGGER, true},
            {ButtonId.GRIP, false},
            {ButtonId.TOUCH_PAD, false},
            {ButtonId.APPLICATION_MENU, false}
        };

        /// <summary>
        /// A button missing from the table counts as unavailable rather than throwing, which is why
        /// ContainsKey guards the indexer.
        /// </summary>
        bool IsAvailableButton(ButtonId theButtonId)
        {
            return availableButtons.ContainsKey(theButtonId) && availableButtons[theButtonId];
        }

        /// <summary>
        /// Only keys already in the table can change; unknown buttons are logged, not added. Here
        /// only the TRIGGER entry affects any result, because the press queries also require
        /// buttonId to be TRIGGER and the other queries give the same value whatever the table
        /// holds.
        /// </summary>
        public void UpdateAvailableButton(ButtonId theButtonId, bool value)
        {
            if (availableButtons.ContainsKey(theButtonId))
            {
                availableButtons[theButtonId] = value;
            }
            else
			{
                Debug.LogError("[AndroidInputManager::UpdateAvailableButton] The button not support. Button:" + theButtonId.ToString());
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
        /// The as casts give null for managers of another type, and any later LEFT or RIGHT query
        /// would then throw when it reads InputEnabled.
        /// </summary>
        protected override void SetPlatformControllerManagers(IControllerManager leftControllerManager, IControllerManager rightControllerManager)
        {
            iOSLeftControllerManager = leftControllerManager as IOSControllerManager;
            iOSRightControllerManager = rightControllerManager as IOSControllerManager;
        }

        // Emulate press down events.
        int detectMouseLeftDownFrame;
        /// <summary>
        /// Reports the trigger press-down late, through the counter: it is true only while
        /// detectMouseLeftDownFrame is exactly 1 and a touch is on screen. Take a caller in Update
        /// and a mouse-down in frame N. LateUpdate sets the counter to 2 at the end of N, so frame
        /// N+1 reads 2 (false) and frame N+2 reads 1 (true). The event surfaces once, two frames
        /// after the press.
        /// </summary>
        public override bool GetPressDown(ButtonId buttonId, Hand handId)
        {
            if (IsDisableInput)
            {
                return false;
            }

            // A live touch is needed on top of the counter, so a press whose touch has ended by
            // the reporting frame gives false.
            if (Input.touchCount <= 0)
            {
                return false;
            }

            Touch firstTouch = Input.GetTouch(0);
            // && binds tighter than ||, so this reads as (LEFT and left disabled) or (RIGHT and
            // right disabled). Any other hand value reads neither manager.
            if (handId == Hand.LEFT && !iOSLeftControllerManager.InputEnabled || handId == Hand.RIGHT && !iOSRightControllerManager.InputEnabled)
            {
                // no controller input on LEFT controller
                return false;
            }

            switch (handId)
            {
                // LEFT falls out of the switch to the closing return false, so the left hand never
                // reports.
                case Hand.LEFT:
                    break;

                case Hand.RIGHT:
                default:     // default for Hand.BOTH
                    return IsAvailableButton(buttonId) && buttonId==ButtonId.TRIGGER && detectMouseLeftDownFrame ==1;
                    
            }
            return false;
        }

        // Emulate press events.
        public override bool GetPress(ButtonId buttonId, Hand handId)
        {
            // Reports the held trigger from mouse button 0 for non-LEFT hands, with no touch-count
            // check. It returns false while the counter is 2, so the held state starts in the same
            // frame as GetPressDown. A press in frame N gives false in N+1, then GetMouseButton(0)
            // from N+2 on.
            if (IsDisableInput)
            {
                return false;
            }

            if (handId == Hand.LEFT && !iOSLeftControllerManager.InputEnabled || handId == Hand.RIGHT && !iOSRightControllerManager.InputEnabled)
            {
                // no controller input on LEFT controller
                return false;
            }

            switch (handId)
            {
                case Hand.LEFT:                    
                    break;

                case Hand.RIGHT:
                default:     // default for Hand.BOTH
                    if (IsAvailableButton(buttonId) && buttonId == ButtonId.TRIGGER)
                    {
                        // Counter values 0 and 1 both pass, so holding keeps reporting after the
                        // counter has run down to 0.
                        if (detectMouseLeftDownFrame > 1)
                        {
                            return false;
                        }
                        return Input.GetMouseButton(0);
                    }
                    else
                    {
                        return false;
                    }
            }
            return false;
        }

        // Emulate press up events.
        public override bool GetPressUp(ButtonId buttonId, Hand handId)
        {
            // Reports release of mouse button 0 under the same counter gate as GetPress. A release
            // in the frame right after the press, while the counter still reads 2, gives no up
            // event. For example, a press in N and a release in N+1 produce no release report at
            // all.
            if (IsDisableInput)
            {
                return false;
            }

            if (handId == Hand.LEFT && !iOSLeftControllerManager.InputEnabled || handId == Hand.RIGHT && !iOSRightControllerManager.InputEnabled)
            {
                // no controller input on LEFT controller
                return false;
            }

            switch (handId)
            {
                case Hand.LEFT:
                    break;

                case Hand.RIGHT:
                default:     // default for Hand.BOTH
                    if (IsAvailableButton(buttonId) && buttonId == ButtonId.TRIGGER)
                    {
                        if (detectMouseLeftDownFrame > 1)
                        {
                            return false;
                        }
                        return Input.GetMouseButtonUp(0);
                    }
                    else
                    {
                        return false;
                    }
            }
            return false;
        }

        // Emulate touch up action.
        public override bool GetTouchUp(ButtonId buttonId, Hand handId)
        {
            // After the disable and per-hand checks, each branch of GetTouchUp, GetTouch and
            // GetTouchDown returns false, so no touch state is produced here.
            if (IsDisableInput)
            {
                return false;
            }
           
            if (handId == Hand.LEFT && !iOSLeftControllerManager.InputEnabled || handId == Hand.RIGHT && !iOSRightControllerManager.InputEnabled)
            {
                // no controller input on LEFT controller
                return false;
            }

            switch (handId)
            {
                case Hand.LEFT:
                    break;

                case Hand.RIGHT:
                default:     // default for Hand.BOTH
                    return false;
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
          
            if (handId == Hand.LEFT && !iOSLeftControllerManager.InputEnabled || handId == Hand.RIGHT && !iOSRightControllerManager.InputEnabled)
            {
                // no controller input on LEFT controller
                return false;
            }

            switch (handId)
            {
                case Hand.LEFT:
                    break;

                case Hand.RIGHT:
                default:     // default for Hand.BOTH
                    return false;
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
          
            if (handId == Hand.LEFT && !iOSLeftControllerManager.InputEnabled || handId == Hand.RIGHT && !iOSRightControllerManager.InputEnabled)
            {
                // no controller input on LEFT controller
                return false;
            }

            switch (handId)
            {
                case Hand.LEFT:
                    break;

                case Hand.RIGHT:
                default:     // default for Hand.BOTH
                    return false;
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
            //Do not get direction when not pressing the TouchPad.
            if (!GetPressDown(ButtonId.TOUCH_PAD, handId))
            {
                // GetPressDown answers true only for TRIGGER. The TOUCH_PAD query above is
                // therefore always false, and this method returns NONE before any quadrant test.
                return TouchPadDirection.NONE;
            }

            if (handId == Hand.LEFT && !iOSLeftControllerManager.InputEnabled || handId == Hand.RIGHT && !iOSRightControllerManager.InputEnabled)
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
                // The larger magnitude picks the axis, and ties go to the vertical one. For
                // example, (0.5, -0.8) lands in the x>0, y<0 branch and gives DOWN, while (0.6,
                // 0.6) gives UP.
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
                // A component of exactly 0 matches no quadrant, so (0, 0.9) or the zero vector
                // ends here as NONE.
                return TouchPadDirection.NONE;
            }
        }

        // Function to get axis values for touchpad in X and Y directions without check on Press button.
        // Using function */GetTouchPadAxis()/* is a more preferred way to use.
        // N/A
        public override Vector2 GetTouchPadAxisWithoutPressCheck(Hand handId)
        {
            // Both branches give the zero vector, so no hand gets an axis value.
            switch (handId)
            {
                case Hand.LEFT:                    
                   return Vector2.zero;
                    
                case Hand.RIGHT:
                default:     //default for Hand.BOTH
                    return Vector2.zero;
            }
        }

        // Function to get axis values for touchpad in X and Y directions.
        // The value is within range X[-1, 1], Y[-1, 1].
        public override Vector2 GetTouchPadAxis(Hand handId)
        {
            // GetPress never reports TOUCH_PAD, so this branch answers, and either path yields
            // Vector2.zero.
            if (!GetPress(ButtonId.TOUCH_PAD, handId))
            {
                switch (handId)
                {
                    case Hand.LEFT:                        
                        return Vector2.zero;
                        
                    case Hand.RIGHT:
                    default:     //default for Hand.BOTH
                        return Vector2.zero;
                }
            }

            return GetTouchPadAxisWithoutPressCheck(handId);
        }

        // Function to get trigger value (0~1))
        public override float GetTriggerValue(Hand handId)
        {
            if (IsDisableInput)
            {
                return 0.0f;
            }

            if (handId == Hand.LEFT && !iOSLeftControllerManager.InputEnabled || handId == Hand.RIGHT && !iOSRightControllerManager.InputEnabled)
            {
                // no controller input on LEFT controller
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

        #region MonoBehaviour Functions
        /// <summary>
        /// Runs after Update each frame and drives the press-down counter. It decrements first and
        /// then arms to 2 on a new mouse-down. A fresh press therefore still reads 2 through the
        /// next frame's Update and 1 the frame after. Arming before decrementing would leave it at
        /// 1 at once. A new press while the counter is nonzero re-arms it to 2.
        /// </summary>
        void LateUpdate()
        {
            // The nonzero check holds the counter at 0 in idle frames instead of letting it go
            // negative.
            if (detectMouseLeftDownFrame != 0)
            {
                detectMouseLeftDownFrame--;
            }

            if (Input.GetMouseButtonDown(0))
            {
                detectMouseLeftDownFrame = 2;
            }
        }
        #endregion
    }  // class IOSInputManager
}  //namespace CommonComponent
