using CommonComponent;
using UnityEngine.Events;
using VRMeeting.Commands;

namespace VRMeeting.PDS.UI.HandTracking
{
    /// <summary> Moves the zoomed image of a window down while the button is held. </summary>
    public class PDSUiImageMoveDownCommand : Command
    {
        public UnityAction PressCallback;
        public UnityAction PressUpCallback;

        /// <summary>
        /// Movement is stopped by PressUpCallback; unset callbacks are skipped.
        /// </summary>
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
