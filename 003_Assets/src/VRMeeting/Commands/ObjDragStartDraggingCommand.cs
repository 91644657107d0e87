using CommonComponent;
using UnityEngine.Events;

namespace VRMeeting.Commands
{
    /// <summary> Starts (or releases) dragging the object when the button is pressed down. </summary>
    public class ObjDragStartDraggingCommand : Command
    {
        public UnityAction PressDownCallback;

        public override void ExecutePressDown(Hand handId)
        {
            // Runs only on press down; holding or releasing does nothing more.
            PressDownCallback?.Invoke();
        }
    }
}
