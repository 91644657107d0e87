using CommonComponent;
using UnityEngine;

namespace VRMeeting.Commands
{
    /// <summary> Touches on the touchpad: reports the touched point of the pad with the hand. </summary>
    public class PACTouchCommand : Command
    {
        public delegate void ButtonEvent(Hand hand, Vector2 pressedPoint);

        public event ButtonEvent OnPressDown;
        public event ButtonEvent OnPress;
        public event ButtonEvent OnPressUp;

        Vector2 TouchedPoint(Hand handId)
        {
            // Read without a press check, so a point is still reported on press up.
            return VRSystem.instance.Input.GetTouchPadAxisWithoutPressCheck(handId);
        }

        public override void ExecutePressDown(Hand handId)
        {
            OnPressDown?.Invoke(handId, TouchedPoint(handId));
        }

        public override void ExecutePress(Hand handId)
        {
            OnPress?.Invoke(handId, TouchedPoint(handId));
        }

        public override void ExecutePressUp(Hand handId)
        {
            // Reset also calls this, so listeners get a release with the current pad point when
            // the command is unbound.
            OnPressUp?.Invoke(handId, TouchedPoint(handId));
        }
    }
}
