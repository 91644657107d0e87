using CommonComponent;
using UnityEngine.Events;

namespace VRMeeting.Commands
{
    /// <summary> One direction of the touch pad or joystick while a screen content is pointed at (scroll, page, zoom). </summary>
    public abstract class Screen2DAxisCommand : Command
    {
        /// <summary>
        /// Subclasses decide when PressCallback fires: once per press, or on every held frame.
        /// </summary>
        public UnityAction<Hand> PressCallback;
        public UnityAction PressUpCallback;

        public override void ExecutePressUp(Hand handId)
        {
            PressUpCallback?.Invoke();
        }
    }
}
