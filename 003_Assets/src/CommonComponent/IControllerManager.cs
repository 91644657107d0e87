using System.Collections.Generic;
using UnityEngine;

namespace CommonComponent
{
    /// <summary>
    /// The base of the controller managers of each platform. It sits on the controller object of the camera rig,
    /// keeps the state of the controller buttons as the device layer reports them, and owns the laser pointer,
    /// the controller model and the callout hints of that controller.
    /// </summary>
    public abstract class IControllerManager : MonoBehaviour
    {
        // State of one button, written by the device layer and read by the input manager.
        class ButtonState
        {
            public bool pressed;
            public bool wasPressed;
            public bool touched;
            public bool wasTouched;
        }

        readonly Dictionary<ButtonId, ButtonState> buttonStates = new Dictionary<ButtonId, ButtonState>();
        Vector2 touchPadAxis = Vector2.zero;
        float triggerValue = 0.0f;
        float batteryLevel = 1.0f;

        protected GameObject controllerObj;
        protected ILaserPointer pointer;
        protected IControllerCalloutHint calloutHint;
        protected bool isTracked = true;
        readonly HashSet<string> hideModelRequests = new HashSet<string>();

        /// <summary> Whether this controller's input is taken (a controller can be turned off by the app). </summary>
        public bool InputEnabled = true;

        /// <summary> Whether this is the hand the user chose as dominant. </summary>
        public bool isDominantHand;

        /// <summary>
        /// Only an object named exactly as VRSystem's right-controller name is RIGHT; any other
        /// name counts as LEFT.
        /// </summary>
        public Hand controllerHand => gameObject.name == VRSystem.RightControllerManagerObjectName ? Hand.RIGHT : Hand.LEFT;

        public GameObject ControllerObj => controllerObj;

        public ILaserPointer Pointer => pointer;

        public IControllerCalloutHint CalloutHint => calloutHint;

        /// <summary>
        /// Falls back to this object's own position while no controller object is bound.
        /// </summary>
        public Vector3 TrackedPosition => controllerObj != null ? controllerObj.transform.position : transform.position;

        public bool IsTracked() => isTracked;

        // Platform part
        public abstract bool IsReady();
        public abstract bool IsControllerMoving();
        public abstract ControllerTrackingType TrackingType();
        protected abstract void UpdateControllerData(GameObject controllerObj);
        protected abstract void UpdateControllerIndex();
        public abstract void HapticPulse(float secs);
        public abstract void HapticPulse(float secs, float amplitude);
        protected abstract bool SetControllerModelVisible(bool visible);

        // The model of the worn headset's controllers (the controller model manager's default for the headset); none in non-VR mode.
        public virtual VRControllerRenderModelType GetRenderModelType()
        {
            if (VRSystem.instance.IsNonVRMode)
            {
                return VRControllerRenderModelType.NoDevice;
            }
            return VRMeeting.VRMeetingControllerModelManager.HeadSetToDefaultControllerRenderModelType(VRSystem.instance.CurrentHeadSetDevice);
        }

        /// <summary> Binds this manager to the controller object of the camera rig. </summary>
        public void SetControllerObject(GameObject inControllerObj)
        {
            // The field is set first, so the platform overrides also see the new object through
            // controllerObj.
            controllerObj = inControllerObj;
            UpdateControllerIndex();
            UpdateControllerData(controllerObj);
        }

        /// <summary>
        /// LateUpdate runs after every Update, so a change reported this frame reads as Down or Up
        /// for exactly one frame before being copied here.
        /// </summary>
        protected virtual void LateUpdate()
        {
            // The states of this frame become the previous ones of the next frame.
            foreach (ButtonState state in buttonStates.Values)
            {
                state.wasPressed = state.pressed;
                state.wasTouched = state.touched;
            }
        }

        #region Button state (device layer)
        /// <summary>
        /// Entries are made on first use, so asking about a button the device never reported gives
        /// an all-false state instead of throwing.
        /// </summary>
        ButtonState GetState(ButtonId buttonId)
        {
            ButtonState state;
            if (!buttonStates.TryGetValue(buttonId, out state))
            {
                state = new ButtonState();
                buttonStates[buttonId] = state;
            }
            return state;
        }

        /// <summary> Sets whether a button is held down, as the device reports it. A pressed button is also touched. </summary>
        public void SetButtonPressed(ButtonId buttonId, bool pressed)
        {
            ButtonState state = GetState(buttonId);
            state.pressed = pressed;
            // Releasing does not clear touched; the touch stays until the device reports
            // SetButtonTouched(false).
            if (pressed)
            {
                state.touched = true;
            }
        }

        /// <summary> Sets whether a button is touched, as the device reports it. </summary>
        public void SetButtonTouched(ButtonId buttonId, bool touched)
        {
            GetState(buttonId).touched = touched;
        }

        public void SetTouchPadAxis(Vector2 axis)
        {
            touchPadAxis = axis;
        }

        /// <summary> Battery level of the controller (0 - 1), as the device reports it. </summary>
        public float GetBatteryStatus()
        {
            return batteryLevel;
        }

