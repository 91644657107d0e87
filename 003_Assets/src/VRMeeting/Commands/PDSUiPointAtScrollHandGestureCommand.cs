using CommonComponent;
using UnityEngine.Events;

namespace VRMeeting.Commands
{
    /// <summary>
    /// Pinch gesture command of a scroll view pointed at by a tracked hand: pinch starts the scroll,
    /// holding it scrolls, releasing it ends the scroll.
    /// </summary>
    public class PDSUiPointAtScrollHandGestureCommand : GestureCommand
    {
        public UnityAction PressDownCallback;
        public UnityAction PressCallback;
        public UnityAction PressUpCallback;

        /// <summary>
        /// Only press down runs the base implementation. Press and press up skip it and only raise
        /// their callbacks.
        /// </summary>
        public override void ExecutePressDown(Hand handId)
        {
            base.ExecutePressDown(handId);
            PressDownCallback?.Invoke();
        }

        public override void ExecutePress(Hand handId)
        {
            PressCallback?.Invoke();
        }

        public override void ExecutePressUp(Hand handId)
        {
            PressUpCallback?.Invoke();
        }
    }
}
