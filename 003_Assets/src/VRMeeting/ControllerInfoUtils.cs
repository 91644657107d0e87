using CommonComponent;

namespace VRMeeting
{
    /// <summary> Facts about the controllers in use. </summary>
    public static class ControllerInfoUtils
    {
        /// <summary>
        /// Whether the controllers have a joystick (thumbstick) instead of a touchpad: the touchpad commands
        /// are then bound to touching (pushing) the stick rather than to pressing the pad.
        /// </summary>
        public static bool IsJoystickTypeController()
        {
            // Uses the right controller only when it exists and is the dominant hand; otherwise
            // the left one.
            IControllerManager controllerManager = VRSystem.instance.RightControllerManager != null && VRSystem.instance.RightControllerManager.isDominantHand
                ? VRSystem.instance.RightControllerManager
                : VRSystem.instance.LeftControllerManager;
            // With no controller manager the touchpad binding is assumed.
            if (controllerManager == null)
            {
                return false;
            }

            switch (controllerManager.GetRenderModelType())
            {
                case VRControllerRenderModelType.Oculus:
                case VRControllerRenderModelType.OculusQuest:
                case VRControllerRenderModelType.Index:
                case VRControllerRenderModelType.Horus:
                    return true;
                default:
                    return false;
            }
        }
    }
}
