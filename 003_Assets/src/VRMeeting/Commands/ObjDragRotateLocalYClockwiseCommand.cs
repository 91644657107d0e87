using CommonComponent;
using UnityEngine.Events;

namespace VRMeeting.Commands
{
    /// <summary> Turns the dragged object clockwise while the button is held. </summary>
    public class ObjDragRotateLocalYClockwiseCommand : Command
    {
        public UnityAction PressCallback;

        public override void ExecutePress(Hand handId)
        {
            // Runs on every Press call while held; press down and up do nothing.
            PressCallback?.Invoke();
        }
    }
}
