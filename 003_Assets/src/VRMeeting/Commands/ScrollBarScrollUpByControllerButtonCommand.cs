using CommonComponent;
using UnityEngine.Events;

namespace VRMeeting.Commands
{
    /// <summary> Scrolls a scroll bar up while the controller button is held. </summary>
    public class ScrollBarScrollUpByControllerButtonCommand : Command
    {
        /// <summary> Called every frame while the button is held. </summary>
        public UnityAction Callback;

        public UnityAction OnPressedDown;

        public UnityAction OnPressedUp;

        /// <summary>
        /// OnPressedDown and OnPressedUp bracket the per-frame Callback calls of one hold of the
        /// button.
        /// </summary>
        public override void ExecutePressDown(Hand handId)
        {
            OnPressedDown?.Invoke();
        }

        public override void ExecutePress(Hand handId)
        {
            Callback?.Invoke();
        }

        public override void ExecutePressUp(Hand handId)
        {
            OnPressedUp?.Invoke();
        }
    }
}