        public void SetBatteryStatus(float level)
        {
            // Clamped to 0..1: 1.3 becomes 1 and -0.2 becomes 0.
            batteryLevel = Mathf.Clamp01(level);
        }

        public void SetTriggerValue(float value)
        {
            triggerValue = Mathf.Clamp01(value);
        }

        public bool GetButtonPressDown(ButtonId buttonId) { ButtonState s = GetState(buttonId); return s.pressed && !s.wasPressed; }
        public bool GetButtonPress(ButtonId buttonId) { return GetState(buttonId).pressed; }
        public bool GetButtonPressUp(ButtonId buttonId) { ButtonState s = GetState(buttonId); return !s.pressed && s.wasPressed; }
        public bool GetButtonTouchDown(ButtonId buttonId) { ButtonState s = GetState(buttonId); return s.touched && !s.wasTouched; }
        public bool GetButtonTouch(ButtonId buttonId) { return GetState(buttonId).touched; }
        public bool GetButtonTouchUp(ButtonId buttonId) { ButtonState s = GetState(buttonId); return !s.touched && s.wasTouched; }
        public Vector2 GetTouchPadAxisValue() { return touchPadAxis; }
        public float GetTriggerAxisValue() { return triggerValue; }
        #endregion

        #region Controller model
        /// <summary>
        /// Shows the controller model when no one asks to hide it any more. The request is also told to the app
        /// (ControllerModelVisibilitySetEvent), which may show its own model of the controller instead.
        /// </summary>
        public void ShowControllerModel(string requester = "")
        {
            // Null and "" count as the same requester, and removing a requester that never asked
            // is a no-op. The event is sent even while other hide requests keep the model hidden.
            hideModelRequests.Remove(requester ?? string.Empty);
            if (hideModelRequests.Count == 0)
            {
                SetControllerModelVisible(true);
            }
            EventBus.TriggerEvent(new ControllerModelVisibilitySetEvent(controllerHand == Hand.RIGHT, true, requester ?? string.Empty));
        }

        /// <summary> Hides the controller model; false if the platform could not hide it (yet). </summary>
        public bool HideControllerModel(string requester = "")
        {
            // The set keeps each requester once, so repeated hides by one requester are undone by
            // one show.
            hideModelRequests.Add(requester ?? string.Empty);
            bool hidden = SetControllerModelVisible(false);
            EventBus.TriggerEvent(new ControllerModelVisibilitySetEvent(controllerHand == Hand.RIGHT, false, requester ?? string.Empty));
            return hidden;
        }
        #endregion

        #region Laser pointer
        public void EnableLaserPointer(Vector3 offset, LaserPointerStyle laserPointerStyle = LaserPointerStyle.BentLaserPointer)
        {
            // The pointer is created once, on the controller object if one is bound and otherwise
            // on this object. Binding another object later does not move it.
            if (pointer == null)
            {
                GameObject parent = controllerObj != null ? controllerObj : gameObject;
                // An existing pointer component is reused before a LaserPointer is added.
                pointer = parent.GetComponent<ILaserPointer>();
                if (pointer == null)
                {
                    pointer = parent.AddComponent<LaserPointer>();
                }
            }
            pointer.SetOffset(offset);
            pointer.enabled = true;
        }

        public void DisableLaserPointer()
        {
            if (pointer != null)
            {
                pointer.enabled = false;
            }
        }

        public void SetLaserPointerRayVisible(bool visible)
        {
            if (pointer != null)
            {
                pointer.SetRayVisible(visible);
            }
        }
        #endregion

        #region Touch collider
        public void EnableTouchCollider()
        {
            SetTouchColliderEnabled(true);
        }

        public void DisableTouchCollider()
        {
            SetTouchColliderEnabled(false);
        }

        void SetTouchColliderEnabled(bool isEnabled)
        {
            // With no collider on the target, enabling or disabling does nothing.
            GameObject target = controllerObj != null ? controllerObj : gameObject;
            Collider collider = target.GetComponent<Collider>();
            if (collider != null)
            {
                collider.enabled = isEnabled;
            }
        }
        #endregion

        #region Callout hint
        /// <summary> Creates the callout hint of this controller (once) with the given hint type. </summary>
        public void InitControllerCalloutHint<T>(bool isRightHand) where T : IControllerCalloutHint
        {
            GameObject target = controllerObj != null ? controllerObj : gameObject;
            // A hint of type T is reused. Otherwise a T already on the target or a newly added one
            // takes its place, and the earlier hint component stays where it is.
            if (calloutHint == null || !(calloutHint is T))
            {
                calloutHint = target.GetComponent<T>();
                if (calloutHint == null)
                {
                    calloutHint = target.AddComponent<T>();
                }
            }
            calloutHint.IsRightHand = isRightHand;
            // lookAt is null when there is no HMD manager or head object yet.
            Transform lookAt = VRSystem.instance.HmdManager != null && VRSystem.instance.HmdManager.CameraHeadObj != null
                ? VRSystem.instance.HmdManager.CameraHeadObj.transform : null;
            calloutHint.Init(VRSystem.instance.CurrentHeadSetDevice, TrackingType() == ControllerTrackingType.Tracking6Dof, lookAt);
        }
        #endregion
    }
}
