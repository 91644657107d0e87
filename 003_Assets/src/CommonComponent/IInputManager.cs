using UnityEngine;

namespace CommonComponent
{
    /// <summary>
    /// The base of the input managers of each platform: the press and touch state of the controller buttons,
    /// the touchpad and the trigger, per hand. Input can be turned off for the whole app (e.g. in viewer mode).
    /// </summary>
    public abstract class IInputManager : MonoBehaviour
    {
        /// <summary> Touchpad directions, as flags, e.g. the directions to turn off while a scroll view is hovered. </summary>
        [System.Flags]
        public enum TouchPadDirectionMask
        {
            /// <summary>
            /// Flag values, so directions combine with |: UP | LEFT is 1 + 4 = 5, and a mask of 0
            /// names no direction.
            /// </summary>
            UP = 1 << 0,
            DOWN = 1 << 1,
            LEFT = 1 << 2,
            RIGHT = 1 << 3,
        }

        /// <summary> Turns the touchpad directions of the mask on (enable) or off. </summary>
        public class TouchPadDirectionMaskModificationEvent
        {
            public readonly bool enable;
            public readonly TouchPadDirectionMask mask;

            public TouchPadDirectionMaskModificationEvent(bool enable, TouchPadDirectionMask mask)
            {
                this.enable = enable;
                this.mask = mask;
            }
        }

        /// <summary>
        /// Static, so one switch covers every input manager in the app. It is only stored here;
        /// subclasses read it through IsDisableInput.
        /// </summary>
        static bool isDisableInput = false;

        protected static bool IsDisableInput => isDisableInput;

        protected IControllerManager leftControllerManager;
        protected IControllerManager rightControllerManager;

        /// <summary> Turns the controller input of the app off (true) or on (false). </summary>
        public static void DisableInput(bool disable)
        {
            isDisableInput = disable;
        }

        /// <summary> Binds this input manager to the controller managers of the camera rig. </summary>
        public void SetControllerManagers(IControllerManager left, IControllerManager right)
        {
            leftControllerManager = left;
            rightControllerManager = right;
            // The platform hook runs after the base fields are set, so it may read them as well as
            // its arguments.
            SetPlatformControllerManagers(left, right);
        }

        /// <summary>
        /// Any hand value other than LEFT or RIGHT means either controller: it is true as soon as
        /// one of them is ready.
        /// </summary>
        public bool IsControllerReady(Hand handId)
        {
            switch (handId)
            {
                case Hand.LEFT: return IsLeftControllerReady();
                case Hand.RIGHT: return IsRightControllerReady();
                default: return IsLeftControllerReady() || IsRightControllerReady();
            }
        }

        /// <summary> Whether the left or the right controller has the given model type. </summary>
        public bool OneOfControllerIsType(VRControllerRenderModelType type)
        {
            // A controller manager that is still null, e.g. before SetControllerManagers, counts
            // as no match rather than throwing.
            return (leftControllerManager != null && leftControllerManager.GetRenderModelType() == type)
                || (rightControllerManager != null && rightControllerManager.GetRenderModelType() == type);
        }

        /// <summary>
        /// Overrides should call base.Update, or the devices are no longer polled each frame.
        /// </summary>
        protected virtual void Update()
        {
            UpdateVRDevices();
        }

        protected abstract bool IsLeftControllerReady();
        protected abstract bool IsRightControllerReady();
        protected abstract void SetPlatformControllerManagers(IControllerManager leftControllerManager, IControllerManager rightControllerManager);
        protected abstract void UpdateVRDevices();

        public abstract bool GetPressDown(ButtonId buttonId, Hand handId);
        public abstract bool GetPress(ButtonId buttonId, Hand handId);
        public abstract bool GetPressUp(ButtonId buttonId, Hand handId);
        public abstract bool GetTouchDown(ButtonId buttonId, Hand handId);
        public abstract bool GetTouch(ButtonId buttonId, Hand handId);
        public abstract bool GetTouchUp(ButtonId buttonId, Hand handId);
        public abstract TouchPadDirection GetTouchPadDirection(Hand handId);
        public abstract Vector2 GetTouchPadAxisWithoutPressCheck(Hand handId);
        public abstract Vector2 GetTouchPadAxis(Hand handId);
        public abstract float GetTriggerValue(Hand handId);
    }
}
