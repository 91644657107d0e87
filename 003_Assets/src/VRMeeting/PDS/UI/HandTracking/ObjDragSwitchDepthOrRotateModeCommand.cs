using CommonComponent;
using UnityEngine.Events;
using VRMeeting.Commands;

namespace VRMeeting.PDS.UI.HandTracking
{
    /// <summary> Switches the dragged object between the depth and the rotate mode when the button is released. </summary>
    public class ObjDragSwitchDepthOrRotateModeCommand : Command
    {
        public UnityAction PressUpCallback;

        /// <summary>
        /// Acts only on release, so one press toggles the mode once.
        /// </summary>
        public override void ExecutePressUp(Hand handId)
        {
            PressUpCallback?.Invoke();
        }
    }
}
